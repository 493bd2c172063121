// Stand-in for the Unity engine's JsonUtility, written from the callers in this repository. Like
// Unity's: public fields and [SerializeField] non-public fields (base class fields first), nested
// [Serializable] classes and structs (a null one written as a default object), T[] and List<T>,
// strings (null written as ""), numbers, bools, enums as integers; properties, statics, readonly
// and [NonSerialized] fields, dictionaries and other collections are left out. The top level must
// be an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            object target = Create(type);
            Overwrite(json, ref target, type);
            return target;
        }

        /// <summary>
        /// Unity exposes this overwrite publicly as JsonUtility.FromJsonOverwrite(json,
        /// objectToOverwrite), which also accepts MonoBehaviour and ScriptableObject targets. This
        /// stub keeps it private, so callers can only get new instances, through FromJson.
        /// </summary>
        static void Overwrite(string json, ref object target, Type type)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                target = ReadObject(doc.RootElement, target, type, 0);
            }
        }

        // ---- which fields ----

        static FieldInfo[] Fields(Type type)
        {
            lock (s_fields)
            {
                FieldInfo[] result;
                if (s_fields.TryGetValue(type, out result)) return result;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                     && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                    chain.Insert(0, t);
                var list = new List<FieldInfo>();
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral
                            && Serializable(f.FieldType, true))
                            list.Add(f);
                return s_fields[type] = list.ToArray();
            }
        }

        static bool Simple(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal); }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool Serializable(Type t, bool allowList)
        {
            if (Simple(t)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            Type e = ElementType(t);
            if (e != null) return allowList && Serializable(e, false);
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            if (typeof(IEnumerable).IsAssignableFrom(t) || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- writing ----

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            var fields = Fields(obj.GetType());
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, fields[i].Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, depth + 1);
            }
            if (fields.Length > 0) NewLine(sb, pretty, depth);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(char)) { sb.Append(((int)(char)v).ToString(CultureInfo.InvariantCulture)); return; }
            if (Simple(t)) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            Type e = ElementType(t);
            if (e != null)
            {
                sb.Append('[');
                int n = 0;
                if (v != null)
                    foreach (var item in (IEnumerable)v)
                    {
                        if (n++ > 0) sb.Append(',');
                        NewLine(sb, pretty, depth + 1);
                        WriteValue(sb, item, e, pretty, depth + 1);
                    }
                if (n > 0) NewLine(sb, pretty, depth);
                sb.Append(']');
                return;
            }
            if (depth > MaxDepth) { sb.Append("{}"); return; }
            WriteObject(sb, v ?? Create(t), pretty, depth);
        }

        static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (!pretty) return;
            sb.Append('\n').Append(' ', depth * 4);
        }

        /// <summary>Writes s as a JSON string literal (also used by the MiniJSON and SimpleJSON stand-ins).</summary>
        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading: keys present overwrite, others keep their value, mismatched kinds are skipped ----

        static object ReadObject(JsonElement el, object target, Type type, int depth)
        {
            foreach (var f in Fields(type))
            {
                JsonElement v;
                if (!el.TryGetProperty(f.Name, out v)) continue;
                object cur = f.GetValue(target);
                object val;
                if (TryRead(v, f.FieldType, cur, depth + 1, out val)) f.SetValue(target, val);
            }
            return target;
        }

        static bool TryRead(JsonElement el, Type t, object cur, int depth, out object val)
        {
            val = null;
            try
            {
                switch (el.ValueKind)
                {
                    case JsonValueKind.String:
                        string s = el.GetString();
                        if (t == typeof(string)) { val = s; return true; }
                        if (t == typeof(bool)) { bool b; if (bool.TryParse(s, out b)) { val = b; return true; } return false; }
                        if (t.IsEnum) { val = Enum.Parse(t, s, true); return true; }
                        if (Simple(t)) { val = Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture); return true; }
                        return false;
                    case JsonValueKind.Number:
                        if (t == typeof(string)) { val = el.GetRawText(); return true; }
                        if (t == typeof(bool)) { val = el.GetDouble() != 0; return true; }
                        val = Number(el, t);
                        return val != null;
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        bool flag = el.ValueKind == JsonValueKind.True;
                        if (t == typeof(bool)) { val = flag; return true; }
                        if (t == typeof(string)) { val = flag ? "true" : "false"; return true; }
                        if (Simple(t) && !t.IsEnum) { val = Convert.ChangeType(flag ? 1 : 0, t, CultureInfo.InvariantCulture); return true; }
                        return false;
                    case JsonValueKind.Array:
                        Type e = ElementType(t);
                        if (e == null) return false;
                        var items = new List<object>();
                        foreach (var item in el.EnumerateArray())
                        {
                            object iv;
                            items.Add(TryRead(item, e, null, depth + 1, out iv) ? iv : Create(e));
                        }
                        if (t.IsArray)
                        {
                            var arr = Array.CreateInstance(e, items.Count);
                            for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                            val = arr;
                        }
                        else
                        {
                            var list = (IList)Activator.CreateInstance(t);
                            foreach (var item in items) list.Add(item);
                            val = list;
                        }
                        return true;
                    case JsonValueKind.Object:
                        if (Simple(t) || ElementType(t) != null || depth > MaxDepth) return false;
                        val = ReadObject(el, cur ?? Create(t), t, depth);
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException || ex is ArgumentException)
            {
                return false;
            }
        }

        static object Number(JsonElement el, Type t)
        {
            if (t.IsEnum)
            {
                long l;
                return el.TryGetInt64(out l) ? Enum.ToObject(t, l) : null;
            }
            if (t == typeof(float)) return (float)el.GetDouble();
            if (t == typeof(double)) return el.GetDouble();
            if (t == typeof(decimal)) return el.GetDecimal();
            if (t == typeof(ulong)) { ulong u; return el.TryGetUInt64(out u) ? u : (ulong)el.GetDouble(); }
            if (!Simple(t)) return null;
            long n;
            if (!el.TryGetInt64(out n)) n = (long)el.GetDouble();
            return Convert.ChangeType(n, t == typeof(char) ? typeof(char) : t, CultureInfo.InvariantCulture);
        }
    }
}
