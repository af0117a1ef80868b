using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using Xunit;

namespace Tests.Extentions.Common
{
    [CollectionDefinition("007 tools", DisableParallelization = true)]
    public class ToolsCollection
    {
    }

    /// <summary>
    /// Starts the add-in in the host example on a model of tests/data and runs a command by its button name, capturing
    /// what it prints. Each form is answered once as it shows: message boxes by the button of text box (else closed),
    /// their texts kept; the others are given to answer (if any), then closed if still open.
    /// </summary>
    public static class AddinHost
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static Host Start(string model, params int[] selection)
        {
            var host = new Host(Path.Combine(Folder, "data", model));
            host.LoadAddIns(Path.Combine(Folder, "FenveRex.Extentions.addin"));
            host.UIApplication.ActiveUIDocument.Selection.SetElementIds(selection.Select(i => new ElementId(i)).ToList());
            return host;
        }

        public static string Run(Host host, string button, out Result result, Action<Form> answer = null, List<string> messages = null, string box = null)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            var seen = new HashSet<Form>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && seen.Add(f)).ToArray())
                    {
                        Form f = form;
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null)
                        {
                            messages?.Add((string)text.GetValue(form));
                            // Mono's message box tells its buttons apart by their texts (Yes, No, OK, ...).
                            Button yes = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == box);
                            form.BeginInvoke((Action)(() => { if (yes != null) yes.PerformClick(); else f.Close(); }));
                        }
                        else
                            form.BeginInvoke((Action)(() =>
                            {
                                // A failing answer still closes its form (else the command waits on it for ever).
                                try { answer?.Invoke(f); }
                                finally { if (f.Visible) f.Close(); }
                            }));
                    }
                };
                timer.Start();
                try
                {
                    string message;
                    result = host.Run(button, out message);
                }
                finally
                {
                    Console.SetOut(console);
                }
            }
            return output.ToString();
        }

        /// <summary>Runs a command that must succeed; returns what it printed.</summary>
        public static string Run(Host host, string button)
        {
            string output = Run(host, button, out Result result);
            Assert.Equal(Result.Succeeded, result);
            return output;
        }

        /// <summary>An answer that gives a file dialog (Mono's) the file and opens (or saves) it.</summary>
        public static Action<Form> Open(string file, string button = "Open")
        {
            return f =>
            {
                // The file name box: the other plain combo box is the file type filter (its items, filled before the
                // dialog shows, name patterns; its text may still be empty).
                All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && !c.Items.Cast<object>().Any(i => i.ToString().Contains("*"))).Text = file;
                All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
            };
        }

        static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>An answer that acts on the forms of type T alone.</summary>
        public static Action<Form> Answer<T>(Action<T> user) where T : Form
        {
            return f => { if (f is T) user((T)f); };
        }

        public static T Find<T>(Control control, string name) where T : Control
        {
            return (T)control.Controls.Find(name, true).First();
        }

        // A control of a form by its field (internal to the add-in; names repeat in its user controls).
        public static T Field<T>(object form, string name)
        {
            for (Type type = form.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(form);
            }
        }
    }
}
