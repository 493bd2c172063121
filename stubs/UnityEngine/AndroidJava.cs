// Stand-in for the Unity engine's AndroidJavaObject/AndroidJavaClass, written from the callers in this
// repository. It stands for the Android device and the Java SDKs: every call is recorded (class,
// method, arguments) so a run can read it back; a call returns a new stand-in object where an object
// is asked for, the answer a test has set in Answers, and the type's default otherwise. It never calls
// back and never reports a payment, login or purchase as done.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public sealed class Record
        {
            public string ClassName { get; internal set; }
            public string Method { get; internal set; }
            public object[] Args { get; internal set; }
            public bool IsStatic { get; internal set; }
            /// <summary>"new", "call", "callStatic" or "getStatic".</summary>
            public string Kind { get; internal set; }
            public override string ToString()
            {
                return Kind + " " + ClassName + "." + Method + "(" + string.Join(", ", (Args ?? new object[0]).Select(a => a is string ? "\"" + a + "\"" : a ?? "null")) + ")";
            }
        }

        static readonly List<Record> s_records = new List<Record>();

        /// <summary>A snapshot of every call made so far, oldest first.</summary>
        public static List<Record> Records { get { lock (s_records) return new List<Record>(s_records); } }
        public static void ClearRecords() { lock (s_records) s_records.Clear(); }

        /// <summary>What the device answers, by member as "method()" or "field"; only a test sets it.</summary>
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();

        readonly string m_className;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
            Add("new", "<init>", args, false);
        }
        /// <summary>A class handle or an object handed back by a call (not a "new").</summary>
        internal AndroidJavaObject(string className, bool unrecorded) { m_className = className; }

        public void Call(string methodName, params object[] args) { Add("call", methodName, args, false); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Add("call", methodName, args, false);
            return Answer<ReturnType>(methodName + "()");
        }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Add("callStatic", methodName, args, true);
            return Answer<ReturnType>(methodName + "()");
        }
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Add("getStatic", fieldName, null, true);
            return Answer<FieldType>(fieldName);
        }

        public override string ToString() { return m_className; }

        void Add(string kind, string method, object[] args, bool isStatic)
        {
            var r = new Record { ClassName = m_className, Method = method, Args = args == null ? new object[0] : (object[])args.Clone(), IsStatic = isStatic, Kind = kind };
            lock (s_records) s_records.Add(r);
        }

        T Answer<T>(string member)
        {
            string origin = m_className + "." + member;
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(origin);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(origin, true);
            object answer;
            return Answers.TryGetValue(member, out answer) ? (T)answer : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
