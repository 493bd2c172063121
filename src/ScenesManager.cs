/*
 * Static scene switching that reports start, progress and end through Messenger and runs one Lua
 * callback once a load completes. Each load subscribes LoadSceneEnd to sceneLoaded, and that
 * handler removes itself, then runs and disposes the stored callback. Unloads pair with
 * UnLoadSceneEnd in the same way. A virtual name can override the reported current scene until the
 * next real load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using LuaInterface;
using System;

public sealed class ScenesManager
{
    /// <summary>
    /// Holds the callback from the latest load request. A newer request replaces it before the
    /// earlier load ends.
    /// </summary>
    static LuaFunction wantFinishCall;
    /// <summary>
    /// Set only by LoadVirtualScene and cleared by every real load.
    /// </summary>
    static string virtualSceneName;
    public static Scene CurrentScene
    {
        get
        {
            return SceneManager.GetActiveScene();
        }
    }

    public static string CurrentSceneName
    {
        get
        {
            return string.IsNullOrEmpty(virtualSceneName) ? CurrentScene.name : virtualSceneName;
        }
    }
    /// <summary>
    /// 同步加载
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="needLoading"></param>
    public static void LoadScene(string sceneName,bool needLoading = false)
    {
        Guard.NotEmptyOrNull(sceneName, "param sceneName is null");
        virtualSceneName = null;
        // Unity completes LoadScene on the next frame, so the handler subscribed below, and the
        // callback stored by the overload after this call, are in place before sceneLoaded fires.
        SceneManager.LoadScene(sceneName,LoadSceneMode.Single);
        Messenger.Broadcast("START_LOADSCENE");
        SceneManager.sceneLoaded += LoadSceneEnd;
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 同步加载
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="finishCall"></param>
    public static void LoadScene(string sceneName, LuaFunction finishCall) 
    {
        virtualSceneName = null;
        LoadScene(sceneName);
        wantFinishCall = finishCall;
    }

    /// <summary>
    /// 异步加载
    /// </summary>
    public static void LoadSceneAsync(string sceneName)
    {
        Guard.NotEmptyOrNull(sceneName, "param sceneName is null");
        virtualSceneName = null;
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        SingleMono<ThreadManager>.Instance.MainThread(LoadSceneAsync(operation));
        Messenger.Broadcast("START_LOADSCENE");
        SceneManager.sceneLoaded += LoadSceneEnd;
    }

    /// <summary>
    /// 虚拟加载场景
    /// 当逻辑已经加载了所需场景，但是显示场景还没有及时切换，反向通知场景切换
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="finishCall"></param>
    public static void LoadVirtualScene(string sceneName, LuaFunction finishCall)
    {
        // Changes only the name reported by CurrentSceneName, without loading anything. The
        // callback then runs at once and is disposed whether or not it throws.
        virtualSceneName = sceneName;
        try {
            if (finishCall != null) {
                finishCall.Call();
                finishCall.Dispose();
                finishCall = null;
            }
        } catch (Exception e) {
            Debug.LogException(e);
            if (finishCall != null) {
                finishCall.Dispose();
                finishCall = null;
            }
        }
    }

    /// <summary>
    /// 异步加载 回溯型
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="finishCall"></param>
    public static void LoadSceneAsync(string sceneName, LuaFunction finishCall)
    {
        virtualSceneName = null;
        LoadSceneAsync(sceneName);
        wantFinishCall = finishCall;
    }

    /// <summary>
    /// 请求加载场景
    /// </summary>
    static IEnumerator LoadSceneAsync(AsyncOperation operation)
    {
        int displayProgress = 0;
        int toProgress = 0;
        // Holding activation off lets the bar count from 1 to 10, one step per frame, before the
        // scene may switch, so even a quick load waits those ten frames.
        operation.allowSceneActivation = false;
        toProgress = 10;
        while (displayProgress < toProgress)
        {
            displayProgress++;
            Messenger.Broadcast<int>("PROGRESS_LOADSCENE", displayProgress);
            yield return new WaitForEndOfFrame();
        }
        operation.allowSceneActivation = true;
    }

    /// <summary>
    /// 场景加载完毕，移除监听
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="mode"></param>
    static void LoadSceneEnd(Scene scene, LoadSceneMode mode)
    {
        UITools.HideLoading((int)UILoadType.LoadingCircle);
        Messenger.Broadcast("END_LOADSCENE");
        // The handler removes itself, so it runs once for each load that subscribed it.
        SceneManager.sceneLoaded -= LoadSceneEnd;
        try
        {
            if (wantFinishCall != null)
            {
                // The callback is cleared and disposed on both success and exception, so it cannot
                // run again on a later load.
                wantFinishCall.Call();
                wantFinishCall.Dispose();
                wantFinishCall = null;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            if (wantFinishCall != null)
            {
                wantFinishCall.Dispose();
                wantFinishCall = null;
            }
        }
    }

    /// <summary>
    /// 同步释放
    /// </summary>
    public static void UnLoadScene(string sceneName)
    {
        Guard.NotEmptyOrNull(sceneName, "param sceneName is null");
        SceneManager.UnloadSceneAsync(sceneName);
        // UnLoadSceneEnd removes its own subscription once the unload completes.
        SceneManager.sceneUnloaded += UnLoadSceneEnd;
        Messenger.Broadcast("START_UNLOADSCENE");
    }

    /// <summary>
    /// 场景释放完毕，执行回调
    /// </summary>
    /// <param name="scene"></param>
    static void UnLoadSceneEnd(Scene scene)
    {
        Messenger.Broadcast("END_UNLOADSCENE");
        SceneManager.sceneUnloaded -= UnLoadSceneEnd;
    }
}
