using System.Collections;
using UnityEngine;
using LuaInterface;

/// <summary>
/// 程序入口：挂在首场景里，启动主游戏的热更（HotUpdateView 显示进度）。
/// 热更完成后 LuaManager.Initialize 广播 LUABINDER_START，这里把各 Wrap 注册到 Lua、
/// 加载 Main.lua，再次调用 Initialize（LUABINDER_COMPLETE）后 LuaManager.InitStart 调用 GameMain.Init。
/// </summary>
public class GameContorller : MonoBehaviour
{
    private void Awake()
    {
        //Lua 代码从解包/下载后的 StorePath/game/lua 读取
        new LuaLoader();
        LuaFileUtils.Instance.AddSearchPath(Env.StorePath + "game/lua");
        Messenger.AddListener("LUABINDER_START", OnLuaBinderStart);
    }

    private void Start()
    {
        AssetUpdateManager.Instance.Run(null);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("LUABINDER_START", OnLuaBinderStart);
    }

    private void OnLuaBinderStart()
    {
        StartCoroutine(BindLua());
    }

    /// <summary>
    /// 等一帧，让 HotUpdateView 先显示绑定进度
    /// </summary>
    private IEnumerator BindLua()
    {
        yield return null;
        LuaState L = LuaManager.Instance.GetLuaState();
        LuaBinder.Bind(L);
        DelegateFactory.Init();
        L.DoFile("Main.lua");
        LuaManager.Instance.Initialize();
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public static void Quit()
    {
        Application.Quit();
    }
}
