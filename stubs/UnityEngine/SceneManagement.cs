// Stand-in for the Unity engine (UnityEngine.SceneManagement), written from the callers in this
// repository. Scenes are not written anywhere: a load makes the named scene loaded and active and,
// in Single mode, destroys the root objects not kept by DontDestroyOnLoad; the events fire as in Unity.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_name;
        internal Scene(string name) { m_name = name; }
        public string name { get { return m_name; } }
        public bool isLoaded { get { return SceneManager.IsLoaded(m_name); } }
        public bool IsValid() { return m_name != null; }
        public static bool operator ==(Scene a, Scene b) { return a.m_name == b.m_name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_name != b.m_name; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return m_name == null ? 0 : m_name.GetHashCode(); }
    }

    public static class SceneManager
    {
        internal const string DontDestroyOnLoadName = "DontDestroyOnLoad";
        /// <summary>The scene the program starts in (the first scene the host builds).</summary>
        const string FirstScene = "Main";

        sealed class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; public bool unload; public int frames; }

        static readonly object s_lock = new object();
        static string s_active = FirstScene;
        static readonly List<string> s_loaded = new List<string> { FirstScene };
        static readonly List<Pending> s_pending = new List<Pending>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() { return new Scene(s_active); }

        /// <summary>As in Unity, the load completes at the start of the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Any scene name is queued here with no check. Unity logs an error when the scene is
            // not in the build settings, but this stub accepts the name and later marks it loaded.
            lock (s_lock) s_pending.Add(new Pending { name = sceneName, mode = mode });
        }

        /// <summary>Loads over the next frames; activation waits while allowSceneActivation is false (progress stays at 0.9).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            lock (s_lock) s_pending.Add(new Pending { name = sceneName, mode = mode, op = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            lock (s_lock)
            {
                if (!s_loaded.Contains(sceneName)) { Debug.LogError("Scene to unload is invalid: " + sceneName); return null; }
                if (s_loaded.Count == 1) { Debug.LogError("Unloading the last loaded scene " + sceneName + " is not supported"); return null; }
                var op = new AsyncOperation();
                s_pending.Add(new Pending { name = sceneName, op = op, unload = true });
                return op;
            }
        }

        internal static bool IsLoaded(string name) { lock (s_lock) return name != null && s_loaded.Contains(name); }

        internal static List<GameObject> Roots(string scene)
        {
            var list = new List<GameObject>();
            foreach (var go in StandInPlayerLoop.AllGameObjects())
                if (go.transform.m_parent == null && !go.m_destroyed && !go.m_asset && go.m_scene == scene) list.Add(go);
            return list;
        }

        /// <summary>Called by the player loop: plain loads at the start of a frame, async ones after Update.</summary>
        internal static void ProcessPending(bool asyncPhase)
        {
            List<Pending> due = new List<Pending>();
            lock (s_lock)
            {
                foreach (var p in s_pending)
                {
                    if ((p.op != null) != asyncPhase) continue;
                    if (p.op == null) { due.Add(p); continue; }
                    p.frames++;
                    // Progress jumps straight to 0.9 on the first frame. In Unity it rises
                    // gradually while the scene data loads.
                    if (!p.unload && p.op.m_progress < 0.9f) p.op.m_progress = 0.9f;
                    if (p.frames >= 2 && (p.unload || p.op.allowSceneActivation)) due.Add(p);
                }
                s_pending.RemoveAll(due.Contains);
            }
            foreach (var p in due)
            {
                if (p.unload) Unload(p.name); else Load(p.name, p.mode);
                if (p.op != null) p.op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                List<string> old;
                lock (s_lock) { old = new List<string>(s_loaded); s_loaded.Clear(); s_loaded.Add(name); }
                foreach (var go in StandInPlayerLoop.AllGameObjects())
                    if (go.transform.m_parent == null && !go.m_destroyed && !go.m_asset && go.m_scene != DontDestroyOnLoadName) go.DestroyNow();
                s_active = name;
                foreach (var s in old) sceneUnloaded?.Invoke(new Scene(s));
            }
            else lock (s_lock) if (!s_loaded.Contains(name)) s_loaded.Add(name);
            sceneLoaded?.Invoke(new Scene(name), mode);
        }

        static void Unload(string name)
        {
            foreach (var go in Roots(name)) go.DestroyNow();
            lock (s_lock)
            {
                s_loaded.Remove(name);
                if (s_active == name) s_active = s_loaded.Count > 0 ? s_loaded[0] : FirstScene;
            }
            sceneUnloaded?.Invoke(new Scene(name));
        }

        internal static void ResetState()
        {
            lock (s_lock) { s_pending.Clear(); s_loaded.Clear(); s_loaded.Add(FirstScene); }
            s_active = FirstScene;
            sceneLoaded = null; sceneUnloaded = null;
        }
    }
}
