/*
 * Moves one sub-game's resources from the app package and the update server into the store folder
 * on disk. Construction starts CheckDo, which decides through NeedUnPack whether packaged files
 * must be copied out by UnPack, and then goes on to Update. Update reads the server config,
 * compares a remote file list by MD5 and queues the changed files. OnUpdate downloads the queue
 * through DoLoadCDNFiles, retries failures, records the new version and calls Finish. The three
 * file-name maps and the coroutine handles are the state shared between these steps, and all
 * progress reaches the UI only as Messenger broadcasts.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using LuaInterface;
using System.Collections.Generic;
using System.IO;

public class AssetUpdater {
    /// <summary>
    /// Update casts the server's integer updateType straight to this enum, so the order of these
    /// members has to match the server's numbering.
    /// </summary>
    public enum UpdateType
    {
        RESNONE = 0,                    //资源无需更新----正常--------不需要更新资源不需要更新应用
        RESOPTIONALE,                   //资源可选择更新------更新资源（都有更新内容但是可以选择）--不需要更新应用
        RESFORCE,                       //资源强制更新--------更新资源                          --不需要更新应用
        OPTIONALEDOWNLOADAPP,           //应用可选择升级
        FORCEDOWNLOADAPP,               //应用强制升级----------应用强制升级
        UPDATESTOPED,                   //暂停更新              
    }

    /// <summary>
    /// IsWoring is the only reader of this state in this class, so changing it does not suspend any
    /// running coroutine.
    /// </summary>
    private enum WorkState
    {
        FREE,               //资源无需
        PAUSE,              //更新暂停
        WORKING,            //正在更新
    }

    private bool needUnPack;
    private string gameName;
    private Action onFinish;

    // 下载文件列表
    Dictionary<string, AssetFileInfo> dicWaitDownload = new Dictionary<string, AssetFileInfo>();
	/// <summary>
	/// Keyed by file name, like the wait map. DoLoadCDNFiles adds a file on a request error, a
	/// non-200 status or an MD5 mismatch, and removes it on success.
	/// </summary>
	Dictionary<string, AssetFileInfo> dicDownloadFails = new Dictionary<string, AssetFileInfo>();
    /// <summary>
    /// Holds files fetched and verified in this run. Every DoLoadCDNFiles pass skips keys found
    /// here, so a retry pass does not fetch them again.
    /// </summary>
    Dictionary<string, AssetFileInfo> dicDownloadSucceed = new Dictionary<string, AssetFileInfo>();
    private WorkState state;
    /// <summary>
    /// These handles are kept so Stop can cancel the matching coroutine. The two cleared by their
    /// Stop helpers are set back to null, so stopping twice does nothing more.
    /// </summary>
    private Coroutine cDoLoadCDNFiles;
    private Coroutine cOnUpdate;
    private Coroutine cCheckDo;
    private Coroutine cUnPack;
    private Coroutine cUpdate;

    /// <summary>
    /// Counts the extra download passes OnUpdate makes over the failure map. It is decremented and
    /// never reset, so a later OnUpdate on the same instance gets only the passes that remain.
    /// </summary>
    private int m_trydownloadTime = 3;

    /// <summary>
    /// Rejects an empty name and then starts CheckDo at once, so creating the object begins the
    /// whole check, unpack and update sequence. onFinish is called from Finish.
    /// </summary>
    public AssetUpdater(string ganeName, Action onFinish)
    {
        Guard.NotEmptyOrNull(ganeName, "ganeName can not be null or empty");
        gameName = ganeName;
        this.onFinish = onFinish;
        state = WorkState.WORKING;
        cCheckDo = SingleMono<ThreadManager>.Instance.StartCoroutine(CheckDo());
    }

    public bool IsWoring { get { return state == WorkState.WORKING; } }

    /// <summary>
    /// Waits for NeedUnPack to set needUnPack before choosing. UnPack ends by calling Update
    /// itself, so both branches reach the server check.
    /// </summary>
    public IEnumerator CheckDo()
    {
        yield return SingleMono<ThreadManager>.Instance.StartCoroutine(NeedUnPack());
        if (needUnPack) UnPack();
        else Update();
    }

    /// <summary>
    /// Only sets needUnPack. Leaving it false when the packaged version info is missing sends
    /// CheckDo straight to Update.
    /// </summary>
    public virtual IEnumerator NeedUnPack()
    {
        Messenger.Broadcast<string>("CHECK_APPVERSION", "开始解包资源");
        yield return SingleMono<ThreadManager>.Instance.StartCoroutine(AssetConfigHandle.ReadAPPVersion());

        AssetGameVersion appGameVersion = AssetConfigHandle.GetAPPVersionInfo(gameName);
        AssetGameVersion localGameVersion = AssetConfigHandle.GetLocalVersionInfo(gameName);
        if (appGameVersion == null) yield break;        //本地包有问题，

        if (localGameVersion == null)
        {
            needUnPack = true;      //第一次启动应用，没有本地资源
        }
        else
        {
            if (!Directory.Exists(Env.StorePath + gameName)) {
                //文件有丢失
                needUnPack = true;
            }
            else {
                // System.Version compares part by part as numbers, so "1.2.10" counts as newer
                // than "1.2.9". Unpacking happens only when the packaged version is higher than
                // the stored one.
                Version localVersion = new Version(localGameVersion.version);
                Version appVersion = new Version(appGameVersion.version);
                //是否需要解包
                needUnPack = localVersion < appVersion;
            }
        }
    }

    public virtual void UnPack()
    {
        cUnPack = SingleMono<ThreadManager>.Instance.StartCoroutine(UnPack(true));
    }

    public virtual IEnumerator UnPack(bool isOverride)
    {
        //复制一份图标到持久化目录，用做微信分享图标需求
        if (!File.Exists(Env.StoreIconPath))
        {
            FileUtil.CreateFolderForFile(Env.StoreIconPath);
            yield return FileUtil.ShearOutFile(Env.AppIconPath, Env.StoreIconPath);
        }

        // If the packaged list has no entry for this game, nothing is copied and the stored
        // version is left alone, but the code still goes on to Update.
        yield return SingleMono<ThreadManager>.Instance.StartCoroutine(AssetConfigHandle.ReadAppFileList());
        AssetFileNode fileNode = AssetConfigHandle.GetAppFileList(gameName);
        if (fileNode != null)
        {
            Messenger.Broadcast<string, bool>("UPDATE_MESSAGE", "开始解包资源", true);
            bool needUnPack = false;
            //解压App资源
            for (int i = 0; i < fileNode.assetFiles.Length; i++)
            {
                string localFilePath = Path.Combine(Env.StorePath, fileNode.assetFiles[i].fileName);
                string appFilePath = Path.Combine(Env.AppContentPath, fileNode.assetFiles[i].fileName);

                if (!File.Exists(localFilePath))
                {
                    needUnPack = true;
                }
                else
                {
                    if (fileNode.assetFiles[i].md5 != Util.MD5File(localFilePath)) needUnPack = true;
                }
                if (needUnPack)
                {
                    FileUtil.CreateFolderForFile(localFilePath);
                    yield return FileUtil.ShearOutFile(appFilePath, localFilePath);
                }
                // After each entry, copied or not, this sends the number done and the total (the
                // third of 40 files sends 3 and 40), then waits a frame so the UI can draw it.
                Messenger.Broadcast<int, int>("UPDATE_EXTRACT", i + 1, fileNode.assetFiles.Length);
                yield return new WaitForEndOfFrame();
            }

            AssetGameVersion appVersion = AssetConfigHandle.GetAPPVersionInfo(gameName);
            // Storing the packaged version as the local one makes the next NeedUnPack see equal
            // versions and skip unpacking.
            AssetConfigHandle.SetLocalVersion(gameName, appVersion.version);
        }
        yield return new WaitForEndOfFrame();
        Update();
    }


    /// <summary>
    /// Marks the updater as working and keeps the coroutine in cUpdate so Stop can cancel it.
    /// Passing true allows the app-download check inside Update.
    /// </summary>
    public virtual void Update()
    {
        state = WorkState.WORKING;
        cUpdate = SingleMono<ThreadManager>.Instance.StartCoroutine(Update(true));
    }

    /// <summary>
    /// Skips the resource download entirely and completes through Finish.
    /// </summary>
    public virtual void OptionalUpdate()
    {
        Finish();
    }

    /// <summary>
    /// The server config must be fetched first, because GetGameInfo and NeedDownLoad read it. The
    /// per-file comparison runs only after the early exits for the editor, missing info,
    /// maintenance, no update and app upgrade.
    /// </summary>
    public virtual IEnumerator Update(bool isOverride)
    {
        Messenger.Broadcast("UNPACK_END");
        //获取PHP配置
        yield return SingleMono<ThreadManager>.Instance.StartCoroutine(SingleMono<AssetUpdateManager>.Instance.RequestPHPGameInfo());

        if (Global.IS_EDITOR)
        {
            Finish();
            yield break;
        }
        //子游戏请求
        AssetGameInfo gameInfo = SingleMono<AssetUpdateManager>.Instance.GetGameInfo(gameName);

        // This path ends after the broadcast without calling Finish, so onFinish is not called.
        if (gameInfo == null)
        {
            //网络状况异常
            Messenger.Broadcast("CHECK_HOTSEVERFAIL");
            yield break;
        }

        UpdateType subGameUpType = (UpdateType)gameInfo.updateType;
        if(subGameUpType == UpdateType.UPDATESTOPED && SingleMono<AssetUpdateManager>.Instance.assetGameRoot != null)
        {
            //弹出提示维护说明 
            string title = SingleMono<AssetUpdateManager>.Instance.assetGameRoot.title;
            string content = SingleMono<AssetUpdateManager>.Instance.assetGameRoot.content;
            // The maintenance box appears only when both the title and the content are non-empty,
            // and its confirm action quits. If either one is empty, the code falls through to the
            // normal checks.
            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(content) && subGameUpType == UpdateType.UPDATESTOPED )
            {
                UITools.ShowMsgBox(content, title, "稍候再来", string.Empty, GameContorller.Quit, null, MessageStytle.OK); //退出游戏
                yield break;
            }
        }

        // RESNONE finishes early only when the game folder exists. A missing folder still goes
        // through the file comparison below.
        if(subGameUpType == UpdateType.RESNONE && Directory.Exists(Env.StorePath + gameName)) {
            Finish();
            yield break;
        }

        // An app upgrade, forced or optional, takes priority over resource files. DownLoad only
        // broadcasts a prompt, and this coroutine ends without calling Finish.
        if (isOverride && NeedDownLoad())
        {
            DownLoad();
            yield break;
        }

        yield return SingleMono<ThreadManager>.Instance.StartCoroutine(AssetConfigHandle.ReadRemoteFileList());
        AssetFileNode remoteFileList = AssetConfigHandle.GetRemoteFileList(gameName);
        // A missing remote list counts as nothing to update: Finish runs and onFinish is still
        // called.
        if (remoteFileList == null)
        {
            Finish();
            Debug.LogError("remoteFileList is null");
            yield break;
        }

        bool needUpdate = false;

        // All three maps are reset before the queue is rebuilt, so every check starts from empty
        // wait, failure and success maps.
        InitLoadFile();

        for (int i = 0; i < remoteFileList.assetFiles.Length; i++)
        {
            AssetFileInfo fileInfo = remoteFileList.assetFiles[i];
            // An entry whose name resolves outside the store folder is logged and skipped, so it
            // is neither deleted nor queued.
            if (!IsInsideStorePath(fileInfo.fileName))
            {
                Debug.LogError(string.Format("invalid file name in remote file list:{0}", fileInfo.fileName));
                continue;
            }
            string filePath = Path.Combine(Env.StorePath, fileInfo.fileName);

            // A file is queued when it is missing or its MD5 differs. The old local copy is
            // deleted first, so no outdated file stays at that path while it waits for download.
            needUpdate = !File.Exists(filePath) || fileInfo.md5 != Util.MD5File(filePath);
            if (needUpdate)
            {
                FileUtil.DeleteFile(filePath);
                if (!dicWaitDownload.ContainsKey(fileInfo.fileName)) dicWaitDownload.Add(fileInfo.fileName, fileInfo);

                Debug.Log(string.Format("needdownload file:{0}", fileInfo.fileName));
            }
        }

        //检查结束
        Messenger.Broadcast("CHECK_HOTSEVEREND");
        yield return new WaitForSeconds(0.1f);

        if (dicWaitDownload.Count <= 0)
        {
            Finish();
            yield break;
        }

        // For RESFORCE the notice box is given no callback, so it does not hold back the download
        // below.
        if (subGameUpType == UpdateType.RESFORCE
         && SingleMono<AssetUpdateManager>.Instance.assetGameRoot != null)
        {
            string strTitle = SingleMono<AssetUpdateManager>.Instance.assetGameRoot.title;
            string strContent = SingleMono<AssetUpdateManager>.Instance.assetGameRoot.content;
            if (!string.IsNullOrEmpty(strTitle) && !string.IsNullOrEmpty(strContent))
            {
                UITools.ShowMsgBox(strContent, strTitle, "我知道了", string.Empty, null, null, MessageStytle.OK);
            }
        }
        //检查资源大小
        if (IsExceedSize() && !NetworkMonitor.WifiNet)
        {
            float scaling = SingleMono<AssetUpdateManager>.Instance.assetGameRoot.upSizeScaling;
            if (scaling <= 0f) scaling = 1;
            // For example, 50,000,000 queued bytes with a scaling of 1.2 are reported as
            // 60,000,000. A zero or negative scaling reports the raw size.
            ulong totalSizecaling =(ulong)((float)GetUpdateSize() * scaling);
            Messenger.Broadcast<ulong, bool>("UPDATE_SIZE", totalSizecaling, subGameUpType == UpdateType.RESFORCE);
        }
        else
        {
            OnUpdate();
        }
    }
    /// <summary>
    /// Cancels any earlier OnUpdate coroutine before starting a new one, so only one download loop
    /// runs per updater.
    /// </summary>
    public void OnUpdate()
    {
        state = WorkState.WORKING;
        StopCoroutineOnUpdate();
        cOnUpdate = SingleMono<ThreadManager>.Instance.StartCoroutine(OnUpdate(true));
    }
    public IEnumerator OnUpdate(bool isOvrride)
    {
        yield return new WaitForEndOfFrame();
        Messenger.Broadcast("HOTRES_UPDATE_START");
        NetworkMonitor.Run(0.5f, SingleMono<AssetUpdateManager>.Instance.wifiNotice);
        yield return new WaitForEndOfFrame();
        StopCoroutineDoLoadCDNFiles();
        // Assigning and yielding in one step stores the handle for StopCoroutineDoLoadCDNFiles and
        // also makes this coroutine wait until the pass ends.
        yield return cDoLoadCDNFiles = SingleMono<ThreadManager>.Instance.StartCoroutine(DoLoadCDNFiles(dicWaitDownload));
        if (dicDownloadFails.Count > 0)
        {
            // Every remaining try runs a pass over the failure map. Once that map is empty, the
            // later passes fetch nothing.
            while (m_trydownloadTime > 0)
            {
                //更新失败
                m_trydownloadTime--;
                yield return new WaitForEndOfFrame();
                StopCoroutineDoLoadCDNFiles();
                yield return cDoLoadCDNFiles = SingleMono<ThreadManager>.Instance.StartCoroutine(DoLoadCDNFiles(dicDownloadFails));
            }
        }
        // Failures left after all tries end the run with UPDATE_FAIL and no Finish, so onFinish is
        // not called.
        if (dicDownloadFails.Count > 0)
        {
            //更新失败
            NetworkMonitor.Stop();
            Messenger.Broadcast("UPDATE_FAIL");
            yield break;
        }
        yield return SingleMono<ThreadManager>.Instance.StartCoroutine(AssetConfigHandle.ReadRemoteVersion());
        AssetGameVersion remoteVersion = AssetConfigHandle.GetRemoteVersion(gameName);
        // The stored version moves to the remote one only after every queued file has been
        // verified. If the remote version is missing, the old one stays, but Finish still runs.
        if (remoteVersion != null) AssetConfigHandle.SetLocalVersion(gameName, remoteVersion.version);
        NetworkMonitor.Stop();
        Finish();
    }

    IEnumerator DoLoadCDNFiles(Dictionary<string, AssetFileInfo> downfiles)
    {
        // Works on a copy because on retry passes the argument is dicDownloadFails itself, and the
        // loop below removes entries from that map.
        Dictionary<string, AssetFileInfo> dicFiles = new Dictionary<string, AssetFileInfo>(downfiles);

        string random = SystemTime.GetRandomNow();
        ulong updatedSize = 0;
        // totalSize always covers the whole wait map, also on retry passes, so progress is
        // measured against the full update.
        ulong totalSize = GetUpdateSize();

        //从需要下载的列表里 先筛选掉之前已经下载成功的 这样别的游戏就也不会重复下载了
        foreach (KeyValuePair<string, AssetFileInfo> kv in dicDownloadSucceed)
        {
            if (dicFiles.ContainsKey(kv.Key))
            {
                dicFiles.Remove(kv.Key);
            }
        }

        foreach (KeyValuePair<string, AssetFileInfo> kv in dicFiles)
        {
            updatedSize += kv.Value.size;
        }

        float scaling = SingleMono<AssetUpdateManager>.Instance.assetGameRoot.upSizeScaling;
        if (scaling <= 0f) scaling = 1;
        ulong showTotalSize = (ulong)((float)totalSize * scaling);

        // Before this line updatedSize holds the bytes still to fetch, so subtracting gives the
        // bytes already done. With 100 MB in total and 30 MB left, it starts at 70 MB and reports
        // 0.7 before any request.
        updatedSize = totalSize - updatedSize;
        if (updatedSize < 0 || updatedSize > totalSize)
        {
            updatedSize = 0;
        }
        else
        {
            if (updatedSize != 0)
            {
                float p = (float)updatedSize * 1.0f / (float)totalSize;
                string progressMsg = string.Format("正在更新({0}/{1})",Util.FormatByteSize((float)updatedSize * scaling),Util.FormatByteSize(showTotalSize));
                Messenger.Broadcast<float,string>("UPDATE_PROGRESS", p, progressMsg);
            }
        }

        foreach (KeyValuePair<string, AssetFileInfo> kv in dicFiles)
        {
            // One value from SystemTime.GetRandomNow is added as "?v=" to every URL in this pass.
            string remoteFilePath = Env.RemoteAssetsUrl + kv.Key + "?v=" + random;
            UnityWebRequest request = UnityWebRequest.Get(remoteFilePath);
            yield return request.Send();
            if (request.isError || request.responseCode != 200)
            {
                Debug.LogError(string.Format("request download fail {0}", remoteFilePath));
                request.Dispose();
                AddLoadFailFile(kv.Value);
                continue;
            }
            if (!IsInsideStorePath(kv.Value.fileName))
            {
                Debug.LogError(string.Format("request download invalid file name {0}", remoteFilePath));
                request.Dispose();
                AddLoadFailFile(kv.Value);
                continue;
            }
            string localFilePath = Path.Combine(Env.StorePath, kv.Value.fileName);
            FileUtil.CreateFolderForFile(Env.StorePath + kv.Value.fileName);
            // Data is written to disk before it is checked. A file whose MD5 does not match the
            // list is deleted again and counted as failed, so only verified files stay on disk.
            File.WriteAllBytes(localFilePath, request.downloadHandler.data);
            request.Dispose();
            if (kv.Value.md5 != Util.MD5File(localFilePath))
            {
                Debug.LogError(string.Format("request download md5 mismatch {0}", remoteFilePath));
                FileUtil.DeleteFile(localFilePath);
                AddLoadFailFile(kv.Value);
                continue;
            }
            Debug.LogWarning(string.Format("request download succeed {0}-----", remoteFilePath));
            // A verified file leaves the failure map and joins the success map, so later passes
            // skip it. Progress grows by the file's listed size, not by the bytes received.
            RemoveLoadFailFile(kv.Value);
            AddLoadSucceedFile(kv.Value);
            updatedSize += kv.Value.size;
            float progress = (float)updatedSize * 1.0f / (float)totalSize;
            string progressMsg = string.Format("正在更新({0}/{1})", Util.FormatByteSize((float)updatedSize * scaling), Util.FormatByteSize(showTotalSize));
            Messenger.Broadcast<float,string>("UPDATE_PROGRESS", progress, progressMsg);
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Builds the absolute path of store path plus name and requires it to start with the store
    /// folder plus a trailing separator. A name such as "../x" resolves above the folder and is
    /// rejected, and the separator stops a sibling folder with a longer name from matching. An
    /// empty store path means the current directory.
    /// </summary>
    private static bool IsInsideStorePath(string fileName)
    {
        if (string.IsNullOrEmpty(fileName)) return false;
        string storePath = Env.StorePath ?? string.Empty;
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(storePath) ? "." : storePath);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) basePath += Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(Path.Combine(storePath, fileName));
        return fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }

    void InitLoadFile()
    {
        dicWaitDownload = new Dictionary<string, AssetFileInfo>();
        dicDownloadFails = new Dictionary<string, AssetFileInfo>();
        dicDownloadSucceed = new Dictionary<string, AssetFileInfo>();
    }

    /// <summary>
    /// Keyed by file name, so repeated failures of one file keep a single entry.
    /// </summary>
    void AddLoadFailFile(AssetFileInfo fileInfo)
    {
        if (!dicDownloadFails.ContainsKey(fileInfo.fileName))
        {
            dicDownloadFails.Add(fileInfo.fileName, fileInfo);
        }
    }
    void RemoveLoadFailFile(AssetFileInfo fileInfo)
    {
        if (dicDownloadFails.ContainsKey(fileInfo.fileName))
        {
            dicDownloadFails.Remove(fileInfo.fileName);
        }
    }
    void AddLoadSucceedFile(AssetFileInfo fileInfo)
    {
        // Adds the file only when its name is absent from the failure map. DoLoadCDNFiles removes
        // it from that map just before calling this.
        if (!dicDownloadFails.ContainsKey(fileInfo.fileName))
        {
            dicDownloadSucceed.Add(fileInfo.fileName, fileInfo);
        }
    }
    void RemoveLoadSucceedFile(AssetFileInfo fileInfo)
    {
        if (dicDownloadFails.ContainsKey(fileInfo.fileName))
        {
            dicDownloadSucceed.Remove(fileInfo.fileName);
        }
    }

    /// <summary>
    /// Returns true only when the updater is switched on, the game is listed in the server config
    /// and its type is an app upgrade. Every resource type returns false.
    /// </summary>
    public virtual bool NeedDownLoad()
    {
        if(!SingleMono<AssetUpdateManager>.Instance.isOpen) return false;
        AssetGameInfo gameInfo = Array.Find(SingleMono<AssetUpdateManager>.Instance.assetGameRoot.assetGames, (g) => g.gameName == gameName);
        if (gameInfo == null) return false;
        return gameInfo.updateType == (int)UpdateType.FORCEDOWNLOADAPP
            || gameInfo.updateType == (int)UpdateType.OPTIONALEDOWNLOADAPP;
    }

    /// <summary>
    /// Looks the game up again in the server config and only broadcasts which upgrade prompt to
    /// show. Other update types broadcast nothing.
    /// </summary>
    public virtual void DownLoad()
    {
        AssetGameInfo gameInfo = Array.Find(SingleMono<AssetUpdateManager>.Instance.assetGameRoot.assetGames, (g) => g.gameName == gameName);
        if (gameInfo == null)
        {
            Debug.LogError(string.Format("AssetUpdater Download error: gameinfo:{0} not found", gameName));
            return;
        }

        if (gameInfo.updateType == (int)UpdateType.FORCEDOWNLOADAPP)
        {
            Messenger.Broadcast("DOWNLOAD_NEWCLIENT");
        } else if (gameInfo.updateType == (int)UpdateType.OPTIONALEDOWNLOADAPP)
        {
            Messenger.Broadcast("OPTIONAL_NEWCLINET");
        }
    }

    bool IsExceedSize()
    {
        // Converts bytes to megabytes and rounds before comparing with thresholdSize. With a
        // threshold of 15, 15.6 MB rounds to 16 and exceeds it, while 15.4 MB rounds to 15 and
        // does not.
        return Math.Round(GetUpdateSize() * 1.0f / 1024f / 1024f) > SingleMono<AssetUpdateManager>.Instance.thresholdSize;
    }

    /// <summary>
    /// Sums the listed sizes of the queued files. It reads only the wait map, so it is zero after
    /// InitLoadFile until the comparison loop fills that map.
    /// </summary>
    public ulong GetUpdateSize()
    {
        ulong updateSize = 0;
        foreach (KeyValuePair<string, AssetFileInfo> kv in dicWaitDownload)
        {
            updateSize += kv.Value.size;
        }
        return updateSize;
    }

    public virtual void Stop()
    {
        // Stop leaves the three maps untouched, so a later OnUpdate works from the same queue and
        // skips files already verified.
        state = WorkState.FREE;
        // The reads these steps wait on (versions, server config, file list) run to their end on their own.
        if (cCheckDo != null) SingleMono<ThreadManager>.Instance.StopCoroutine(cCheckDo);
        if (cUnPack != null) SingleMono<ThreadManager>.Instance.StopCoroutine(cUnPack);
        if (cUpdate != null) SingleMono<ThreadManager>.Instance.StopCoroutine(cUpdate);
        NetworkMonitor.Stop();
        StopCoroutineOnUpdate();
        StopCoroutineDoLoadCDNFiles();
    }

    protected void StopCoroutineDoLoadCDNFiles()
    {
        if (cDoLoadCDNFiles != null)
        {
            SingleMono<ThreadManager>.Instance.StopCoroutine(cDoLoadCDNFiles);
            cDoLoadCDNFiles = null;
        }
    }

    protected void StopCoroutineOnUpdate()
    {
        if (cOnUpdate != null)
        {
            SingleMono<ThreadManager>.Instance.StopCoroutine(cOnUpdate);
            cOnUpdate = null;
        }
    }

    public virtual void Pause()
    {
        state = WorkState.PAUSE;
    }

    public virtual void Continue()
    {
        state = WorkState.WORKING;
    }

    /// <summary>
    /// Runs Stop first and then broadcasts completion and calls onFinish, so the callback sees the
    /// updater already free.
    /// </summary>
    public virtual void Finish()
    {
        Stop();
        Messenger.Broadcast("UPDATE_COMPLETE");
        if (onFinish != null) onFinish();
    }

}
