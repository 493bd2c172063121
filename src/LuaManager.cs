/*
 * A singleton front end to the main Lua state. It adds a LuaClient component on Awake, and the
 * file runs, string runs, table lookups, calls and garbage collection below all go through
 * LuaClient.GetMainState(). Initialize only broadcasts whether binding should start or is already
 * done, and InitStart then calls GameMain.Init.
 */
using UnityEngine;
using LuaInterface;
using System.IO;

public class LuaManager : SingleMono<LuaManager>
{
    private LuaClient client;
    private bool m_isinit;
    public LuaManager()
    {
 
    }
    #region LUA初始化

    protected override void Awake()
    {
        client = gameObject.AddComponent<LuaClient>();
    }

    /// <summary>
    /// 初始化Lua管理器
    /// </summary>
    public void Initialize()
    {
        // Only the first call broadcasts the start of binding. Every later call broadcasts
        // completion right away, so binding is requested once per manager.
        if(!m_isinit) {
            m_isinit = true;
            Messenger.Broadcast("LUABINDER_START");
        } else {
            Messenger.Broadcast("LUABINDER_COMPLETE");
        }
    }

    public void InitStart()
    {
        LuaFunction func = GetLuaState().GetFunction("GameMain.Init", true);
        func.Call();
        // Disposing right after the call releases the function's reference to the Lua state.
        func.Dispose();
        func = null;
    }

    /// <summary>
    /// 执行Lua方法
    /// </summary>
    public void DoFile(string filename)
    {
        LuaClient.GetMainState().DoFile(filename);
    }

    /// <summary>
    /// 加载外部lua代码
    /// </summary>
    /// <param name="path"></param>
    /// <param name="chunkName"></param>
    public void DoStringWithPath(string path,string chunkName)
    {
        // A missing path returns silently. Only a file that exists but reads as empty is logged.
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
        string luaCode = FileUtil.ReadFile(path,false);
        if (string.IsNullOrEmpty(luaCode))
        {
            Debug.LogError("DoStringWithPath content is null");
            return;
        }
        LuaClient.GetMainState().DoString(luaCode,chunkName);
    }
    /// <summary>
    /// 垃圾回收
    /// </summary>
    public void LuaGC()
    {
        LuaClient.GetMainState().LuaGC(LuaGCOptions.LUA_GCCOLLECT);
    }
    #endregion

    public LuaState GetLuaState()
    {
        return LuaClient.GetMainState();
    }

    public LuaClient GetLuaClient()
    {
        return client;
    }
    /// <summary>
    /// 获取Lua堆栈指定table
    /// </summary>
    public LuaTable GetTable(string path)
    {
        return LuaClient.GetMainState().GetTable(path, true);
    }

    public LuaTable GetTableByFunction(string path)
    {       
        // The required module is expected to return a function. Calling it yields the table, and
        // the function is disposed while the table goes back to the caller.
        LuaFunction func=LuaClient.GetMainState().Require<LuaFunction>(path);
        LuaTable table= func.Invoke<LuaTable>();
        func.Dispose();
        return table;
    }

    /************************************
     *      调用回调函数               *
     ***********************************/
    public void CallFunction(string luaFunName,params object[] args)
    {
        if (GetLuaState() != null)
        {
            LuaFunction lf = GetLuaState().GetFunction(luaFunName, true);
            // The named function runs with args only when it resolves, and a missing function is
            // skipped without error.
            if(lf != null) lf.LazyCall(args);
        }
    }
}
