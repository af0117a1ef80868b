using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;

namespace Tests.Part007.Browser
{
    /// <summary>
    /// The example's host on example/models/s7rest.xml; runs a button's command and acts once on each
    /// form as it shows (then closes it if still open).
    /// </summary>
    static class S7Host
    {
        // The add-in's settings files go to a folder of the test's own (XDG_CONFIG_HOME); Restore ends that.
        public static string Isolate()
        {
            string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "t007s7-" + Guid.NewGuid().ToString("N"))).FullName);
            return previous;
        }

        public static void Restore(string previous)
        {
            string folder = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
            try { Directory.Delete(folder, true); } catch { }
        }

        public static Host StartS7(params int[] selection)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var host = new Host(Path.Combine(folder, "data", "s7rest.xml"));
            host.LoadAddIns(Path.Combine(folder, "FenveRex.Extentions.addin"));
            host.UIApplication.ActiveUIDocument.Selection.SetElementIds(selection.Select(i => new ElementId(i)).ToList());
            return host;
        }

        public static Result Run(Host host, string button, Action<Form> user)
        {
            var done = new HashSet<Form>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !done.Contains(f)).ToArray())
                    {
                        done.Add(form);
                        Application.DoEvents();
                        user(form);
                        if (form.Visible) form.Close();
                    }
                };
                timer.Start();
                string message;
                return host.Run(button, out message);
            }
        }

        public static T Find<T>(Control control, string name) where T : Control
        {
            return (T)control.Controls.Find(name, true).First();
        }

        // The rows of a grid, each as its visible columns' texts.
        public static List<string> Rows(DataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => string.Join("|", grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => Convert.ToString(r.Cells[c.Index].Value)))).ToList();
        }
    }
}
