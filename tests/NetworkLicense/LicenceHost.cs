using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Example;
using Xunit;

namespace Tests.NetworkLicense
{
    [CollectionDefinition("006 licence", DisableParallelization = true)]
    public class LicenceCollection
    {
    }

    /// <summary>
    /// Runs part 006's commands by the names of their ribbon buttons, as the host example does, with a fresh application data folder and shared folder,
    /// answering their dialogs and collecting the message boxes they show.
    /// </summary>
    public abstract class LicenceHost : IDisposable
    {
        protected const string LicenceFileName = "FenveRexExtentions.lic";
        private readonly string root = Path.Combine(Path.GetTempPath(), "t006-" + Guid.NewGuid().ToString("N"));
        private readonly string previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        protected readonly string Share;
        protected readonly List<string> Messages = new List<string>();
        private readonly Host host;

        protected LicenceHost()
        {
            Share = Directory.CreateDirectory(Path.Combine(root, "share")).FullName;
            // The user's application data folder (Mono reads it from XDG_CONFIG_HOME).
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(root, "config")).FullName);
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            host = new Host(Path.Combine(folder, "data", "start.xml"));
            host.LoadAddIns(Path.Combine(folder, "FenveRex.Extentions.addin"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previousConfigHome);
            try { Directory.Delete(root, true); } catch { }
        }

        /// <summary>Runs the command of the ribbon button; answer acts on each of its own dialogs; message boxes are closed and kept.</summary>
        protected Result Run(string button, Action<Form> answer = null)
        {
            Messages.Clear();
            var seen = new HashSet<Form>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null)
                        {
                            Messages.Add((string)text.GetValue(form));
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
                string message;
                return host.Run(button, out message);
            }
        }

        protected static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        protected static void Click(Form form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }

        protected string LicenceFile
        {
            get { return Path.Combine(Share, LicenceFileName); }
        }
    }
}
