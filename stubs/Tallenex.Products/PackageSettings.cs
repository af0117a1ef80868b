// Part of the Tallenex.Products stand-in: reads the installed package's plain settings file
// (Package.settings beside this assembly) in place of the maker's package store.
using System;
using System.Collections.Generic;
using System.IO;

namespace Tallenex.Products
{
    internal static class PackageSettings
    {
        public const string FileName = "Package.settings";

        /// <summary>The "key=value" lines of the settings file, in order; none when it is missing.</summary>
        public static List<InstallParameter> Read()
        {
            var parameters = new List<InstallParameter>();
            // CodeBase, not Location: a test runner may run a shadow copy of this assembly.
            string folder = Path.GetDirectoryName(new Uri(typeof(PackageSettings).Assembly.CodeBase).LocalPath);
            string path = Path.Combine(folder, FileName);
            if (!File.Exists(path))
                return parameters;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq <= 0)
                    continue;
                parameters.Add(new InstallParameter(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
            }
            return parameters;
        }

        public static string Find(List<InstallParameter> parameters, string key)
        {
            InstallParameter p = parameters.Find(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
            return p == null ? null : p.Value;
        }
    }
}
