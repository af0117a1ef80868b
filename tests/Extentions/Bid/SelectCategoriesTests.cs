/*
 * Covers the SelectCategories command and its category picker. Ticking categories in the grid
 * makes their elements the selection, a helper column stays hidden, and in single selection mode
 * the current row wins over ticks. The last test calls the picker directly and answers its modal
 * dialog from a timer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using FenveRex.Extentions.BID;
using FenveRex.Extentions.Common.Forms;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Browser.BrowserHost;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class SelectCategoriesTests
    {
        static DataGridViewRow Row(FormShowData form, string category)
        {
            // Single throws if the category is missing or listed twice.
            return form.dataGrid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Category"].Value == category);
        }

        [Fact]
        public void TheTickedCategoriesElementsBecomeTheSelection()
        {
            var host = AddinHost.Start("browsers.xml");
            Run(host, "SelectCategories", out Result result, f =>
            {
                if (!(f is FormShowData form)) return;
                Row(form, "Doors").Cells["Selection"].Value = true;
                Row(form, "Walls").Cells["Selection"].Value = true;
                form.buttonOK.PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            var selected = host.UIApplication.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue).OrderBy(i => i);
            // The ids are the Doors and Walls elements of the test model, sorted so that order
            // does not matter.
            Assert.Equal(new[] { 201, 300, 301, 302 }, selected);
        }

        [Fact]
        public void ShownThePickerKeepsItsCategoryColumnHidden()
        {
            var host = AddinHost.Start("browsers.xml");
            // The flag starts true, so the assert fails if the picker form is never seen.
            bool shown = true;
            Run(host, "SelectCategories", out _, f =>
            {
                if (f is FormShowData form) shown = form.dataGrid.Columns["CategoryElement"].Visible;
            });

            Assert.False(shown);
        }

        [Fact]
        public void InSingleSelectionTheRowMadeCurrentIsTheOnlyOneTicked()
        {
            var host = AddinHost.Start("browsers.xml");
            var picker = new ModifyElementsCategories(host.UIApplication.ActiveUIDocument.Document);
            bool ok = false;
            // PromptSelectCategory blocks while its dialog is open, so a timer on the UI thread
            // polls every 100 ms for the visible form. The timer stops before answering so that
            // the answer runs only once.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<FormShowData>().FirstOrDefault(f => f.Visible);
                    if (form == null) return;
                    timer.Stop();
                    Row(form, "Doors").Cells["Selection"].Value = true;
                    // Doors is ticked but Walls is made current, and only Walls is expected back.
                    form.dataGrid.CurrentCell = Row(form, "Walls").Cells["Category"];
                    form.buttonOK.PerformClick();
                };
                timer.Start();
                ok = picker.PromptSelectCategory();
            }

            Assert.True(ok);
            Assert.Equal(new[] { "Walls" }, picker.selectedCategories.Select(c => c.Name));
        }
    }
}
