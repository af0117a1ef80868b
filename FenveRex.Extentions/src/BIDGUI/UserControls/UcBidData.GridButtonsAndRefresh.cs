/*
 * Extends the bid data user control with grid header localization, building and binding the
 * display table, the toolbar button handlers and a family of refresh methods. BidDataHolder.DT
 * holds the full data; GetTmpTable builds an empty table with the chosen columns, ViewGridRows
 * copies the live rows of a tree node and its subnodes into it, and ShowTmpTable binds it to the
 * grid. Each button handler first checks for a delegate set on the control (such as
 * _selectCategoriesClick); if one is set, it runs instead of the built-in behaviour. The refresh
 * methods share a pattern: switch off performColoring, store the filter and sort UI state, change
 * the data through BidDataHolder, rebuild the tree with UpdateTree, restore the UI state, then
 * switch coloring back on and call ColorCells. Their exceptions are swallowed by empty catch
 * blocks, so a failed refresh leaves the grid as it was and still recolors it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.BIDGUI.CommandsController;
using FenveRex.Extentions.BIDGUI.Forms;
using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
using FenveRex.Extentions.BIDGUI.Utils;
using FenveRex.Extentions.BIDGUI.BidDataTableBuilder;
using FenveRex.Extentions.BIDGUI.BidDataFormMultiConfiguration;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.BID;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.ElementUtils;
using NordeMex.Utilities;
using NordeMex.GlobalConstants;
using AdWind = Autodesk.Windows;
using System.Linq;
using FenveRex.Extentions.DrawDataTable;
using NordeMex.Geometry;
using Tallenex.Mui;


namespace FenveRex.Extentions.BIDGUI.UserControls
{
    public partial class UcBidData : UserControl
    {
        /// <summary>
        /// Sets the grid's column headers from each parameter's mlCode through Localization. The
        /// predefined grouping parameters are applied after the selected ones, so when both lists
        /// hold a parameter with the same column name, the predefined one's header text wins.
        /// </summary>
        public virtual void SetGridMultiLanguage()
        {
            // The saved selection is loaded only when the current selection is empty, so a
            // selection already made in this session is kept.
            if (BidDataHolder.SelectedParameters.Count == 0)
                BidDataHolder.SelectedParameters = FormContentController.LoadSelectedParameters();

            if (BidDataHolder.BidDataPredefinedParameters == null)
                BidDataHolder.BidDataPredefinedParameters = BidDataBidGroupingConstants.GetBidGroupingParameterInfos(BidDataHolder.AddBidGoupingParameters);
         

            
            if (BidDataHolder.SelectedParameters != null)
            foreach (ParameterInfo p in BidDataHolder.SelectedParameters)
            {
                // A parameter without an mlCode, or whose column is not in the grid, is skipped
                // and keeps its header as it is.
                if (!string.IsNullOrEmpty(p.mlCode) && dataGridView.Columns.Contains(p.Name))
                    dataGridView.Columns[p.Name].HeaderText = Localization.GetString(p.mlCode);
            }

            if (BidDataHolder.BidDataPredefinedParameters != null && BidDataHolder.BidDataPredefinedParameters.Count > 0)
                foreach (ParameterInfo p in BidDataHolder.BidDataPredefinedParameters)
                {
                    // Null entries in the predefined list are skipped.
                    if (p != null)
                    {
                        if (!string.IsNullOrEmpty(p.mlCode) && dataGridView.Columns.Contains(p.Name))
                            dataGridView.Columns[p.Name].HeaderText = Localization.GetString(p.mlCode);
                    }
                }
        }

        /// <summary>
        /// Set the visualized elements used in redrawing the dgv rows. 
        /// </summary>
        /// <param name="t">New table based on the current visible table.</param>
        /// <param name="node">Node the selected reocrds are related by.</param>
        /// <param name="viewOnlyElements">Selected elements that will be visualized.</param>
        public virtual void ViewGridRows(DataTable t, TreeNode node, List<ElementInfoCS> viewOnlyElements)
        {
            foreach (TreeNode n in node.Nodes)
            {
                ViewGridRows(t, n,viewOnlyElements);
            }

            // A node with no entry in _treeRows adds nothing itself; its rows come only from its
            // subnodes.
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow dr in _treeRows[node])
                {
                    // Only rows that are still live in their table are copied; deleted and
                    // detached rows are left out of the view.
                    if (dr.RowState != DataRowState.Deleted && dr.RowState != DataRowState.Detached)
                    {
                        // A null or empty viewOnlyElements list turns filtering off, so every live
                        // row is shown.
                        if (!CollectionUtils.IsNullOrEmpty((System.Collections.ICollection)viewOnlyElements))
                        {
                            if (CheckIfRowShouldBeOmmited(dr, viewOnlyElements))continue; 
                        }

                        // Each column of t is read by name from the source row, so every column in
                        // t must also exist in the source row's table or the indexer throws.
                        DataRow newRow = t.NewRow();
                        foreach (DataColumn dc in t.Columns)
                        {
                            newRow[dc.ColumnName] = dr[dc.ColumnName];
                        }
                        // Maps each displayed copy back to its source row, so later code can find
                        // the real row behind a grid row. newRow is always new, so the key cannot
                        // repeat.
                        _newOldRows.Add(newRow, dr);
                        t.Rows.Add(newRow);
                    }
                }
            }
        }

        /// <summary>
        /// Use in a case that you need to chek if a row should be rendered
        /// </summary>
        /// <param name="row">result datarow</param>
        /// <param name="viewOnlyElements">list of seen elements</param>
        /// <returns>true - if the row should NOT be seen, else false</returns>
        protected virtual bool CheckIfRowShouldBeOmmited(DataRow row,List<ElementInfoCS> viewOnlyElements)
        {
                // Returns true only when the row's element cell is not in the list. If the cell
                // does not hold an ElementInfoCS, the 'as' cast gives null, and the row is omitted
                // unless the list holds null. If the column is missing, the indexer throws, the
                // empty catch swallows it and the row is shown.
                try
                {
                    if (!viewOnlyElements.Contains(row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS))
                    {
                        return true;
                    }
                }
                catch
                {
                }
            return false;
        }

        /// <summary>
        /// Fills the table with the rows of the given node and of all its subnodes.
        /// </summary>
        /// <param name="t">New table based on the current visible table.</param>
        /// <param name="node">Given node</param>
        public virtual void ViewGridRows(DataTable t, TreeNode node)
        {
            foreach (TreeNode n in node.Nodes)
            {
                ViewGridRows(t, n);
            }

            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow dr in _treeRows[node])
                {
                    if (dr.RowState != DataRowState.Deleted && dr.RowState != DataRowState.Detached)
                    {
                        DataRow newRow = t.NewRow();
                        foreach (DataColumn dc in t.Columns)
                        {
                            newRow[dc.ColumnName] = dr[dc.ColumnName];
                        }
                        _newOldRows.Add(newRow, dr);
                        t.Rows.Add(newRow);
                    }
                }
            }
        }


        /// <summary>
        /// Get tmp table
        /// </summary>
        /// <returns>Table as preview ready.</returns>
        public virtual DataTable GetTmpTable()
        {
            // Builds only the schema (no rows) of the table shown in the grid. Columns are taken
            // from BidDataHolder.DT with its data types, in this order: grouping fields, selected
            // parameters, hidden columns, then additional visible columns. A name is added only if
            // DT has it and it was not added before, so a name in several lists keeps the position
            // and ReadOnly setting of the first list.
            DataTable tmpDT = new DataTable();

            #region add columns

            //  first add any seleceted grouping parameters
            if (!_groupFields.IsNullOrEmpty())
                foreach (string groupField in _groupFields)
                {
                    // Grouping columns are read-only, so values that define the grouping cannot be
                    // edited in the grid.
                    if (BidDataHolder.DT.Columns.Contains(groupField) && !tmpDT.Columns.Contains(groupField))
                    {
                        DataColumn dc = tmpDT.Columns.Add(groupField, BidDataHolder.DT.Columns[groupField].DataType);
                        dc.ReadOnly = true;
                    }
                }

            //  second add other selected parameters  
            if (!BidDataHolder.SelectedParameters.IsNullOrEmpty())
                foreach (ParameterInfo selectedParameter in BidDataHolder.SelectedParameters)
                {
                    // A failure on one parameter skips only that parameter; the remaining ones are
                    // still added.
                    try
                    {
                        // Parameters already added as grouping fields are skipped here, so they
                        // are not added a second time as editable columns.
                        if (!_groupFields.Contains(selectedParameter.Name) &&
                            BidDataHolder.DT.Columns.Contains(selectedParameter.Name, true) &&
                            !tmpDT.Columns.Contains(selectedParameter.Name, true))
                        {
                            tmpDT.Columns.Add(selectedParameter.Name, BidDataHolder.DT.Columns[selectedParameter.Name].DataType);
                        }
                    }
                    catch
                    {
                    }
                }

            //  Add hidden columns as ReadOnly
            if (!BidDataHolder.HiddenColumns.IsNullOrEmpty())
                foreach (string hiddenColumn in BidDataHolder.HiddenColumns)
                {
                    if (BidDataHolder.DT.Columns.Contains(hiddenColumn) && !tmpDT.Columns.Contains(hiddenColumn))
                    {
                        DataColumn dc = tmpDT.Columns.Add(hiddenColumn, BidDataHolder.DT.Columns[hiddenColumn].DataType);
                        // Hidden columns are kept read-only as well; their data stays available to
                        // the table without being editable.
                        dc.ReadOnly = true;
                    }
                }

            #endregion

            #region Add AdditionalVisibleColumns

            if (!BidDataHolder.AdditionalVisibleColumns.IsNullOrEmpty())
            {
                foreach (var colName in BidDataHolder.AdditionalVisibleColumns)
                {
                    if (BidDataHolder.DT.Columns.Contains(colName) && !tmpDT.Columns.Contains(colName))
                    {
                        // Additional visible columns are added editable, unlike the grouping and
                        // hidden ones.
                        tmpDT.Columns.Add(colName, BidDataHolder.DT.Columns[colName].DataType);
                    }
                }
            }

            #endregion
            
            // The table is returned empty; ViewGridRows fills it before ShowTmpTable binds it.
            return tmpDT;
        }

        /// <summary>
        /// Show tmp table
        /// </summary>
        /// <param name="t">Table as preview ready.</param>
        public virtual void ShowTmpTable(DataTable t)
        {
            // Mono only: its grid binds its data source again when its handle is made (as its form shows), building
            // its columns anew and losing what is set on them below (hidden columns, header texts); a grid whose handle
            // is made before it is bound keeps them, as in .NET.
            IntPtr gridHandle = dataGridView.Handle;
            // Unbinding first detaches the grid from the previous table before t is bound.
            dataGridView.DataSource = null;
            GC.Collect();
            dataGridView.DataSource = t;

            // Tooltips and the _tableShown event run after binding, because the grid's columns
            // exist only once t is bound.
            if (ParameterData != null)
                ParameterData.SetToolTips(ref dataGridView);
            if (_tableShown != null)
                _tableShown(dataGridView, new EventArgs());

            // Coloring runs last so it applies to the newly bound rows.
            ColorCells();
        }

        /// <summary>
        /// Default path: opens the category dialog preset with the current, predefined and
        /// multi-select settings. The data is replaced only if the dialog confirms with at least
        /// one category and those categories yield at least one element; otherwise the current data
        /// stays.
        /// </summary>
        private void buttonSelectCategories_Click(object sender, EventArgs e)
        {
            if (_selectCategoriesClick!=null)
            {
                _selectCategoriesClick(sender,e);return;
            }
            
            ModifyElementsCategories categorySelector
                = new ModifyElementsCategories(BidDataHolder.DocumentHolder.CurrentProjectDocument);
            categorySelector.preselectedCategories = BidDataHolder.Categories;
            categorySelector.categoryIds = BidDataHolder.PredefinedCategories;
            categorySelector.multiSelect = BidDataHolder.CategoryMultiSelect;

            if (categorySelector.PromptSelectCategoryWithCategoryGroupingTabs()
                && categorySelector.selectedCategories != null && categorySelector.selectedCategories.Count > 0)
            {
                //instead of collection of all elements use only the allowed one
                List<ElementInfoCS> allDocsElementInfosCs = BidDataHolder.ExtractElemenentByCategories(categorySelector.selectedCategories, null);
                if (allDocsElementInfosCs != null && allDocsElementInfosCs.Count > 0)
                {
                    // The refresh runs at once on this thread. In modeless mode the same refresh
                    // is also passed to the task executor under ModelessDomainName, so it runs a
                    // second time in that context.
                    RefreshBidControllWithData(categorySelector.selectedCategories, allDocsElementInfosCs);

                    if (IsModeless)
                    {
                             FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => this.RefreshBidControllWithData(categorySelector.selectedCategories, allDocsElementInfosCs), ModelessDomainName);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole data set. With a null or empty element list nothing happens. The
        /// holder's collections are cleared and refilled before BuildTable, which runs only after
        /// the new categories and elements are stored; the caption, tree, sort/filter and command
        /// visibility are then brought up to date from the new table.
        /// </summary>
        public void RefreshBidControllWithData(List<Category> categories, List<ElementInfoCS> allDocsElementInfosCs)
        {
               if (allDocsElementInfosCs != null && allDocsElementInfosCs.Count > 0)
                {
                    BidDataHolder.ClearOutCategoriesAndElementCollections();
                    BidDataHolder.ClearOutParametersCollections();

                    BidDataHolder.Categories = categories;
                    BidDataHolder.AllElements = allDocsElementInfosCs;

                    // The first two flags are true only if a schedule color controller, or a
                    // multi-configuration controller with a formulas controller, existed before
                    // the reset, so those features stay on after it.
                    InitializeContentControllers(BidDataHolder.ScheduleColorController != null,
                        FormMultiConfigurationController != null && FormMultiConfigurationController._formulasController != null,
                        false, "", "");
                    BidDataHolder.BuildTable(true);
                    SetFormNameByCategories();
                    UpdateTree();

                    if (FormMultiConfigurationController != null)
                        FormMultiConfigurationController.SetSortFilter();

                    if (CommandsController != null)
                        CommandsController.HideCommands();
                }
        }

        /// <summary>
        /// Set the name of the form according to the current categories.
        /// </summary>
        public void SetFormNameByCategories()
        {
            // The caption keeps the text before the separator and adds the category name only for
            // a single category. Example: "Bid" + separator + "Walls" with the only category Doors
            // becomes "Bid" + separator + "Doors"; with two categories it becomes "Bid". Without a
            // separator, one category is appended and several leave the caption as it is. With no
            // parent form, the exception is swallowed.
            try
            {
                int index = this.FindForm().Text.IndexOf(GlobalConstantsBid.FormCaptionSeparator);
                if (index != -1)
                {
                    if (BidDataHolder.Categories.Count == 1)
                        this.FindForm().Text = this.FindForm().Text.Substring(0, index) + GlobalConstantsBid.FormCaptionSeparator +
                                               BidDataHolder.Categories[0].Name;
                    else
                        this.FindForm().Text = this.FindForm().Text.Substring(0, index);
                }
                else
                {
                    if (BidDataHolder.Categories.Count == 1)
                        this.FindForm().Text = this.FindForm().Text + GlobalConstantsBid.FormCaptionSeparator +
                                               BidDataHolder.Categories[0].Name;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Default path: opens the parameter selection dialog with all and common parameters keyed
        /// by name and the current selection preset.
        /// </summary>
        private void buttonSelectParameters_Click(object sender, EventArgs e)
        {
            if (_selectParametersClick!=null)
            {
                    _selectParametersClick(sender, e); return;
            }
            
            var frmSelectElements = new SelectElementsForm(ParameterSelectionUtils.ToDictionaryByName(BidDataHolder.AllParameters), ParameterSelectionUtils.ToDictionaryByName(BidDataHolder.CommonParameters), BidDataHolder.SelectedParameters);
            var dgvSelectedElementsControl = new DgvUtils();
            dgvSelectedElementsControl.KeyFieldName = GlobalConstantsBid.ColumnName_Description;
            // A key press in the list of available parameters is passed to DgvUtils, which is
            // keyed on the description column.
            frmSelectElements.dgAvailable.KeyPress += dgvSelectedElementsControl.DataGridView_SetCurrentCell;
            frmSelectElements.ShowDialog();
            // Only OK saves the new selection, both to storage and to BidDataHolder; any other
            // result leaves the selection unchanged.
            if (frmSelectElements.DialogResult == DialogResult.OK)
            {
                FormContentController.SaveSelectedParameters(frmSelectElements.SelectedParameters);
                BidDataHolder.SelectedParameters = frmSelectElements.SelectedParameters;
                // A set _afterSelectParameters delegate replaces the built-in table and tree
                // update below.
                if (_afterSelectParameters!=null)
                    _afterSelectParameters(null,null);
                else{
                // The visible elements and UI state are stored before the tree is rebuilt and
                // restored after it, so the user's filter and visible rows survive the new
                // columns.
                FilterAndSortControl.TemporaryStoreVisibleElements();
                FilterAndSortControl.CollectUiData();


                // Fills in values for newly selected parameters before UpdateTree rebuilds the
                // view from the table.
                BidDataHolder.AddMissingValues();
                UpdateTree();

                FilterAndSortControl.TemporaryRestoreSeenElements();

                FilterAndSortControl.SetUiData();
                }
                
            }
        }

        /// <summary>
        /// Draws a DataTable object to the current document.
        /// </summary>
        private void buttonDrawTable_Click(object sender, EventArgs e)
        {
            // Default path: opens the table format dialog on the current grid so the table can be
            // drawn into the document.
            if (_drawTableClick!=null)
            {
                _drawTableClick(sender, e);
                return;
            }
            
            bool yDrawModelLines = false;

            Form myForm = this.FindForm();
            // A non-modal parent form means the control runs modeless; with no parent form it is
            // treated as modal.
            if (myForm != null && !myForm.Modal) yDrawModelLines = true;

            Action<Action> actioner = null;
            if (yDrawModelLines)
            {
                // In modeless mode, document changes must go through a task executor, so one is
                // handed to the format form; in modal mode actioner stays null.
                actioner = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.GetModellesTaskExecutor(
                    "FenveRex.Extentions.Modeless_Task_Executor");
            }

            // dont show the last table row on left in the pop up form
            dataGridView.AllowUserToAddRows = false;

            var frmFormatForm = new TableDataFormatForm(dataGridView, BidDataHolder.DocumentHolder.UiApp,
                actioner);
            // Set by the same modal/modeless test as the executor above.
            frmFormatForm.initTransaction4Modless = myForm != null && !myForm.Modal;
            frmFormatForm.ShowDialog();
        }

        private void buttonExport2Excel_Click(object sender, EventArgs e)
        {
            if (_export2ExcelClick != null)
            {
                _export2ExcelClick(sender, e); return;
            }

            // Nothing is exported when there is no grid or no bound data.
            if (dataGridView == null || dataGridView.DataSource == null) return;
            FenveRex.Extentions.Export.Excel.ExportToExcel(dataGridView);
        }
       

        #region Events

        #region dataGridView Floating Menu

        /// <summary>
        /// Double click opens the change-value command only when all of these hold: the first
        /// selected cell's column is editable, the command is registered, the selection resolves to
        /// exactly one element, and that element's parameter is writable and of ElementId storage.
        /// CellBeginEdit cancels typing into such cells, so this is how those values get changed.
        /// </summary>
        protected virtual void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!dataGridView.SelectedCells[0].OwningColumn.ReadOnly
                &&
                CommandsController != null
                &&
                CommandsController._commandManager.Commands.ContainsKey(GlobalConstants.menuItemChangeValue)
                )
            {
                var elementAndParameterInfoLists =
                    BidDataUtils.GetSelectedElementsAndReadParameters(dataGridView);
                if (elementAndParameterInfoLists != null &&
                    elementAndParameterInfoLists.Count == 1)
                {
                    ParameterInfo p =
                        elementAndParameterInfoLists[0].GetParameterFromList(dataGridView.SelectedCells[0].OwningColumn.Name,
                            StorageType.None);
                    if (p != null &&
                        p.IsReadOnly == false &&
                        p.StorageType == StorageType.ElementId)
                    {
                        menuItemChangeValue_Click(sender,  null);
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether typing into a cell is allowed. With exactly one resolved element,
        /// editing is cancelled for a linked element or for a parameter that is read-only or of
        /// ElementId storage; a parameter not found on the element (p is null) is editable. With
        /// zero or several elements, only the column's ReadOnly flag decides. With no selected
        /// cells, nothing is cancelled here.
        /// </summary>
        protected virtual void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridViewCell selectedCell = null;
            int count = dataGridView.SelectedCells.Count;
            if (count > 0)
            {
                var elementAndParameterInfoLists =
                BidDataUtils.GetSelectedElementsAndReadParameters(dataGridView);
                selectedCell = dataGridView.SelectedCells[0];
                if (elementAndParameterInfoLists != null && elementAndParameterInfoLists.Count == 1)
                {
                    if (DocumentUtils.IsElementLinked(elementAndParameterInfoLists[0].Element, DocumentHolder.CurrentProjectDocument)) 
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        ParameterInfo p = elementAndParameterInfoLists[0].GetParameterFromList(
                            selectedCell.OwningColumn.Name, StorageType.None);
                        if (p != null && (p.StorageType == StorageType.ElementId || p.IsReadOnly == true))
                        {
                            e.Cancel = true;
                        }
                    }
                }
                else
                {
                    if (selectedCell.OwningColumn.ReadOnly)
                    {
                        e.Cancel = true;
                    }
                }
            }

            // allowCellValueChanged is raised only for edits that were not cancelled, here or by
            // an earlier handler; this method never clears it.
            if (!e.Cancel)
            {
                allowCellValueChanged = true;
            }
        }

        #endregion

        /// <summary>
        /// Default path: BeforeConfigure runs before the grouping dialog. The view is rebuilt only
        /// if InvokeGroupingSelection returns true.
        /// </summary>
        private void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            if (_configureGroupingClick!=null)
            {
                        _configureGroupingClick(sender, e); return;
            }
           
            #region origin
            if (BeforeConfigure != null)
                BeforeConfigure(sender, e);

            // The sender must be a Button; its caption is passed to the grouping selection.
            if (FormContentController.InvokeGroupingSelection(((Button) sender).Text))
            {
                FilterAndSortControl.CollectUiData();

                FilterAndSortControl.TemporaryStoreVisibleElements();

                UpdateTree();

                FilterAndSortControl.TemporaryRestoreSeenElements();

                // AfterConfigure runs after the tree is rebuilt and the visible elements are
                // restored, but before SetUiData puts the filter UI back.
                if (AfterConfigure != null)
                    AfterConfigure(sender, e); // Action

                FilterAndSortControl.SetUiData();
            }
            #endregion
        }

        /// <summary>
        /// OK, refresh and cancel have no built-in behaviour; without a delegate set, clicking them
        /// does nothing.
        /// </summary>
        public void buttonOK_Click(object sender, EventArgs e)
        {
            if (_okClick != null)
                _okClick(sender, e); // Controlling the dialogresult, see ShowForm methods.
        }

        public void buttonRefreshClick(object sender, EventArgs e)
        {
            if (_refreshClick != null)
                _refreshClick(sender, e);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (_cancelClick != null)
                _cancelClick(sender, e);
        }

        private void dataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            dgvRowsChanged(sender, e);
        }

        private void dataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            dgvRowsChanged(sender, e);
        }
        
        /// <summary>
        /// Any external _rowsChanged delegate runs first, then the count label is updated.
        /// </summary>
        private void dgvRowsChanged(object sender, EventArgs e)
        {
            if (_rowsChanged!=null)
            {
                _rowsChanged(sender, e);
            }

            // The plural format is used for every count except 1. Example: 0 or 5 rows give the
            // formatted plural text with that number; exactly 1 row gives the singular text.
            // Rows.Count includes the grid's new-row line while AllowUserToAddRows is true.
            if (dataGridView.Rows != null)
                labelSelectedItems.Text = dataGridView.Rows.Count != 1
                    ? string.Format(Localization.GetString("globalCaptionSelectedItems"), dataGridView.Rows.Count)
                    : Localization.GetString("globalCaptionSelected1Item");
            else
                labelSelectedItems.Text =
                    string.Format(Localization.GetString("globalCaptionSelectedItems"), 0);
        }

        /// <summary>
        /// Find or if not exist create a new ParameterInfo corresponding with the parameter name. Attempts to add the ParameterInfo into the collection of all parameters.
        /// </summary>
        /// <param name="parameterName">Name of a given parameter.</param>
        /// <param name="elements">Collection of elements used for checks.</param>
        /// <returns>True if a new ParameterInfo was successfully added to the collection of all parameters.</returns>
        private bool AddToSelectedAndAllParametersIfNotExist(string parameterName, List<Element> elements)
        {
            // Returns true only when a ParameterInfo is found or created for the name and
            // AddToSelectedParameters reports it as added; only then is the selection saved.
            bool success = false;

            ParameterInfo pI = BidDataHolder.AddToAllParametersIfNeeded(parameterName, elements);
            if (pI != null && BidDataHolder.AddToSelectedParameters(pI))
            {
                FormContentController.SaveSelectedParameters(BidDataHolder.SelectedParameters);
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Attempts to add a given ParameterInfo into the collection of all parameters.
        /// </summary>
        /// <param name="pI">ParameterInfo with an important parameter name.</param>
        /// <returns>True if a given ParameterInfo was successfully added to the collection of all parameters.</returns>
        private bool AddToSelectedAndAllParametersIfNotExist(ParameterInfo pI)
        {
            // A null pI returns false. Otherwise pI is added to all parameters whatever happens
            // next, and the selection is saved only when adding it to the selected parameters
            // succeeds.
            bool success = false;

            if (pI != null)
            {
                BidDataHolder.AddToAllParametersIfNeeded(pI);

                if (BidDataHolder.AddToSelectedParameters(pI))
                {
                    FormContentController.SaveSelectedParameters(BidDataHolder.SelectedParameters);
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// Full reload with the current categories: elements are extracted again and the table,
        /// tree and sort/filter are rebuilt. UI data is collected before and set back after, so the
        /// filter panel keeps its settings across the reload.
        /// </summary>
        public void RefreshBidControllWithData()
        {
            // Coloring is switched off while the data changes and done once by ColorCells at the
            // end. The reset sits outside the try, so it runs even after a swallowed failure.
            performColoring = false;

            try
            {

                FilterAndSortControl.CollectUiData();

                RefreshBidControllWithData(BidDataHolder.Categories, BidDataHolder.ExtractElemenentByCategories(BidDataHolder.Categories, null) );
                
                // Formulas are recalculated only when RecalculateAvailable allows it, through the
                // task executor so it also works in modeless mode.
                if (RecalculateAvailable()) FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(this.RecalculateAllFormulas, ModelessDomainName);

                FilterAndSortControl.SetUiData();
            }
            catch
            {
            }
            
            performColoring = true;

            ColorCells();
        }

        

        /// <summary>
        /// Updates values in the table only; unlike the other refresh methods, it does not rebuild
        /// the tree or touch the filter UI.
        /// </summary>
        public void RefreshDataTable(ref List<Element> proceedElements, List<string> proceedParameterNames)
        {
            performColoring = false;
            try
            {
                if (proceedElements != null && proceedElements.Count > 0 &&
                    proceedParameterNames != null && proceedElements.Count > 0)
                {
                    // Rows of removed items are dropped from the table first. The element list is
                    // then cleaned of destroyed elements, which may replace the caller's list
                    // through ref. Values are refilled only if elements remain.
                    BidDataHolder.CheckTableForRemovedItems(null);
                    CollectorUtils.CheckElementListForDestroyesElements(ref proceedElements);
                    if (proceedElements != null && proceedElements.Count > 0)
                    {
                        BidDataHolder.RefillValues(proceedElements, proceedParameterNames);
                    }
                }
            }catch{}

            performColoring = true;

            ColorCells();
        }

        /// <summary>
        /// Refreshes values for changed elements and rebuilds the tree while keeping the filter
        /// state and visible elements.
        /// </summary>
        public void RefreshDataLIGHT(List<Element> proceedElements, List<string> proceedParameterNames, bool addedNewParameter)
        {
            performColoring = false;
            try
            {
                if (proceedElements != null && proceedElements.Count > 0 &&
                    proceedParameterNames != null && proceedElements.Count > 0)
                {
                    FilterAndSortControl.TemporaryStoreVisibleElements();

                    FilterAndSortControl.CollectUiData();
                    BidDataHolder.CheckTableForRemovedItems(null);
                    CollectorUtils.CheckElementListForDestroyesElements(ref proceedElements);
                    if (proceedElements != null && proceedElements.Count > 0)
                    {
                        //ohlidat pokud jde o typovy parametr a napr. vsechny proceed elementy nejsou fillnuty
                        var hasTypeParameter = ParameterUtils.ContainsTypeParameter(proceedParameterNames, proceedElements);
                        // Chooses between a full and a partial refill. All elements are refilled
                        // when a parameter was newly added, when any listed parameter is a type
                        // parameter (its value is shared by every instance of the type, so
                        // unlisted elements may change too), or when the list covers every
                        // element. Example: 3 of 100 elements with instance parameters only refill
                        // those 3; 100 of 100 refill all.
                        if (addedNewParameter || hasTypeParameter || proceedElements.Count == BidDataHolder.AllElements.Count)
                        {
                            BidDataHolder.RefillAllElementsValues(proceedParameterNames);
                        }
                        else
                        {
                            BidDataHolder.RefillValues(proceedElements, proceedParameterNames);
                        }
                    }

                    UpdateTree();

                    FilterAndSortControl.TemporaryRestoreSeenElements();

                    FilterAndSortControl.SetUiData();
                }
            }catch{}

            performColoring = true;
            ColorCells();
        }

        /// <summary>
        /// Refills only the element info values of the given elements and rebuilds the tree; it
        /// does not check for removed items.
        /// </summary>
        public void RefreshElementInfoCS(List<Element> proceedElements)
        {
            performColoring = false;
            try
            {
                if (proceedElements != null && proceedElements.Count > 0)
                {
                    FilterAndSortControl.TemporaryStoreVisibleElements();

                    FilterAndSortControl.CollectUiData();
                    BidDataHolder.RefillElementInfosValues(proceedElements);
                    UpdateTree();

                    FilterAndSortControl.TemporaryRestoreSeenElements();

                    FilterAndSortControl.SetUiData();
                }
            }catch{}

            performColoring = true;
            ColorCells();
        }

        /// <summary>
        /// The elements serve only as a non-empty trigger. Rows of removed items are dropped and
        /// the tree is rebuilt; the visible elements are not stored and restored here, unlike in
        /// the other refresh methods.
        /// </summary>
        public void CheckBidDataElementsForClean(List<Element> proceedElements)
        {
            performColoring = false;

            try
            {
                if (proceedElements != null && proceedElements.Count > 0)
                {
                    FilterAndSortControl.CollectUiData();
                    BidDataHolder.CheckTableForRemovedItems(null);
                    // refreshuje tree a zachovava nastaveni filteru
                    UpdateTree();
                    FilterAndSortControl.SetUiData();
                }
            }
            catch
            {
            }

            performColoring = true;
            ColorCells();
        }

        /// <summary>
        /// Like RefreshDataLIGHT, but refills element info together with the selected parameters'
        /// values for the remaining elements.
        /// </summary>
        public void RefreshDataLightByUpdatingInfoAndSavedParameters(List<Element> proceedElements)
        {
            performColoring = false;

            try
            {
                if (proceedElements != null && proceedElements.Count > 0)
                {
                    FilterAndSortControl.TemporaryStoreVisibleElements();

                    FilterAndSortControl.CollectUiData();
                    BidDataHolder.CheckTableForRemovedItems(null);
                    CollectorUtils.CheckElementListForDestroyesElements(ref proceedElements);
                    if (proceedElements != null && proceedElements.Count > 0)
                    {
                        BidDataHolder.RefillElementInfosAndSelectedParametersValues(proceedElements, null);
                    }
                    UpdateTree();

                    FilterAndSortControl.TemporaryRestoreSeenElements();

                    FilterAndSortControl.SetUiData();
                }
            }
            catch
            {
            }

            performColoring = true;

            ColorCells();
        }

        /// <summary>
        /// Refresh by all data - it is used when user updates the project (syncs with central)
        /// </summary>
        /// <param name="proceedElements">Given elements.</param>
        public void RefreshDataLightByUpdatingInfoAndSavedParametersWithoutRefreshigTree(List<Element> proceedElements)
        {
            // Updates the bound grid table in place without rebuilding the tree, so the current
            // rows and filter stay as they are.
            performColoring = false;

            try
            {
                if (proceedElements != null && proceedElements.Count > 0)
                {

                    // The bound source may be a DataTable or a DataView over one. If it is
                    // neither, dgvDataSource is null, the column loop throws into the empty catch,
                    // and nothing is refreshed.
                    DataTable dgvDataSource = this.dataGridView.DataSource is DataTable
                        ? (DataTable)this.dataGridView.DataSource
                        : (dataGridView.DataSource is DataView
                            ? (this.dataGridView.DataSource as DataView).Table
                            : null);

                    // Read-only columns are unlocked so the refill can write into them; their
                    // names are kept so exactly those columns are locked again afterwards.
                    var unlockedColumns = new HashSet<string>();

                    foreach (DataColumn c in dgvDataSource.Columns)
                    {
                        if (c.ReadOnly)
                        {
                            c.ReadOnly = false;
                            unlockedColumns.Add(c.ColumnName);
                        }
                    }
                        
                    // Removal and refill are done twice: once on the grid's own table, then with
                    // null as the other refresh methods pass it.
                    BidDataHolder.CheckTableForRemovedItems(dgvDataSource);
                    BidDataHolder.CheckTableForRemovedItems(null);
                    CollectorUtils.CheckElementListForDestroyesElements(ref proceedElements);
                    if (proceedElements != null && proceedElements.Count > 0)
                    {
                        BidDataHolder.RefillElementInfosAndSelectedParametersValues(proceedElements, dgvDataSource);
                        
                        BidDataHolder.RefillElementInfosAndSelectedParametersValues(proceedElements, null);
                    }

                    if (unlockedColumns != null && unlockedColumns.Count > 0)
                    {
                        foreach (string name in unlockedColumns)
                            dgvDataSource.Columns[name].ReadOnly = true;
                    }
                }
            }
            catch
            {
            }

            performColoring = true;

            ColorCells();
        }

        /// <summary>
        /// Refresh by all data - it is used when user updates the project (syncs with central)
        /// </summary>
        public void RefreshAllDataByUpdatingInfoAndSavedParameters()
        {
            // Refreshes every element's info and selected parameter values while keeping the
            // filter state; the refill is skipped when the table has no rows, and the tree is
            // rebuilt either way.
            performColoring = false;

            try
            {
                FilterAndSortControl.TemporaryStoreVisibleElements();

                FilterAndSortControl.CollectUiData();
                BidDataHolder.CheckTableForRemovedItems(null);
                if (BidDataHolder.DT != null && BidDataHolder.DT.Rows != null &&
                    BidDataHolder.DT.Rows.Count > 0)
                    BidDataHolder.RefillAllElementInfosAndSelectedParametersValues();
                UpdateTree();

                FilterAndSortControl.TemporaryRestoreSeenElements();

                FilterAndSortControl.SetUiData();
            }
            catch
            {
            }

            performColoring = true;
            ColorCells();
        }

        /// <summary>
        /// Refresh by all data - it is used when user updates the project (synces with central)
        /// </summary>
        public void RefreshTreeByEliminatingDestryedElementsInMainTable()
        {
            // Only drops rows of removed items and rebuilds the tree; values of the remaining rows
            // are not refilled.
            performColoring = false;

            try
            {
                FilterAndSortControl.TemporaryStoreVisibleElements();

                FilterAndSortControl.CollectUiData();
                BidDataHolder.CheckTableForRemovedItems(null);
                UpdateTree();

                FilterAndSortControl.TemporaryRestoreSeenElements();

                FilterAndSortControl.SetUiData();
            }
            catch
            {
            }

            performColoring = true;
            ColorCells();
        }

        public List<Category> ExtractAvailableCategoriesFromElements(List<Element> elements)
        {
            // With exactly one current category, the holder's own category list is returned and
            // the elements are ignored. Example: with [Walls] selected, the result is [Walls] even
            // if the elements include doors; otherwise the categories are derived from the
            // elements.
            if (BidDataHolder.Categories.Count == 1)
                return BidDataHolder.Categories;

            return CategoryUtils.ExtractAvailableCategoriesFromElements(elements);
        }


        #endregion

    }
}
