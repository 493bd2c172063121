/*
 * Bridges C# calls to an Android Java object. The first read of Instance runs the private
 * constructor, which obtains the Java object once and keeps it in ao for all later wrapper calls.
 * Most methods call a Java method of the same or a near name and convert the result through
 * Call<T>. SharSystemUrl instead builds an ACTION_SEND intent itself and starts a chooser from
 * Unity's current activity.
 */
using UnityEngine;


namespace ixmedor
{
    /// <summary>
    /// Wraps the Java singleton com.yz.unity.IxmeDorClass. Every call except the sharing call goes
    /// through ao.
    /// </summary>
    public class IxmeDorAndroidSupport
    {
        private static IxmeDorAndroidSupport instance;
        /// <summary>
        /// Read only inside the private constructor, which runs before any caller can reach this
        /// field, so assigning it afterwards changes nothing.
        /// </summary>
        public string className = "com.yz.unity.IxmeDorClass";
        private AndroidJavaObject ao = null;

        /// <summary>
        /// Fetches the Java instance once and registers "IxmeDorListener" as the receiver of
        /// callbacks. If ao is null, the error is logged here and each later call through ao
        /// throws.
        /// </summary>
        private IxmeDorAndroidSupport()
        {
            AndroidJavaClass aj = new AndroidJavaClass(className);
            // The string passed here must equal the scene name of the IxmeDorListener object, or
            // Java callbacks find no receiver.
            ao = aj.CallStatic<AndroidJavaObject>("GetInstance", "IxmeDorListener");
            if (ao == null)
                Debug.LogError("null ao for ixmedor");
        }

        public static IxmeDorAndroidSupport Instance
        {
            get
            {
                // Created lazily without locking, so the constructor's Java lookup happens on
                // whichever thread first reads Instance.
                if (instance == null)
                {
                    instance = new IxmeDorAndroidSupport();
                }
                return instance;
            }
        }

        /// <summary>
        /// Does nothing itself, but reaching it through Instance forces the constructor to run, so
        /// Java setup happens at bind time instead of at the first feature call.
        /// </summary>
        public void Bind()
        {
        }

        public void getPhoto(string callback, string saveImagePath)
        {
            // Java receives the arguments in the reverse order: the save path first, then the
            // callback name.
            ao.Call("getPhoto", saveImagePath, callback);
        }

        public float getpercentageOfBattery()
        {
            // The generic type fixes the JNI return signature, so float, byte, bool and string in
            // these wrappers must match the Java declarations exactly.
            return ao.Call<float>("getpercentageOfBattery");
        }

        public void startWebViewAct(string urlpath)
        {
            ao.Call("startWebViewAct", urlpath);
        }

        public string getRoot()
        {
            return ao.Call<string>("getRoot");
        }

        public string getImsi()
        {
            return ao.Call<string>("getImsi");
        }

        public string getImei()
        {
            return ao.Call<string>("getImei");
        }

        public string getDeviceModel()
        {
            return ao.Call<string>("getDeviceModel");
        }

        public string getMacAddress()
        {
            return ao.Call<string>("getMacAddress");
        }

        public string getSDK_INT()
        {
            return ao.Call<string>("getSDK_INT");
        }

        public string getDid()
        {
            return ao.Call<string>("getDid");
        }

        public void saveDid(string did)
        {
            ao.Call("saveDid", did);
        }

        public byte getNetWorkType()
        {
            return ao.Call<byte>("getNetWorkType");
        }

        public bool isNetworkAvailable()
        {
            return ao.Call<bool>("isNetworkAvailable");
        }

        public bool isWXInstall()
        {
            return ao.Call<bool>("isWXInstall");
        }

        public void callPhone(string phone)
        {
            ao.Call("callPhone", phone);
        }

        public bool isInstallApk(string name)
        {
            return ao.Call<bool>("isInstallApk", name);
        }

        public void launchApk(string pkgName)
        {
            ao.Call("launchApk", pkgName);
        }

        /// <summary>
        /// The Java methods are named setText and getText, not after the clipboard.
        /// </summary>
        public void setClipboardText(string arg)
        {
            ao.Call("setText", arg);
        }

        public string getClipboardText()
        {
            return ao.Call<string>("getText");
        }

        /// <summary>
        /// 调用系统界面分享url（网页地址)
        /// </summary>
        public void SharSystemUrl(string title, string description, string urlpath, string iconpath, string appPackage)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            string ACTION_SEND = intentClass.GetStatic<string>("ACTION_SEND");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", ACTION_SEND);
            int FLAG_ACTIVITY_NEW_TASK = intentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
            // addFlags, setType, setPackage and putExtra each return the Intent, so they are
            // called with an object return type.
            intentObject.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            // With null the chooser lists every app that accepts text/plain; otherwise only the
            // given package is offered.
            if (appPackage != null)
            {
                intentObject.Call<AndroidJavaObject>("setPackage", appPackage);
            }

            string EXTRA_SUBJECT = intentClass.GetStatic<string>("EXTRA_SUBJECT");
            string EXTRA_TEXT = intentClass.GetStatic<string>("EXTRA_TEXT");
            intentObject.Call<AndroidJavaObject>("putExtra", EXTRA_SUBJECT, title);
            intentObject.Call<AndroidJavaObject>("putExtra", EXTRA_TEXT, description + "\n" + urlpath);

            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "分享");
            // The chooser is started from Unity's current activity, not from ao.
            currentActivity.Call("startActivity", chooser);
        }
        public void restartApp()
        {
            ao.Call("restartApp");
        }

        //开始位置监听
        public void StartLocation()
        {
            // Location results come back through the listener; StopLocation ends the updates.
            ao.Call("startLocation");
        }

        //停止位置监听
        public void StopLocation()
        {
            ao.Call("stopLocation");
        }
    }
}
