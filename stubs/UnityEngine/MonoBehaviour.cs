// Stand-in for the Unity engine (MonoBehaviour, coroutines, yield instructions, Time and the player
// loop), written from the callers in this repository. The host drives frames through
// StandInPlayerLoop.Tick; the life-cycle messages are found by name as Unity does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_live, m_started;

        public MonoBehaviour() { }

        public static void print(object message) { Debug.Log(message); }

        internal override void RefreshState()
        {
            if (m_gameObject == null || m_destroyed) return;
            bool goActive = m_gameObject.activeInHierarchy;
            if (goActive && !m_awoken)
            {
                m_awoken = true;
                CallMessage("Awake");
                if (m_destroyed) return;
                goActive = m_gameObject.activeInHierarchy;
            }
            bool want = goActive && m_enabled;
            if (want != m_live)
            {
                m_live = want;
                CallMessage(want ? "OnEnable" : "OnDisable");
            }
            if (!goActive) StopAllCoroutines();
        }

        internal override void OnDestroying(bool disable)
        {
            if (disable)
            {
                if (m_live) { m_live = false; CallMessage("OnDisable"); }
                StopAllCoroutines();
            }
            else if (m_awoken) CallMessage("OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (m_destroyed || (m_gameObject != null && !m_gameObject.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            co.Step();
            if (!co.m_done) StandInPlayerLoop.Add(co);
            return co;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in StandInPlayerLoop.CoroutinesOf(this)) if (co.m_root == routine) co.m_done = true;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this) routine.m_done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var co in StandInPlayerLoop.CoroutinesOf(this)) co.m_done = true;
        }

        // ---- messages by name (life cycle and SendMessage) ----
        static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> s_methods = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

        /// <summary>Methods of that name with at most one parameter, most-derived first, base private ones included.</summary>
        static MethodInfo[] Methods(Type type, string name)
        {
            return s_methods.GetOrAdd((type, name), key =>
            {
                var list = new List<MethodInfo>();
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == key.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                            && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                            list.Add(m);
                return list.ToArray();
            });
        }

        internal bool CallMessage(string name) { return CallMessage(name, null, false); }
        internal bool CallMessage(string name, object value, bool sendMessage)
        {
            MethodInfo[] all = Methods(GetType(), name);
            if (all.Length == 0) return false;
            MethodInfo zero = null, one = null;
            foreach (var m in all)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) zero = zero ?? m;
                else if (value == null || ps[0].ParameterType.IsInstanceOfType(value)) one = one ?? m;
            }
            MethodInfo pick = !sendMessage ? zero : value != null ? one ?? zero : zero ?? one;
            object[] args = null;
            if (pick != null && pick.GetParameters().Length == 1)
            {
                Type pt = pick.GetParameters()[0].ParameterType;
                args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            if (pick == null) return false;
            try
            {
                object r = pick.Invoke(this, args);
                if (r is IEnumerator e && !sendMessage) StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_isDone;
        internal volatile float m_progress;
        public bool isDone { get { return m_isDone; } }
        public float progress { get { return m_isDone ? 1f : m_progress; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        internal void Complete() { m_progress = 1f; m_isDone = true; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { NextFrame, Seconds, EndOfFrame, Routine, Operation }
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal volatile bool m_done;
        Wait m_wait;
        object m_on;
        float m_until;
        int m_frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator root) { m_owner = owner; m_root = root; m_stack.Push(root); }

        internal bool OwnerGone
        {
            get { return m_owner.m_destroyed || (m_owner.m_gameObject != null && !m_owner.m_gameObject.activeInHierarchy); }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (endOfFrame) return m_wait == Wait.EndOfFrame && Time.frameCount >= m_frame;
            switch (m_wait)
            {
                case Wait.NextFrame: return Time.frameCount > m_frame;
                case Wait.Seconds: return Time.frameCount > m_frame && Time.time >= m_until;
                case Wait.Routine: return ((Coroutine)m_on).m_done;
                case Wait.Operation: return ((AsyncOperation)m_on).isDone && Time.frameCount > m_frame;
                default: return false;
            }
        }

        /// <summary>Runs the routine (and the nested routines it yields) up to its next yield.</summary>
        internal void Step()
        {
            while (!m_done)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); m_done = true; return; }
                if (m_done) return;
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) { m_done = true; return; }
                    continue;
                }
                object y = top.Current;
                m_on = y;
                m_frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: m_wait = Wait.Seconds; m_until = Time.time + w.m_seconds; return;
                    case WaitForEndOfFrame _:
                        m_wait = Wait.EndOfFrame;
                        if (StandInPlayerLoop.s_inEndOfFrame) m_frame++;
                        return;
                    case Coroutine _: m_wait = Wait.Routine; return;
                    case AsyncOperation _: m_wait = Wait.Operation; return;
                    case IEnumerator e: m_stack.Push(e); continue;
                    default: m_wait = Wait.NextFrame; return;
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // This advances by the simulated step dt in this stub, while Unity's
            // realtimeSinceStartup follows wall-clock time no matter how frames are driven.
            realtimeSinceStartup += dt;
        }
        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0; timeScale = 1f;
        }
    }

    /// <summary>
    /// Stand-in entry point that does the engine's player loop. Tick runs one frame on the calling
    /// thread: pending scene loads, Start, FixedUpdate, Update, coroutines, async operations,
    /// LateUpdate, end-of-frame coroutines, then the objects destroyed during the frame.
    /// </summary>
    public static class StandInPlayerLoop
    {
        static readonly object s_sync = new object();
        static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroy = new List<KeyValuePair<Object, float>>();
        static int s_background;
        internal static bool s_inEndOfFrame;

        public static void Tick(float deltaSeconds)
        {
            Time.Advance(deltaSeconds);
            SceneManagement.SceneManager.ProcessPending(false);
            for (int round = 0; round < 100; round++)
            {
                var toStart = Behaviours().FindAll(b => b.m_live && !b.m_started);
                if (toStart.Count == 0) break;
                foreach (var b in toStart)
                    if (b.m_live && !b.m_started) { b.m_started = true; b.CallMessage("Start"); }
            }
            // FixedUpdate runs exactly once per Tick, whatever deltaSeconds is. Unity runs it on
            // its own fixed timestep, which can mean zero or several calls in one frame.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            RunCoroutines(false);
            SceneManagement.SceneManager.ProcessPending(true);
            Broadcast("LateUpdate");
            s_inEndOfFrame = true;
            try { RunCoroutines(true); } finally { s_inEndOfFrame = false; }
            List<Object> due;
            lock (s_sync)
            {
                due = s_destroy.FindAll(p => p.Value <= Time.time).ConvertAll(p => p.Key);
                s_destroy.RemoveAll(p => p.Value <= Time.time);
            }
            foreach (var o in due) if (o) o.DestroyNow();
        }

        /// <summary>Ticks until done() (checked before each frame). While a real background wait (HTTP,
        /// file read) is pending, a frame takes its real time, so the clock does not outrun that work.</summary>
        public static bool RunUntil(Func<bool> done, float dt = 1f / 30f, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Tick(dt);
                if (Volatile.Read(ref s_background) > 0) Thread.Sleep((int)(dt * 1000));
            }
            return done();
        }

        /// <summary>Destroys every object and resets Time, scenes and the other stand-in state (for tests).</summary>
        public static void Reset()
        {
            foreach (var go in AllGameObjects())
                if (go.transform.m_parent == null && !go.m_destroyed)
                    try { go.DestroyNow(); } catch (Exception e) { Console.WriteLine("[Reset] " + e.Message); }
            lock (s_sync) { s_gameObjects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_destroy.Clear(); }
            s_inEndOfFrame = false;
            Time.ResetClock();
            SceneManagement.SceneManager.ResetState();
            Application.ResetState();
            Debug.logger.logEnabled = true;
            PlayerPrefs.Reload();
            Resources.ResetState();
            AndroidJavaObject.ClearRecords();
            Resetting?.Invoke();
        }

        /// <summary>Raised at the end of Reset so stand-ins outside the engine can clear their state too.</summary>
        public static event Action Resetting;

        /// <summary>Stand-in hooks: a real background wait (HTTP request, socket read) that RunUntil should give time to.</summary>
        public static void BeginBackgroundWait() { Interlocked.Increment(ref s_background); }
        public static void EndBackgroundWait() { Interlocked.Decrement(ref s_background); }

        static void Broadcast(string message)
        {
            foreach (var b in Behaviours())
                if (b.m_live && b.m_started && !b.m_destroyed) b.CallMessage(message);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            List<Coroutine> list;
            lock (s_sync) { s_coroutines.RemoveAll(c => c.m_done); list = new List<Coroutine>(s_coroutines); }
            foreach (var co in list)
            {
                if (co.m_done) continue;
                if (co.OwnerGone) { co.m_done = true; continue; }
                if (co.Ready(endOfFrame)) co.Step();
            }
        }

        internal static void Register(GameObject go) { lock (s_sync) s_gameObjects.Add(go); }
        internal static void Register(Behaviour b) { if (b is MonoBehaviour mb) lock (s_sync) s_behaviours.Add(mb); }
        internal static void Unregister(Object o)
        {
            lock (s_sync)
            {
                if (o is GameObject go) s_gameObjects.Remove(go);
                else if (o is MonoBehaviour mb) s_behaviours.Remove(mb);
            }
        }
        internal static void Add(Coroutine co) { lock (s_sync) s_coroutines.Add(co); }
        internal static void QueueDestroy(Object o, float at) { lock (s_sync) s_destroy.Add(new KeyValuePair<Object, float>(o, at)); }
        internal static List<Coroutine> CoroutinesOf(MonoBehaviour owner) { lock (s_sync) return s_coroutines.FindAll(c => c.m_owner == owner); }
        internal static List<MonoBehaviour> Behaviours() { lock (s_sync) return new List<MonoBehaviour>(s_behaviours); }
        internal static List<GameObject> AllGameObjects() { lock (s_sync) return new List<GameObject>(s_gameObjects); }
        internal static List<Object> AllComponents(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            foreach (var go in AllGameObjects())
                if (!go.m_destroyed && (includeInactive || go.activeInHierarchy))
                    foreach (var c in go.m_components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list;
        }
    }
}
