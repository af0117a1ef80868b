using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Tests.Extentions.Browser
{
    /// <summary>Settings isolated per test and grid rows, for the tests on browsers.xml (the host: Common.AddinHost).</summary>
    static class BrowserHost
    {
        // The add-in's settings files go to a folder of the test's own (XDG_CONFIG_HOME); Restore ends that.
        public static string Isolate()
        {
            string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "t007browser-" + Guid.NewGuid().ToString("N"))).FullName);
            return previous;
        }

        public static void Restore(string previous)
        {
            string folder = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
            try { Directory.Delete(folder, true); } catch { }
        }

        // The rows of a grid, each as its visible columns' texts.
        public static List<string> Rows(DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => string.Join("|", grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => Convert.ToString(r.Cells[c.Index].Value)))).ToList();
        }
    }
}
