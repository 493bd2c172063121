// Stand-in for NGUI's UIEventListener: per-object event delegates fetched through Get. There is no
// input; a test or host raises a click by calling the public onClick field (or OnClick()).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate();
    public delegate void FloatDelegate();
    public delegate void VectorDelegate();
    public delegate void ObjectDelegate();
    public delegate void KeyCodeDelegate();

    public VoidDelegate onClick;

    /// <summary>The listener on go, added when it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }
}
