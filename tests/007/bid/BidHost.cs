using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Example;

namespace Tests.Part007.Bid
{
    /// <summary>
    /// Starts the add-in in the host example on a model of tests/data and runs a command by its button name,
    /// capturing what it prints; its forms are answered by answer (or closed), its message boxes closed and kept.
    /// </summary>
    public static class BidHost
    {
        public static Host Start(string model)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var host = new Host(Path.Combine(folder, "data", model));
            host.LoadAddIns(Path.Combine(folder, "FenveRex.Extentions.addin"));
            return host;
        }

        public static string Run(Host host, string command, out Result result, Action<Form> answer = null, List<string> messages = null)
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
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null)
                        {
                            if (messages != null) messages.Add((string)text.GetValue(form));
                            form.Close();
                        }
                        else if (seen.Add(form))
                        {
                            Form f = form;
                            form.BeginInvoke((Action)(() => { if (answer != null) answer(f); else f.Close(); }));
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

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }
    }
}
