// Stand-in for ShareSDK's bundled MiniJSON (cn.sharesdk.unity3d): JSON text from Hashtables,
// lists, strings, numbers and bools, as SharePlugin prints a share result and Util.cs's
// Hashtable.toJson() passes it on.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace cn.sharesdk.unity3d
{
    public static class MiniJSON
    {
        public static string jsonEncode(object json)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, json);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, object v)
        {
            if (v == null)
            {
                sb.Append("null");
            }
            else if (v is string || v is char || v is Enum)
            {
                UnityEngine.JsonUtility.WriteString(sb, v.ToString());
            }
            else if (v is bool)
            {
                sb.Append((bool)v ? "true" : "false");
            }
            else if (v is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    UnityEngine.JsonUtility.WriteString(sb, e.Key.ToString());
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (v is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object o in (IEnumerable)v)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, o);
                }
                sb.Append(']');
            }
            else if (v is IConvertible && IsNumber(((IConvertible)v).GetTypeCode()))
            {
                // Numbers in the invariant form JSON uses.
                sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            else
            {
                // Any other value is written as the quoted text of its ToString(). The classic
                // MiniJSON this imitates instead makes jsonEncode fail and return null for a value
                // it cannot serialize.
                UnityEngine.JsonUtility.WriteString(sb, v.ToString());
            }
        }

        private static bool IsNumber(TypeCode t)
        {
            return t >= TypeCode.SByte && t <= TypeCode.Decimal;
        }
    }

    public static class MiniJsonExtensions
    {
        public static string toJson(this Hashtable obj)
        {
            return MiniJSON.jsonEncode(obj);
        }
    }
}
