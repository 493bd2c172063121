using UnityEngine;

/// <summary>
/// 全局开关。出包（真机）设置：非编辑器、资源从 Resources 读取、Lua 读散文件、不打 TCP 日志。
/// </summary>
public static class Global
{
    //编辑器模式：热更只读服务器配置，不比对不下载
    public static bool IS_EDITOR = false;
    //资源是否从 AssetBundle 加载
    public static bool IS_USEBUNDLES = false;
    //Lua 代码是否从 AssetBundle 加载
    public static bool LuaBundleMode = false;
    //是否打印 TCP 收发日志
    public static bool TCPLOGOPEN = false;
    //已加载的 Lua 代码包
    public static AssetBundle luaCodeBundel;
}
