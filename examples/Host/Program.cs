// The one example: does Unity's part for the game's start. It builds the first scene (GameContorller,
// HotUpdateView and HotUpdateMessageBox with their widget fields, "UI Root", a CenterTimer, the SDK
// receiver objects the Java side addresses by name), starts the hot-update server stand-in on a folder
// of remote content (the shipped StreamingAssets with Main.lua changed and the version raised, so one
// file is really downloaded), points the code's fixed server address at it through HTTP_PROXY, drives
// the player loop and prints the log and each change of the hot-update screen until GameMain.Init has
// run (the screen is hidden right after it) or the program quits.
// Run: dotnet run --project examples/Host
using System;
using System.IO;
using System.Reflection;
using StandInServers;
using UnityEngine;

static class Program
{
    static int Main()
    {
        string temp = Path.Combine(Path.GetTempPath(), "ddz-host-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(temp, "persistent"));
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", Path.Combine(temp, "playerprefs.json"));

        // Remote content: the shipped StreamingAssets, Main.lua changed, version 1.0.0.1.
        string remote = Path.Combine(temp, "remote");
        CopyFolder(Application.streamingAssetsPath, remote);
        File.AppendAllText(Path.Combine(remote, "game/lua/Main.lua"), "GameMain.resVersion = \"1.0.0.1\"\n");
        File.WriteAllText(Path.Combine(remote, "assetVersion.json"), "{\"assetGameVersions\":[{\"gameName\":\"game\",\"version\":\"1.0.0.1\"}]}");
        HotUpdateServer.WriteFileList(remote);
        var server = new HotUpdateServer(remote);
        server.Start();
        // The code's fixed phpUrl host is reached through the proxy setting.
        Environment.SetEnvironmentVariable("HTTP_PROXY", server.Url);
        Console.WriteLine("[host] hot-update stand-in at " + server.Url + " serving " + remote);
        Console.WriteLine("[host] store " + Application.persistentDataPath);

        foreach (string e in new[] { "UPDATE_COMPLETE", "UPDATE_FAIL", "LUABINDER_START", "LUABINDER_COMPLETE" })
        {
            string name = e;
            Messenger.AddListener(name, () => Console.WriteLine("[event] " + name));
        }
        Messenger.AddListener<int, int>("UPDATE_EXTRACT", (i, n) => Console.WriteLine("[event] UPDATE_EXTRACT " + i + "/" + n));
        Scene scene = BuildScene();
        string tip = null, version = null;
        float progress = -1f;
        bool prompt = false;
        bool done = StandInPlayerLoop.RunUntil(() =>
        {
            string t = scene.tip.text.TrimEnd('.', ' ');
            if (t != tip) Console.WriteLine("[screen] tip: " + (tip = t));
            float p = scene.progress.value;
            if (Math.Abs(p - progress) >= 0.1f || (p >= 1f && progress < 1f) || (p == 0f && progress != 0f))
                Console.WriteLine("[screen] progress: " + (progress = p).ToString("0.00"));
            if (scene.version.text != version) Console.WriteLine("[screen] version: " + (version = scene.version.text));
            if (scene.box.activeSelf && !prompt)
            {
                prompt = true;
                Console.WriteLine("[screen] prompt: " + scene.boxTitle.text + " | " + scene.boxContent.text);
            }
            return prompt || Application.QuitRequested || !scene.mainView.activeSelf;
        }, 1f / 30f, 20000);

        foreach (string line in server.GetLog()) Console.WriteLine("[server] " + line);
        bool started = done && !prompt && !scene.mainView.activeSelf;
        Console.WriteLine(started ? "[host] GameMain.Init has run; hot-update screen hidden after " + Time.frameCount + " frames"
            : "[host] stopped: " + (prompt ? "a prompt waits for the player" : Application.QuitRequested ? "the program quit" : "frame limit"));
        server.Stop();
        try { Directory.Delete(temp, true); } catch (IOException) { }
        return started ? 0 : 1;
    }

    class Scene
    {
        public UILabel tip, version, boxTitle, boxContent;
        public UISlider progress;
        public GameObject mainView, box;
    }

    /// <summary>The first scene as the Unity scene file holds it; fields are set before the objects wake.</summary>
    static Scene BuildScene()
    {
        var scene = new Scene();
        GameObject uiRoot = new GameObject("UI Root");
        uiRoot.SetActive(false);

        GameObject viewGo = Child("HotUpdateView", uiRoot);
        var view = viewGo.AddComponent<HotUpdateView>();
        GameObject main = Child("MainView", viewGo);
        view.mainView = main.AddComponent<UIWidget>();
        view.progressBar = scene.progress = Child("ProgressBar", main).AddComponent<UISlider>();
        view.txtTip = scene.tip = Child("TxtTip", main).AddComponent<UILabel>();
        view.txtVersion = scene.version = Child("TxtVersion", main).AddComponent<UILabel>();
        view.btnNotice = Child("BtnNotice", main);
        view.btnNotice.AddComponent<UIButton>();
        view.initAudio = viewGo.AddComponent<AudioSource>();
        scene.mainView = main;

        // HotUpdateMessageBox is internal to the game assembly: set like Unity's scene loader does.
        GameObject boxGo = Child("HotUpdateMessageBox", uiRoot);
        Component box = boxGo.AddComponent(typeof(HotUpdateView).Assembly.GetType("HotUpdateMessageBox"));
        Set(box, "m_txtTitle", scene.boxTitle = Child("TxtTitle", boxGo).AddComponent<UILabel>());
        Set(box, "m_txtContent", scene.boxContent = Child("TxtContent", boxGo).AddComponent<UILabel>());
        GameObject grid = Child("Grid", boxGo);
        Set(box, "uiGrid", grid.AddComponent<UIGrid>());
        Set(box, "m_btnOk", Button("BtnOk", grid, box, "OnClickBtnOk"));
        Set(box, "m_btnCancle", Button("BtnCancle", grid, box, "OnClickBtnCancle"));
        Set(box, "m_btnClose", Button("BtnClose", boxGo, box, "OnClickBtnCancle"));
        Set(box, "m_txtRight", Child("TxtRight", grid).AddComponent<UILabel>());
        Set(box, "m_txtLeft", Child("TxtLeft", grid).AddComponent<UILabel>());
        scene.box = boxGo;

        new GameObject("CenterTimer").AddComponent<CenterTimer>();
        // SDK receivers, named as the Java side addresses them.
        // (the SDK listener first: GameExternalAPI.Awake binds to JALVERENListener.Instance)
        new GameObject("JALVERENListener").AddComponent<LuaSDKListener>();
        new GameObject("IxmeDorListener").AddComponent<LuaIxmeDorListener>();
        new GameObject("GameExternalAPI").AddComponent<GameExternalAPI>();
        GameObject share = new GameObject("SharePlugin");
        share.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
        share.AddComponent<jalveren.SharePlugin>();
        new GameObject("UmengPlugin").AddComponent<UmengPlugin>();

        uiRoot.SetActive(true);
        new GameObject("GameContorller").AddComponent<GameContorller>();
        return scene;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static UIButton Button(string name, GameObject parent, Component target, string method)
    {
        var button = Child(name, parent).AddComponent<UIButton>();
        button.onClick.Add(new EventDelegate((MonoBehaviour)target, method));
        return button;
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static void CopyFolder(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }
}
