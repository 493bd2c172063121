using System;
using System.IO;

public class GameRunner
{
    public GameRunner(string gameName)
    {
        GameName = gameName;
        GetVersion();
    }

    public string GameName { get; private set; }

    public string GamePath
    {
        get { return Env.StorePath + GameName; }
    }

    public Version GameVersion { get; private set; }

    public Version DependVersion { get; set;}

    /// <summary>
    /// Deletes the folder recursively and removes the local version entry; GameManager.RemoveGame
    /// then drops the runner from its registry.
    /// </summary>
    public void UnLoad()
    {
        Directory.Delete(GamePath, true);
        AssetConfigHandle.SetLocalVersion(GameName, string.Empty);
    }

    public void UpdateVersion(string version)
    {
        if (CheckVersion(version))
        {
            AssetConfigHandle.SetLocalVersion(GameName, version);
            GameVersion = new Version(version);
        }
    }

    void GetVersion()
    {
        var info = AssetConfigHandle.GetLocalVersionInfo(GameName);
        if (info != null)
        {
            GameVersion = new Version(info.version);
        }
        else
        {
            GameVersion = new Version("1.0.0.0");
        }
    }

    bool CheckVersion(string version)
    {
        return new Version(version) > GameVersion;
    }

    /// <summary>
    /// True when no dependency is set or the installed version reaches it.
    /// </summary>
    public bool CanRun()
    {
        if (DependVersion == null)
            return true;
        return GameVersion >= DependVersion;
    }

}
