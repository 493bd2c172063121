/*
 * Pairs one game's name with the entries for each of its files.
 */
using System;

/// <summary>
/// 一个游戏的全部文件
/// </summary>
[Serializable]
public class AssetFileNode
{
    public string gameName;
    public AssetFileInfo[] assetFiles;
}
