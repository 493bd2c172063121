/*
 * Declares a fixed set of private static delegate fields, one per callback signature, and a public
 * Init whose only step is a call to Register. Nothing in this declaration assigns the fields, so
 * each holds null until some other member of the class sets it. The field types span general
 * System delegates, DG.Tweening getter and setter pairs, UnityEngine callbacks and UI, DragonBones
 * and UniWebView delegate types.
 */
using DG.Tweening;
using DG.Tweening.Core;
public partial class DelegateFactory
{
    /// <summary>
    /// Static fields each holding one delegate instance per callback type; being static, they live
    /// for the whole app domain. Init registers each field's type through Register, which is
    /// defined in another part of this partial class.
    /// </summary>
    static System.Action _p0;
    /// <summary>
    /// UnityAction gets its own field even though it has the same parameterless shape as
    /// System.Action in _p0, because delegate types with the same signature are still distinct
    /// types.
    /// </summary>
    static UnityEngine.Events.UnityAction _p1;
    /// <summary>
    /// From here to _p5 there is one field per generic instantiation over int, since
    /// Predicate&lt;int&gt;, Action&lt;int&gt;, Comparison&lt;int&gt; and Func&lt;int,int&gt; are
    /// each a separate closed type.
    /// </summary>
    static System.Predicate<int> _p2;
    static System.Action<int> _p3;
    static System.Comparison<int> _p4;
    static System.Func<int, int> _p5;
    static System.Action<string, int, string> _p6;
    static System.Action<int, bool> _p7;
    static System.Action<bool> _p8;
    /// <summary>
    /// DOGetter and DOSetter fields come in pairs, getter first, for each value type: for example
    /// _p25 is the Vector3 getter and _p26 the Vector3 setter.
    /// </summary>
    static DOGetter<float> _p9;
    static DOSetter<float> _p10;
    static DOGetter<double> _p11;
    static DOSetter<double> _p12;
    static DOGetter<int> _p13;
    static DOSetter<int> _p14;
    static DOGetter<uint> _p15;
    static DOSetter<uint> _p16;
    static DOGetter<long> _p17;
    static DOSetter<long> _p18;
    static DOGetter<ulong> _p19;
    static DOSetter<ulong> _p20;
    static DOGetter<string> _p21;
    static DOSetter<string> _p22;
    static DOGetter<UnityEngine.Vector2> _p23;
    static DOSetter<UnityEngine.Vector2> _p24;
    static DOGetter<UnityEngine.Vector3> _p25;
    static DOSetter<UnityEngine.Vector3> _p26;
    static DOGetter<UnityEngine.Vector4> _p27;
    static DOSetter<UnityEngine.Vector4> _p28;
    static DOGetter<UnityEngine.Quaternion> _p29;
    static DOSetter<UnityEngine.Quaternion> _p30;
    static DOGetter<UnityEngine.Color> _p31;
    static DOSetter<UnityEngine.Color> _p32;
    static DOGetter<UnityEngine.Rect> _p33;
    static DOSetter<UnityEngine.Rect> _p34;
    /// <summary>
    /// RectOffset closes the getter and setter pairs, and it is the only class type among them
    /// besides string.
    /// </summary>
    static DOGetter<UnityEngine.RectOffset> _p35;
    static DOSetter<UnityEngine.RectOffset> _p36;
    /// <summary>
    /// Delegate types nested in UnityEngine classes have their own fields, one per nested type.
    /// </summary>
    static UnityEngine.Camera.CameraCallback _p37;
    static UnityEngine.Application.LowMemoryCallback _p38;
    static UnityEngine.Application.AdvertisingIdentifierCallback _p39;
    static UnityEngine.Application.LogCallback _p40;
    static UnityEngine.AudioClip.PCMReaderCallback _p41;
    static UnityEngine.AudioClip.PCMSetPositionCallback _p42;
    static System.Action<IObject> _p43;
    static System.Action<System.Collections.Generic.List<IObject>> _p44;
    static System.Action<string> _p45;
    static System.Action<string, string> _p46;
    static NetworkManager.NetworkMessageHandle _p47;
    /// <summary>
    /// Each UI class's nested delegate type needs its own field, even where the signatures look
    /// alike.
    /// </summary>
    static UIWidget.OnDimensionsChanged _p48;
    static UIWidget.OnPostFillCallback _p49;
    static UIDrawCall.OnRenderCallback _p50;
    static UIWidget.HitCheck _p51;
    static UICamera.GetKeyStateFunc _p52;
    static UICamera.GetAxisFunc _p53;
    static UICamera.GetAnyKeyFunc _p54;
    static UICamera.GetMouseDelegate _p55;
    static UICamera.GetTouchDelegate _p56;
    static UICamera.RemoveTouchDelegate _p57;
    static UICamera.OnScreenResize _p58;
    static UICamera.OnCustomInput _p59;
    static UICamera.OnSchemeChange _p60;
    static UICamera.VoidDelegate _p61;
    static UICamera.BoolDelegate _p62;
    static UICamera.FloatDelegate _p63;
    static UICamera.VectorDelegate _p64;
    static UICamera.ObjectDelegate _p65;
    static UICamera.KeyCodeDelegate _p66;
    static UICamera.MoveDelegate _p67;
    static UICamera.GetTouchCountCallback _p68;
    static UICamera.GetTouchCallback _p69;
    static UIPanel.OnGeometryUpdated _p70;
    static UIPanel.OnClippingMoved _p71;
    static UIPanel.OnCreateMaterial _p72;
    static UIDrawCall.OnCreateDrawCall _p73;
    static UILabel.ModifierFunc _p74;
    static UIProgressBar.OnDragFinished _p75;
    static UIGrid.OnReposition _p76;
    /// <summary>
    /// Comparison&lt;Transform&gt; is a separate closed type from the Comparison&lt;int&gt; in _p4,
    /// so it needs its own field.
    /// </summary>
    static System.Comparison<UnityEngine.Transform> _p77;
    static UITable.OnReposition _p78;
    static UIInput.OnValidate _p79;
    /// <summary>
    /// These UIEventListener delegates share their names with the UICamera ones above, but they are
    /// nested in a different class, so they are different types and get separate fields.
    /// </summary>
    static UIEventListener.VoidDelegate _p80;
    static UIEventListener.BoolDelegate _p81;
    static UIEventListener.FloatDelegate _p82;
    static UIEventListener.VectorDelegate _p83;
    static UIEventListener.ObjectDelegate _p84;
    static UIEventListener.KeyCodeDelegate _p85;
    static SpringPanel.OnFinished _p86;
    static UICenterOnChild.OnCenterCallback _p87;
    static UIScrollView.OnDragNotification _p88;
    static UIWrapContent.OnInitializeItem _p89;
    static UIPopupList.LegacyEvent _p90;
    static EventDelegate.Callback _p91;
    static UIToggle.Validate _p92;
    static Localization.LoadFunction _p93;
    static Localization.OnLocalizeNotification _p94;
    static DragonBones.ListenerDelegate<DragonBones.EventObject> _p95;
    static UniWebView.PageStartedDelegate _p96;
    static UniWebView.PageFinishedDelegate _p97;
    static UniWebView.PageErrorReceivedDelegate _p98;
    static UniWebView.MessageReceivedDelegate _p99;
    static UniWebView.ShouldCloseDelegate _p100;
    static UniWebView.KeyCodeReceivedDelegate _p101;
    static UniWebView.OreintationChangedDelegate _p102;
    /// <summary>
    /// This is an Action over a single payload type, unlike the named UniWebView delegates above
    /// it.
    /// </summary>
    static System.Action<UniWebViewNativeResultPayload> _p103;
    public static void Init()
    {
        // Init performs no checks, so calling it more than once simply calls Register again each
        // time.
        Register();
    }
}
