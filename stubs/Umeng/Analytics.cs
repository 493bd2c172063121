// Stand-in for the Umeng analytics SDK (namespace Umeng): an analytics service that keeps every
// call it is given, in order, with its arguments, in Analytics.Recorded (nothing is sent anywhere).
// Only the members UmengSdk.cs and UmengPlugin.cs call.
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Umeng
{
    public class Analytics
    {
        /// <summary>One call the service received: the member name and its arguments.</summary>
        public class Record
        {
            public string Method;
            public object[] Args;

            public override string ToString()
            {
                List<string> parts = new List<string>();
                foreach (object a in Args)
                {
                    parts.Add(Show(a));
                }
                return Method + "(" + string.Join(", ", parts) + ")";
            }

            private static string Show(object a)
            {
                if (a == null) return "null";
                Dictionary<string, string> d = a as Dictionary<string, string>;
                if (d == null) return a.ToString();
                List<string> kv = new List<string>();
                foreach (KeyValuePair<string, string> p in d) kv.Add(p.Key + "=" + p.Value);
                return "{" + string.Join(", ", kv) + "}";
            }
        }

        private static readonly List<Record> s_Recorded = new List<Record>();

        /// <summary>A copy of the calls recorded so far.</summary>
        public static List<Record> Recorded
        {
            get { lock (s_Recorded) { return new List<Record>(s_Recorded); } }
        }

        public static void ClearRecorded()
        {
            lock (s_Recorded) { s_Recorded.Clear(); }
        }

        protected static void Add(string method, params object[] args)
        {
            // Attributes are kept as they were at the call, as the SDK sends them at once.
            for (int i = 0; i < args.Length; i++)
            {
                Dictionary<string, string> d = args[i] as Dictionary<string, string>;
                if (d != null) args[i] = new Dictionary<string, string>(d);
            }
            lock (s_Recorded) { s_Recorded.Add(new Record { Method = method, Args = args }); }
        }

        public static void Event(string eventId) { Add("Event", eventId); }

        public static void Event(string eventId, string label) { Add("Event", eventId, label); }

        public static void Event(string eventId, Dictionary<string, string> attributes) { Add("Event", eventId, attributes); }

        public static void Event(string eventId, Dictionary<string, string> attributes, int value) { Add("Event", eventId, attributes, value); }

        public static void EventBegin(string eventId) { Add("EventBegin", eventId); }

        public static void EventBegin(string eventId, string label) { Add("EventBegin", eventId, label); }

        public static void EventEnd(string eventId) { Add("EventEnd", eventId); }

        public static void EventEnd(string eventId, string label) { Add("EventEnd", eventId, label); }

        public static void EventBeginWithPrimarykeyAndAttributes(string eventId, string primaryKey, Dictionary<string, string> attributes)
        {
            Add("EventBeginWithPrimarykeyAndAttributes", eventId, primaryKey, attributes);
        }

        public static void EventEndWithPrimarykey(string eventId, string primaryKey) { Add("EventEndWithPrimarykey", eventId, primaryKey); }

        public static void EventDuration(string eventId, int milliseconds) { Add("EventDuration", eventId, milliseconds); }

        public static void EventDuration(string eventId, string label, int milliseconds) { Add("EventDuration", eventId, label, milliseconds); }

        public static void EventDuration(string eventId, Dictionary<string, string> attributes, int milliseconds)
        {
            Add("EventDuration", eventId, attributes, milliseconds);
        }

        public static void PageBegin(string pageName) { Add("PageBegin", pageName); }

        public static void PageEnd(string pageName) { Add("PageEnd", pageName); }

        /// <summary>The device's id and MAC address as JSON, as the SDK gives them for test-device registration.</summary>
        public static string GetDeviceInfo()
        {
            Add("GetDeviceInfo");
            // The device id here is the machine name with quotes removed. The MAC is taken from
            // the first non-loopback interface that reports one, and it stays empty when there is
            // none or the lookup throws. The Umeng SDK reads both from the device through its
            // native library.
            string mac = string.Empty;
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    mac = ni.GetPhysicalAddress().ToString();
                    if (mac.Length > 0) break;
                }
            }
            catch (System.Exception)
            {
            }
            return "{\"device_id\":\"" + System.Environment.MachineName.Replace("\"", "") + "\",\"mac\":\"" + mac + "\"}";
        }

        public static void SetLogEncryptEnabled(bool value) { Add("SetLogEncryptEnabled", value); }

        public static void SetLatency(int value) { Add("SetLatency", value); }
    }
}
