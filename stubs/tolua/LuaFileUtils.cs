// Stand-in for tolua's LuaFileUtils (namespace LuaInterface): finds Lua script bytes for DoFile and
// for the Lua `require` loader. "name", "name.lua" and "a.b" (-> "a/b.lua") are looked up in each
// search path in turn (AddSearchPath) or, with beZip, in the bundles added by AddSearchBundle:
// "a/b.lua" in the bundle keyed "lua_a" as entry "b.lua.bytes" or "b.lua"; top-level files in
// the bundle keyed "lua".
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LuaInterface
{
    public class LuaFileUtils
    {
        protected static LuaFileUtils instance;

        public static LuaFileUtils Instance
        {
            get
            {
                if (instance == null) instance = new LuaFileUtils();
                return instance;
            }
            protected set { instance = value; }
        }

        public bool beZip = false;
        protected List<string> searchPaths = new List<string>();
        protected Dictionary<string, AssetBundle> zipMap = new Dictionary<string, AssetBundle>();

        public void AddSearchPath(string path)
        {
            string full = Path.GetFullPath(path);
            if (!searchPaths.Contains(full)) searchPaths.Add(full);
        }

        public void AddSearchBundle(string name, AssetBundle bundle)
        {
            zipMap[name] = bundle;
        }

        /// <summary>The relative script path for a name: "a.b" and "a.b.lua" give "a/b.lua".</summary>
        static string ToScriptPath(string fileName)
        {
            string name = fileName.Replace('\\', '/');
            if (name.EndsWith(".lua")) name = name.Substring(0, name.Length - 4);
            return name.Replace('.', '/') + ".lua";
        }

        public virtual byte[] ReadFile(string fileName)
        {
            string name = ToScriptPath(fileName);
            if (beZip) return ReadZipFile(name);
            if (Path.IsPathRooted(fileName) && File.Exists(fileName)) return File.ReadAllBytes(fileName);
            foreach (string dir in searchPaths)
            {
                string path = Path.Combine(dir, name);
                if (File.Exists(path)) return File.ReadAllBytes(path);
            }
            return null;
        }

        byte[] ReadZipFile(string name)
        {
            int slash = name.LastIndexOf('/');
            string key = slash < 0 ? "lua" : "lua_" + name.Substring(0, slash).Replace('/', '_').ToLower();
            string file = slash < 0 ? name : name.Substring(slash + 1);
            AssetBundle bundle;
            if (!zipMap.TryGetValue(key, out bundle) || bundle == null) return null;
            TextAsset text = bundle.LoadAsset<TextAsset>(file + ".bytes");
            if (text == null) text = bundle.LoadAsset<TextAsset>(file);
            return text != null ? text.bytes : null;
        }

        /// <summary>Forgets the instance, its search paths and bundles.</summary>
        public virtual void Dispose()
        {
            if (instance == this) instance = null;
            searchPaths.Clear();
            zipMap.Clear();
        }
    }
}
