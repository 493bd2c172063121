// Stand-ins for the NGUI types the game only names for their delegate types (tolua's
// DelegateFactory lists them): UIDrawCall, UITable, UIInput, UIToggle, UIPopupList, UIScrollView,
// UIWrapContent, UICenterOnChild, SpringPanel and Localization. They hold nothing else.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public delegate void OnRenderCallback();
    public delegate void OnCreateDrawCall();
}

public class UITable : MonoBehaviour
{
    public delegate void OnReposition();
}

public class UIInput : MonoBehaviour
{
    public delegate void OnValidate();
}

public class UIToggle : MonoBehaviour
{
    public delegate void Validate();
}

public class UIPopupList : MonoBehaviour
{
    public delegate void LegacyEvent();
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem();
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback();
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();
}

public static class Localization
{
    public delegate void LoadFunction();
    public delegate void OnLocalizeNotification();
}
