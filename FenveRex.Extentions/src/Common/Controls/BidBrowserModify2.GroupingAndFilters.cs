/*
 * Groups, filters and finds the browser's element rows. Grouping names picked in the filter dialog
 * become ElementFieldGroups flags, and those flags decide which extra element data
 * FillMoreElementInfoIfNeeded loads into _dataTable. UpdateTree turns _dataTable into a tree whose
 * leaf nodes map to rows through _treeRows, and selecting a node rebuilds the grid. The cell
 * filters copy the visible rows into a temporary table shown in the grid, while _newOldRows links
 * each shown copy back to its source row across stacked filters. buttonConfigureGrouping_Click
 * saves sort, filters and the current cell with CollectUiData before rebuilding the tree, then
 * restores them with SetUiData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;
using DataSetUtilities = FenveRex.Extentions.Utilities.DataSetUtilities;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.Utilities;
using System.Data;
using System.Xml.Serialization;
using FenveRex.Extentions.Common.Interfaces;
using FenveRex.Extentions.Forms;
using NordeMex.Global;
using Tallenex.Mui;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Common.Controls.Modify3.Interfaces;
using Autodesk.Revit.UI.Events;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class BidBrowserModify2 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Returns only the grouping categories that the controller's current selection holds but
        /// _filterSelected lacks; _filterSelected is the selection saved at the last configure. See
        /// GetNewlyAddedGroups.
        /// </summary>
        public ElementFieldGroups GetSelectedGrouping()
        {
            ElementFilterSelected elemFilterSelected;
            ElementFilter elemFilter;
            _controler.GetFilter(out elemFilter, out elemFilterSelected);
            return GetNewlyAddedGroups(elemFilterSelected.Groups);
        }
        /// <summary>
        /// Returns the flags for every known grouping category in the controller's current
        /// selection, whether or not it was chosen before.
        /// </summary>
        public ElementFieldGroups GetSelectedGroups()
        {
            ElementFilterSelected elemFilterSelected;
            ElementFilter elemFilter;
            _controler.GetFilter(out elemFilter, out elemFilterSelected);
            return GetAllGroups(elemFilterSelected.Groups);
        }

        /// <summary>
        /// After a new column was added in the grouping(_groupFields) 
        /// and the tree has been updated
        /// add more fields to _dataTable until the newly added column does not find missing content  
        /// </summary>
        public void FillMoreElementInfoIfNeeded(object sender, EventArgs e)
        {
            ElementFilterSelected elemFilterSelected;
            ElementFilter elemFilter;
            // The filter is read into locals, so the field _filterSelected still holds the
            // previous selection and GetNewlyAddedGroups can compare the two. Nothing is refilled
            // when no new category appears.
            _controler.GetFilter(out elemFilter, out elemFilterSelected);
            ElementFieldGroups res = GetNewlyAddedGroups(elemFilterSelected.Groups);
            if (res != ElementFieldGroups.None)
            {
                // The parameter collections start empty and are passed to RefillDataTable together
                // with res, the field groups to add. The returned table replaces _dataTable before
                // the tree is rebuilt from it.
                ElementsToDataTable elDtI = new ElementsToDataTable(false);
                Dictionary<String, ParameterInfo> paramsToBeFilled = new Dictionary<String, ParameterInfo>();
                HashSet<String> distinctParamNames = new HashSet<String>();
                Dictionary<String, ParameterInfo> distinctParameters = new Dictionary<string, ParameterInfo>(paramsToBeFilled);
                _dataTable = elDtI.RefillDataTable(_elements, distinctParamNames, ref paramsToBeFilled, ref distinctParameters, _allDocuments, true, _dataTable, res, _allDocuments);
                UpdateTree();
            }
        }
        /// <summary>
        /// Maps grouping names to ElementFieldGroups flags, counting only names not already in
        /// _filterSelected.Groups. For example, groupList {Common, Host} against saved {Common}
        /// yields Host. Names that match no category constant are ignored, and an empty list or one
        /// with no new name gives None.
        /// </summary>
        public ElementFieldGroups GetNewlyAddedGroups(List<string> groupList)
        {
            ElementFieldGroups res = ElementFieldGroups.None;
            foreach (var item in groupList)
            {
                if (!_filterSelected.Groups.Contains(item))
                {
                    if (item == GlobalConstantsBid.GroupingCategory_Architectural)
                    {
                        res |= ElementFieldGroups.Architectural;
                    }
                    if (item == GlobalConstantsBid.GroupingCategory_Common)
                    {
                        res |= ElementFieldGroups.Common;
                    }
                    if (item == GlobalConstantsBid.GroupingCategory_Host)
                    {
                        res |= ElementFieldGroups.Host;
                    }
                    if (item == GlobalConstantsBid.GroupingCategory_Mechanical)
                    {
                        res |= ElementFieldGroups.Mechanical;
                    }
                    if (item == GlobalConstantsBid.GroupingCategory_Costs)
                    {
                        res |= ElementFieldGroups.QuantitiesAndCosts;
                    }
                    if (item == GlobalConstantsBid.GroupingCategory_Assembly)
                    {
                        res |= ElementFieldGroups.Assembly;
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Same mapping as GetNewlyAddedGroups without the comparison, so {Common, Host} yields
        /// Common | Host. A duplicate name just sets the same bit again.
        /// </summary>
        public ElementFieldGroups GetAllGroups(List<string> groupList)
        {
            ElementFieldGroups res = ElementFieldGroups.None;
            foreach (var item in groupList)
            {
                if (item == GlobalConstantsBid.GroupingCategory_Architectural)
                {
                    res |= ElementFieldGroups.Architectural;
                }
                if (item == GlobalConstantsBid.GroupingCategory_Common)
                {
                    res |= ElementFieldGroups.Common;
                }
                if (item == GlobalConstantsBid.GroupingCategory_Host)
                {
                    res |= ElementFieldGroups.Host;
                }
                if (item == GlobalConstantsBid.GroupingCategory_Mechanical)
                {
                    res |= ElementFieldGroups.Mechanical;
                }
                if (item == GlobalConstantsBid.GroupingCategory_Costs)
                {
                    res |= ElementFieldGroups.QuantitiesAndCosts;
                }
                if (item == GlobalConstantsBid.GroupingCategory_Assembly)
                {
                    res |= ElementFieldGroups.Assembly;
                }
            }
            return res;
        }
        /// <summary>
        /// Configure the Tree Order - DEV only
        /// </summary>        
        protected virtual void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            // Order matters here. The fields _filter and _filterSelected are refreshed from the
            // controller before the dialog edits them. On OK, the UI state is saved before
            // UpdateTree and restored after it, because rebuilding the tree can reselect the root
            // and refill the grid.
            if (BeforeConfigure != null) BeforeConfigure(sender, e);
            // Stays false when the dialog is cancelled, so listeners can tell whether a new
            // grouping was applied.
            ConfigureGroupingOK = false;
            _controler.GetFilter(out _filter, out _filterSelected);
            // The dialog receives the clicked button's text along with both filter objects.
            FenveRex.Extentions.Forms.FormConfgirueFilterModify2 f1 = new FenveRex.Extentions.Forms.FormConfgirueFilterModify2(_filter, _filterSelected, ((Button)sender).Text);
            f1.ShowDialog();
            if (f1.DialogResult == DialogResult.OK)
            {
                CollectUiData();
                // The order of these fields defines the tree levels, outermost first, because
                // UpdateTree nests one node level per field in list order.
                _groupFields = _filter.DeserializeSelected().Fields;
                UpdateTree();
                ConfigureGroupingOK = true;
                if (AfterConfigure != null) AfterConfigure(sender, e);
                // This event receives _dataTable in the sender slot rather than the button.
                if (AfterConfigureQuantity != null) AfterConfigureQuantity(_dataTable, e);
                SetUiData();
            }
        }
        public void CollectUiData()
        {
            // Snapshots the grid's sort and row filter into the temp fields until SetUiData
            // reapplies and clears them.
            _sortTmp = StringUtils.Clone(Sort);
            _rowFilterTmp = KeyValue.Clone(RowFilter);
            try
            {
                // With no selected cell, SelectedCells[0] throws. The catch then stores -1, which
                // SetUiData reads as no cell to restore.
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception ex)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                DebugUtils.WriteLine(" CollectUiData() ", ex);
            }
        }
        public void SetUiData()
        {
            try
            {
                // The saved row filter is put back and DataSettingsStarted is cleared before
                // SetData runs. treeView_AfterSelect also calls SetRowFilter only while that flag
                // is false.
                if (_rowFilterTmp.Count > 0)
                {
                    RowFilter = KeyValue.Clone(_rowFilterTmp);
                    DataSettingsStarted = false;
                    SetData();
                }
                try
                {
                    // RowFilterGrid holds the column/value pairs from the last cell filter, so the
                    // cell filter is replayed over the rows now in the grid. Any failure is
                    // ignored.
                    if (RowFilterGrid.Count > 0)
                    {
                        FilterByCells(RowFilterGrid);
                    }
                }
                catch
                {
                }
                // Sorting runs after both filters. The temp lists are then emptied, so a later
                // SetUiData without a new CollectUiData restores nothing.
                if (_sortTmp.Count > 0)
                {
                    Sort = StringUtils.Clone(_sortTmp);
                    SortDataGridView(Sort);
                }
                _sortTmp = new List<string>();
                _rowFilterTmp = new List<KeyValue>();
                // The indices are positions from before the rebuild, so they may now name another
                // row or be out of range; the inner catch ignores the out-of-range case. Both
                // indices return to -1 afterwards.
                if (ColumnIndex >= 0 && RowIndex >= 0)
                {
                    try
                    {
                        dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                    }
                    catch
                    {
                    }
                }
                ColumnIndex = -1;
                RowIndex = -1;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetUiData() ", ex);
            }
        }
        /// <summary>
        /// Fill _treeRows
        /// Fill treeView from _treeRows                               
        /// </summary>
        public virtual void UpdateTree()
        {
            // There are three paths. A set treeViewController builds the tree itself. With no
            // ElementsDictionary content, the tree is grouped from _dataTable by _groupFields.
            // Otherwise a dependence tree is built and the grouping fields are dropped.
            if (treeViewController == null)
            {
                // Grouped tree: _treeRows and every node are rebuilt from scratch on each call.
                if (ElementsDictionary == null || (ElementsDictionary != null && ElementsDictionary.Count == 0))
                {
                    _treeRows.Clear();
                    treeView.Nodes.Clear();
                    treeView.BeginUpdate();
                    TreeNode rootNode = null;
                    // The root caption is TreeViewRootName if set, else the active document's
                    // project name, else a localized generic caption.
                    if (string.IsNullOrEmpty(this.TreeViewRootName))
                    {
                        if (_uidoc != null && _uidoc.Document != null && _uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
                        {
                            rootNode = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
                        }
                        else
                        {
                            rootNode = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
                        }
                    }
                    else
                    {
                        rootNode = treeView.Nodes.Add(this.TreeViewRootName);
                    }
                    // Sorting the default view by the group fields makes rows arrive in group
                    // order, so sibling nodes are created in sorted order. A sort string that
                    // fails is ignored and rows keep view order. The sort is cleared again once
                    // the tree is built.
                    if (SortTreeView)
                    {
                        try
                        {
                            string sortString = FenveRex.Extentions.Utilities.DataSetUtilities.GetSortString4DataView(_groupFields);
                            _dataTable.DefaultView.Sort = sortString;
                        }
                        catch
                        {
                        }
                    }
                    foreach (DataRowView rowView in _dataTable.DefaultView)
                    {
                        DataRow dataRow = rowView.Row;
                        TreeNode parent = rootNode;
                        // Each row walks down one level per group field, reusing the child whose
                        // tag holds an equal value or creating one. For _groupFields {Level,
                        // Category}, a row (L1, Walls) makes root > L1 > Walls, and a later row
                        // (L1, Doors) reuses L1 and adds Doors. Group fields missing from the
                        // columns are skipped, so the row attaches one level higher.
                        foreach (var fieldName in _groupFields)
                        {
                            if (_dataTable.Columns.Contains(fieldName))
                            {
                                object fieldValue = dataRow[fieldName];
                                TreeNode child = null;
                                foreach (TreeNode childTmp in parent.Nodes)
                                {
                                    BidBrowserTreeViewTag tag = childTmp.Tag as BidBrowserTreeViewTag;
                                    // Matching compares the raw cell value stored in the tag, not
                                    // the node text, so an empty value is never merged with the
                                    // empty caption text.
                                    if (fieldValue.Equals(tag.FieldValue))
                                    {
                                        child = childTmp;
                                        break;
                                    }
                                }
                                if (child == null)
                                {
                                    // A null cell in a DataRow is DBNull.Value, whose ToString is
                                    // empty, so such a row gets the localized empty caption.
                                    if (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString()))
                                    {
                                        child = parent.Nodes.Add(FenveRex.Extentions.Utilities.TranslationUtilities.GetMessageText("globalCaptionEmptyPlus"));
                                    }
                                    else
                                    {
                                        child = parent.Nodes.Add(fieldValue.ToString());
                                    }
                                    child.Tag = new BidBrowserTreeViewTag(fieldName, fieldValue, null);
                                }
                                parent = child;
                            }
                        }
                        // The node reached after the last group field collects the row. _treeRows
                        // maps that node to its rows, and node selection later shows them.
                        if (!_treeRows.ContainsKey(parent))
                        {
                            _treeRows.Add(parent, new List<DataRow>());
                        }
                        _treeRows[parent].Add(dataRow);
                    }
                    treeView.EndUpdate();
                    rootNode.Expand();
                    // Selecting the root raises AfterSelect, which fills the grid for the whole
                    // tree.
                    treeView.SelectedNode = rootNode;
                    if (SortTreeView)
                    {
                        _dataTable.DefaultView.Sort = "";
                    }
                    return;
                }
                // The dependence tree uses no grouping fields, so they are cleared. An existing
                // tree is kept, because a new one is created only when the tree has no nodes.
                if (_groupFields != null)
                {
                    _groupFields.Clear();
                }
                if (treeView.Nodes.Count == 0)
                {
                    // With no inverse-dependence checkbox, or with it unchecked, the normal
                    // dependence tree is built; when checked, the clash-based variant is built.
                    if (_checkBoxInverseTreeDependence == null)
                    {
                        CreateTreeByDocumentCategoryElementDependence();
                    }
                    else if (_checkBoxInverseTreeDependence.Checked)
                    {
                        CreateTreeByDocumentCategoryClashElementElement();
                    }
                    else
                    {
                        CreateTreeByDocumentCategoryElementDependence();
                    }
                }
                treeView.EndUpdate();
                // With no selection, the first root node is selected; otherwise the selected node
                // is expanded.
                if (treeView.Nodes.Count > 0 && treeView.SelectedNode == null)
                {
                    treeView.SelectedNode = treeView.Nodes[0];
                }
                else
                {
                    treeView.SelectedNode.Expand();
                }
                if (SortTreeView)
                {
                    _dataTable.DefaultView.Sort = "";
                }
                return;
            }
            treeViewController.UpdateTree(_groupFields);
        }

        /// <summary>
        /// Works only for the second configuration variant - grouping by category is turned off
        /// </summary>       
        public DataRow GetDataRowByUniformatCode(string code)
        {
            // Linear search in the default view's current order that returns the first row whose
            // Column_Code cell equals code, or null. Equals is object equality, so the cell must
            // be a string with the same text. Rows whose lookup throws are skipped.
            DataRow founded = null;
            foreach (DataRowView rowView in _dataTable.DefaultView)
            {
                DataRow dataRow = rowView.Row;
                try
                {
                    if (dataRow[Column_Code].Equals(code))
                    {
                        founded = dataRow;
                        break;
                    }
                }
                catch
                { }
            }
            return founded;
        }
        /// <summary>
        /// Update the grid after a node selection in the tree
        /// </summary>
        public virtual void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Nodes tagged with TreeViewNodeCommands go to the hosting form if it implements
                // ITreeViewNodeCommandsProceeder, and the grid is not rebuilt for them.
                TreeViewNodeCommands tag = e.Node.Tag as TreeViewNodeCommands;
                if (tag != null)
                {
                    ITreeViewNodeCommandsProceeder form = this.FindForm() as ITreeViewNodeCommandsProceeder;
                    if (form != null)
                    {
                        form.AfterSelect(ref dataGridView, e.Node);
                    }
                    return;
                }
                // A new temp table is about to replace the shown rows, so the copy-to-source map
                // from the previous view is discarded.
                _newOldRows.Clear();
                DataTable tmpTable = GetTmpTable();
                // The node's row filter is set only when data settings are not in progress.
                // _resetRowFilterGrid drops the saved cell filter once, on the first selection
                // after the flag is raised.
                if (!DataSettingsStarted)
                {
                    SetRowFilter(e.Node);
                    if (_resetRowFilterGrid)
                    {
                        RowFilterGrid = new List<KeyValue>();
                        _resetRowFilterGrid = false;
                    }
                }
                ViewGridRows(tmpTable, e.Node);
                ShowTmpTable(tmpTable);
                if (TreeAfterSelect != null) TreeAfterSelect(sender, e);
                // RowCountChanged gets the visible row count in its sender argument. Any exception
                // in this handler ends it silently.
                if (RowCountChanged != null) RowCountChanged(dataGridView.Rows.Count, null);
                if (SelectAllRowsAfterTreeViewSelectionChanged)
                {
                    if (dataGridView != null && dataGridView.Rows.Count > 0)
                    {
                        SelectAllRows(sender, e);
                    }
                }
            }
            catch
            { }
        }
        public void RemoveElementsFromDataTableTreeView(HashSet<int> ElementIdsForRemove)
        {
            // A null or empty set does nothing. Rows are collected first and removed afterwards,
            // because removing from Rows while enumerating it throws. The Id column is unboxed as
            // int, so it must hold int values.
            if (ElementIdsForRemove != null && ElementIdsForRemove.Count > 0)
            {
                HashSet<DataRow> rowsForRemove = new HashSet<DataRow>();
                foreach (DataRow item in _dataTable.Rows)
                {
                    if (ElementIdsForRemove.Contains((int)item[GlobalConstantsBid.ColumnName_Id]) && !rowsForRemove.Contains(item))
                    {
                        rowsForRemove.Add(item);
                    }
                }
                if (rowsForRemove != null && rowsForRemove.Count > 0)
                {
                    foreach (DataRow item in rowsForRemove)
                    {
                        _dataTable.Rows.Remove(item);
                    }
                    // Rows.Remove detaches each row at once. AcceptChanges then marks every
                    // remaining row as unchanged.
                    _dataTable.AcceptChanges();
                }
                {
                    try
                    {
                        // The grid rows are copied into a list first, so rows can be removed from
                        // the grid inside the loop. Each row whose Id is in the set is removed,
                        // and any exception silently stops the grid pass.
                        foreach (DataGridViewRow item in dataGridView.Rows.Cast<DataGridViewRow>().ToList())
                        {
                            HashSet<DataGridViewRow> rowsForRemoval = new HashSet<DataGridViewRow>();
                            if (ElementIdsForRemove.Contains((int)item.Cells[GlobalConstantsBid.ColumnName_Id].Value) && !rowsForRemoval.Contains(item))
                            {
                                rowsForRemoval.Add(item);
                            }
                            if (rowsForRemoval != null && rowsForRemoval.Count > 0)
                            {
                                foreach (var row in rowsForRemoval)
                                {
                                    dataGridView.Rows.Remove(row);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// after added new element Data to _dataTable
        /// need to update TreeView to make it view this new entry
        /// </summary>
        public void AddNewDataRowentryToTreeView()
        {
            // Adds rows to the existing tree without clearing it. Every _dataTable row walks the
            // group fields as in UpdateTree, reusing matching nodes and creating missing ones. A
            // row already listed under its leaf node is not added twice, so a repeated call adds
            // only new entries.
            treeView.BeginUpdate();
            TreeNode rootNode = null;
            // With no tree yet, a root is created from the project name or the localized caption;
            // TreeViewRootName is not consulted here.
            if (treeView.Nodes == null || treeView.Nodes.Count == 0)
            {
                if (_uidoc != null && _uidoc.Document != null && _uidoc.Document.ProjectInformation != null && !string.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
                {
                    rootNode = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
                }
                else
                {
                    rootNode = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
                }
            }
            else
            {
                rootNode = treeView.Nodes[0];
            }
            // Rows are read from Rows in insertion order, not from the sorted default view, so new
            // nodes are appended after existing siblings.
            foreach (DataRow item in _dataTable.Rows)
            {
                DataRow dataRow = item;
                TreeNode parent = rootNode;
                foreach (var fieldName in _groupFields)
                {
                    if (_dataTable.Columns.Contains(fieldName))
                    {
                        object fieldValue = dataRow[fieldName];
                        TreeNode child = null;
                        foreach (TreeNode childTmp in parent.Nodes)
                        {
                            BidBrowserTreeViewTag tag = childTmp.Tag as BidBrowserTreeViewTag;
                            if (fieldValue.Equals(tag.FieldValue))
                            {
                                child = childTmp;
                                break;
                            }
                        }
                        if (child == null)
                        {
                            if (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString()))
                            {
                                child = parent.Nodes.Add(FenveRex.Extentions.Utilities.TranslationUtilities.GetMessageText("globalCaptionEmptyPlus"));
                            }
                            else
                            {
                                child = parent.Nodes.Add(fieldValue.ToString());
                            }
                            child.Tag = new BidBrowserTreeViewTag(fieldName, fieldValue, null);
                        }
                        parent = child;
                    }
                }
                if (!_treeRows.ContainsKey(parent))
                {
                    _treeRows.Add(parent, new List<DataRow>());
                }
                // List.Contains scans the leaf's list once per row, which keeps each leaf list
                // free of repeats.
                if (!_treeRows[parent].Contains(dataRow))
                {
                    _treeRows[parent].Add(dataRow);
                }
            }
            // The selection is left unchanged, so the grid is not refreshed here.
            treeView.EndUpdate();
        }
        /// <summary>
        /// Works with the first configuration variant - grouping by category is turnd off
        /// </summary>
        public DataRow GetDataRowByElementId(int elementId)
        {
            // Returns the first row, in view order, whose hidden ElementInfoCS cell has an Id
            // equal to elementId, or null. A row with another value type in that cell fails the as
            // cast and is skipped.
            DataRow founded = null;
            foreach (DataRowView rowView in _dataTable.DefaultView)
            {
                DataRow dataRow = rowView.Row;
                try
                {
                    ElementInfoCS eInfo = dataRow[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                    if (eInfo != null && eInfo.Id == elementId)
                    {
                        founded = dataRow;
                        break;
                    }
                }
                catch
                { }
            }
            return founded;
        }
        /// <summary>
        /// Works with the second configuration variant - grouping by category is turnd off
        /// </summary>
        public DataRow GetDataRowByElementIdEPP(int elementId)
        {
            // Same search as GetDataRowByElementId, but it matches the wrapped Revit element's
            // ElementId integer value. A row whose lookup throws, such as one with no element, is
            // skipped.
            DataRow founded = null;
            foreach (DataRowView rowView in _dataTable.DefaultView)
            {
                DataRow dataRow = rowView.Row;
                try
                {
                    ElementInfoCS eInfo = dataRow[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                    if (eInfo != null && eInfo.Element.Id.IntegerValue == elementId)
                    {
                        founded = dataRow;
                        break;
                    }
                }
                catch
                { }
            }
            return founded;
        }
        /// <summary>
        /// row click in the grid
        /// </summary>
        private void miFilterBySelectedData_Click(object sender, EventArgs e)
        {
            // The selection is copied into the selected field, then reduced to column/value pairs
            // in RowFilterGrid, so SetUiData can replay the same cell filter after a regrouping.
            selected = new List<DataGridViewCell>();
            foreach (DataGridViewCell item in dataGridView.SelectedCells)
            {
                selected.Add(item);
            }
            RowFilterGrid = GetDictionary(selected);
            FilterByCells(RowFilterGrid);
            if (RowCountChanged != null) RowCountChanged(dataGridView.Rows.Count, null);
        }
        /// <summary>
        /// Extract columnName/cellValue pairs from selected cells 
        /// </summary>        
        private List<KeyValue> GetDictionary(List<DataGridViewCell> cells)
        {
            // Makes one pair per cell from the column name and the value's text, so two cells in
            // one column give two pairs with the same key.
            List<KeyValue> dicKeyValuePair = new List<KeyValue>();
            foreach (var cell in cells)
            {
                dicKeyValuePair.Add(new KeyValue(cell.OwningColumn.Name, cell.Value.ToString()));
            }
            return dicKeyValuePair;
        }
        /// <summary>
        /// All cells (columnName,cellValue) in the selected row should present in the same row in the cell selection
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            // For each row, a selected column scores true if any selected cell of that column
            // equals the row's value, and the row stays only if every column scores true. Values
            // are compared with object Equals, so their types must match as well.
            DataTable tmpTable = GetTmpTable();
            Dictionary<int, bool> testResults = new Dictionary<int, bool>(cells.Count);
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                testResults.Clear();
                foreach (var cell in cells)
                {
                    if (!testResults.ContainsKey(cell.ColumnIndex))
                    {
                        testResults.Add(cell.ColumnIndex, false);
                    }
                    if (row.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                    {
                        testResults[cell.ColumnIndex] = true;
                    }
                }
                bool allValuesMatch = true;
                foreach (var testResult in testResults.Values)
                {
                    if (testResult == false)
                    {
                        allValuesMatch = false;
                        break;
                    }
                }                
                // The bound row may itself be a copy in a temp table. _newOldRows leads back to
                // its source row; an unmapped bound row is its own source. The old key is removed
                // because its table is being replaced.
                DataRow dataRow = (row.DataBoundItem as DataRowView).Row;
                // dataRow - the real representation in _dataTable
                DataRow oldDataRow = null;
                if (_newOldRows.ContainsKey(dataRow))
                {
                    oldDataRow = _newOldRows[dataRow];
                    _newOldRows.Remove(dataRow);
                }
                else 
                { 
                    oldDataRow = dataRow; 
                }
                if (allValuesMatch)
                {
                    // Each kept row is copied column by column into the new temp table, and the
                    // copy is mapped to the same source row, so the link survives any number of
                    // stacked filters.
                    DataRow newRow = tmpTable.NewRow();
                    foreach (DataColumn column in tmpTable.Columns)
                    {
                        newRow[column.ColumnName] = dataRow[column.ColumnName];
                    }
                    tmpTable.Rows.Add(newRow);
                    _newOldRows.Add(newRow, oldDataRow);
                }
            }
            this.ShowTmpTable(tmpTable);
        }
        /// <summary>
        /// All cells (columnName,cellValue) in the selected row should present in the same row in the cell selection
        /// </summary>
        public void FilterByCells(List<KeyValue> filterData)
        {
            // Pairs on one column combine with OR, and different columns combine with AND. For
            // pairs {Level=L1, Level=L2, Category=Walls}, a row with Level L2 and Category Walls
            // is kept, while one with Level L3 is dropped. An empty list keeps every row. Values
            // are compared as text, and each Key must name an existing grid column.
            DataTable tmpTable = GetTmpTable();
            Dictionary<int, bool> testResults = new Dictionary<int, bool>(filterData.Count);
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                testResults.Clear();
                foreach (KeyValue item in filterData)
                {
                    DataGridViewColumn column = dataGridView.Columns[item.Key];
                    if (!testResults.ContainsKey(column.Index))
                    {
                        testResults.Add(column.Index, false);
                    }
                    if (row.Cells[column.Index].Value.ToString() == item.Value)
                    {
                        testResults[column.Index] = true;
                    }
                }
                bool allValuesMatch = true;
                foreach (var testResult in testResults.Values)
                {
                    if (testResult == false)
                    {
                        allValuesMatch = false;
                        break;
                    }
                }
                DataRow dataRow = (row.DataBoundItem as DataRowView).Row;
                // dataRow - the real representation in _DataTable
                DataRow oldDataRow = null;
                // Same source-row bookkeeping as the overload that takes grid cells.
                if (_newOldRows.ContainsKey(dataRow))
                {
                    oldDataRow = _newOldRows[dataRow];
                    _newOldRows.Remove(dataRow);
                }
                else
                {
                    oldDataRow = dataRow;
                }
                if (allValuesMatch)
                {
                    DataRow newRow = tmpTable.NewRow();
                    foreach (DataColumn column in tmpTable.Columns)
                    {
                        newRow[column.ColumnName] = dataRow[column.ColumnName];
                    }
                    tmpTable.Rows.Add(newRow);
                    _newOldRows.Add(newRow, oldDataRow);
                }
            }
            this.ShowTmpTable(tmpTable);
        }

        /// <summary>
        /// Predicate that decides whether one row stays visible; FilterRows passes it the bound
        /// DataRow.
        /// </summary>
        public delegate bool ShowRow<T>(T row);
        /// <summary>
        /// Keeps only the grid rows for which showRow returns true, using the same temp-table and
        /// source mapping as FilterByCells. A null showRow hides every row.
        /// </summary>
        public void FilterRows(ShowRow<object> showRow)
        {
            DataTable tmpTable = GetTmpTable();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                DataRow dataRow = (row.DataBoundItem as DataRowView).Row;
                // Requires the bound row to be a key in _newOldRows, because the indexer throws
                // KeyNotFoundException for a missing key.
                DataRow oldDataRow = _newOldRows[dataRow];
                _newOldRows.Remove(dataRow);
                if (showRow != null && showRow(dataRow))
                {
                    DataRow newRow = tmpTable.NewRow();
                    foreach (DataColumn column in tmpTable.Columns)
                    {
                        // A column missing from the source row is skipped, leaving that cell at
                        // its default value in the copy.
                        try
                        {
                            newRow[column.ColumnName] = dataRow[column.ColumnName];
                        }
                        catch
                        {
                        }
                    }
                    tmpTable.Rows.Add(newRow);
                    _newOldRows.Add(newRow, oldDataRow);
                }
            }
            this.ShowTmpTable(tmpTable);
        }
    }
}
