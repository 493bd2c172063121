/*
 * Runs the game's start end to end in xunit: each test gets its own temp folder holding an app
 * folder, a persistent store and a remote folder, serves the remote folder with HotUpdateServer,
 * builds the first scene and steps frames with StandInPlayerLoop until GameMain has started or a
 * prompt appears. The constructor points Unity's persistent-data, PlayerPrefs and streaming-assets
 * paths and HTTP_PROXY at those folders through environment variables. It also subscribes to
 * Messenger broadcasts so that extract, complete, fail, refusal and message-box events land in
 * lists. Run samples the view's tip, version label and progress bar every frame, and Requests
 * reads the server log, so tests can assert both what the player saw and which files were fetched.
 * Dispose removes the listeners, stops the server, resets static caches and variables, and deletes
 * the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LuaInterface;
using StandInServers;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 5: the program's start (GameContorller -> hot update -> Lua -> GameMain.Init) against the
/// hot-update server stand-in, its prompts, the client download and the sub-games.
/// App content: the shipped StreamingAssets plus game/lua/Rules.lua; remote content: the same with
/// Main.lua changed and version 1.0.0.1, plus a sub-game ddz2 (1.0.0.2).
/// </summary>
public class StartTests : IDisposable
{
    /// <summary>
    /// These are the variables the constructor sets; Dispose sets each one back to null.
    /// </summary>
    static readonly string[] EnvVars = { "UNITY_PERSISTENT_DATA_PATH", "UNITY_PLAYERPREFS_FILE", "UNITY_STREAMING_ASSETS_PATH", "HTTP_PROXY" };

    /// <summary>
    /// All three folders sit under one GUID-named temp folder: m_app acts as the shipped
    /// StreamingAssets, m_store as the persistent data path the updater writes to, and m_remote as
    /// what the server serves.
    /// </summary>
    readonly string m_temp, m_app, m_store, m_remote;
    readonly HotUpdateServer m_server;
    /// <summary>
    /// m_prompts gets every SHOW_MSG_BOX argument, m_events a short text per updater broadcast, and
    /// m_log the condition text of each Unity log message.
    /// </summary>
    readonly List<MessageBoxArgs> m_prompts = new List<MessageBoxArgs>();
    readonly List<string> m_events = new List<string>();
    readonly List<string> m_log = new List<string>();
    /// <summary>
    /// The handlers are kept in fields so that Dispose can remove the very delegate instances that
    /// were added.
    /// </summary>
    readonly Action<MessageBoxArgs> m_onPrompt;
    readonly Action<int, int> m_onExtract;
    readonly Action<string> m_onRefused;
    readonly Action m_onComplete, m_onFail;
    readonly Application.LogCallback m_onLog;
    /// <summary>
    /// This is set by BuildScene and is null before that, which is why Run checks it before
    /// sampling.
    /// </summary>
    HotUpdateView m_view;
    GameObject m_box;
    /// <summary>
    /// These hold the history of what the view showed; Run appends a value only when it differs
    /// from the last entry.
    /// </summary>
    readonly List<string> m_tips = new List<string>();
    readonly List<string> m_versions = new List<string>();
    readonly List<float> m_progress = new List<float>();

    /// <summary>
    /// The app file list must be written before the app folder is copied, so the remote starts with
    /// the same list; it is rewritten after the remote's changes.
    /// </summary>
    public StartTests()
    {
        // Statics are reset first so that roots and versions cached by an earlier test in the same
        // process are not reused.
        ResetStatics();
        StandInPlayerLoop.Reset();
        m_temp = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
        m_app = Path.Combine(m_temp, "app");
        m_store = Path.Combine(m_temp, "store");
        m_remote = Path.Combine(m_temp, "remote");
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_store);
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", Path.Combine(m_temp, "prefs.json"));
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", m_app);
        // Reloading after UNITY_PLAYERPREFS_FILE is set ties PlayerPrefs to this test's
        // prefs.json.
        PlayerPrefs.Reload();

        CopyFolder(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), m_app);
        // Rules.lua is added to the app and copied unchanged to the remote, so its store copy must
        // match the app's, which means it is unpacked rather than downloaded.
        File.WriteAllText(Path.Combine(m_app, "game/lua/Rules.lua"), "Rules = { players = 3 }\n");
        HotUpdateServer.WriteFileList(m_app);
        CopyFolder(m_app, m_remote);
        // Main.lua becomes the only game file whose content differs, which is why a fresh start
        // expects just one file download; the appended line sets GameMain.resVersion, which the
        // tests check after start.
        File.AppendAllText(Path.Combine(m_remote, "game/lua/Main.lua"), "GameMain.resVersion = \"1.0.0.1\"\n");
        // ddz2 exists only on the remote side and is used by the sub-game tests.
        Directory.CreateDirectory(Path.Combine(m_remote, "ddz2/lua"));
        File.WriteAllText(Path.Combine(m_remote, "ddz2/lua/Ddz2.lua"), "Ddz2 = {}\n");
        WriteRemoteVersions("1.0.0.1", "1.0.0.2");
        // The list is rewritten so it carries the md5 of the changed Main.lua and lists the new
        // Ddz2.lua.
        HotUpdateServer.WriteFileList(m_remote);
        // This writes 5000 bytes following the pattern i mod 256 as the client package; tests
        // compare the saved package's length and bytes with it.
        File.WriteAllBytes(Path.Combine(m_remote, "game.apk"), Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());

        m_server = new HotUpdateServer(m_remote);
        m_server.Start();
        // HTTP_PROXY carries the server URL; tests then check the server's log for the requests
        // made.
        Environment.SetEnvironmentVariable("HTTP_PROXY", m_server.Url);

        // Each handler turns a broadcast into a short text, so UPDATE_EXTRACT with 1 and 2 becomes
        // "extract 1/2", matching the lists the tests compare against.
        Messenger.AddListener("SHOW_MSG_BOX", m_onPrompt = a => m_prompts.Add(a));
        Messenger.AddListener("UPDATE_EXTRACT", m_onExtract = (i, n) => m_events.Add("extract " + i + "/" + n));
        Messenger.AddListener("GAME_RUNDEPENDVERSION", m_onRefused = v => m_events.Add("refused " + v));
        Messenger.AddListener("UPDATE_COMPLETE", m_onComplete = () => m_events.Add("complete"));
        Messenger.AddListener("UPDATE_FAIL", m_onFail = () => m_events.Add("fail"));
        // The log handler adds under a lock on m_log.
        Application.logMessageReceived += m_onLog = (c, s, t) => { lock (m_log) m_log.Add(c); };
    }

    public void Dispose()
    {
        // These removals use the same delegate instances that were added in the constructor.
        Messenger.RemoveListener("SHOW_MSG_BOX", m_onPrompt);
        Messenger.RemoveListener("UPDATE_EXTRACT", m_onExtract);
        Messenger.RemoveListener("GAME_RUNDEPENDVERSION", m_onRefused);
        Messenger.RemoveListener("UPDATE_COMPLETE", m_onComplete);
        Messenger.RemoveListener("UPDATE_FAIL", m_onFail);
        Application.logMessageReceived -= m_onLog;
        // Answers is static and one test uses it to make an Android call throw, so it is cleared
        // here.
        AndroidJavaObject.Answers.Clear();
        m_server.Stop();
        ResetStatics();
        StandInPlayerLoop.Reset();
        // PlayerPrefs is reloaded only after the variables are cleared, so it no longer points at
        // this test's prefs file.
        foreach (string name in EnvVars) Environment.SetEnvironmentVariable(name, null);
        PlayerPrefs.Reload();
        // An IOException during deletion is swallowed so that leftover files do not fail the test.
        try { Directory.Delete(m_temp, true); } catch (IOException) { }
    }

    /// <summary>A new process: the code's static caches are empty again.</summary>
    static void ResetStatics()
    {
        // Each named static property of AssetConfigHandle is set to null through reflection, so no
        // roots or versions from an earlier start remain.
        foreach (string p in new[] { "LocalFileRoot", "RemoteFileRoot", "AppFileRoot", "LocalVersion", "RemoteVersion", "AppVersion" })
            typeof(AssetConfigHandle).GetProperty(p).SetValue(null, null);
        ((System.Collections.IDictionary)typeof(GameManager).GetField("dicGameRunner", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // The private runner dictionary is cleared through reflection just above, and the current
        // game goes back to "game", the main game.
        GameManager.CurrentGameName = "game";
        NetworkMonitor.Stop();
        Util.isCheckWifiForDown = true;
    }

    /// <summary>
    /// Writes the assetVersion.json that the server serves, listing the remote version of game and
    /// of ddz2.
    /// </summary>
    void WriteRemoteVersions(string game, string ddz2)
    {
        File.WriteAllText(Path.Combine(m_remote, "assetVersion.json"),
            "{\"assetGameVersions\":[{\"gameName\":\"game\",\"version\":\"" + game + "\"},{\"gameName\":\"ddz2\",\"version\":\"" + ddz2 + "\"}]}");
    }

    /// <summary>The first scene: HotUpdateView and HotUpdateMessageBox with their widgets, then GameContorller.</summary>
    void BuildScene()
    {
        // Keeping the root inactive while children are added defers their Awake until
        // SetActive(true) below, by which time every widget field is already assigned.
        var root = new GameObject("UI Root");
        root.SetActive(false);
        GameObject viewGo = Child("HotUpdateView", root);
        m_view = viewGo.AddComponent<HotUpdateView>();
        GameObject main = Child("MainView", viewGo);
        m_view.mainView = main.AddComponent<UIWidget>();
        m_view.progressBar = Child("ProgressBar", main).AddComponent<UISlider>();
        m_view.txtTip = Child("TxtTip", main).AddComponent<UILabel>();
        m_view.txtVersion = Child("TxtVersion", main).AddComponent<UILabel>();
        m_view.btnNotice = Child("BtnNotice", main);
        m_view.initAudio = viewGo.AddComponent<AudioSource>();
        m_box = Child("HotUpdateMessageBox", root);
        var box = m_box.AddComponent<HotUpdateMessageBox>();
        box.m_txtTitle = Child("TxtTitle", m_box).AddComponent<UILabel>();
        box.m_txtContent = Child("TxtContent", m_box).AddComponent<UILabel>();
        box.uiGrid = Child("Grid", m_box).AddComponent<UIGrid>();
        // Button needs m_box, so the box must be created before any button.
        box.m_btnOk = Button("BtnOk", box, "OnClickBtnOk");
        box.m_btnCancle = Button("BtnCancle", box, "OnClickBtnCancle");
        // Close and cancel are wired to the same handler.
        box.m_btnClose = Button("BtnClose", box, "OnClickBtnCancle");
        box.m_txtRight = Child("TxtRight", m_box).AddComponent<UILabel>();
        box.m_txtLeft = Child("TxtLeft", m_box).AddComponent<UILabel>();
        root.SetActive(true);
        // GameContorller is added last, after the UI has been activated.
        new GameObject("GameContorller").AddComponent<GameContorller>();
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        // Passing false for worldPositionStays keeps each child's local transform as it was
        // created.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    UIButton Button(string name, MonoBehaviour target, string method)
    {
        // Buttons are always parented under m_box, whatever target they call.
        var button = Child(name, m_box).AddComponent<UIButton>();
        button.onClick.Add(new EventDelegate(target, method));
        return button;
    }

    /// <summary>Runs frames, noting each text and progress the screen shows.</summary>
    bool Run(Func<bool> until, int maxFrames = 3000)
    {
        // Each frame advances 1/30 s. The sample is taken before until() is checked, so the frame
        // that ends the wait is still recorded. Tests treat a false result as until() never
        // becoming true within maxFrames.
        return StandInPlayerLoop.RunUntil(() =>
        {
            // Unity's bool check also skips a view that has been destroyed.
            if (m_view)
            {
                // Trailing dots and spaces are trimmed, so "loading..." and "loading." count as
                // one tip and an animated ellipsis does not add entries.
                Note(m_tips, m_view.txtTip.text.TrimEnd('.', ' '));
                Note(m_versions, m_view.txtVersion.text);
                // Progress is added only when it changes, so samples 0, 0, 0.5, 1 give [0, 0.5,
                // 1].
                if (m_progress.Count == 0 || m_progress[m_progress.Count - 1] != m_view.progressBar.value) m_progress.Add(m_view.progressBar.value);
            }
            return until();
        }, 1f / 30f, maxFrames);
    }

    /// <summary>Each expected text is the start of a later entry than the one before.</summary>
    static void AssertInOrder(List<string> seen, params string[] expected)
    {
        // The scan only moves forward: each expected prefix must match an entry after the previous
        // match. For example, seen [a1, b1, a2] passes for expected a, a but fails for b, b.
        int at = 0;
        foreach (string e in expected)
        {
            while (at < seen.Count && !seen[at].StartsWith(e)) at++;
            Assert.True(at < seen.Count, "missing in order: " + e + " in " + string.Join(" | ", seen));
            // Stepping past the match stops one entry from satisfying two expected texts.
            at++;
        }
    }

    static void Note(List<string> list, string text)
    {
        // An entry is added only when it differs from the last one, so repeats are dropped but a
        // value can return later.
        if (list.Count == 0 || list[list.Count - 1] != text) list.Add(text);
    }

    /// <summary>
    /// Startup counts as reached once the view exists and its main panel has been hidden.
    /// </summary>
    bool Started { get { return m_view && !m_view.mainView.gameObject.activeSelf; } }
    bool PromptShown { get { return m_box.activeSelf; } }

    MessageBoxArgs WaitPrompt(string okText)
    {
        // The wait needs both a new SHOW_MSG_BOX broadcast and the box being active, so a
        // broadcast the box has not shown yet does not end it; on failure the message carries the
        // tips and the last six log lines.
        int count = m_prompts.Count;
        Assert.True(Run(() => m_prompts.Count > count && PromptShown), "no prompt (" + m_prompts.Count + "); tips: " + string.Join(" | ", m_tips) + "; log: " + string.Join(" | ", m_log.TakeLast(6)));
        MessageBoxArgs prompt = m_prompts.Last();
        // Checking the OK text shows which prompt appeared.
        Assert.Equal(okText, prompt.txtBtnOk);
        return prompt;
    }

    void Click(bool ok)
    {
        HotUpdateMessageBox box = m_box.GetComponent<HotUpdateMessageBox>();
        (ok ? box.m_btnOk : box.m_btnCancle).Click();
    }

    string[] Requests(string verb = "GET")
    {
        // Log lines look like "POST /sys/hotUpdate 200", so the path is the second space-separated
        // field.
        return m_server.GetLog().Where(l => l.StartsWith(verb + " ")).Select(l => l.Split(' ')[1]).ToArray();
    }

    string StoreFile(string name) { return Path.Combine(m_store, name); }

    static string Md5(string file) { return Util.MD5File(file); }

    /// <summary>
    /// This reads the global GameMain table from LuaManager's current state each time it is used.
    /// </summary>
    LuaTable GameMain { get { return LuaManager.Instance.GetLuaState().GetTable("GameMain"); } }

    void StartGame()
    {
        BuildScene();
        // The failure message carries the last eight log lines.
        Assert.True(Run(() => Started), "GameMain.Init not reached; log: " + string.Join(" | ", m_log.TakeLast(8)));
    }

    [Fact]
    public void GameStart_FromEmptyStore_UnpacksDownloadsOnlyTheChangedFileAndRunsGameMainInit()
    {
        StartGame();

        // A fresh store produces two extract steps and then complete, with no fail.
        Assert.Equal(new[] { "extract 1/2", "extract 2/2", "complete" }, m_events);
        // There is one POST for game info, and it reports the app's resVersion 1.0.0.0.
        Assert.Equal(new[] { "/sys/hotUpdate" }, Requests("POST"));
        Assert.Contains("\"resVersion\":\"1.0.0.0\"", m_server.LastGameInfoRequest);
        Assert.Contains("\"platform\":\"Android\"", m_server.LastGameInfoRequest);
        // Only Main.lua differs, so the GETs are the list, that one file and the version file;
        // Rules.lua and icon.png reach the store by unpacking.
        Assert.Equal(new[] { "/assetFileList.json", "/game/lua/Main.lua", "/assetVersion.json" }, Requests());
        Assert.Equal(Md5(Path.Combine(m_remote, "game/lua/Main.lua")), Md5(StoreFile("game/lua/Main.lua")));
        Assert.Equal(Md5(Path.Combine(m_app, "game/lua/Rules.lua")), Md5(StoreFile("game/lua/Rules.lua")));
        Assert.True(File.Exists(StoreFile("icon.png")));
        Assert.Equal("1.0.0.1", AssetConfigHandle.GetLocalVersionInfo("game").version);
        Assert.Contains("1.0.0.1", File.ReadAllText(StoreFile("assetVersion.json")));
        Assert.Equal(true, GameMain["inited"]);
        Assert.Equal("1.0.0.1", GameMain["resVersion"]);
        // The version label grows from the app version, to the unpacked resource version, to the
        // updated one.
        AssertInOrder(m_versions, "版本：1.0.0", "版本：1.0.0 Res:1.0.0.0", "版本：1.0.0 Res:1.0.0.1");
        // The download tip is matched by prefix, using the saved Main.lua size as formatted by
        // Util.FormatByteSize.
        AssertInOrder(m_tips, "开始检测资源更新", "开始解包资源", "已解包资源100%,此过程无需耗费流量", "开始检测资源更新", "开始资源更新",
            "正在更新(" + Util.FormatByteSize(new FileInfo(StoreFile("game/lua/Main.lua")).Length) + "/", "游戏初始化中，马上就来");
        Assert.Contains(1f, m_progress);
        Assert.Empty(m_prompts);
    }

    [Fact]
    public void GameStart_RestartedWithFullStore_UnpacksAndDownloadsNothing()
    {
        // ResetStatics and the loop reset act like a new process, while the store on disk keeps
        // the first run's files.
        StartGame();
        ResetStatics();
        StandInPlayerLoop.Reset();
        m_events.Clear();
        // served counts the log entries so far, so only the second start's traffic is checked.
        int served = m_server.GetLog().Length;

        StartGame();

        // There are no extract events this time because the store is already unpacked.
        Assert.Equal(new[] { "complete" }, m_events);
        Assert.Equal(new[] { "POST /sys/hotUpdate 200" }, m_server.GetLog().Skip(served));
        Assert.Contains("\"resVersion\":\"1.0.0.1\"", m_server.LastGameInfoRequest);
        Assert.Equal("1.0.0.1", GameMain["resVersion"]);
    }

    [Fact]
    public void ServerUnreachable_RetryPromptThenTheUpdateGoesOn()
    {
        m_server.FailGameInfo = 1;
        BuildScene();

        MessageBoxArgs prompt = WaitPrompt("重新尝试");
        Assert.Equal("暂时连接不上资源服务器，请稍后重试", prompt.content);
        Assert.Contains("暂时连接不上版本服务器，请稍后重试", m_tips);
        // No GET happens before the retry, because the file list is fetched only after game info
        // succeeds.
        Assert.Empty(Requests());
        Click(true);

        Assert.True(Run(() => Started));
        // There are two POSTs: the failed one and the retried one.
        Assert.Equal(new[] { "/sys/hotUpdate", "/sys/hotUpdate" }, Requests("POST"));
        Assert.Equal("1.0.0.1", GameMain["resVersion"]);
    }

    [Fact]
    public void Md5Mismatch_AfterTheRetries_ShowsUpdateFailPrompt_AndRetryWithTheRightFileSucceeds()
    {
        string remoteMain = Path.Combine(m_remote, "game/lua/Main.lua");
        // good keeps the listed content; the appended line makes the served file differ from the
        // md5 written into the list by the constructor.
        string good = File.ReadAllText(remoteMain);
        File.AppendAllText(remoteMain, "-- not the listed file\n");
        BuildScene();

        WaitPrompt("重新尝试");
        Assert.Equal(new[] { "extract 1/2", "extract 2/2", "fail" }, m_events);
        // Main.lua is fetched four times in all before the update fails.
        Assert.Equal(4, Requests().Count(r => r == "/game/lua/Main.lua"));
        // A file that fails its md5 is not kept in the store, and the local version stays at the
        // app's.
        Assert.False(File.Exists(StoreFile("game/lua/Main.lua")));
        Assert.Equal("1.0.0.0", AssetConfigHandle.GetLocalVersionInfo("game").version);
        Assert.False(Started);

        // Restoring the listed content lets the retry succeed.
        File.WriteAllText(remoteMain, good);
        Click(true);
        Assert.True(Run(() => Started));
        Assert.Equal("1.0.0.1", AssetConfigHandle.GetLocalVersionInfo("game").version);
        Assert.Equal("1.0.0.1", GameMain["resVersion"]);
    }

    [Fact]
    public void ForcedResourceUpdate_ShowsTheServerTitleAndContent_AndUpdates()
    {
        // OnGameInfo edits the server's response before it is sent.
        m_server.OnGameInfo = r => { r.title = "更新公告"; r.content = "新版本资源"; };
        BuildScene();

        MessageBoxArgs prompt = WaitPrompt("我知道了");
        Assert.Equal("更新公告", prompt.title);
        Assert.Equal("新版本资源", prompt.content);
        // No click is made here: startup goes on while the notice is shown.
        Assert.True(Run(() => Started));
        Assert.Equal("1.0.0.1", GameMain["resVersion"]);
    }

    [Fact]
    public void LargeUpdateOnCarrierNetwork_AsksFirst_ThenNotWifiPrompt_ThenDownloads()
    {
        Directory.CreateDirectory(Path.Combine(m_remote, "game/res"));
        // This adds a 1,700,000-byte file, and the list is rewritten to include it.
        File.WriteAllBytes(Path.Combine(m_remote, "game/res/big.bin"), Enumerable.Repeat((byte)7, 1700000).ToArray());
        HotUpdateServer.WriteFileList(m_remote);
        m_server.OnGameInfo = r => r.content = "需下载新资源";
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        // thresholdSize = 1 together with a carrier network makes the size prompt appear before
        // any download.
        AssetUpdateManager.Instance.thresholdSize = 1;
        BuildScene();

        MessageBoxArgs size = WaitPrompt("立即下载");
        Assert.Equal("需下载新资源", size.content);
        Assert.DoesNotContain("/game/res/big.bin", Requests());
        Click(true);

        MessageBoxArgs notWifi = WaitPrompt("继续下载");
        Assert.StartsWith("您已切换到非WIFI环境", notWifi.content);
        Click(true);

        Assert.True(Run(() => Started));
        // The big file is downloaded exactly once, after both confirmations.
        Assert.Equal(1, Requests().Count(r => r == "/game/res/big.bin"));
        Assert.Equal(1700000, new FileInfo(StoreFile("game/res/big.bin")).Length);
    }

    [Fact]
    public void Maintenance_ShowsTheNoticeAndQuits()
    {
        // assetGames[0] is the main game, which is put into maintenance here.
        m_server.OnGameInfo = r => { r.assetGames[0].updateType = (int)AssetUpdater.UpdateType.UPDATESTOPED; r.title = "维护"; r.content = "服务器维护中"; };
        BuildScene();

        MessageBoxArgs prompt = WaitPrompt("稍候再来");
        Assert.Equal("服务器维护中", prompt.content);
        Click(true);
        // The click must lead to a quit request within 10 frames, and no file is fetched.
        Assert.True(Run(() => Application.QuitRequested, 10));
        Assert.Empty(Requests());
        Assert.False(Started);
    }

    [Fact]
    public void NetworkNotReachable_PromptsAndRetries()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        BuildScene();

        MessageBoxArgs prompt = WaitPrompt("重新尝试");
        Assert.StartsWith("加载资源失败", prompt.content);
        Assert.DoesNotContain("/game/lua/Main.lua", Requests());
        // Reachability is restored before the click so the retry can go on.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Click(true);

        Assert.True(Run(() => Started));
        Assert.Equal("1.0.0.1", GameMain["resVersion"]);
    }

    [Fact]
    public void RemoteFileNameOutsideTheStore_IsRefused()
    {
        string list = File.ReadAllText(Path.Combine(m_remote, "assetFileList.json"));
        // An entry whose name climbs out of the store with ../ is put first in the list; startup
        // must still finish.
        list = list.Replace("\"assetFiles\":[", "\"assetFiles\":[{\"fileName\":\"../escape.lua\",\"md5\":\"00\",\"size\":3},");
        File.WriteAllText(Path.Combine(m_remote, "assetFileList.json"), list);

        StartGame();

        Assert.Contains("invalid file name in remote file list:../escape.lua", m_log);
        // With the store at m_temp/store, the name ../escape.lua would resolve to
        // m_temp/escape.lua.
        Assert.False(File.Exists(Path.Combine(m_temp, "escape.lua")));
        Assert.DoesNotContain(Requests(), r => r.Contains("escape"));
    }

    [Fact]
    public void ForcedAppUpdate_DownloadsThePackage_InstallsItAndQuits()
    {
        m_server.OnGameInfo = r => { r.assetGames[0].updateType = (int)AssetUpdater.UpdateType.FORCEDOWNLOADAPP; r.apkUpdateMsg = "请下载新版本"; };
        AndroidJavaObject.ClearRecords();
        BuildScene();

        MessageBoxArgs prompt = WaitPrompt("确定下载");
        Assert.Equal("请下载新版本", prompt.content);
        Assert.Equal("退出游戏", prompt.txtBtnCancle);
        string apk = StoreFile("game.apk");
        byte[] package = File.ReadAllBytes(Path.Combine(m_remote, "game.apk"));
        // Deleting the package makes the first download fail with the 404 noted below.
        File.Delete(Path.Combine(m_remote, "game.apk"));
        Click(true);

        // 404: nothing is saved or installed, the download is offered again
        Assert.Equal("下载失败,是否重新下载？", WaitPrompt("确定下载").content);
        Assert.False(File.Exists(apk));
        File.WriteAllBytes(Path.Combine(m_remote, "game.apk"), package);
        AndroidJavaObject.Answers["FLAG_ACTIVITY_NEW_TASK"] = "none"; // starting the installer throws
        Click(true);

        Assert.Equal("安装失败,是否重试？", WaitPrompt("确定下载").content);
        // Removing the answer lets the third attempt install.
        AndroidJavaObject.Answers.Remove("FLAG_ACTIVITY_NEW_TASK");
        Assert.False(Application.QuitRequested);
        Click(true);

        Assert.True(Run(() => Application.QuitRequested));
        Assert.Equal(package, File.ReadAllBytes(apk));
        var records = AndroidJavaObject.Records.ToList();
        Assert.Contains(records, r => r.ClassName == "java.io.File" && r.Kind == "new" && (string)r.Args[0] == apk);
        Assert.Contains(records, r => r.Method == "setDataAndType" && (string)r.Args[1] == "application/vnd.android.package-archive");
        Assert.Contains(records, r => r.Method == "startActivity");
        // The store has no game folder after a forced app update.
        Assert.False(Directory.Exists(StoreFile("game")));
    }

    [Fact]
    public void OptionalAppUpdate_ContinueGame_StartsWithoutDownloading()
    {
        m_server.OnGameInfo = r => r.assetGames[0].updateType = (int)AssetUpdater.UpdateType.OPTIONALEDOWNLOADAPP;
        BuildScene();

        MessageBoxArgs prompt = WaitPrompt("确定下载");
        Assert.Equal("继续游戏", prompt.txtBtnCancle);
        Click(false);

        Assert.True(Run(() => Started));
        // Choosing to continue also skips the resource update: there are no GETs, and resVersion
        // stays nil because Main.lua is still the app's copy.
        Assert.Empty(Requests());
        Assert.Null(GameMain["resVersion"]);
    }

    [Fact]
    public void UtilDownloadClient_ReportsProgressAndFinishToLua_AndQuits()
    {
        LuaState L = LuaManager.Instance.GetLuaState();
        // The Lua globals count progress calls and record finishing; state() returns "true true"
        // once finished is set and onProgress has run at least once.
        L.DoString("calls = 0 finished = false function onProgress(p) calls = calls + 1 last = p end function onFinish() finished = true end " +
                   "function state() return tostring(finished) .. ' ' .. tostring(calls > 0) end");
        AndroidJavaObject.ClearRecords();
        // The first call asks for a missing file with no callbacks; the 404 raises the re-download
        // prompt and nothing is saved.
        Util.DownloadClient(m_server.Url + "missing.apk", null, null);
        // The wait ends on either a prompt or a quit, so an unexpected quit fails the next
        // assertion instead of timing out.
        Assert.True(Run(() => m_prompts.Count > 0 || Application.QuitRequested));
        Assert.Equal("下载失败,是否重新下载？", m_prompts.Last().content);
        Assert.False(File.Exists(StoreFile("missing.apk")));

        Util.DownloadClient(m_server.Url + "game.apk", L.GetFunction("onProgress"), L.GetFunction("onFinish"));

        Assert.True(Run(() => Application.QuitRequested));
        Assert.Equal("true true", L.GetFunction("state").Invoke<string>());
        Assert.Equal(5000, new FileInfo(StoreFile("game.apk")).Length);
        Assert.Contains(AndroidJavaObject.Records, r => r.Method == "startActivity");
    }

    [Fact]
    public void SubGame_RunGame_UpdatesThroughTheUpdater_AndGameManagerKeepsItsRunner()
    {
        bool ran = false;
        // The first updater is removed at once, so no request is made, the callback never runs,
        // and Run returns false after 3000 frames.
        GameManager.RunGame("ddz2", () => ran = true);
        AssetUpdateManager.Instance.RemoveUpdater("ddz2");
        Assert.False(Run(() => ran || m_events.Contains("complete")));
        Assert.Empty(Requests());
        // The second RunGame performs the update and then runs the callback.
        GameManager.RunGame("ddz2", () => ran = true);
        Assert.True(Run(() => ran));

        Assert.Equal("ddz2", GameManager.CurrentGameName);
        Assert.Equal(new[] { "/assetFileList.json", "/ddz2/lua/Ddz2.lua", "/assetVersion.json" }, Requests());
        Assert.True(File.Exists(StoreFile("ddz2/lua/Ddz2.lua")));
        Assert.Equal("1.0.0.2", AssetConfigHandle.GetLocalVersionInfo("ddz2").version);
        Assert.True(GameManager.ExsitsGame("ddz2"));
        // The runner's version matches the downloaded ddz2 version.
        Assert.Equal(new Version("1.0.0.2"), GameManager.GetGameRunner("ddz2").GameVersion);

        // An empty game folder plus a cleared runner dictionary are expected to give
        // LoadGameRunner runners for both ddz2 and game.
        Directory.CreateDirectory(StoreFile("game"));
        ((System.Collections.IDictionary)typeof(GameManager).GetField("dicGameRunner", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        GameManager.LoadGameRunner();
        Assert.Equal(new[] { "ddz2", "game" }, GameManager.GetListGame().Select(g => g.GameName).OrderBy(n => n));
        Assert.True(GameManager.ExsitsGame("game"));
        Assert.False(GameManager.ExsitsGame("ddz3"));
        // ddz3 was never installed, and AddGameRunner returns null for it.
        Assert.Null(GameManager.AddGameRunner("ddz3"));

        // RemoveGame deletes the folder and the version entry and drops the runner.
        GameManager.RemoveGame("ddz2");
        Assert.False(Directory.Exists(StoreFile("ddz2")));
        Assert.Null(AssetConfigHandle.GetLocalVersionInfo("ddz2"));
        Assert.DoesNotContain("ddz2", File.ReadAllText(StoreFile("assetVersion.json")));
        Assert.False(GameManager.ExsitsGame("ddz2"));
    }

    [Fact]
    public void SubGame_RefusedBeforeItsOpenTime_OrWhenItsDependVersionIsOlder()
    {
        // openTime is set 3600 seconds after the current local time.
        long inAnHour = SystemTime.Timestamp(SystemTime.GetLocalTime()) + 3600;
        m_server.OnGameInfo = r => r.assetGames[1].openTime = inAnHour;
        bool ran = false;
        GameManager.RunGame("ddz2", () => ran = true);
        Assert.True(Run(() => m_events.Contains("complete")));
        Assert.False(ran);
        Assert.Equal(new[] { "complete", "refused 1.0.0.2" }, m_events);
        Assert.Equal("game", GameManager.CurrentGameName);

        // The info object held by AssetUpdateManager is edited between calls, and each later
        // RunGame is checked against the new openTime and dependVersion.
        AssetGameInfo ddz2 = AssetUpdateManager.Instance.GetGameInfo("ddz2");
        ddz2.openTime = 0;
        ddz2.dependVersion = "1.0.0.0";
        m_events.Clear();
        GameManager.RunGame("ddz2", () => ran = true);
        Assert.True(Run(() => m_events.Contains("complete")));
        Assert.False(ran);
        Assert.Equal(new[] { "complete", "refused 1.0.0.0" }, m_events);

        ddz2.dependVersion = "1.0.0.1";
        GameManager.RunGame("ddz2", () => ran = true);
        Assert.True(Run(() => ran));
    }

    [Fact]
    public void GameRunner_UpdateVersionOnlyUpwards_AndCanRunAgainstItsDependVersion()
    {
        // A runner for a game with no local version starts at 1.0.0.0.
        var runner = new GameRunner("ddz2");
        Assert.Equal(new Version("1.0.0.0"), runner.GameVersion);
        runner.UpdateVersion("1.0.0.5");
        runner.UpdateVersion("1.0.0.3");
        Assert.Equal(new Version("1.0.0.5"), runner.GameVersion);
        Assert.Equal("1.0.0.5", AssetConfigHandle.GetLocalVersionInfo("ddz2").version);

        Assert.True(runner.CanRun());
        runner.DependVersion = new Version("1.0.0.6");
        Assert.False(runner.CanRun());
        runner.DependVersion = new Version("1.0.0.5");
        Assert.True(runner.CanRun());
    }

    [Fact]
    public void NetworkMonitor_BroadcastsReachabilityChanges()
    {
        var seen = new List<string>();
        var handlers = new Dictionary<string, Action>();
        foreach (string e in new[] { NetworkEvents.notReachableNet, NetworkEvents.reachableNet, NetworkEvents.netnotWifi, NetworkEvents.netTypeChange })
        {
            string name = e;
            // Substring(8) drops the first eight characters of each event name, giving texts such
            // as "notReachable" as the assertions expect.
            Messenger.AddListener(name, handlers[name] = () => seen.Add(name.Substring(8)));
        }
        try
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            Assert.True(NetworkMonitor.RunOnce(true));
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            Assert.True(NetworkMonitor.RunOnce(true));
            // With the carrier state unchanged, RunOnce(false) returns false and broadcasts
            // nothing.
            Assert.False(NetworkMonitor.RunOnce(false));
            Assert.Equal(new[] { "notReachable", "netnotWifi" }, seen);
            seen.Clear();

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // Each 30-frame step covers one second of loop time at 1/30 s per frame, which is
            // longer than the 0.5 passed to Run.
            NetworkMonitor.Run(0.5f, true);
            Run(() => false, 30);
            Application.internetReachability = NetworkReachability.NotReachable;
            Run(() => false, 30);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Run(() => false, 30);
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            Run(() => false, 30);
            // The first LAN state adds nothing; NotReachable, then LAN, then carrier give these
            // four events in this order.
            Assert.Equal(new[] { "notReachable", "reachable", "netnotWifi", "change" }, seen);

            // After Stop, a further change over 60 frames adds no event.
            NetworkMonitor.Stop();
            Application.internetReachability = NetworkReachability.NotReachable;
            Run(() => false, 60);
            Assert.Equal(4, seen.Count);
        }
        finally
        {
            // The handlers are removed even if an assertion failed.
            foreach (var h in handlers) Messenger.RemoveListener(h.Key, h.Value);
        }
    }

    static void CopyFolder(string from, string to)
    {
        // Copies every file under from, recreating subfolders and overwriting existing files;
        // empty folders are not copied.
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }
}
