// Stand-in for the UniWebView plugin (a native web view): the component with the delegate types
// tolua's DelegateFactory names, its native result payload, and UniWebViewHelper's two URL
// builders. No web view is shown.
using System.IO;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void PageStartedDelegate();
    public delegate void PageFinishedDelegate();
    public delegate void PageErrorReceivedDelegate();
    public delegate void MessageReceivedDelegate();
    public delegate void ShouldCloseDelegate();
    public delegate void KeyCodeReceivedDelegate();
    public delegate void OreintationChangedDelegate();
}

public class UniWebViewNativeResultPayload
{
}

public class UniWebViewHelper
{
    /// <summary>A file URL to path inside the app's streaming assets.</summary>
    public static string StreamingAssetURLForPath(string path)
    {
        return "file://" + Path.Combine(Application.streamingAssetsPath, path);
    }

    /// <summary>A file URL to path inside the app's persistent data folder.</summary>
    public static string PersistentDataURLForPath(string path)
    {
        return "file://" + Path.Combine(Application.persistentDataPath, path);
    }
}
