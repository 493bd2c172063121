/*
 * Carries the client's channel, platform, app version, resource version and package name.
 */
using System;

/// <summary>
/// 向热更服务器请求游戏信息时发送的客户端信息
/// </summary>
[Serializable]
public class CTSGameInfo
{
    public string channelID;
    public string platform;
    public string version;
    public string resVersion;
    public string packName;
}
