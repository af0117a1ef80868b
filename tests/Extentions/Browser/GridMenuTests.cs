/*
 * Runs the ModifyElements browser on gridmenu.xml and checks what its grid menu and buttons write:
 * into the model's parameters, into the grid's shown rows, onto the clipboard, or into an Excel
 * file. RunWith adds the named parameters as columns and refreshes the grid before the test acts.
 * It sends every other form to an answer callback, where each menu item's dialog is filled in.
 * CopyValue and CalculateValue run the same item with different selections to show that one
 * selected row stands for the whole category.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Example;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.NetworkLicense.ExtentionFunctions;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Browser.BrowserHost;
using static Tests.Extentions.Browser.ContextMenuTests;

namespace Tests.Extentions.Browser
{
    /// <summary>
    /// The element browser's grid menu and buttons (BidBrowserModify2) and its own items (ElementBrowserModify2), on
    /// gridmenu.xml: doors D1 (300), D2 (301), D3 (302) in wall W1 (201); IsAlsoInHost is Yes on D1 and D3.
    /// </summary>
    [Collection("WinForms")]
    public class GridMenuTests : IDisposable
    {
        /// <summary>
        /// A new instance per test, so each test gets its own settings folder.
        /// </summary>
        private readonly string previous = Isolate();

        public void Dispose()
        {
            // These application-wide keys are set back to null, so a value one test sets, as the
            // shared-parameter test may through InitAppDomain, does not reach the next.
            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentionsUF.ComponentDisplayName", null);
            ConfigAppDomain.SetValue("ApplicationData_ProductUF", null);
            ConfigAppDomain.SetValue("ApplicationData_SubProductUF", null);
            Restore(previous);
        }

        static string Param(Host host, int id, string name)
        {
            Parameter p = host.UIApplication.ActiveUIDocument.Document.GetElement(new ElementId(id)).LookupParameter(name);
            // String parameters are read as stored and others as their formatted value string, so
            // every result compares as text.
            return p.StorageType == StorageType.String ? p.AsString() : p.AsValueString();
        }

        // The browser with the given parameters added as columns, as a command that adds a parameter does it.
        static void RunWith(Host host, string[] columns, Action<MODIFY2_TEST> user, Action<Form> answer = null)
        {
            AddinHost.Run(host, "ModifyElements", out _, f =>
            {
                if (f is MODIFY2_TEST form)
                {
                    // The columns are added and the grid rebuilt before the user acts, so the new
                    // columns exist when their cells are selected.
                    foreach (string name in columns) form.elementBrowser.AddToSelectedParameters(name);
                    form.elementBrowser.RefreshDataHEAVY();
                    user(form);
                }
                else answer?.Invoke(f);
            });
        }

        [Fact]
        public void ChangeValueWritesTheEnteredValueIntoEachSelectedCell()
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            RunWith(host, new string[0], form => Click(form, "Mark", new[] { "D1", "D2" }, "menuItemChangeValue"), AddinHost.Answer<FormGetValue>(f =>
            {
                f.tbValue.Text = "DX";
                f.buttonOK.PerformClick();
            }));
            // D3 was not selected and keeps its own mark.
            Assert.Equal(new[] { "DX", "DX", "D3" }, new[] { 300, 301, 302 }.Select(id => Param(host, id, "Mark")));
        }

        // Copy value: the selected column's parameter gets the value of the column picked in the list, in the rows whose
        // IsAlsoInHost is Yes; one selected row stands for the whole category.
        static string[] CopyValue(string[] marks)
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            RunWith(host, new[] { "Comments", "IsAlsoInHost", "Note" }, form => Click(form, "Comments", marks, "menuItemCopyValue"), AddinHost.Answer<FenveRex.Extentions.Common.Forms.FormShowData>(f =>
            {
                f.dataGrid.ClearSelection();
                // The list shows one parameter name per row in its first cell; Note is the source
                // picked.
                f.dataGrid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "Note").Selected = true;
                f.buttonOK.PerformClick();
            }));
            return new[] { 300, 301, 302 }.Select(id => Param(host, id, "Comments")).ToArray();
        }

        [Fact]
        public void CopyValueCopiesAnotherColumnIntoTheSelectedOneWhereTheElementIsAlsoInHost()
        {
            // With D1 and D2 selected, D1 (IsAlsoInHost Yes) takes its Note n1, D2 (No) keeps
            // south and the unselected D3 keeps north. With D1 alone the whole category counts, so
            // D3 takes n3 as well.
            Assert.Equal(new[] { "n1", "south", "north" }, CopyValue(new[] { "D1", "D2" }));
            Assert.Equal(new[] { "n1", "south", "n3" }, CopyValue(new[] { "D1" }));
        }

        // Calculate value: the formula over each row's values goes into the selected column; one selected row stands for
        // the whole category.
        static string[] CalculateValue(string[] marks)
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            RunWith(host, new[] { "Comments" }, form => Click(form, "Comments", marks, "miCalculateValue"), AddinHost.Answer<FenveRex.Extentions.CalculateValue.CalculateValue>(f =>
            {
                // Mark and Comments are joined with a dash, which gives D1-north for D1.
                AddinHost.Find<TextBox>(f, "TextBoxParametersCalculateFormula").Text = "Mark + \"-\" + Comments";
                AddinHost.Find<Button>(f, "buttonCalculateFormula").PerformClick();
            }));
            return new[] { 300, 301, 302 }.Select(id => Param(host, id, "Comments")).ToArray();
        }

        [Fact]
        public void CalculateValueWritesTheFormulaOfEachRowsValues()
        {
            // Selecting D1 and D2 leaves D3 at north; D2 alone stands for the category, so D3 gets
            // D3-north as well.
            Assert.Equal(new[] { "D1-north", "D2-south", "north" }, CalculateValue(new[] { "D1", "D2" }));
            Assert.Equal(new[] { "D1-north", "D2-south", "D3-north" }, CalculateValue(new[] { "D2" }));
        }

        // With formulas turned off, the plain calculation form gets each element's own value (none where it lacks one) and writes its results.
        [Fact]
        public void ThePlainCalculationWritesEachResultWithNoValueWhereAnElementLacksTheParameter()
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            // Only door 300 gets a Zone parameter, so D2 is the element that lacks it.
            host.Document.GetElement(new ElementId(300)).AddParameter("Zone", StorageType.String, "z1");
            object[] calculated = null;
            // The flag is static and shared by all tests, so the finally block sets it back even
            // when the run fails.
            MultiConfigurationController2.includeFormulasForCalculatingValue = false;
            try
            {
                RunWith(host, new[] { "Comments" }, form => Click(form, "Comments", new[] { "D1", "D2" }, "miCalculateValue"), AddinHost.Answer<FenveRex.Extentions.CalculateValue.CalculateValue>(f =>
                {
                    AddinHost.Find<TextBox>(f, "TextBoxParametersCalculateFormula").Text = "Mark + \"-\" + Zone";
                    AddinHost.Find<Button>(f, "buttonCalculateFormula").PerformClick();
                    calculated = f.SelectedCalculatedValues.ToArray();
                }));
            }
            finally
            {
                MultiConfigurationController2.includeFormulasForCalculatingValue = true;
            }
            // D2 has no Zone, and its missing value adds nothing to the text, giving D2-; D3 was
            // not selected and keeps north.
            Assert.Equal(new object[] { "D1-z1", "D2-" }, calculated);
            Assert.Equal(new[] { "D1-z1", "D2-", "north" }, new[] { 300, 301, 302 }.Select(id => Param(host, id, "Comments")));
        }

        [Fact]
        public void ANewSharedParameterIsBoundToTheSelectedCategoryAndShownAsAColumn()
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            string[] columns = null;
            // The group of the new parameter: the component's name, as the licence's start sets it.
            ConfigAppDomain.InitAppDomain("en", "FenveRex", "Extentions", "", "Extentions");
            AddinHost.Run(host, "ModifyElements", out _, f =>
            {
                if (f is FenveRex.Extentions.Forms.FormAddSharedParameter add)
                {
                    // The add dialog gets a name, the Text type and instance binding, then is
                    // confirmed.
                    AddinHost.Find<TextBox>(add, "textBoxName").Text = "Fire rating";
                    var type = AddinHost.Find<ComboBox>(add, "comboBoxParameterType");
                    type.SelectedItem = type.Items.Cast<object>().First(i => i.ToString() == "Text");
                    AddinHost.Find<CheckBox>(add, "checkBoxInstanse").Checked = true;
                    AddinHost.Find<Button>(add, "buttonOk").PerformClick();
                }
                // The add dialog and every other non-browser form stop here; only the browser form
                // goes on to the click.
                if (!(f is MODIFY2_TEST form)) return;
                // D1 is selected, so the new parameter is bound to its category, and the check
                // below expects it on all three doors, not just D1.
                Click(form, "Mark", new[] { "D1" }, "menuItemCreateSharedParameters");
                columns = form.elementBrowser.bidBrowser.DataGridView.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray();
            });
            Assert.Contains("Fire rating", columns);
            Assert.All(new[] { 300, 301, 302 }, id => Assert.NotNull(host.UIApplication.ActiveUIDocument.Document.GetElement(new ElementId(id)).LookupParameter("Fire rating")));
        }

        static string[] Marks(MODIFY2_TEST form)
        {
            // The new-row placeholder is skipped; the marks come in the grid's shown order.
            return form.elementBrowser.bidBrowser.DataGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells["Mark"].Value).ToArray();
        }

        // Cells of one column are alternatives, cells of several columns must all match; select column takes the shown rows.
        [Fact]
        public void FilterBySelectedDataKeepsRowsMatchingEachColumnAndRemoveFilterShowsAllAgain()
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            string[] oneColumn = null, removed = null, twoColumns = null;
            int selected = 0;
            RunWith(host, new[] { "Comments" }, form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.DataGridView;
                // D1's Comments is north, which D3 shares, so the filter keeps D1 and D3.
                Click(form, "Comments", new[] { "D1" }, "menuItemFilterBySelectedData");
                oneColumn = Marks(form);
                Click(form, "Comments", new[] { "D1" }, "menuItemSelectColumn");
                // Only the two shown rows are selected, not D2, which the filter hides.
                selected = grid.SelectedCells.Count;
                Click(form, "Mark", new[] { "D1" }, "menuItemRemoveFilter");
                removed = Marks(form);
                grid.ClearSelection();
                foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(r => (string)r.Cells["Mark"].Value != "D3"))
                    row.Cells["Mark"].Selected = true;
                // The Mark cells of D1 and D2 are alternatives, and D1's Comments, north, must
                // also match; D2's Comments is south, so only D1 is left.
                grid.Rows[0].Cells["Comments"].Selected = true;
                ((ToolStripMenuItem)form.elementBrowser.bidBrowser.GridContextMenu.Items["menuItemFilterBySelectedData"]).PerformClick();
                twoColumns = Marks(form);
            });
            Assert.Equal(new[] { "D1", "D3" }, oneColumn);
            Assert.Equal(2, selected);
            Assert.Equal(new[] { "D1", "D2", "D3" }, removed);
            Assert.Equal(new[] { "D1" }, twoColumns);
        }

        [Fact]
        public void DistinctValuesOffersEachValueOnceAndFiltersByThePickedOne()
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            string[] offered = null, rows = null;
            RunWith(host, new[] { "Comments" }, form =>
            {
                Click(form, "Comments", new[] { "D1", "D2", "D3" }, "menuItemDistinctValues");
                rows = Marks(form);
            }, AddinHost.Answer<DistinctValuesForm>(f =>
            {
                var values = AddinHost.Find<DataGridView>(f, "dataGridView");
                // The three rows hold north, south and north, but each value is offered once.
                offered = values.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Convert.ToString(r.Cells[0].Value)).ToArray();
                values.ClearSelection();
                // Picking south keeps only D2.
                values.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "south").Cells[0].Selected = true;
                AddinHost.Find<Button>(f, "buttonApplyFilter").PerformClick();
            }));
            Assert.Equal(new[] { "north", "south" }, offered);
            Assert.Equal(new[] { "D2" }, rows);
        }

        // The tree groups the rows by the chosen fields, one level each; a node shows its rows alone.
        [Fact]
        public void ConfiguredGroupingBuildsTheTreeAndANodeFiltersTheGrid()
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            string[] levels = null, marks = null, rows = null;
            RunWith(host, new string[0], form =>
            {
                var browser = form.elementBrowser.bidBrowser;
                // This click opens the grouping dialog, which is answered before the tree is read.
                browser.ConfigureGroupingButton.PerformClick();
                var tree = AddinHost.Field<TreeView>(browser, "treeView");
                // Nodes[0] is the root; its children are the levels, and their children the marks.
                TreeNode level = tree.Nodes[0].Nodes[0];
                levels = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                marks = level.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                // Selecting the D2 node narrows the grid to D2's row.
                tree.SelectedNode = level.Nodes.Cast<TreeNode>().Single(n => n.Text == "D2");
                rows = Marks(form);
            }, AddinHost.Answer<FenveRex.Extentions.Forms.FormConfgirueFilterModify2>(f =>
            {
                // Level is chosen already; Mark is added below it.
                AddinHost.Find<ListView>(f, "listViewFields").Items.Cast<ListViewItem>().Single(i => (string)i.Tag == "Mark").Checked = true;
                AddinHost.Find<Button>(f, "buttonOK").PerformClick();
            }));
            Assert.Equal(new[] { "Level 1" }, levels);
            Assert.Equal(new[] { "D1", "D2", "D3" }, marks);
            Assert.Equal(new[] { "D2" }, rows);
        }

        [Fact]
        public void CopyToClipboardPutsTheSelectedCellsTextOnTheClipboard()
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            string text = null;
            RunWith(host, new string[0], form =>
            {
                Click(form, "Mark", new[] { "D1", "D2" }, "menuItemCopyToClipboard");
                // The clipboard is read while the browser is still open.
                text = Clipboard.GetText();
            });
            // Lines are split on both CR and LF, so either line-break style passes.
            Assert.Equal(new[] { "D1", "D2" }, text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void ExportToExcelWritesTheShownColumnsAndRows()
        {
            var host = AddinHost.Start("gridmenu.xml", 300, 301, 302);
            // A unique temporary path, deleted in the finally block whatever the assertions find.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "t007grid-" + Guid.NewGuid().ToString("N") + ".xlsx");
            // The Export button's save dialog is answered by AddinHost.Open with this file.
            RunWith(host, new[] { "Comments" }, form => AddinHost.Find<Button>(form, "buttonExport2Excel").PerformClick(), AddinHost.Open(file, "Save"));
            try
            {
                using (var package = new OfficeOpenXml.ExcelPackage(new System.IO.FileInfo(file)))
                {
                    // Cells count from 1, so row 1 holds the headers and rows 2 to 4 the doors D1,
                    // D2 and D3.
                    var sheet = package.Workbook.Worksheets[1];
                    // The headers as the grid shows them (Localization gives the keys of the built-in columns).
                    Assert.Equal(new[] { "globalCaptionLevel", "globalCaptionMark", "Comments", "" }, Enumerable.Range(1, 4).Select(c => sheet.Cells[1, c].Text));
                    // Column 2 is Mark; cell (3, 3) is D2's Comments, south.
                    Assert.Equal(new[] { "D1", "D2", "D3" }, Enumerable.Range(2, 3).Select(r => sheet.Cells[r, 2].Text));
                    Assert.Equal("south", sheet.Cells[3, 3].Text);
                }
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }
    }
}
