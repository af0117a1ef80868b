/*
 * Shows a table of element data as a grouping tree beside an editable grid, for hosting in a Revit
 * add-in form. Init stores the full table and reads the grouping fields from the controller's
 * filter, then UpdateTree builds one tree level per group field and maps each deepest node to its
 * source rows. Selecting a node copies that subtree's rows into a fresh temporary table, binds it
 * to the grid and records each copy against its source row in _newOldRows. Cell filters, sorting,
 * search and distinct-value picking all rebuild a new temporary table from the displayed rows and
 * carry that map forward. Edits and deletions reach the full table, and optionally the document,
 * through the map. CollectUiData and SetUiData save and restore sort, filter path and current cell
 * around a regrouping, and public events let the host form take part in each step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using NordeMex.DebugUtilities;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Tallenex.Mui;
using MUI = Tallenex.Mui;
using FenveRex.Extentions;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Common.EventHandlers;
using FenveRex.Extentions.Forms;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;

using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using Tallenex.Gui.Forms;
using NordeMex.Global;
using NordeMex.ElementUtils;
using NordeMex.Utilities;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The grid never binds _dataTable directly: it always shows a temporary copy built by
    /// GetTmpTable, so any code that reads grid rows must go through _newOldRows to reach the real
    /// rows.
    /// </summary>
    public class BidBrowser : UserControl
    {
        /// <summary>
        /// Passed, together with _elements, to RefillDataTable when newly selected field groups
        /// need more columns; only the six-argument Init sets it.
        /// </summary>
        private List<Autodesk.Revit.DB.Document> _allDocuments;
        /// <summary>
        /// Source elements from which FillMoreElementInfoIfNeeded can refill the table; only the
        /// six-argument Init sets it, so the other overloads leave it null.
        /// </summary>
        public List<NordeMex.ElementExtentions.ElementInfoCS> _elements;
        public List<NordeMex.ElementExtentions.ParameterInfo> _allParameters;  
        public List<NordeMex.ElementExtentions.ParameterInfo> _selectedParameter;
        /// <summary>
        /// Full data table. The tree is built from its DefaultView, grid rows are copies of its
        /// rows, and edits and deletions are pushed back into it.
        /// </summary>
        public DataTable _dataTable;
        
        /// <summary>
        /// Guard for SetData: while true, SetData returns at once and treeView_AfterSelect does not
        /// rebuild RowFilter, so a path being restored is not overwritten by the selection it
        /// causes. treeView_MouseClick and SetUiData set it back to false.
        /// </summary>
        public bool DataSettingsStarted;
        /// <summary>
        /// When true, UpdateTree sorts the default view by the group fields only while it builds,
        /// so sibling nodes are created in sorted order.
        /// </summary>
        public bool SortTreeView;
        /// <summary>
        /// Field names of the last grid sort; CollectUiData saves a copy and SetUiData reapplies it
        /// after a regrouping.
        /// </summary>
        public List<string> Sort = new List<string>();
        /// <summary>
        /// Path of node texts from the root downwards: entry i is matched against the node texts at
        /// depth i + 1 by ExpandNodes. A host form implementing IBidBrowserForm fills it on each
        /// tree selection; otherwise it is cleared.
        /// </summary>
        public List<KeyValue> RowFilter = new List<KeyValue>();
        /// <summary>
        /// Column name and value-text pairs of the last cell filter, kept so SetUiData can apply it
        /// again to a freshly bound grid by name, since the cell objects it came from are gone
        /// after rebinding.
        /// </summary>
        public List<KeyValue> RowFilterGrid = new List<KeyValue>();
        /// <summary>
        /// Saved current-cell position in the grid; -1 in either index means no cell to restore.
        /// Every restore path resets both indexes to -1.
        /// </summary>
        public int ColumnIndex = -1;
        public int RowIndex = -1;
        /// <summary>
        /// One-shot skip: when false, the next ShowTmpTable leaves the grid bound as it is, sets
        /// this back to true and returns, so a host can suppress one rebind.
        /// </summary>
        public bool RefreshDataNeeded = true;
        /// <summary>
        /// Holds Sort between CollectUiData and SetUiData; SetUiData empties it, so a second
        /// SetUiData without a new CollectUiData restores no sort.
        /// </summary>
        private List<string> _sortTmp = new List<string>();
        /// <summary>
        /// Holds RowFilter between CollectUiData and SetUiData; an empty list makes SetUiData skip
        /// re-selecting the tree path.
        /// </summary>
        public List<KeyValue> _rowFilterTmp = new List<KeyValue>();
        /// <summary>
        /// These three flags are read each time the context menu opens, so changing them takes
        /// effect at the next opening.
        /// </summary>
        public bool hideCopyRow = true;
        public bool hideInserRow = true;
        public bool hideSearch = true;
        // EVENTS
        public event EventHandler DataSourceChanged;
        public event EventHandler TreeAfterSelect;
        public event EventHandler DataUpdate;
        /// <summary>
        /// This class never raises this event; whether it has subscribers only decides if
        /// miDeleteRows gathers document elements and deletes them through DeleteElements.
        /// </summary>
        public event DataRowChangeEventHandler RowDeleted;
        public event EventHandler BeforeConfigure;
        public event EventHandler AfterConfigure;
        public event EventHandler BeforeSelectColumns;
        public event EventHandler AfterSelectColumns;        
        public event EventHandler BeforeDelete;
        public event EventHandler AfterDelete;
        public event EventHandler AfterInsert;
        /// <summary>
        /// Raised by the insert menu item; the control adds no row itself, so subscribers must
        /// insert into the table and rebuild the tree.
        /// </summary>
        public event EventHandler InsertNewDataRow;
        /// <summary>
        /// When subscribed, this replaces the built-in sort: the handler gets the displayed table,
        /// an empty temporary table with the grid schema, the field list and the cleared
        /// _newOldRows, and must fill both the table and the map.
        /// </summary>
        public event SortDataEventHandler SortDataEvent;
        public delegate void SortDataEventHandler(object sender, BidBrowserSortDataEventArgs e);


        /// <summary>
        /// Map from displayed copy rows to the source rows they came from; each rebind replaces its
        /// content, so entries are only valid for the grid's current data source.
        /// </summary>
        public Dictionary<DataRow, DataRow> NewOldRows
        {
            get { return _newOldRows; }
        }
        public ContextMenuStrip GridContextMenu
        {
            get { return cmGrid; }
        }
        public DataGridView DataGridView
        {
            get { return dataGridView; }
        }
        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; }
        }
        /// <summary>
        /// Group field names read from the controller's filter; their order sets the tree levels
        /// and the leading grid columns.
        /// </summary>
        public List<string> GroupFields
        {
            get { return _groupFields; }
        }
        public ElementFilterSelected FilterSelected
        {
            get
            {
                return _filterSelected;
            }
        }
        public Button GenericButton
        {
            get { return btGeneric; }
        }
        public Button GenericButton1
        {
            get { return btGeneric1; }
        }
        public Button ConfigureGroupingButton
        {
            get { return buttonConfigureGrouping; }
        }
        public TreeView TreeView
        {
            get
            {
                return treeView;
            }
        }
              

        /// <summary>
        /// Distinct owning columns of all selected cells; cmGrid_Opening enables the single-column
        /// menu items only when this yields exactly one column.
        /// </summary>
        private List<DataGridViewColumn> GetSelectedColumns()
        {
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
        }

        /// <summary>
        /// The designer builds the controls; at run time texts are localized, the row maps are
        /// created and the buttons and menu stay disabled until Init supplies the table, app and
        /// controller their handlers need.
        /// </summary>
        public BidBrowser()
        {
            InitializeComponent();

            try
            {
                // The draw-table button is hidden here, and the Enabled changes below and in Init
                // do not make it visible again.
                if (buttonDrawTable != null)
                {
                    buttonDrawTable.Visible = false;
                }
            }
            catch
            {
            }

            if (!DesignMode)
            {
                MUI.Localization.SetControlsText(this);
                SetMenuItemsMultiLanguage();
                // These dictionaries are created only here; UpdateTree, ShowTmpTable and the row
                // handlers use them without null checks.
                _treeRows = new Dictionary<TreeNode, List<DataRow>>();
                _newOldRows = new Dictionary<DataRow, DataRow>();
                _columnsWidths = new Dictionary<string, int>();
                buttonConfigureGrouping.Enabled = false;
                buttonExport2Excel.Enabled = false;
                buttonDrawTable.Enabled = false;
                cmGrid.Enabled = false;
                
            }
        }
        
        // INITIALIZE
        private void SetMenuItemsMultiLanguage()
        {
            // Each menu item's text is looked up by a resource key equal to its designer Name,
            // after SetControlsText has set the other control texts.
            menuItemDeleteRows.Text = MUI.Localization.GetString("menuItemDeleteRows");
            menuItemChangeValue.Text = MUI.Localization.GetString("menuItemChangeValue");
            menuItemSelectColumn.Text = MUI.Localization.GetString("menuItemSelectColumn");
            menuItemSort.Text = MUI.Localization.GetString("menuItemSort");
            menuItemFilterBySelectedData.Text = MUI.Localization.GetString("menuItemFilterBySelectedData");
            menuItemDistinctValues.Text = MUI.Localization.GetString("menuItemDistinctValues");
            menuItemRemoveFilter.Text = MUI.Localization.GetString("menuItemRemoveFilter");
            menuItemCopyToClipboard.Text = MUI.Localization.GetString("menuItemCopyToClipboard");
            menuItemCopyDataRow.Text = MUI.Localization.GetString("menuItemCopyDataRow");
            menuItemInsertNewDataRow.Text = MUI.Localization.GetString("menuItemInsertNewDataRow");
            menuItemSearch.Text = MUI.Localization.GetString("menuItemSearch");
        }

        /// <summary>
        /// Must run before any interaction. GetFilter fills _filter and _filterSelected, the
        /// selected fields become the grouping levels, and UpdateTree selects the new root node,
        /// which raises AfterSelect and makes the first grid bind.
        /// </summary>
        public void Init(Autodesk.Revit.UI.UIApplication uiApp, DataTable dataTable, BidBrowserControler controler)
        {
            _dataTable = dataTable;
            _uiApp = uiApp;
            _controler = controler;
            // Only the active document's project name is used, to label the tree root.
            _document = uiApp.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _controler.GetFilter(out _filter, out _filterSelected);
            _groupFields = _filter.DeserializeSelected().Fields;
            UpdateTree();
            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;
        }

        /// <summary>
        /// Visible columns are stored before delegating so that GetTmpTable already limits the grid
        /// columns during the first bind started by UpdateTree.
        /// </summary>
        public void Init(Autodesk.Revit.UI.UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler)
        {
            _visibleColumns = visibleColumns;
            Init(uiApp, dataTable, controler);
        }

        /// <summary>
        /// Also keeps the source elements and documents so FillMoreElementInfoIfNeeded can later
        /// add columns for newly selected field groups.
        /// </summary>
        public void Init(Autodesk.Revit.UI.UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, List<ElementInfoCS> elements, List<Document> allDocuments)
        {
            _allDocuments = allDocuments;
            _elements = elements;
            _visibleColumns = visibleColumns;
            Init(uiApp, dataTable, controler);
        }
        
        private void buttonExport2Excel_Click(object sender, EventArgs e)
        {
            // Works on the grid, so only what the current temporary table shows is exported, not
            // the full table.
            FenveRex.Extentions.Export.Excel.ExportToExcel(dataGridView);
        }

        private void buttonDrawTable_Click(object sender, EventArgs e)
        {
            FenveRex.Extentions.DrawDataTable.TableDataFormatForm tableForm;
            FindForm();
            // Turning off user row adding keeps the grid free of the empty new-row placeholder
            // before it is handed to the table form.
            dataGridView.AllowUserToAddRows = false;
            tableForm = new FenveRex.Extentions.DrawDataTable.TableDataFormatForm(dataGridView, _uiApp, buttonDrawTable.Text, null);
            tableForm.ShowDialog();
        }

        private void miCopyToClipboard_Click(object sender, EventArgs e)
        {
            // The clipboard is cleared first, so with no selected cells it ends up empty instead
            // of keeping older content.
            Clipboard.Clear();

            if (dataGridView.SelectedCells.Count > 0)
                Clipboard.SetDataObject(dataGridView.GetClipboardContent());
        }

        /// <summary>
        /// Takes the first visible column among the selected cells and selects that column's cell
        /// in every grid row, adding to the current selection rather than replacing it.
        /// </summary>
        private void miSelectColumn_Click(object sender, EventArgs e)
        {
            if (BeforeSelectColumns != null)
                BeforeSelectColumns(sender, e);

            var selectedColumn = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct().FirstOrDefault();
            if (selectedColumn != null)
                foreach (DataGridViewRow row in dataGridView.Rows)
                    row.Cells[selectedColumn.Index].Selected = true;

            if (AfterSelectColumns != null)
                AfterSelectColumns(sender, e);
        }

        /// <summary>
        /// Replays the selection of the current node, which rebuilds the grid from _treeRows and
        /// drops any cell filter from the view while RowFilterGrid itself is kept.
        /// </summary>
        public void Refresh()
        {
            TreeViewEventArgs tvea = new TreeViewEventArgs(treeView.SelectedNode);
            treeView_AfterSelect(treeView, tvea);
        }

        /// <summary>
        /// The flag makes the replayed selection empty RowFilterGrid, but only if
        /// DataSettingsStarted is false; with it true the grid is rebuilt while RowFilterGrid is
        /// kept.
        /// </summary>
        private void miRemoveFilter_Click(object sender, EventArgs e)
        {
            TreeViewEventArgs tvea = new TreeViewEventArgs(treeView.SelectedNode);
            _resetRowFilterGrid = true;
            treeView_AfterSelect(sender, tvea);
        }

        /// <summary>
        /// Event-handler signature so it can be wired to a host event. The fresh filter from the
        /// controller is compared with _filterSelected, which stays as read at the last Init or
        /// configure, and only groups not in it cause a refill of _dataTable followed by a tree
        /// rebuild.
        /// </summary>
        public void FillMoreElementInfoIfNeeded(object sender, EventArgs e)
        {
            ElementFilterSelected filterSelected;
            ElementFilter filter;
            _controler.GetFilter(out filter, out filterSelected);
            ElementFieldGroups addGroups = GetNewlyAddedGroups(filterSelected.Groups);
            if (addGroups != ElementFieldGroups.cNone)
            {
                ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);
                Dictionary<string, ParameterInfo> commonParameters = new Dictionary<string, ParameterInfo>();
                HashSet<string> allFieldNamesForFilter = new HashSet<string>();
                // Starts as a copy of the empty commonParameters, so both parameter dictionaries
                // begin empty for the refill.
                Dictionary<string, ParameterInfo> allElementParameters = new Dictionary<string, ParameterInfo>(commonParameters);
                _dataTable = elementsToDataTable.RefillDataTable(_elements, allFieldNamesForFilter, ref commonParameters, ref allElementParameters, _allDocuments, true, _dataTable, addGroups, _allDocuments);
                UpdateTree();
            }
        }

        /// <summary>
        /// Turns group names that are in groupList but not yet in _filterSelected.Groups into
        /// combined flags. For example, with groupList holding Common and Cost and _filterSelected
        /// holding Common, the result is cCost alone; names matching none of the five constants add
        /// nothing, and cNone means no refill is needed.
        /// </summary>
        public ElementFieldGroups GetNewlyAddedGroups(List<string> groupList)
        {
            ElementFieldGroups result = ElementFieldGroups.cNone;
            foreach (string group in groupList)
            {
                if (!_filterSelected.Groups.Contains(group))
                {
                    if (group == GlobalConstantsBid.GroupingCategory_Architectural)
                    {
                        result = result | ElementFieldGroups.cArchitectural;
                    }
                    if (group == GlobalConstantsBid.GroupingCategory_Common)
                    {
                        result = result | ElementFieldGroups.cCommon;
                    }
                    if (group == GlobalConstantsBid.GroupingCategory_Host)
                    {
                        result = result | ElementFieldGroups.cHost;
                    }
                    if (group == GlobalConstantsBid.GroupingCategory_Mechanical)
                    {
                        result = result | ElementFieldGroups.cMechanical;
                    }
                    if (group == GlobalConstantsBid.GroupingCategory_Cost)
                    {
                        result = result | ElementFieldGroups.cCost;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Virtual so a host subclass can extend it. On OK, CollectUiData saves the sort, path and
        /// current cell while the old grid is still bound; then the groups are reread from _filter,
        /// which the dialog was given, the tree is rebuilt, AfterConfigure runs and SetUiData
        /// restores the saved state on the new grid.
        /// </summary>
        protected virtual void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            if (BeforeConfigure != null)
                BeforeConfigure(sender, e);

            // Stays false when the dialog is cancelled, so overrides can tell whether the
            // regrouping actually happened.
            ConfigureGroupingOK = false;
            _controler.GetFilter(out _filter, out _filterSelected);

            FormConfgirueFilter f = new FormConfgirueFilter(_filter, _filterSelected, (sender as Button).Text);
            f.ShowDialog();
            if (f.DialogResult == DialogResult.OK)
            {
                CollectUiData();
                _groupFields = _filter.DeserializeSelected().Fields;
                UpdateTree();
                ConfigureGroupingOK = true;

                if (AfterConfigure != null)
                    AfterConfigure(sender, e);

                SetUiData();
            }
        }

        /// <summary>
        /// Set only on the OK path of buttonConfigureGrouping_Click.
        /// </summary>
        protected bool ConfigureGroupingOK;

        /// <summary>
        /// Maps the deepest node a row reaches to the source rows grouped there; showing a higher
        /// node collects rows from all its descendants. With no group fields present in the table,
        /// every row maps to the root.
        /// </summary>
        private Dictionary<TreeNode, List<DataRow>> _treeRows;

        private ElementFilter _filter;
        private ElementFilterSelected _filterSelected;

        private List<string> _groupFields;
        /// <summary>
        /// Items are: new rows (created by BidBrowserForm) -> Old rows (from the BID database)
        /// </summary>
        private Dictionary<DataRow, DataRow> _newOldRows;
        /// <summary>
        /// Null means all table columns are shown; otherwise only the listed names that exist in
        /// the table, in list order.
        /// </summary>
        private List<string> _visibleColumns;
        private Autodesk.Revit.DB.Document _document;
        private Autodesk.Revit.UI.UIDocument _uidoc;
        public Autodesk.Revit.UI.UIApplication _uiApp;
        private BidBrowserControler _controler;
        /// <summary>
        /// Column widths by column name, recorded when the user resizes and reapplied by
        /// ShowTmpTable after each rebind.
        /// </summary>
        private Dictionary<string, int> _columnsWidths;
        /// <summary>
        /// Set by the grid's Sorted event and consumed by the next header click, which acts only
        /// while it is true.
        /// </summary>
        private bool sorted = false;

        /// <summary>
        /// When true and DataSettingsStarted is false, the next tree selection empties
        /// RowFilterGrid.
        /// </summary>
        public bool _resetRowFilterGrid;
        /// <summary>
        /// One-shot: the next context-menu opening removes the last separator and clears this flag,
        /// so later openings remove nothing more.
        /// </summary>
        public bool hideLastSeparator;

        /// <summary>
        /// Copies, not references, are kept, so SetData and filters that replace Sort and RowFilter
        /// during the rebuild cannot change the saved values. Reading the first selected cell
        /// throws when nothing is selected, which is caught and stored as -1, -1.
        /// </summary>
        public void CollectUiData()
        {
            _sortTmp = StringUtils.Clone(Sort);
            _rowFilterTmp = KeyValue.Clone(RowFilter);


            try
            {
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

        /// <summary>
        /// The order matters: the tree path is reselected first, which rebinds the grid; then the
        /// cell filter runs over those rows; then the sort runs over what the filter left; and only
        /// then is the current cell restored. The saved position refers to the old grid, so it may
        /// land on a different row or fail silently.
        /// </summary>
        public void SetUiData()
        {
            try
            {
                if (_rowFilterTmp.Count > 0)
                {
                    RowFilter = KeyValue.Clone(_rowFilterTmp);

                    // Clearing the guard lets SetData run; SetData sets it true again so the
                    // AfterSelect it triggers keeps the restored RowFilter.
                    DataSettingsStarted = false;
                    SetData();
                }
                try
                {
                    if (RowFilterGrid.Count > 0)
                    {
                        // Errors here, such as a saved column that the new grid no longer shows,
                        // are swallowed and leave the grid unfiltered.
                        FilterByCells(RowFilterGrid);
                    }
                }
                catch
                {
                }

                if (_sortTmp.Count > 0)
                {
                    Sort = StringUtils.Clone(_sortTmp);
                    SortDataGridView(Sort);
                }

                _sortTmp = new List<string>();
                _rowFilterTmp = new List<KeyValue>();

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
        /// Rebuilds the tree from the default view. For group fields Level and Category, a row with
        /// Level 1 and Walls goes to root, Level 1, Walls; a second row with Level 1 and Doors
        /// reuses the Level 1 node and adds Doors beside Walls. A group field missing from the
        /// table is skipped and the row continues with the next field.
        /// </summary>
        public void UpdateTree(TreeNode selectedNode = null)
        {
            _treeRows.Clear();
            treeView.Nodes.Clear();
            treeView.BeginUpdate();
            TreeNode root = null;
            // The root shows the project name when one is set, otherwise a localized caption.
            if (_uidoc != null && _uidoc.Document != null && _uidoc.Document.ProjectInformation != null && !String.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
            {
                root = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
            }
            else
            {
                root = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
            }
            if (SortTreeView)
            {
                try
                {
                    // An invalid sort string is caught and the tree is built in the view's
                    // existing order.
                    String st = DataSetUtilities.GetSortString4DataView(_groupFields);
                    this._dataTable.DefaultView.Sort = st;
                }
                catch { }
            }
            // Iterating the default view means deleted rows are left out, since a DataView shows
            // current rows by default, and any row filter set on the default view also applies.
            foreach (DataRowView dataRowView in this._dataTable.DefaultView)
            {
                DataRow dataRow = dataRowView.Row;
                TreeNode tree = root;
                foreach (string field in _groupFields)
                {
                    if (_dataTable.Columns.Contains(field))
                    {
                        object fieldValue = dataRow[field];
                        TreeNode searchedNode = null;
                        foreach (TreeNode n in tree.Nodes)
                        {
                            BidBrowserTreeViewTag nTag = n.Tag as BidBrowserTreeViewTag;
                            // Matching uses Equals on the raw field value kept in the node tag, so
                            // all DBNull values share one node, while an empty string and DBNull
                            // are two different nodes.
                            if (fieldValue.Equals(nTag.FieldValue))
                            {
                                searchedNode = n;
                                break;
                            }
                        }
                        if (searchedNode == null)
                        {
                            // A DataRow gives DBNull rather than null, and DBNull prints as empty,
                            // so both DBNull and empty strings get the localized empty caption;
                            // they can therefore show as two nodes with the same text.
                            if (fieldValue == null || String.IsNullOrEmpty(fieldValue.ToString()))
                            {
                                searchedNode = tree.Nodes.Add(TranslationUtilities.GetMessageText("globalCaptionEmptyPlus"));
                            }
                            else
                            {
                                searchedNode = tree.Nodes.Add(fieldValue.ToString());
                            }
                            // The tag keeps the field name and raw value, which later rows are
                            // matched against, instead of the display text.
                            searchedNode.Tag = new BidBrowserTreeViewTag(field, fieldValue);
                        }
                        tree = searchedNode;
                    }
                }
                // A node gets its row list on first use; rows are appended in default-view order.
                if (!_treeRows.ContainsKey(tree))
                {
                    _treeRows.Add(tree, new List<DataRow>());
                }
                _treeRows[tree].Add(dataRow);
            }            
            treeView.EndUpdate();
            // Expanding after EndUpdate shows the first level of groups at once.
            root.Expand();
            // Without a node to reselect, the root is selected, which raises AfterSelect and
            // rebinds the grid with every row.
            if (selectedNode == null)
            {
                treeView.SelectedNode = root;
            }
            else
            {
                try
                {
                    // Only direct children of the root are searched. Nodes built here have no
                    // Name, so they match by ToString, which includes the node text; if nothing
                    // matches, no node is selected and the grid is not rebound. The root is
                    // selected only when the search throws.
                    foreach (TreeNode rootchild in root.Nodes)
                    {
                        if (!String.IsNullOrEmpty(rootchild.Name) && !String.IsNullOrEmpty(selectedNode.Name) && rootchild.Name.Equals(selectedNode.Name) || String.IsNullOrEmpty(rootchild.Name) && String.IsNullOrEmpty(selectedNode.Name) && rootchild.ToString().Equals(selectedNode.ToString()))
                        {
                            treeView.SelectedNode = rootchild;
                            break;
                        }
                    }
                }
                catch
                {
                    treeView.SelectedNode = root;
                }
            }
            if (SortTreeView)
            {
                // Clears the sort used for building, so later users of the default view see it
                // unsorted.
                this._dataTable.DefaultView.Sort = "";
            }
        }
       
        void miFilterBySelectedData_Click(object sender, EventArgs e)
        {
            // Stores the selected cells in a field, then records them as name and value pairs so
            // SetUiData can repeat the filter after rebinding.
            selected = new List<DataGridViewCell>();
            foreach (DataGridViewCell c in dataGridView.SelectedCells)
            {
                selected.Add(c);
            }
            RowFilterGrid = GetDictionary(selected);
            FilterByCells(RowFilterGrid);
        }

        private List<DataGridViewCell> selected;        

        /// <summary>
        /// Keeps column name and value text for each cell, one pair per cell even when several come
        /// from the same column; DBNull values become empty text.
        /// </summary>
        private List<KeyValue> GetDictionary(List<DataGridViewCell> cells)
        {
            var list = new List<KeyValue>();
            foreach (DataGridViewCell c in cells)
            {
                list.Add(new KeyValue(c.OwningColumn.Name, c.Value.ToString()));
            }
            return list;
        }

        /// <summary>
        /// Inside one column any selected value may match, and every column must match. With
        /// selected cells Level 1, Level 2 and Category Walls, a row with Level 2 and Walls is kept
        /// and a row with Level 2 and Doors is dropped. Values are compared with Equals on raw cell
        /// values.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable tmpTable = GetTmpTable();
            Dictionary<int, bool> cellSelected = new Dictionary<int, bool>(cells.Count);
            foreach (DataGridViewRow r in dataGridView.Rows)
            {
                cellSelected.Clear();
                foreach (DataGridViewCell c in cells)
                {
                    if (!cellSelected.ContainsKey(c.ColumnIndex))
                    {
                        cellSelected.Add(c.ColumnIndex, false);
                    }
                    if (r.Cells[c.ColumnIndex].Value.Equals(c.Value))
                    {
                        cellSelected[c.ColumnIndex] = true;
                    }
                }
                bool allCellsMatch = true;
                foreach (bool valueCellSelected in cellSelected.Values)
                {
                    if (!valueCellSelected)
                    {
                        allCellsMatch = false;
                        break;
                    }
                }
                // Grid rows bound to a DataTable carry DataRowView items, which give the displayed
                // copy row.
                DataRow row = (r.DataBoundItem as DataRowView).Row;
                DataRow originalRow = null;
                // The entry for the old copy is always removed; a kept row gets a new entry for
                // its new copy pointing to the same source row, so the map only covers rows still
                // shown. A row that is not in the map is treated as its own source.
                if (_newOldRows.ContainsKey(row))
                {
                    originalRow = _newOldRows[row];
                    _newOldRows.Remove(row);
                }
                else
                {
                    originalRow = row;
                }
                if (allCellsMatch)
                {
                    DataRow selectedRow = tmpTable.NewRow();
                    foreach (DataColumn col in tmpTable.Columns)
                    {
                        selectedRow[col.ColumnName] = row[col.ColumnName];
                    }
                    tmpTable.Rows.Add(selectedRow);
                    _newOldRows.Add(selectedRow, originalRow);
                }
            }
            ShowTmpTable(tmpTable);
        }

        /// <summary>
        /// Same rule as the cell overload, but each pair is resolved by column name in the current
        /// grid and compared by value text, so it works on a grid rebound since the pairs were
        /// saved. A name the grid does not show makes the column lookup fail.
        /// </summary>
        public void FilterByCells(List<KeyValue> filterData)
        {
            DataTable tmpTable = GetTmpTable();
            Dictionary<int, bool> cellSelected = new Dictionary<int, bool>(filterData.Count);
            foreach (DataGridViewRow r in dataGridView.Rows)
            {
                cellSelected.Clear();
                foreach (KeyValue kv in filterData)
                {
                    DataGridViewColumn col = dataGridView.Columns[kv.Key];
                    if (!cellSelected.ContainsKey(col.Index))
                    {
                        cellSelected.Add(col.Index, false);
                    }
                    if (r.Cells[col.Index].Value.ToString().Equals(kv.Value))
                    {
                        cellSelected[col.Index] = true;
                    }
                }
                bool allCellsMatch = true;
                foreach (bool valueCellSelected in cellSelected.Values)
                {
                    if (!valueCellSelected)
                    {
                        allCellsMatch = false;
                        break;
                    }
                }
                DataRow row = (r.DataBoundItem as DataRowView).Row;
                DataRow originalRow = null;
                if (_newOldRows.ContainsKey(row))
                {
                    originalRow = _newOldRows[row];
                    _newOldRows.Remove(row);
                }
                else
                {
                    originalRow = row;
                }
                
                if (allCellsMatch)
                {
                    DataRow selectedRow = tmpTable.NewRow();
                    foreach (DataColumn col in tmpTable.Columns)
                    {
                        selectedRow[col.ColumnName] = row[col.ColumnName];
                    }
                    tmpTable.Rows.Add(selectedRow);
                    _newOldRows.Add(selectedRow, originalRow);
                }
            }
            ShowTmpTable(tmpTable);
        }



        /// <summary>
        /// Predicate deciding whether a displayed row stays shown.
        /// </summary>
        public delegate bool ShowRow<T>(T x);



        /// <summary>
        /// Applies a caller predicate to each displayed copy row and keeps the matching ones,
        /// moving their map entries to the new copies. Each grid row must already be in
        /// _newOldRows, and a null predicate drops every row and shows an empty grid.
        /// </summary>
        public void FilterRows(ShowRow<object> showRow)
        {
            DataTable tmpTable = GetTmpTable();
            foreach (DataGridViewRow r in dataGridView.Rows)
            {
                DataRow row = (r.DataBoundItem as DataRowView).Row;
                DataRow originalRow = _newOldRows[row];
                _newOldRows.Remove(row);

                if (showRow != null)
                {
                    if (showRow(row))
                    {
                        DataRow selectedRow = tmpTable.NewRow();
                        foreach (DataColumn col in tmpTable.Columns)
                        {
                            selectedRow[col.ColumnName] = row[col.ColumnName];
                        }
                        tmpTable.Rows.Add(selectedRow);
                        _newOldRows.Add(selectedRow, originalRow);
                    }
                }
            }
            ShowTmpTable(tmpTable);
        }

        private void ShowTmpTable(DataTable t)
        {
            // Honours the one-shot skip without binding t or raising DataSourceChanged.
            if (!RefreshDataNeeded)
            {
                RefreshDataNeeded = true;
                return;
            }
            
            // Mono only: its grid binds its data source again when its handle is made (as its form shows), building
            // its columns anew and losing what is set on them below (hidden columns, header texts); a grid whose handle
            // is made before it is bound keeps them, as in .NET.
            IntPtr gridHandle = dataGridView.Handle;
            dataGridView.DataSource = null;
            GC.Collect();
            dataGridView.DataSource = t;
            // Group columns get an opaque light yellow background so they stand apart from the
            // data columns; every group field present in _dataTable is in t, because GetTmpTable
            // adds it.
            foreach (string field in _groupFields)
            {
                if (_dataTable.Columns.Contains(field))
                {
                    dataGridView.Columns[field].DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(255, 255, 255, 128);
                }
            }
            // The width handler is detached while saved widths are applied, so applying them does
            // not write back into _columnsWidths, and it is reattached right after.
            dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
            foreach (string col in _columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(col))
                {
                    dataGridView.Columns[col].Width = _columnsWidths[col];
                }
            }
            dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);

            if (DataSourceChanged != null)
                DataSourceChanged(dataGridView, new EventArgs());
        }

        /// <summary>
        /// Builds an empty table with only the grid schema. Group fields come first in group order
        /// and are read-only, except the parameter-group column; then come the visible columns, or
        /// all table columns in table order, skipping group fields. For example, groups Level and
        /// visible columns Mark, Level, Count give columns Level, Mark, Count.
        /// </summary>
        private DataTable GetTmpTable()
        {
            DataTable tmpTable = new DataTable();
            foreach (string field in _groupFields)
            {
                if (_dataTable.Columns.Contains(field))
                {
                    if (field == GlobalConstantsBid.ColumnName_globalCaptionParameterGroup)
                    {
                        // A read-only DataColumn makes its grid column read-only, which is also
                        // what disables Change Value in cmGrid_Opening.
                        tmpTable.Columns.Add(field, _dataTable.Columns[field].DataType).ReadOnly = false;
                    }
                    else
                    {
                        tmpTable.Columns.Add(field, _dataTable.Columns[field].DataType).ReadOnly = true;
                    }
                }
            }
            if (_visibleColumns != null)
            {
                foreach (string col in _visibleColumns)
                {
                    if (_dataTable.Columns.Contains(col) && !_groupFields.Contains(col))
                    {
                        tmpTable.Columns.Add(col, _dataTable.Columns[col].DataType);
                        
                    }
                }
            }
            else
            {
                foreach (DataColumn col in _dataTable.Columns)
                {
                    if (!_groupFields.Contains(col.ColumnName))
                    {
                        tmpTable.Columns.Add(col.ColumnName, col.DataType);
                    }
                }
            }
            return tmpTable;
        }

        /// <summary>
        /// Nodes tagged with commands are handed to a host form implementing
        /// ITreeViewNodeCommandsProceeder, which gets the grid by reference, and nothing is rebuilt
        /// here. Otherwise the map is cleared, the subtree's rows are copied into a new temporary
        /// table and bound, and both TreeAfterSelect and AfterInsert are raised.
        /// </summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeViewNodeCommands tvNodeCommands = e.Node.Tag as TreeViewNodeCommands;
            if (tvNodeCommands != null)
            {
                Common.Interfaces.ITreeViewNodeCommandsProceeder form = this.FindForm() as Common.Interfaces.ITreeViewNodeCommandsProceeder;
                if (form != null)
                {
                    form.AfterSelect(ref dataGridView, e.Node);
                }
                return;
            }

            // The map must be empty before ViewGridRows, since adding a copy that is already a key
            // would throw.
            _newOldRows.Clear();
            DataTable tmpTable = GetTmpTable();
            // While a saved path is being restored, the host is not asked for a new RowFilter and
            // RowFilterGrid is left as it is.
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
            if (TreeAfterSelect != null)
                TreeAfterSelect(sender, e);

            if (AfterInsert != null)
                AfterInsert(sender, e);
        }

        /// <summary>
        /// Depth first, children before the node's own rows, so grid order follows tree order.
        /// Deleted and detached source rows are skipped, so rows removed by miDeleteRows vanish
        /// from the grid even before the tree is rebuilt.
        /// </summary>
        private void ViewGridRows(DataTable t, TreeNode node)
        {
            foreach (TreeNode child in node.Nodes)
            {
                ViewGridRows(t, child);
            }
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow row in _treeRows[node])
                {
                    if (row.RowState!=DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    {
                        DataRow newRow = t.NewRow();
                        foreach (DataColumn col in t.Columns)
                        {
                            // Only the columns of the temporary table are copied, so hidden source
                            // columns stay in the source row alone.
                            newRow[col.ColumnName] = row[col.ColumnName];
                        }
                        _newOldRows.Add(newRow, row);
                        t.Rows.Add(newRow);
                    }
                }
            }
        }

        /// <summary>
        /// For each selected visible column, the sorted distinct non-DBNull values of visible rows
        /// are placed side by side by row index. For example, Level values 1, 2, 3 and Category
        /// values Doors, Walls give three rows, with Category empty in the third; the table is
        /// shown in a pick dialog.
        /// </summary>
        private void miDistinctValues_Click(object sender, EventArgs e)
        {
            IEnumerable<DataGridViewColumn> columns = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct();

            DataTable tmpTable = new DataTable();
            Dictionary<string, string> columnNames = new Dictionary<string, string>();

            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (columns.Contains(col))
                {
                    // Columns are added in grid order, not selection order, with the grid's value
                    // types so values keep their type.
                    tmpTable.Columns.Add(col.Name, col.ValueType);
                    columnNames.Add(col.Name, col.HeaderText);
                }
            }
            foreach (DataGridViewColumn col in columns)
            {
                var values = dataGridView.Rows.Cast<DataGridViewRow>().Where(row => row.Cells[col.Index].Value != System.DBNull.Value && row.Visible).OrderBy(row => row.Cells[col.Index].Value).Select(row => row.Cells[col.Index].Value).Distinct();
                int i = 0;
                foreach (object value in values)
                {
                    DataRow dr;
                    if (i < tmpTable.Rows.Count)
                    {
                        dr = tmpTable.Rows[i];
                    }
                    else
                    {
                        dr = tmpTable.NewRow();
                        tmpTable.Rows.Add(dr);
                    }
                    dr[col.Name] = value;
                    i++;
                }
            }
            DistinctValuesForm f = new DistinctValuesForm(tmpTable, columnNames);
            f.ShowDialog();
            if (f.DialogResult == DialogResult.OK)
            {
                List<DataGridViewCell> selected = new List<DataGridViewCell>();
                // For each value picked in the dialog, the first grid cell holding an equal value
                // in the same-named column stands in for it, so FilterByCells can compare against
                // real grid cells.
                foreach (DataGridViewCell c in f.SelectedCells)
                {
                    foreach (DataGridViewRow r in dataGridView.Rows)
                    {
                        if (c.Value.Equals(r.Cells[c.OwningColumn.Name].Value))
                        {
                            selected.Add(r.Cells[c.OwningColumn.Name]);
                            break;
                        }
                    }
                }
                RowFilterGrid = GetDictionary(selected);
                FilterByCells(selected);
            }
        }

        private void menuItemSearch_Click(object sender, EventArgs e)
        {
            InitializeSearchInSelectedColumn(dataGridView);
        }

        /// <summary>
        /// Builds a search dialog whose combo rows use the same localized text as key and display
        /// value, preselects Begins With, and then filters the grid by the column of the first
        /// selected cell. Any exception ends the search silently.
        /// </summary>
        private void InitializeSearchInSelectedColumn(DataGridView currentDataGridView)
        {
            try
            {
                FormGetValueComboBox inputForm = new FormGetValueComboBox(MUI.Localization.GetString("menuItemSearch"), typeof(string));
                DataTable tmpTable = new DataTable();
                tmpTable.Columns.Add("Key");
                tmpTable.Columns.Add("Value");

                tmpTable.Rows.Add(new Object[] { MUI.Localization.GetString("comboBoxItemSearchEquals"), MUI.Localization.GetString("comboBoxItemSearchEquals") });
                tmpTable.Rows.Add(new Object[] { MUI.Localization.GetString("comboBoxItemSearchDoesNotEqual"), MUI.Localization.GetString("comboBoxItemSearchDoesNotEqual") });
                tmpTable.Rows.Add(new Object[] { MUI.Localization.GetString("comboBoxItemSearchContains"), MUI.Localization.GetString("comboBoxItemSearchContains") });
                tmpTable.Rows.Add(new Object[] { MUI.Localization.GetString("comboBoxItemSearchDoesNotContain"), MUI.Localization.GetString("comboBoxItemSearchDoesNotContain") });
                tmpTable.Rows.Add(new Object[] { MUI.Localization.GetString("comboBoxItemSearchBeginsWith"), MUI.Localization.GetString("comboBoxItemSearchBeginsWith") });
                tmpTable.Rows.Add(new Object[] { MUI.Localization.GetString("comboBoxItemSearchDoesNotBeginWith"), MUI.Localization.GetString("comboBoxItemSearchDoesNotBeginWith") });
                tmpTable.Rows.Add(new Object[] { MUI.Localization.GetString("comboBoxItemSearchEndsWith"), MUI.Localization.GetString("comboBoxItemSearchEndsWith") });
                tmpTable.Rows.Add(new Object[] { MUI.Localization.GetString("comboBoxItemSearchDoesNotEndWith"), MUI.Localization.GetString("comboBoxItemSearchDoesNotEndWith") });

                inputForm.comboBoxValues.DataSource = tmpTable.DefaultView;
                inputForm.comboBoxValues.DisplayMember = "Value";
                inputForm.comboBoxValues.ValueMember = "Key";
                inputForm.comboBoxValues.SelectedValue = MUI.Localization.GetString("comboBoxItemSearchBeginsWith");
                inputForm.Width = 250;
                inputForm.FormBorderStyle = FormBorderStyle.FixedSingle;
                inputForm.labelValue.Text = "Value";
                inputForm.labelValueSelectComboBox.Text = MUI.Localization.GetString("labelSearchType");
                inputForm.ShowDialog();

                // Input that is blank after trimming does nothing; the untrimmed text is used as
                // the search value.
                if (inputForm.DialogResult == DialogResult.OK && !string.IsNullOrEmpty(inputForm.ReturnValue.Trim()))
                {
                    // The combo's display text is passed on, and Search compares it against the
                    // same localized strings.
                    string searchType = inputForm.comboBoxValues.Text;
                    string searchValue = inputForm.ReturnValue;
                    // Each hit is turned into the first grid cell with an equal value in that
                    // column, so the filter keeps every row sharing a hit's value. For example,
                    // Contains Wal that hits Wall A and Wall B keeps all rows with either value.
                    List<DataGridViewRow> searchResult = Search(searchType, searchValue, currentDataGridView);
                    if (searchResult != null && searchResult.Count > 0)
                    {
                        List<DataGridViewCell> selected = new List<DataGridViewCell>();
                        foreach (DataGridViewRow c in searchResult)
                        {
                            foreach (DataGridViewRow r in currentDataGridView.Rows)
                            {
                                if (r.Cells[currentDataGridView.SelectedCells[0].OwningColumn.Name].Value.Equals(c.Cells[currentDataGridView.SelectedCells[0].OwningColumn.Name].Value))
                                {
                                    selected.Add(r.Cells[currentDataGridView.SelectedCells[0].OwningColumn.Name]);
                                    break;
                                }
                            }
                        }
                        RowFilterGrid = GetDictionary(selected);
                        FilterByCells(selected);
                    }
                    else
                    {
                        Utilities.MessageBoxUtilities.ShowMessage("messageSearchYieldedNoResults", MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tests the column of the first selected cell in visible rows only, skipping null and
        /// DBNull values. Equals and Contains compare ordinally, while StartsWith and EndsWith with
        /// one string argument use the current culture; all are case-sensitive. An unknown search
        /// type or any exception gives null.
        /// </summary>
        private List<DataGridViewRow> Search(string searchType, string searchValue, DataGridView searchDatagridView)
        {
            try
            {
                List<DataGridViewRow> searchResult = null;
                if (searchType.Equals(MUI.Localization.GetString("comboBoxItemSearchEquals")))
                {
                    IEnumerable<DataGridViewRow> searchResultEnumerable =
                            from row in searchDatagridView.Rows.Cast<DataGridViewRow>()
                            where row.Visible
                            && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != System.DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                            && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value).ToString().Equals(searchValue)
                            select row;

                    searchResult = searchResultEnumerable.ToList();
                    return searchResult;
                }

                if (searchType.Equals(MUI.Localization.GetString("comboBoxItemSearchDoesNotEqual")))
                {
                    IEnumerable<DataGridViewRow> searchResultEnumerable =
                            from row in searchDatagridView.Rows.Cast<DataGridViewRow>()
                            where row.Visible
                            && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != System.DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                            && !(row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value).ToString().Equals(searchValue)
                            select row;

                    searchResult = searchResultEnumerable.ToList();
                    return searchResult;
                }

                if (searchType.Equals(MUI.Localization.GetString("comboBoxItemSearchContains")))
                {
                    IEnumerable<DataGridViewRow> searchResultEnumerable =
                            from row in searchDatagridView.Rows.Cast<DataGridViewRow>()
                            where row.Visible
                              && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != System.DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                              && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value).ToString().Contains(searchValue)
                            select row;

                    searchResult = searchResultEnumerable.ToList();
                    return searchResult;
                }

                if (searchType.Equals(MUI.Localization.GetString("comboBoxItemSearchDoesNotContain")))
                {
                    IEnumerable<DataGridViewRow> searchResultEnumerable =
                            from row in searchDatagridView.Rows.Cast<DataGridViewRow>()
                            where row.Visible
                              && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != System.DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                              && !(row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value).ToString().Contains(searchValue)
                            select row;

                    searchResult = searchResultEnumerable.ToList();
                    return searchResult;
                }

                if (searchType.Equals(MUI.Localization.GetString("comboBoxItemSearchBeginsWith")))
                {
                    IEnumerable<DataGridViewRow> searchResultEnumerable =
                            from row in searchDatagridView.Rows.Cast<DataGridViewRow>()
                            where row.Visible
                              && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != System.DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                              && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value).ToString().StartsWith(searchValue)
                            select row;

                    searchResult = searchResultEnumerable.ToList();
                    return searchResult;
                }

                if (searchType.Equals(MUI.Localization.GetString("comboBoxItemSearchDoesNotBeginWith")))
                {
                    IEnumerable<DataGridViewRow> searchResultEnumerable =
                            from row in searchDatagridView.Rows.Cast<DataGridViewRow>()
                            where row.Visible
                              && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != System.DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                              && !(row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value).ToString().StartsWith(searchValue)
                            select row;

                    searchResult = searchResultEnumerable.ToList();
                    return searchResult;
                }

                if (searchType.Equals(MUI.Localization.GetString("comboBoxItemSearchEndsWith")))
                {
                    IEnumerable<DataGridViewRow> searchResultEnumerable =
                            from row in searchDatagridView.Rows.Cast<DataGridViewRow>()
                            where row.Visible
                              && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != System.DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                              && (row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value).ToString().EndsWith(searchValue)
                            select row;

                    searchResult = searchResultEnumerable.ToList();
                    return searchResult;
                }

                if (searchType.Equals(MUI.Localization.GetString("comboBoxItemSearchDoesNotEndWith")))
                {
                    IEnumerable<DataGridViewRow> searchResultEnumerable =
                            from row in searchDatagridView.Rows.Cast<DataGridViewRow>()
                            where row.Visible
                              && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != System.DBNull.Value && row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value != null
                              && !(row.Cells[searchDatagridView.SelectedCells[0].ColumnIndex].Value).ToString().EndsWith(searchValue)
                            select row;

                    searchResult = searchResultEnumerable.ToList();
                    return searchResult;
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Having a handler, even an empty one, stops the grid from showing its default error
        /// dialog for bad cell values.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        /// <summary>
        /// Copies the whole edited copy row back into its source row column by column; each column
        /// is tried alone, so columns the source cannot take are skipped and the rest still update.
        /// Header cells have a negative row index and are ignored.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataRow row = (dataGridView.Rows[e.RowIndex].DataBoundItem as DataRowView).Row;
                if (_newOldRows.ContainsKey(row))
                {
                    DataRow originalRow = _newOldRows[row];
                    foreach (DataColumn col in row.Table.Columns)
                    {
                        try
                        {
                            originalRow[col.ColumnName] = row[col.ColumnName];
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
            // Hidden items stay hidden for all later openings, since nothing here makes them
            // visible again.
            if (hideCopyRow)
            {
                menuItemCopyDataRow.Visible = false;
            }
            if (hideInserRow)
            {
                menuItemInsertNewDataRow.Visible = false;
            }
            if (hideSearch)
            {
                if (menuItemSearch != null)
                {
                    menuItemSearch.Visible = false;
                }
            }
            if (hideLastSeparator)
            {
                try
                {
                    // The last separator is removed once and the flag cleared, so later openings
                    // do not remove another; a failing lookup leaves the flag set and it is tried
                    // again next time.
                    int index = GuiControlUtils.GetLastMenuSeparatorIndex(cmGrid.Items);
                    cmGrid.Items.RemoveAt(index);
                    hideLastSeparator = false;
                }
                catch
                {
                }
            }
            // Change Value, Select Column and Search need exactly one selected column; Change
            // Value also needs that column and every selected cell to be editable.
            var selectedColumns = GetSelectedColumns();
            menuItemChangeValue.Enabled = false;
            menuItemSelectColumn.Enabled = false;
            if (menuItemSearch != null)
            {
                menuItemSearch.Enabled = false;
            }
            if (selectedColumns.Count == 1)
            {
                menuItemSelectColumn.Enabled = true;
                if (menuItemSearch != null)
                {
                    menuItemSearch.Enabled = true;
                }
                if (!selectedColumns[0].ReadOnly)
                    menuItemChangeValue.Enabled = true;
            }
            // Delete needs whole rows selected, because SelectedRows counts full-row selections
            // only, not single cells.
            if (dataGridView.SelectedRows.Count == 0)
                menuItemDeleteRows.Enabled = false;
            else
                menuItemDeleteRows.Enabled = true;
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }

            // Search is turned off if any selected cell is not a string text box cell.
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.ValueType == typeof(string) && cell is DataGridViewTextBoxCell)
                { }
                else
                {
                    menuItemSearch.Enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Virtual so hosts can replace it. When the grid has the hidden element column and the
        /// first selected cell is in the discipline column, its text is parsed as a view discipline
        /// and the picker below is shown; text that does not parse does nothing. Otherwise a value
        /// dialog seeded from the first selected cell is shown.
        /// </summary>
        protected virtual void miChangeValue_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                if (dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) && dataGridView.SelectedCells[0].OwningColumn.Name == GetDisciplineParameterName())
                {
                    string s = dataGridView.SelectedCells[0].Value.ToString();
                    ViewDiscipline vd = ViewDiscipline.Architectural;
                    if (Enum.TryParse<ViewDiscipline>(s, out vd) == true)
                    {
                        InvokeChangeValueForDiscipline(vd);
                    }
                }
                else
                {
                    FormGetValue f = new FormGetValue(MUI.Localization.GetString("menuItemChangeValue"), dataGridView.SelectedCells[0]);
                    f.ShowDialog();
                    if (f.DialogResult == DialogResult.OK)
                    {
                        string columnSorted = "";
                        List<Tuple<DataRow, string>> rowsSorted = new List<Tuple<DataRow, string>>();

                        // Called as a pair with IfColumnSortedAfterChange around the writes,
                        // sharing the column name and row list.
                        BidBrowserModify2.IfColumnSortedBeforeChange(dataGridView, out columnSorted, out rowsSorted);

                        foreach (DataGridViewCell c in dataGridView.SelectedCells)
                        {
                            if (!c.ReadOnly)
                            {
                                // Each write raises CellValueChanged, which pushes the whole copy
                                // row into its source row.
                                c.Value = f.ReturnValue;
                            }
                        }

                        BidBrowserModify2.IfColumnSortedAfterChange(dataGridView, columnSorted, rowsSorted);

                        buttonExport2Excel.Focus();
                    }
                }
            }
        }

        

        /// <summary>
        /// Offers the six listed disciplines in a combo whose key is the enum's integer value and
        /// whose display value is the enum member. The value text box, check box and label are
        /// hidden and the form is shrunk to the combo. On OK, the chosen name is written into every
        /// editable selected cell.
        /// </summary>
        internal void InvokeChangeValueForDiscipline(Autodesk.Revit.DB.ViewDiscipline initialDiscipline)
        {
            FormGetValueComboBox inputForm = new FormGetValueComboBox(MUI.Localization.GetString("menuItemChangeValue"), typeof(string));
            DataTable tmpTable = new DataTable();
            tmpTable.Columns.Add("Key");
            tmpTable.Columns.Add("Value");

            tmpTable.Rows.Add(new Object[] { (int)(Autodesk.Revit.DB.ViewDiscipline.Architectural), Autodesk.Revit.DB.ViewDiscipline.Architectural });
            tmpTable.Rows.Add(new Object[] { (int)(Autodesk.Revit.DB.ViewDiscipline.Coordination), Autodesk.Revit.DB.ViewDiscipline.Coordination });
            tmpTable.Rows.Add(new Object[] { (int)(Autodesk.Revit.DB.ViewDiscipline.Electrical), Autodesk.Revit.DB.ViewDiscipline.Electrical });
            tmpTable.Rows.Add(new Object[] { (int)(Autodesk.Revit.DB.ViewDiscipline.Mechanical), Autodesk.Revit.DB.ViewDiscipline.Mechanical });
            tmpTable.Rows.Add(new Object[] { (int)(Autodesk.Revit.DB.ViewDiscipline.Plumbing), Autodesk.Revit.DB.ViewDiscipline.Plumbing });
            tmpTable.Rows.Add(new Object[] { (int)(Autodesk.Revit.DB.ViewDiscipline.Structural), Autodesk.Revit.DB.ViewDiscipline.Structural });

            inputForm.comboBoxValues.DataSource = tmpTable.DefaultView;
            inputForm.comboBoxValues.DisplayMember = "Value";
            inputForm.comboBoxValues.ValueMember = "Key";
            if (initialDiscipline == ViewDiscipline.Architectural)
            {
                inputForm.comboBoxValues.SelectedValue = (int)(ViewDiscipline.Architectural);
            }
            else
            {
                inputForm.comboBoxValues.SelectedValue = ((int)initialDiscipline);
            }
            inputForm.Width = 250;
            inputForm.FormBorderStyle = FormBorderStyle.FixedSingle;
            inputForm.labelValue.Text = "Value";
            inputForm.labelValueSelectComboBox.Text = "";
            inputForm.labelValue.Visible = false;
            inputForm.tbValue.Visible = false;
            inputForm.checkBoxValue.Visible = false;
            inputForm.Height = 123;
            inputForm.ShowDialog();


            if (inputForm.DialogResult == DialogResult.OK)
            {
                DataRow row = (inputForm.comboBoxValues.SelectedItem as DataRowView).Row;
                if (row != null)
                {

                    // The Value column was created without a type, so it holds text, and the enum
                    // member is stored as its name, which TryParse reads back.
                    string key = row["Value"].ToString();                    
                    Autodesk.Revit.DB.ViewDiscipline vd = ViewDiscipline.Architectural;
                    if (Enum.TryParse<ViewDiscipline>(key, out vd) == true)
                    {
                        string columnSorted = "";
                        List<Tuple<DataRow, string>> rowsSorted = new List<Tuple<DataRow, string>>();

                        BidBrowserModify2.IfColumnSortedBeforeChange(dataGridView, out columnSorted, out rowsSorted);

                        
                            foreach (DataGridViewCell c in dataGridView.SelectedCells)
                            {


                                if (!c.ReadOnly)
                                {
                                    
                                    // The name, not the number, is written, matching how
                                    // miChangeValue parses the cell text.
                                    c.Value = Enum.GetName(typeof(Autodesk.Revit.DB.ViewDiscipline), vd);
                                }
                            }
                        
                        BidBrowserModify2.IfColumnSortedAfterChange(dataGridView, columnSorted, rowsSorted);
                    }
                }
            }
        }

        /// <summary>
        /// Localized label of the view-discipline built-in parameter, which is what the discipline
        /// column header is compared against. If the API call throws, the result stays empty and
        /// only a column named with empty text would match.
        /// </summary>
        internal string GetDisciplineParameterName()
        {
            string parameterName = string.Empty;

            try
            {
                parameterName = LabelUtils.GetLabelFor(BuiltInParameter.VIEW_DISCIPLINE);
            }
            catch
            {
            }
            return parameterName;
            
        }

        /// <summary>
        /// Works only on whole selected rows. When RowDeleted has subscribers and the grid has the
        /// hidden element column, the cells' Element or ElementInfoCS elements are gathered for
        /// deletion from the document. Each source row and its copy are deleted and their map entry
        /// removed; then the tree is rebuilt, which selects the root and rebinds the grid.
        /// </summary>
        private void miDeleteRows_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count > 0)
            {
                try
                {
                    if (BeforeDelete != null)
                        BeforeDelete(sender, e);

                    List<DataRow> rows = new List<DataRow>(dataGridView.SelectedRows.Count);
                    Autodesk.Revit.DB.ElementSet elSet = new Autodesk.Revit.DB.ElementSet();
                    foreach (DataGridViewRow selectedRow in dataGridView.SelectedRows)
                    {
                        // The bound copy rows are collected first, because deleting them changes
                        // the grid's rows.
                        rows.Add((selectedRow.DataBoundItem as DataRowView).Row);
                        if (RowDeleted != null)
                        {
                            if (selectedRow.DataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
                            {
                                if (selectedRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is Autodesk.Revit.DB.Element)
                                {
                                    Autodesk.Revit.DB.Element el = selectedRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as Autodesk.Revit.DB.Element;
                                    if (e != null)
                                    {
                                        try
                                        {
                                            elSet.Insert(el);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                if (selectedRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is NordeMex.ElementExtentions.ElementInfoCS)
                                {
                                    NordeMex.ElementExtentions.ElementInfoCS el = selectedRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as NordeMex.ElementExtentions.ElementInfoCS;
                                    if (el != null)
                                    {
                                        if (el.Element != null)
                                        {
                                            try
                                            {
                                                elSet.Insert(el.Element);
                                            }
                                            catch
                                            {
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }

                    DataTable table = (DataTable)dataGridView.DataSource;

                    Progress.Show(MUI.Localization.GetString("messageBoxCaptionDeletingElements"), true);
                    Progress.ProgressMargue();
                    int countForDeleting = rows.Count;
                    int howManyDeleting = rows.Count;                    
                    for (int i = 0; i < rows.Count; i++)
                    {
                        Progress.SetComment(string.Format(MUI.Localization.GetString("messageDeletingElement"), countForDeleting.ToString(), howManyDeleting));
                        // Each selected row must be in the map; the source row is deleted before
                        // the copy so the full table loses it too.
                        DataRow oldRow = _newOldRows[rows[i]];
                        _newOldRows.Remove(rows[i]);
                        oldRow.Delete();
                        rows[i].Delete();

                        // AfterDelete is raised inside the loop on its last pass, before document
                        // elements are deleted and the tree is rebuilt.
                        if ((countForDeleting - 1) == i)
                        {
                            if (AfterDelete != null)
                                AfterDelete(sender, e);
                        }
                    }
                    
                    if (RowDeleted != null)
                    {
                        // Document elements are deleted only when RowDeleted has subscribers,
                        // after all rows are gone.
                        DeleteElements(elSet);
                    }

                    Progress.Hide();
                    UpdateTree();
                }
                catch (Exception)
                {
                    // On failure the progress is hidden and AfterDelete raised; rows already
                    // deleted stay deleted and the tree is not rebuilt.
                    Progress.Hide();
                    if (AfterDelete != null)
                        AfterDelete(sender, e);
                }
            }
        }

        /// <summary>
        /// Deletes the gathered elements through the active document of _uiApp, only when the set
        /// is non-empty and the app is known; errors are swallowed.
        /// </summary>
        private void DeleteElements(Autodesk.Revit.DB.ElementSet elementSetForDelete)
        {
            try
            {
                if (elementSetForDelete != null)
                {
                    if (elementSetForDelete.Size > 0)
                    {
                        if (_uiApp!=null)
                        {
                            NordeMex.ElementUtils.DocumentUtils.DeleteElement(_uiApp.ActiveUIDocument.Document, elementSetForDelete);
                        }
                        
                    }
                }
            }
            catch { }
        }

        private void BidBrowser_Load(object sender, EventArgs e)
        {
            // Strange behaviour scenario: the treeview is not by default displayed to the full height.
            // When the form is resized one time then the treeview is enlarged to available height.
            // Thus made the buttonConfigureGrouping moving down in relation to spreadsheet.
            // Workaround is to fix the problem manually.
            try
            {
                // The button's bottom margin takes the height difference only when the grid is the
                // shorter of the two.
                if (dataGridView.Height != treeView.Height)
                {
                    if (dataGridView.Height < treeView.Height)
                    {
                        buttonConfigureGrouping.Margin = new Padding(buttonConfigureGrouping.Margin.Left, buttonConfigureGrouping.Margin.Top, buttonConfigureGrouping.Margin.Right, treeView.Height - dataGridView.Height);
                    }
                }
            }
            catch { }
        }

        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Keyed by column name, so a width survives rebinds as long as the new temporary table
            // has a column of the same name.
            _columnsWidths[e.Column.Name] = e.Column.Width;
        }

        

        /// <summary>
        /// Only replaces the table; the tree and grid keep showing the old rows until UpdateTree
        /// runs.
        /// </summary>
        public void SetDataTable(DataTable dataTable)
        {
            _dataTable = dataTable;
        }


        /// <summary>
        /// Offers the grid's columns as sort fields in the filter dialog. The current cell is saved
        /// by index beforehand and restored at the same position after sorting, so it may land on
        /// another row; both indexes are reset whatever the outcome.
        /// </summary>
        private void miSort_Click(object sender, EventArgs e)
        {
            BidBrowserSortControler _sortControler = new BidBrowserSortControler(dataGridView);
            ElementFilter _sortFilter = null;
            ElementFilterSelected _filterSelected = null;
            _sortControler.GetFilter(out _sortFilter, out _filterSelected);
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch
            {
                ColumnIndex = -1;
                RowIndex = -1;
            }

            FormConfgirueFilter f = new FormConfgirueFilter(_sortFilter, _filterSelected, MUI.Localization.GetString("message052"));
            f.ShowDialog();
            if (f.DialogResult == DialogResult.OK)
            {
                try
                {
                    List<string> groups = _sortFilter.DeserializeSelected().Fields;

                    SortDataGridView(groups);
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
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine("miSort_Click(object sender, EventArgs e)", ex);
                }
            }
            ColumnIndex = -1;
            RowIndex = -1;
        }

        /// <summary>
        /// Rebuilds the grid in the given field order from the displayed table. The old map is
        /// saved and cleared, and each new copy is mapped to the source of the old copy it came
        /// from, or to that row itself if it had none. With SortDataEvent subscribed, the handler
        /// fills the table and map instead. On error, Sort is emptied so SetUiData will not reapply
        /// it.
        /// </summary>
        public void SortDataGridView(List<string> fields)
        {
            try
            {
                DataTable tmpTable;
                DataTable t = dataGridView.DataSource as DataTable;
                Dictionary<DataRow, DataRow> previousRows = new Dictionary<DataRow, DataRow>(_newOldRows);
                _newOldRows.Clear();
                if (t != null)
                {
                    tmpTable = GetTmpTable();
                    if (SortDataEvent == null)
                    {
                        DataView dv_t = t.DefaultView;
                        dv_t.Sort = DataSetUtilities.GetSortString4DataView(fields);
                        // Sort keeps the caller's list, not a copy.
                        Sort = fields;
                        foreach (DataRowView drView in dv_t)
                        {
                            DataRow selectedRow = tmpTable.NewRow();
                            foreach (DataColumn col in t.Columns)
                            {
                                if (tmpTable.Columns.Contains(col.ColumnName))
                                {
                                    selectedRow[col.ColumnName] = drView[col.ColumnName];
                                }
                            }
                            tmpTable.Rows.Add(selectedRow);
                            _newOldRows.Add(selectedRow, previousRows.ContainsKey(drView.Row) ? previousRows[drView.Row] : drView.Row);
                        }
                    }
                    else
                    {
                        BidBrowserSortDataEventArgs e = new BidBrowserSortDataEventArgs(t, tmpTable, fields, _newOldRows);
                        SortDataEvent(this, e);
                    }
                    ShowTmpTable(tmpTable);
                }
            }
            catch (Exception ex)
            {
                Sort = new List<string>();
                DebugUtils.WriteLine(" SortDataGridView(List<String> fields) ", ex);
            }
        }


        /// <summary>
        /// Runs once per clearing of DataSettingsStarted and needs exactly one root node. It
        /// expands and selects the node at the end of the RowFilter path; if any step of the path
        /// is missing, RowFilter is cleared and the root selected. Either selection raises
        /// AfterSelect and rebinds the grid.
        /// </summary>
        public void SetData()
        {
            if (DataSettingsStarted)
            {
                return;
            }
            DataSettingsStarted = true;

            if (treeView.Nodes == null)
            {
                return;
            }
            if (treeView.Nodes.Count != 1)
            {
                return;
            }

            bool lastFound = false;
            int index = 0;
            ExpandNodes(treeView.Nodes[0], ref index, ref lastFound);

            if (!(lastFound))
            {
                try
                {
                    RowFilter = new List<KeyValue>();
                    treeView.SelectedNode = treeView.Nodes[0];
                    treeView.Focus();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// With RowFilter A, B: at the root, child A is expanded and index becomes 1, then B is
        /// found under A and index becomes 2, so the count check selects B and the flag stays true.
        /// If B is missing, the inner call sets the flag false, and the outer call, seeing it
        /// false, leaves it false too. An empty RowFilter selects the root at once with the flag
        /// false.
        /// </summary>
        private void ExpandNodes(TreeNode node, ref int index, ref bool allNodesFound)
        {
            if (RowFilter.Count <= index)
            {
                treeView.SelectedNode = node;
                treeView.Focus();
                return;
            }

            bool found = false;
            foreach (TreeNode n in node.Nodes)
            {
                if (n.Text == RowFilter[index].Value)
                {
                    n.Expand();
                    index += 1;
                    allNodesFound = true;
                    found = true;
                    this.ExpandNodes(n, ref index, ref allNodesFound);
                    break;
                }
            }

            if (found && allNodesFound)
            {
                return;
            }
            else
            {
                allNodesFound = false;
            }
        }

        /// <summary>
        /// A host form implementing IBidBrowserForm builds RowFilter from the selected node;
        /// without one, the filter is emptied.
        /// </summary>
        private void SetRowFilter(TreeNode node)
        {
            Common.Interfaces.IBidBrowserForm form = FindForm() as Common.Interfaces.IBidBrowserForm;
            if (form != null)
            {
                form.SetRowFilter(node);
                return;
            }
            RowFilter.Clear();
        }

        /// <summary>
        /// Collects node tags from the given node up to, but not including, the root, so the list
        /// runs from the deepest level upwards.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null)
            {
                return;
            }
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            this.SetRowFilter(node.Parent, ref fields);
        }

        /// <summary>
        /// After the grid's own header sort, saves the current-cell position and sets the flag that
        /// the header-click handler checks.
        /// </summary>
        private void dataGridView_Sorted(object sender, EventArgs e)
        {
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

        /// <summary>
        /// After a grid header sort, Sort becomes just the clicked column. With SortDataEvent
        /// subscribed, the grid is rebuilt from the displayed table in the handler's order; without
        /// it the grid's own sort stays. Either way the saved cell position is reapplied and the
        /// flag cleared.
        /// </summary>
        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (sorted)
            {
                Sort = new List<string>();
                try
                {
                    Sort.Add(dataGridView.Columns[e.ColumnIndex].Name);

                    if (this.SortDataEvent != null)
                    {
                        DataTable t = dataGridView.DataSource as DataTable;
                        _newOldRows.Clear();
                        if (t != null)
                        {
                            DataTable tmpTable = GetTmpTable();
                            BidBrowserSortDataEventArgs ev = new BidBrowserSortDataEventArgs(t, tmpTable, Sort, _newOldRows);
                            SortDataEvent(this, ev);
                            ShowTmpTable(ev.Temporary);
                        }
                    }
                    SetCurrentCell();
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) ", ex);
                }
                ColumnIndex = -1;
                RowIndex = -1;
                System.GC.Collect();
                sorted = false;
            }
        }

        /// <summary>
        /// Restores the saved cell if both indexes are set, ignoring positions that no longer
        /// exist, and always resets both to -1.
        /// </summary>
        private void SetCurrentCell()
        {
            if (this.ColumnIndex >= 0 && this.RowIndex >= 0)
            {
                try
                {
                        try
                        {
                            dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                        }
                        catch
                        {
                        }
                }
                catch { }
                finally
                {
                    this.RowIndex = -1;
                    this.ColumnIndex = -1;
                }
            }
        }

        /// <summary>
        /// A user click clears both flags read by treeView_AfterSelect, so tree selections again
        /// rebuild RowFilter and empty the cell filter.
        /// </summary>
        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            DataSettingsStarted = false;
            _resetRowFilterGrid = true;
        }

        /// <summary>
        /// Gives a node's rows as an unbound temporary table; it also adds its copies to
        /// _newOldRows next to those of the displayed grid.
        /// </summary>
        public DataTable GetNodeData(TreeNode node)
        {
            DataTable tmpTable = GetTmpTable();
            ViewGridRows(tmpTable, node);
            return tmpTable;
        }

        /// <summary>
        /// Needs exactly one selected full row, or a single-row grid with a selected cell. The copy
        /// goes into _dataTable right after its source: when the grid shows every row, at the grid
        /// index plus one; otherwise after the row with the same guid value, and without a guid
        /// column no row is inserted. The tree is then rebuilt, reselecting the node only when it
        /// is not the root.
        /// </summary>
        private void menuItemCopyDataRow_Click(object sender, EventArgs e)
        {
            try
            {
                DataTable t = dataGridView.DataSource as DataTable;
                if (t != null)
                {
                    DataGridViewRow selectedRow = null;
                    if (this.dataGridView.SelectedRows.Count == 1)
                    {
                        selectedRow = this.dataGridView.SelectedRows[0];
                    }
                    else if (dataGridView.Rows.Count == 1 && dataGridView.SelectedCells.Count > 0)
                    {
                        selectedRow = dataGridView.SelectedCells[0].OwningRow;
                    }
                    if (selectedRow == null)
                    {
                        MessageBox.Show(MUI.Localization.GetString("messagePleaseSelectOnlyOneRow"), MUI.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                    TreeNode selectedNode = this.treeView.SelectedNode;
                    DataRow newRow = _dataTable.NewRow();

                    // Each cell is written to the column of the same name in the new row.
                    CloneWithValues(selectedRow, newRow);

                    // Equal row counts are taken to mean the grid shows the whole table in table
                    // order.
                    if (this.dataGridView.Rows.Count == _dataTable.Rows.Count)
                    {
                        this._dataTable.Rows.InsertAt(newRow, selectedRow.Index + 1);
                    }
                    else
                    {
                        int index = selectedRow.Index;
                        if (_dataTable.Columns.Contains("guid"))
                        {
                            for (int i = 0; i < this._dataTable.Rows.Count; i++)
                            {
                                if (this._dataTable.Rows[i]["guid"].ToString().Equals(selectedRow.Cells["guid"].Value.ToString()))
                                {
                                    index = i + 1;
                                    break;
                                }
                            }
                            this._dataTable.Rows.InsertAt(newRow, index);
                        }
                    }
                    if (selectedNode.Parent != null)
                    {
                        UpdateTree(selectedNode);
                    }
                    else
                        UpdateTree();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies each grid cell into the column of the same name, so every grid column must exist
        /// in the target table; a column named guid in any letter case gets a new GUID instead,
        /// which keeps copies apart for the guid lookup.
        /// </summary>
        private DataRow CloneWithValues(DataGridViewRow rowFrom, DataRow rowTo)
        {
            for (int i = 0; i < rowFrom.Cells.Count; i++)
            {
                if (rowFrom.Cells[i].OwningColumn.Name.ToLower().Equals("guid"))
                {
                    rowTo[rowFrom.Cells[i].OwningColumn.Name] = Guid.NewGuid().ToString();
                }
                else
                {
                    rowTo[rowFrom.Cells[i].OwningColumn.Name] = rowFrom.Cells[i].Value;
                }
            }
            return rowTo;
        }

        private void menuItemInsertNewDataRow_Click(object sender, EventArgs e)
        {
            if (InsertNewDataRow != null)
                InsertNewDataRow(sender, e);
        }

        /// <summary>
        /// Empty virtual hooks wired in the designer, so subclasses can react to grid events
        /// without attaching handlers themselves.
        /// </summary>
        protected virtual void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        protected virtual void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
        }
        
        protected virtual void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the designer's component container, which owns the context menu, before the
        /// base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Attaches every grid, tree and menu handler of this class. The menu item order matters:
        /// the last item is a separator, which hideLastSeparator can remove.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonConfigureGrouping = new System.Windows.Forms.Button();
            this.treeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanelGrid = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.cmGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemChangeValue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCopyDataRow = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteRows = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSelectColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSort = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFilterBySelectedData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDistinctValues = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemoveFilter = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCopyToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemInsertNewDataRow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonExport2Excel = new System.Windows.Forms.Button();
            this.buttonDrawTable = new System.Windows.Forms.Button();
            this.btGeneric = new System.Windows.Forms.Button();
            this.btGeneric1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.cmGrid.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanelGrid);
            this.splitContainer1.Size = new System.Drawing.Size(774, 371);
            this.splitContainer1.SplitterDistance = 177;
            this.splitContainer1.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.treeView, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(177, 371);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.buttonConfigureGrouping, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 339);
            this.tableLayoutPanel2.MinimumSize = new System.Drawing.Size(1, 29);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(114, 29);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // buttonConfigureGrouping
            // 
            this.buttonConfigureGrouping.AutoSize = true;
            this.buttonConfigureGrouping.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonConfigureGrouping.Location = new System.Drawing.Point(3, 3);
            this.buttonConfigureGrouping.Name = "buttonConfigureGrouping";
            this.buttonConfigureGrouping.Size = new System.Drawing.Size(108, 23);
            this.buttonConfigureGrouping.TabIndex = 0;
            this.buttonConfigureGrouping.Text = "Configure Grouping";
            this.buttonConfigureGrouping.UseVisualStyleBackColor = true;
            this.buttonConfigureGrouping.Click += new System.EventHandler(this.buttonConfigureGrouping_Click);
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.Location = new System.Drawing.Point(3, 3);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(171, 330);
            this.treeView.TabIndex = 1;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseClick);
            // 
            // tableLayoutPanelGrid
            // 
            this.tableLayoutPanelGrid.ColumnCount = 2;
            this.tableLayoutPanelGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelGrid.Controls.Add(this.dataGridView, 0, 0);
            this.tableLayoutPanelGrid.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tableLayoutPanelGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelGrid.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelGrid.Name = "tableLayoutPanelGrid";
            this.tableLayoutPanelGrid.RowCount = 2;
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelGrid.Size = new System.Drawing.Size(593, 371);
            this.tableLayoutPanelGrid.TabIndex = 0;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.cmGrid;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(3, 3);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(587, 330);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView_CellBeginEdit);
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
            this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
            this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseClick);
            this.dataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnWidthChanged);
            this.dataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView_CurrentCellDirtyStateChanged);
            this.dataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            this.dataGridView.Sorted += new System.EventHandler(this.dataGridView_Sorted);
            // 
            // cmGrid
            // 
            this.cmGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemChangeValue,
            this.menuItemCopyDataRow,
            this.menuItemDeleteRows,
            this.toolStripSeparator1,
            this.menuItemSelectColumn,
            this.menuItemSearch,
            this.menuItemSort,
            this.menuItemFilterBySelectedData,
            this.menuItemDistinctValues,
            this.menuItemRemoveFilter,
            this.toolStripSeparator2,
            this.menuItemCopyToClipboard,
            this.menuItemInsertNewDataRow,
            this.toolStripSeparator3});
            this.cmGrid.Name = "cmGrid";
            this.cmGrid.Size = new System.Drawing.Size(196, 264);
            this.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(this.cmGrid_Opening);
            // 
            // menuItemChangeValue
            // 
            this.menuItemChangeValue.Name = "menuItemChangeValue";
            this.menuItemChangeValue.Size = new System.Drawing.Size(195, 22);
            this.menuItemChangeValue.Text = "Change Value";
            this.menuItemChangeValue.Click += new System.EventHandler(this.miChangeValue_Click);
            // 
            // menuItemCopyDataRow
            // 
            this.menuItemCopyDataRow.Name = "menuItemCopyDataRow";
            this.menuItemCopyDataRow.Size = new System.Drawing.Size(195, 22);
            this.menuItemCopyDataRow.Text = "Dublicate Data Row";
            this.menuItemCopyDataRow.Click += new System.EventHandler(this.menuItemCopyDataRow_Click);
            // 
            // menuItemDeleteRows
            // 
            this.menuItemDeleteRows.Name = "menuItemDeleteRows";
            this.menuItemDeleteRows.Size = new System.Drawing.Size(195, 22);
            this.menuItemDeleteRows.Text = "Delete Selected Elements";
            this.menuItemDeleteRows.Click += new System.EventHandler(this.miDeleteRows_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(192, 6);
            // 
            // menuItemSelectColumn
            // 
            this.menuItemSelectColumn.Name = "menuItemSelectColumn";
            this.menuItemSelectColumn.Size = new System.Drawing.Size(195, 22);
            this.menuItemSelectColumn.Text = "Select Column";
            this.menuItemSelectColumn.Click += new System.EventHandler(this.miSelectColumn_Click);
            // 
            // menuItemSearch
            // 
            this.menuItemSearch.Name = "menuItemSearch";
            this.menuItemSearch.Size = new System.Drawing.Size(195, 22);
            this.menuItemSearch.Text = "Search";
            this.menuItemSearch.Click += new System.EventHandler(this.menuItemSearch_Click);
            // 
            // menuItemSort
            // 
            this.menuItemSort.Name = "menuItemSort";
            this.menuItemSort.Size = new System.Drawing.Size(195, 22);
            this.menuItemSort.Text = "Sort";
            this.menuItemSort.Click += new System.EventHandler(this.miSort_Click);
            // 
            // menuItemFilterBySelectedData
            // 
            this.menuItemFilterBySelectedData.Name = "menuItemFilterBySelectedData";
            this.menuItemFilterBySelectedData.Size = new System.Drawing.Size(195, 22);
            this.menuItemFilterBySelectedData.Text = "Filter by Selected Data";
            this.menuItemFilterBySelectedData.Click += new System.EventHandler(this.miFilterBySelectedData_Click);
            // 
            // menuItemDistinctValues
            // 
            this.menuItemDistinctValues.Name = "menuItemDistinctValues";
            this.menuItemDistinctValues.Size = new System.Drawing.Size(195, 22);
            this.menuItemDistinctValues.Text = "Distinct Values in Column";
            this.menuItemDistinctValues.Click += new System.EventHandler(this.miDistinctValues_Click);
            // 
            // menuItemRemoveFilter
            // 
            this.menuItemRemoveFilter.Name = "menuItemRemoveFilter";
            this.menuItemRemoveFilter.Size = new System.Drawing.Size(195, 22);
            this.menuItemRemoveFilter.Text = "Remove All Filters";
            this.menuItemRemoveFilter.Click += new System.EventHandler(this.miRemoveFilter_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(192, 6);
            // 
            // menuItemCopyToClipboard
            // 
            this.menuItemCopyToClipboard.Name = "menuItemCopyToClipboard";
            this.menuItemCopyToClipboard.Size = new System.Drawing.Size(195, 22);
            this.menuItemCopyToClipboard.Text = "Copy to Clipboard";
            this.menuItemCopyToClipboard.Click += new System.EventHandler(this.miCopyToClipboard_Click);
            // 
            // menuItemInsertNewDataRow
            // 
            this.menuItemInsertNewDataRow.Name = "menuItemInsertNewDataRow";
            this.menuItemInsertNewDataRow.Size = new System.Drawing.Size(195, 22);
            this.menuItemInsertNewDataRow.Text = "Insert New Data Row";
            this.menuItemInsertNewDataRow.Click += new System.EventHandler(this.menuItemInsertNewDataRow_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(192, 6);
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.AutoSize = true;
            this.tableLayoutPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel4.ColumnCount = 5;
            this.tableLayoutPanelGrid.SetColumnSpan(this.tableLayoutPanel4, 2);
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Controls.Add(this.buttonExport2Excel, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonDrawTable, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.btGeneric, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.btGeneric1, 3, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(3, 339);
            this.tableLayoutPanel4.MinimumSize = new System.Drawing.Size(1, 29);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(587, 29);
            this.tableLayoutPanel4.TabIndex = 0;
            // 
            // buttonExport2Excel
            // 
            this.buttonExport2Excel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonExport2Excel.AutoSize = true;
            this.buttonExport2Excel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonExport2Excel.Location = new System.Drawing.Point(3, 3);
            this.buttonExport2Excel.Name = "buttonExport2Excel";
            this.buttonExport2Excel.Size = new System.Drawing.Size(88, 23);
            this.buttonExport2Excel.TabIndex = 0;
            this.buttonExport2Excel.Text = "Export to Excel";
            this.buttonExport2Excel.UseVisualStyleBackColor = true;
            this.buttonExport2Excel.Click += new System.EventHandler(this.buttonExport2Excel_Click);
            // 
            // buttonDrawTable
            // 
            this.buttonDrawTable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonDrawTable.AutoSize = true;
            this.buttonDrawTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonDrawTable.Location = new System.Drawing.Point(97, 3);
            this.buttonDrawTable.Name = "buttonDrawTable";
            this.buttonDrawTable.Size = new System.Drawing.Size(72, 23);
            this.buttonDrawTable.TabIndex = 0;
            this.buttonDrawTable.Text = "Draw Table";
            this.buttonDrawTable.UseVisualStyleBackColor = true;
            this.buttonDrawTable.Click += new System.EventHandler(this.buttonDrawTable_Click);
            // 
            // btGeneric
            // 
            this.btGeneric.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btGeneric.AutoSize = true;
            this.btGeneric.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btGeneric.Location = new System.Drawing.Point(175, 3);
            this.btGeneric.Name = "btGeneric";
            this.btGeneric.Size = new System.Drawing.Size(54, 23);
            this.btGeneric.TabIndex = 1;
            this.btGeneric.Text = "Generic";
            this.btGeneric.UseVisualStyleBackColor = true;
            this.btGeneric.Visible = false;
            // 
            // btGeneric1
            // 
            this.btGeneric1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btGeneric1.AutoSize = true;
            this.btGeneric1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btGeneric1.Location = new System.Drawing.Point(235, 3);
            this.btGeneric1.Name = "btGeneric1";
            this.btGeneric1.Size = new System.Drawing.Size(60, 23);
            this.btGeneric1.TabIndex = 1;
            this.btGeneric1.Text = "Generic1";
            this.btGeneric1.UseVisualStyleBackColor = true;
            this.btGeneric1.Visible = false;
            // 
            // BidBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.splitContainer1);
            this.Name = "BidBrowser";
            this.Size = new System.Drawing.Size(774, 371);
            this.Load += new System.EventHandler(this.BidBrowser_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanelGrid.ResumeLayout(false);
            this.tableLayoutPanelGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.cmGrid.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.ResumeLayout(false);

        }

        public SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TreeView treeView;
        private ToolStripMenuItem menuItemCopyToClipboard;
        private ToolStripMenuItem menuItemSelectColumn;
        private ToolStripMenuItem menuItemFilterBySelectedData;
        private ToolStripMenuItem menuItemRemoveFilter;
        private ToolStripMenuItem menuItemDistinctValues;
        /// <summary>
        /// Public as well as exposed through the DataGridView property, so hosts can change the
        /// grid directly; its data source is replaced on each rebind.
        /// </summary>
        public DataGridView dataGridView;
        public ContextMenuStrip cmGrid;
        private ToolStripMenuItem menuItemChangeValue;
        private ToolStripMenuItem menuItemDeleteRows;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        public Button buttonExport2Excel;
        public Button buttonDrawTable;
        /// <summary>
        /// Public so hosts can reach it; the constructor disables it until Init.
        /// </summary>
        public Button buttonConfigureGrouping;
        private ToolStripMenuItem menuItemSort;
        public Button btGeneric;
        public Button btGeneric1;
        private ToolStripMenuItem menuItemCopyDataRow;
        private ToolStripMenuItem menuItemInsertNewDataRow;
        private ToolStripMenuItem menuItemSearch;
        public TableLayoutPanel tableLayoutPanel4;
        public TableLayoutPanel tableLayoutPanelGrid;
        #endregion
    }
}
