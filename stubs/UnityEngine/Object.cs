// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, Transform),
// written from the callers in this repository. Plain object model: no drawing, input or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int s_nextId;
        internal bool m_destroyed;
        string m_name = "";
        int m_id = System.Threading.Interlocked.Increment(ref s_nextId);

        public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
        public int GetInstanceID() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return m_id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }

        /// <summary>Destroyed at the end of the current frame (or t seconds later on the stand-in clock).</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            StandInPlayerLoop.QueueDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored, so any object is destroyed at once. Unity
        /// refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { m_destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
            if (IsNull(go)) return;
            // The stub marks the topmost ancestor when given a child object or its component.
            // Unity applies DontDestroyOnLoad only to root objects and logs a warning for a child.
            go.transform.root.gameObject.m_scene = SceneManagement.SceneManager.DontDestroyOnLoadName;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var c in StandInPlayerLoop.AllComponents(type, false)) return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object Instantiate(Object original) { return Clone(original, null, false); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }

        static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_gameObject;
            if (srcGo == null)
            {
                // An object that is neither a GameObject nor a component gets a shallow field copy
                // here, so a list or array field stays shared with the original. Unity copies such
                // objects through serialization, so the copy gets its own lists.
                var copy = (Object)original.MemberwiseClone();
                copy.m_id = System.Threading.Interlocked.Increment(ref s_nextId);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = srcGo.CloneTree(map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, worldStays);
            root.ActivateClone();
            return map[original];
        }

        /// <summary>Field by field copy as Unity's clone does: references into the cloned hierarchy are
        /// remapped; lists, arrays and [Serializable] plain class instances are copied by value with
        /// their contents remapped; delegates are left to the ctor; anything else is shallow.</summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyDeclared(t, src, dst, map, 0, false);
            if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
        }

        static void CopyDeclared(Type t, object src, object dst, Dictionary<Object, Object> map, int depth, bool withReadonly)
        {
            // Every instance field is copied here, including private fields without
            // [SerializeField] and [NonSerialized] ones. Unity copies only serialized fields and
            // leaves the others as the new instance's constructor set them.
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (f.IsInitOnly && !withReadonly)) continue;
                f.SetValue(dst, Remap(f.GetValue(src), map, depth));
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 10) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            Type type = v.GetType();
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                if (a.Rank == 1) for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IList l && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var e in l) copy.Add(Remap(e, map, depth + 1));
                return copy;
            }
            if (type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0 && !(v is IEnumerable) && !(v is Delegate)
                && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                bool ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                object copy = ctor ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType) CopyDeclared(t, v, copy, map, depth + 1, !ctor);
                return copy;
            }
            return v;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject?.transform; } }
        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : base.name; }
            set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
        }

        public Component GetComponent(Type type) { return m_gameObject?.GetComponent(type); }
        public T GetComponent<T>() { return m_gameObject != null ? m_gameObject.GetComponent<T>() : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            // Destroying a Transform here destroys its whole GameObject and the subtree. Unity
            // refuses to destroy a Transform component and logs an error instead.
            if (this is Transform) { m_gameObject.DestroyNow(); return; }
            OnDestroying(true);
            OnDestroying(false);
            m_destroyed = true;
            m_gameObject?.m_components.Remove(this);
            StandInPlayerLoop.Unregister(this);
        }
        /// <summary>Called twice on destruction: first to disable, then to destroy.</summary>
        internal virtual void OnDestroying(bool disable) { }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set { if (m_enabled == value) return; m_enabled = value; RefreshState(); }
        }
        internal virtual void RefreshState() { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_asset;
        internal string m_scene;
        readonly Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_scene = SceneManagement.SceneManager.GetActiveScene().name;
            m_transform = new Transform();
            Attach(m_transform);
            StandInPlayerLoop.Register(this);
        }
        /// <summary>Used by the clone: made inactive-for-lifecycle until ActivateClone.</summary>
        GameObject(string name, bool activeSelf, int layer) : this(name)
        {
            m_activeSelf = activeSelf; this.layer = layer; m_cloning = true;
        }
        bool m_cloning;

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf || t.m_gameObject.m_cloning || t.m_gameObject.m_asset) return false;
                return !m_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            RefreshTree(m_transform);
        }

        /// <summary>Runs Awake/OnEnable/OnDisable on every behaviour of the subtree whose state changed.</summary>
        internal static void RefreshTree(Transform t)
        {
            foreach (var c in t.m_gameObject.m_components.ToArray())
                if (c is Behaviour b && !b.m_destroyed) b.RefreshState();
            foreach (var child in t.m_children.ToArray()) RefreshTree(child);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is Behaviour b) { StandInPlayerLoop.Register(b); b.RefreshState(); }
            return c;
        }
        void Attach(Component c) { c.m_gameObject = this; m_components.Add(c); }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return CollectAll(typeof(T), includeInactive).ConvertAll(c => (T)(object)c).ToArray();
        }
        List<Component> CollectAll(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(m_transform, type, includeInactive, list);
            return list;
        }
        static void Collect(Transform t, Type type, bool includeInactive, List<Component> list)
        {
            var go = t.m_gameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_components) if (type.IsInstanceOfType(c)) list.Add(c);
            foreach (var child in t.m_children) Collect(child, type, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy) continue;
                var c = t.m_gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>An active object by name, or by path "A/B" from a root object.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (var go in StandInPlayerLoop.AllGameObjects())
                {
                    if (go.m_transform.m_parent != null || go.name != first) continue;
                    Transform t = slash < 0 ? go.m_transform : go.m_transform.Find(path.Substring(slash + 1));
                    if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
                }
                return null;
            }
            foreach (var go in StandInPlayerLoop.AllGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        /// <summary>Calls the method by name on every script of this object (as UnitySendMessage does).</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (var c in m_components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_destroyed) received |= mb.CallMessage(methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            var all = new List<GameObject>();
            Flatten(m_transform, all);
            foreach (var go in all)
                foreach (var c in go.m_components.ToArray()) c.OnDestroying(true);
            foreach (var go in all)
                foreach (var c in go.m_components.ToArray()) c.OnDestroying(false);
            m_transform.m_parent?.m_children.Remove(m_transform);
            m_transform.m_parent = null;
            foreach (var go in all)
            {
                go.m_destroyed = true;
                foreach (var c in go.m_components) { c.m_destroyed = true; StandInPlayerLoop.Unregister(c); }
                StandInPlayerLoop.Unregister(go);
            }
        }
        static void Flatten(Transform t, List<GameObject> list)
        {
            list.Add(t.m_gameObject);
            foreach (var c in t.m_children) Flatten(c, list);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var go = new GameObject(name, m_activeSelf, layer);
            map[this] = go;
            map[m_transform] = go.m_transform;
            go.m_transform.m_localPosition = m_transform.m_localPosition;
            go.m_transform.m_localRotation = m_transform.m_localRotation;
            go.m_transform.m_localScale = m_transform.m_localScale;
            foreach (var c in m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (copy is Behaviour b) StandInPlayerLoop.Register(b);
                map[c] = copy;
            }
            foreach (var child in m_transform.m_children)
            {
                var cc = child.m_gameObject.CloneTree(map);
                cc.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cc.m_transform);
            }
            return go;
        }
        internal void ActivateClone()
        {
            var all = new List<GameObject>();
            Flatten(m_transform, all);
            foreach (var go in all) go.m_cloning = false;
            RefreshTree(m_transform);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_parent) if (t == parent) return true;
            return false;
        }

        /// <summary>A child by name or by path "a/b", inactive ones included.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.m_children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot set a transform's parent to one of its children"); return; }
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            GameObject go = m_gameObject;
            if (m_parent != null)
            {
                if (p == null) go.m_scene = m_parent.root.m_gameObject.m_scene;
                m_parent.m_children.Remove(this);
            }
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            GameObject.RefreshTree(this);
        }
        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }
        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
    }
}
