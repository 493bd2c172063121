/*
 * A Lua file loader that makes itself the shared LuaFileUtils instance, takes bundle mode from
 * Global.LuaBundleMode and registers Lua asset bundles read from the store folder.
 */
using UnityEngine;
using System;
using System.IO;
using LuaInterface;

public class LuaLoader : LuaFileUtils
{
    public LuaLoader() {
        instance = this;
        beZip = Global.LuaBundleMode;
    }

    public void AddBundle(string bundleName)
    {
        // Takes the bundle from the "game" store folder under its lowercased name. If the file is
        // missing or the load returns null, nothing is registered. The search name drops "lua/"
        // and ".unity3d", so "lua/lua_ui.unity3d" becomes "lua_ui".
        string path = Path.Combine(Env.StorePath + "game", bundleName.ToLower());

        if (File.Exists(path))
        {
            byte[] bytes = File.ReadAllBytes(path);
            AssetBundle bundle = AssetBundle.LoadFromMemory(bytes);

            if (bundle != null)
            {
                Global.luaCodeBundel = bundle;
                bundleName = bundleName.Replace("lua/", string.Empty).Replace(".unity3d", string.Empty);
                AddSearchBundle(bundleName.ToLower(), bundle);
            }
        }
    }

    public override byte[] ReadFile(string fileName)
    {
        return base.ReadFile(fileName);
    }
}
