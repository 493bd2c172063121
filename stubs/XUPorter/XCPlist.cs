// Stand-in for the XUPorter editor plug-in's XCPlist (UnityEditor.XCodeEditor): the Info.plist
// of an exported Xcode project folder. AddKey puts a plist fragment (keys with their values) into
// the top dictionary; Save writes the file back.
using System.IO;
using UnityEngine;

namespace UnityEditor.XCodeEditor
{
    public class XCPlist
    {
        private readonly string m_Path;
        private string m_Content;

        /// <summary>plistPath: the Xcode project folder holding Info.plist.</summary>
        public XCPlist(string plistPath)
        {
            m_Path = Path.Combine(plistPath, "Info.plist");
            m_Content = File.ReadAllText(m_Path);
        }

        public void AddKey(string key)
        {
            // The top dictionary is the plist's root element, so it closes with the last </dict>.
            int close = m_Content.LastIndexOf("</dict>", System.StringComparison.Ordinal);
            if (close < 0)
            {
                Debug.LogError("XCPlist: no top dictionary in " + m_Path);
                return;
            }
            m_Content = m_Content.Insert(close, key + "\n");
        }

        public void Save()
        {
            File.WriteAllText(m_Path, m_Content);
        }
    }
}
