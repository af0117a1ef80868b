using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Example;

namespace Tests.Part007.Cut
{
    /// <summary>
    /// The example's host on a model of the data folder, the add-in started from its manifest. Run answers what the
    /// command asks: the file dialog gets the given file, message boxes OK (their texts kept), other forms are given to
    /// user (if any) and closed.
    /// </summary>
    public static class CutHost
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static Host Start(string model)
        {
            var host = new Host(Path.Combine(Folder, "data", model));
            host.LoadAddIns(Path.Combine(Folder, "FenveRex.Extentions.addin"));
            return host;
        }

        public static Result Run(Host host, string command, string file, List<string> messages, Action<Form> user = null)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            var seen = new HashSet<Form>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                    {
                        if (!seen.Add(form)) continue;
                        Form f = form;
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        List<Control> controls = All(form).ToList();
                        Button open = controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open");
                        Button ok = controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "OK");
                        if (text != null)
                        {
                            messages.Add((string)text.GetValue(form));
                            form.BeginInvoke((Action)(() => { if (ok != null) ok.PerformClick(); else f.Close(); }));
                        }
                        else if (open != null && file != null)
                        {
                            // The file name box (the other plain combo box is the file type filter).
                            ComboBox name = controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("*"));
                            form.BeginInvoke((Action)(() => { name.Text = file; open.PerformClick(); }));
                        }
                        else if (user != null)
                        {
                            form.BeginInvoke((Action)(() => { user(f); if (f.Visible) f.Close(); }));
                        }
                        else
                        {
                            form.BeginInvoke((Action)(() => f.Close()));
                        }
                    }
                };
                timer.Start();
                try
                {
                    string message;
                    Result result = host.Run(command, out message);
                    messages.Add(output.ToString());
                    return result;
                }
                finally
                {
                    Console.SetOut(console);
                }
            }
        }

        private static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }
    }
}
