/*
 * Routes string messages from native code to game code through a single MonoBehaviour. The
 * Instance getter finds an existing component, or creates one on a new GameObject, and keeps it
 * across scene loads while playing. Awake points the login and Apple pay delegates at
 * JALVERENListener handlers. Other public Action fields are left for callers to assign. The entry
 * points that take a single string check their input and invoke the matching delegate if it is
 * set. StartRecordVoice and StopRecordVoice store timestamps, and OnNativeRecordStopCallback
 * reports the time between them in seconds.
 */
using UnityEngine;
using System;
using synevan.SimpleJSON;
using jalveren;

public class GameExternalAPI : MonoBehaviour
{

    /// <summary>
    /// Backing field for Instance; Awake also sets it, so a component already in the scene is
    /// returned without a search.
    /// </summary>
    private static GameExternalAPI instance;
    public static GameExternalAPI Instance
    {
        get
        {
            if (instance == null)
            {
                // An existing component in the scene is reused before a new GameObject is created,
                // so there is normally one instance.
                instance = FindObjectOfType(typeof(GameExternalAPI)) as GameExternalAPI;
                if (instance == null)
                {
                    GameObject instanceExternal = new GameObject(typeof(GameExternalAPI).Name);
                    instance = instanceExternal.AddComponent<GameExternalAPI>();
                    // DontDestroyOnLoad is applied only in play mode; a component created outside
                    // play mode stays an ordinary scene object.
                    if (Application.isPlaying)
                    {
                        DontDestroyOnLoad(instanceExternal);
                    }
                }
            }
            return instance;
        }
    }

    //接收native回调委托
    public Action<string> onWechatLogin;                            //消息回调之微信登陆    

    public Action<int> onReceiveInvitationAndEnterRoom;         //消息回调之微信接收邀请
    public Action onReceiveShareSuccessByWechat;                //消息回调之微信接收分享成功
    public Action<string, string> onAndroidRecordVoiceCallback;     //消息回调之录音回调Android
    public Action<string> onApplePayCallback;                       //消息回调之Apple内购

    public Action<string> onChannelCallback;                 //消息回调之渠道信息

    public Action onLocalMusicChoseBack;                        //消息回调之本地音乐文件选择回调


    public DateTime startRecordTime;
    public DateTime stopRecordTime;

    private string saveImagePath;

    /// <summary>
    /// -1 means no pending room. A parsed id stays here when it is not positive or when no
    /// invitation handler is assigned.
    /// </summary>
    public int roomId = -1;

    void Awake()
    {
        // Awake replaces any instance the getter found earlier and overwrites both delegates
        // below, so handlers set before Awake are lost.
        instance = this;
        onWechatLogin = JALVERENListener.Instance.OnLoginSuccess;
        onApplePayCallback = JALVERENListener.Instance.OnPaySuccess;
        Debug.Log ("GameExternalAPI Awake");

    }

    public void Init()
    {

    }

    public void OnNative2Unity(string result)
    {
        int id;
        if (result != null && result.Length > 3 && int.TryParse(result, out id))
        {
            // Only strings longer than 3 characters that read as an int are taken. For example,
            // "123456" gives 123456; "123", non-digits and values beyond the int range are ignored.
            roomId = id;
            // Only positive ids are delivered, after which the field resets to -1. For example,
            // "0000" parses to 0 and is stored but never delivered.
            if (roomId > 0 && onReceiveInvitationAndEnterRoom != null)
            {
                Debug.Log("onReceiveInvitationAndEnterRoom" + roomId);
                onReceiveInvitationAndEnterRoom(roomId);
                roomId = -1;
            }
        }

        // Every input is logged here, including strings that were rejected above.
        Debug.Log("OnAndroidResult-->" + result);
    }

    public void OnNative2UnityWechatLogin(string result)
    {
        if (result != null && result.Length > 0 && onWechatLogin != null)
        {
            Debug.LogWarning("OnLoginSuccess");

            // The raw token is wrapped in a JSON object under the key userToken, and its text form
            // is what the login handler receives.
            JSONClass userInfoClass = new JSONClass();
            userInfoClass.Add("userToken", result);

            onWechatLogin(userInfoClass.ToString());
            Debug.Log("OnLoginSuccess");
        }

        Debug.Log("OnAndroid2UnityWechatLogin-->");
    }

    public void OnNative2UnityWechatShare(string result)
    {
        // The share payload is only checked for being non-empty; the handler receives no
        // arguments.
        if (result != null && result.Length > 0 && onReceiveShareSuccessByWechat != null)
        {
            onReceiveShareSuccessByWechat();
        }

        Debug.Log("OnNative2UnityWechatShare-->" + result);
    }

    /// <summary>
    /// 本地选择音乐文件回调
    /// </summary>
    /// <param name="filePath"></param>
    public void OnNative2UnitySelectMusicFile(string filePath)
    {
        // The path is logged but not passed on; the handler only learns that a file was chosen.
        if (!string.IsNullOrEmpty(filePath))
        {
            Debug.Log("OnNative2UnitySelectMusicFile:" + filePath);
            if (onLocalMusicChoseBack != null)
            {
                onLocalMusicChoseBack();
            }
        }

    }

    //开始语音录制
    public void StartRecordVoice(string fileName)
    {
        // Read later by OnNativeRecordStopCallback together with stopRecordTime.
        startRecordTime = DateTime.Now;
    }

    //停止语音录制
    public void StopRecordVoice(bool isSend)
    {
        stopRecordTime = DateTime.Now;
    }


    //native停止录制成功后，执行回调
    public void OnNativeRecordStopCallback(string file)
    {
        Debug.Log("OnNativeRecordStopCallback-->");
        // Paths of two characters or fewer are ignored. The duration uses the last stored
        // timestamps: a start at 10:00:00.0 and a stop at 10:00:03.5 send "3.5" as the second
        // argument.
        if (file != null && file.Length > 2 && onAndroidRecordVoiceCallback != null)
        {
            TimeSpan totalSen = stopRecordTime - startRecordTime;
            onAndroidRecordVoiceCallback(file, totalSen.TotalSeconds.ToString());
        }

    }

    //播放语音
    public void PlayVoiceString(string file)
    {
    }

    //清理语音目录
    public void ClearVoiceDir()
    {
    }

    //发送微信邀请
    public void SendWechatInvitation(string title, string desc, string url)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
        }
        else
        {
        }
    }

    //发送微信分享
    public void SendWechatShare(string title, string desc, string url, string imageUrl, int type)
    {
        if (Application.isMobilePlatform == false)
        {
            return;
        }
        
    }

    //发送微信朋友圈
    public void SendWechatMoments(string title, string desc, string url)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
        }
        else
        {
        }
    }

    //发送微信登录
    public void SendWechatLogin()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
        }
        else
        {
        }
    }


    //推微信文件
    public void SendWechatShareImage(string filePath)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
        }
        else
        {
        }
    }

    //打开Native浏览器
    public void GotoNativeBrowser(string visitUrl)
    {
    }

    //Android获取channelId
    public void OnNative2UnityGetChannelIdCallback(string channelId)
    {
        Debug.Log("channelId:" + channelId);
        // Unlike the other callbacks, the channel id is forwarded even when it is null or empty.
        if(onChannelCallback!=null)
        {
            onChannelCallback(channelId);
        }
        
    }

    public void StartWebPay(string jsonStr)
    {
        Debug.Log("StartWebPay:"+jsonStr);
    }

    /// <summary>
    /// 支付宝或者微信支付完成后，执行回调
    /// </summary>
    /// <param name="jsonResult"></param>
    public void OnNativePayCallback(string jsonResult)
    {
        if (!string.IsNullOrEmpty(jsonResult))
        {
        }
    }

    public void SetApplePayInfo(string value)
    {
    }
    public void StartApplePay(string jsonStr)
    {
        
    }

    public void OnApplePayCallback(string json)
    {
        // The JSON text is passed through unchanged to the handler that Awake set.
        if(onApplePayCallback!=null)
        {
            onApplePayCallback(json);
        }
        
    }

    public void OnApplePayCheckCallback(string json)
    {
        
    }

    //打开照片
    public void OpenPhoto(string callback, string saveImagePath)
    {
        
    }

    //打开照片回调
    public void OnPhotoCallBack(string imgData)
    {
    }

    public void CallPhone(string phone)
    {
    }

    //拷贝文本到剪切板
    public void CopyTextToClipboard(string str)
    {
       
    }
}
