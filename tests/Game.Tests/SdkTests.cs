/*
 * Drives JALVERENManager, ShareSDK with SharePlugin, IxmeDorManager, GameExternalAPI, UmengSdk and
 * UmengPlugin as the game would. Two sides are checked: AndroidJavaObject.Records for outgoing
 * device calls, formatted by Calls, and Messenger events or Umeng.Analytics.Recorded for what
 * comes back. Return values for device calls come from AndroidJavaObject.Answers, keyed by method
 * name followed by "()". The constructor clears records and the player loop. Dispose also removes
 * every listener added through Listen or ListenShare and empties Answers, so no test sees
 * another's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using cn.sharesdk.unity3d;
using ixmedor;
using jalveren;
using UnityEngine;
using Xunit;

// Issue 7: the SDK layer run as the Java side and the game drive it. Calls to the device are read
// back from AndroidJavaObject.Records, native answers are sent by GameObject name, and what comes
// out is read as Messenger events (Umeng: from the analytics stand-in's Recorded list).
public class SdkTests : IDisposable
{
    /// <summary>
    /// Each event as "name:payload", in the order Messenger raised it.
    /// </summary>
    private readonly List<string> m_Events = new List<string>();
    /// <summary>
    /// One removal action per listener added, run in Dispose.
    /// </summary>
    private readonly List<Action> m_Unsubscribe = new List<Action>();

    public SdkTests()
    {
        StandInPlayerLoop.Reset();
        AndroidJavaObject.ClearRecords();
        Umeng.Analytics.ClearRecorded();
    }

    public void Dispose()
    {
        foreach (Action a in m_Unsubscribe) a();
        StandInPlayerLoop.Reset();
        AndroidJavaObject.ClearRecords();
        AndroidJavaObject.Answers.Clear();
        Umeng.Analytics.ClearRecorded();
    }

    private void Listen(params string[] names)
    {
        foreach (string name in names)
        {
            string n = name;
            // Each handler closes over its own name, so an event is tagged with the name it was
            // raised under.
            Action<string> h = s => m_Events.Add(n + ":" + s);
            Messenger.AddListener<string>(n, h);
            m_Unsubscribe.Add(() => Messenger.RemoveListener<string>(n, h));
        }
    }

    private void ListenShare()
    {
        // The three share-result strings are joined with "|" after the event name.
        Action<string, string, string> h = (s, t, j) => m_Events.Add("OnShareResultHandler:" + s + "|" + t + "|" + j);
        Messenger.AddListener<string, string, string>("OnShareResultHandler", h);
        m_Unsubscribe.Add(() => Messenger.RemoveListener<string, string, string>("OnShareResultHandler", h));
    }

    // The device calls made since the last clear, as "method(arg, arg)".
    private static List<string> Calls()
    {
        // Only call and callStatic records count; construction records are skipped. A missing
        // argument list prints as (), and a null argument as "null".
        return AndroidJavaObject.Records.Where(r => r.Kind == "call" || r.Kind == "callStatic")
            .Select(r => r.Method + "(" + string.Join(", ", (r.Args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")")
            .ToList();
    }

    private static List<string> TakeCalls()
    {
        // Returns the calls and clears them, so each assertion sees only the calls made since the
        // previous one.
        List<string> c = Calls();
        AndroidJavaObject.ClearRecords();
        return c;
    }

    // The scene objects the Java side and SharePlugin address, as the host builds them.
    private static ShareSDK BuildSdkScene()
    {
        GameObject share = new GameObject("SharePlugin");
        ShareSDK ssdk = share.AddComponent<ShareSDK>();
        share.AddComponent<SharePlugin>();
        new GameObject("JALVERENListener").AddComponent<LuaSDKListener>();
        // One 1/30 s frame runs after the objects are built and before the test uses them.
        StandInPlayerLoop.Tick(1 / 30f);
        return ssdk;
    }

    /// <summary>
    /// The requestPay arguments asserted below follow these fields in order, then the role fields.
    /// </summary>
    private const string Order = "{\"goodsID\":\"g1\",\"goodsName\":\"钻石\",\"goodsDesc\":\"60钻\",\"quantifier\":\"个\",\"cpOrderID\":\"o-9\",\"callbackUrl\":\"http://127.0.0.1/cb\",\"extrasParams\":\"x\",\"price\":6,\"amount\":1,\"count\":60}";
    private const string Role = "{\"serverName\":\"s1\",\"serverID\":\"1\",\"gameRoleName\":\"张三\",\"gameRoleID\":\"r7\",\"gameRoleBalance\":\"100\",\"vipLevel\":\"2\",\"gameRoleLevel\":\"9\",\"partyName\":\"p\",\"roleCreateTime\":\"1700000000\"}";

    [Fact]
    public void J13_ChannelSdk_CallsReachTheDevice_AndAnswersComeOutAsEvents()
    {
        ShareSDK ssdk = BuildSdkScene();
        JALVERENManager sdk = JALVERENManager.Instance;
        AndroidJavaObject.ClearRecords();

        // Only "QQ" and "WX" map to device calls. "wx" and null produce none, so matching is
        // case-sensitive.
        sdk.Init(); sdk.Login(); sdk.ArgLogin("QQ"); sdk.ArgLogin("WX"); sdk.ArgLogin("wx"); sdk.ArgLogin(null); sdk.Logout();
        Assert.Equal(new[] { "requestInit()", "requestLogin()", "QQLogin()", "WXLogin()", "requestLogout()" }, TakeCalls());

        sdk.Pay(Order, Role);
        Assert.Equal(new[] { "requestPay(g1, 钻石, 60钻, 个, o-9, http://127.0.0.1/cb, x, 6, 1, 60, s1, 1, 张三, r7, 100, 2, 9, p, 1700000000)" }, TakeCalls());
        sdk.WXPay("{\"prepayid\":\"w1\"}"); sdk.AliPay(6, "钻石", "o-9");
        Assert.Equal(new[] { "WXPay({\"prepayid\":\"w1\"})", "AliPay(6, 钻石, o-9)" }, TakeCalls());

        GameRoleInfo role = new GameRoleInfo { serverID = "1", serverName = "s1", gameRoleName = "张三" };
        // createRole ends with True, and enterGame and updateRole end with False. enterGame parses
        // the Role JSON into the fields, and unset fields print as empty text.
        sdk.createRole(role); sdk.enterGame(Role); sdk.updateRole(role);
        Assert.Equal(new[] {
            "requestUpdateRole(1, s1, 张三, , , , , , , , , , , , , , , True)",
            "requestUpdateRole(1, s1, 张三, r7, 100, 2, 9, p, 1700000000, , , , , , , , , False)",
            "requestUpdateRole(1, s1, 张三, , , , , , , , , , , , , , , False)" }, TakeCalls());

        // The answer keyed "callFunc()" is what showToolBar and hideToolBar return. They record
        // callFunc(103) and callFunc(104).
        AndroidJavaObject.Answers["callFunc()"] = 1;
        Assert.Equal(1, sdk.showToolBar(ToolbarPlace.QUICK_SDK_TOOLBAR_TOP_LEFT));
        Assert.Equal(1, sdk.hideToolBar());
        AndroidJavaObject.Answers["isFuncSupport()"] = true;
        // For each FuncType, the support check and the call are both made with the value's number.
        foreach (FuncType f in Enum.GetValues(typeof(FuncType)))
        {
            Assert.True(sdk.isFunctionSupported(f));
            sdk.callFunction(f);
        }
        Assert.Equal(new[] { "callFunc(103)", "callFunc(104)",
            "isFuncSupport(0)", "callFunc(0)", "isFuncSupport(101)", "callFunc(101)", "isFuncSupport(102)", "callFunc(102)",
            "isFuncSupport(103)", "callFunc(103)", "isFuncSupport(104)", "callFunc(104)", "isFuncSupport(105)", "callFunc(105)",
            "isFuncSupport(106)", "callFunc(106)" }, TakeCalls());

        AndroidJavaObject.Answers["getChannelType()"] = 7;
        sdk.channelName();
        Assert.Equal(7, sdk.channelType());
        sdk.isChannelHasExitDialog();
        sdk.exitGame();
        Assert.Equal(new[] { "getChannelName()", "getChannelType()", "isChannelHasExitDialog()", "exitGame()" }, TakeCalls());

        // Scenes 0 and 1 go to the device as requestShareUrl and requestShareIma.
        sdk.ShareUrl("标题", "描述", "http://127.0.0.1/s", "/icon.png", 0);
        sdk.ShareImage("/shot.png", 1);
        Assert.Equal(new[] { "requestShareUrl(标题, 描述, http://127.0.0.1/s, /icon.png, 0)", "requestShareIma(/shot.png, 1)" }, TakeCalls());
        // Scenes 2 and 122 make no device call and go to ShareSDK instead. Scene 2 opens
        // ShowPlatformList with no platform list and shareType 4, with the url used as both url
        // and titleUrl. Scene 122 sends ShareContent to PlatformType.WeChat with shareType 2.
        sdk.ShareUrl("标题", "描述", "http://127.0.0.1/s", "/icon.png", 2);
        sdk.ShareImage("/shot.png", 122);
        Assert.Empty(Calls());
        Assert.Equal(2, ssdk.Requests.Count);
        Assert.Equal("ShowPlatformList", ssdk.Requests[0].Method);
        Assert.Null(ssdk.Requests[0].Platforms);
        Hashtable url = ssdk.Requests[0].Content.Params;
        Assert.Equal(6, url.Count);
        Assert.Equal(new object[] { "/icon.png", "标题", "描述", "http://127.0.0.1/s", 4, "http://127.0.0.1/s" },
            new[] { url["imagePath"], url["title"], url["text"], url["url"], url["shareType"], url["titleUrl"] });
        Assert.Equal("ShareContent", ssdk.Requests[1].Method);
        Assert.Equal(PlatformType.WeChat, ssdk.Requests[1].Platform);
        Hashtable image = ssdk.Requests[1].Content.Params;
        Assert.Equal(2, image.Count);
        Assert.Equal(new object[] { "/shot.png", 2 }, new[] { image["imagePath"], image["shareType"] });

        // The SDK's answers, sent by method name to the listener object.
        Listen("SDK_OnInitSuccess", "SDK_OnInitFailed", "SDK_OnLoginSuccess", "SDK_OnSwitchAccountSuccess", "SDK_OnLoginFailed",
            "SDK_OnLogoutSuccess", "SDK_OnPaySuccess", "SDK_OnPayFailed", "SDK_OnPayCancel", "SDK_OnExitSuccess");
        ListenShare();
        GameObject receiver = GameObject.Find("JALVERENListener");
        string[] answers = { "OnInitSuccess", "OnInitFailed", "OnLoginSuccess", "OnSwitchAccountSuccess", "OnLoginFailed",
            "OnLogoutSuccess", "OnPaySuccess", "OnPayFailed", "OnPayCancel", "OnExitSuccess" };
        // Each answer carries a JSON payload naming itself and comes out as the same name with
        // "SDK_" in front.
        foreach (string a in answers) receiver.SendMessage(a, "{\"from\":\"" + a + "\"}");
        // Both answers come out as OnShareResultHandler, with the platform given as WeChat and an
        // empty JSON object.
        receiver.SendMessage("WXShareSuccess", "");
        receiver.SendMessage("WXShareCancel", "");
        // Results are matched to requests by ReqID, and the hashtable is turned into JSON; an
        // empty table gives "{}". The later request is answered first, and the events keep that
        // order.
        ssdk.DeliverResult(ssdk.Requests[1].ReqID, ResponseState.Success, PlatformType.WeChat, new Hashtable { { "msg", "ok" } });
        ssdk.DeliverResult(ssdk.Requests[0].ReqID, ResponseState.Fail, PlatformType.WeChat, new Hashtable());

        List<string> expected = answers.Select(a => "SDK_" + a + ":{\"from\":\"" + a + "\"}").ToList();
        expected.Add("OnShareResultHandler:Success|WeChat|{}");
        expected.Add("OnShareResultHandler:Cancel|WeChat|{}");
        expected.Add("OnShareResultHandler:Success|WeChat|{\"msg\":\"ok\"}");
        expected.Add("OnShareResultHandler:Fail|WeChat|{}");
        Assert.Equal(expected, m_Events);
    }

    [Fact]
    public void J13_Pay_WithoutOrder_IsLoggedAndNotSent_AndRoleNullsAreEmptyText()
    {
        // A null order sends nothing, and updateRole(null) sends nothing either. Only createRole
        // reaches the device, with every field empty and the flag True.
        JALVERENManager.Instance.Pay((OrderInfo)null, new GameRoleInfo());
        JALVERENManager.Instance.updateRole(null);
        JALVERENManager.Instance.createRole(new GameRoleInfo());
        Assert.Equal(new[] { "requestUpdateRole(, , , , , , , , , , , , , , , , , True)" }, Calls());
    }

    [Fact]
    public void J13_ShareScene_OutsideTheRoutes_DoesNothing()
    {
        ShareSDK ssdk = BuildSdkScene();
        AndroidJavaObject.ClearRecords();
        // Scenes outside the routes above reach neither the device nor ShareSDK.
        foreach (int scene in new[] { -1, 3, 99, 100 })
        {
            JALVERENManager.Instance.ShareUrl("t", "d", "u", "i", scene);
            JALVERENManager.Instance.ShareImage("i", scene);
        }
        Assert.Empty(Calls());
        Assert.Empty(ssdk.Requests);
    }

    [Fact]
    public void J14_DeviceFeatures_ReachTheDevice_AndCallbacksComeOutAsEvents()
    {
        // A unique temporary folder is used as the resources path; the old value is restored in
        // finally.
        string res = Path.Combine(Path.GetTempPath(), "sdk-res-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(res);
        string old = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
        try
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", res);
            // With no channelConfig.json present, the config is an empty JSON object.
            Assert.Equal("{}", new IxmeDorManager().GetChannelConfig());
            File.WriteAllText(Path.Combine(res, "channelConfig.json"), "{\"channelName\":\"yz\"}");
            // The file is read when the manager is constructed, so the later rewrite does not
            // change what it returns.
            IxmeDorManager manager = new IxmeDorManager();
            File.WriteAllText(Path.Combine(res, "channelConfig.json"), "{\"channelName\":\"changed\"}");
            Assert.Equal("{\"channelName\":\"yz\"}", manager.GetChannelConfig());
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", old);
            Directory.Delete(res, true);
        }

        IxmeDorManager m = IxmeDorManager.Instance;
        IxmeDorAndroidSupport.Instance.Bind();      // the Java instance is fetched once per process
        AndroidJavaObject.ClearRecords();
        // TakePhoto also passes OnTakePhoto, the name of the callback the answer comes back
        // through.
        m.TakePhoto("/sd/photo.jpg");
        m.StartWebViewAct("http://127.0.0.1/web");
        AndroidJavaObject.Answers["getRoot()"] = "/system/xbin/su";
        Assert.Equal("/system/xbin/su", m.GetRoot());
        m.GetImsi(); m.GetImei(); m.GetDeviceModel(); m.GetSDK_INT(); m.GetDid();
        m.SaveDid("did-1");
        m.GetNetWorkType(); m.IsNetworkAvailable(); m.IsInstallWechat();
        m.CallPhone("10086");
        m.IsInstallApk("com.tencent.mm");
        m.LaunchApk("com.tencent.mm");
        m.SetClipboardText("房间 123456");
        // The argument is not passed on: the device sees getText() with no arguments.
        m.GetClipboardText("ignored");
        m.restartApp(); m.StartLocation(); m.StopLocation();
        Assert.Equal(new[] { "getPhoto(/sd/photo.jpg, OnTakePhoto)", "startWebViewAct(http://127.0.0.1/web)", "getRoot()", "getImsi()", "getImei()",
            "getDeviceModel()", "getSDK_INT()", "getDid()", "saveDid(did-1)", "getNetWorkType()", "isNetworkAvailable()", "isWXInstall()",
            "callPhone(10086)", "isInstallApk(com.tencent.mm)", "launchApk(com.tencent.mm)", "setText(房间 123456)", "getText()",
            "restartApp()", "startLocation()", "stopLocation()" }, TakeCalls());

        // Builds an Intent: the package is set, the text extra joins the second and third
        // arguments with a newline, a chooser is made by a static call, and startActivity is the
        // last call.
        m.SharSystemUrl("t", "好游戏", "http://127.0.0.1/dl", "/i.png", "com.tencent.mm");
        List<AndroidJavaObject.Record> intent = AndroidJavaObject.Records.ToList();
        Assert.Contains(intent, r => r.Kind == "new" && r.ClassName == "android.content.Intent");
        Assert.Contains(Calls(), c => c == "setPackage(com.tencent.mm)");
        Assert.Contains(Calls(), c => c.StartsWith("putExtra(") && c.EndsWith(", 好游戏\nhttp://127.0.0.1/dl)"));
        Assert.Contains(intent, r => r.Kind == "callStatic" && r.Method == "createChooser");
        Assert.Equal("startActivity", Calls().Last().Split('(')[0]);

        // The Java side's callbacks, sent to the object named "IxmeDorListener".
        new GameObject("IxmeDorListener").AddComponent<LuaIxmeDorListener>();
        StandInPlayerLoop.Tick(1 / 30f);
        Listen("SDK_OnTakePhoto", "SDK_OnGetLocation");
        AndroidJavaObject.ClearRecords();
        GameObject.Find("IxmeDorListener").SendMessage("OnTakePhoto", "/sd/photo.jpg");
        GameObject.Find("IxmeDorListener").SendMessage("OnGetLocation", "{\"lat\":31.2,\"lng\":121.5}");
        // Each callback comes out as an SDK_ event with the same payload.
        Assert.Equal(new[] { "SDK_OnTakePhoto:/sd/photo.jpg", "SDK_OnGetLocation:{\"lat\":31.2,\"lng\":121.5}" }, m_Events);
        // The only device call after the callbacks is stopLocation, made after the location
        // result.
        Assert.Equal(new[] { "stopLocation()" }, Calls());
    }

    [Fact]
    public void J15_NativeCallbacks_ReachTheirHandlers()
    {
        new GameObject("JALVERENListener").AddComponent<LuaSDKListener>();
        GameExternalAPI api = GameExternalAPI.Instance;
        // Instance returns the same object each time. It lives on a GameObject named
        // GameExternalAPI, which receives the native messages.
        Assert.Same(api, GameExternalAPI.Instance);
        Assert.Same(api, GameObject.Find("GameExternalAPI").GetComponent<GameExternalAPI>());
        GameObject native = GameObject.Find("GameExternalAPI");

        List<string> got = new List<string>();
        native.SendMessage("OnNative2Unity", "123456");
        Assert.Equal(123456, api.roomId);                       // no handler: the id waits
        api.onReceiveInvitationAndEnterRoom = id => got.Add("room " + id);
        native.SendMessage("OnNative2Unity", "654321");
        // With a handler set, the id goes to it and roomId returns to -1.
        Assert.Equal(-1, api.roomId);
        native.SendMessage("OnNative2Unity", "123");           // too short: ignored
        Assert.Equal(-1, api.roomId);

        // WeChat login and Apple pay answers go to the SDK listener, which makes them events.
        Listen("SDK_OnLoginSuccess", "SDK_OnPaySuccess");
        native.SendMessage("OnNative2UnityWechatLogin", "tok\"1");
        native.SendMessage("OnNative2UnityWechatLogin", "");
        native.SendMessage("OnApplePayCallback", "{\"receipt\":\"r\"}");
        // The token is escaped into a userToken JSON field, and an empty token gives no event. The
        // pay answer passes through as SDK_OnPaySuccess.
        Assert.Equal(new[] { "SDK_OnLoginSuccess:{\"userToken\":\"tok\\\"1\"}", "SDK_OnPaySuccess:{\"receipt\":\"r\"}" }, m_Events);

        api.onReceiveShareSuccessByWechat = () => got.Add("shared");
        native.SendMessage("OnNative2UnityWechatShare", "");
        // Of the two share answers, "" and "1", only one reaches the handler: got holds a single
        // "shared".
        native.SendMessage("OnNative2UnityWechatShare", "1");
        api.onChannelCallback = c => got.Add("channel " + (c ?? "null"));
        native.SendMessage("OnNative2UnityGetChannelIdCallback", "yz01");
        // Called directly with null, which reaches the handler as null.
        api.OnNative2UnityGetChannelIdCallback(null);
        api.onLocalMusicChoseBack = () => got.Add("music");
        native.SendMessage("OnNative2UnitySelectMusicFile", "");
        // Of these two answers, only one reaches the handler.
        native.SendMessage("OnNative2UnitySelectMusicFile", "/sd/a.mp3");

        string seconds = null;
        api.onAndroidRecordVoiceCallback = (f, s) => { got.Add("voice " + f); seconds = s; };
        api.StartRecordVoice("a.amr");
        Thread.Sleep(60);
        api.StopRecordVoice(true);
        native.SendMessage("OnNativeRecordStopCallback", "ab");
        // "ab" is ignored and the path reaches the handler. seconds covers at least the 60 ms
        // slept between start and stop, so it parses to at least 0.05.
        native.SendMessage("OnNativeRecordStopCallback", "/sd/a.amr");

        Assert.Equal(new[] { "room 654321", "shared", "channel yz01", "channel null", "music", "voice /sd/a.amr" }, got);
        Assert.True(double.Parse(seconds) >= 0.05);
    }

    [Fact]
    public void J16_UmengSdk_CallsReachTheAnalyticsService()
    {
        Dictionary<string, string> attrs = new Dictionary<string, string> { { "room", "5" } };
        UmengSdk.SetUserInfo("u1", Umeng.GA.Gender.Female, 20, "wx");
        UmengSdk.Pay(6, Umeng.GA.PaySource.支付宝, 60); UmengSdk.Bonus("gem", 1, 3, Umeng.GA.BonusSource.Source2);
        UmengSdk.Event("e", attrs, 7); UmengSdk.EventDuration("e", "l", 100); UmengSdk.PageBegin("1.1");

        // Each record prints as "method(args)", with a dictionary shown as {key=value}.
        Assert.Equal(new[] { "SetUserInfo(u1, Female, 20, wx)", "Pay(6, 支付宝, 60)", "Bonus(gem, 1, 3, Source2)",
            "Event(e, {room=5}, 7)", "EventDuration(e, l, 100)", "PageBegin(1.1)" },
            Umeng.Analytics.Recorded.Select(r => r.ToString()));
    }

    [Fact]
    public void J16_UmengPlugin_TurnsGameEventsIntoAnalyticsCalls_UntilDisposed()
    {
        UmengPlugin plugin = new GameObject("UmengPlugin").AddComponent<UmengPlugin>();
        string attrs = "\"attributes\":[{\"key\":\"room\",\"value\":\"5\"},{\"key\":\"mode\",\"value\":\"ddz\"}]";
        string[][] sent = {
            new[] { "Umeng_Event", "login" },
            new[] { "Event_Label", "{\"eventId\":\"e\",\"label\":\"l\"}" },
            new[] { "Event_Attributes", "{\"eventId\":\"e\"," + attrs + "}" },
            new[] { "Umeng_EventBegin", "match" },
            new[] { "Umeng_EventEnd", "match" },
            new[] { "EventBegin_Label", "{\"eventId\":\"e\",\"label\":\"l\"}" },
            new[] { "EventEnd_Label", "{\"eventId\":\"e\",\"label\":\"l\"}" },
            new[] { "EventBeginWithPrimarykeyAndAttributes", "{\"eventId\":\"e\",\"primaryKey\":\"k\"," + attrs + "}" },
            new[] { "EventEndWithPrimarykey", "{\"eventId\":\"e\",\"primaryKey\":\"k\"}" },
            new[] { "EventDuration_Milliseconds", "{\"eventId\":\"e\",\"milliseconds\":250}" },
            new[] { "EventDuration_Label_Milliseconds", "{\"eventId\":\"e\",\"label\":\"l\",\"milliseconds\":250}" },
            new[] { "EventDuration_Attributes_Milliseconds", "{\"eventId\":\"e\"," + attrs + ",\"milliseconds\":250}" },
            new[] { "Event_Attributes_Value", "{\"eventId\":\"e\"," + attrs + ",\"milliseconds\":3}" },
            new[] { "EventDuration_Attributes_Value", "{\"eventId\":\"e\"," + attrs + ",\"milliseconds\":250}" },
            new[] { "Umeng_PageBegin", "1.2" },
            new[] { "Umeng_PageEnd", "1.2" },
        };
        try
        {
            // Each of the 16 messages is sent once while the plugin listens. Dispose runs in
            // finally so the listeners go away even if a broadcast throws.
            foreach (string[] s in sent) Messenger.Broadcast<string>(s[0], s[1]);
        }
        finally
        {
            plugin.Dispose();
        }
        // Sent again after Dispose: the 16 expected records show this round records nothing.
        foreach (string[] s in sent) Messenger.Broadcast<string>(s[0], s[1]);

        // For Event_Attributes_Value the "milliseconds" field becomes the value, 3.
        Assert.Equal(new[] { "Event(login)", "Event(e, l)", "Event(e, {room=5, mode=ddz})", "EventBegin(match)", "EventEnd(match)",
            "EventBegin(e, l)", "EventEnd(e, l)", "EventBeginWithPrimarykeyAndAttributes(e, k, {room=5, mode=ddz})", "EventEndWithPrimarykey(e, k)",
            "EventDuration(e, 250)", "EventDuration(e, l, 250)", "EventDuration(e, {room=5, mode=ddz}, 250)", "Event(e, {room=5, mode=ddz}, 3)",
            "EventDuration(e, {room=5, mode=ddz}, 250)", "PageBegin(1.2)", "PageEnd(1.2)" },
            Umeng.Analytics.Recorded.Select(r => r.ToString()));
    }

    [Fact]
    public void J16_UmengPlugin_RepeatedAttributeKey_IsRejectedAndNothingRecorded()
    {
        UmengPlugin plugin = new GameObject("UmengPlugin").AddComponent<UmengPlugin>();
        try
        {
            // A repeated attribute key throws ArgumentException, which the broadcast passes on,
            // and nothing is recorded.
            Assert.Throws<ArgumentException>(() => Messenger.Broadcast<string>("Event_Attributes",
                "{\"eventId\":\"e\",\"attributes\":[{\"key\":\"a\",\"value\":\"1\"},{\"key\":\"a\",\"value\":\"2\"}]}"));
        }
        finally
        {
            plugin.Dispose();
        }
        Assert.Empty(Umeng.Analytics.Recorded);
    }
}
