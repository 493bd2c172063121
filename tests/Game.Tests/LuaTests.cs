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
    readonly string m_oldPersistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");

    public LuaTests()
    {
        StandInPlayerLoop.Reset();
        m_dir = Path.Combine(Path.GetTempPath(), "luatests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(m_dir, "persistent"));
    }

    public void Dispose()
    {
        StandInPlayerLoop.Reset();
        LuaFileUtils.Instance.Dispose();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_oldPersistent);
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
        L.DoString("function __test()\n" + body + "\nend", "test");
        LuaFunction f = L.GetFunction("__test");
        object[] r = f.LazyCall();
        f.Dispose();
        return r;
    }

    static void SetGlobal(LuaState L, string name, object value)
    {
        LuaTable g = L.GetTable("_G");
        g[name] = value;
        g.Dispose();
    }

    string WriteScript(string relPath, string code)
    {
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
        DDZNetCardUtils.SwipeOp old = DDZNetCardUtils.LastSwipeOp;
        try
        {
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

    // ---- NetBuffer from Lua ----

    [Fact]
    public void NetBufferWriteReadFromLua()
    {
        LuaState L = Bound();
        object[] r = Run(L, @"
            local b = synevan.NetBuffer.New(8)
            b:WriteInt(-7) b:WriteUTF8('牌局') b:WriteLong(1234567890123) b:WriteULong(-1) b:WriteDouble(2.5)
            local copy = synevan.NetBuffer.New(b:GetBytes())
            return b:ReadInt(), b:ReadUTF8(), b:ReadLong(), b:ReadULong(), b:ReadDouble(), b.BytesAvailable,
                copy.Length == b.Length, tostring(b)");
        Assert.Equal(new object[] { -7.0, "牌局", 1234567890123.0, -1.0, 2.5, 0.0, true, "synevan.NetBuffer" }, r);
    }

    [Fact]
    public void CSharpExceptionBecomesLuaError()
    {
        LuaState L = Bound();
        object[] r = Run(L, @"
            local b = synevan.NetBuffer.New(8)
            local ok, e = pcall(b.ReadInt, b)
            local ok2, e2 = pcall(function() b.Length = 1 end)
            local ok3, e3 = pcall(function() return synevan.NetBuffer.Capacity end)
            b:WriteByte(5)
            return ok, e, ok2, e2, ok3, e3, b:ReadByte()");
        Assert.Equal(false, r[0]);
        Assert.False(string.IsNullOrEmpty((string)r[1]));
        Assert.Equal(false, r[2]);
        Assert.Contains("Length is read-only", (string)r[3]);
        Assert.Equal(false, r[4]);
        Assert.EndsWith("attempt to index Capacity on a nil value", (string)r[5]);
        Assert.Equal(5.0, r[6]);
        // outside pcall the error reaches C# as a LuaException
        Assert.Throws<LuaException>(() => L.DoString("synevan.NetBuffer.New(1, 2)"));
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
            mgr.Initialize();
            Assert.Equal(1, started);
            Assert.Equal(0, completed);
            mgr.Initialize();
            Assert.Equal(1, started);
            Assert.Equal(1, completed);

            WriteScript("Main.lua", "GameMain = {} function GameMain.Init() inited = (inited or 0) + 1 end");
            LuaFileUtils.Instance.AddSearchPath(Path.Combine(m_dir, "lua"));
            mgr.DoFile("Main.lua");
            mgr.InitStart();
            Assert.Equal(1.0, Run(mgr.GetLuaState(), "return inited")[0]);
        }
        finally
        {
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

        mgr.DoStringWithPath(extra, "extra");
        mgr.DoStringWithPath(Path.Combine(m_dir, "missing.lua"), "missing");
        LuaTable net = mgr.GetTable("cfg.net");
        Assert.Equal(8.0, net["port"]);
        Assert.Null(mgr.GetTable("cfg.none"));
        LuaTable panel = mgr.GetTableByFunction("ui.panel");
        Assert.Equal("panel", panel["title"]);
        mgr.CallFunction("onCall", 1, "a", 2.5);
        mgr.CallFunction("noSuchFunction", 1);
        Assert.Equal("1,a,2.5", Run(mgr.GetLuaState(), "return calls[1]")[0]);
        Assert.Equal(1.0, Run(mgr.GetLuaState(), "return #calls")[0]);

        Assert.Throws<LuaException>(() => mgr.DoFile("missing.lua"));
        WriteScript("broken.lua", "x = = 1");
        Assert.Throws<LuaException>(() => mgr.DoFile("broken.lua"));
    }

    [Fact]
    public void WrapsAndRequireWorkInsideCoroutines()
    {
        LuaState L = Bound();
        LuaFileUtils.Instance.AddSearchPath(Path.Combine(m_dir, "lua"));
        WriteScript("net/codec.lua", "return { size = synevan.NetBuffer.GetUTF8Length('ab') }");
        object[] r = Run(L, @"
            local co = coroutine.create(function()
                local codec = require('net.codec')
                local b = synevan.NetBuffer.New(4)
                b:WriteShort(300)
                coroutine.yield(codec.size)
                local ok, e = pcall(b.ReadInt, b)
                return b:ReadShort(), ok
            end)
            local _, size = coroutine.resume(co)
            local _, v, ok = coroutine.resume(co)
            return size, v, ok, coroutine.status(co)");
        Assert.Equal(new object[] { 2.0, 300.0, false, "dead" }, r);
    }

    [Fact]
    public void LuaGCReleasesObjectsLuaNoLongerHolds()
    {
        LuaManager mgr = LuaManager.Instance;
        LuaState L = Bound();
        WeakReference weak = PushAndForget(L);
        Assert.True(weak.IsAlive);
        Run(L, "held = nil");
        mgr.LuaGC();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Assert.False(weak.IsAlive);
    }

    static WeakReference PushAndForget(LuaState L)
    {
        synevan.NetBuffer b = new synevan.NetBuffer(4);
        SetGlobal(L, "held", b);
        GC.Collect();
        return new WeakReference(b);
    }

    [Fact]
    public void LuaLoaderReadsStoreFolderAndBundles()
    {
        LuaLoader loader = new LuaLoader();
        Assert.Same(loader, LuaFileUtils.Instance);
        loader.AddSearchPath(Path.Combine(m_dir, "lua"));
        WriteScript("ui/login.lua", "return 'from folder'");
        Assert.Equal("return 'from folder'", System.Text.Encoding.UTF8.GetString(loader.ReadFile("ui.login")));
        Assert.Null(loader.ReadFile("ui.nothing"));

        string bundlePath = Path.Combine(Env.StorePath + "game", "lua", "lua_ui.unity3d");
        Directory.CreateDirectory(Path.GetDirectoryName(bundlePath));
        using (ZipArchive zip = ZipFile.Open(bundlePath, ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(zip.CreateEntry("login.lua.bytes").Open()))
            w.Write("return 'from bundle'");
        loader.AddBundle("lua/lua_UI.unity3d");
        loader.beZip = true;
        Assert.Equal("return 'from bundle'", System.Text.Encoding.UTF8.GetString(loader.ReadFile("ui/login.lua")));

        LuaState L = LuaManager.Instance.GetLuaState();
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
                return Env.StorePath, Env.LocalAssetVersionPath, Env.AppContentPath, Env.GetPlatformName(), ok, e");
            Assert.Equal("http://127.0.0.1/ddz.apk", Env.APPDownloadUrl);
            Assert.Equal(Path.Combine(m_dir, "persistent") + "/", r[0]);
            Assert.Equal(Env.StorePath + "assetVersion.json", r[1]);
            Assert.Equal(Env.AppContentPath, r[2]);
            Assert.Equal(Env.GetPlatformName(), r[3]);
            Assert.Equal(false, r[4]);
            Assert.Contains("read-only", (string)r[5]);
        }
        finally { Env.APPDownloadUrl = old; }
    }

    [Fact]
    public void LoadWebImageFetchesFromLocalServer()
    {
        byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        int port;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        string asked = null;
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
            object[] r = Run(L, "LoadWebImage.SetHttpServer('http://127.0.0.1:" + port + "/') img:SetUrl('head/7.png') return img.m_url, img == img");
            Assert.Equal(new object[] { "head/7.png", true }, r);
            Assert.True(StandInPlayerLoop.RunUntil(() => tex.mainTexture != null));
            Assert.Equal("/head/7.png", asked);
            Assert.Equal(1, tex.mainTexture.width);
        }
        finally
        {
            server.Close();
            t.Join(2000);
            LoadWebImage.SetHttpServer("");
        }
    }

    [Fact]
    public void HelpersEnumsAndConfigsFromLua()
    {
        LuaState L = Bound();
        GameObject prefab = new GameObject("prefab");
        SetGlobal(L, "prefab", prefab);
        object[] r = Run(L, @"
            local w = DefaultObjectWrapper.New(prefab)
            local c = NetWorkStatusChecker.NetWorkStatusCheckerConfigs.New()
            c.m_heartBeatInterval = 2.5
            c.m_heartBeatMissThreshold = 4
            return UniWebViewHelper.StreamingAssetURLForPath('web/a.html'), UniWebViewHelper.PersistentDataURLForPath('b.html'),
                w.Original == prefab, w:Instantiate(), w:Get('any') == prefab,
                SoundType.UICLIP, tostring(SoundType.BACKGROUND), SoundType.IntToEnum(2) == SoundType.EFFECTCLIP,
                Umeng.GA.Gender.Female, Umeng.GA.PaySource['支付宝'], Umeng.GA.BonusSource.IntToEnum(1), c");
        Assert.Equal(UniWebViewHelper.StreamingAssetURLForPath("web/a.html"), r[0]);
        Assert.Equal("file://" + Path.Combine(Application.persistentDataPath, "b.html"), r[1]);
        Assert.Equal(true, r[2]);
        GameObject clone = Assert.IsType<GameObject>(r[3]);
        Assert.NotSame(prefab, clone);
        Assert.Equal(true, r[4]);
        Assert.Equal(SoundType.UICLIP, r[5]);
        Assert.Equal("BACKGROUND", r[6]);
        Assert.Equal(true, r[7]);
        Assert.Equal(Umeng.GA.Gender.Female, r[8]);
        Assert.Equal(Umeng.GA.PaySource.支付宝, r[9]);
        Assert.Equal((Umeng.GA.BonusSource)1, r[10]);
        NetWorkStatusChecker.NetWorkStatusCheckerConfigs cfg = Assert.IsType<NetWorkStatusChecker.NetWorkStatusCheckerConfigs>(r[11]);
        Assert.Equal(2.5f, cfg.m_heartBeatInterval);
        Assert.Equal(4, cfg.m_heartBeatMissThreshold);
    }

    // ---- DelegateFactory ----

    [Fact]
    public void LuaFunctionHandedToCSharpAsDelegate()
    {
        LuaState L = Bound();
        DelegateFactory.Init();
        L.DoString("got = {} function onMsg(cmd, id, body) got[#got + 1] = cmd .. id .. body end function desc(a, b) return b - a end");
        LuaFunction onMsg = L.GetFunction("onMsg");
        Action<string, int, string> handler = (Action<string, int, string>)DelegateFactory.CreateDelegate(typeof(Action<string, int, string>), onMsg);
        handler("login", 7, "ok");
        Assert.Equal("login7ok", Run(L, "return got[1]")[0]);

        List<int> list = new List<int> { 1, 3, 2 };
        list.Sort((Comparison<int>)DelegateFactory.CreateDelegate(typeof(Comparison<int>), L.GetFunction("desc")));
        Assert.Equal(new[] { 3, 2, 1 }, list);

        Assert.Throws<LuaException>(() => DelegateFactory.CreateDelegate(typeof(Action<DateTime>), onMsg));
        L.DoString("function onMsg() error('handler failed') end");
        Action<string, int, string> failing = (Action<string, int, string>)DelegateFactory.CreateDelegate(typeof(Action<string, int, string>), L.GetFunction("onMsg"));
        Assert.Contains("handler failed", Assert.Throws<LuaException>(() => failing("a", 1, "b")).Message);
    }
}
