using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Example;

namespace Tests.Part007.Openings
{
    /// <summary>
    /// Starts the add-in in the host example on a model of tests/data and runs a command by its button
    /// name, capturing what it prints; its message boxes are answered with the given button (their texts
    /// kept), its other forms closed.
    /// </summary>
    public static class OpeningsHost
    {
        public static Host Start(string model)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var host = new Host(Path.Combine(folder, "data", model));
            host.LoadAddIns(Path.Combine(folder, "FenveRex.Extentions.addin"));
            return host;
        }

        public static string Run(Host host, string command, out Result result, DialogResult answer, List<string> messages)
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
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        Form f = form;
                        if (text != null)
                        {
                            messages.Add((string)text.GetValue(form));
                            // Mono's message box tells its buttons apart by their texts (Yes, No, ...).
                            Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer.ToString());
                            form.BeginInvoke((Action)(() => { if (button != null) button.PerformClick(); else f.Close(); }));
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
                    result = host.Run(command, out message);
                }
                finally
                {
                    Console.SetOut(console);
                }
            }
            return output.ToString();
        }
    }
}
