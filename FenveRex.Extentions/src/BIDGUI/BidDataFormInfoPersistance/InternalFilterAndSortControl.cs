/*
 * Keeps the sort order, tree-path row filter and grid cell filter for a UcBidData grid, and
 * rebuilds the grid's visible rows through its temporary table. Each sort or filter fills a fresh
 * table from GetTmpTable, copies the kept rows into it, records each copy's source row in
 * _newOldRows so the link to the first row survives repeated passes, and hands the table to
 * ShowTmpTable. CollectUiData snapshots the settings, grid state and selected cell into the Tmp
 * fields. SetUiData later reapplies them in this order: tree filter, grid filter, sort, selection,
 * grid state and coloring, and then empties the snapshot. TemporaryStoreVisibleElements and
 * TemporaryRestoreSeenElements pair the same way to narrow the grid back to the elements that were
 * visible.
 */
using System;
using NordeMex.GlobalConstants;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.BIDGUI.UserControls;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.EventHandlers;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.Utilities;

namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
    public class InternalFilterAndSortControl
    {
        #region Fields

        /// <summary>
        /// Grid control whose dataGridView, treeView, temp table and _newOldRows map this class
        /// reads and rewrites.
        /// </summary>
        private UcBidData _bidData;
        /// <summary>
        /// Guard for SetData: once true, SetData returns at once. SetUiData resets it to false
        /// before it reapplies the tree filter.
        /// </summary>
        public bool DataSettingsStarted = false;
        /// <summary>
        /// Element infos of the rows visible when TemporaryStoreVisibleElements ran.
        /// TemporaryRestoreSeenElements filters to them and then clears the list.
        /// </summary>
        public List<ElementInfoCS> _seenRowsForRestore;
        /// <summary>
        /// Grid state captured by CollectUiData. It is null when capturing failed, and it is set
        /// back to null once SetUiData has restored it.
        /// </summary>
        public DataGridViewState _dgStateTmp;
        public bool _resetRowFilterGrid;
        #endregion

        #region Public properties

        public UcBidData BidData
        {
            set { _bidData = value; }
            get { return _bidData; }
        }

        #endregion

        #region ViewSettingsData

        public bool SortTreeView = true; //node sorting

        /// <summary>
        /// Field list turned into a DataView sort string by GetSortString4DataView. A default sort
        /// replaces it with the sorted list, and it is emptied when sorting throws.
        /// </summary>
        public List<String> Sort = new List<String>();
        /// <summary>
        /// Key/value pairs matched in order against tree child texts by ExpandNodes, one pair per
        /// tree level, and against row columns by CheckRowFilter.
        /// </summary>
        public List<KeyValue> RowFilter = new List<KeyValue>();
        /// <summary>
        /// Column name / value pairs. A row passes FilterByCells when each named column matches one
        /// of the values given for it.
        /// </summary>
        public List<KeyValue> RowFilterGrid = new List<KeyValue>();

        public delegate void ListOfObjectsEventHandler(object sender, ListOfObjectsEventArgs e);

        public delegate void SortDataEventHandler(object sender, BidBrowserSortDataEventArgs e);

        /// <summary>
        /// When subscribed, SetRowFilter(TreeNode) raises it with the grid control as sender.
        /// Otherwise RowFilter is emptied instead.
        /// </summary>
        public event ListOfObjectsEventHandler SetRowFilterEvent;

        /// <summary>
        /// When subscribed, it replaces the default DataView sort. The handler receives the source
        /// table, the empty temp table, the fields and the already cleared row map, and it must
        /// fill the table and the map itself.
        /// </summary>
        public event SortDataEventHandler SortDataEvent; // depend on column sorting data

        /// <summary>
        /// Selected cell position saved by CollectUiData. A value of -1 means no selection, and
        /// SetUiData resets it to -1 when it finishes.
        /// </summary>
        public int ColumnIndex = -1;

        public int RowIndex = -1;

        #endregion

        #region Tmp

        /// <summary>
        /// Snapshot lists filled by CollectUiData and consumed by SetUiData. An empty list means
        /// there is nothing of that kind to reapply.
        /// </summary>
        public List<String> _sortTmp = new List<string>();

        public List<KeyValue> _rowFilterTmp = new List<KeyValue>();

        public List<KeyValue> _rowFilterGridTmp = new List<KeyValue>();

        #endregion

        #region Constracter

        public InternalFilterAndSortControl(UcBidData ucBidData)
        {
            _bidData = ucBidData;
        }

        #endregion

        #region CollectSetData

        /// <summary>
        /// Sort and RowFilter are copied with their Clone helpers. RowFilterGrid is copied with
        /// AddRange, which copies only the item references.
        /// </summary>
        public void CollectUiData()
        {
            try
            {
                _dgStateTmp = null;
                // If capturing throws, the catch leaves null, so SetUiData skips restoring the
                // grid state.
                _dgStateTmp = new DataGridViewState(_bidData.dataGridView);
            }
            catch
            {
                _dgStateTmp = null;
            }

            _sortTmp = new List<string>();
            if (Sort != null)
            {
                _sortTmp = StringUtils.Clone(Sort);
            }

            _rowFilterTmp = new List<KeyValue>();
            if (RowFilter != null)
            {
                _rowFilterTmp = KeyValue.Clone(RowFilter);
            }

            _rowFilterGridTmp = new List<KeyValue>();
            if (RowFilterGrid != null)
            {
                _rowFilterGridTmp.AddRange(RowFilterGrid);
            }

            try
            {
                // Only the first selected cell is kept. With no selection, -1/-1 tells SetUiData
                // not to restore one.
                if (_bidData.dataGridView.SelectedCells != null && _bidData.dataGridView.SelectedCells.Count > 0)
                {
                    ColumnIndex = _bidData.dataGridView.SelectedCells[0].ColumnIndex;
                    RowIndex = _bidData.dataGridView.SelectedCells[0].RowIndex;
                }
                else
                {
                    ColumnIndex = -1;
                    RowIndex = -1;
                }
            }
            catch (Exception ex)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                DebugUtils.WriteLine(" CollectUiData() ", ex);
            }
        }

        /// <summary>
        /// Each step has its own try, so a failing step does not stop the later ones.
        /// proceedTreeAfterSelect is set true at the end even when the outer try fails.
        /// </summary>
        public void SetUiData()
        {
            try
            {
                try
                {
                    // Clearing DataSettingsStarted lets SetData run again and expand the tree
                    // along the restored RowFilter path.
                    if (_rowFilterTmp.Count > 0)
                    {
                        RowFilter = KeyValue.Clone(_rowFilterTmp);
                        DataSettingsStarted = false;
                        SetData();
                    }
                }
                catch
                {

                }

                try
                {
                    // The grid filter comes from the snapshot. When the snapshot is empty, the
                    // current RowFilterGrid is reapplied instead.
                    if (_rowFilterGridTmp.Count > 0)
                    {
                        RowFilterGrid = KeyValue.Clone(_rowFilterGridTmp);
                    }

                    if (RowFilterGrid.Count > 0)
                    {
                        FilterByCells(RowFilterGrid);
                    }
                }
                catch
                {

                }


                // Sorting runs after both filters, so it orders only the rows they kept.
                if (_sortTmp.Count > 0)
                {
                    Sort = StringUtils.Clone(_sortTmp);
                    SortDataGridView(Sort);
                }
                // The snapshot is emptied so that a later call without a new CollectUiData
                // reapplies no tree filter or sort from it.
                _sortTmp = new List<string>();

                _rowFilterTmp = new List<KeyValue>();
                _rowFilterGridTmp = new List<KeyValue>();

                if (ColumnIndex >= 0 && RowIndex >= 0)
                {
                    try
                    {
                        if (_bidData.dataGridView.Rows.Count > 0 && _bidData.dataGridView.Columns.Count > 0)
                        {
                            // A saved RowIndex of 9 with 5 rows left after filtering becomes 4,
                            // the last row. ColumnIndex is not clamped: if it is out of range, the
                            // assignment throws and the selection is skipped.
                            if (_bidData.dataGridView.Rows.Count > 0 && RowIndex > _bidData.dataGridView.Rows.Count - 1)
                            {
                                RowIndex = _bidData.dataGridView.Rows.Count - 1;
                            }
                            _bidData.dataGridView.CurrentCell = _bidData.dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                        }
                    }
                    catch (Exception)
                    {


                    }
                }

                try
                {
                    if (_dgStateTmp != null)
                    {
                        // The saved state is applied only after the rows are rebuilt and the cell
                        // is selected.
                        _dgStateTmp.RestoreState(_bidData.dataGridView);
                    }
                }
                catch
                {

                }
                _dgStateTmp = null;

                _bidData.dataGridView.Refresh();
                ColumnIndex = -1;
                RowIndex = -1;


                try
                {
                    // Colors are recomputed last because every grid row was replaced by the steps
                    // above.
                    _bidData.ColorCells();
                }
                catch (Exception)
                {


                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetUiData() ", ex);
            }

            _bidData.proceedTreeAfterSelect = true;
        }


        #endregion

        #region Sort / Filter DataGridView

        /// <summary>
        /// A copy of the map is taken before it is cleared, so each new row still points to the
        /// first source row. Example: row A was copied to B by an earlier filter (B→A); sorting
        /// copies B to C, so the map gets C→A rather than C→B.
        /// </summary>
        public void SortDataGridView(List<String> fields)
        {
            try
            {
                DataTable dt = _bidData.dataGridView.DataSource as DataTable;
                Dictionary<DataRow, DataRow> previousRows = new Dictionary<DataRow, DataRow>(_bidData._newOldRows);

                _bidData._newOldRows.Clear();

                if (dt != null)
                {
                    DataTable tmp = _bidData.GetTmpTable();

                    if (SortDataEvent == null)
                    {
                        DataView dv = dt.DefaultView;
                        dv.Sort = DataSetUtilities.GetSortString4DataView(fields);
                        Sort = fields;


                        foreach (DataRowView rowView in dv)
                        {
                            DataRow newRow = tmp.NewRow();
                            foreach (DataColumn column in dt.Columns)
                            {
                                // Columns the temp table lacks are skipped. Cells of the new row
                                // are left unset for them.
                                if (tmp.Columns.Contains(column.ColumnName))
                                {
                                    newRow[column.ColumnName] = rowView[column.ColumnName];
                                }
                            }

                            tmp.Rows.Add(newRow);
                            _bidData._newOldRows.Add(newRow, previousRows.ContainsKey(rowView.Row) ? previousRows[rowView.Row] : rowView.Row);
                        }
                    }
                    else
                    {
                        BidBrowserSortDataEventArgs args = new BidBrowserSortDataEventArgs(dt, tmp, fields, _bidData._newOldRows);

                        SortDataEvent(this, args);
                    }

                    _bidData.ShowTmpTable(tmp);
                }
            }
            catch (Exception ex)
            {
                // On failure Sort is emptied, and ShowTmpTable is not reached, so the grid keeps
                // showing its previous table.
                Sort = new List<string>();
                DebugUtils.WriteLine(" SortDataGridView(List<String> fields) ", ex);
            }
        }

        /// <summary>
        /// Keys are grid column names, and cell values are compared as strings. cellTrue holds one
        /// flag per column, so several pairs for the same column act as OR and different columns
        /// act as AND. Example: {Status=Open, Status=New, Zone=1} keeps a row with Status New and
        /// Zone 1.
        /// </summary>
        public void FilterByCells(List<KeyValue> filterData)
        {
            DataTable dt = _bidData.GetTmpTable();


            Dictionary<int, bool> cellTrue = new Dictionary<int, bool>(filterData.Count);

            foreach (DataGridViewRow dataGridViewRow in _bidData.dataGridView.Rows)
            {
                cellTrue.Clear();

                foreach (KeyValue keyValue in filterData)
                {
                    DataGridViewColumn dataGridViewColumn = _bidData.dataGridView.Columns[keyValue.Key];

                    if (!cellTrue.ContainsKey(dataGridViewColumn.Index))
                        cellTrue.Add(dataGridViewColumn.Index, false);

                    if (dataGridViewRow.Cells[dataGridViewColumn.Index].Value.ToString() == keyValue.Value)
                    {
                        cellTrue[dataGridViewColumn.Index] = true;
                    }
                }

                bool allTrue = true;
                foreach (bool b in cellTrue.Values)
                {
                    if (!b)
                    {
                        allTrue = false;
                        break;
                    }
                }

                DataRow row = ((DataRowView)dataGridViewRow.DataBoundItem).Row;
                DataRow oldrow = null;
                // Each visible row's map entry is removed, and for a kept row it is moved to the
                // new copy. Rows that are filtered out therefore leave no entry behind.
                if (_bidData._newOldRows.ContainsKey(row))
                {
                    oldrow = _bidData._newOldRows[row];
                    _bidData._newOldRows.Remove(row);
                }
                else
                {
                    oldrow = row;
                }
                if (allTrue)
                {
                    DataRow newRow = dt.NewRow();
                    foreach (DataColumn column in dt.Columns)
                    {
                        newRow[column.ColumnName] = row[column.ColumnName];
                    }

                    dt.Rows.Add(newRow);
                    _bidData._newOldRows.Add(newRow, oldrow);
                }
            }


            _bidData.ShowTmpTable(dt);
        }


        /// <summary>
        /// Works like the KeyValue overload but compares with Equals against each given cell's
        /// Value in that cell's column. The value types must therefore agree: an int 5 does not
        /// equal the string "5".
        /// </summary>
        public void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable dt = _bidData.GetTmpTable();

            Dictionary<int, bool> cellTrue = new Dictionary<int, bool>(cells.Count);

            foreach (DataGridViewRow dataGridViewRow in _bidData.dataGridView.Rows)
            {
                cellTrue.Clear();

                foreach (DataGridViewCell cell in cells)
                {
                    if (!cellTrue.ContainsKey(cell.ColumnIndex))
                        cellTrue.Add(cell.ColumnIndex, false);

                    if (dataGridViewRow.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                    {
                        cellTrue[cell.ColumnIndex] = true;
                    }
                }

                bool allTrue = true;
                foreach (bool b in cellTrue.Values)
                {
                    if (!b)
                    {
                        allTrue = false;
                        break;
                    }
                }

                DataRow row = ((DataRowView)dataGridViewRow.DataBoundItem).Row;
                DataRow oldrow = null;
                if (_bidData._newOldRows.ContainsKey(row))
                {
                    oldrow = _bidData._newOldRows[row];
                    _bidData._newOldRows.Remove(row);
                }
                else
                {
                    oldrow = row;
                }
                if (allTrue)
                {
                    DataRow newRow = dt.NewRow();
                    foreach (DataColumn column in dt.Columns)
                    {
                        newRow[column.ColumnName] = row[column.ColumnName];
                    }

                    dt.Rows.Add(newRow);
                    _bidData._newOldRows.Add(newRow, oldrow);
                }
            }

            _bidData.ShowTmpTable(dt);
        }


        /// <summary>
        /// ViewGridRows fills the fresh table from the tree root for the given elements. After the
        /// table is shown, the tree after-select handler is invoked with null event args.
        /// </summary>
        public void ShowSelectedElements(List<ElementInfoCS> elements)
        {
            if (_bidData._newOldRows != null)
            {
                _bidData._newOldRows.Clear();
            }
            else
            {
                _bidData._newOldRows = new Dictionary<DataRow, DataRow>();
            }

            DataTable dt = _bidData.GetTmpTable();

            _bidData.ViewGridRows(dt, _bidData.treeView.Nodes[0], elements);

            _bidData.ShowTmpTable(dt);

            _bidData.InvokeTreeAfterSelectEventHandler(_bidData.treeView, null);
        }

        /// <summary>
        /// Row predicate. FilterRows passes it the bound DataRow typed as object.
        /// </summary>
        public delegate bool ShowRow<T>(T x);

        /// <summary>
        /// Each visible row must have an entry in _newOldRows, because the indexer is read
        /// directly. Column copy errors are ignored, so a kept row may have some cells unset. With
        /// a null predicate, every visible row's entry is removed and an empty table is shown.
        /// </summary>
        public void FilterRows(ShowRow<Object> showRow)
        {
            DataTable dt = _bidData.GetTmpTable();


            foreach (DataGridViewRow dataGridViewRow in _bidData.dataGridView.Rows)
            {

                DataRow row = ((DataRowView)dataGridViewRow.DataBoundItem).Row;

                DataRow oldrow = _bidData._newOldRows[row];
                _bidData._newOldRows.Remove(row);

                if (showRow != null)
                {
                    bool b = showRow(row);
                    if (b)
                    {
                        DataRow newRow = dt.NewRow();
                        foreach (DataColumn column in dt.Columns)
                        {
                            try
                            {
                                newRow[column.ColumnName] = row[column.ColumnName];
                            }
                            catch
                            {

                            }
                        }

                        dt.Rows.Add(newRow);
                        _bidData._newOldRows.Add(newRow, oldrow);
                    }
                }


            }


            _bidData.ShowTmpTable(dt);
        }





        /// <summary>
        /// Building RowFilter from a tree node is left to the subscriber of SetRowFilterEvent.
        /// </summary>
        public void SetRowFilter(TreeNode node)
        {
            if (SetRowFilterEvent != null)
            {
                List<object> parent = new List<object> { node };
                ListOfObjectsEventArgs args = new ListOfObjectsEventArgs(parent);
                SetRowFilterEvent(_bidData, args);
            }
            else
            {
                RowFilter.Clear();
            }
        }

        /// <summary>
        /// Walks from the node up to the root, adding each node's Tag cast with "as" (null for
        /// other tag types). The result is leaf first and excludes the root. Example: a node two
        /// levels below the root adds its own tag, then its parent's tag, and stops at the root.
        /// </summary>
        public void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null) return;
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }


        /// <summary>
        /// Runs once until DataSettingsStarted is cleared, and only when the tree has exactly one
        /// root. If the RowFilter path is not fully found, RowFilter is replaced with an empty list
        /// and the root is selected.
        /// </summary>
        public void SetData()
        {
            if (DataSettingsStarted) return;
            DataSettingsStarted = true;

            if (_bidData.treeView.Nodes == null) return;
            if (_bidData.treeView.Nodes.Count != 1) return;
            bool allNodesFound = false;
            int i = 0;
            ExpandNodes(_bidData.treeView.Nodes[0], ref i, ref allNodesFound);

            if (!allNodesFound)
            {
                try
                {
                    RowFilter = new List<KeyValue>();
                    _bidData.treeView.SelectedNode = _bidData.treeView.Nodes[0];
                    _bidData.treeView.Focus();
                }
                catch
                {

                }
            }

        }

        /// <summary>
        /// index counts the RowFilter entries matched so far. When all of them are used up, the
        /// current node is selected. Example: with [Region=North, Site=A], the root child "North"
        /// is expanded (index 1), then its child "A" is expanded (index 2), and "A" is selected.
        /// </summary>
        private void ExpandNodes(TreeNode node, ref int index, ref bool allNodesFound)
        {
            if (RowFilter.Count <= index)
            {
                _bidData.treeView.SelectedNode = node;
                _bidData.treeView.Focus();
                return;
            }

            bool find = false;

            foreach (TreeNode child in node.Nodes)
            {
                // && binds tighter than ||. A child therefore matches on an equal text, or on the
                // translated empty caption when the entry's value is empty.
                if (child.Text == RowFilter[index].Value.ToString()
                    || child.Text == TranslationUtilities.GetMessageText("globalCaptionEmptyPlus") && String.IsNullOrEmpty(RowFilter[index].Value.ToString()))
                {
                    child.Expand();
                    index++;
                    allNodesFound = true;
                    find = true;
                    ExpandNodes(child, ref index, ref allNodesFound);
                    break;
                }
            }

            if (find && allNodesFound)
            {
                return;
            }

            // Reached when no child matched at this level, or a deeper level failed. The false
            // value propagates up, and SetData then resets to the root. An initially empty
            // RowFilter also ends here after the root is selected.
            allNodesFound = false;
        }


        #endregion

        #region

        /// <summary>
        /// When a tree filter snapshot is pending, proceedTreeAfterSelect is set false. SetUiData
        /// sets it back to true at its end.
        /// </summary>
        public void TemporaryRestoreSeenElements()
        {
            if (this._seenRowsForRestore != null && this._seenRowsForRestore.Count > 0)
            {
                this.FilterRowsByElementInfoList(this._seenRowsForRestore.ToList());

                if (_rowFilterTmp.Count > 0)
                {
                    _bidData.proceedTreeAfterSelect = false;
                }

                this._seenRowsForRestore.Clear();
            }
        }


        public void TemporaryStoreVisibleElements()
        {
            // Records the element infos of the rows the grid shows now, for
            // TemporaryRestoreSeenElements.
            this._seenRowsForRestore = Utils.BidDataUtils.GetGridViewRowsElementInfos(_bidData.dataGridView);
        }

        /// <summary>
        /// Keeps rows whose hidden element column holds an ElementInfoCS contained in the list. Any
        /// exception from the cast or from FilterRows is swallowed.
        /// </summary>
        public void FilterRowsByElementInfoList(List<ElementInfoCS> elementInfoCS)
        {
            try
            {
                this.FilterRows(a => elementInfoCS.Contains((ElementInfoCS)((DataRow)a)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid]));
            }
            catch
            {
            }

        }


        /// <summary>
        /// Turns cells into column name / value string pairs, the form used by
        /// FilterByCells(List&lt;KeyValue&gt;) and CheckRowFilter.
        /// </summary>
        public List<KeyValue> GetDictionary(List<DataGridViewCell> cells)
        {
            List<KeyValue> res = new List<KeyValue>();
            foreach (DataGridViewCell cell in cells)
            {
                res.Add(new KeyValue(cell.OwningColumn.Name, cell.Value.ToString()));
            }
            return res;
        }
        #endregion


        /// <summary>
        /// A row passes only if both RowFilter and RowFilterGrid accept it. An exception counts as
        /// a failure.
        /// </summary>
        public bool CheckRowFilter(DataRow row, DataTable dt)
        {


            try
            {
                if (!CheckRowFilter(RowFilter, dt, row))
                {
                    return false;
                }

                if (!CheckRowFilter(RowFilterGrid, dt, row))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" CheckRowFilter(DataRow row)  ", ex);
            }

            return false;
        }

        /// <summary>
        /// A null or empty list passes. A key naming a column the table lacks fails. Values are
        /// compared as strings.
        /// </summary>
        private bool CheckRowFilter(List<KeyValue> list, DataTable dt, DataRow row)
        {
            try 
            {
                if (list != null)
                {
                    foreach (KeyValue keyValue in list)
                    {
                        if (!dt.Columns.Contains(keyValue.Key))
                        {
                            return false;
                        }

                        if (row[keyValue.Key].ToString() != keyValue.Value)
                        {
                            return false;
                        }
                    }
                }

                return true;

            }

            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return false;
        }
    }



}
