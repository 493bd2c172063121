/*
 * Runs Lua scripts on the main state of LuaManager.Instance, with the generated wraps bound, and
 * checks what those scripts read and change on the C# side. The tests cover card helpers, static
 * fields and enums, argument errors caught by pcall, script loading from folders and zip bundles,
 * delegates built from Lua functions, and a web image fetched from a local HTTP server. The
 * constructor and Dispose bracket every test. They reset StandInPlayerLoop and point
 * UNITY_PERSISTENT_DATA_PATH at a per-test temp folder, then dispose LuaFileUtils.Instance and
 * restore the variable. Run, SetGlobal and WriteScript carry code and values between C# and Lua.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 3: Lua scripts calling the generated wraps on the tolua stand-in (KeraLua's Lua 5.4),
/// LuaManager/LuaLoader, DelegateFactory. Each test gets the main state of a fresh LuaManager with
/// every wrap bound (what GameContorller does on LUABINDER_START) and its own temp folders.
/// </summary>
public class LuaTests : IDisposable
{
    readonly string m_dir;
    /// <summary>
    /// Captured at field initialisation, before the constructor overwrites the variable, so Dispose
    /// can put it back; if it was unset this is null, and setting null removes the variable again.
    /// </summary>
    readonly string m_oldPersistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");

    public LuaTests()
    {
        StandInPlayerLoop.Reset();
        // The "N" format gives 32 hex digits with no hyphens, so each test instance works in its
        // own folder.
        m_dir = Path.Combine(Path.GetTempPath(), "luatests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_dir);
        // EnvFromLua expects Env.StorePath to be this folder plus "/", so bundles written under
        // StorePath also land inside m_dir.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(m_dir, "persistent"));
    }

    public void Dispose()
    {
        StandInPlayerLoop.Reset();
        LuaFileUtils.Instance.Dispose();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_oldPersistent);
        // A recursive delete also removes the scripts and bundle files the tests wrote under
        // m_dir.
        Directory.Delete(m_dir, true);
    }

    static LuaState Bound()
    {
        LuaState L = LuaManager.Instance.GetLuaState();
        LuaBinder.Bind(L);
        return L;
    }

    // Runs body as a Lua function and hands back what it returns.
    static object[] Run(LuaState L, string body)
    {
        // Wrapping the body in a global function lets a test end with a multi-value return; every
        // call replaces __test. LazyCall hands back Lua numbers as doubles, which is why the
        // asserts compare against 1.0 and 8.0.
        L.DoString("function __test()\n" + body + "\nend", "test");
        LuaFunction f = L.GetFunction("__test");
        object[] r = f.LazyCall();
        f.Dispose();
        return r;
    }

    static void SetGlobal(LuaState L, string name, object value)
    {
        // Writes into _G through a table handle, which is disposed once the value is set.
        LuaTable g = L.GetTable("_G");
        g[name] = value;
        g.Dispose();
    }

    string WriteScript(string relPath, string code)
    {
        // Scripts live under m_dir/lua, which tests add as a search path; relPath may hold folders
        // such as "ui/panel.lua", created on the next line.
        string path = Path.Combine(m_dir, "lua", relPath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, code);
        return path;
    }

    // ---- J1/J2 from Lua ----

    [Fact]
    public void CardUtilsFromLua()
    {
        LuaState L = Bound();
        // ops is built in C# because its rows must be real int[] objects; Lua indexes this array
        // from 0, so ops[0] is the row {2, 0x14}.
        SetGlobal(L, "ops", new int[][] { new[] { 2, 0x14 } });
        object[] r = Run(L, @"
            local hand = { 0x13, 0x23, 0x14, 0x15, 0x16, 0x17, 0x1A, 0x2A }
            local hints = DDZNetCardUtils.Hints(hand, { 0x33, 0x43 })
            local bigger = DDZNetCardUtils.CheckCardOut({ 0x14, 0x24 }, { 0x13, 0x23 })
            local invalid = DDZNetCardUtils.CheckCardOut({ 0x14, 0x25 })
            local up = DDZNetCardUtils.OperationCards(hand, {}, { ops[0] }, {})
            local down = DDZNetCardUtils.OperationCards(hand, { ops[0] }, { ops[0] }, {})
            return hints.Length, hints[0][0], hints[0][1], table.concat(bigger:ToTable(), ','), invalid,
                up[0], down.Length, tostring(DDZNetCardUtils.CurrentSwipeOp), DDZNetCardUtils.LastSwipeOp");
        // Worked values: the single hint is 0x1A, 0x2A = 26, 42; bigger becomes "20,36" from 0x14,
        // 0x24; up[0] is 0x14 = 20; LastSwipeOp comes back as the enum value, not a number.
        Assert.Equal(new object[] { 1.0, 26.0, 42.0, "20,36", null, 20.0, 0.0, "ClickDown", DDZNetCardUtils.SwipeOp.ClickUp }, r);
    }

    [Fact]
    public void WrongArgumentsRaiseLuaErrorsThatPcallCatches()
    {
        LuaState L = Bound();
        object[] r = Run(L, @"
            local ok1, e1 = pcall(DDZNetCardUtils.CheckCardOut)
            local ok2, e2 = pcall(DDZNetCardUtils.IsValidStyle, 1, 2)
            local ok3, e3 = pcall(DDZNetCardUtils.Hints, { 0x13, 'x' })
            local ok4, e4 = pcall(DDZNetCardUtils.OperationCards, {}, { { 1, 2 } }, {}, {})
            return ok1, e1, ok2, e2, ok3, e3, ok4, e4, DDZNetCardUtils.IsValidStyle(nil)");
        Assert.Equal(false, r[0]);
        // Only the no-argument case is matched exactly; the other messages are checked by
        // substring.
        Assert.Equal("invalid arguments to method: DDZNetCardUtils.CheckCardOut", r[1]);
        Assert.Equal(false, r[2]);
        Assert.Contains("takes '2' arguments", (string)r[3]);
        Assert.Equal(false, r[4]);
        Assert.Contains("not a number", (string)r[5]);
        // a plain table of tables is not an int[][] (the rows must be int[] objects)
        Assert.Equal(false, r[6]);
        Assert.Contains("Int32[]", (string)r[7]);
        // the state goes on after the errors
        Assert.Equal(false, r[8]);
    }

    [Fact]
    public void SwipeOpWrittenFromLuaIsSeenInCSharp()
    {
        LuaState L = Bound();
        // LastSwipeOp is static and shared with other tests, so the old value is restored in
        // finally.
        DDZNetCardUtils.SwipeOp old = DDZNetCardUtils.LastSwipeOp;
        try
        {
            // Assigning the number 3 is expected to set ClickDown in C#; the string assignment
            // raises an error that pcall catches, leaving the value unchanged.
            object[] r = Run(L, @"
                DDZNetCardUtils.LastSwipeOp = 3
                local ok, e = pcall(function() DDZNetCardUtils.LastSwipeOp = 'x' end)
                return DDZNetCardUtils.LastSwipeOp, ok, e");
            Assert.Equal(DDZNetCardUtils.SwipeOp.ClickDown, DDZNetCardUtils.LastSwipeOp);
            Assert.Equal(DDZNetCardUtils.SwipeOp.ClickDown, r[0]);
            Assert.Equal(false, r[1]);
            Assert.Contains("SwipeOp expected, got string", (string)r[2]);
        }
        finally { DDZNetCardUtils.LastSwipeOp = old; }
    }

    // ---- J5 Lua runtime ----

    [Fact]
    public void LuaManagerInitializeTwiceAndInitStart()
    {
        int started = 0, completed = 0;
        Action onStart = () => started++, onComplete = () => completed++;
        Messenger.AddListener("LUABINDER_START", onStart);
        Messenger.AddListener("LUABINDER_COMPLETE", onComplete);
        try
        {
            LuaManager mgr = LuaManager.Instance;
            // The first Initialize is expected to send only LUABINDER_START; the second sends
            // LUABINDER_COMPLETE without sending START again.
            mgr.Initialize();
            Assert.Equal(1, started);
            Assert.Equal(0, completed);
            mgr.Initialize();
            Assert.Equal(1, started);
            Assert.Equal(1, completed);

            // InitStart is expected to call GameMain.Init exactly once, which the check that
            // inited equals 1 confirms.
            WriteScript("Main.lua", "GameMain = {} function GameMain.Init() inited = (inited or 0) + 1 end");
            LuaFileUtils.Instance.AddSearchPath(Path.Combine(m_dir, "lua"));
            mgr.DoFile("Main.lua");
            mgr.InitStart();
            Assert.Equal(1.0, Run(mgr.GetLuaState(), "return inited")[0]);

            // GameContorller registers the delegate types: a Lua function handed to C# as one of them
            DelegateFactory.Init();
            // The delegate built from onMsg concatenates its three arguments, so calling it with
            // ("login", 7, "ok") leaves got as "login7ok".
            mgr.GetLuaState().DoString("function onMsg(cmd, id, body) got = cmd .. id .. body end");
            ((Action<string, int, string>)DelegateFactory.CreateDelegate(typeof(Action<string, int, string>), mgr.GetLuaState().GetFunction("onMsg")))("login", 7, "ok");
            Assert.Equal("login7ok", Run(mgr.GetLuaState(), "return got")[0]);
        }
        finally
        {
            // The listeners are removed in finally so later messages don't reach this test's
            // counters.
            Messenger.RemoveListener("LUABINDER_START", onStart);
            Messenger.RemoveListener("LUABINDER_COMPLETE", onComplete);
        }
    }

    [Fact]
    public void LuaManagerRunsScriptsAndFindsTables()
    {
        LuaManager mgr = LuaManager.Instance;
        LuaFileUtils.Instance.AddSearchPath(Path.Combine(m_dir, "lua"));
        string extra = WriteScript("extra.lua", "calls = {} cfg = { net = { port = 8 } } function onCall(...) calls[#calls + 1] = table.concat({...}, ',') end");
        WriteScript("ui/panel.lua", "return function() return { title = 'panel' } end");

        // DoStringWithPath takes a full file path plus a chunk name; a missing file is expected to
        // pass without an exception.
        mgr.DoStringWithPath(extra, "extra");
        mgr.DoStringWithPath(Path.Combine(m_dir, "missing.lua"), "missing");
        LuaTable net = mgr.GetTable("cfg.net");
        Assert.Equal(8.0, net["port"]);
        // A dotted path whose last key is absent yields null rather than throwing.
        Assert.Null(mgr.GetTable("cfg.none"));
        // ui/panel.lua returns a function, and GetTableByFunction is expected to hand back the
        // table that function returns.
        LuaTable panel = mgr.GetTableByFunction("ui.panel");
        Assert.Equal("panel", panel["title"]);
        mgr.CallFunction("onCall", 1, "a", 2.5);
        // An unknown function name is expected not to throw and not to append to calls, so #calls
        // stays 1.
        mgr.CallFunction("noSuchFunction", 1);
        Assert.Equal("1,a,2.5", Run(mgr.GetLuaState(), "return calls[1]")[0]);
        Assert.Equal(1.0, Run(mgr.GetLuaState(), "return #calls")[0]);

        // Unlike DoStringWithPath, DoFile throws LuaException for both a missing file and a syntax
        // error.
        Assert.Throws<LuaException>(() => mgr.DoFile("missing.lua"));
        WriteScript("broken.lua", "x = = 1");
        Assert.Throws<LuaException>(() => mgr.DoFile("broken.lua"));
    }

    [Fact]
    public void LuaLoaderReadsStoreFolderAndBundles()
    {
        LuaLoader loader = new LuaLoader();
        // Constructing a LuaLoader is expected to make it LuaFileUtils.Instance.
        Assert.Same(loader, LuaFileUtils.Instance);
        loader.AddSearchPath(Path.Combine(m_dir, "lua"));
        WriteScript("ui/login.lua", "return 'from folder'");
        // ReadFile maps the dotted name "ui.login" to ui/login.lua in the search path and returns
        // its bytes; an unknown module gives null.
        Assert.Equal("return 'from folder'", System.Text.Encoding.UTF8.GetString(loader.ReadFile("ui.login")));
        Assert.Null(loader.ReadFile("ui.nothing"));

        // The bundle file on disk uses lower case while AddBundle below names "lua_UI"; the test
        // expects the registered bundle to find it anyway.
        string bundlePath = Path.Combine(Env.StorePath + "game", "lua", "lua_ui.unity3d");
        Directory.CreateDirectory(Path.GetDirectoryName(bundlePath));
        // The zip holds a single entry, login.lua.bytes, whose text differs from the folder copy,
        // so the assertion shows that with beZip set the bundle is read instead of the folder.
        using (ZipArchive zip = ZipFile.Open(bundlePath, ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(zip.CreateEntry("login.lua.bytes").Open()))
            w.Write("return 'from bundle'");
        loader.AddBundle("lua/lua_UI.unity3d");
        loader.beZip = true;
        Assert.Equal("return 'from bundle'", System.Text.Encoding.UTF8.GetString(loader.ReadFile("ui/login.lua")));

        LuaState L = LuaManager.Instance.GetLuaState();
        // require goes through the same loader and so returns the bundle's value.
        Assert.Equal("from bundle", Run(L, "return require('ui.login')")[0]);
    }

    // ---- J22 from Lua ----

    [Fact]
    public void EnvFromLua()
    {
        LuaState L = Bound();
        string old = Env.APPDownloadUrl;
        try
        {
            object[] r = Run(L, @"
                Env.APPDownloadUrl = 'http://127.0.0.1/ddz.apk'
                local ok, e = pcall(function() Env.StorePath = 'x' end)
                return Env.StorePath, Env.LocalAssetVersionPath, ok, e");
            Assert.Equal("http://127.0.0.1/ddz.apk", Env.APPDownloadUrl);
            Assert.Equal(Path.Combine(m_dir, "persistent") + "/", r[0]);
            Assert.Equal(Env.StorePath + "assetVersion.json", r[1]);
            Assert.Equal(false, r[2]);
            Assert.Contains("read-only", (string)r[3]);
        }
        finally { Env.APPDownloadUrl = old; }
    }

    [Fact]
    public void LoadWebImageFetchesFromLocalServer()
    {
        byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        int port;
        // Binding port 0 lets the OS pick a free port; the probe is stopped so HttpListener can
        // take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        string asked = null;
        // The server thread answers exactly one request and records its path;
        // HttpListenerException is swallowed so the thread ends when the server is closed first.
        Thread t = new Thread(() =>
        {
            try
            {
                HttpListenerContext ctx = server.GetContext();
                asked = ctx.Request.Url.AbsolutePath;
                ctx.Response.OutputStream.Write(png, 0, png.Length);
                ctx.Response.Close();
            }
            catch (HttpListenerException) { }
        });
        t.Start();
        try
        {
            LuaState L = Bound();
            GameObject go = new GameObject("head");
            UITexture tex = go.AddComponent<UITexture>();
            SetGlobal(L, "img", go.AddComponent<LoadWebImage>());
            // The request path "/head/7.png" is expected to be the server base joined with the
            // relative URL that SetUrl keeps in m_url.
            object[] r = Run(L, "LoadWebImage.SetHttpServer('http://127.0.0.1:" + port + "/') img:SetUrl('head/7.png') return img.m_url, img == img");
            Assert.Equal(new object[] { "head/7.png", true }, r);
            // The texture is set asynchronously, so the player loop is pumped until mainTexture
            // appears or RunUntil gives up.
            Assert.True(StandInPlayerLoop.RunUntil(() => tex.mainTexture != null));
            Assert.Equal("/head/7.png", asked);
            Assert.Equal(1, tex.mainTexture.width);
        }
        finally
        {
            server.Close();
            t.Join(2000);
            // SetHttpServer is static, so it is reset to an empty base for other tests.
            LoadWebImage.SetHttpServer("");
        }
    }

    [Fact]
    public void HelpersEnumsAndConfigsFromLua()
    {
        LuaState L = Bound();
        GameObject prefab = new GameObject("prefab");
        SetGlobal(L, "prefab", prefab);
        // w:Get('any') is expected to return the prefab itself, while Instantiate returns a
        // separate GameObject.
        object[] r = Run(L, @"
            local w = DefaultObjectWrapper.New(prefab)
            local c = NetWorkStatusChecker.NetWorkStatusCheckerConfigs.New()
            c.m_heartBeatInterval = 2.5
            c.m_heartBeatMissThreshold = 4
            return w.Original == prefab, w:Instantiate(), w:Get('any') == prefab,
                SoundType.UICLIP, tostring(SoundType.BACKGROUND), SoundType.IntToEnum(2) == SoundType.EFFECTCLIP, c");
        Assert.Equal(true, r[0]);
        GameObject clone = Assert.IsType<GameObject>(r[1]);
        Assert.NotSame(prefab, clone);
        Assert.Equal(true, r[2]);
        Assert.Equal(SoundType.UICLIP, r[3]);
        Assert.Equal("BACKGROUND", r[4]);
        Assert.Equal(true, r[5]);
        NetWorkStatusChecker.NetWorkStatusCheckerConfigs cfg = Assert.IsType<NetWorkStatusChecker.NetWorkStatusCheckerConfigs>(r[6]);
        // 2.5 is exactly representable as a float, so the double set from Lua compares equal to
        // 2.5f.
        Assert.Equal(2.5f, cfg.m_heartBeatInterval);
        Assert.Equal(4, cfg.m_heartBeatMissThreshold);
    }
}
