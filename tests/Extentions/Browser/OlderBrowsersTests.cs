/*
 * Tests the older element browsers on the browsers.xml model, mostly by starting the add-in host
 * and running a command by its button name. The callback passed to Run sees each form as it shows,
 * records what the grids hold and may click or resize, and Run closes the form afterwards. The
 * test then checks the command's result and the recorded values. Each test isolates the add-in's
 * settings and restores them on Dispose.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.UValue;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Browser.BrowserHost;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Browser
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, so these forms never share the
    /// message loop with other WinForms tests.
    /// </summary>
    [Collection("WinForms")]
    public class OlderBrowsersTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Isolate runs before every test and Dispose
        /// hands its value back to Restore.
        /// </summary>
        private readonly string previous = Isolate();

        public void Dispose()
        {
            Restore(previous);
        }

        [Fact]
        public void TheCompactBrowserShowsTheSelectionAndKeepsItsSize()
        {
            var host = AddinHost.Start("browsers.xml", 300, 301);
            // The value starts at -1 so the count check fails if the compact form never shows.
            int rows = -1;
            Run(host, "CompactBrowser", out Result result, f =>
            {
                // The callback gets every form the command shows, so forms of other types are
                // skipped here.
                if (!(f is FormModifyElementsGroupingByParametersCompact form)) return;
                rows = Rows(form.elementBrowser.BidBrowser.DataGridView).Count;
                // The size is set before Run closes the form; the file check below and the second
                // run both depend on it being saved.
                form.Size = new Size(640, 420);
            });
            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(2, rows);
            Assert.Contains("<Width>640</Width>", File.ReadAllText(ApplicationData.GetFilePath("FormSettingsManager.xml")));

            Size reopened = Size.Empty;
            // The same host runs the command again, so the reopened form must come back at the
            // saved 640 x 420.
            Run(host, "CompactBrowser", out _, f => reopened = f.Size);
            Assert.Equal(new Size(640, 420), reopened);
        }

        [Fact]
        public void TheUValueBrowserTintsTheWallTypesPlacedInTheModel()
        {
            var host = AddinHost.Start("browsers.xml");
            string[] tinted = null;
            int rows = 0;
            Run(host, "UValueBrowser", out Result result, f =>
            {
                if (f is SelectCategoryModify2)
                {
                    var list = Find<CheckedListBox>(f, "checkedListBoxCategories");
                    list.SetItemChecked(list.Items.IndexOf("Walls"), true);
                    Find<Button>(f, "buttonOK").PerformClick();
                }
                else if (f is ModifyForm)
                {
                    DataGridView grid = f.Controls.Find("dataGridView", true).OfType<DataGridView>().First();
                    rows = Rows(grid).Count;
                    // A row counts as tinted when any of its cells has exactly this ARGB
                    // background; its index maps it to the matching Rows entry.
                    tinted = grid.Rows.Cast<DataGridViewRow>().Where(r => r.Cells.Cast<DataGridViewCell>().Any(c => c.Style.BackColor == Color.FromArgb(255, 220, 231, 163)))
                        .Select(r => Rows(grid)[r.Index]).ToArray();
                }
            });
            Assert.Equal(Result.Cancelled, result);
            Assert.Equal(2, rows);
            Assert.Single(tinted);
            Assert.Equal("Walls|Basic Wall|Generic - 200 mm", tinted[0]);
        }

        [Fact]
        public void TheUValueBrowserWithAPredefinedCategoryOffersAndChecksThatCategoryAlone()
        {
            var host = AddinHost.Start("browsers.xml");
            var documents = new List<Document> { host.Document };
            var types = new List<ElementInfoCS>();
            var selected = new HashSet<ElementInfoCS>();
            var form = new ModifyForm(host.UIApplication, documents, types, selected, "UValue_SelectedParameters.xml");
            string[] offered = null;
            int rows = 0;
            // ShowDialog blocks, so a timer firing on the dialog's message loop drives the forms
            // every 100 ms.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray())
                    {
                        if (f is SelectCategoryModify2)
                        {
                            var list = Find<CheckedListBox>(f, "checkedListBoxCategories");
                            // A "+" suffix marks each item that is already checked when the dialog
                            // opens.
                            offered = list.Items.Cast<string>().Select(i => i + (list.CheckedItems.Contains(i) ? "+" : "")).ToArray();
                            Find<Button>(f, "buttonOK").PerformClick();
                        }
                        else if (f is ModifyForm)
                        {
                            rows = Rows(f.Controls.Find("dataGridView", true).OfType<DataGridView>().First()).Count;
                            // Closing the ModifyForm ends ShowDialog, so the assertions can run.
                            f.Close();
                        }
                    }
                };
                timer.Start();
                form.ShowDialog(host.UIApplication, documents, types, selected, BuiltInCategory.OST_Walls);
            }

            // Only Walls, checked as it opens, so OK alone shows the wall types.
            Assert.Equal(new[] { "Walls+" }, offered);
            Assert.Equal(2, rows);
        }
    }
}
