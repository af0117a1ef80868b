/*
 * Drives the compact browser command on b1view.xml through its form, and the type-mapping command
 * once, then checks the model's selection, hidden elements, section box and parameters, or the
 * grid's Mark column. Each test starts the host with the elements to show, runs the command and
 * acts on the form inside a callback. Dialogs opened by a menu item reach the same callback, so
 * MarksAfter and the grouping test tell the browser form from its dialogs by type. The field
 * initializer and Dispose give each test its own settings folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Forms;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Browser.BrowserHost;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Browser
{
    /// <summary>
    /// The compact browser's jobs from its button (CompactBrowser), and the type-mapping dialog's isolate, on b1view.xml:
    /// walls W1 (201), W2 (202), W3 (203), door D1 (300) in W1, a 3D view (2) active; the grid's rows by level: W1, D1, W2, W3.
    /// </summary>
    [Collection("WinForms")]
    public class CompactBrowserTests : System.IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so every test gets
        /// a fresh settings folder and keeps the earlier value to put back.
        /// </summary>
        private readonly string previous = Isolate();

        public void Dispose()
        {
            Restore(previous);
        }

        // Selects the rows of the marks (Mono's grid tells of a row's selection), then clicks the menu item (if any).
        static void Click(FormModifyElementsGroupingByParametersCompact form, string item, params string[] marks)
        {
            DataGridView grid = form.elementBrowser.BidBrowser.DataGridView;
            grid.ClearSelection();
            // Rows are found by their Mark, so the selection does not depend on where a row stands
            // in the grid.
            foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && marks.Contains((string)r.Cells["Mark"].Value)))
                row.Selected = true;
            // A null item only selects rows, which is enough for the model's selection to follow
            // the grid.
            if (item != null) form.elementBrowser.BidBrowser.GridContextMenu.Items[item].PerformClick();
        }

        static string RunWith(Host host, System.Action<FormModifyElementsGroupingByParametersCompact> user)
        {
            // Run returns what the host printed while the command ran; the ShowElement test
            // searches that text.
            string printed = Run(host, "CompactBrowser", out Result result, Answer(user));
            Assert.Equal(Result.Succeeded, result);
            return printed;
        }

        // The browser on W1, D1, W2 and W3: the column's cells of the rows selected, the item clicked and its dialog
        // answered; the grid's marks after.
        static string[] MarksAfter(string item, string column, int[] rows, System.Action<Form> dialog)
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            string[] marks = null;
            Run(host, "CompactBrowser", out _, f =>
            {
                if (f is FormModifyElementsGroupingByParametersCompact form)
                {
                    DataGridView grid = form.elementBrowser.BidBrowser.DataGridView;
                    grid.ClearSelection();
                    foreach (int row in rows)
                        grid.Rows[row].Cells[column].Selected = true;
                    form.elementBrowser.BidBrowser.GridContextMenu.Items[item].PerformClick();
                    // The marks are read after the click returns, so they show the grid as the
                    // answered dialog left it.
                    marks = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells["Mark"].Value).ToArray();
                }
                else
                    dialog(f);
            });
            return marks;
        }

        static int[] Hidden(Host host)
        {
            Document doc = host.UIApplication.ActiveUIDocument.Document;
            // Only elements hidden in the active view count.
            return doc.Elements.Where(e => e.IsHidden(doc.ActiveView)).Select(e => e.Id.IntegerValue).ToArray();
        }

        static int[] Selected(Host host)
        {
            // Sorted, so the tests compare ids whatever order the selection gives them in.
            return host.UIApplication.ActiveUIDocument.Selection.GetElementIds().Select(i => i.IntegerValue).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void SelectingRowsSelectsTheirElementsInTheModel()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            RunWith(host, form => Click(form, null, "W2", "D1"));
            // Rows W2 and D1 map to wall 202 and door 300.
            Assert.Equal(new[] { 202, 300 }, Selected(host));
        }

        [Fact]
        public void IsolateHidesTheOtherElementsAndUnhideShowsThemAgain()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            int[] isolated = null, unhidden = null;
            RunWith(host, form =>
            {
                // Isolating D1 hides the three walls, including W1, which hosts it; unhiding
                // afterwards leaves nothing hidden.
                Click(form, "miIsolateSelectedElementsInActiveView", "D1");
                isolated = Hidden(host);
                Click(form, "miUnhideHiddenElements", "D1");
                unhidden = Hidden(host);
            });
            Assert.Equal(new[] { 201, 202, 203 }, isolated);
            Assert.Empty(unhidden);
        }

        [Fact]
        public void IsolateWorksInThePlanAProjectNamingNoViewOpensIn()
        {
            // browsers.xml holds doors 300 and 301; the test checks only that 301 is hidden and
            // 300 is not.
            var host = AddinHost.Start("browsers.xml", 300, 301);
            int[] isolated = null;
            RunWith(host, form =>
            {
                Click(form, "miIsolateSelectedElementsInActiveView", "D1");
                isolated = Hidden(host);
            });
            Assert.Contains(301, isolated);
            Assert.DoesNotContain(300, isolated);
        }

        [Fact]
        public void ShowElementShowsTheSelectedRowsElementsInTheHost()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            // The host prints the ids it was asked to show, here the door's 300.
            Assert.Contains("[host] show elements: 300", RunWith(host, form => Click(form, "miShowElementById", "D1")));
        }

        [Fact]
        public void TheSectionBoxSpansTheLevelsOfTheTreeNodesElements()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            Document doc = host.UIApplication.ActiveUIDocument.Document;
            var view = (View3D)doc.GetElement(new ElementId(2));
            using (var t = new Transaction(doc, "test"))
            {
                t.Start();
                // The box starts at -50 to 50 on every axis, so the 9..19 read later can only come
                // from the dynamic section box.
                view.SetSectionBox(new BoundingBoxXYZ { Min = new XYZ(-50, -50, -50), Max = new XYZ(50, 50, 50) });
                t.Commit();
            }
            string box = null;
            RunWith(host, form =>
            {
                // The dynamic box is switched on before the Level 2 node is selected, and
                // selecting the node sets the box right away.
                Find<CheckBox>(form, "checkBoxDynamicSectionBox").Checked = true;
                TreeView tree = form.elementBrowser.BidBrowser.TreeView;
                tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Level 2");
                box = view.GetSectionBox().Min.Z + ".." + view.GetSectionBox().Max.Z;
            });
            // From 1 below Level 2 to 1 below Level 3 above it.
            Assert.Equal("9..19", box);
        }

        [Fact]
        public void ThePointsBoxOnATopLevelAbove100RunsFromItsLevelUp()
        {
            // levels.xml: Level 3 (102) the top one, here raised to 150, and a 3D view (110) made active.
            var host = AddinHost.Start("levels.xml");
            Document doc = host.UIApplication.ActiveUIDocument.Document;
            var view = (View3D)doc.GetElement(new ElementId(110));
            // The 3D view 110 is made active, and the box is read back from that view after the
            // call.
            doc.ActiveView = view;
            ((Level)doc.GetElement(new ElementId(102))).Elevation = 150;
            var creator = new BidBrowserDynamicSectionBoxCreator(host.UIApplication.ActiveUIDocument);
            using (var t = new Transaction(doc, "test"))
            {
                t.Start();
                // With no elements and a null second argument, the box comes from the point at
                // height 150 and the levels alone; the call runs inside a transaction.
                creator.BoxLevelsAndPointWithSelectedElement(new List<Element>(), null, new XYZ(0, 0, 150), doc);
                t.Commit();
            }
            // From 1 below Level 3 to 99 above it.
            Assert.Equal("149..249", view.GetSectionBox().Min.Z + ".." + view.GetSectionBox().Max.Z);
        }

        [Fact]
        public void CopiedCellsArePastedFromTheSelectedCellDownInTheGridAlone()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            string[] marks = null;
            RunWith(host, form =>
            {
                DataGridView grid = form.elementBrowser.BidBrowser.DataGridView;
                grid.ClearSelection();
                // Rows 0 and 1 (W1, D1) are copied; pasting at row 2 fills rows 2 and 3 downward.
                grid.Rows[0].Cells["Mark"].Selected = grid.Rows[1].Cells["Mark"].Selected = true;
                form.elementBrowser.BidBrowser.GridContextMenu.Items["miCopy"].PerformClick();
                grid.ClearSelection();
                grid.Rows[2].Cells["Mark"].Selected = true;
                form.elementBrowser.BidBrowser.GridContextMenu.Items["miPaste"].PerformClick();
                marks = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells["Mark"].Value).ToArray();
            });
            // Rows by level: W1, D1, W2, W3; the browser writes nothing into the model.
            Assert.Equal(new[] { "W1", "D1", "W1", "D1" }, marks);
            // Wall 202 keeps W2 in the model, though its row now shows W1.
            Assert.Equal("W2", host.UIApplication.ActiveUIDocument.Document.GetElement(new ElementId(202)).LookupParameter("Mark").AsString());
        }

        [Fact]
        public void CalculateValueWritesEachSelectedRowsResultIntoItsCell()
        {
            // Rows 0 and 2 are W1 and W2; each gets its own Mark and Level joined, while D1 and W3
            // stay as they were.
            string[] marks = MarksAfter("miCalculateValue", "Mark", new[] { 0, 2 }, Answer<FenveRex.Extentions.CalculateValue.CalculateValue>(calculator =>
            {
                calculator.TextBoxParametersCalculateFormula.Text = "Mark + \"-\" + Level";
                Find<Button>(calculator, "buttonCalculateFormula").PerformClick();
            }));
            Assert.Equal(new[] { "W1-Level 1", "D1", "W2-Level 2", "W3" }, marks);
        }

        [Fact]
        public void FilterBySelectedDataKeepsTheRowsOfTheCellsValuesUntilTheFilterIsRemoved()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            int filtered = 0, all = 0;
            RunWith(host, form =>
            {
                DataGridView grid = form.elementBrowser.BidBrowser.DataGridView;
                grid.ClearSelection();
                // D1's Level cell holds Level 1, so the filter keeps every row on Level 1.
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Mark"].Value == "D1").Cells["Level"].Selected = true;
                form.elementBrowser.BidBrowser.GridContextMenu.Items["menuItemFilterBySelectedData"].PerformClick();
                filtered = Rows(grid).Count;
                form.elementBrowser.BidBrowser.GridContextMenu.Items["menuItemRemoveFilter"].PerformClick();
                all = Rows(grid).Count;
            });
            // W1 and D1 stand on Level 1.
            Assert.Equal(2, filtered);
            Assert.Equal(4, all);
        }
    
        [Fact]
        public void TheTypeMappingDialogIsolatesAndUnhidesInsideItsCommandsTransaction()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            int[] isolated = null, unhidden = null;
            // The mapping form holds its browser in bidBrowser and names its items with the
            // menuItem prefix; the isolate and the unhide happen while its command is still
            // running.
            Run(host, "ElementTypeMapping", out _, Answer<FenveRex.Extentions.MappingUtilities.Forms.MODIFY2_Mapping>(form =>
            {
                DataGridView grid = form.elementBrowser.bidBrowser.DataGridView;
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().First(r => !r.IsNewRow && (string)r.Cells["Mark"].Value == "D1").Selected = true;
                form.elementBrowser.bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].PerformClick();
                isolated = Hidden(host);
                form.elementBrowser.bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].PerformClick();
                unhidden = Hidden(host);
            }));
            Assert.Equal(new[] { 201, 202, 203 }, isolated);
            Assert.Empty(unhidden);
        }
    
        [Fact]
        public void SelectColumnSelectsTheElementsOfAllRowsInTheModel()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            RunWith(host, form =>
            {
                DataGridView grid = form.elementBrowser.BidBrowser.DataGridView;
                grid.ClearSelection();
                grid.Rows[0].Cells["Mark"].Selected = true;
                // One selected cell is enough: the item selects the elements of all four rows.
                form.elementBrowser.BidBrowser.GridContextMenu.Items["menuItemSelectColumn"].PerformClick();
            });
            Assert.Equal(new[] { 201, 202, 203, 300 }, Selected(host));
        }

        [Fact]
        public void SearchKeepsTheRowsWhoseCellBeginsWithTheText()
        {
            // With W typed, D1 is the only mark dropped.
            string[] marks = MarksAfter("menuItemSearch", "Mark", new[] { 0 }, Answer<FormGetValueComboBox>(search =>
            {
                search.tbValue.Text = "W";
                Find<Button>(search, "buttonOK").PerformClick();
            }));
            Assert.Equal(new[] { "W1", "W2", "W3" }, marks);
        }

        [Fact]
        public void ChangeValueSetsEverySelectedCellInTheGrid()
        {
            // Rows 1 and 3 are D1 and W3; only their Mark cells change.
            string[] marks = MarksAfter("menuItemChangeValue", "Mark", new[] { 1, 3 }, Answer<FormGetValue>(value =>
            {
                value.tbValue.Text = "X";
                value.buttonOK.PerformClick();
            }));
            Assert.Equal(new[] { "W1", "X", "W2", "X" }, marks);
        }
    
        [Fact]
        public void ClosingTheBrowserShowsWhatItHid()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            // The isolate and the closing happen in the same run; once the command ends, no
            // element in the view is hidden.
            RunWith(host, form => Click(form, "miIsolateSelectedElementsInActiveView", "D1"));
            Assert.Empty(Hidden(host));
        }

        [Fact]
        public void DistinctValuesKeepTheRowsOfTheValuesChosen()
        {
            string[] marks = MarksAfter("menuItemDistinctValues", "Level", new[] { 0 }, Answer<DistinctValuesForm>(values =>
            {
                DataGridView list = Find<DataGridView>(values, "dataGridView");
                list.ClearSelection();
                // Level 3 is the only value picked, so only W3, the element on that level,
                // remains.
                list.Rows.Cast<DataGridViewRow>().First(r => Equals(r.Cells["Level"].Value, "Level 3")).Cells["Level"].Selected = true;
                Find<Button>(values, "buttonApplyFilter").PerformClick();
            }));
            Assert.Equal(new[] { "W3" }, marks);
        }
    
        [Fact]
        public void GroupingByTheDocumentInsteadOfTheLevelRebuildsTheTree()
        {
            var host = AddinHost.Start("b1view.xml", 201, 202, 203, 300);
            string[] nodes = null;
            bool levelChosen = false;
            Run(host, "CompactBrowser", out _, f =>
            {
                if (f is FormModifyElementsGroupingByParametersCompact form)
                {
                    // The grouping button opens FormConfgirueFilter, which the else branch answers
                    // before the tree is read.
                    form.elementBrowser.BidBrowser.ConfigureGroupingButton.PerformClick();
                    nodes = form.elementBrowser.BidBrowser.TreeView.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                }
                else if (f is FormConfgirueFilter filter)
                {
                    var control = Field<ElementFilterControl>(filter, "elementFilter");
                    // The chosen field (Level) is listed before any group is checked; the others stand in Architectural.
                    levelChosen = Field<ListView>(control, "listViewFields").Items.Cast<ListViewItem>().Any(i => (string)i.Tag == "Level" && i.Checked);
                    // The Architectural group is checked first, and the field list is read again
                    // after that change to find the Level and Document items.
                    control.listViewGroups.Items.Cast<ListViewItem>().First(i => (string)i.Tag == "Architectural").Checked = true;
                    var fields = Field<ListView>(control, "listViewFields").Items.Cast<ListViewItem>().ToList();
                    fields.First(i => (string)i.Tag == "Level").Checked = false;
                    // With Level unchecked and Document checked, the tree's first level becomes
                    // the document's name.
                    fields.First(i => (string)i.Tag == "Document").Checked = true;
                    Field<Button>(control, "buttonOK").PerformClick();
                }
            });
            Assert.True(levelChosen);
            // The single document node is named after the model file.
            Assert.Equal(new[] { "b1view.xml" }, nodes);
        }
    
        [Fact]
        public void SortOrdersTheRowsByTheSelectedCellsColumn()
        {
            // The sort dialog is confirmed unchanged with W3's Mark cell selected, and the rows
            // come out in mark order, D1 before the walls.
            string[] marks = MarksAfter("menuItemSort", "Mark", new[] { 3 }, Answer<FormConfgirueFilter>(sort => Find<Button>(sort, "buttonOK").PerformClick()));
            Assert.Equal(new[] { "D1", "W1", "W2", "W3" }, marks);
        }
    }
}
