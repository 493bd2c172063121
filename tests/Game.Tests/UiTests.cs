/*
 * Runs the UI layer's window manager, message box, loading circle, resource and scene loaders,
 * login config and coin-label helpers against windows and prefabs built in code. The scene,
 * prefabs and Lua chunks are set up here before each check. Each test drives time through
 * StandInPlayerLoop ticks and reads results from three places: the shared Log of window hooks,
 * Messenger listeners and Lua globals. Clean runs before and after every test so that this
 * process-wide state starts empty each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LuaInterface;
using SYNEVAN;
using SYNEVAN.Lua;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Issue 6: UI windows (J10), resources and scenes (J11), the login screen's channel config (J17)
/// and coin labels (J18), run through UIManager, UITools, MessageBox, UILoadingCircle,
/// ResourcesManager, ScenesManager, LoginConfig and UILabelHelper on windows built here.
/// </summary>
public class UiTests : IDisposable
{
    /// <summary>
    /// Shared by every TestWindow instance. Tests compare it in order, so a hook that runs twice or
    /// out of sequence shows up as a mismatch.
    /// </summary>
    static readonly List<string> Log = new List<string>();

    /// <summary>A window that writes each hook it gets into Log as "Name:Hook".</summary>
    public class TestWindow : UIWindow
    {
        /// <summary>
        /// Gives the short window name used in log lines. For an instance named "UI/T/Full(Clone)",
        /// removing "(Clone)" and keeping the text after the last '/' leaves "Full", so the log
        /// line reads "Full:Init".
        /// </summary>
        string N { get { string n = gameObject.name.Replace("(Clone)", ""); return n.Substring(n.LastIndexOf('/') + 1); } }
        public override void OnInitWindow() { Log.Add(N + ":Init"); }
        public override void OnInitData(object _data) { Log.Add(N + ":InitData:" + _data); }
        public override void OnOpenWindow() { Log.Add(N + ":Open"); }
        public override void OnReOpenWindow(object _data) { Log.Add(N + ":ReOpen:" + _data); }
        public override void OnCloseWindow() { Log.Add(N + ":Close"); }
        public override void OnDestroyWindow() { Log.Add(N + ":Destroy"); }
        public override void OnBeginPlayOpenWindowAni() { Log.Add(N + ":BeginOpenAni"); }
        public override void OnPlayOpenWindowAniComplete() { Log.Add(N + ":OpenAniDone"); }
        public override void OnBeginPlayCloseAnim() { Log.Add(N + ":BeginCloseAni"); }
        public override void OnPlayCloseWindowAniComplete() { Log.Add(N + ":CloseAniDone"); }
    }

    /// <summary>
    /// Cleaning in the constructor as well as in Dispose means a test that fails halfway still
    /// leaves nothing behind for the next one.
    /// </summary>
    public UiTests() { Clean(); }

    public void Dispose()
    {
        Clean();
        // Undoes the login test's resources path even if that test threw before reaching its own
        // finally block.
        Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
    }

    static void Clean()
    {
        // Resetting the loop first drops any frames or coroutines that a previous test left
        // queued, so they cannot fire during this one.
        StandInPlayerLoop.Reset();
        // Messenger, CenterTimer's list and the loading circle's delay are process-wide, as in one
        // player.
        ((IDictionary)typeof(Messenger).GetField("m_eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        ((IList)typeof(CenterTimer).GetField("timers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // Puts back the long default delay, because the loading-circle test shortens it to 1
        // second so that it can watch the auto-hide.
        UILoadingCircle.hideTime = 10f;
        Log.Clear();
        // Detaches the handler set by Errors so that the error list of one test stops collecting
        // messages from later tests.
        Application.logMessageReceived -= s_errorHandler;
    }

    // ---- scene and prefabs, as a Unity scene and the asset database would hold them ----

    static GameObject Root;

    /// <summary>
    /// The root UI object is created before UIManager.Instance is first read. The first test checks
    /// that windows are then parented under this root.
    /// </summary>
    static UIManager Scene()
    {
        Root = new GameObject(UIDef.ROOT_UI);
        Root.AddComponent<UIPanel>();
        return UIManager.Instance;
    }

    /// <summary>A window prefab at Game/&lt;title&gt;: a root panel and one child panel per extra depth.</summary>
    static GameObject Prefab(string title, Type window = null, params int[] childPanelDepths)
    {
        // Names the prefab after the last path segment, for example "Full" for "UI/T/Full".
        // Registering it under "Game/" plus the title is the path the window manager loads from.
        var go = new GameObject(title.Substring(title.LastIndexOf('/') + 1));
        Resources.Register("Game/" + title, go);
        go.AddComponent(window ?? typeof(TestWindow));
        go.AddComponent<UIPanel>();
        // Each extra depth becomes a child panel. When opened as a full-screen window, a child at
        // depth 3 ends at 203 while the root panel ends at 200.
        foreach (int d in childPanelDepths)
        {
            var child = new GameObject("panel" + d);
            child.transform.SetParent(go.transform, false);
            child.AddComponent<UIPanel>().depth = d;
        }
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static UILabel Label(GameObject parent, string name) { return Child(parent, name).AddComponent<UILabel>(); }

    /// <summary>
    /// Builds a MessageBox with its labels and buttons wired as a scene would hold them. The OK and
    /// cancel buttons each carry a label that receives the right and left button text.
    /// </summary>
    static MessageBox MessageBoxPrefab()
    {
        var go = new GameObject("MessageBox");
        Resources.Register("Game/" + UIDef.MessageBox, go);
        go.AddComponent<UIPanel>();
        var mb = go.AddComponent<MessageBox>();
        mb.m_txtTitle = Label(go, "title");
        mb.m_txtContent = Label(go, "content");
        var grid = Child(go, "grid").AddComponent<UIGrid>();
        mb.m_btnOk = Child(grid.gameObject, "ok").AddComponent<UIButton>();
        // The three buttons sit under one grid. The tests read the cancel button's x position
        // after a layout to see whether it shares the row with OK.
        mb.m_btnCancle = Child(grid.gameObject, "cancel").AddComponent<UIButton>();
        mb.m_btnClose = Child(grid.gameObject, "close").AddComponent<UIButton>();
        mb.m_txtRight = Label(mb.m_btnOk.gameObject, "txt");
        mb.m_txtLeft = Label(mb.m_btnCancle.gameObject, "txt");
        mb.m_btnOk.onClick.Add(new EventDelegate(mb, "OnClickBtnOk"));
        mb.m_btnCancle.onClick.Add(new EventDelegate(mb, "OnClickBtnCancle"));
        // The close button is wired to the cancel handler, which is why clicking close runs the
        // cancel callback in the message-box test.
        mb.m_btnClose.onClick.Add(new EventDelegate(mb, "OnClickBtnCancle"));
        return mb;
    }

    static void MaskPrefab()
    {
        var go = new GameObject("BaseMask");
        // The modal test expects a child named "Mask" carrying this sprite and button when a
        // window is opened with a mask.
        Resources.Register("Game/UI/Common/BaseMask", go);
        go.AddComponent<UISprite>();
        go.AddComponent<UIButton>();
    }

    /// <summary>
    /// Kept in a static field so that Clean can unsubscribe the same delegate that Errors added.
    /// </summary>
    static Application.LogCallback s_errorHandler;

    static List<string> Errors()
    {
        var list = new List<string>();
        // Only messages logged as errors are kept, so warnings and plain logs never appear in the
        // list.
        s_errorHandler = (c, s, t) => { if (t == LogType.Error) list.Add(c); };
        Application.logMessageReceived += s_errorHandler;
        return list;
    }

    /// <summary>
    /// Runs the chunk in the shared Lua state, so its globals remain readable through LuaGet for
    /// the rest of the test.
    /// </summary>
    static LuaState Lua(string chunk)
    {
        LuaState L = LuaManager.Instance.GetLuaState();
        L.DoString(chunk);
        return L;
    }

    static T LuaGet<T>(LuaState L, string name)
    {
        // Wraps any Lua expression in a global function so that it can be evaluated, for example
        // "table.concat(calls, ',')". The function is redefined on every call.
        L.DoString("function __get() return " + name + " end");
        LuaFunction f = L.GetFunction("__get");
        T v = f.Invoke<T>();
        // The function handle is disposed right after use, while the value already converted to T
        // is kept.
        f.Dispose();
        return v;
    }

    /// <summary>
    /// Includes inactive children, and the root panel comes first. A window with one child panel at
    /// depth 3 therefore yields {200, 203}.
    /// </summary>
    static int[] Depths(UIWindow w) { return w.GetComponentsInChildren<UIPanel>(true).Select(p => p.depth).ToArray(); }
    static int[] Orders(UIWindow w) { return w.GetComponentsInChildren<UIPanel>(true).Select(p => p.sortingOrder).ToArray(); }

    // ---- J10 UI windows ----

    [Fact]
    public void OpenWindowSync_RunsOpenSequence_ReopenOfShownOnly_HiddenReopensFully()
    {
        var ui = Scene();
        Prefab("UI/T/Full", null, 3);
        ui.RegisterWindow("UI/T/Full", WindowLayer.FullScreenWindow);
        var opened = new List<string>();
        Messenger.AddListener<UIEventArgs>(UIEventDef.ON_OPEN_WINDOW, a => opened.Add(a.title));

        // A first open must run the five hooks in exactly this order, with the data argument
        // passed into InitData.
        ui.OpenWindowSync("UI/T/Full", "d1");
        UIWindow win = ui.FindWindowBy("UI/T/Full");
        Assert.Equal(new[] { "Full:Init", "Full:InitData:d1", "Full:Open", "Full:BeginOpenAni", "Full:OpenAniDone" }, Log);
        Assert.Equal("UI/T/Full", win.name);
        Assert.Same(Root.transform, win.transform.parent);
        Assert.Equal(new[] { 200, 203 }, Depths(win));
        // Under the full-screen layer both panels share sorting order 200, even though their
        // depths differ.
        Assert.Equal(new[] { 200, 200 }, Orders(win));
        Assert.Same(win, ui.TopWindow);
        Assert.Equal(new[] { "UI/T/Full" }, opened);

        Log.Clear();
        // Opening a window that is already shown runs only ReOpen with the new data and skips the
        // open sequence.
        ui.OpenWindowSync("UI/T/Full", "d2");
        Assert.Equal(new[] { "Full:ReOpen:d2" }, Log);

        ui.HideWindow("UI/T/Full");
        Assert.False(win.gameObject.activeSelf);
        Log.Clear();
        // A hidden window is reopened on the same instance. The open sequence runs again with the
        // new data, but Init does not run a second time.
        ui.OpenWindowSync("UI/T/Full", "d3");
        Assert.Same(win, ui.FindWindowBy("UI/T/Full"));
        Assert.Equal(new[] { "Full:InitData:d3", "Full:Open", "Full:BeginOpenAni", "Full:OpenAniDone" }, Log);
        Assert.Equal(new[] { 200, 203 }, Depths(win));
        // One child under the root proves that neither reopen created a second instance.
        Assert.Equal(1, Root.transform.childCount);
    }

    [Fact]
    public void FullScreenWindowClosesTheOtherShown_CloselastWindowClosesStackedLayersOnly()
    {
        var ui = Scene();
        foreach (var t in new[] { "UI/T/Main", "UI/T/A", "UI/T/B" }) Prefab(t);
        ui.RegisterWindow("UI/T/Main", WindowLayer.MainWindow);
        ui.RegisterWindow("UI/T/A", WindowLayer.FullScreenWindow);
        ui.RegisterWindow("UI/T/B", WindowLayer.FullScreenWindow);

        ui.OpenWindowSync("UI/T/Main");
        ui.OpenWindowSync("UI/T/A");
        Log.Clear();
        // Opening a second full-screen window closes the first one that is shown. The main window
        // below them is not closed.
        ui.OpenWindowSync("UI/T/B");
        Assert.False(ui.IsWindowVisible("UI/T/A"));
        // A is the first window to log a Close hook after the log was cleared.
        Assert.Equal("A:Close", Log.First(l => l.EndsWith("Close")));
        Assert.Same(ui.FindWindowBy("UI/T/B"), ui.TopWindow);

        // The first call closes B and returns true, and the main window becomes top again. The
        // second call returns false and leaves the main layer open.
        Assert.True(ui.CloselastWindow());
        Assert.False(ui.IsWindowVisible("UI/T/B"));
        Assert.Same(ui.FindWindowBy("UI/T/Main"), ui.TopWindow);
        Assert.False(ui.CloselastWindow());
        Assert.True(ui.IsWindowVisible("UI/T/Main"));
    }

    [Fact]
    public void FreeWindowsAndMessageBoxes_AreRenumberedFrom500_SortingOrderStepsBy3()
    {
        // Free windows and message boxes share one run of depths starting at 500, one depth per
        // panel, in the order they were opened.
        var ui = Scene();
        Prefab("UI/T/F1", null, 1);
        Prefab("UI/T/F2", null, 1);
        Prefab("UI/T/Box", null, 1);
        ui.RegisterWindow("UI/T/F1", WindowLayer.FreeWindow);
        ui.RegisterWindow("UI/T/F2", WindowLayer.FreeWindow);
        ui.RegisterWindow("UI/T/Box", WindowLayer.MessageBoxWindow);

        ui.OpenWindowSync("UI/T/F1");
        ui.OpenWindowSync("UI/T/F2");
        ui.OpenWindowSync("UI/T/Box");
        Assert.Equal(new[] { 500, 501 }, Depths(ui.FindWindowBy("UI/T/F1")));
        Assert.Equal(new[] { 502, 503 }, Depths(ui.FindWindowBy("UI/T/F2")));
        Assert.Equal(new[] { 504, 505 }, Depths(ui.FindWindowBy("UI/T/Box")));
        // Sorting order is 500 plus three times the depth offset. Depth 501 gives 503, 502 gives
        // 506 and 505 gives 515.
        Assert.Equal(new[] { 500, 503 }, Orders(ui.FindWindowBy("UI/T/F1")));
        Assert.Equal(new[] { 506, 509 }, Orders(ui.FindWindowBy("UI/T/F2")));
        Assert.Equal(new[] { 512, 515 }, Orders(ui.FindWindowBy("UI/T/Box")));

        // Reopening the first after hiding it brings it to the front.
        ui.HideWindow("UI/T/F1");
        // After a hide and reopen, F1 takes the last slots (504 and 505) while F2 and Box move
        // down. This is the renumbering that puts F1 in front.
        ui.OpenWindowSync("UI/T/F1");
        Assert.Equal(new[] { 504, 505 }, Depths(ui.FindWindowBy("UI/T/F1")));
        Assert.Equal(new[] { 500, 501 }, Depths(ui.FindWindowBy("UI/T/F2")));
    }

    [Fact]
    public void ModalMask_AddedOnce_ClickAndSendMessageReachTheWindowsLuaTable()
    {
        var ui = Scene();
        MaskPrefab();
        // The window type here forwards hooks and clicks to a Lua table through the
        // LuaBehaviourWrapper assigned below.
        var prefab = Prefab("UI/T/Lua", typeof(LuaUIWindowWrapper));
        var lbw = prefab.AddComponent<LuaBehaviourWrapper>();
        lbw.luaPath = "TestLuaWin";
        prefab.GetComponent<LuaUIWindowWrapper>().LuaBehaviourWrapper = lbw;
        ui.RegisterWindow("UI/T/Lua", WindowLayer.FreeWindow);
        // The preloaded module returns a constructor function rather than a table. Every hook
        // appends to the global calls list, so the final string shows each call and its order.
        LuaState L = Lua(@"calls = {}
            package.preload['TestLuaWin'] = function() return function()
                local t = {}
                function t:Awake() calls[#calls+1] = 'awake' end
                function t:OnInitWindow() calls[#calls+1] = 'init' end
                function t:OnInitData(d) calls[#calls+1] = 'data:' .. tostring(d) end
                function t:OnOpenWindow() calls[#calls+1] = 'open' end
                function t:OnClick(go) calls[#calls+1] = 'click'; clicked = go; owner = self.gameObject end
                function t:Refresh(v) calls[#calls+1] = 'refresh:' .. v end
                return t
            end end");

        // The third argument asks for a modal mask.
        ui.OpenWindowSync("UI/T/Lua", "x", true);
        UIWindow win = ui.FindWindowBy("UI/T/Lua");
        GameObject mask = win.goModal;
        Assert.Equal("Mask", mask.name);
        Assert.Same(win.transform, mask.transform.parent);
        var sprite = mask.GetComponent<UISprite>();
        // Depth -1 keeps the mask behind the window's own widgets. The anchors extend it 10 units
        // past every edge of the window.
        Assert.Equal(-1, sprite.depth);
        Assert.Equal(UIRect.AnchorUpdate.OnUpdate, sprite.updateAnchors);
        Assert.Same(win.transform, sprite.leftAnchor.target);
        Assert.Equal(new[] { -10, 10, 10, -10 }, new[] { sprite.leftAnchor.absolute, sprite.rightAnchor.absolute, sprite.topAnchor.absolute, sprite.bottomAnchor.absolute });
        Assert.True(sprite.autoResizeBoxCollider);

        // A click on the mask reaches the table's OnClick with the mask as the argument, and
        // self.gameObject is the window.
        mask.GetComponent<UIButton>().Click();
        Assert.Same(mask, LuaGet<GameObject>(L, "clicked"));
        Assert.Same(win.gameObject, LuaGet<GameObject>(L, "owner"));

        ui.SendMessage("UI/T/Lua", "Refresh", "v1");
        // A function the table does not define adds nothing to calls and must not throw.
        ui.SendMessage("UI/T/Lua", "NoSuchFunction", "v2");
        ui.HideWindow("UI/T/Lua");
        ui.OpenWindowSync("UI/T/Lua", "y", true);
        // Hiding and reopening with the modal flag again still leaves a single sprite, so the mask
        // is added only once.
        Assert.Equal(1, win.GetComponentsInChildren<UISprite>(true).Length);
        // The second open logs only data:y and open. Neither awake nor init runs again, and the
        // click and refresh entries sit between the two opens.
        Assert.Equal("awake,init,data:x,open,click,refresh:v1,data:y,open", LuaGet<string>(L, "table.concat(calls, ',')"));
    }

    [Fact]
    public void HideCloseDestroy_AndTheClearFamilies()
    {
        var ui = Scene();
        foreach (var t in new[] { "A", "B", "C", "D", "E" })
        {
            Prefab("UI/T/" + t);
            ui.RegisterWindow("UI/T/" + t, WindowLayer.FreeWindow);
        }
        var events = new List<string>();
        Messenger.AddListener<UIEventArgs>(UIEventDef.ON_CLOSE_WINDOW, a => events.Add("close " + a.title));
        Messenger.AddListener<UIEventArgs>(UIEventDef.ON_DESTROY_WINDOW, a => events.Add("destroy " + a.title));
        foreach (var t in new[] { "A", "B", "C" }) ui.OpenWindowSync("UI/T/" + t);

        // Hiding only deactivates the window: no Close hook runs and no close event is broadcast.
        ui.HideWindow("UI/T/A");
        Assert.False(ui.IsWindowVisible("UI/T/A"));
        Assert.DoesNotContain("A:Close", Log);
        Assert.Empty(events);

        // Closing runs the hook and broadcasts the event, but the window stays findable so it can
        // be reopened.
        ui.CloseWindow("UI/T/C");
        Assert.Contains("C:Close", Log);
        Assert.Equal(new[] { "close UI/T/C" }, events);
        Assert.NotNull(ui.FindWindowBy("UI/T/C"));

        events.Clear();
        GameObject b = ui.FindWindowBy("UI/T/B").gameObject;
        // Destroy first broadcasts a close event and then a destroy event, and the hooks follow
        // the same order.
        ui.DestroyWindow("UI/T/B");
        Assert.Equal(new[] { "close UI/T/B", "destroy UI/T/B" }, events);
        Assert.Equal(new[] { "B:Close", "B:Destroy" }, Log.Where(l => l.StartsWith("B:") && (l.EndsWith("Close") || l.EndsWith("Destroy"))));
        Assert.Null(ui.FindWindowBy("UI/T/B"));
        // The GameObject reads as null only after a tick, because removal is done at the end of
        // the frame.
        StandInPlayerLoop.Tick(0.1f);
        Assert.True(b == null);

        // The cached set holds the windows that are still alive: A, which is hidden, and C, which
        // is closed.
        Assert.Equal(new[] { "UI/T/A", "UI/T/C" }, ui.CacheCurScenceWindows().OrderBy(s => s));
        ui.OpenWindowSync("UI/T/D");
        // Clearing the cache destroys the windows it returned, while D, opened after the cache was
        // taken, stays visible.
        ui.ClearCacheWindows();
        Assert.Null(ui.FindWindowBy("UI/T/A"));
        Assert.Null(ui.FindWindowBy("UI/T/C"));
        Assert.True(ui.IsWindowVisible("UI/T/D"));

        ui.OpenWindowSync("UI/T/E");
        // Every window except those named in the list is destroyed, so E goes and D stays.
        ui.ClearWindowsExceptList(new[] { "UI/T/D" });
        Assert.Null(ui.FindWindowBy("UI/T/E"));
        Assert.True(ui.IsWindowVisible("UI/T/D"));

        ui.ClearAllWindows();
        Assert.Null(ui.FindWindowBy("UI/T/D"));
        StandInPlayerLoop.Tick(0.1f);
        // After the deferred destroy, nothing is left under the root.
        Assert.Equal(0, Root.transform.childCount);
        // A, hidden when destroyed, left the stack with the rest
        Assert.False(ui.CloselastWindow());
    }

    [Fact]
    public void OpenWindowAync_CallsBackAfterTheLoad_EvenWhenItFails_AndUnregisteredTitlesAreRefused()
    {
        var ui = Scene();
        Prefab("UI/T/Async");
        Prefab("UI/T/Res");
        Prefab("UI/T/Unregistered");
        ui.RegisterWindow("UI/T/Async", WindowLayer.FreeWindow);
        ui.RegisterWindow("UI/T/Res", WindowLayer.FreeWindow);
        ui.RegisterWindow("UI/T/NoPrefab", WindowLayer.FreeWindow);
        var errors = Errors();

        int calls = 0;
        bool openAtCallback = false;
        // The callback reads visibility, which proves that the window is already open by the time
        // the callback runs.
        ui.OpenWindowAync("UI/T/Async", null, false, () => { calls++; openAtCallback = ui.IsWindowVisible("UI/T/Async"); });
        Assert.Equal(0, calls);
        // The callback must not fire on the calling frame, only within the next ten frames.
        Assert.True(StandInPlayerLoop.RunUntil(() => calls > 0, maxFrames: 10));
        Assert.True(openAtCallback);
        // Once the prefab is loaded, a second async open calls back at once, so calls is 2 without
        // any tick.
        ui.OpenWindowAync("UI/T/Async", null, false, () => calls++);
        Assert.Equal(2, calls);

        // The title is registered but has no prefab. The callback still runs and an error is
        // logged instead.
        ui.OpenWindowAync("UI/T/NoPrefab", null, false, () => calls++);
        Assert.True(StandInPlayerLoop.RunUntil(() => calls > 2, maxFrames: 10));
        Assert.Contains("没有找到该窗口的prefab title: UI/T/NoPrefab", errors);

        // This entry point passes its data through to InitData just as the synchronous open does.
        ui.OpenWindowsWithResouces("UI/T/Res", "r");
        Assert.Contains("Res:InitData:r", Log);

        // An unregistered title is refused with an error before any window is created, so no
        // Unregistered hooks are logged.
        ui.OpenWindowSync("UI/T/Unregistered");
        Assert.Contains("打开的窗口没有注册层级，请先注册窗口层级！title: UI/T/Unregistered", errors);
        Assert.DoesNotContain(Log, l => l.StartsWith("Unregistered:"));
        // Only Async and Res produced instances: the title without a prefab and the unregistered
        // title added nothing.
        Assert.Equal(2, Root.transform.childCount);
    }

    [Fact]
    public void ShowMsgBox_GoesToTheHotUpdateBoxUntilAssetsAreInitialised_ThenFillsMessageBoxAndCallsTheRightCallback()
    {
        var ui = Scene();
        MessageBoxPrefab();
        MessageBoxArgs hotUpdateBox = null;
        // Captures the broadcast that ShowMsgBox sends before resources are initialised.
        Messenger.AddListener<MessageBoxArgs>("SHOW_MSG_BOX", a => hotUpdateBox = a);
        int ok = 0, cancel = 0;

        // Before Initalize, the arguments go out on SHOW_MSG_BOX and the MessageBox window is not
        // opened.
        UITools.ShowMsgBox("early", "t", "好", "不", () => ok++, () => cancel++, MessageStytle.BOTH);
        Assert.Equal("early", hotUpdateBox.content);
        Assert.False(ui.IsWindowVisible(UIDef.MessageBox));

        // After this call, ShowMsgBox opens the MessageBox window registered under
        // UIDef.MessageBox.
        ResourcesManager.Initalize();
        UITools.ShowMsgBox("内容", "t", "好", "不", () => ok++, () => cancel++, MessageStytle.BOTH);
        var box = (MessageBox)ui.FindWindowBy(UIDef.MessageBox);
        Assert.Equal("内容", box.m_txtContent.text);
        Assert.Equal("t", box.m_txtTitle.text);
        Assert.Equal("好", box.m_txtRight.text);
        Assert.Equal("不", box.m_txtLeft.text);
        // The BOTH style shows OK and cancel and hides the close button.
        Assert.True(box.m_btnOk.gameObject.activeSelf);
        Assert.True(box.m_btnCancle.gameObject.activeSelf);
        Assert.False(box.m_btnClose.gameObject.activeSelf);
        // With OK shown beside it, cancel sits at x 200. When shown alone in the later style, it
        // sits at 0.
        Assert.Equal(200f, box.m_btnCancle.transform.localPosition.x);

        // OK runs only the OK callback and hides the box.
        box.m_btnOk.Click();
        Assert.Equal(1, ok);
        Assert.Equal(0, cancel);
        Assert.False(ui.IsWindowVisible(UIDef.MessageBox));

        // The same box instance is reused and refilled. This style hides OK and routes close
        // through the cancel callback.
        UITools.ShowMsgBox("2", "t", "好", "不", () => ok++, () => cancel++, MessageStytle.CANCALECLOSE);
        Assert.False(box.m_btnOk.gameObject.activeSelf);
        Assert.Equal(0f, box.m_btnCancle.transform.localPosition.x);
        box.m_btnClose.Click();
        Assert.Equal(1, ok);
        Assert.Equal(1, cancel);
    }

    [Fact]
    public void LuaShowMsgBox_CallsTheLuaCallbackOnce()
    {
        var ui = Scene();
        MessageBoxPrefab();
        // Lua numbers come back as double, which is why the checks compare against 1.0.
        LuaState L = Lua("n = 0 function onOk() n = n + 1 end");
        LuaFunction f = L.GetFunction("onOk");

        // The style is passed as an int. OK hides the cancel button, and no cancel function is
        // given.
        UITools.LuaShowMsgBox("lua", "t", "好", "不", f, null, (int)MessageStytle.OK);
        var box = (MessageBox)ui.FindWindowBy(UIDef.MessageBox);
        Assert.Equal("lua", box.m_txtContent.text);
        Assert.False(box.m_btnCancle.gameObject.activeSelf);
        box.m_btnOk.Click();
        // The button click has run the Lua function once, so n is 1.
        Assert.Equal(1.0, LuaGet<double>(L, "n"));
        // The callback was spent: pressing OK again (a stale second tap) calls nothing.
        box.OnClickBtnOk();
        Assert.Equal(1.0, LuaGet<double>(L, "n"));
    }

    [Fact]
    public void ShowLoading_ShowsTheCircleWithItsMessage_ClosedByHideLoadingOrItsOwnTimer()
    {
        var ui = Scene();
        // The loading circle's delayed hide needs a CenterTimer in the scene.
        new GameObject("CenterTimer").AddComponent<CenterTimer>();
        var go = new GameObject("LoadingCircle");
        Resources.Register("Game/" + UIDef.LoadingCircle, go);
        var circle = go.AddComponent<UILoadingCircle>();
        go.AddComponent<UIPanel>();
        circle.m_txtMsg = Label(go, "msg");
        circle.m_cententContainer = Child(go, "content");
        // A 1 second delay makes the auto-hide observable within a few ticks.
        UILoadingCircle.hideTime = 1f;
        Func<string> text = () => ((UILoadingCircle)ui.FindWindowBy(UIDef.LoadingCircle)).m_txtMsg.text;
        Func<bool> content = () => ((UILoadingCircle)ui.FindWindowBy(UIDef.LoadingCircle)).m_cententContainer.activeSelf;

        // The circle appears only after some frames, not on this call, so RunUntil waits for it.
        UITools.ShowLoading(1, "连接中");
        Assert.True(StandInPlayerLoop.RunUntil(() => ui.IsWindowVisible(UIDef.LoadingCircle), maxFrames: 10));
        Assert.Equal("连接中", text());
        Assert.True(content());
        // HideLoading with the same id hides the circle at once.
        UITools.HideLoading(1);
        Assert.False(ui.IsWindowVisible(UIDef.LoadingCircle));

        // Passing false keeps the content container inactive while the message text is still set.
        UITools.ShowLoading(1, "again", false);
        StandInPlayerLoop.Tick(0.1f);
        Assert.True(ui.IsWindowVisible(UIDef.LoadingCircle));
        Assert.Equal("again", text());
        Assert.False(content());
        // At 0.6 s the circle is still shown. The hide then comes from the 1 s timer within 12
        // more ticks of 0.1 s.
        StandInPlayerLoop.Tick(0.5f);
        Assert.True(ui.IsWindowVisible(UIDef.LoadingCircle));
        Assert.True(StandInPlayerLoop.RunUntil(() => !ui.IsWindowVisible(UIDef.LoadingCircle), 0.1f, 12));
    }

    // ---- J11 resources and scenes ----

    [Fact]
    public void ResourcesManager_LoadsSyncAsyncAndByGroupInOrder()
    {
        var a = new GameObject("A");
        Resources.Register("Game/Res/A", a);
        var b = new GameObject("B");
        Resources.Register("Game/Res/B", b);
        // IsLoadBundlesManifest reports false until Initalize is called, and true afterwards.
        Assert.False(ResourcesManager.IsLoadBundlesManifest());
        ResourcesManager.Initalize();
        Assert.True(ResourcesManager.IsLoadBundlesManifest());

        // Both a path ending in ".prefab" and a path without it resolve to the object registered
        // without the extension.
        Assert.Same(a, ResourcesManager.Load("Game/Res/A.prefab").Original);
        Assert.Same(b, ResourcesManager.LoadResouce("Game/Res/B").Original);
        // A missing asset still returns a wrapper, and only its Original is null.
        Assert.Null(ResourcesManager.Load("Game/Res/None.prefab").Original);

        IObject got = null;
        // The loaded object is delivered on a later frame, never during the call.
        ResourcesManager.LoadAssetAsync("Game/Res/A.prefab", o => got = o);
        Assert.Null(got);
        Assert.True(StandInPlayerLoop.RunUntil(() => got != null, maxFrames: 5));
        Assert.Same(a, got.Original);
        // Instantiating through the wrapper gives an active object in the scene.
        Assert.True(((DefaultObjectWrapper)got).Instantiate().activeInHierarchy);

        LuaState L = Lua("function onLoad(o) loaded = o end function onGroup(list) group = list end");
        ResourcesManager.LoadAsync("Game/Res/B.prefab", L.GetFunction("onLoad"));
        Assert.True(StandInPlayerLoop.RunUntil(() => LuaGet<IObject>(L, "loaded") != null, maxFrames: 5));
        Assert.Same(b, LuaGet<IObject>(L, "loaded").Original);

        // Results come back in input order, one slot per path. The empty and null paths produce
        // null entries rather than being dropped.
        ResourcesManager.LoadAssetAsyncByGroup(new[] { "Game/Res/B.prefab", "", "Game/Res/A.prefab", null }, L.GetFunction("onGroup"));
        Assert.True(StandInPlayerLoop.RunUntil(() => LuaGet<object>(L, "group") != null, maxFrames: 20));
        var group = LuaGet<List<IObject>>(L, "group");
        // Four entries for four paths, including the two empty slots.
        Assert.Equal(4, group.Count);
        Assert.Same(b, group[0].Original);
        Assert.Null(group[1]);
        Assert.Same(a, group[2].Original);
        Assert.Null(group[3]);
    }

    [Fact]
    public void LoadScene_BroadcastsStartAndEnd_CallsLuaFinishOnce_AndUIManagerClearsItsWindows()
    {
        var ui = Scene();
        // Keeps the UI root across scene loads, so only the windows under it can be cleared by the
        // load.
        UnityEngine.Object.DontDestroyOnLoad(Root);
        Prefab("UI/T/W");
        ui.RegisterWindow("UI/T/W", WindowLayer.FreeWindow);
        ui.OpenWindowSync("UI/T/W");
        var events = new List<string>();
        Messenger.AddListener("START_LOADSCENE", () => events.Add("start"));
        Messenger.AddListener("END_LOADSCENE", () => events.Add("end"));
        LuaState L = Lua("done = 0 function onDone() done = done + 1 end");

        // START_LOADSCENE is broadcast during this call, and END_LOADSCENE only after a tick.
        ScenesManager.LoadScene("Hall", L.GetFunction("onDone"));
        Assert.Equal(new[] { "start" }, events);
        // During that tick the scene switches, the Lua finish function runs once and the manager
        // destroys W with its Destroy hook.
        StandInPlayerLoop.Tick(0.1f);
        Assert.Equal(new[] { "start", "end" }, events);
        Assert.Equal("Hall", ScenesManager.CurrentSceneName);
        Assert.Equal(1.0, LuaGet<double>(L, "done"));
        Assert.Null(ui.FindWindowBy("UI/T/W"));
        Assert.Contains("W:Destroy", Log);

        // A load without a finish function still broadcasts both events but leaves done at 1.
        ScenesManager.LoadScene("Room");
        StandInPlayerLoop.Tick(0.1f);
        Assert.Equal(new[] { "start", "end", "start", "end" }, events);
        Assert.Equal(1.0, LuaGet<double>(L, "done"));

        // The virtual scene changes the current name and calls the finish function at once, with
        // no tick needed, so done is 2.
        ScenesManager.LoadVirtualScene("Virtual", L.GetFunction("onDone"));
        Assert.Equal("Virtual", ScenesManager.CurrentSceneName);
        Assert.Equal(2.0, LuaGet<double>(L, "done"));
    }

    [Fact]
    public void LoadSceneAsync_ProgressOneToTenBeforeActivation_ThenEnd_AndUnloadScene()
    {
        var events = new List<string>();
        // Each progress value is logged with the scene that is active at that moment.
        Messenger.AddListener<int>("PROGRESS_LOADSCENE", p => events.Add(p + "@" + SceneManager.GetActiveScene().name));
        Messenger.AddListener("END_LOADSCENE", () => events.Add("end@" + SceneManager.GetActiveScene().name));
        Messenger.AddListener("START_UNLOADSCENE", () => events.Add("unload start"));
        Messenger.AddListener("END_UNLOADSCENE", () => events.Add("unload end"));
        LuaState L = Lua("done = 0 function onDone() done = done + 1 end");

        ScenesManager.LoadSceneAsync("Game", L.GetFunction("onDone"));
        Assert.True(StandInPlayerLoop.RunUntil(() => events.Contains("end@Game"), maxFrames: 30));
        // Ten progress broadcasts, 1 to 10, arrive while "Main" is still active. END_LOADSCENE
        // follows with "Game" active.
        Assert.Equal(Enumerable.Range(1, 10).Select(i => i + "@Main").Concat(new[] { "end@Game" }), events);
        Assert.Equal(1.0, LuaGet<double>(L, "done"));

        events.Clear();
        // An additive scene is loaded directly so that there is something for UnLoadScene to
        // remove.
        SceneManager.LoadScene("Extra", LoadSceneMode.Additive);
        StandInPlayerLoop.Tick(0.1f);
        Scene unloaded = default(Scene);
        SceneManager.sceneUnloaded += sc => unloaded = sc;
        // Unloading broadcasts start and end around the engine's unload. The captured scene shows
        // it is no longer loaded.
        ScenesManager.UnLoadScene("Extra");
        Assert.True(StandInPlayerLoop.RunUntil(() => events.Contains("unload end"), maxFrames: 10));
        Assert.Equal(new[] { "unload start", "unload end" }, events);
        Assert.Equal("Extra", unloaded.name);
        Assert.False(unloaded.isLoaded);
    }

    // ---- J17 login screen ----

    [Fact]
    public void LoginConfig_AppliesTheChannelDescriptionAndLogo_AndShowMainHallHidesTheLoginViews()
    {
        // A unique temp folder keeps this test's config file apart from any other run.
        string dir = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            // The resources path is pointed at the temp folder, which holds the channelConfig.json
            // written next.
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", dir);
            File.WriteAllText(Path.Combine(dir, "channelConfig.json"), "{\"loginDescr\":\"适度游戏益脑，沉迷游戏伤身\",\"logoSpriteName\":\"logo_main\"}");
            var go = new GameObject("Login");
            // The object stays inactive while the fields are assigned, so the config is applied on
            // activation with every field already set.
            go.SetActive(false);
            var login = go.AddComponent<LoginConfig>();
            login.descrbeLabel = Label(go, "descr");
            login.iconSprite = Child(go, "icon").AddComponent<UISprite>();
            login.iconSprite.transform.localPosition = new Vector3(10.4f, -3.6f, 0f);
            var view = new GameObject("view");
            login.view = new[] { view };
            go.SetActive(true);

            Assert.Equal("适度游戏益脑，沉迷游戏伤身", login.descrbeLabel.text);
            Assert.Equal("logo_main", login.iconSprite.spriteName);
            // The icon position is rounded to whole units: 10.4 becomes 10 and -3.6 becomes -4.
            Assert.Equal(new Vector3(10f, -4f, 0f), login.iconSprite.transform.localPosition);

            // SHOW_MAINHALL deactivates both the login object and every view in its list.
            Messenger.Broadcast("SHOW_MAINHALL");
            Assert.False(go.activeSelf);
            Assert.False(view.activeSelf);

            // A description of ten characters or fewer is not shown.
            File.WriteAllText(Path.Combine(dir, "channelConfig.json"), "{\"loginDescr\":\"短说明\"}");
            // Called before the second login screen so that it reads the rewritten config.
            Resources.UnloadUnusedAssets();
            var go2 = new GameObject("Login2");
            go2.SetActive(false);
            var login2 = go2.AddComponent<LoginConfig>();
            login2.descrbeLabel = Label(go2, "descr");
            // Seeding "old" shows that the label is actively emptied rather than left untouched.
            login2.descrbeLabel.text = "old";
            go2.SetActive(true);
            Assert.Equal(string.Empty, login2.descrbeLabel.text);
        }
        finally
        {
            // Runs even when an assert fails, so the folder is deleted and the path variable
            // cleared.
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
            Directory.Delete(dir, true);
        }
    }

    // ---- J18 coin labels ----

    [Fact]
    public void GetCoinStr_PerTypeAndSizeBand()
    {
        // Type 1 is the plain number with thousands separators.
        Assert.Equal("1,234,567", UILabelHelper.GetCoinStr(1234567, 1));
        // Type 2 divides values in the 亿 band by 100,000,000 and keeps two decimals: 123456789
        // gives 1.23.
        Assert.Equal("1.23亿", UILabelHelper.GetCoinStr(123456789, 2));
        // With the last flag true, the value is cut to whole units before formatting: 1.23 becomes
        // 1.00 and 123.46 becomes 123.00.
        Assert.Equal("1.00亿", UILabelHelper.GetCoinStr(123456789, 2, "F2", true));
        Assert.Equal("123.46万", UILabelHelper.GetCoinStr(1234567, 2));
        Assert.Equal("123.00万", UILabelHelper.GetCoinStr(1234567, 2, "F2", true));
        // 999999 is below the 万 band and is printed unchanged, without separators.
        Assert.Equal("999999", UILabelHelper.GetCoinStr(999999, 2));
        Assert.Equal("-123.46万", UILabelHelper.GetCoinStr(-1234567, 2));
        // The default type prints the number with the "F2" format: 1234 becomes 1234.00.
        Assert.Equal("1234.00", UILabelHelper.GetCoinStr(1234));
    }

    [Fact]
    public void SetCoin_AndSetTraditionalCoin_ColourAndEffectPerBand()
    {
        var label = new GameObject("coin").AddComponent<UILabel>();
        Action<long, string, UILabel.Effect, Color> check = (coin, text, effect, color) =>
        {
            // The effect colour is reset before each case, so Color.clear in the expectation shows
            // that the band set no colour.
            label.effectColor = Color.clear;
            UILabelHelper.SetCoin(label, coin, 1);
            Assert.Equal(text, label.text);
            Assert.Equal(effect, label.effectStyle);
            Assert.Equal(color, label.effectColor);
            // The label's own colour stays white. Colour changes come from the markup in the text
            // and from the outline.
            Assert.Equal(Color.white, label.color);
        };
        // Each band is set by the value: 2e9, 2e8 and 2e7 get yellow markup and differently
        // coloured outlines.
        check(2000000000, "[FFFF00]2,000,000,000[-]", UILabel.Effect.Outline, ColorDefine.MAGENTA);
        check(200000000, "[FFFF00]200,000,000[-]", UILabel.Effect.Outline, ColorDefine.RED);
        check(20000000, "[FFFF00]20,000,000[-]", UILabel.Effect.Outline, ColorDefine.ColorFromRGB(0xe27000));
        // 2,000,000 has no markup but a magenta outline, while 200,000 is green with no effect.
        // Small values such as 5 are left plain.
        check(2000000, "2,000,000", UILabel.Effect.Outline, ColorDefine.MAGENTA);
        check(200000, "[00FF00]200,000[-]", UILabel.Effect.None, Color.clear);
        check(5, "5", UILabel.Effect.None, Color.clear);
        // Negative values have their own bands: -2e9 gets a black outline, and smaller negatives
        // get coloured markup only.
        check(-2000000000, "-2,000,000,000", UILabel.Effect.Outline, ColorDefine.BLACK);
        check(-200000, "[ADD8E6]-200,000[-]", UILabel.Effect.None, Color.clear);
        check(-5, "[B5B5B5]-5[-]", UILabel.Effect.None, Color.clear);

        UILabelHelper.SetTraditionalCoin(label, 150000000);
        Assert.Equal("[FFFF00]1.50亿[-]", label.text);
        Assert.Equal(ColorDefine.RED, label.effectColor);
        // The 万 form is cut down rather than rounded: 2345678 is 234.5678 万 and shows as "234万".
        UILabelHelper.SetTraditionalCoin(label, 2345678);
        Assert.Equal("234万", label.text);
    }

    [Fact]
    public void TweenLabels_MoveOnThePlayerLoopAndEndAsTheySay()
    {
        var parent = new GameObject("parent");
        var label = Label(parent, "label");
        label.transform.localPosition = new Vector3(0f, 10f, 0f);
        // The label starts inactive to show that TweenLabelUp activates it.
        label.gameObject.SetActive(false);

        // At half of the 1 s duration the label is at 20, up from 10. After the end it is back at
        // 10 and inactive again.
        UILabelHelper.TweenLabelUp(label, 1f, 20f);
        Assert.True(label.gameObject.activeSelf);
        StandInPlayerLoop.Tick(0.5f);
        Assert.Equal(20f, label.transform.localPosition.y, 3);
        StandInPlayerLoop.Tick(0.6f);
        Assert.Equal(10f, label.transform.localPosition.y, 3);
        Assert.False(label.gameObject.activeSelf);

        // Adds a new label as the second child, after "label", with a "+" sign and thousands
        // separators.
        UILabelHelper.TweenCoinLabel(parent, 1234, 1f, 30f);
        var coin = parent.transform.GetChild(1).GetComponent<UILabel>();
        Assert.Equal("+1,234", coin.text);
        // Depth int.MaxValue draws it above every other widget.
        Assert.Equal(int.MaxValue, coin.depth);
        StandInPlayerLoop.Tick(0.5f);
        // Halfway through the 1 s duration its y is 15, half of 30.
        Assert.Equal(15f, coin.transform.localPosition.y, 3);
        StandInPlayerLoop.Tick(0.6f);
        // Once the tween ends the label is destroyed, leaving only the first child under the
        // parent.
        Assert.True(coin == null);
        Assert.Equal(1, parent.transform.childCount);
    }
}
