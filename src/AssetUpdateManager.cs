/*
 * Holds one current AssetUpdater, forwards update commands to it, and fetches the server reply
 * that says where hot-update assets live. AddUpdater refuses to start while the current updater
 * reports work. It wraps the caller's callback so that GameManager registers the game's runner
 * before the callback runs. RequestPHPGameInfo posts a JSON summary of the app and its resource
 * version. On an accepted reply it stores the CDN address under the HOTSERVERURL setting, which
 * AssetConfigHandle.ReadRemoteFileList checks, and sets Env.APPDownloadUrl. GetGameInfo looks up
 * that stored reply by game name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using LuaInterface;

public class AssetUpdateManager : SingleMono<AssetUpdateManager>
{
    private AssetUpdater currentUpdater;

    [SerializeField, Header("启用热更")]
    public bool isOpen = true;

    public AssetGameRoot assetGameRoot { get; set; }

     [SerializeField, Header("wifi提示")]
    public bool wifiNotice = true;

    [SerializeField, Header("超时阈值(S)")]
    public int overTime = 10;

    [SerializeField, Header("静默更新阈值(M)")]
    public int thresholdSize = 10;

    [Header("PHP热更地址")]
    private string phpUrl = "http://hotupdate.example:17180/sys/hotUpdate";

    /// <summary>
    /// Set while RequestPHPGameInfo waits for the server and reset on each of its exits after that;
    /// while it is true, further calls return at once.
    /// </summary>
    bool isRequesting = false;
    public static void MenuCreate()
    {
        AssetUpdateManager manager = AssetUpdateManager.Instance;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void Run(Action action)
    {
        RequestEntry(action);
    }

    void RequestEntry(Action action = null)
    {
        AddUpdater("game", action);
    }

    public AssetUpdater AddUpdater(string gameName, Action call = null)
    {
        // Returns null and keeps currentUpdater for an empty name or while the current updater is
        // still working; an updater that has finished is simply replaced.
        if (string.IsNullOrEmpty(gameName) || HasUpdaterWork())
        {
            return null;
        }
        currentUpdater = new AssetUpdater(gameName, () =>
        {
            GameManager.AddGameRunner(gameName);
            if (call != null)
                call();
        });
        return currentUpdater;
    }

    /// <summary>
    /// The name argument is not used: whichever updater is current is stopped and dropped, which
    /// also lets the next AddUpdater proceed.
    /// </summary>
    public void RemoveUpdater(string gameName)
    {
        if (currentUpdater != null)
        {
            currentUpdater.Stop();
            currentUpdater = null;
        }
    }

    public void ContinueUpdate()
    {
        if (currentUpdater != null)
        {
            currentUpdater.OnUpdate();
        }
    }

    public void ContinueHotServer()
    {
        if (currentUpdater != null)
        {
            currentUpdater.Update();
        }
    }

    public void OptionalUpdate()
    {
        if (currentUpdater != null)
        {
            currentUpdater.OptionalUpdate();
        }
    }

    public AssetUpdater GetUpdater()
    {
        return currentUpdater;
    }

    public bool HasUpdaterWork()
    {
        return currentUpdater != null && currentUpdater.IsWoring;
    }

    public IEnumerator RequestPHPGameInfo()
    {
        // Returns at once if a reply is already stored or a request is in flight, so the info is
        // fetched once unless a rejected reply cleared it.
        if (assetGameRoot != null || isRequesting)
            yield break;

        Messenger.Broadcast("CHECK_HOTSERVER", "开始检测资源更新");

        // In the editor the message is still broadcast, but no request is made and assetGameRoot
        // stays null.
        if (Global.IS_EDITOR)
            yield break;

        isRequesting = true;
        // The app version list must be loaded before CollectGameInfo runs, because
        // GetRuntimeVersionInfo falls back to it when no local version is recorded.
        yield return ThreadManager.Instance.StartCoroutine(AssetConfigHandle.ReadAPPVersion(null));

        byte[] bytes = CollectGameInfo();

        var request = new UnityWebRequest(phpUrl, "POST");
        request.uploadHandler = new UploadHandlerRaw(bytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        // A fixed 8-second timeout, separate from the overTime field.
        request.timeout = 8;
        yield return request.Send();
        if (request.isError || request.responseCode != 200)
        {
            Debug.LogError("未能请求到php的游戏信息");
            Messenger.Broadcast<string, bool>("UPDATE_MESSAGE", "暂时连接不上版本服务器，请稍后重试", false);
            isRequesting = false;
            request.Dispose();
            yield break;
        }
        if (request.isDone)
        {
            Debug.Log(request.downloadHandler.text);
            try
            {
                assetGameRoot = JsonUtility.FromJson<AssetGameRoot>(request.downloadHandler.text);
                // Only result 0 is accepted; any other reply is discarded, so the next call
                // requests again.
                if (assetGameRoot != null && assetGameRoot.result == 0)
                {
                    UnitySetting.SetString("HOTSERVERURL", assetGameRoot.cdnUrl);
                    Env.APPDownloadUrl = assetGameRoot.appUrl;
                }
                else
                {
                    assetGameRoot = null;
                }
                isRequesting = false;
            }
            catch (Exception e)
            {
                assetGameRoot = null;
                isRequesting = false;
                Debug.LogException(e);
            }
        }
        request.Dispose();
    }

    IEnumerator RequestStaticGameInfo()
    {       
        var request = UnityWebRequest.Get(phpUrl);
        isRequesting = true;
        yield return request.Send();
        if (request.isError || request.responseCode != 200)
        {
            Debug.LogError("未能请求到php的游戏信息");
            yield break;
        }
        if (request.isDone)
        {
            Debug.Log(request.downloadHandler.text);
            try
            {
                assetGameRoot = JsonUtility.FromJson<AssetGameRoot>(request.downloadHandler.text);
                if (assetGameRoot != null)
                {
                    UnitySetting.SetString("HOTSERVERURL", assetGameRoot.cdnUrl);
                    Env.APPDownloadUrl = assetGameRoot.appUrl;
                }
                isRequesting = false;
            }
            catch(Exception)
            { 
            }
        }
    }

    /// <summary>
    /// Builds the POST body as UTF-8 JSON from the channel, platform, app version, package
    /// identifier and the runtime resource version of the "game" entry.
    /// </summary>
    byte[] CollectGameInfo()
    {
        CTSGameInfo gameInfo = new CTSGameInfo();
        var version = AssetConfigHandle.GetRuntimeVersionInfo("game");
        gameInfo.channelID = jalveren.JALVERENManager.Instance.channelName();
        gameInfo.platform = Env.GetPlatformName();
        gameInfo.version = Application.version;
        gameInfo.resVersion = version.version;
        gameInfo.packName = Application.identifier;
        string gameinfo =  JsonUtility.ToJson(gameInfo);
        Debug.LogWarning("CollectGameInfo gameinfo :" + gameinfo);
        return System.Text.Encoding.UTF8.GetBytes(gameinfo);
    }

    /// <summary>
    /// Returns null until RequestPHPGameInfo has stored an accepted reply.
    /// </summary>
    public AssetGameInfo GetGameInfo(string gameName)
    {
        if (assetGameRoot == null)
            return null;
        return Array.Find(assetGameRoot.assetGames, t => t.gameName == gameName);
    }
}
