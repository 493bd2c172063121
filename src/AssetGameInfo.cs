using System;

/// <summary>
/// 一个游戏的更新信息，updateType 即 AssetUpdater.UpdateType
/// </summary>
[Serializable]
public class AssetGameInfo
{
    public string gameName;
    public int updateType;
    public string dependVersion;
    //开放时间（时间戳，0 为不限）
    public long openTime;
}
