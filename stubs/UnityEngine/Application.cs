// Stand-in for the Unity engine (Application, Debug, PlayerPrefs, SystemInfo, attributes, UnityAction),
// written from the callers in this repository. Paths and identity come from environment variables
// read at each access; Debug writes to the console; PlayerPrefs are kept in a JSON file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public static class Application
    {
        public delegate void LowMemoryCallback();
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        const NetworkReachability DefaultReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        static volatile int s_reachability = (int)DefaultReachability;

        public static event LogCallback logMessageReceived;

        static string Env(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static string persistentDataPath { get { return Env("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "ddz-unity", "persistent")); } }
        public static string streamingAssetsPath { get { return Env("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets")); } }
        public static string version { get { return Env("UNITY_APP_VERSION", "1.0.0"); } }
        public static string identifier { get { return Env("UNITY_APP_IDENTIFIER", "com.DefaultCompany.DDZ"); } }
        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform p;
                // Unlike Unity, which reports the platform it runs on, this reads UNITY_PLATFORM
                // by enum name in any case, or by number ("8" gives IPhonePlayer, and an undefined
                // number such as "99" parses too). It gives Android when the variable is unset or
                // does not parse.
                return Enum.TryParse(Env("UNITY_PLATFORM", ""), true, out p) ? p : RuntimePlatform.Android;
            }
        }
        public static bool isMobilePlatform { get { var p = platform; return p == RuntimePlatform.Android || p == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// Always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>Stand-in: settable so the host or a test can change the network the device is on.</summary>
        public static NetworkReachability internetReachability
        {
            get { return (NetworkReachability)s_reachability; }
            set { s_reachability = (int)value; }
        }

        /// <summary>Stand-in flag set by Quit (the process is not ended).</summary>
        public static bool QuitRequested { get; set; }
        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>
        /// Only logs the address, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }

        internal static void ResetState()
        {
            internetReachability = DefaultReachability;
            QuitRequested = false;
        }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
    }

    public static class Debug
    {
        sealed class ConsoleLogger : ILogger
        {
            volatile bool m_enabled = true;
            public bool logEnabled { get { return m_enabled; } set { m_enabled = value; } }
            public void Log(LogType logType, object message) { Write(logType, message == null ? "Null" : message.ToString(), ""); }
        }
        static readonly ConsoleLogger s_logger = new ConsoleLogger();

        public static ILogger logger { get { return s_logger; } }
        /// <summary>
        /// Always true here, unlike Unity, where it is false in a player built without the
        /// development option.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { s_logger.Log(LogType.Log, message); }
        public static void LogWarning(object message) { s_logger.Log(LogType.Warning, message); }
        public static void LogError(object message) { s_logger.Log(LogType.Error, message); }
        public static void LogException(Exception exception)
        {
            if (exception == null) return;
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
        }

        static void Write(LogType type, string text, string stackTrace)
        {
            if (!s_logger.logEnabled) return;
            string line = "[" + type + "] " + text;
            if (stackTrace.Length > 0) line += Environment.NewLine + stackTrace;
            Console.WriteLine(line);
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public static class SystemInfo
    {
        /// <summary>The machine's battery charge (0..1) from /sys/class/power_supply, or -1 when there is none (as Unity reports).</summary>
        public static float batteryLevel
        {
            get
            {
                try
                {
                    const string dir = "/sys/class/power_supply";
                    if (!Directory.Exists(dir)) return -1f;
                    foreach (var d in Directory.GetDirectories(dir))
                    {
                        string type = Path.Combine(d, "type"), cap = Path.Combine(d, "capacity");
                        if (File.Exists(type) && File.ReadAllText(type).Trim() == "Battery" && File.Exists(cap))
                            return int.Parse(File.ReadAllText(cap).Trim(), CultureInfo.InvariantCulture) / 100f;
                    }
                }
                catch (Exception) { }
                return -1f;
            }
        }
    }

    /// <summary>Kept in memory and written to a JSON file (UNITY_PLAYERPREFS_FILE) by Save.</summary>
    public static class PlayerPrefs
    {
        static readonly object s_lock = new object();
        static Dictionary<string, object> s_values;

        static string FilePath
        {
            get
            {
                string f = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE");
                if (!string.IsNullOrEmpty(f)) return f;
                string persistent = Application.persistentDataPath.TrimEnd('/', '\\');
                return Path.Combine(Path.GetDirectoryName(persistent) ?? persistent, "playerprefs.json");
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                var values = new Dictionary<string, object>();
                string path = FilePath;
                if (File.Exists(path))
                {
                    using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                        foreach (var p in doc.RootElement.EnumerateObject())
                        {
                            var t = p.Value.GetProperty("type").GetString();
                            var v = p.Value.GetProperty("value");
                            values[p.Name] = t == "int" ? v.GetInt32() : t == "float" ? v.GetSingle() : (object)v.GetString();
                        }
                }
                return s_values = values;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (s_lock) { object v; return Values.TryGetValue(key, out v) && v is T t ? t : defaultValue; }
        }
        static void Set(string key, object value) { lock (s_lock) Values[key] = value; }

        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { lock (s_lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_lock) Values.Remove(key); }

        /// <summary>
        /// Unity keeps these in the platform's own store and also writes them when the application
        /// quits. Here only Save writes them, to FilePath. Without UNITY_PLAYERPREFS_FILE, FilePath
        /// is playerprefs.json beside the persistent folder, e.g.
        /// &lt;temp&gt;/ddz-unity/playerprefs.json, so values set but not saved are lost after
        /// Reload.
        /// </summary>
        public static void Save()
        {
            lock (s_lock)
            {
                var ms = new MemoryStream();
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var p in Values)
                    {
                        w.WriteStartObject(p.Key);
                        if (p.Value is int i) { w.WriteString("type", "int"); w.WriteNumber("value", i); }
                        else if (p.Value is float f) { w.WriteString("type", "float"); w.WriteNumber("value", f); }
                        else { w.WriteString("type", "string"); w.WriteString("value", (string)p.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                string path = FilePath;
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(path + ".tmp", ms.ToArray());
                File.Move(path + ".tmp", path, true);
            }
        }

        /// <summary>Stand-in: forgets the values in memory; the next access reads the file again (a restart).</summary>
        public static void Reload() { lock (s_lock) s_values = null; }
    }
}
