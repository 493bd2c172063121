/*
 * Static helpers for hashing, path and size strings, random seeds, Base64, Lua broadcasts and a
 * client package download. DownloadClient checks the network, then opens the store URL on iPhone
 * or runs OnDownloadClient on the ThreadManager singleton on other platforms. That coroutine polls
 * progress through ShowDownloadProgress, saves the package and hands it to DownLoadEnd, which
 * tries InstallAPK and quits on success. Prompts and failures go through DownloadClientMsg, whose
 * confirm button calls DownloadClient again, and isCheckWifiForDown carries the wifi-warning state
 * between those calls. Two listener classes turn SDK callbacks into Messenger broadcasts.
 */
using LuaInterface;
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;
using System.Collections.Generic;
using cn.sharesdk.unity3d;

public class Util
{
    public static string MD5File(string file)
    {
        try
        {
            // The file is opened read-only and closed by the using block even if hashing throws.
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(fs);

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // x2 writes each byte as two lowercase hex digits, so the 16-byte hash always
                    // gives 32 characters.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }
        catch (Exception ex)
        {
            // Any failure, such as a missing file, is rethrown as a plain Exception that keeps
            // only the original message.
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }

    public static string MD5String(string str)
    {
        // Null or empty input returns an empty string rather than the hash of an empty string.
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        var builder = new System.Text.StringBuilder();
        MD5 md5 = MD5.Create();//实例化一个md5对像
        // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
        byte[] data = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
        for (int i = 0; i < data.Length; i++)
        {
            // 将得到的字符串使用十六进制类型格式。格式后的字符是小写的字母，如果使用大写（X）则格式后的字符是大写字符 
            builder.Append(data[i].ToString("x2"));
        }
        return builder.ToString();
    }

    public static string FixPathEndWithSlash(string str)
    {
        return FixPathEndWith(str, "/");
    }

    /// <summary>
    /// 用于修正如果路径以扩展名结尾，则不拼接""。否则拼接""
    /// </summary>
    /// <param name="str"></param>
    /// <param name="extName"></param>
    /// <returns></returns>
    public static string FixPathEndWith(string str, string extName)
    {
        // Null and empty strings come back unchanged; otherwise the suffix is added once, e.g.
        // "data" -> "data/", while "data/" stays as it is.
        if (!string.IsNullOrEmpty(str))
        {
            if (str.EndsWith(extName))
            {
                return str;
            }
            str += extName;
        }
        return str;
    }

    /// <summary>
    /// \替换成/
    /// </summary>
    public static string ReplacePathSlash(string path)
    {
        return path.Replace('\\', '/');
    }

    //文件大小格式化
    public static string FormatByteSize(double size)
    {
        var arr = new string[] { "B", "KB", "MB", "GB", "TB", "PB" };

        var dv = 1024d;
        var i = 0;
        // Divides by 1024 until the value is under 1024, counting the steps to pick the unit: 1536
        // -> 1.5 after one step -> "2KB".
        while (size >= dv)
        {
            size /= dv;
            i++;
        }
        // Math.Round uses banker's rounding, so 2560 bytes gives 2.5 and prints "2KB". Only six
        // units are listed, so sizes of 1024^6 or more index past arr and throw.
        return Math.Round(size) + arr[i];
    }

    public static void DoMethod(bool condition, Action a, Action b)
    {
        // If either delegate is null, neither runs, whatever the condition.
        if (a == null || b == null)
        {
            return;
        }
        if (condition)
        {
            a();
        }
        else
        {
            b();
        }
    }

    /// <summary>
    /// 对C#的Random()进行包装,以确保获取随机种子
    /// </summary>
    /// <param name="seed"></param>
    /// <returns></returns>
    public static System.Random MakeRandom(int? seed = null)
    {
        return new System.Random(seed ?? MakeSeed());
    }

    /// <summary>
    /// 获取一个种子
    /// </summary>
    /// <returns></returns>
    public static int MakeSeed()
    {
        // XOR of the tick count with a fresh Guid hash makes seeds differ even for calls within
        // the same tick.
        return Environment.TickCount ^ Guid.NewGuid().GetHashCode();
    }

    /// <summary>
    /// 矫正位置取值
    /// </summary>
    /// <param name="sourceLength"></param>
    /// <param name="start"></param>
    /// <param name="length"></param>
    internal static void NormalizationPosition(int sourceLength, ref int start, ref int? length)
    {
        // Works like slice bounds: a negative start counts from the end, and the result is clamped
        // to 0..sourceLength. With sourceLength 10, start -3 becomes 7 and start 12 becomes 10.
        start = start >= 0 ? Math.Min(start, sourceLength) : Math.Max(sourceLength + start, 0);
        // A null length takes the rest, and a nonnegative one is capped at what remains. A
        // negative length stops that many from the end, never below 0. With sourceLength 10 and
        // start 2: null -> 8, 5 -> 5, 20 -> 8, -2 -> 6.
        length = length == null
            ? Math.Max(sourceLength - start, 0)
            : length >= 0
                ? Math.Min(length.Value, sourceLength - start)
                : Math.Max(sourceLength + length.Value - start, 0);
    }

    public static void OpenUrl(string url)
    {
        // Empty URLs are logged and never reach the web view call.
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("OpenUrl is null or empty");
            return;
        }
        ixmedor.IxmeDorManager.Instance.StartWebViewAct(url);
    }

    public static string Base64Encode(string input)
    {
        return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(input));
    }
    public static string Base64Encode(byte[] inputBytes)
    {
        return Convert.ToBase64String(inputBytes);
    }
    public static string Base64Decode(string input)
    {
        return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(input));
    }

    public static string GetWWWPath(string path)
    {
        return path;
    }

    public static void CheckDebugEnable(bool enbale = true) //enbale 开启debug模式
    {
        // A debugconfig file in persistentDataPath keeps logging on whatever the argument is.
        var isHave = System.IO.File.Exists(Application.persistentDataPath + "/debugconfig");

        // This only turns logging off; nothing here turns it back on.
        if (!isHave && !enbale) //默认关闭unity debug模式 (本地存在/debugconfig文件则直接开启debug模式)
            Debug.logger.logEnabled = false;
    }

    /// <summary>
    /// 广播消息
    /// </summary>
    /// <param name="evt"></param>
    /// <returns></returns>
    public static void Broadcast(string evt)
    {
        Messenger.Broadcast(evt);
    }

    public static void Broadcast(string evt, string jsonStr)
    {
        Messenger.Broadcast<string>(evt, jsonStr);
    }

    public static string GetUIPath(string title)
    {
        // e.g. "Hall" -> "Game/Hall.prefab".
        return "Game/" + title + ".prefab";
    }

    /// <summary>
    /// Stays true while the non-wifi warning should still be shown; it is cleared once that prompt
    /// appears and set again after a failed download.
    /// </summary>
    public static bool isCheckWifiForDown = true;
    public static void DownloadClient(string path, LuaFunction progressCallBack, LuaFunction finishCallBack)
    {
        Debug.Log("path----------------------" + path);

        // When RunOnce returns false, nothing downloads now. The first callback shows a no-network
        // prompt. The second clears the flag before a non-wifi prompt, so confirming that prompt
        // re-enters here without the same warning.
        if (!NetworkMonitor.RunOnce(isCheckWifiForDown, () =>
        {
            DownloadClientMsg("当前网络未开启", path, progressCallBack, finishCallBack);
        }, () =>
        {
            isCheckWifiForDown = false;
            DownloadClientMsg("当前不是wifi模式,确定下载？", path, progressCallBack, finishCallBack);
        })) return;

        // The store folder must exist before OnDownloadClient writes the package into it.
        if (!Directory.Exists(Env.StorePath))
            Directory.CreateDirectory(Env.StorePath);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
            Application.OpenURL(SingleMono<AssetUpdateManager>.Instance.assetGameRoot.appUrl);
        else
        {
            // Any earlier download coroutine is stopped first, so only one writes the package at a
            // time.
            if (downApkCor != null)
            {
                SingleMono<ThreadManager>.Instance.StopCoroutine(downApkCor);
                
            }
            downApkCor = SingleMono<ThreadManager>.Instance.StartCoroutine(OnDownloadClient(path, progressCallBack, finishCallBack));
        }
    }

    public static void SetIsCheckWifiForDown(bool isCheck)
    {
        isCheckWifiForDown = isCheck;
    }

    /// <summary>
    /// lastDownProgress and lastDownTime keep the highest progress seen and the real time it last
    /// rose; being static, they are shared across downloads.
    /// </summary>
    static float lastDownTime;
    static float lastDownProgress;
    static Coroutine downApkCor;
    static Action ma;

    static IEnumerator OnDownloadClient(string path, LuaFunction progressCallBack,LuaFunction finishCallBack=null)
    {
        yield return new WaitForEndOfFrame();

        // The package keeps the URL's file name and is joined to Env.StorePath by plain
        // concatenation, so StorePath has to end in a separator.
        var packName = Path.GetFileName(path);

        // A package already on disk goes straight to install without downloading again.
        if (File.Exists(Env.StorePath + packName))
        {
            DownLoadEnd(Env.StorePath + packName, finishCallBack);
            yield break;
        }
        var request = UnityWebRequest.Get(path);
        var req = new UnityWebRequest(path);
        var operation = request.Send();
        // Yielding on the nested coroutine suspends this one until ShowDownloadProgress ends.
        yield return SingleMono<ThreadManager>.Instance.StartCoroutine(ShowDownloadProgress(request, operation, progressCallBack));

        // Success needs a finished request, no error and HTTP 200; any other status takes the
        // retry path.
        if (request.isDone && !request.isError && request.responseCode == 200)
        {
            // The whole body is held in memory and written in one call.
            File.WriteAllBytes(Env.StorePath + packName, request.downloadHandler.data);
            DownLoadEnd(Env.StorePath + packName, finishCallBack);
        }
        else
        {
            // Setting the flag again makes the retry check the network type once more.
            isCheckWifiForDown = true;
            DownloadClientMsg("下载失败,是否重新下载？", path, progressCallBack, finishCallBack);
        }

        // The request is disposed on both the success and the failure path.
        request.Dispose();
    }

    static IEnumerator ShowDownloadProgress(UnityWebRequest request, AsyncOperation operation, LuaFunction progressCallBack = null)
    {
        // Runs once per frame until the request finishes or errors.
        while (!request.isDone && !request.isError)
        {
            if (request.isDone) yield break;

            if (lastDownProgress < request.downloadProgress)
            {
                lastDownProgress = request.downloadProgress;
                lastDownTime = Time.realtimeSinceStartup;
            }

            // The Lua callback gets the raw 0 to 1 fraction every frame, not only when it rises.
            if (progressCallBack != null)
                progressCallBack.Call(request.downloadProgress);

            yield return null;
        }
    }

    static void DownLoadEnd(string path, LuaFunction finishCallBack)
    {
        // The game folder under StorePath is cleared and the app quits after 0.2 s only when the
        // installer was started; finishCallBack runs either way.
        if (Util.InstallAPK(path))
        {
            FileUtil.DeleteFolder(Env.StorePath + "game");
            SingleMono<ThreadManager>.Instance.DealyCall(0.2f, GameContorller.Quit); //延迟一下，防止拷贝文件冲突
        }
        if (finishCallBack != null)
            finishCallBack.Call();
    }

    static void DownloadClientMsg(string msg, string path, LuaFunction progressCallBack, LuaFunction finishCallBack)
    {
        // Confirm starts DownloadClient over with the same path and callbacks, and cancel does
        // nothing.
        UITools.ShowMsgBox(msg, string.Empty, "确定下载", "取消", () =>
        {
            DownloadClient(path, progressCallBack, finishCallBack);
        },null, MessageStytle.BOTH);
    }

    public static bool InstallAPK( string path, bool bReTry = true)
    {
        try
        {
            // Builds an ACTION_VIEW intent for the file with the APK MIME type and starts it from
            // Unity's current activity.
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            string ACTION_VIEW = intentClass.GetStatic<string>("ACTION_VIEW");
            int FLAG_ACTIVITY_NEW_TASK = intentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");

            AndroidJavaObject jo = new AndroidJavaObject("android.content.Intent", ACTION_VIEW);

            AndroidJavaObject file = new AndroidJavaObject("java.io.File", path);
            AndroidJavaClass clsURI = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject objURI = clsURI.CallStatic<AndroidJavaObject>("fromFile", file);
            jo.Call<AndroidJavaObject>("setDataAndType", objURI, "application/vnd.android.package-archive");

            // With bReTry false, the intent also gets FLAG_ACTIVITY_NEW_TASK and names the package
            // installer activity directly.
            if (!bReTry)
            {
                jo.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);
                jo.Call<AndroidJavaObject>("setClassName", "com.android.packageinstaller", "com.android.packageinstaller.PackageInstallerActivity");
            }

            var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", jo);

            Debug.Log("Install New Apk Ok");

            return true;
        }
        catch (Exception e)
        {
            // Any exception from the Java calls is logged and reported as false, so DownLoadEnd
            // skips the cleanup and the quit.
            Debug.LogError("Error Install APK:" + e.Message + " -- " + e.StackTrace + "  bRetry=" + bReTry);
            return false;
        }
    }

}

/// <summary>
/// 负责处理来自SDK的事件
/// SDK与外界的通信是以消息的形式，所以这个类只负责转换为消息信息，让外界用
/// </summary>
public class LuaSDKListener : jalveren.JALVERENListener
{

    public LuaSDKListener()
    {
    }

    /// <summary>
    /// Each callback logs and rebroadcasts its msg unchanged under "SDK_" plus the callback name.
    /// </summary>
    public override void OnInitSuccess(string msg)
    {
        Debug.Log("LuaSDKListener OnInitSuccess: " + msg);
        Messenger.Broadcast<string>("SDK_OnInitSuccess", msg);
    }

    public override void OnInitFailed(string msg)
    {
        Debug.Log("LuaSDKListener OnInitFailed: " + msg);
        Messenger.Broadcast<string>("SDK_OnInitFailed", msg);
    }

    public override void OnLoginSuccess(string msg)
    {
        Debug.Log("LuaSDKListener OnLoginSuccess: " + msg);
        Messenger.Broadcast<string>("SDK_OnLoginSuccess", msg);
    }

    public override void OnSwitchAccountSuccess(string msg)
    {
        Debug.Log("LuaSDKListener OnSwitchAccountSuccess: " + msg);
        Messenger.Broadcast<string>("SDK_OnSwitchAccountSuccess", msg);
    }
    
    public override void OnLoginFailed(string msg)
    {
        Debug.Log("LuaSDKListener OnLoginFailed: " + msg);
        Messenger.Broadcast<string>("SDK_OnLoginFailed", msg);
    }

    public override void OnLogoutSuccess(string msg)
    {
        Debug.Log("LuaSDKListener OnLogoutSuccess: " + msg);
        Messenger.Broadcast<string>("SDK_OnLogoutSuccess", msg);
    }

    public override void OnPaySuccess(string msg)
    {
        Debug.Log("LuaSDKListener OnPaySuccess: " + msg);
        Messenger.Broadcast<string>("SDK_OnPaySuccess", msg);
    }

    public override void OnPayFailed(string msg)
    {
        Debug.Log("LuaSDKListener OnPayFailed: " + msg);
        Messenger.Broadcast<string>("SDK_OnPayFailed", msg);
    }

    public override void OnPayCancel(string msg)
    {
        Debug.Log("LuaSDKListener OnPayCancel: " + msg);
        Messenger.Broadcast<string>("SDK_OnPayCancel", msg);
    }

    public override void OnExitSuccess(string msg)
    {
        Debug.Log("LuaSDKListener OnExitSuccess: " + msg);
        Messenger.Broadcast<string>("SDK_OnExitSuccess", msg);
    }


    public override void WXShareSuccess()
    {
        Debug.Log("WXShareSuccess: -----------------");

        // The WeChat share callbacks carry no data, so they pass reqID -1, the WeChat platform and
        // an empty table to the shared handler.
        OnShareResultHandler(-1, cn.sharesdk.unity3d.ResponseState.Success,
            cn.sharesdk.unity3d.PlatformType.WeChat,
            new System.Collections.Hashtable());
    }

    public override void WXShareCancel()
    {
        Debug.Log("WXShareCancel: -----------------");

        OnShareResultHandler(-1, cn.sharesdk.unity3d.ResponseState.Cancel,
            cn.sharesdk.unity3d.PlatformType.WeChat,
            new System.Collections.Hashtable());
    }

    public override void WXShareFailed()
    {
        Debug.Log("WXShareFailed: -----------------");
        OnShareResultHandler(-1, cn.sharesdk.unity3d.ResponseState.Fail,
           cn.sharesdk.unity3d.PlatformType.WeChat,
           new System.Collections.Hashtable());
    }

    /// <summary>
    /// 分享回调
    /// </summary>
    /// <param name="state"></param>
    public override void OnShareResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result)
    {
        //分享的状态放在这里确认
        Debug.Log("LuaSDKListener OnShareResultHandler: ");
        // Broadcasts the state and platform as their enum names, and the result table through
        // toJson.
        Messenger.Broadcast<string,string,string>("OnShareResultHandler", state.ToString() , type.ToString() , result.toJson());
    }
}

/// <summary>
/// 负责处理来自SDK的事件
/// SDK与外界的通信是以消息的形式，所以这个类只负责转换为消息信息，让外界用
/// </summary>
public class LuaIxmeDorListener : IxmeDorListener
{
	public LuaIxmeDorListener()
    {

    }

    public override void OnTakePhoto(string str)
    {
        Debug.LogError("OnTakePhoto: " + str);
        // The string is passed on unchanged under an SDK_ message name.
        Messenger.Broadcast<string>("SDK_OnTakePhoto", str);
    }

    public void OnGetLocation(string str)
    {
        Debug.LogError("OnGetLocation: " + str);
        Messenger.Broadcast<string>("SDK_OnGetLocation", str);
        // Location updates are stopped once one result has been broadcast.
        ixmedor.IxmeDorManager.Instance.StopLocation();
    }
}
