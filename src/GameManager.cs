/*
 * Keeps a static registry of GameRunner objects keyed by game name, one for each game folder under
 * Env.StorePath. A runner is added only when its folder exists, either by LoadGameRunner scanning
 * every folder, lazily by ExsitsGame, or after an update finishes through AssetUpdateManager.
 * RemoveGame unloads the runner, which deletes its folder and local version entry, and then drops
 * it. RunGame starts an update for a game; once the update completes, it checks the opening time
 * and the dependency version from the server reply before making that game current and calling
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LuaInterface;

public sealed class GameManager
{
    static Dictionary<string, GameRunner> dicGameRunner = new Dictionary<string, GameRunner>();
    static string currentGameName = "game";

    public static string CurrentGameName
    {
        get { return currentGameName; }
        set { currentGameName = value; }
    }

    public static List<GameRunner> GetListGame()
    {
       return dicGameRunner.GetValues();
    }

    public static void RemoveGame(string gameName)
    {
        if (dicGameRunner.ContainsKey(gameName))
        {
            dicGameRunner[gameName].UnLoad();
            dicGameRunner.Remove(gameName);
        }
    }

    public static bool ExsitsGame(string gameName)
    {
        if (string.IsNullOrEmpty(gameName))
            return false;
        if (!dicGameRunner.ContainsKey(gameName) && Directory.Exists(Env.StorePath + gameName))
        {
            AddGameRunner(gameName);
        }
        return dicGameRunner.ContainsKey(gameName);
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unregistered name; ExsitsGame registers and checks
    /// instead.
    /// </summary>
    public static GameRunner GetGameRunner(string gameName)
    {
       return dicGameRunner[gameName];
    }

    /// <summary>
    /// Returns null when the game has no folder; repeated calls for the same name return the runner
    /// already registered.
    /// </summary>
    public static GameRunner AddGameRunner(string gameName)
    {
        if (!Directory.Exists(Env.StorePath + gameName))
            return null;

        if (!dicGameRunner.ContainsKey(gameName))
        {
           GameRunner gameRunner = new GameRunner(gameName);
            dicGameRunner.Add(gameName,gameRunner);
        }
        return dicGameRunner[gameName];
    }

    public static void LoadGameRunner()
    {
        if (Directory.Exists(Env.StorePath))
        {
            string[] dirs = Directory.GetDirectories(Env.StorePath, "*", SearchOption.TopDirectoryOnly);
            foreach (string s in dirs)
            {
                var gameName = Path.GetFileName(s);
                AddGameRunner(gameName);
            }
        }
        else
        {
            Directory.CreateDirectory(Env.StorePath);
        }
    }

    [NoToLua]
    public static void RunGame(string gameName, Action call)
    {
        SingleMono<AssetUpdateManager>.Instance.AddUpdater(gameName, () =>
        {
            if (!CheckOpenTime(gameName))
                return;

            if (!CheckDependVersion(gameName))
                return;

            currentGameName = gameName;
            if (call != null)
                call();
        });
    }

    public static void RunGame(string gameName, LuaFunction call)
    {
        RunGame(gameName, () =>
        {
           call.Call();
        });
    }

    public static AssetGameInfo[] GetAssetRemoteGames()
    {
        var assetGameRoot = SingleMono<AssetUpdateManager>.Instance.assetGameRoot;
       // Expects a stored server reply, and lists every game except the one named as main.
       return Array.FindAll(assetGameRoot.assetGames, a => a.gameName != assetGameRoot.mainGameName);
    }

    public static bool CheckDependVersion(string gameName)
    {
        var assetGameRoot = SingleMono<AssetUpdateManager>.Instance.assetGameRoot;
        if (assetGameRoot != null)
        {
           var mainAssetGame =  Array.Find(assetGameRoot.assetGames, a => a.gameName == assetGameRoot.mainGameName);
           var runAssetGame = Array.Find(assetGameRoot.assetGames, a => a.gameName == gameName);
            if (mainAssetGame != null && runAssetGame != null)
            {
                // Blocks a game whose dependVersion is below the main game's: for example, "1.2"
                // against a main game at "1.3" fails, while "1.3" passes. With no reply, or with
                // either entry missing, the check passes.
                if (new Version(runAssetGame.dependVersion) < new Version(mainAssetGame.dependVersion))
                {
                    Messenger.Broadcast("GAME_RUNDEPENDVERSION", runAssetGame.dependVersion);
                    return false;
                }
            }
        } 
        return true;
    }

    public static bool CheckOpenTime(string gameName)
    {
        var assetGameRoot = SingleMono<AssetUpdateManager>.Instance.assetGameRoot;
        if (assetGameRoot != null)
        {
            var runAssetGame = Array.Find(assetGameRoot.assetGames, a => a.gameName == gameName);
            if (runAssetGame != null && runAssetGame.openTime > 0)
            {
                Int64 now = SystemTime.Timestamp(SystemTime.GetLocalTime());
                // An openTime of zero or less means no restriction; otherwise the game stays
                // closed until the local timestamp passes openTime.
                if (runAssetGame.openTime >= now)
                {
                    Messenger.Broadcast("GAME_RUNDEPENDVERSION", runAssetGame.dependVersion);
                    return false;
                }
            }
        }
        return true;
    }
}
