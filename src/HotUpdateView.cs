/*
 * Drives the loading screen shown while resources are checked, unpacked and updated, and while a
 * new client package is downloaded and installed. Awake runs InitView, which subscribes every
 * handler to named Messenger events, and OnDestroy removes them again. Handlers write to one
 * progress bar and one tip label, and pop up message boxes whose buttons call back into
 * AssetUpdateManager or quit the game. Simulated progress runs as a single coroutine on
 * ThreadManager and is stopped whenever a real stage begins, so two writers never fight over the
 * bar. The client download runs on this component and keeps its own stall timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HotUpdateView : MonoBehaviour
{
	public UIWidget mainView;

    public UISlider progressBar;

    public UILabel txtTip;

    public UILabel txtVersion;

    public GameObject btnNotice;

    public AudioSource initAudio;

    private bool isCheckWifiForDown;

    /// <summary>
    /// Highest index used in m_dotStr; Update wraps m_dotCount back to 0 once it goes past this
    /// value.
    /// </summary>
    private float m_dotMax = 3f;

    private string[] m_dotStr = new string[]
    {
        string.Empty,
        ".",
        ". .",
        ". . ."
    };

    /// <summary>
    /// Stall detection for the client download: when the download progress last rose, and the value
    /// it rose to.
    /// </summary>
    private float lastDownTime;
    private float lastDownProgress;

    /// <summary>
    /// Frames counted before the dots advance; the check is a pre-increment compared with '&gt;',
    /// so the text changes every 11th frame.
    /// </summary>
    private int m_maxTick = 10;

    /// <summary>
    /// Handle of the simulated-progress coroutine; it is started on ThreadManager, so
    /// RemoveCoroutine must stop it through ThreadManager as well.
    /// </summary>
    private Coroutine m_processCoroutine;

    /// <summary>
    /// Started on this component, unlike m_processCoroutine, so DownloadClient stops it with this
    /// component's StopCoroutine.
    /// </summary>
    private Coroutine m_downloadCoroutine;

    private bool m_tipsMove;

    private string m_srcmsg;

    private int m_dotCount;

    private int m_curTick;

    private void Awake()
    {
        InitView();
    }

    public void InitView()
    {
        txtTip.text = string.Empty;
		Version version = new Version ("1.0.0.0");
        txtVersion.text = "当前版本：" + version.ToString();
		txtVersion.text = "版本：" + Application.version;
		// Replaces the app-version-only text once the resource version has been read.
		ThreadManager.Instance.StartCoroutine(UpdateVersion());
		AddListener ();

        UpdateMessage("开始检测资源更新", true);

        initAudio.Play();

        initAudio.volume = 1f;
    }

    private void AddListener()
    {
        Messenger.AddListener("UPDATE_FAIL", TryReload);
        Messenger.AddListener("DOWNLOAD_NEWCLIENT", DownloadClientEvent);
        Messenger.AddListener("OPTIONAL_NEWCLINET", DownloadOptionalEvent);
        Messenger.AddListener<string,bool>("UPDATE_MESSAGE", UpdateMessage);
        Messenger.AddListener<int, int>("UPDATE_EXTRACT", UpdateUnPack);
        Messenger.AddListener<ulong,bool>("UPDATE_SIZE", ShowUpdateSize);
        Messenger.AddListener<float,string>("UPDATE_PROGRESS", UpdateProgress);
        Messenger.AddListener("network.notReachable", ShowNetUnReach);
        Messenger.AddListener("network.netnotWifi", ShowNetNoWifi);
        Messenger.AddListener<string>("CHECK_HOTSERVER", CheckHotServer);
        Messenger.AddListener("CHECK_HOTSEVEREND", CheckHotServerEnd);
        Messenger.AddListener("CHECK_HOTSEVERFAIL", CheckHotServerFail);

        Messenger.AddListener("UNPACK_END", UnPackResOk);
        Messenger.AddListener("HOTRES_UPDATE_START", HotResUpdataStart);
        Messenger.AddListener("UPDATE_COMPLETE", OnComplete);
        Messenger.AddListener("LUABINDER_START", OnLuaBinderStart);
        Messenger.AddListener("LUABINDER_COMPLETE", OnLuaBinderComplete);
        Messenger.AddListener("LUABINDER_WILL_COMPLETE", OnLuaBinderWillComplete);

        UIEventListener.Get(btnNotice.gameObject).onClick = BtnNoticeOnClick;
    }

    private void RemoveListener()
    {

        Messenger.RemoveListener("UNPACK_END", UnPackResOk);
        Messenger.RemoveListener("UPDATE_FAIL", TryReload);
        Messenger.RemoveListener("DOWNLOAD_NEWCLIENT", DownloadClientEvent);
        Messenger.RemoveListener("OPTIONAL_NEWCLINET", DownloadOptionalEvent);
        Messenger.RemoveListener<string, bool>("UPDATE_MESSAGE", UpdateMessage);
        Messenger.RemoveListener<int, int>("UPDATE_EXTRACT", UpdateUnPack);
        Messenger.RemoveListener<ulong, bool>("UPDATE_SIZE", ShowUpdateSize);
        Messenger.RemoveListener<float, string>("UPDATE_PROGRESS", UpdateProgress);
        Messenger.RemoveListener("network.notReachable", ShowNetUnReach);
        Messenger.RemoveListener("network.netnotWifi", ShowNetNoWifi);
        Messenger.RemoveListener<string>("CHECK_HOTSERVER", CheckHotServer);
        Messenger.RemoveListener("CHECK_HOTSEVEREND", CheckHotServerEnd);
        Messenger.RemoveListener("CHECK_HOTSEVERFAIL", CheckHotServerFail);
        Messenger.RemoveListener("HOTRES_UPDATE_START", HotResUpdataStart);
        Messenger.RemoveListener("UPDATE_COMPLETE", OnComplete);
        Messenger.RemoveListener("LUABINDER_START", OnLuaBinderStart);
        Messenger.RemoveListener("LUABINDER_COMPLETE", OnLuaBinderComplete);
        Messenger.RemoveListener("LUABINDER_WILL_COMPLETE", OnLuaBinderWillComplete);
    }

    private void UnPackResOk()
    {

    }

    /// <summary>
    /// Stops any simulated progress so real update progress starts from 0 without being
    /// overwritten.
    /// </summary>
    private void HotResUpdataStart()
    {
        RemoveCoroutine();
        UpdateMessage("开始资源更新", true);
        UpdateProgress(0f);
    }

    /// <summary>
    /// After an update finishes, refreshes the version text and then initialises resources before
    /// Lua.
    /// </summary>
    private void OnComplete()
    {
		ThreadManager.Instance.StartCoroutine(UpdateVersion());
        UpdateMessage("游戏初始化中，马上就来", true);
		ResourcesManager.Initalize();
        LuaManager.Instance.Initialize();

    }

    private void OnLuaBinderStart()
    {
        RemoveCoroutine();
		UpdateProgress(0.00f);
        // Fakes progress while Lua binds: steps of 0.01 to 0.02 every 0.1 s up to 0.98, about 65
        // steps or 6.5 s, so the bar stays short of full until binding completes.
        WillSimulateProgress(0.01f, 0.02f, 0.1f, 0.98f);
    }

    private void OnLuaBinderComplete()
    {
        // Binding finishes with the managers bound, Lua started, and the whole view hidden.
        ixmedor.IxmeDorManager.Instance.Bind();
        jalveren.JALVERENManager.Instance.Bind();
        LuaManager.Instance.InitStart();
        SetActive(false);
    }

    private void OnLuaBinderWillComplete()
    {
    }

    public void SetActive(bool visible)
    {
        if (mainView != null)
        {
            NGUITools.SetActive(mainView.gameObject, visible);
        }
    }

    /// <summary>
    /// UpdateProgress runs first so the percentage reads the new bar value: 37 of 120 gives 0.308,
    /// shown as 30%. With totalCount 0 the bar is left alone and the old value is shown.
    /// </summary>
    private void UpdateUnPack(int count, int totalCount)
    {
        UpdateProgress(count , totalCount);
		UpdateMessage (string.Format ("已解包资源{0}%,此过程无需耗费流量", Mathf.FloorToInt(progressBar.value*100)), false);
    }
    private void UpdateProgress(int count, int totalCount)
    {
        Debug.Log(string.Format("开始解压资源{0}/{1}", count, totalCount));
        if (totalCount > 0)
        {
			// Multiplying by 1f forces float division; 37/120 in integers would give 0.
			UpdateProgress(count*1f/totalCount);
        }
    }
    private void UpdateProgress(float progress)
    {
        if (progressBar)
        {
            NGUITools.SetActive(progressBar.gameObject, true);
            progressBar.value = progress;
        }
    }
    private void UpdateProgress(float progress , string msg)
    {
        if (progressBar)
        {
            NGUITools.SetActive(progressBar.gameObject, true);
            progressBar.value = progress;
			// The message only changes when a progress bar is present.
			UpdateMessage (msg, false);
        }
    }
    private void UpdateProgress(float progress, ulong showTotalSize)
    {
        if (progressBar)
        {
            NGUITools.SetActive(progressBar.gameObject, true);
            progressBar.value = progress;
        }
    }

    private void DownloadClient()
    {
        // Checks the network before downloading. With no network it re-shows the prompt. Off Wi-Fi
        // it clears isCheckWifiForDown first, so confirming the re-shown prompt calls
        // DownloadClient again without the Wi-Fi check. Returning false stops here.
        bool recheck = NetworkMonitor.RunOnce(isCheckWifiForDown, delegate
        {
            DownloadClientMsg("当前网络未开启");
        }, delegate
        {
            isCheckWifiForDown = false;
            DownloadClientMsg("当前不是wifi模式,确定下载？");
        });

        if (!recheck) return;

        if (!Directory.Exists(Env.StorePath))
        {
            Directory.CreateDirectory(Env.StorePath);
        }

		// iPhone builds open the store URL from the config, while other platforms download the
		// package themselves.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.OpenURL (AssetUpdateManager.Instance.assetGameRoot.appUrl);
		} else {
			// Resets the stall timer so ShowDownloadProgress measures its 8-second limit from this
			// start.
			lastDownProgress = 0;
			lastDownTime = Time.realtimeSinceStartup;
			if (m_downloadCoroutine != null) StopCoroutine(m_downloadCoroutine);
			m_downloadCoroutine = StartCoroutine(OnDownloadClient());
		}
    }

    private void DownloadOptionalEvent()
    {
        // Re-arms the Wi-Fi check for each new prompt. Unlike the forced path, the second button
        // calls OptionalUpdate, which continues the game, and does not quit.
        isCheckWifiForDown = true;
        if (!string.IsNullOrEmpty(AssetUpdateManager.Instance.assetGameRoot.apkUpdateMsg))
        {
            DownloadOptionalClientMsg(AssetUpdateManager.Instance.assetGameRoot.apkUpdateMsg);
        }
        else
        {
            DownloadOptionalClientMsg("有新版本了，是否新下载新的客户端？");
        }
    }

    private void DownloadOptionalClientMsg(string msg)
    {
        UITools.ShowMsgBox(msg, string.Empty, "确定下载", "继续游戏", DownloadClient, AssetUpdateManager.Instance.OptionalUpdate, MessageStytle.BOTH);
    }

    private void DownloadClientEvent()
    {
        // Forced update: the prompt's second button quits the game.
        isCheckWifiForDown = true;
        if (!string.IsNullOrEmpty(AssetUpdateManager.Instance.assetGameRoot.apkUpdateMsg))
        {
            DownloadClientMsg(AssetUpdateManager.Instance.assetGameRoot.apkUpdateMsg);
        }
        else
        {
            DownloadClientMsg("有新版本了，是否新下载新的客户端？");
        }
    }

    private void DownloadClientMsg(string msg)
    {
        UITools.ShowMsgBox(msg, string.Empty, "确定下载", "退出游戏", DownloadClient, GameContorller.Quit, MessageStytle.BOTH);
    }

    private IEnumerator OnDownloadClient()
    {
		RemoveCoroutine();
		UpdateMessage("正在下载最新安装包，请耐心等待，下载完后将会重启游戏！",false);
		string packName = Path.GetFileName(Env.APPDownloadUrl);
		// A package already saved under StorePath is installed directly without downloading it
		// again.
		if (File.Exists(Env.StorePath+ packName))
		{
			DownLoadEnd(Env.StorePath + packName);
			yield break;
		}

		UnityWebRequest request = UnityWebRequest.Get(Env.APPDownloadUrl);
		AsyncOperation operation = request.Send();

		// Waits until the request finishes, errors, or stalls; a stall leaves isDone false, so the
		// failure branch below offers a retry.
		yield return ThreadManager.Instance.StartCoroutine(ShowDownloadProgress(request, operation));

		// Only a completed, error-free HTTP 200 response is written out; the whole body is held in
		// memory and written in one call.
		if (request.isDone && !request.isError && request.responseCode == 200)
		{
			File.WriteAllBytes(Env.StorePath+ packName, request.downloadHandler.data);
			DownLoadEnd(Env.StorePath + packName);
		}
		else
		{
			DownloadClientMsg("下载失败,是否重新下载？");
		}
		request.Dispose();
	}

    private void DownLoadEnd(string path)
    {
        // After a successful install launch, the folder StorePath + "game" is deleted and the game
        // quits 0.2 s later. If the launch fails, a retry prompt is shown.
        if (InstallAPK(path, true))
        {
            FileUtil.DeleteFolder(Env.StorePath + "game");
            ThreadManager.Instance.DealyCall(0.2f, GameContorller.Quit);
        }
        else
        {
            DownloadClientMsg("安装失败,是否重试？");
        }
    }

    /// <summary>
    /// Opens the APK through an ACTION_VIEW intent with a file Uri and the Android package MIME
    /// type, started from Unity's current activity. Any Java-side exception is logged and turned
    /// into false. DownLoadEnd passes true, so the explicit installer target below is skipped
    /// there.
    /// </summary>
    public bool InstallAPK(string path, bool bReTry = true)
    {
        try
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            string actionView = intentClass.GetStatic<string>("ACTION_VIEW");
            int flagNewTask = intentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", actionView);
            AndroidJavaObject apkFile = new AndroidJavaObject("java.io.File", path);
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("fromFile", apkFile);
            intent.Call<AndroidJavaObject>("setDataAndType", uri, "application/vnd.android.package-archive");
            if (!bReTry)
            {
                // Without retry, the intent gets FLAG_ACTIVITY_NEW_TASK and is aimed at the system
                // package installer activity.
                intent.Call<AndroidJavaObject>("addFlags", flagNewTask);
                intent.Call<AndroidJavaObject>("setClassName", "com.android.packageinstaller", "com.android.packageinstaller.PackageInstallerActivity");
            }
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intent);
            Debug.Log("Install New Apk Ok");
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Error Install APK:" + e.Message + " -- " + e.StackTrace + "  bRetry=" + bReTry);
            return false;
        }
    }

    private IEnumerator ShowDownloadProgress(UnityWebRequest request, AsyncOperation operation)
    {
        while (!request.isDone && !request.isError)
        {
            // Gives up when the progress has not risen for more than 8 s. For example, if it stays
            // at 0.42 from t=10 s on, the loop ends once the time passes 18 s.
            if (Time.realtimeSinceStartup - lastDownTime > 8)
            {
                yield break;
            }

            if (lastDownProgress < request.downloadProgress)
            {
                lastDownProgress = request.downloadProgress;
                lastDownTime = Time.realtimeSinceStartup;
            }
            UpdateProgress(request.downloadProgress);
            yield return null;
        }
    }

    private void CheckHotServer(string msg)
    {
        UpdateMessage(msg, true);
        // Simulates the server check with steps of 0.01 to 0.05 every 0.1 s up to 1, about 34
        // steps on average.
        WillSimulateProgress(0.01f , 0.05f , 0.1f);
    }

    private void CheckHotServerEnd()
    {
        RemoveCoroutine();
        ThreadManager.Instance.StartCoroutine(DoCheckHotServerEnd());
    }

    /// <summary>
    /// Finishes the bar in two visible steps when it is below 0.8: from 0.4 it jumps to 0.8, waits
    /// one frame, then sets 1.
    /// </summary>
    private IEnumerator DoCheckHotServerEnd()
    {
        if (progressBar.value < 0.8)
        {
            UpdateProgress(0.8f);
            yield return new WaitForEndOfFrame();
        }
        UpdateProgress(1f);
    }

    private void CheckHotServerFail()
    {
        string msgStr = "暂时连接不上资源服务器，请稍后重试";
        // Retry resumes the server check through ContinueHotServer, whereas TryReload retries with
        // ContinueUpdate.
        Action sureAction = AssetUpdateManager.Instance.ContinueHotServer;
        UITools.ShowMsgBox(msgStr, string.Empty, "重新尝试", "退出游戏", sureAction, GameContorller.Quit, MessageStytle.BOTH);
    }

    private void WillSimulateProgress(float min , float max , float Interval , float maxProcess = 1f)
    {
        // Stops any running simulation first, so only one fake progress loop writes to the bar.
        RemoveCoroutine();
        m_processCoroutine = ThreadManager.Instance.StartCoroutine(SimulateProgress(min, max, Interval, maxProcess));
    }

    private IEnumerator SimulateProgress(float min , float max , float Interval , float maxProcess = 1f)
    {
        float curProcess = 0f;
        // A maxProcess outside 0..1 falls back to 1. The loop can overshoot it by up to one step,
        // because it stops only after curProcess reaches the limit.
        if(maxProcess > 1f || maxProcess < 0f)
        {
            maxProcess = 1f;
        }
        while (curProcess < maxProcess)
        {
            curProcess += UnityEngine.Random.Range(min , max);
            UpdateProgress(curProcess);
            yield return  new WaitForSeconds(Interval);
        }
    }

    /// <summary>
    /// 动态显示提示文本
    /// </summary>
    /// <param name="msg"></param>
    private void UpdateMessage(string msg , bool istips = false)
    {
        // With istips false the text stays static, because Update returns early. The dots restart
        // from none each time, but m_curTick is not reset.
        m_tipsMove = istips;
        m_srcmsg = msg;
        m_dotCount = 0;
        txtTip.text = msg;
    }

    private void Update()
    {
        if (string.IsNullOrEmpty(m_srcmsg) || !m_tipsMove)
        {
            return;
        }
        // Cycles the suffix through m_dotStr index 0, 1, 2, 3, then back to 0.
        if(++m_curTick > m_maxTick)
        {
            if(++m_dotCount > m_dotMax)
            {
                m_dotCount = 0;
            }
            m_curTick = 0;
            txtTip.text = m_srcmsg + m_dotStr[m_dotCount];
        }
    }

    private void ShowUpdateSize(ulong size , bool isForce)
    {
        string sizestr = Util.FormatByteSize(size);
        string msg = string.Format("游戏需下载资源更新包({0}),立即下载,体验全新游戏？", sizestr);
        string title = string.Empty;
        // Config title and non-empty content replace the default message, which shows the
        // formatted size.
        if(AssetUpdateManager.Instance.assetGameRoot != null)
        {
            title = AssetUpdateManager.Instance.assetGameRoot.title;
            if (!string.IsNullOrEmpty(AssetUpdateManager.Instance.assetGameRoot.content)) msg = AssetUpdateManager.Instance.assetGameRoot.content;
        }
        UITools.ShowMsgBox(msg, title, "立即下载", "退出游戏", AssetUpdateManager.Instance.ContinueUpdate, GameContorller.Quit,MessageStytle.OK);
    }

    private void ShowNetUnReach()
    {
        // The running updater is stopped before asking, and the retry button resumes it with
        // ContinueUpdate.
        AssetUpdater updater = AssetUpdateManager.Instance.GetUpdater();
        if (updater != null)
        {
            updater.Stop();
        }

        string msgStr = "加载资源失败,请确定您的网络是否正常,手机是否有足够空间?";
        Action sureAction = AssetUpdateManager.Instance.ContinueUpdate;

        UITools.ShowMsgBox(msgStr, string.Empty, "重新尝试", "退出游戏", sureAction, GameContorller.Quit, MessageStytle.BOTH);
    }

    private void ShowNetNoWifi()
    {
        AssetUpdater updater = AssetUpdateManager.Instance.GetUpdater();
        if (updater != null)
        {
            updater.Stop();
        }
        UITools.ShowMsgBox("您已切换到非WIFI环境,还差一点就可以进入游戏了,继续下载剩余资源开启全新体验！", string.Empty, "继续下载", "退出游戏", () =>
         {
             // wifiNotice is cleared before resuming the update.
             AssetUpdateManager.Instance.wifiNotice = false;
             AssetUpdateManager.Instance.ContinueUpdate();
         }, GameContorller.Quit, MessageStytle.OK);
    }

    private void TryReload()
    {
        string msgStr = "暂时连接不上资源服务器，请稍后重试";
        Action sureAction = AssetUpdateManager.Instance.ContinueUpdate;
        UITools.ShowMsgBox(msgStr, string.Empty, "重新尝试", "退出游戏", sureAction, GameContorller.Quit, MessageStytle.BOTH);
    }

    public void OnDestroy()
    {
        // Stops the audio and unsubscribes every Messenger handler, so events raised after
        // destruction no longer reach this view.
        Dispose();
    }

    public void Dispose()
    {
        initAudio.Stop();
        RemoveListener();
    }

    private void RemoveCoroutine()
    {
        if (m_processCoroutine != null)
        {
            ThreadManager.Instance.StopCoroutine(m_processCoroutine);
            m_processCoroutine = null;
        }
    }

    ///加载配置的版本信息公告
    private void BtnNoticeOnClick(GameObject btn)
    {
        // Both a title and content are needed; otherwise the click does nothing.
        if (AssetUpdateManager.Instance.assetGameRoot != null)
        {
            string title    = AssetUpdateManager.Instance.assetGameRoot.title;
            string content  = AssetUpdateManager.Instance.assetGameRoot.content;
            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(content))
            {
                UITools.ShowMsgBox(content, title, "知道了", string.Empty, null, null, MessageStytle.OK);
            }
        }
    }

	private IEnumerator UpdateVersion()
	{
		// Waits for the app version file to be read before asking for the runtime version of
		// "game".
		yield return ThreadManager.Instance.StartCoroutine (AssetConfigHandle.ReadAPPVersion (null));

		AssetGameVersion runtimeVersionInfo = AssetConfigHandle.GetRuntimeVersionInfo ("game");
		txtVersion.text = "版本：" + Application.version + " Res:" + runtimeVersionInfo.version;
	}
}
