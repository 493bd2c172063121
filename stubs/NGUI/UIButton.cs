// Stand-in for NGUI's UIButton: holds its onClick delegates. There is no input: Click() stands in
// for a tap and runs them when the button is enabled and shown, as NGUI's OnClick would.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>Stand-in for a tap on this button.</summary>
    public void Click()
    {
        OnClick();
    }

    void OnClick()
    {
        if (enabled && gameObject.activeInHierarchy)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
