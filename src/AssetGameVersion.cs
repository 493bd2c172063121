/*
 * Holds one game's name and its resource version string; the two-argument constructor sets both
 * fields.
 */
using System;

/// <summary>
/// 一个游戏的资源版本，形如 1.0.0.0
/// </summary>
[Serializable]
public class AssetGameVersion
{
    public string gameName;
    public string version;

    public AssetGameVersion()
    {
    }

    public AssetGameVersion(string gameName, string version)
    {
        this.gameName = gameName;
        this.version = version;
    }
}
