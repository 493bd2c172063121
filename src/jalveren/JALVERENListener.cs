using System.Collections;
using UnityEngine;
using cn.sharesdk.unity3d;

namespace jalveren
{
    /// <summary>
    /// Receives the channel SDK's answers. The Java side sends each one by method name
    /// (UnitySendMessage) to the scene object carrying this component; LuaSDKListener overrides the
    /// handlers to pass them on to the game. Share results from ShareSDK come in through SharePlugin.
    /// </summary>
    public class JALVERENListener : MonoBehaviour
    {

        static private JALVERENListener _instance;

        /// <summary>
        /// The scene's listener (the one that woke last). Without one in the scene a listener
        /// object is made, whose handlers only log.
        /// </summary>
        static public JALVERENListener Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = FindObjectOfType(typeof(JALVERENListener)) as JALVERENListener;
                }
                if (null == _instance)
                {
                    // Named "JALVERENListener", the object the Java side sends its answers to.
                    _instance = new GameObject(typeof(JALVERENListener).Name).AddComponent<JALVERENListener>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Awake replaces the cached instance with the scene object and keeps it across scene loads, so
        /// callbacks still have a receiver after a scene change.
        /// </summary>
        public virtual void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Every object has woken by now, so SharePlugin is found wherever it sits in the scene.
        /// </summary>
        public virtual void Start()
        {
            SharePlugin sharePlugin = SharePlugin.Instance;
            if (sharePlugin != null)
            {
                sharePlugin.AddListOnShareResultHandler(OnShareResultHandler);
            }
            else
            {
                Debug.LogWarning("JALVERENListener: no SharePlugin, share results will not arrive");
            }
        }

        public virtual void OnInitSuccess(string msg)
        {
            Debug.Log("OnInitSuccess: " + msg);
        }

        public virtual void OnInitFailed(string msg)
        {
            Debug.LogError("OnInitFailed: " + msg);
        }

        public virtual void OnLoginSuccess(string msg)
        {
            Debug.Log("OnLoginSuccess: " + msg);
        }

        public virtual void OnSwitchAccountSuccess(string msg)
        {
            Debug.Log("OnSwitchAccountSuccess: " + msg);
        }

        public virtual void OnLoginFailed(string msg)
        {
            Debug.LogError("OnLoginFailed: " + msg);
        }

        public virtual void OnLogoutSuccess(string msg)
        {
            Debug.Log("OnLogoutSuccess: " + msg);
        }

        public virtual void OnPaySuccess(string msg)
        {
            Debug.Log("OnPaySuccess: " + msg);
        }

        public virtual void OnPayFailed(string msg)
        {
            Debug.LogError("OnPayFailed: " + msg);
        }

        public virtual void OnPayCancel(string msg)
        {
            Debug.Log("OnPayCancel: " + msg);
        }

        public virtual void OnExitSuccess(string msg)
        {
            Debug.Log("OnExitSuccess: " + msg);
        }

        public virtual void WXShareSuccess()
        {
            Debug.Log("WXShareSuccess");
        }

        public virtual void WXShareCancel()
        {
            Debug.Log("WXShareCancel");
        }

        public virtual void WXShareFailed()
        {
            Debug.LogError("WXShareFailed");
        }

        /// <summary>
        /// 分享回调
        /// </summary>
        public virtual void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
        {
            Debug.Log("OnShareResultHandler: " + reqID + " " + state + " " + type);
        }
    }
}
