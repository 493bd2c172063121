/*
 * Wraps XAsset and Unity Resources loading behind static helpers that return assets as
 * DefaultObjectWrapper instances typed as IObject. Synchronous loads call XAsset.Assets.Load or
 * Resources.Load directly. Asynchronous loads run as coroutines on the ThreadManager singleton and
 * pass the wrapped result to a C# Action or a Lua function. Initalize sets bundle mode from
 * Global.IS_USEBUNDLES and initializes XAsset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XAsset;

public class ResourcesManager
{
    static string BASE_PATH = "Assets/GameList/";

    /// <summary>
    /// Maps an asset type to a file extension; UnityEngine.Object and GameObject both map to
    /// .prefab.
    /// </summary>
    private static readonly Dictionary<Type, string> extensionDict;

    static ResourcesManager()
    {
        extensionDict = new Dictionary<Type, string>();

        extensionDict.Add(typeof(UnityEngine.Object), ".prefab");
        extensionDict.Add(typeof(GameObject), ".prefab");
        extensionDict.Add(typeof(TextAsset), ".txt");
        extensionDict.Add(typeof(Material), ".mat");
        extensionDict.Add(typeof(Shader), ".shader");
        extensionDict.Add(typeof(AudioClip), ".mp3");
        extensionDict.Add(typeof(Texture2D), ".png");
    }
    /// <summary>
    /// 初始化
    /// </summary>
    public static void Initalize()
    {
        // Bundle mode is set first, so it is already in place when Assets.Initialize runs.
        XAsset.Utility.ActiveBundleMode = Global.IS_USEBUNDLES;
        XAsset.Assets.Initialize();
    }

    /// <summary>
    /// 是否加载了AssetBundle
    /// </summary>
    /// <returns></returns>
    public static bool IsLoadBundlesManifest()
    {
        // True once XAsset's bundle manifest exists, that is, when Bundles.manifest is non-null.
        return Bundles.manifest != null;
    }

    /// <summary>
    /// Reads from Unity's Resources folders instead of XAsset; if Resources.Load returns null, that
    /// null is still wrapped.
    /// </summary>
    public static IObject LoadResouce(string path)
    {
        return new DefaultObjectWrapper(Resources.Load(path));
    }

    public static IObject Load(string path)
    {
        // Uses typeof(object) as the type, the same default the asynchronous overloads pass.
        return Load(path, typeof(object));
    }

    public static IObject Load(string path, Type type)
    {
        // Waits for XAsset to return the Asset, then wraps its asset field.
        return new DefaultObjectWrapper(XAsset.Assets.Load(path, type).asset);
    }

    public static void LoadAsync(string path, LuaInterface.LuaFunction callback)
    {
        // Adapts the Lua function to an Action so the shared coroutine below can be reused.
        SingleMono<ThreadManager>.Instance.StartCoroutine(LoadAssetAsync(path, typeof(object), (IObject obj) =>
        {
            callback.Call(obj);
        }));
    }

    public static void LoadAssetAsync(string path, Action<IObject> callback)
    {
        SingleMono<ThreadManager>.Instance.StartCoroutine(LoadAssetAsync(path, typeof(object), callback));
    }

    public static void LoadAssetAsyncByGroup(string[] paths, LuaInterface.LuaFunction callback)
    {
        SingleMono <ThreadManager>.Instance.StartCoroutine(LoadAssetAsyncByGroup(paths, typeof(object), (List<IObject> list) =>
        {
            if (callback != null)
            {
                callback.Call(list);
            }
        }));
    }

    /// <summary>
    /// Loads the paths one at a time and awaits each before starting the next. A null or empty path
    /// adds null, so list index i always matches paths[i]: {"a", "", "b"} gives [wrap(a), null,
    /// wrap(b)]. Each entry is followed by a wait for the end of the frame, and the callback
    /// receives the list only after every path is handled.
    /// </summary>
    public static IEnumerator LoadAssetAsyncByGroup(string[] paths, System.Type type, Action<List<IObject>> callback)
    {
        List<IObject> resulutObjects = new List<IObject>(); ;
        for (int i = 0; i < paths.Length; i++)
        {
            string path = paths[i];
            if (string.IsNullOrEmpty(path))
            {
                resulutObjects.Add(null);
            }
            else
            {
                Asset asset = XAsset.Assets.LoadAsync(path, type);
                yield return asset;
                resulutObjects.Add(new DefaultObjectWrapper(asset.asset));
            }
            yield return new WaitForEndOfFrame();
        }
        if (callback != null)
        {
            callback(resulutObjects);
        }
    }

    /// <summary>
    /// Generic form for C# callers; [NoToLua] keeps it out of the Lua bindings.
    /// </summary>
    [LuaInterface.NoToLua]
    public static void LoadAssetAsync<T>(string path, Action<IObject> callback) where T : UnityEngine.Object
    {
        SingleMono<ThreadManager>.Instance.StartCoroutine(LoadAssetAsync(path, typeof(T), callback));
    }

    [LuaInterface.NoToLua]
    public static IEnumerator LoadAssetAsync(string path, Type type, Action<IObject> callback)
    {
        Asset asset = XAsset.Assets.LoadAsync(path, type);
        // If LoadAsync returns null, the coroutine ends and the callback is never invoked.
        if (asset != null)
        {
            yield return asset;
            if (callback != null)
            {
                callback(new DefaultObjectWrapper(asset.asset));
            }
        }
    }
}
