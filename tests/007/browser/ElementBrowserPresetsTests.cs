using System.Data;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Controls;
using Xunit;
using static Tests.Part007.Browser.S7Host;

namespace Tests.Part007.Browser
{
    /// <summary>The element browser's saved presets (its MultiConfigurationController2 in folder BID_MEMC02).</summary>
    [Collection("WinForms")]
    public class ElementBrowserPresetsTests : System.IDisposable
    {
        private readonly string previous = Isolate();

        public void Dispose()
        {
            Restore(previous);
        }

        static string[] Presets(Form form)
        {
            var combo = Find<ComboBox>(form, "comboBoxSavedConfiguration");
            return ((DataView)combo.DataSource).Cast<DataRowView>().Select(r => System.Convert.ToString(r["Files"])).ToArray();
        }

        [Fact]
        public void APresetSavedUnderANameIsOfferedAgainNextTime()
        {
            var host = StartS7(300, 301);
            string[] first = null;
            Run(host, "ModifyElements", f =>
            {
                if (!(f is MODIFY2_TEST form)) return;
                // The name dialog opens inside the click: a timer of its own answers it.
                using (var answer = new Timer { Interval = 100 })
                {
                    answer.Tick += (s, e) =>
                    {
                        FormGetValue name = Application.OpenForms.OfType<FormGetValue>().FirstOrDefault(n => n.Visible);
                        if (name == null) return;
                        answer.Stop();
                        name.tbValue.Text = "Doors by level";
                        name.buttonOK.PerformClick();
                    };
                    answer.Start();
                    Find<Button>(form, "_buttonSaveAs").PerformClick();
                }
                first = Presets(form);
            });
            string[] second = null;
            Run(host, "ModifyElements", f =>
            {
                if (f is MODIFY2_TEST form) second = Presets(form);
            });

            Assert.Contains("Doors by level", first);
            Assert.Contains("Doors by level", second);
        }
    }
}
