using System;

/// <summary>
/// 热更服务器返回的游戏信息（result 为 0 时有效）
/// </summary>
[Serializable]
public class AssetGameRoot
{
    public int result;
    //CDN 地址
    public string cdnUrl;
    //安装包下载地址
    public string appUrl;
    //公告/维护提示
    public string title;
    public string content;
    //新安装包提示
    public string apkUpdateMsg;
    public string mainGameName;
    //显示的更新大小倍数
    public float upSizeScaling;
    public AssetGameInfo[] assetGames;
}
