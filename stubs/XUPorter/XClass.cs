// Stand-in for the XUPorter editor plug-in's XClass (UnityEditor.XCodeEditor): one source file
// of an exported Xcode project, edited in place (text inserted below a marker, text replaced).
using System;
using System.IO;
using UnityEngine;

namespace UnityEditor.XCodeEditor
{
    public class XClass
    {
        private readonly string m_Path;

        public XClass(string fPath)
        {
            m_Path = fPath;
        }

        /// <summary>Inserts text on a new line right after the first occurrence of below.</summary>
        public void WriteBelow(string below, string text)
        {
            string content = File.ReadAllText(m_Path);
            int at = content.IndexOf(below, StringComparison.Ordinal);
            if (at < 0)
            {
                Debug.LogError("XClass: \"" + below + "\" not found in " + m_Path);
                return;
            }
            File.WriteAllText(m_Path, content.Insert(at + below.Length, "\n" + text));
        }

        /// <summary>Replaces every occurrence of below with newText.</summary>
        public void Replace(string below, string newText)
        {
            string content = File.ReadAllText(m_Path);
            if (content.IndexOf(below, StringComparison.Ordinal) < 0)
            {
                Debug.LogError("XClass: \"" + below + "\" not found in " + m_Path);
                return;
            }
            File.WriteAllText(m_Path, content.Replace(below, newText));
        }
    }
}
