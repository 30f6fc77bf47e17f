using System;
using System.Collections.Generic;
using System.IO;

namespace PelveNex
{
    /// <summary>
    /// Reads and writes values of an ini file ([section] lines, key=value lines) in managed code.
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Path of the ini file, used at the time of each call.
        /// </summary>
        public string path;

        /// <summary>
        /// Creates the accessor for the given ini file path.
        /// </summary>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Writes a value, creating the file, the section or the key when missing and otherwise
        /// replacing the value in place.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            string newLine = Key + "=" + Value;

            int sectionStart = FindSection(lines, Section);
            if (sectionStart < 0)
            {
                lines.Add("[" + Section + "]");
                lines.Add(newLine);
                File.WriteAllLines(path, lines);
                return;
            }

            int keyLine = FindKey(lines, sectionStart, Key);
            if (keyLine >= 0)
            {
                lines[keyLine] = newLine;
            }
            else
            {
                // Insert after the last non-blank line of the section.
                int insertAt = sectionStart + 1;
                for (int i = sectionStart + 1; i < lines.Count && !IsSectionLine(lines[i]); i++)
                {
                    if (lines[i].Trim().Length > 0)
                    {
                        insertAt = i + 1;
                    }
                }
                lines.Insert(insertAt, newLine);
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Reads a value; returns "" when the file, the section or the key is absent.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path))
            {
                return "";
            }

            List<string> lines = new List<string>(File.ReadAllLines(path));
            int sectionStart = FindSection(lines, Section);
            if (sectionStart < 0)
            {
                return "";
            }

            int keyLine = FindKey(lines, sectionStart, Key);
            if (keyLine < 0)
            {
                return "";
            }

            string line = lines[keyLine];
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Index of the [section] line (case-insensitive), or -1.
        /// </summary>
        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string trimmed = lines[i].Trim();
                if (IsSectionLine(trimmed)
                    && string.Equals(trimmed.Substring(1, trimmed.Length - 2).Trim(), section.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Index of the key=value line (case-insensitive key) within the section, or -1.
        /// </summary>
        private static int FindKey(List<string> lines, int sectionStart, string key)
        {
            for (int i = sectionStart + 1; i < lines.Count && !IsSectionLine(lines[i]); i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq >= 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// True for a [section] line.
        /// </summary>
        private static bool IsSectionLine(string line)
        {
            string trimmed = line.Trim();
            return trimmed.Length >= 2 && trimmed[0] == '[' && trimmed[trimmed.Length - 1] == ']';
        }
    }
}
