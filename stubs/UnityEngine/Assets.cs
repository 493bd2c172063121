// Stand-in for the Unity engine (Resources and the asset types: TextAsset, AssetBundle, Texture2D,
// Material, Shader, Renderer, AudioSource, AudioClip, Camera), written from the callers in this
// repository. Plain: nothing is drawn or played; assets keep their data.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Text files under the resources folder (UNITY_RESOURCES_PATH, default &lt;base&gt;/Resources) load
    /// as TextAsset by their path without extension; prefabs and other assets are put in by
    /// Register, as Unity's asset database would hold them.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] s_imageExtensions = { ".png", ".jpg", ".jpeg" };

        static string Folder
        {
            get
            {
                string v = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(v) ? Path.Combine(AppContext.BaseDirectory, "Resources") : v;
            }
        }

        /// <summary>
        /// Stand-in: puts an asset where Load finds it. A registered GameObject becomes a prefab: it
        /// leaves the scene (no life cycle, not found by Find) and Instantiate makes live copies of it.
        /// Register a prefab right after creating it, before adding its components, so they never wake.
        /// </summary>
        public static void Register(string path, Object asset)
        {
            lock (s_registered) s_registered[Normalize(path)] = asset;
            var go = asset as GameObject;
            if (go != null && !go.m_asset)
            {
                go.m_asset = true;
                GameObject.RefreshTree(go.transform);
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string key = Normalize(path);
            Object asset;
            lock (s_registered)
            {
                if (!s_registered.TryGetValue(key, out asset) || !asset) s_loaded.TryGetValue(key, out asset);
                if (!asset)
                {
                    asset = LoadFile(key);
                    if (asset != null) s_loaded[key] = asset;
                }
            }
            if (!asset) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            lock (s_registered) s_loaded.Clear();
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void ResetState()
        {
            lock (s_registered) { s_registered.Clear(); s_loaded.Clear(); }
        }

        static string Normalize(string path) { return path.Replace('\\', '/').Trim('/'); }

        static Object LoadFile(string key)
        {
            string full = Path.Combine(Folder, key);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir) || stem.Length == 0) return null;
            foreach (var file in Directory.GetFiles(dir))
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                string name = Path.GetFileName(file);
                if (!string.Equals(Path.GetFileNameWithoutExtension(name), stem, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(name, stem, StringComparison.OrdinalIgnoreCase)) continue;
                byte[] bytes = File.ReadAllBytes(file);
                Object asset;
                if (Array.IndexOf(s_imageExtensions, Path.GetExtension(name).ToLowerInvariant()) >= 0)
                {
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                    asset = tex;
                }
                else asset = new TextAsset(bytes);
                asset.name = stem;
                return asset;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        /// <summary>Stand-in: a text asset over raw bytes (as an imported .bytes file).</summary>
        public TextAsset(byte[] bytes) { m_bytes = bytes ?? new byte[0]; }
        public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    /// <summary>A plain stand-in: the bundle's bytes are read as a zip archive of files, each loading
    /// as a TextAsset by its file name (with or without extension, any case).</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        AssetBundle() { }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) return null;
            try
            {
                var bundle = new AssetBundle();
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                    foreach (var entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/")) continue;
                        var ms = new MemoryStream();
                        using (var s = entry.Open()) s.CopyTo(ms);
                        bundle.m_files[entry.Name] = ms.ToArray();
                        bundle.m_files[Path.GetFileNameWithoutExtension(entry.Name)] = ms.ToArray();
                    }
                return bundle;
            }
            catch (InvalidDataException) { Debug.LogError("AssetBundle.LoadFromMemory: the data is not a bundle"); return null; }
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            byte[] bytes;
            if (name == null || !m_files.TryGetValue(Path.GetFileName(name), out bytes)) return null;
            var asset = new TextAsset(bytes) { name = Path.GetFileNameWithoutExtension(name) };
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public class Shader : Object { }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] m_data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>Keeps the encoded bytes and reads the size from the PNG or JPEG header; false for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (data == null || !(PngSize(data, out w, out h) || JpegSize(data, out w, out h))) return false;
            m_data = data; width = w; height = h;
            return true;
        }
        static int BigEndian(byte[] d, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | d[i + k]; return v; }
        static bool PngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 24 || d[0] != 0x89 || d[1] != (byte)'P' || d[2] != (byte)'N' || d[3] != (byte)'G') return false;
            w = BigEndian(d, 16, 4); h = BigEndian(d, 20, 4);
            return true;
        }
        static bool JpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) return false;
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                int len = BigEndian(d, i + 2, 2);
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof) { h = BigEndian(d, i + 5, 2); w = BigEndian(d, i + 7, 2); return true; }
                i += 2 + len;
            }
            return false;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
        }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Renderer : Component
    {
        Material m_shared, m_instance;
        /// <summary>As in Unity, the first read makes the renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (m_instance == null) m_instance = m_shared != null ? new Material(m_shared) : new Material((Shader)null);
                return m_instance;
            }
            set { m_shared = m_instance = value; }
        }
    }

    public class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
    }

    /// <summary>Plays nothing: keeps its settings and whether it is playing.</summary>
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
    }
}

namespace UnityEngine.Profiling { }
namespace UnityEngine.Rendering { }
namespace UnityEngine.UI { }
