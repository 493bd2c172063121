/*
 * Plain data with one public array field, filled by serialization.
 */
using System;

/// <summary>
/// 文件列表（assetFileList.json）：每个游戏一个节点
/// </summary>
[Serializable]
public class AssetFileRoot
{
    public AssetFileNode[] assetNodes;
}
