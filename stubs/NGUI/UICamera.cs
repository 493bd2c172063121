// Stand-in for NGUI's UICamera: the event camera. It keeps which input kinds it listens to;
// there is no input, so nothing is raycast or sent by it.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public delegate void GetKeyStateFunc();
    public delegate void GetAxisFunc();
    public delegate void GetAnyKeyFunc();
    public delegate void GetMouseDelegate();
    public delegate void GetTouchDelegate();
    public delegate void RemoveTouchDelegate();
    public delegate void OnScreenResize();
    public delegate void OnCustomInput();
    public delegate void OnSchemeChange();
    public delegate void VoidDelegate();
    public delegate void BoolDelegate();
    public delegate void FloatDelegate();
    public delegate void VectorDelegate();
    public delegate void ObjectDelegate();
    public delegate void KeyCodeDelegate();
    public delegate void MoveDelegate();
    public delegate void GetTouchCountCallback();
    public delegate void GetTouchCallback();

    /// <summary>Event cameras that are enabled, in the order they were enabled.</summary>
    private static readonly List<UICamera> list = new List<UICamera>();

    public bool useMouse = true;
    public bool useTouch = true;
    public bool useKeyboard = true;
    public bool useController = true;

    /// <summary>The first enabled event camera, or null.</summary>
    public static UICamera eventHandler
    {
        get
        {
            list.RemoveAll(c => c == null);
            return list.Count > 0 ? list[0] : null;
        }
    }

    void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}
