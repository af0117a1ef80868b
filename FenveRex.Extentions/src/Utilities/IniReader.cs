using System;
using System.IO;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Reads values from an ini file: [Section] lines, then Key=Value lines; ';' and '#' start
    /// comment lines. Section and key names are compared without regard to case.
    /// </summary>
    public class IniReader
    {
        private readonly string fileName;

        public IniReader(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// The value of key in section, trimmed; defaultValue when the file, the section or the key
        /// is missing.
        /// </summary>
        public string ReadString(string section, string key, string defaultValue)
        {
            if (!File.Exists(fileName))
            {
                return defaultValue;
            }
            string currentSection = null;
            foreach (string rawLine in File.ReadAllLines(fileName))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0 && string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(equals + 1).Trim();
                }
            }
            return defaultValue;
        }
    }
}
