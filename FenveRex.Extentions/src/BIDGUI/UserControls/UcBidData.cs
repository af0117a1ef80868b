/*
 * Command handlers for a user control that shows element data as a tree beside a DataGridView. The
 * handlers cover clipboard copy, whole-column selection, row and element deletion, distinct-value
 * filtering, filtering by the Revit selection or by selected cells, multi-field sorting, sort-mark
 * numbering and filter removal. Filtering and sorting go through FilterAndSortControl, element
 * lookups through BidDataHolder, and model edits through DocumentHolder. Deletion and sort marking
 * are wrapped in an Action and passed to TaskExecutor with ModelessDomainName. Their task methods
 * open a transaction and end it again in a finally block. Deleting rows also keeps the _newOldRows
 * map in step with the grid.
 */
using System;
using NordeMex.GlobalConstants;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Text;
using Autodesk.Revit.DB;
using Tallenex;
using Gui = Tallenex.Gui;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.BIDGUI.Forms;
using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
using FenveRex.Extentions.BIDGUI.BidDataFormMultiConfiguration;
using FenveRex.Extentions.BIDGUI.Utils;
using NordeMex.ElementExtentions;
using NordeMex.Global;
using FenveRex.Extentions.BIDGUI.ElementViewController;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.SortGrids;
using FenveRex.Extentions.Common.Controls.SortMark;

namespace FenveRex.Extentions.BIDGUI.UserControls
{
    public partial class UcBidData : UserControl
    {
        #region Events

        /// <summary>
        /// Event, which started before columns selecting for extracting.
        /// </summary>
        public event EventHandler BeforeSelectColumns;

        /// <summary>
        /// Event, which started after columns selecting for extracting.
        /// </summary>
        public event EventHandler AfterSelectColumns;        

        /// <summary>
        /// Event, which started before deleting.
        /// </summary>
        public EventHandler BeforeDelete;
        /// <summary>
        /// Event, which started after deleting.
        /// </summary>
        public EventHandler AfterDelete;
        /// <summary>
        /// Event, which started after deleting.
        /// </summary>
        public event DataRowChangeEventHandler RowDeleted;

        /// <summary>
        /// Event, which started after deleting of selected rows.
        /// </summary>
        public EventHandler AfterDeletedAllOfSelected;

        public EventHandler BeforeConfigure;
        public EventHandler AfterConfigure;

        #endregion

        #region Members

        /// <summary>
        /// Cells captured by menuItemFilterBySelectedData_Click and used to build the grid row
        /// filter.
        /// </summary>
        private List<DataGridViewCell> selected;

        /// <summary>
        /// Copy buffer filled by menuItemCopy_Click, holding the selected cell values in ascending
        /// row-index order.
        /// </summary>
        private List<object> cellValues;

        public string ModelessDomainName;

        public bool ExecuteUpdater;
        protected bool allowCellValueChanged;
        public bool proceedTreeAfterSelect;
        public bool SetColumnsAutoWidth;
        private Dictionary<TreeNode, List<DataRow>> _treeRows;
        /// <summary>
        /// Maps each grid-bound DataRow to a second row; deleting a grid row also deletes its
        /// mapped row and removes the entry.
        /// </summary>
        public Dictionary<DataRow, DataRow> _newOldRows;
        private List<string> _groupFields;
        public string LibraryLocation;
        public FenveRex.Extentions.BIDGUI.CommandsController.BidDataCommandsController CommandsController;
        private NordeMex.ElementExtentions.DocumentContainer _docHolder;
        private BidDataHolder _bidDataHolder;
        private bool _allowMultiCategory;
        public bool CategoryMultiSelect;
        public InternalFilterAndSortControl FilterAndSortControl;
        public ElementInfoBidDataController FormContentController;
        public MultiConfigurationController FormMultiConfigurationController;
        public ElementViewControl _elementViewControl;
        public DynamicSectionBoxCreator _dynamicSectionBoxCreator;
        public ParameterDataManager ParameterData;
        public bool performColoring;

        private System.ComponentModel.IContainer components;
        public TreeView treeView;
        public DataGridView dataGridView;
        public TableLayoutPanel tableLayoutPanelTree;
        public SplitContainer splitContainerTreeAndDataGridView;
        public TableLayoutPanel tableLayoutPanelGrouping;
        public TableLayoutPanel tableLayoutPanelButtons;
        public TableLayoutPanel tableLayoutPanelLeftSide;
        private TableLayoutPanel tableLayoutPanelBottomStrip;
        private System.Windows.Forms.Label labelSelectedItems;
        private TableLayoutPanel tableLayoutPanelOKCancel;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonSelectParameters;
        private Button buttonSelectCategories;
        private Button buttonExport2Excel;
        private Button buttonDrawTable;
        private Button buttonConfigureGrouping;
        public TableLayoutPanel tableLayoutPanelMainControl;
        public TableLayoutPanel tableLayoutPanelDynamic;

        /// <summary>
        /// Opens a named transaction only when the control is modeless; otherwise the call does
        /// nothing.
        /// </summary>
        public void StartTransaction(string transactionName)
        {
            if (this.IsModeless)
            {
                this.DocumentHolder.StartTransaction(transactionName);
            }
        }
        /// <summary>
        /// Passes rollback and dispose to CommitTransaction, again only when modeless, so modal use
        /// leaves transaction handling to the caller.
        /// </summary>
        public void EndTransaction(bool rollback = false, bool dispose = false)
        {
            if (this.IsModeless)
            {
                this.DocumentHolder.CommitTransaction(rollback, dispose);
            }
        }
        /// <summary>
        /// Unlike StartTransaction, sub-transactions are started whether or not the control is
        /// modeless.
        /// </summary>
        public void StartSubTransaction()
        {
            this.DocumentHolder.StartSubTransaction();
        }
        public void EndSubTransaction(bool rollback = false, bool dispose = false)
        {
            this.DocumentHolder.CommitSubTransaction(rollback, dispose);
        }

        

        #region menuItemCopyToClipboard_Click

        public void menuItemCopyToClipboard_Click(object sender, EventArgs e)
        {

            // Clearing first means nothing stale stays on the clipboard when no cell is selected.
            Clipboard.Clear();
            if (this.dataGridView.SelectedCells.Count > 0)
            {
                Clipboard.SetDataObject(this.dataGridView.GetClipboardContent());
            }
        }

        #endregion

        #region menuItemSelectColumn_Click

        public void menuItemSelectColumn_Click(object sender, System.EventArgs e)
        {            
            // Nothing happens, and no events are raised, unless at least one cell is selected.
            if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0)
            {
                if (this.BeforeSelectColumns != null)
                {
                    this.BeforeSelectColumns(sender, e);
                }

                // Only the first selected cell's column is used. Its cell in every row is added to
                // the selection, and other selected cells stay selected.
                int colNumber = this.dataGridView.SelectedCells[0].OwningColumn.Index;

                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    row.Cells[colNumber].Selected = true;
                }

                if (this.AfterSelectColumns != null)
                {
                    this.AfterSelectColumns(sender, e);
                }             
            }
        }

        #endregion

        #region menuItemDeleteRows_Click

        public void menuItemDeleteRows_Click(object sender, EventArgs e)
        {
            // The deletion runs through TaskExecutor with ModelessDomainName rather than directly
            // on the UI event.
            Action task = delegate() { this.meuItemDeleteRows_ClickTask(sender, e); };
            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(task, this.ModelessDomainName);
        }

        private void meuItemDeleteRows_ClickTask(object sender, EventArgs e)
        {
            // Only whole selected rows count here; selecting single cells without their rows
            // deletes nothing.
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                try
                {
                    {
                        this.StartTransaction(sender.ToString());
                        if (this.BeforeDelete != null)
                        {
                            this.BeforeDelete.Invoke(sender, e);
                        }
                        // The DataRows are collected before any deletion, because deleting changes
                        // the rows behind SelectedRows while they are still being read.
                        List<DataRow> rows = new List<DataRow>(this.dataGridView.SelectedRows.Count);
                        ElementSet elementSetForDelete = new ElementSet();
                        foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
                        {
                            rows.Add(((DataRowView)row.DataBoundItem).Row);
                            // Elements are gathered only when the grid has the hidden element
                            // column; without it, only table rows are deleted.
                            if (row.DataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
                            {
                                this.ExtractElementForDelete(elementSetForDelete, row);
                            }
                        }
                        DataTable dataTable = ((DataTable)this.dataGridView.DataSource);
                        Gui.Forms.Progress.Show(Mui.Localization.GetString("messageBoxCaptionDeletingElements"), true);
                        Gui.Forms.Progress.ProgressMargue();
                        int count = rows.Count;
                        int total = rows.Count;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            Gui.Forms.Progress.SetComment(string.Format(Mui.Localization.GetString("messageDeletingElement"), count.ToString(),
                            total));
                            // A row missing from _newOldRows throws here, and the exception is
                            // swallowed by the empty catch, so the finally block then runs with
                            // rollback.
                            DataRow oldRow = this._newOldRows[rows[i]];
                            this._newOldRows.Remove(rows[i]);
                            oldRow.Delete();
                            // The mapped row is deleted before the grid row. DataRow.Delete
                            // removes rows that are in the Added state and marks the others as
                            // Deleted.
                            rows[i].Delete();
                            // count holds rows.Count, so this fires only on the last row; with 3
                            // rows it fires when i is 2. The finally block raises AfterDelete once
                            // more.
                            if (((count - 1) == i) && (this.AfterDelete != null) && this.AfterDelete != null)
                            {
                                this.AfterDelete(sender, e);
                            }
                        }
                        if ((elementSetForDelete != null) && (elementSetForDelete.Size > 0))
                        {
                            // The holder's optional filter can narrow the element set before any
                            // model elements are deleted.
                            if (this.BidDataHolder.FilterElementsForDelete != null)
                            {
                                elementSetForDelete = this.BidDataHolder.FilterElementsForDelete(elementSetForDelete);
                            }
                            this.DeleteElements(elementSetForDelete);
                        }
                        if (this.AfterDeletedAllOfSelected != null)
                        {
                            this.AfterDeletedAllOfSelected(sender, e);
                        }

                        ProgressUtilities.Hide();
                        // The tree is rebuilt after deletion, so its node counts reflect the
                        // removed rows before the transaction is committed.
                        this.UpdateTree();
                        this.EndTransaction(false);
                    }
                }
                catch { }
                finally
                {
                    // The finally block always ends the transaction with rollback and raises
                    // AfterDelete, on success and on failure alike.
                    this.EndTransaction(true);

                    if (this.AfterDelete != null)
                    {
                        this.AfterDelete(sender, e);
                    }
                }
            }
            // The progress window is hidden again here, which also covers the path where no rows
            // were selected.
            ProgressUtilities.Hide();
        }

        /// <summary>
        /// Accepts either a Revit Element or an ElementInfoCS in the hidden element cell. Other
        /// cell values, and insert failures, add nothing to the set.
        /// </summary>
        protected void ExtractElementForDelete(ElementSet elementSetForDelete, DataGridViewRow row)
        {
            if (row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is Element)
            {
                Element value = row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as Element;
                {
                    try
                    {
                        elementSetForDelete.Insert(value);
                    }
                    catch { }
                }
            }
            
            if (row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is ElementInfoCS)
            {
                ElementInfoCS value = row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as ElementInfoCS;
                if (value != null && value.Element != null)
                {
                    try
                    {
                        elementSetForDelete.Insert(value.Element);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Empty or null sets are skipped. Failures from the document utility are swallowed, so
        /// table rows already deleted stay deleted in the grid.
        /// </summary>
        protected void DeleteElements(ElementSet elementSetForDelete)
        {
            try
            {
                if (elementSetForDelete != null && elementSetForDelete.Size > 0)
                {
                    NordeMex.ElementUtils.DocumentUtils.DeleteElement(
                        this.DocumentHolder.CurrentProjectDocument, elementSetForDelete);
                }
            }
            catch { }
        }

        #endregion

        #region menuItemDistinctValues_Click
        public void menuItemDistinctValues_Click(object sender, EventArgs e)
        {
            // Collects the distinct columns of the selected cells; selecting several cells in one
            // column yields that column once.
            var selectedColumns = this.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                .Where(p => p.Selected == true).Select(y => y.OwningColumn).Distinct();

            DataTable table = new DataTable();
            Dictionary<string, string> columnNameHeaderText = new Dictionary<string, string>();
            foreach (DataGridViewColumn col in this.dataGridView.Columns)
            {
                if (selectedColumns.Contains(col))
                {
                    if (!table.Columns.Contains(col.Name))
                    {
                        table.Columns.Add(col.Name, col.ValueType);
                        columnNameHeaderText.Add(col.Name, col.HeaderText);
                    }
                }
            }

            // The distinct, visible, sorted values of each column are packed into rows by index k,
            // independently per column. If column A has 3 values and column B has 5, the table has
            // 5 rows and A is empty in rows 3 and 4.
            foreach (var column in selectedColumns)
            {
                var query = from item in this.dataGridView.Rows.Cast<DataGridViewRow>()
                            where item.Visible == true
                            orderby item.Cells[column.Name].Value
                            select item.Cells[column.Name].Value;
                            

                int k = 0;
                foreach (var value in query.Distinct())
                {
                    DataRow newRow;
                    if (k < table.Rows.Count)
                    {
                        newRow = table.Rows[k];
                    }
                    else
                    {
                        newRow = table.NewRow();
                        table.Rows.Add(newRow);
                    }
                    // Existing rows are reused first, so the row count equals the largest
                    // distinct-value count among the selected columns.
                    newRow[column.Name] = value;
                    k++;
                }
            }

            DistinctValuesForm form = new DistinctValuesForm(table, columnNameHeaderText);
            // Allows 120 pixels per column. The width is applied only when it lies between 300 and
            // the control's width: 4 columns give 480, while 2 columns give 240 and keep the
            // form's default width.
            double formWidth = table.Columns.Count * 120;
            if (formWidth < this.Width && formWidth > 300)
            {
                form.Width = (int)formWidth;
            }

            form.ShowDialog();

            if (form.DialogResult == DialogResult.OK)
            {
                // This local list shadows the selected field, so the field is not changed here.
                List<DataGridViewCell> selected = new List<DataGridViewCell>();

                // Each value picked in the form is mapped back to the first grid row with an equal
                // value in the same-named column, and that cell becomes the filter input.
                foreach (DataGridViewCell cell in form.SelectedCells)
                {
                    foreach (DataGridViewRow row in this.dataGridView.Rows)
                    {
                        if (cell.Value.Equals(row.Cells[cell.OwningColumn.Name].Value))
                        {
                            selected.Add(row.Cells[cell.OwningColumn.Name]);
                            break;
                        }                        
                    }
                }

                this.FilterAndSortControl.RowFilterGrid = this.FilterAndSortControl.GetDictionary(selected);
                this.FilterAndSortControl.FilterByCells(selected);
            }
        }
        #endregion

        #region menuItemFilterSelectedEleemnts_Click

        public void menuItemFilterSelectedEleemnts_Click(object sender, EventArgs e)
        {
            try
            {
                // Requires categories on the holder. The Revit UI selection is narrowed to those
                // categories, converted to element info and shown through FilterAndSortControl.
                // Any exception is ignored.
                if (this.BidDataHolder.CategoriesAreSet())
                {
                    var categories = this.BidDataHolder.CategoriesId;
                    if (categories != null && categories.Count > 0)
                    {
                        var selectedElements = NordeMex.ElementUtils.SelectionUtils.GetElementsFromSelection(this.BidDataHolder.DocumentHolder.ActiveUiDocument, categories);
                        if (selectedElements != null && selectedElements.Count > 0)
                        {
                            var elementInfo = this.BidDataHolder.ConvertElementsToElementInfo(selectedElements);
                            if (elementInfo != null && elementInfo.Count > 0)
                            {
                                this.FilterAndSortControl.ShowSelectedElements(elementInfo);
                            }
                        }

                    }
                }
            }
            catch { }

        }
        #endregion

        #region menuItemFilterBySelectedData_Click

        public void menuItemFilterBySelectedData_Click(object sender, System.EventArgs e)
        {
            // Unlike the distinct-values path, the cells are stored in the field, and filtering is
            // applied through the RowFilterGrid dictionary rather than through the cell list.
            selected = new List<DataGridViewCell>();

            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                selected.Add(cell);

            this.FilterAndSortControl.RowFilterGrid = this.FilterAndSortControl.GetDictionary(selected);
            this.FilterAndSortControl.FilterByCells(this.FilterAndSortControl.RowFilterGrid);
        }

        #endregion

        #region menuItemSort_Click

        /// <summary>
        /// Permormms sorting
        /// </summary>
        public void menuItemSort_Click(object sender, System.EventArgs e)
        {
            // The controller derives the available and selected sort fields from the current grid,
            // and FormSortDgv edits them.
            BidDataSortControler controler = new BidDataSortControler(this.dataGridView);

            BidDataFormInfoPersistance.ElementFilter filter;
            ElementFilterSelected filterSelected;
            controler.GetFilter(out filter, out filterSelected);

            try
            {
                // Remembers the first selected cell's position. With no selection,
                // SelectedCells[0] throws and both indexes become -1.
                this.FilterAndSortControl.ColumnIndex = this.dataGridView.SelectedCells[0].ColumnIndex;
                this.FilterAndSortControl.RowIndex = this.dataGridView.SelectedCells[0].RowIndex;
            }
            catch
            {
                this.FilterAndSortControl.ColumnIndex = -1;
                this.FilterAndSortControl.RowIndex = -1;
            }

            FormSortDgv formSort = new FormSortDgv(filter, filterSelected, Mui.Localization.GetString("message052"));
            formSort.ShowDialog();

            if (formSort.DialogResult == DialogResult.OK)
            {
                try
                {
                    List<string> FieldsForSorting = filter.DeserializeSelected().Fields;

                    // After sorting, the current cell is restored to the same row and column
                    // index. That position may now hold a different record.
                    this.FilterAndSortControl.SortDataGridView(FieldsForSorting);
                    if (this.FilterAndSortControl.ColumnIndex >= 0 && this.FilterAndSortControl.RowIndex >= 0)
                    {
                        try
                        {
                            this.dataGridView.CurrentCell = this.dataGridView.Rows[this.FilterAndSortControl.RowIndex].Cells[this.FilterAndSortControl.ColumnIndex];
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    NordeMex.DebugUtilities.DebugUtils.WriteLine("miSort_Click(object sender, EventArgs e)", ex);
                }
            }
            // The saved position is cleared whether the dialog was confirmed or not.
            this.FilterAndSortControl.ColumnIndex = -1;
            this.FilterAndSortControl.RowIndex = -1;
        }
        #endregion

        #region menuItemSortMark_Click
        public void menuItemSortMark_Click(object sender, EventArgs e)
        {
            Action task = delegate() { this.menuItemSortMark_ClickTask(sender, e); };
            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(task, this.ModelessDomainName);
        }

        public void menuItemSortMark_ClickTask(object sender, EventArgs e)
        {
            try
            {
                string parameterName = null;
                var selectedElements = BidDataUtils.GetSelectedElements(this.dataGridView);
                // When fewer than two grid elements are selected, every element in the grid rows
                // is numbered instead.
                if (selectedElements == null || selectedElements != null && (selectedElements.Count == 0 || selectedElements.Count == 1))
                {
                    selectedElements = BidDataUtils.GetGridViewRowsElements(this.dataGridView);
                }

                if (selectedElements != null && selectedElements.Count > 0)
                {
                    StartTransaction(Tallenex.Mui.Localization.GetString("FormSortMark_TabPageSortMark"));

                    var avaCategories = this.ExtractAvailableCategoriesFromElements(selectedElements);
                    // When the elements are all Grids, the whole Grids category is sorted with
                    // SortGrids instead of the selected set.
                    if (avaCategories.Count == 1 && avaCategories[0].Id.IntegerValue == (int)BuiltInCategory.OST_Grids)
                    {
                        selectedElements = this.BidDataHolder.GetAllElementsAsElementsForCategory((int)BuiltInCategory.OST_Grids);
                        if (selectedElements != null && selectedElements.Count > 0)
                        {                            
                            SortGrids.Sort(this.DocumentHolder.CurrentProjectDocument, true, null, selectedElements);
                            
                            this.EndTransaction(false);
                            // The Name constant is the fallback column name, replaced by the
                            // localized label of DATUM_TEXT when one is available.
                            parameterName = GlobalConstants.ParameterName_Name;
                            try
                            {
                                var datumTextLabel = LabelUtils.GetLabelFor(BuiltInParameter.DATUM_TEXT);
                                if (!string.IsNullOrWhiteSpace(datumTextLabel)) parameterName = datumTextLabel;
                            }
                            catch { }

                            // Both checks run before the refresh. The second flag passed to
                            // RefreshDataLIGHT is true if either the name or the type parameter
                            // had to be added.
                            bool nameSortMarkParameterIsNew = this.AddToSelectedAndAllParametersIfNotExist(parameterName, selectedElements);
                            bool typeParameterIsNew = this.AddToSelectedAndAllParametersIfNotExist(
                                NordeMex.ElementExtentions.ParameterInfo.GetTypeParameterInfo());
                            this.RefreshDataLIGHT(selectedElements,
                                new List<string>()
                                    {
                                        parameterName,
                                        GlobalConstants.ParameterName_Type
                                    }, 
                                    nameSortMarkParameterIsNew || typeParameterIsNew);
                        }
                    }
                    else
                    {
                        Parameter parameter = null;
                        // Otherwise the user chooses the parameter that receives the mark, and the
                        // first element's category is passed to SortMark.Sort.
                        if (ParameterSelectionUtils.GetParameterForSortMark(this.dataGridView,
                            this.DocumentHolder.CurrentProjectDocument, ref parameterName, ref parameter, selectedElements))
                        {
                            List<Element> resultElements = null;

                            if (SortMark.Sort(this.DocumentHolder.UiApp,
                                selectedElements[0].Category,
                                parameterName, ref selectedElements, out resultElements, this.LibraryLocation, false, true))
                            {
                                bool parameterAdded = this.AddToSelectedAndAllParametersIfNotExist(parameterName, resultElements);

                                // The transaction is committed only after a successful sort; a
                                // declined choice or a failed sort leaves it to the finally block.
                                this.EndTransaction(false);

                                this.RefreshDataLIGHT(resultElements,
                                    new List<string>() { parameterName }, parameterAdded);
                            }
                        }
                        
                    }
                }
            }
            catch { }
            finally
            {
                // Runs after every path, including the committed ones, and ends the transaction
                // with rollback.
                this.EndTransaction(true);
            }
            Gui.Forms.Progress.Hide();
        }
        #endregion

        #region menuItemRemoveFilter_Click

        public void menuItemRemoveFilter_Click(object sender, System.EventArgs e)
        {
            // Re-runs the tree selection handler on the current node after setting
            // _resetRowFilterGrid, so the handler sees the reset request when it reloads the rows.
            TreeViewEventArgs args = new TreeViewEventArgs(this.treeView.SelectedNode);            
            this.FilterAndSortControl._resetRowFilterGrid = true;
            this.treeView_AfterSelect(sender, args);
        }

        #endregion

        #region menuItemCopy_Click

        public void menuItemCopy_Click(object sender, System.EventArgs e)
        {
            this.cellValues = new List<object>();
            // The values are keyed by row index, so the copy follows top-to-bottom order whatever
            // the selection order; cells in rows 5, 2 and 7 give the values of rows 2, 5 and 7.
            Dictionary<int, object> cellValues = new Dictionary<int, object>();
            try
            {
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    // Two selected cells in one row repeat a key and make Add throw, which leaves
                    // the copy buffer empty.
                    cellValues.Add(cell.RowIndex, cell.Value);
                }

                if (cellValues != null && cellValues.Count > 0)
                {
                    this.cellValues.AddRange(cellValues.OrderBy(p => p.Key)
                    .ToDictionary(x => x.Key, x => x.Value).Values);
                }
                
            }
            catch
            {
                this.cellValues = new List<object>();
            }
        }

        #endregion

        #endregion
    }
}
