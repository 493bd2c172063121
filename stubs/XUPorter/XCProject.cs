// Stand-in for the XUPorter editor plug-in's XCProject (UnityEditor.XCodeEditor): an exported
// Xcode project on disk. overwriteBuildSetting sets one key in the buildSettings of the
// project.pbxproj's XCBuildConfiguration objects and writes the file back at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace UnityEditor.XCodeEditor
{
    public class XCProject
    {
        private readonly string m_PbxprojPath;

        /// <summary>filePath: the .xcodeproj folder, or the folder holding one.</summary>
        public XCProject(string filePath)
        {
            string xcodeproj = filePath;
            if (!filePath.TrimEnd('/', '\\').EndsWith(".xcodeproj", StringComparison.Ordinal))
            {
                string[] found = Directory.GetDirectories(filePath, "*.xcodeproj");
                if (found.Length == 0)
                {
                    throw new FileNotFoundException("No .xcodeproj in " + filePath);
                }
                Array.Sort(found, StringComparer.Ordinal);
                xcodeproj = found[0];
            }
            m_PbxprojPath = Path.Combine(xcodeproj, "project.pbxproj");
            if (!File.Exists(m_PbxprojPath))
            {
                throw new FileNotFoundException("Missing " + m_PbxprojPath);
            }
        }

        /// <summary>
        /// Sets settingName to newValue in every build configuration named buildConfigName ("all":
        /// in every one), adding the key where a configuration lacks it.
        /// </summary>
        public void overwriteBuildSetting(string settingName, string newValue, string buildConfigName)
        {
            // Every call reads project.pbxproj from disk and writes it back before returning.
            // XUPorter instead changes its parsed project in memory and writes nothing until its
            // Save method runs.
            string text = File.ReadAllText(m_PbxprojPath);
            Node root = new Parser(text).ParseRoot();
            List<Node> configs = new List<Node>();
            Collect(root, configs);
            // Edits from the end of the file backwards, so earlier positions stay valid.
            List<KeyValuePair<int, KeyValuePair<int, string>>> edits = new List<KeyValuePair<int, KeyValuePair<int, string>>>();
            foreach (Node config in configs)
            {
                Node name = config.Get("name");
                Node settings = config.Get("buildSettings");
                if (settings == null || settings.Kind != '{')
                {
                    continue;
                }
                if (buildConfigName != "all" && (name == null || name.Text != buildConfigName))
                {
                    continue;
                }
                string value = Quote(newValue);
                Node old = settings.Get(settingName);
                if (old != null)
                {
                    edits.Add(Edit(old.Start, old.End, value));
                    continue;
                }
                int close = settings.End - 1;
                int lineStart = text.LastIndexOf('\n', close - 1) + 1;
                if (text.Substring(lineStart, close - lineStart).Trim().Length == 0)
                {
                    string indent = text.Substring(lineStart, close - lineStart) + "\t";
                    if (settings.Entries.Count > 0)
                    {
                        int s = settings.Entries[0].Key.Start;
                        int ls = text.LastIndexOf('\n', s - 1) + 1;
                        indent = text.Substring(ls, s - ls);
                    }
                    edits.Add(Edit(lineStart, lineStart, indent + Quote(settingName) + " = " + value + ";\n"));
                }
                else
                {
                    edits.Add(Edit(close, close, Quote(settingName) + " = " + value + "; "));
                }
            }
            edits.Sort((a, b) => b.Key.CompareTo(a.Key));
            StringBuilder sb = new StringBuilder(text);
            foreach (KeyValuePair<int, KeyValuePair<int, string>> e in edits)
            {
                sb.Remove(e.Key, e.Value.Key - e.Key).Insert(e.Key, e.Value.Value);
            }
            File.WriteAllText(m_PbxprojPath, sb.ToString());
            Debug.Log("XCProject " + settingName + " = " + newValue + " (" + buildConfigName + "): " + edits.Count + " configuration(s)");
        }

        private static KeyValuePair<int, KeyValuePair<int, string>> Edit(int start, int end, string with)
        {
            return new KeyValuePair<int, KeyValuePair<int, string>>(start, new KeyValuePair<int, string>(end, with));
        }

        private static void Collect(Node n, List<Node> configs)
        {
            if (n.Kind == '{')
            {
                Node isa = n.Get("isa");
                if (isa != null && isa.Text == "XCBuildConfiguration")
                {
                    configs.Add(n);
                }
                foreach (KeyValuePair<Node, Node> e in n.Entries)
                {
                    Collect(e.Value, configs);
                }
            }
            else if (n.Kind == '(')
            {
                foreach (Node item in n.Items)
                {
                    Collect(item, configs);
                }
            }
        }

        private static readonly Regex s_Bare = new Regex("^[A-Za-z0-9_$/:.]+$");

        private static string Quote(string s)
        {
            if (s_Bare.IsMatch(s))
            {
                return s;
            }
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
        }

        /// <summary>A value of the project file: a string ('s'), dictionary ('{') or array ('('), with its place in the text.</summary>
        private class Node
        {
            public char Kind;
            public string Text;
            public int Start;
            public int End;
            public List<KeyValuePair<Node, Node>> Entries = new List<KeyValuePair<Node, Node>>();
            public List<Node> Items = new List<Node>();

            public Node Get(string key)
            {
                foreach (KeyValuePair<Node, Node> e in Entries)
                {
                    if (e.Key.Text == key)
                    {
                        return e.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>Reads the old-style (OpenStep) property list Xcode writes project.pbxproj in.</summary>
        private class Parser
        {
            private readonly string m_Text;
            private int m_Pos;

            public Parser(string text)
            {
                m_Text = text;
            }

            public Node ParseRoot()
            {
                Skip();
                return Value();
            }

            private void Skip()
            {
                while (m_Pos < m_Text.Length)
                {
                    char c = m_Text[m_Pos];
                    if (char.IsWhiteSpace(c))
                    {
                        m_Pos++;
                    }
                    else if (c == '/' && At("/*"))
                    {
                        int end = m_Text.IndexOf("*/", m_Pos + 2, StringComparison.Ordinal);
                        m_Pos = end < 0 ? m_Text.Length : end + 2;
                    }
                    else if (c == '/' && At("//"))
                    {
                        int end = m_Text.IndexOf('\n', m_Pos);
                        m_Pos = end < 0 ? m_Text.Length : end + 1;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            private bool At(string s)
            {
                return string.CompareOrdinal(m_Text, m_Pos, s, 0, s.Length) == 0;
            }

            private void Expect(char c)
            {
                Skip();
                if (m_Pos >= m_Text.Length || m_Text[m_Pos] != c)
                {
                    throw new FormatException("project.pbxproj: '" + c + "' expected at " + m_Pos);
                }
                m_Pos++;
            }

            private Node Value()
            {
                Skip();
                if (m_Pos >= m_Text.Length)
                {
                    throw new FormatException("project.pbxproj: unexpected end");
                }
                Node n = new Node { Start = m_Pos };
                char c = m_Text[m_Pos];
                if (c == '{')
                {
                    n.Kind = '{';
                    m_Pos++;
                    for (Skip(); m_Text[m_Pos] != '}'; Skip())
                    {
                        Node key = Value();
                        Expect('=');
                        Node val = Value();
                        Expect(';');
                        n.Entries.Add(new KeyValuePair<Node, Node>(key, val));
                    }
                    m_Pos++;
                }
                else if (c == '(')
                {
                    n.Kind = '(';
                    m_Pos++;
                    for (Skip(); m_Text[m_Pos] != ')'; Skip())
                    {
                        n.Items.Add(Value());
                        Skip();
                        if (m_Text[m_Pos] == ',')
                        {
                            m_Pos++;
                        }
                    }
                    m_Pos++;
                }
                else if (c == '"')
                {
                    n.Kind = 's';
                    StringBuilder sb = new StringBuilder();
                    for (m_Pos++; m_Text[m_Pos] != '"'; m_Pos++)
                    {
                        if (m_Text[m_Pos] == '\\')
                        {
                            m_Pos++;
                            char e = m_Text[m_Pos];
                            sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e);
                        }
                        else
                        {
                            sb.Append(m_Text[m_Pos]);
                        }
                    }
                    m_Pos++;
                    n.Text = sb.ToString();
                }
                else
                {
                    n.Kind = 's';
                    int s = m_Pos;
                    while (m_Pos < m_Text.Length && (char.IsLetterOrDigit(m_Text[m_Pos]) || "_$/:.-+".IndexOf(m_Text[m_Pos]) >= 0))
                    {
                        m_Pos++;
                    }
                    if (m_Pos == s)
                    {
                        throw new FormatException("project.pbxproj: unexpected '" + c + "' at " + m_Pos);
                    }
                    n.Text = m_Text.Substring(s, m_Pos - s);
                }
                n.End = m_Pos;
                return n;
            }
        }
    }
}
