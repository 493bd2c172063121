/*
 * Loads and caches, in static properties, three kinds of per-game version list and file list. The
 * app-shipped copy is read through WWW from a bundled path, the local copy is read synchronously
 * from a file on disk, and the remote copy is fetched by HTTP GET. Each reader returns at once and
 * runs its callback when its cache is already filled, so callers may start them repeatedly; the
 * coroutine readers need a MonoBehaviour to run them. The lookups search a cached list by game
 * name and return null while it is not loaded. SetLocalVersion is the only writer: it edits the
 * local version list and rewrites its file.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public sealed class AssetConfigHandle
{
    public static AssetFileRoot LocalFileRoot { get; private set; }

    public static AssetFileRoot RemoteFileRoot { get; private set; }

    public static AssetFileRoot AppFileRoot { get; private set; }

    public static AssetGameVersions LocalVersion { get; private set; }

    public static AssetGameVersions RemoteVersion { get; private set; }

    public static AssetGameVersions AppVersion { get; private set; }

    /// <summary>
    /// On a load error AppVersion stays null and the callback is skipped, so code waiting on the
    /// callback does not continue, and a later call tries the load again.
    /// </summary>
    public static IEnumerator ReadAPPVersion(Action call = null)
    {
        if (AppVersion != null)
        {
            if (call != null)
                call();
            yield break;
        }
        WWW www  = new WWW(Util.GetWWWPath(Env.AppAssetVersionPath));
        yield return www;
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            AppVersion = JsonUtility.FromJson<AssetGameVersions>(www.text);
            if (call != null)
                call();
        }
    }

    /// <summary>
    /// If the file is absent, LocalVersion stays null, which GetLocalVersionInfo and
    /// SetLocalVersion both treat as having no local entries.
    /// </summary>
    public static void ReadLocalVersion()
    {
        if (LocalVersion != null)
        {
            return;
        }

        if (File.Exists(Env.LocalAssetVersionPath))
        {
            string json = File.ReadAllText(Env.LocalAssetVersionPath);
            LocalVersion = JsonUtility.FromJson<AssetGameVersions>(json);
        }
    }

    public static IEnumerator ReadRemoteVersion(Action call = null)
    {
        if (RemoteVersion != null)
        {
            if (call != null)
                call();
            yield break;
        }
        var request = UnityWebRequest.Get(Env.RemoteAssetVersionPath);
        yield return request.Send();
        // Only a 200 response fills the cache; on any other outcome the callback is skipped, but
        // the request is still disposed below.
        if (request.isDone && !request.isError && request.responseCode == 200)
        {
            RemoteVersion = JsonUtility.FromJson<AssetGameVersions>(request.downloadHandler.text);
            if (call != null)
                call();
        }
        request.Dispose();
    }

    public static IEnumerator ReadAppFileList(Action call = null)
    { 
        if (AppFileRoot != null)
        {
            if (call != null)
                call();
            yield break;
        }
        WWW www = new WWW(Util.GetWWWPath(Env.AppAssetListPath));
        yield return www;
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            AppFileRoot = JsonUtility.FromJson<AssetFileRoot>(www.text);
            if (call != null)
                call();
        }
    }

    public static IEnumerator ReadRemoteFileList(Action call = null)
    {
        if (RemoteFileRoot != null)
        {
            if (call != null)
                call();
            yield break;
        }
        // AssetUpdateManager.RequestPHPGameInfo stores the CDN address under this key. Without it
        // no request is made, and the callback still runs with RemoteFileRoot null, so
        // GetRemoteFileList returns null.
        if (string.IsNullOrEmpty(UnitySetting.GetString("HOTSERVERURL", null)))
        {
            if (call != null)
                call();
            yield break;
        }
        var request = UnityWebRequest.Get(Env.RemoteAssetListPath);
        yield return request.Send();
        if (request.isDone && !request.isError && request.responseCode == 200)
        {
            // A parse exception is swallowed so the callback below still fires, leaving
            // RemoteFileRoot null.
            try
            {
                RemoteFileRoot = JsonUtility.FromJson<AssetFileRoot>(request.downloadHandler.text);
            }
            catch (Exception)
            { 
            }
             
            if (call != null)
                call();
        }
        else
        {
            Debug.LogError(request.error);
        }
        request.Dispose();
    }

    /// <summary>
    /// A null or empty version removes the game's entry, and any other value replaces it or appends
    /// it. For example, setting "game" to "1.0.2" with no entry appends one, and then setting ""
    /// splices it out. With no local file, a new one-entry list is created even for an empty
    /// version. The whole list is then written back to the local version file.
    /// </summary>
    public static void SetLocalVersion(string gameName,string version)
    {
        if (LocalVersion == null)
        {
            ReadLocalVersion();
        }
        if (LocalVersion != null)
        {
            var index = Array.FindIndex(LocalVersion.assetGameVersions, v => v.gameName == gameName);
            if (index > -1)
            {
                if (string.IsNullOrEmpty(version))
                    Arr.Splice(ref LocalVersion.assetGameVersions, index, 1);
                else
                    LocalVersion.assetGameVersions[index].version = version;
            }
            else
            {
                Arr.Push(ref LocalVersion.assetGameVersions, new AssetGameVersion(gameName, version));
            }
        }
        else
        {
            LocalVersion = new AssetGameVersions();
            LocalVersion.assetGameVersions = new AssetGameVersion[1];
            LocalVersion.assetGameVersions[0] = new AssetGameVersion(gameName, version);
        }

        string json = JsonUtility.ToJson(LocalVersion);
        FileUtil.CoverFile(Env.LocalAssetVersionPath, json);
    }

    public static AssetGameVersion GetAPPVersionInfo(string gameName)
    {
        if (AppVersion == null || AppVersion.assetGameVersions == null)
            return null;
        return Array.Find(AppVersion.assetGameVersions, (v) => { return v.gameName == gameName; });
    }

    public static AssetGameVersion GetLocalVersionInfo(string gameName)
    {
        if (LocalVersion == null)
        {
            ReadLocalVersion();
        }
        if (LocalVersion == null || LocalVersion.assetGameVersions == null)
            return null;

        return Array.Find(LocalVersion.assetGameVersions,(v)=> 
        {
            return v.gameName == gameName;
        });
    }

    /// <summary>
    /// Prefers the locally recorded version, which SetLocalVersion keeps after updates, and falls
    /// back to the app-shipped entry. It returns null only when neither knows the game, and the
    /// fallback needs ReadAPPVersion to have finished first.
    /// </summary>
    public static AssetGameVersion GetRuntimeVersionInfo(string gameName)
    {
        var runtimeVersion = GetLocalVersionInfo(gameName);
        if (runtimeVersion == null)
        {
            runtimeVersion = GetAPPVersionInfo(gameName);
        }
        return runtimeVersion;
    }

    public static AssetGameVersion GetRemoteVersion(string gameName)
    {
        if (RemoteVersion == null || RemoteVersion.assetGameVersions == null)
            return null;

        return Array.Find(RemoteVersion.assetGameVersions, (v) =>
        {
            return v.gameName == gameName;
        });
    }

    public static AssetFileNode GetAppFileList(string gameName)
    {
        if (AppFileRoot == null || AppFileRoot.assetNodes == null)
            return null;
        return Array.Find(AppFileRoot.assetNodes, (v) => { return v.gameName == gameName; });
    }

    public static AssetFileNode GetRemoteFileList(string gameName)
    {
        if (RemoteFileRoot == null || RemoteFileRoot.assetNodes == null)
            return null;

        return Array.Find(RemoteFileRoot.assetNodes, (v) =>
        {
            return v.gameName == gameName;
        });
    }

}
