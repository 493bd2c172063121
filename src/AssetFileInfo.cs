using System;

/// <summary>
/// 一个文件：相对 StorePath/CDN 根的路径（如 game/lua/Main.lua）、md5（小写十六进制）、字节数
/// </summary>
[Serializable]
public class AssetFileInfo
{
    public string fileName;
    public string md5;
    public ulong size;
}
