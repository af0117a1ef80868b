/*
 * Builds, shows, sorts and filters the grid's temporary table, which holds copies of source rows
 * from `_dataTable`. `GetTmpTable` makes the columns. `ViewGridRows` copies the rows under a tree
 * node into the table and records each copy against its source row in `_newOldRows`.
 * `ShowTmpTable` binds the result. When `_displayDTController` is set, these steps hand their work
 * to it. Cell edits flow back to the source rows through `_newOldRows`, and every re-sort rebuilds
 * that map. Sorting, selected-cell positions, saved column widths and the tree-driven `RowFilter`
 * are kept in fields that the menu and grid event handlers share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Tallenex.Gui;
using Tallenex.Mui;
using Tallenex.Products;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Common.EventHandlers;
using FenveRex.Extentions.Common.Interfaces;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.GlobalConstants;
using NordeMex.MepUtils;
using NordeMex.Utilities;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        /// <summary>
        /// Additional methods for showing table.
        /// Each app has it's own additional methods.
        /// </summary>
        /// <param name="t">
        /// Table to show
        /// </param>
        public virtual void ShowTmpTable(DataTable t)
        {
            // Mono only: its grid binds its data source again when its handle is made (as its form shows), building
            // its columns anew and losing what is set on them below (hidden columns, header texts); a grid whose handle
            // is made before it is bound keeps them, as in .NET.
            IntPtr gridHandle = dataGridView.Handle;
            // Without a controller, the grid is rebound here directly; with one, the controller
            // receives every piece of state it needs to do the same.
            if (_displayDTController == null)
            {
                // A call made while `RefreshDataNeeded` is false only raises the flag and binds
                // nothing, so the table is shown on the next call.
                if (!RefreshDataNeeded)
                {
                    RefreshDataNeeded = true;
                    return;
                }
                // Clearing the data source before setting the new table makes the grid rebuild its
                // columns from `t`, rather than keep columns from the table shown before.
                this.dataGridView.DataSource = null;
                GC.Collect();
                this.dataGridView.DataSource = t;
                if (ParameterData != null)
                {
                    ParameterData.SetToolTips(ref dataGridView);
                }
                // Grouping columns get an opaque pale-yellow background so they stand apart from
                // the editable columns.
                foreach (string field in _groupFields)
                {
                    if (_dataTable.Columns.Contains(field))
                    {
                        this.dataGridView.Columns[field].DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(255, 255, 255, 128);
                    }
                }
                // The width handler writes into `_columnsWidths`, so it is detached while the loop
                // below enumerates that dictionary's keys; otherwise every width set here would
                // write to the dictionary during enumeration.
                dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
                foreach (string key in _columnsWidths.Keys)
                {
                    if (this.dataGridView.Columns.Contains(key))
                    {
                        // Widths the user set earlier are reapplied by column name after each
                        // rebinding; names not in the new table are skipped.
                        this.dataGridView.Columns[key].Width = _columnsWidths[key];
                    }
                }
                dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);

                if (ExtendAfterShowTable != null)
                {
                    // The grid itself is passed as the sender, so the extension works on the
                    // freshly bound columns.
                    ExtendAfterShowTable.
                        Invoke(this.dataGridView, new EventArgs());
                }
            }
            else
            {
                // The width handler is detached around the controller call for the same reason as
                // above, because the controller is handed `_columnsWidths`.
                dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
                _displayDTController.ShowTmpTable(t, RefreshDataNeeded, dataGridView,
                    _groupFields, _dataTable, ParameterData, ExtendAfterShowTable, _columnsWidths);
                dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
            }
        }

        /// <summary>
        /// Additional methods for making table.
        /// Each app has it's own additional methods.
        /// Before call ExtendMakeTable data is stored in
        /// temporary table, needed for display in BidBrowser.
        /// </summary>
        /// <returns>
        /// Temporary table, needed for BidBrowserControl
        /// </returns>
        public virtual DataTable GetTmpTable()
        {
            // The table built here has columns and no rows; `ViewGridRows` or `SortDataGridView`
            // fills it afterwards.
            if (_displayDTController == null)
            {
                DataTable tmpTable = new DataTable();
                // Grouping fields come first and are read-only. For example, with group fields
                // [Level] and visible columns [Name, Level, Width], the table gets Level
                // (read-only), then Name, then Width.
                foreach (string columnName in _groupFields)
                {
                    // Fields missing from `_dataTable` are skipped, and a duplicate field is added
                    // only once.
                    if (_dataTable.Columns.Contains(columnName) && !tmpTable.Columns.Contains(columnName))
                    {
                        tmpTable.Columns.Add(columnName,
                            _dataTable.Columns[columnName].DataType).ReadOnly = true;
                    }
                }
                // With no visible-column list, every source column that is not a grouping field is
                // added.
                if (_visibleColumns != null)
                {
                    foreach (string field in _visibleColumns)
                    {
                        // Here the name check on both tables ignores case, but the check against
                        // `_groupFields` uses the list's own comparison.
                        if (_dataTable.Columns.Contains(field,true) && 
                            !_groupFields.Contains(field) && !tmpTable.Columns.Contains(field, true))
                        {
                            // Each column keeps the data type of its source column, so copied
                            // values need no conversion.
                            tmpTable.Columns.Add(field,
                                _dataTable.Columns[field].DataType);
                        }
                    }
                }
                else
                {
                    foreach (DataColumn column in _dataTable.Columns)
                    {
                        if (!_groupFields.Contains(column.ColumnName) && !tmpTable.Columns.Contains(column.ColumnName))
                        {
                            tmpTable.Columns.Add(column.ColumnName, column.DataType);
                        }
                    }
                }
                return tmpTable;
            }
            else
            {
                return _displayDTController.GetTmpTable(_dataTable, _groupFields, _visibleColumns);
            }
        }

        /// <summary>
        /// Selecting rows in respect of selected items in treeview
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// TreeViewEventArgs
        /// </param>
        public void SelectAllRows(object sender, TreeViewEventArgs e)
        {
            // The method does nothing unless the option is on and the grid has rows.
            if (SelectAllRowsAfterTreeViewSelectionChanged && dataGridView != null && dataGridView.Rows.Count > 0)
            {
                try
                {
                    // The extra hook runs before the selection changes, and
                    // `ExtendAfterAllRowsSelected` runs after it.
                    if (SelectAllRowsAfterTreeViewSelectionChangedAdditional != null)
                    {
                        SelectAllRowsAfterTreeViewSelectionChangedAdditional(sender, e);
                    }
                    // `SelectingAllRows` is true only while `SelectAll` runs.
                    SelectingAllRows = true;
                    this.dataGridView.SelectAll();
                    SelectingAllRows = false;
                    if (ExtendAfterAllRowsSelected != null)
                    {
                        ExtendAfterAllRowsSelected(sender, e);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Additional methods for making table.
        /// Preparing rows for export to table in parameter t.
        /// </summary>
        /// <param name="t">
        /// Temporary table
        /// </param>
        /// <param name="node">
        /// Current node to collect data from 
        /// </param>
        public virtual void ViewGridRows(DataTable t, TreeNode node)
        {
            // The controller check only decides the visiting order: without a controller, a node's
            // descendants are copied before its own rows; with one, its own rows come first.
            bool viewAllRows = true;
            try
            {
                if (_displayDTController != null)
                {
                    viewAllRows = false;
                }
            }
            catch { }

            if (viewAllRows)
            {
                // This is a recursive walk, so a node collects the rows of its whole subtree, not
                // just the rows stored directly under it.
                foreach (TreeNode child in node.Nodes)
                {
                    ViewGridRows(t, child);
                }
                if (_treeRows.ContainsKey(node))
                {
                    foreach (DataRow row
                        in _treeRows[node])
                    {
                        // Source rows that have been deleted or detached are skipped, because
                        // reading their values would throw.
                        if (row.RowState != DataRowState.Deleted
                            && row.RowState != DataRowState.Detached)
                        {
                            // Only the columns of `t` are copied, so source columns the temporary
                            // table leaves out are ignored.
                            DataRow newRow = t.NewRow();
                            foreach (DataColumn c in t.Columns)
                            {
                                newRow[c.ColumnName] = row[c.ColumnName];
                            }
                            // This mapping lets `dataGridView_CellValueChanged` write edits back
                            // to the source row. A source row reached twice would give two copies,
                            // each mapped to that row.
                            _newOldRows.Add(newRow, row);
                            t.Rows.Add(newRow);
                        }
                    }
                }
            }
            else
            {
                // This is the same copy as above, done before the children are visited.
                if (_treeRows.ContainsKey(node))
                {
                    foreach (DataRow row in _treeRows[node])
                    {
                        if (row.RowState != DataRowState.Deleted
                                    && row.RowState != DataRowState.Detached)
                        {
                            DataRow newRow = t.NewRow();
                            foreach (DataColumn c in t.Columns)
                            {
                                newRow[c.ColumnName] = row[c.ColumnName];
                            }
                            _newOldRows.Add(newRow, row);
                            t.Rows.Add(newRow);
                        }
                    }
                }
                foreach (TreeNode child in node.Nodes)
                {
                    ViewGridRows(t, child);
                }
            }
        }

        /// <summary>
        /// Shows distinct values of the selected editable columns and
        /// filters the grid by the values the user picks.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// EventArgs
        /// </param>
        private void miDistinctValues_Click(object sender, EventArgs e)
        {
            // Only editable columns are offered, except the element id column, which is always left
            // out. A column with several selected cells is listed once.
            var selCols = from cell in 
                              dataGridView.SelectedCells.Cast<DataGridViewCell>()
                          where dataGridView.Columns[cell.ColumnIndex].ReadOnly == false &&
                          dataGridView.Columns[cell.ColumnIndex].Name != elementIdColumnName
                          select dataGridView.Columns[cell.ColumnIndex];
            // A column with several selected cells appears once in this set.
            IEnumerable<DataGridViewColumn>
                selectedColumns = selCols.Distinct();

            DataTable distinctDataTable = new DataTable();
            Dictionary<string, string> columnNames = new Dictionary<string, string>();
            
            // Columns are added in grid display order, and each column's header text is kept for
            // the dialog.
            foreach (DataGridViewColumn dgvc in dataGridView.Columns)
            {
                if (selectedColumns.Contains(dgvc) &&
                    !distinctDataTable.Columns.Contains(dgvc.Name, true))
                {
                    distinctDataTable.Columns.Add(dgvc.Name, dgvc.ValueType);
                    columnNames.Add(dgvc.Name, dgvc.HeaderText);
                }
            }

            // Each column is filled on its own, and values share rows by position: row i holds the
            // i-th sorted distinct value of every column. For example, A = {1, 2, 2} and B = {x}
            // give the rows (1, x) and (2, DBNull).
            foreach (DataGridViewColumn column in selectedColumns)
            {
                // Null values from the data source are left out, and the remaining values are
                // ordered before duplicates are removed.
                var dgvRows = from DataGridViewRow dgvr
                                  in dataGridView.Rows.Cast<DataGridViewRow>()
                              where !(dgvr.Cells[column.Name].Value is DBNull)
                              orderby dgvr.Cells[column.Name].Value
                              select dgvr.Cells[column.Name].Value;
                
                IEnumerable<object> distinctRows = dgvRows.Distinct();
                int i = 0;
                foreach (object o in distinctRows)
                {
                    DataRow r;
                    // A row is created only when this column has more distinct values than any
                    // column filled before it.
                    if (i < distinctDataTable.Rows.Count)
                    {
                        r = distinctDataTable.Rows[i];
                    }
                    else
                    {
                        r = distinctDataTable.NewRow();
                        distinctDataTable.Rows.Add(r);
                    }
                    r[column.Name] = o;
                    i++;
                }
            }
            
            DistinctValuesForm distinctValuesForm =
                new DistinctValuesForm(distinctDataTable, columnNames);
            // The dialog gets 120 pixels per column, but only when that width lies between 300 and
            // the control's width; otherwise its own width stands. For example, 3 columns give
            // 360.
            double formWidth = distinctDataTable.Columns.Count * 120;
            if (formWidth < this.Width && formWidth > 300)
            {
                distinctValuesForm.Width = (int) formWidth;
            }
            distinctValuesForm.ShowDialog();
            if (distinctValuesForm.DialogResult == DialogResult.OK)
            {
                List<DataGridViewCell> dataGridViewCells =
                    new List<DataGridViewCell>();
                foreach (DataGridViewCell cell
                    in distinctValuesForm.SelectedCells)
                {
                    // For each value picked in the dialog, only the first grid row holding that
                    // value is taken, and its cell stands for the value.
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (cell.Value.Equals(row.Cells[cell.OwningColumn.Name].Value))
                        {
                            dataGridViewCells.Add(row.Cells[cell.OwningColumn.Name]);
                            break;
                        }
                    }
                }
                // `RowFilterGrid` records the picked cells before the grid is filtered by them.
                RowFilterGrid = GetDictionary(dataGridViewCells);
                FilterByCells(dataGridViewCells);
            }
            // This hook runs even when the dialog is cancelled, and the grid's row count is passed
            // as the sender.
            if (ExtendAfterDistinctValuesFiltered != null)
            {
                ExtendAfterDistinctValuesFiltered(dataGridView.Rows.Count, null);
            }
        }

        private void dataGridView_DataError(object sender,
            DataGridViewDataErrorEventArgs e)
        {
        }

        private void dataGridView_CellValueChanged(object sender, 
            DataGridViewCellEventArgs e)
        {
            // A negative row index means the header, which has no bound row.
            if (e.RowIndex >= 0)
            {
                // The edited row belongs to the temporary table. Its source row is found through
                // `_newOldRows`.
                DataRow newRow = ((DataRowView) dataGridView.Rows[e.RowIndex].DataBoundItem).Row;
                if (_newOldRows.ContainsKey(newRow))
                {
                    DataRow oldRow = _newOldRows[newRow];
                    // The whole row is copied back, not just the edited cell. A column that cannot
                    // be written, such as a read-only one or one missing from the source, is
                    // skipped silently.
                    foreach (DataColumn dc in newRow.Table.Columns)
                    {
                        try
                        {
                            oldRow[dc.ColumnName] = newRow[dc.ColumnName];
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            // "Select column" is enabled only when exactly one column is selected. "Change value"
            // also needs that column to be editable and every selected cell to be writable.
            List<DataGridViewColumn> selectedColumns = GetSelectedColumns();
            menuItemChangeValue.Enabled = false;
            menuItemSelectColumn.Enabled = false;
            if (selectedColumns.Count == 1)
            {
                menuItemSelectColumn.Enabled = true;
                if (!selectedColumns[0].ReadOnly)
                {
                    menuItemChangeValue.Enabled = true;
                }
            }
            // Whether delete is allowed is worked out only when the delete item is shown.
            if (menuItemDeleteRows != null
                && menuItemDeleteRows.Visible)
            {
                ElementInfoControler.EnableElementDeleteMenu(ref menuItemDeleteRows, dataGridView, _uiApp);
            }

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Method for preparing context menu to get value after user
        /// select a cell and selects option change value. Method should be
        /// extended in children.
        /// </summary>
        /// <param name="sender">
        /// Sender object
        /// </param>
        /// <param name="e">
        /// EventArgs
        /// </param>
        public virtual void miChangeValue_Click(object sender, EventArgs e)
        {
            // A `changeValueCustom` delegate, when set, replaces the whole built-in dialog flow.
            if (changeValueCustom == null)
            {
                if (dataGridView.SelectedCells.Count > 0)
                {
                    // The dialog is seeded with the first selected cell, and its one result is
                    // written to every writable selected cell.
                    FormGetValue fgv =
                        new FormGetValue(Tallenex.Mui.Localization.GetString("menuItemChangeValue"), this.dataGridView.SelectedCells[0]);
                    fgv.ShowDialog();
                    if (fgv.DialogResult == DialogResult.OK)
                    {
                        // test on sorting
                        string sortedColumn = "";
                        List<Tuple<DataRow, string>> sortedColumnConvert
                            = new List<Tuple<DataRow, string>>();
                        // The sort state is captured before the values change and passed to the
                        // call after the change, so the two calls work as a pair around the edit.
                        IfColumnSortedBeforeChange(dataGridView, out sortedColumn,
                            out sortedColumnConvert);

                        foreach (DataGridViewCell cell
                            in dataGridView.SelectedCells)
                        {
                            if (!cell.ReadOnly)
                            {
                                cell.Value = fgv.ReturnValue;
                            }
                        }
                        // test on sorting
                        IfColumnSortedAfterChange(dataGridView, sortedColumn,
                            sortedColumnConvert);
                        buttonExport2Excel.Focus();
                    }
                }
            }
            else
            {
                changeValueCustom(dataGridView);
            }
        }

        private void ChangeFamilyTypeEPP()
        {
        }

        private void DeleteElements(ElementSet elementSetForDelete)
        {
            try
            {
                // Nothing is deleted without a non-empty set and a Revit application, and any
                // failure during deletion is swallowed.
                if (elementSetForDelete != null
                    && elementSetForDelete.Size > 0
                    && _uiApp != null)
                {
                    DocumentUtils.DeleteElement(_uiApp.ActiveUIDocument.
                        Document, elementSetForDelete);
                }
            }
            catch { }

        }

        private void BidBrowser_Load(object sender, EventArgs e)
        {
            try
            {
                // When the grid is shorter than the tree, the difference becomes the bottom margin
                // of the grouping button. For example, a tree of 400 and a grid of 370 give a
                // margin of 30.
                if (dataGridView.Height != treeView.Height && dataGridView.Height < treeView.Height)
                {
                    buttonConfigureGrouping.Margin = new Padding(buttonConfigureGrouping.Margin.Left, buttonConfigureGrouping.Margin.Top, buttonConfigureGrouping.Margin.Right, treeView.Height - dataGridView.Height);
                }
            }
            catch  { }
        }

        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Widths are stored by column name, so they survive rebinding and are reapplied by
            // `ShowTmpTable`.
            _columnsWidths[e.Column.Name] = e.Column.Width;
        }

        /// <summary>
        /// Only the reference is stored; nothing is rebuilt until the table is made or sorted
        /// again.
        /// </summary>
        public void SetDataTable(DataTable dataTable)
        {
            _dataTable = dataTable;
        }

        private void miSort_Click(object sender, EventArgs e)
        {
            BidBrowserSortControler bidBrowserSortControler = new BidBrowserSortControler(dataGridView);
            ElementFilter elementFilter = null;
            ElementFilterSelected elementFilterSelected = null;
            // `GetFilter` fills both objects from the grid's columns, and the dialog edits them in
            // place. The fields chosen are then read back from `elementFilter`.
            bidBrowserSortControler.GetFilter(out elementFilter, out elementFilterSelected);
            try
            {
                // The first selected cell's position is remembered so the cursor can return to the
                // same row and column index after sorting. That index may now hold a different
                // record.
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch
            {
                ColumnIndex = -1;
                RowIndex = -1;
            }
            FormConfgirueFilter formConfgirueSort = new FormConfgirueFilter(elementFilter, elementFilterSelected, Tallenex.Mui.Localization.GetString("message052"));
            formConfgirueSort.ShowDialog();
            if (formConfgirueSort.DialogResult == DialogResult.OK)
            {
                try
                {
                    // The chosen fields, in order, are the sort keys.
                    List<string> selectedFields = elementFilter.DeserializeSelected().Fields;
                    SortDataGridView(selectedFields);
                    if (ColumnIndex >= 0 && RowIndex >= 0)
                    {
                        try
                        {
                            dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine("miSort_Click(object sender, EventArgs e)", ex);
                }
            }
            // The saved position is cleared whether the dialog was confirmed or not.
            ColumnIndex = -1;
            RowIndex = -1;
        }

        public void SortDataGridView(List<string> fields)
        {
            try
            {
                DataTable dataTable = dataGridView.DataSource
                    as DataTable;
                // The row map is rebuilt from scratch. In the default path each new row maps to
                // the source row of the grid row it was copied from.
                var previousRows = _newOldRows.ToDictionary(p => p.Key, p => p.Value);
                _newOldRows.Clear();
                if (dataTable != null)
                {
                    // The rows are copied into a fresh, empty temporary table instead of
                    // reordering the bound one.
                    DataTable tmpTable = GetTmpTable();
                    if (PreventivSortFilterDataEvent == null)
                    {
                        DataView dataView = dataTable.DefaultView;
                        // Sorting the bound table's default view leaves the stored row order
                        // unchanged. The sorted order is realised by copying rows in view order.
                        dataView.Sort =
                            DataSetUtilities.GetSortString4DataView(fields);
                        Sort = fields;

                        foreach (DataRowView rowView in dataView)
                        {
                            DataRow newRow = tmpTable.NewRow();
                            foreach (DataColumn dc in dataTable.Columns)
                            {
                                if (tmpTable.Columns.Contains(dc.ColumnName))
                                {
                                    newRow[dc.ColumnName] = rowView[dc.ColumnName];
                                }
                            }
                            tmpTable.Rows.Add(newRow);
                            // A row that had no entry in the old map is mapped to its own copy, so
                            // later edits to it stay in the temporary table.
                            _newOldRows.Add(newRow, previousRows.ContainsKey(rowView.Row) ? previousRows[rowView.Row] : newRow);
                        }
                    }
                    else
                    {
                        // When a handler is attached, it fills `tmpTable` and the cleared
                        // `_newOldRows` itself, and the default sort is skipped.
                        BidBrowserSortDataEventArgs bidBrowserSortDataEventArgs = new BidBrowserSortDataEventArgs(dataTable, tmpTable, fields, _newOldRows);
                        PreventivSortFilterDataEvent(this, bidBrowserSortDataEventArgs);
                    }
                    ShowTmpTable(tmpTable);
                }
            }
            catch (Exception ex)
            {
                // On failure the remembered sort is emptied, and the grid keeps whatever it showed
                // before.
                Sort = new List<string>();
                DebugUtils.WriteLine(" SortDataGridView(List<String> fields) ", ex);
            }
        }

        /// <summary>
        /// Method after user select the first line in BidBrowser
        /// this method sets selection in treeview and expands treeview.
        /// </summary>
        public void SetData()
        {
            // `DataSettingsStarted` stops this from running again until `treeView_MouseClick`
            // clears it.
            if (DataSettingsStarted)
            {
                return;
            }
            DataSettingsStarted = true;
            // if it is not bidbrowser based on treeview treeview.Nodes is null
            if (treeView.Nodes == null)
            {
                return;
            }
            // TreeView must have only one item 
            if (treeView.Nodes.Count != 1)
            {
                return;
            }

            // `ExpandNodes` follows `RowFilter` one level at a time from the single root. For
            // example, a filter [A, B] expands child "A" of the root, then child "B" of "A", and
            // selects "B".
            bool allNodesFound = false;
            int index = 0;
            ExpandNodes(this.treeView.Nodes[0], ref index, ref allNodesFound);
            // If the path cannot be followed to its end, the filter is dropped and the root is
            // selected instead.
            if (!allNodesFound)
            {
                try
                {
                    RowFilter = new List<KeyValue>();
                    treeView.SelectedNode = this.treeView.Nodes[0];
                    treeView.Focus();
                }
                catch
                {
                }
            }
        }

        private void ExpandNodes(TreeNode node, ref int index, ref bool allNodesFound)
        {
            // Once every filter entry has been matched, the node reached is selected. With an
            // empty filter this is the root.
            if (RowFilter.Count <= index)
            {
                treeView.SelectedNode = node;
                treeView.Focus();
                return;
            }
            bool found = false;
            foreach (TreeNode child in node.Nodes)
            {
                // An empty filter value matches the localized caption the tree uses for empty
                // values.
                if (child.Text == RowFilter[index].Value.ToString()
                    || child.Text == TranslationUtilities.GetMessageText("globalCaptionEmptyPlus") && string.IsNullOrEmpty(RowFilter[index].Value.ToString()))
                {
                    child.Expand();
                    index++;
                    allNodesFound = true;
                    found = true;
                    // Only the first matching child is followed, and the recursion sets
                    // `allNodesFound` false if any deeper level fails.
                    ExpandNodes(child,ref index, ref allNodesFound);
                    break;
                }
            }
            // A failure at any level leaves `allNodesFound` false, even though a match at this
            // level set it true.
            if (!found || !allNodesFound)
            {
                allNodesFound = false;
            }
        }

        private void SetRowFilter(TreeNode node)
        {
            System.Windows.Forms.Form frm = this.FindForm();
            IBidBrowserForm bf = frm as IBidBrowserForm;
            // The filter is handed off in a fixed order of preference: the form itself, then the
            // form's sort-filter controller, then the event. When none of them applies, the filter
            // is just cleared.
            if (bf != null)
            {
                bf.SetRowFilter(node);
            }
            else
            {
                IBidBrowserSortFilter2 bf2 = frm as IBidBrowserSortFilter2;
                if (bf2 != null && bf2.SortFilterController != null)
                {
                    bf2.SortFilterController.SetRowFilter(this,node);
                }
                else
                {
                    if (BidBrowserSortFilterFromElementEvent != null)
                    {
                        List<object> o = new List<object>();
                        o.Add(node);
                        ListOfObjectsEventArgs listOfObjectsEventArgs
                            = new ListOfObjectsEventArgs(o);
                        BidBrowserSortFilterFromElementEvent(this,
                            listOfObjectsEventArgs);
                    }
                    else
                    {
                        RowFilter.Clear();
                    }
                }
            }
        }

        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            // Tags are collected from the given node upward, deepest first, and the top-level
            // node's tag is left out. A tag that is not a `BidBrowserTreeViewTag` is added as
            // null.
            if (node.Parent == null)
            {
                return;
            }
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }

        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            // The `sorted` flag and the saved position are used by
            // `dataGridView_ColumnHeaderMouseClick`, which acts only after this has run.
            sorted = true;
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception ex)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                DebugUtils.WriteLine(" dataGridView_Sorted(object sender, EventArgs e) ", ex);
            }
        }

        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Without a preceding sort this click does nothing. The clicked column becomes the
            // only sort key.
            if (sorted)
            {
                Sort = new List<string>();
                try
                {
                    Sort.Add(this.dataGridView.Columns[e.ColumnIndex].Name);
                    if (PreventivSortFilterDataEvent != null)
                    {
                        DataTable dataTable = dataGridView.DataSource
                    as DataTable;
                        // The map is rebuilt only when a handler takes over the sort. After a
                        // grid-only sort, the row map stays valid because the rows remain the
                        // same.
                        _newOldRows.Clear();
                        if (dataTable != null)
                        {
                            DataTable tmpTable = GetTmpTable();
                            BidBrowserSortDataEventArgs bidBrowserSortDataEventArgs = new BidBrowserSortDataEventArgs(dataTable, tmpTable, Sort, _newOldRows);
                            PreventivSortFilterDataEvent(this, bidBrowserSortDataEventArgs);
                            ShowTmpTable(bidBrowserSortDataEventArgs.Temporary);
                        }
                    }
                    // The saved cell is restored by index, then both the index and the flag are
                    // reset so the next sort starts clean.
                    SetCurrentCell();
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) ", ex);
                }
                ColumnIndex = -1;
                RowIndex = -1;
                GC.Collect();
                sorted = false;
            }
        }

        private void SetCurrentCell()
        {
            if (ColumnIndex >= 0 && RowIndex >= 0)
            {
                try
                {
                    dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                }
                catch { }
                finally
                {
                    // The saved position is cleared even when it no longer fits the grid.
                    RowIndex = -1;
                    ColumnIndex = -1;
                }
            }
        }

        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            // A click in the tree clears the guard so `SetData` can run again, and marks the grid
            // row filter for reset.
            DataSettingsStarted = false;
            _resetRowFilterGrid = true;
        }

        public void menuItemCreateAssembly_Click(object sender, EventArgs e)
        {
            string customerSupplier = "";
            // With a single row, a single cell, or all selected cells on one row, the element info
            // of every grid row is used, not just the selected one. This includes the case with
            // nothing selected, since `IsSelectedCellsOnSameRow` returns true for an empty
            // selection.
            if (dataGridView.SelectedRows.Count == 1
                                || dataGridView.SelectedCells.Count == 1
                                || IsSelectedCellsOnSameRow(dataGridView.SelectedCells))
            {
                List<ElementInfoCS> eics = new List<ElementInfoCS>();
                foreach (DataGridViewRow dgvr in dataGridView.Rows)
                {
                    // The element info is read from a hidden column, and a value that is not an
                    // `ElementInfoCS` is added as null.
                    eics.Add(dgvr.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid]
                        .Value as ElementInfoCS);
                }
                GroupByHostIdAndCreateAssemblystFromElementInfo(eics, customerSupplier);
            }
            else if (dataGridView.SelectedRows.Count > 1
                     || !IsSelectedCellsOnSameRow(dataGridView.SelectedCells))
            {
                List<ElementInfoCS> eics = new List<ElementInfoCS>();
                List<int> selectedRows = new List<int>();
                // Otherwise the fully selected rows are taken first, then the rows of selected
                // cells outside those rows.
                foreach (DataGridViewRow dgvRow in dataGridView.SelectedRows)
                {
                    eics.Add(dgvRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid]
                        .Value as ElementInfoCS);
                    selectedRows.Add(dgvRow.Index);
                }
                foreach (DataGridViewCell c in dataGridView.SelectedCells)
                {
                    if (!selectedRows.Contains(c.RowIndex))
                    {
                        eics.Add(c.OwningRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid]
                            .Value as ElementInfoCS);
                    }
                }
                GroupByHostIdAndCreateAssemblystFromElementInfo(eics, customerSupplier);
            }
        }

        private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            // `-1` marks that no cell has been seen yet. The result is true when the collection is
            // empty, or when every cell shares the first cell's row.
            int rowIndex = -1;
            foreach (DataGridViewCell c in dataGridViewSelectedCellCollection)
            {
                if (rowIndex == -1)
                {
                    rowIndex = c.RowIndex;
                }
                else
                {
                    if (c.RowIndex != rowIndex)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
