// Stand-in for the SimpleJSON library (synevan.SimpleJSON): the JSON object node that
// GameExternalAPI builds (Add a string value under a key, ToString giving the JSON text).
using System.Collections.Generic;
using System.Text;

namespace synevan.SimpleJSON
{
    public class JSONClass
    {
        private readonly List<KeyValuePair<string, string>> m_Items = new List<KeyValuePair<string, string>>();

        public void Add(string aKey, string aItem)
        {
            // A key given again takes the new value (a JSON object holds each key once).
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].Key == aKey)
                {
                    m_Items[i] = new KeyValuePair<string, string>(aKey, aItem);
                    return;
                }
            }
            m_Items.Add(new KeyValuePair<string, string>(aKey, aItem));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                UnityEngine.JsonUtility.WriteString(sb, m_Items[i].Key ?? string.Empty);
                sb.Append(':');
                if (m_Items[i].Value == null) sb.Append("null");
                else UnityEngine.JsonUtility.WriteString(sb, m_Items[i].Value);
            }
            return sb.Append('}').ToString();
        }
    }
}
