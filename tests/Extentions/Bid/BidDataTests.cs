/*
 * Drives the BID data form through the add-in host and checks what its edits do to the model. Run
 * selects elements (or leaves the selection), starts the BidData command, hands the FormBidData's
 * control to the user action and every other form to the dialog action, and then clicks OK. Row,
 * Ids, Select and Click find grid rows by the element stored in each row's element column and fire
 * context menu commands by name. In the tests, edits reach the model when OK ends the command; a
 * form closed without OK gives Cancelled and its deletion is undone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.BIDGUI.Forms;
using FenveRex.Extentions.BIDGUI.UserControls;
using FenveRex.Extentions.Common.Controls;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    /// <summary>
    /// The BID data form on the doors 300 (Mark D2, Level 1), 301 (D3, Level 1) and 302 (D1, Level 2) beside a wall:
    /// its tree and grid, a cell edit, and the grid's menu commands.
    /// </summary>
    [Collection("WinForms")]
    public class BidDataTests
    {
        /// <summary>
        /// Reads the mark straight from the model; gives null once the element has been deleted.
        /// </summary>
        static string Mark(Host host, int id)
        {
            Element element = host.Document.GetElement(new ElementId(id));
            return element == null ? null : element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
        }

        /// <summary>
        /// Finds a row by the element in its element column, not by position, so sorts and filters
        /// do not change which row is found; Single throws when no row or more than one matches.
        /// </summary>
        static DataGridViewRow Row(UcBidData bidData, int id)
        {
            return bidData.dataGridView.Rows.Cast<DataGridViewRow>()
                .Single(r => ((ElementInfoCS)r.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value).Element.Id.IntegerValue == id);
        }

        /// <summary>
        /// The element ids in the grid's current row order, so callers can check a sort or a
        /// filter.
        /// </summary>
        static int[] Ids(UcBidData bidData)
        {
            return bidData.dataGridView.Rows.Cast<DataGridViewRow>()
                .Select(r => ((ElementInfoCS)r.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value).Element.Id.IntegerValue).ToArray();
        }

        /// <summary>
        /// Clears first, so afterwards only the cells of the given column in the listed rows are
        /// selected.
        /// </summary>
        static void Select(UcBidData bidData, string column, params int[] ids)
        {
            bidData.dataGridView.ClearSelection();
            foreach (int id in ids)
                Row(bidData, id).Cells[column].Selected = true;
        }

        /// <summary>
        /// Depth-first walk yielding each item and then its submenu's items, so commands nested in
        /// submenus are found as well.
        /// </summary>
        static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                if (item is ToolStripMenuItem)
                    foreach (ToolStripItem child in Items(((ToolStripMenuItem)item).DropDownItems))
                        yield return child;
            }
        }

        // A command of the grid's context menu (or of one of its submenus).
        internal static void Click(UcBidData bidData, string command)
        {
            // Single throws when no item or more than one item has the name; DoEvents lets the
            // work queued by the click run before the test reads results.
            Items(bidData.CommandsController.ContextMenu.Items).Single(i => i.Name == command).PerformClick();
            Application.DoEvents();
        }

        // Opens the form on the three doors; user acts on it (dialogs it opens go to dialog), then OK.
        static Result Run(Host host, Action<UcBidData> user, Action<Form> dialog = null, List<string> messages = null)
        {
            // By default all three doors are selected.
            return Run(host, new[] { 300, 301, 302 }, user, dialog, messages);
        }

        static Result Run(Host host, int[] selected, Action<UcBidData> user, Action<Form> dialog = null, List<string> messages = null)
        {
            // With null the selection is left as the host started it, which makes the command ask
            // for categories.
            if (selected != null)
                host.UIApplication.ActiveUIDocument.Selection.SetElementIds(selected.Select(id => new ElementId(id)).ToList());
            Result result;
            // Exceptions from the user action are stored so that OK still runs and the command can
            // return; they are rethrown afterwards with the original as the inner exception.
            Exception failure = null;
            AddinHost.Run(host, "BidData", out result, form =>
            {
                var bidForm = form as FormBidData;
                if (bidForm == null)
                {
                    // Pickers, value prompts and message boxes arrive here; without a dialog
                    // action they are closed unanswered.
                    if (dialog != null) dialog(form);
                    else form.Close();
                    return;
                }
                // Lets the form finish loading its tree and grid before the user action reads
                // them.
                Application.DoEvents();
                try
                {
                    user(bidForm.bidData);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                // OK is clicked even after a failure, so the command ends and the test does not
                // hang.
                bidForm.bidData.ButtonOK.PerformClick();
            }, messages);
            if (failure != null)
                throw new Exception("The user's actions failed", failure);
            return result;
        }

        [Fact]
        public void TheDoorsOfTheChosenCategoryAreGroupedByLevelAndACellEditWritesTheMark()
        {
            var host = AddinHost.Start("biddata.xml");
            string[] levels = null;
            int rows = 0;
            bool elementShown = true;
            // Nothing selected: the category picker asks, and Doors is ticked.
            Result result = Run(host, null, bidData =>
            {
                // The level names are the children of the tree's first root node.
                levels = bidData.treeView.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                elementShown = bidData.dataGridView.Columns[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Visible;
                rows = bidData.dataGridView.Rows.Count;
                // The edit goes through the grid's editing control, so the grid's own edit
                // handling writes the value.
                DataGridViewCell cell = Row(bidData, 301).Cells["Mark"];
                bidData.dataGridView.CurrentCell = cell;
                bidData.dataGridView.BeginEdit(true);
                bidData.dataGridView.EditingControl.Text = "D33";
                bidData.dataGridView.EndEdit();
                Application.DoEvents();
            }, dialog =>
            {
                var picker = (FenveRex.Extentions.Common.Forms.FormShowData)dialog;
                // Every grouped table of the picker is visited, and only the Doors row ends up
                // ticked.
                foreach (System.Data.DataRow row in picker._groupedTabels.Values.SelectMany(t => t.Rows.Cast<System.Data.DataRow>()))
                    row["Selection"] = ((Category)row["CategoryElement"]).Name == "Doors";
                picker.buttonOK.PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(new[] { "Level 1", "Level 2" }, levels);
            Assert.Equal(3, rows);
            // The element column holds the ElementInfoCS objects that Row and Ids read, and it is
            // not shown.
            Assert.False(elementShown);
            Assert.Equal("D33", Mark(host, 301));
            // Door 300 keeps its mark, so the edit reached only the row of 301.
            Assert.Equal("D2", Mark(host, 300));
        }

        [Fact]
        public void AnAssembledDoorsRowHoldsItsAssemblysCategory()
        {
            var host = AddinHost.Start("biddata.xml");
            using (var transaction = new Transaction(host.Document, "Assembly"))
            {
                transaction.Start();
                // Door 300 is put in an assembly of the Doors category named A1; its row should
                // report that category.
                AssemblyInstance.Create(host.Document, new[] { new ElementId(300) }, new ElementId(BuiltInCategory.OST_Doors)).Name = "A1";
                transaction.Commit();
            }
            host.Document.GetElement(new ElementId(300)).AddParameter("Assembly Name", StorageType.String, "A1", BuiltInParameter.ASSEMBLY_NAME);
            object category = null;
            // The value is read from the data table behind the grid, not from a grid cell.
            Run(host, bidData => category = bidData.BidDataHolder.DT.Rows.Cast<System.Data.DataRow>()
                .Single(r => ((ElementInfoCS)r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid]).Element.Id.IntegerValue == 300)[GlobalConstantsBid.ColumnName_Assembly_Category]);
            Assert.Equal("Doors", category);
        }

        [Fact]
        public void CopiedValuesArePastedDownTheColumnAndChangeValueWritesEverySelectedRow()
        {
            var host = AddinHost.Start("biddata.xml");
            Result result = Run(host, bidData =>
            {
                // D2, D3 copied (in row order) and pasted from 301's row: 301 gets D2, 302 gets D3.
                Select(bidData, "Mark", 301, 300);
                Click(bidData, "menuItemCopy");
                Select(bidData, "Mark", 301);
                Click(bidData, "menuItemPaste");
                Select(bidData, "Mark", 300, 302);
                // Change Value opens a FormGetValue prompt, which the dialog action fills with X
                // for both selected rows.
                Click(bidData, "menuItemChangeValue");
            }, dialog =>
            {
                var getValue = (FormGetValue)dialog;
                getValue.tbValue.Text = "X";
                getValue.buttonOK.PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            // 302 got D3 from the paste, then X from Change Value; 301 keeps the pasted D2.
            Assert.Equal(new[] { "X", "D2", "X" }, new[] { Mark(host, 300), Mark(host, 301), Mark(host, 302) });
        }

        [Fact]
        public void DeleteRemovesTheSelectedRowsElementsAndCancelUndoesTheEdits()
        {
            var host = AddinHost.Start("biddata.xml");
            int[] left = null;
            Run(host, bidData =>
            {
                bidData.dataGridView.ClearSelection();
                Row(bidData, 301).Selected = true;
                // Deleting rows deletes their elements from the model as well.
                Click(bidData, "menuItemDeleteRows");
                left = Ids(bidData);
            });

            Assert.Equal(new[] { 300, 302 }, left);
            Assert.Null(host.Document.GetElement(new ElementId(301)));

            // Closed without OK, the dialog's changes are rolled back.
            Result result;
            // A second run with no dialog action; the form is closed directly rather than through
            // OK.
            AddinHost.Run(host, "BidData", out result, form =>
            {
                var bidData = ((FormBidData)form).bidData;
                Application.DoEvents();
                bidData.dataGridView.ClearSelection();
                Row(bidData, 300).Selected = true;
                Click(bidData, "menuItemDeleteRows");
                form.Close();
            });
            Assert.Equal(Result.Cancelled, result);
            // The deletion made in the cancelled run is undone, so door 300 is still in the model.
            Assert.NotNull(host.Document.GetElement(new ElementId(300)));
        }

        [Fact]
        public void ARowDeletedAfterASortStaysOutOfTheTreesRows()
        {
            var host = AddinHost.Start("biddata.xml");
            int[] shown = null;
            Run(host, bidData =>
            {
                Select(bidData, "Mark", 300);
                // Sort opens FormSortDgv, and the dialog action clicks its OK button.
                Click(bidData, "menuItemSort");
                bidData.dataGridView.ClearSelection();
                Row(bidData, 301).Selected = true;
                Click(bidData, "menuItemDeleteRows");
                // Moving from a level node back to the root refills the grid from the tree's rows;
                // the deleted 301 must not reappear.
                bidData.treeView.SelectedNode = bidData.treeView.Nodes[0].Nodes[0];
                bidData.treeView.SelectedNode = bidData.treeView.Nodes[0];
                // Ordered first, because the sort changed the row order.
                shown = Ids(bidData).OrderBy(id => id).ToArray();
            }, dialog => AddinHost.Find<Button>(dialog, "buttonOK").PerformClick());

            Assert.Equal(new[] { 300, 302 }, shown);
        }

        [Fact]
        public void DistinctValuesSortAndCellFiltersOrderAndNarrowTheRows()
        {
            var host = AddinHost.Start("biddata.xml");
            int[] sorted = null, distinct = null, byCell = null, all = null;
            Run(host, bidData =>
            {
                Select(bidData, "Mark", 300);
                Click(bidData, "menuItemSort");
                sorted = Ids(bidData);
                Select(bidData, "Level", 300);
                // Distinct values of the Level column; the dialog picks the second one, Level 2,
                // leaving only 302.
                Click(bidData, "menuItemDistinctValues");
                distinct = Ids(bidData);
                Click(bidData, "menuItemRemoveFilter");
                all = Ids(bidData);
                Select(bidData, "Level", 302);
                // Filters to rows sharing the selected cell's value, Level 2, so only 302 remains.
                Click(bidData, "menuItemFilterBySelectedData");
                byCell = Ids(bidData);
            }, dialog =>
            {
                if (dialog is FormSortDgv)
                {
                    // The selected column (Mark) comes checked: OK sorts by it.
                    AddinHost.Find<Button>(dialog, "buttonOK").PerformClick();
                    return;
                }
                // Of the distinct levels the second (Level 2) is picked.
                var grid = AddinHost.Find<DataGridView>(dialog, "dataGridView");
                grid.ClearSelection();
                grid.Rows[1].Cells[0].Selected = true;
                AddinHost.Find<Button>(dialog, "buttonApplyFilter").PerformClick();
            });

            // Sorted by Mark: 302 (D1), 300 (D2), 301 (D3).
            Assert.Equal(new[] { 302, 300, 301 }, sorted);
            Assert.Equal(new[] { 302 }, distinct);
            Assert.Equal(3, all.Length);
            Assert.Equal(new[] { 302 }, byCell);
        }

        [Fact]
        public void ASavedConfigurationIsListedAndItsNameCannotBeSavedTwice()
        {
            var host = AddinHost.Start("biddata.xml");
            // A random name, so a configuration saved by an earlier run is not already listed.
            string name = "Cfg" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var messages = new List<string>();
            List<string> listed = null;
            Run(host, bidData =>
            {
                var saveAs = bidData.Controls.Find("_buttonSaveAs", true).Cast<Button>().Single();
                // The second click offers the same name; the refusal shows exactly one message,
                // which is captured in messages.
                saveAs.PerformClick();
                saveAs.PerformClick();
                var combo = bidData.Controls.Find("comboBoxSavedConfiguration", true).Cast<ComboBox>().Single();
                listed = combo.Items.Cast<object>().Select(i => combo.GetItemText(i)).ToList();
            }, dialog =>
            {
                var getValue = (FormGetValue)dialog;
                getValue.tbValue.Text = name;
                getValue.buttonOK.PerformClick();
            }, messages);

            // The name appears once, so the second save added nothing.
            Assert.Equal(1, listed.Count(n => n == name));
            Assert.Single(messages);
        }

        [Fact]
        public void FramingMarksNameTheTwoCrossingGridsAtTheBeamsStart()
        {
            var host = AddinHost.Start("biddata.xml");
            // The start of each beam lies on two crossing grids (x 0 is "2", x 10 is "1", y 0 is "B"); one
            // selected row stands for all the beams.
            Run(host, new[] { 400, 401 }, bidData =>
            {
                Select(bidData, "Mark", 400);
                Click(bidData, "menuItemSetFramingLocationMarkStart");
            });
            // Beam 400 starts at x 0 and y 0, giving 2-B; beam 401 starts at x 10 and y 0, giving
            // 1-B. Both are written although only 400's row was selected.
            Assert.Equal(new[] { "2-B", "1-B" }, new[] { Mark(host, 400), Mark(host, 401) });
        }
    }
}
