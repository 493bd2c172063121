/*
 * Builds every local, shipped and remote location the updater uses. StorePath is the writable
 * persistent folder, AppContentPath is the shipped StreamingAssets given as a URL so it can be
 * fetched by request, and RemoteAssetsUrl is read from settings. Each file path is one of these
 * bases with a fixed file name appended.
 */
using UnityEngine;

/// <summary>
/// 路径与地址：
/// StorePath        持久化目录（解包、下载、本地版本都在这里）
/// AppContentPath   包内 StreamingAssets（经 WWW 读取，所以是地址）
/// RemoteAssetsUrl  CDN 地址（热更服务器返回的 cdnUrl，存于设置 HOTSERVERURL）
/// 版本列表 assetVersion.json，文件列表 assetFileList.json，图标 icon.png
/// </summary>
public class Env
{
    private const string VERSION_FILE = "assetVersion.json";
    private const string FILELIST_FILE = "assetFileList.json";
    private const string ICON_FILE = "icon.png";

    public Env()
    {
    }

    public static string GetPlatformName()
    {
        // Android and iOS get fixed names; any other platform uses its enum name, for example
        // WindowsPlayer.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            default:
                return Application.platform.ToString();
        }
    }

    /// <summary>
    /// 热更服务器下发的 cdnUrl（AssetUpdateManager 存入设置 HOTSERVERURL）
    /// </summary>
    public static string RemoteAssetsUrl
    {
        get
        {
            // The setting is read on every access, so a newly saved address takes effect on the
            // next path lookup.
            string url = UnitySetting.GetString("HOTSERVERURL", null);
            return Util.FixPathEndWithSlash(url);
        }
    }

    /// <summary>
    /// 安装包下载地址（热更服务器下发的 appUrl）
    /// </summary>
    public static string APPDownloadUrl { get; set; }

    /// <summary>
    /// Android 上 streamingAssetsPath 本身就是 jar:file:// 地址，其他平台补上 file://
    /// </summary>
    public static string AppContentPath
    {
        get
        {
            string path = Application.streamingAssetsPath;
            if (!path.Contains("://"))
            {
                path = "file://" + path;
            }
            return Util.FixPathEndWithSlash(path);
        }
    }

    public static string StorePath
    {
        get { return Util.FixPathEndWithSlash(Application.persistentDataPath); }
    }

    public static string LocalAssetVersionPath
    {
        // The path properties below join a base and a file name with no separator of their own, so
        // they rely on each base already ending in one.
        get { return StorePath + VERSION_FILE; }
    }

    public static string RemoteAssetVersionPath
    {
        get { return RemoteAssetsUrl + VERSION_FILE; }
    }

    public static string AppAssetVersionPath
    {
        get { return AppContentPath + VERSION_FILE; }
    }

    public static string AppIconPath
    {
        get { return AppContentPath + ICON_FILE; }
    }

    public static string StoreIconPath
    {
        get { return StorePath + ICON_FILE; }
    }

    public static string LocalAssetListPath
    {
        get { return StorePath + FILELIST_FILE; }
    }

    public static string AppAssetListPath
    {
        get { return AppContentPath + FILELIST_FILE; }
    }

    public static string RemoteAssetListPath
    {
        get { return RemoteAssetsUrl + FILELIST_FILE; }
    }
}
