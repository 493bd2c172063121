/*
 * Wraps the per-game version entries as a single serializable root object.
 */
using System;

/// <summary>
/// 版本列表（assetVersion.json）：每个游戏一条
/// </summary>
[Serializable]
public class AssetGameVersions
{
    public AssetGameVersion[] assetGameVersions;
}
