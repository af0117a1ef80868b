using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.GlobalConstants;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;
using ElementFilterSelected = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilterSelected;
using FenveRex.Extentions.Common.EventHandlers;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The fields, events and designer piece of BidBrowserModify2: the tree of groups on the left,
    /// the grid of the elements' rows on the right with its context menu, and the buttons below
    /// them (laid out as in BidBrowser).
    /// </summary>
    public partial class BidBrowserModify2
    {
        public DataTable _dataTable;
        public Dictionary<TreeNode, List<DataRow>> _treeRows;
        private Dictionary<DataRow, DataRow> _newOldRows;
        private List<Document> _allDocuments;
        public List<ElementInfoCS> _elements;
        private Document _document;
        public UIDocument _uidoc;
        public UIApplication _uiApp;
        public BidBrowserControler _controler;
        private ElementFilter _filter;
        private ElementFilterSelected _filterSelected;
        private List<string> _groupFields;
        private List<string> _visibleColumns;
        private Dictionary<string, int> _columnsWidths;
        private List<DataGridViewCell> selected;
        private bool sorted = false;
        public bool _resetRowFilterGrid;
        public bool DataSettingsStarted;
        public bool SortTreeView;
        protected bool ConfigureGroupingOK;
        public bool SelectingAllRows;
        public bool SelectAllRowsAfterTreeViewSelectionChanged;
        // Set when the browser runs in a modeless form: its changes then start their own transactions.
        public bool initTransaction4Modless;

        private CheckBox _checkBoxInverseTreeDependence;
        private static Dictionary<string, bool> _selectedClashDepenedence;

        // The column that the distinct-values filter never offers.
        private string elementIdColumnName = GlobalConstantsBid.ColumnName_ElementID;

        // Shows the grid's table instead of ShowTmpTable's own code when set (openings).
        public FenveRex.Extentions.Common.Controls.Modify2.Controllers.IDislapayDataTable _displayDTController;
        // Builds the tree instead of UpdateTree's own code when set (openings, interference).
        public FenveRex.Extentions.Common.Controls.Modify3.Interfaces.ITreeViewController treeViewController;
        public ParameterDataManager ParameterData;
        // Replaces the change-value dialog when set.
        public Action<DataGridView> changeValueCustom;

        // Rows of the openings' additional information and of the element relations (openings).
        public DataTable AdditionalInfo;
        public DataTable ElementRelations;

        public event EventHandler BeforeConfigure;
        // A delegate field: the element browser combines its own handler into it.
        public EventHandler AfterConfigure;
        public event EventHandler AfterConfigureQuantity;
        public delegate void SortDataEventHandler(object sender, BidBrowserSortDataEventArgs e);
        public delegate void ListOfObjectsEventHandler(object sender, ListOfObjectsEventArgs e);
        public event SortDataEventHandler PreventivSortFilterDataEvent;
        public event ListOfObjectsEventHandler BidBrowserSortFilterFromElementEvent;
        public EventHandler ExtendAfterShowTable;
        public EventHandler ExtendAfterDistinctValuesFiltered;
        public EventHandler SelectAllRowsAfterTreeViewSelectionChangedAdditional;
        public EventHandler ExtendAfterAllRowsSelected;

        // The interference check that the browser's intersection mode runs (Init, InitIntersection).
        public FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager;
        public FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManagerTable;

        /// <summary>
        /// Intersection mode: the rows of the checked elements, grouped by the given tree controller
        /// (the browser's own tree when null) from ElementRelations.
        /// </summary>
        public void InitIntersection(UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler,
            Document document, List<ElementInfoCS> elements, Dictionary<Element, List<Element>> elementsDictionary,
            Dictionary<int, int> elementSpaceDictionary, FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun interferenceRunManager,
            FenveRex.Extentions.Common.Controls.Modify3.Interfaces.ITreeViewController treeViewController)
        {
            InterferenceRunManagerTable = interferenceRunManager;
            if (treeViewController != null)
                this.treeViewController = treeViewController;
            Init(uiApp, dataTable, visibleColumns, controler, elements, elementsDictionary, new List<Document> { document },
                elementSpaceDictionary, interferenceRunManager);
        }

        // Openings mode: the openings' rows of the active and the selected linked documents.
        public void InitOpenings(UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler,
            Document document, List<DocumentInfo> linkedDocuments)
        {
            SelectedLinkedDocumentInformationData = linkedDocuments;
            // The openings' tree (changes, openings under their walls; the menu turns it round) and grid (walls' rows
            // shown or hidden), which the openings' commands and browser (ModlessInsertUpdate) work with.
            if (!(treeViewController is Modify2.Controllers.OpeningsTreeView) && !(treeViewController is Modify2.Controllers.OpeningsTreeViewReverse))
                treeViewController = new Modify2.Controllers.OpeningsTreeView { bidBrowser = this };
            if (!(_displayDTController is Modify2.Controllers.ShowDataTableOpenings))
                _displayDTController = new Modify2.Controllers.ShowDataTableOpenings();
            List<Document> documents = new List<Document> { document };
            if (linkedDocuments != null)
                documents.AddRange(linkedDocuments.Where(info => info.document != null).Select(info => info.document));
            Init(uiApp, dataTable, visibleColumns, controler, null, documents);
        }

        public void InitCutOpening(UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, Document document)
        {
            Init(uiApp, dataTable, visibleColumns, controler, null, new List<Document> { document });
        }

        // The dampers' rows come later (no table yet).
        public void InitCutOpeningDampers(UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler)
        {
            Init(uiApp, dataTable, visibleColumns, controler);
        }

        // The row of a table whose unique id column holds the id (null when none or no such column).
        public DataRow GetDataRowUniqueID(DataTable table, string uniqueId)
        {
            if (table == null || !table.Columns.Contains(GlobalConstantsBid.ColumnName_UNIQUE_ID))
                return null;
            return table.Rows.Cast<DataRow>().FirstOrDefault(row => row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString() == uniqueId);
        }

        // The additional information row (openings) of an element.
        public DataRow GetAditionalInfoDataRowUniqueID(DataTable additionalInfo, string uniqueId)
        {
            return GetDataRowUniqueID(additionalInfo, uniqueId);
        }

        // Openings mode: the linked documents whose windows the openings are made for (null: the active
        // document's own windows), as InitOpenings gets them; the openings' commands hand them on.
        public List<DocumentInfo> SelectedLinkedDocumentInformationData;

        // The row of the browser's table that stands for the element (the openings' commands).
        public DataRow GetAditionalInfoDataRowUniqueIDREFACTORED(DataTable table, string uniqueId)
        {
            return GetDataRowUniqueID(table, uniqueId);
        }

        private static void DeleteRows(DataTable table, string column, string id)
        {
            if (table == null || !table.Columns.Contains(column))
                return;
            foreach (DataRow row in table.Rows.Cast<DataRow>().Where(row => row[column].ToString() == id).ToList())
                table.Rows.Remove(row);
        }

        // Openings mode: drops the rows of an element that was replaced (its grid row, its relations, its
        // additional information).
        public void MAIN_DATATABLE_DeleteByID(string uniqueId)
        {
            DeleteRows(_dataTable, GlobalConstantsBid.ColumnName_UNIQUE_ID, uniqueId);
        }

        public void RELATED_ELEMENT_DeleteByID(string uniqueId)
        {
            DeleteRows(ElementRelations, GlobalConstantsBid.ColumnName_ElementID, uniqueId);
        }

        public void ADDITIONAL_INFO_DeleteByID(string uniqueId)
        {
            DeleteRows(AdditionalInfo, GlobalConstantsBid.ColumnName_UNIQUE_ID, uniqueId);
        }

        // Openings mode: joins the element to the one it relates to (an opening to its wall).
        public void RELATED_ELEMENT_Add(string uniqueId, string joinsToUniqueId)
        {
            if (ElementRelations != null)
                ElementRelations.Rows.Add(uniqueId, joinsToUniqueId);
        }

        // Openings mode: the additional information row of a (new) opening, with no change left.
        public void ADDITIONAL_INFO_Add(string uniqueId, FenveRex.Extentions.Common.Openings.OpeningInfo openingInfo)
        {
            if (AdditionalInfo == null)
                return;
            DataRow row = AdditionalInfo.NewRow();
            row[GlobalConstantsBid.ColumnName_ElementID] = uniqueId;
            row[GlobalConstantsBid.ColumnName_OpeningInfo] = openingInfo;
            row[FenveRex.Extentions.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName] = FenveRex.Extentions.Common.Openings.ElementChangeType.None;
            row[GlobalConstantsBid.ColumnName_UNIQUE_ID] = uniqueId;
            row[GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW] = false;
            AdditionalInfo.Rows.Add(row);
        }

        // Openings tree: the node of the change type that the additional information row holds, under the parent
        // (found among its children, else added with the change's name and colour).
        public TreeNode FindCreteChangeRow(TreeNode parent, DataRow additionalInfoRow, List<string> invisibleGroupingFields)
        {
            string field = FenveRex.Extentions.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName;
            if (!(additionalInfoRow[field] is FenveRex.Extentions.Common.Openings.ElementChangeType))
                return parent;
            var change = (FenveRex.Extentions.Common.Openings.ElementChangeType)additionalInfoRow[field];
            string caption = FenveRex.Extentions.Common.Openings.ElementChangeTypeUtils.GetName(change);
            foreach (TreeNode node in parent.Nodes)
            {
                var tag = node.Tag as FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag;
                if (tag != null && tag.FieldName == field && change.Equals(tag.FieldValue))
                    return node;
            }
            TreeNode changeNode = parent.Nodes.Add(caption);
            changeNode.Tag = new FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag(field, change, caption,
                FenveRex.Extentions.Common.Openings.ElementChangeTypeUtils.GetColor(change));
            changeNode.ForeColor = FenveRex.Extentions.Common.Openings.ElementChangeTypeUtils.GetColor(change);
            return changeNode;
        }

        // The rows of the elements that ElementRelations joins to the element.
        public List<DataRow> GetRelatedRows(string elementId, DataTable table)
        {
            if (ElementRelations == null)
                return null;
            return ElementRelations.Rows.Cast<DataRow>()
                .Where(relation => relation[GlobalConstantsBid.ColumnName_ElementID].ToString() == elementId)
                .Select(relation => GetDataRowUniqueID(table, relation[GlobalConstantsBid.ColumnName_JoinsToElementID].ToString()))
                .Where(row => row != null).ToList();
        }

        // Filters the shown rows by a test of each row in its table.
        public void FilterRows(Func<DataRow, DataTable, bool> showRow)
        {
            FilterRows(row => showRow(((DataRow)row), ((DataRow)row).Table));
        }

        // Filters the shown rows by their values in column order (BidFieldsElementPisition).
        public void FilterRows(ShowRow<List<object>> showRow)
        {
            FilterRows(row => showRow != null && showRow(new List<object>(((DataRow)row).ItemArray)));
        }

        // Each rebind of the grid raises the control's DataSourceChanged, with the grid as sender (the element
        // browser hides its hidden columns there).
        private void dataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            if (DataSourceChanged != null)
                DataSourceChanged(dataGridView, e);
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelGrouping = new System.Windows.Forms.TableLayoutPanel();
            this.buttonConfigureGrouping = new System.Windows.Forms.Button();
            this.treeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanelGrid = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.cmGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemChangeValue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteRows = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSelectColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSort = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFilterBySelectedData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDistinctValues = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemoveFilter = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCopyToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            this.buttonExport2Excel = new System.Windows.Forms.Button();
            this.buttonDrawTable = new System.Windows.Forms.Button();
            this.btGeneric = new System.Windows.Forms.Button();
            this.btGeneric1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelGrouping.SuspendLayout();
            this.tableLayoutPanelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.cmGrid.SuspendLayout();
            this.tableLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanelGrid);
            this.splitContainer1.Size = new System.Drawing.Size(774, 371);
            this.splitContainer1.SplitterDistance = 220;
            this.splitContainer1.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.treeView, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanelGrouping, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanelGrouping
            // 
            this.tableLayoutPanelGrouping.AutoSize = true;
            this.tableLayoutPanelGrouping.ColumnCount = 2;
            this.tableLayoutPanelGrouping.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelGrouping.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelGrouping.Controls.Add(this.buttonConfigureGrouping, 0, 0);
            this.tableLayoutPanelGrouping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelGrouping.Name = "tableLayoutPanelGrouping";
            this.tableLayoutPanelGrouping.RowCount = 1;
            this.tableLayoutPanelGrouping.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelGrouping.TabIndex = 1;
            // 
            // buttonConfigureGrouping
            // 
            this.buttonConfigureGrouping.AutoSize = true;
            this.buttonConfigureGrouping.Name = "buttonConfigureGrouping";
            this.buttonConfigureGrouping.TabIndex = 0;
            this.buttonConfigureGrouping.Text = "Grouping";
            this.buttonConfigureGrouping.UseVisualStyleBackColor = true;
            this.buttonConfigureGrouping.Click += new System.EventHandler(this.buttonConfigureGrouping_Click);
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.Name = "treeView";
            this.treeView.TabIndex = 0;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseClick);
            // 
            // tableLayoutPanelGrid
            // 
            this.tableLayoutPanelGrid.ColumnCount = 1;
            this.tableLayoutPanelGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.Controls.Add(this.dataGridView, 0, 0);
            this.tableLayoutPanelGrid.Controls.Add(this.tableLayoutPanelButtons, 0, 1);
            this.tableLayoutPanelGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelGrid.Name = "tableLayoutPanelGrid";
            this.tableLayoutPanelGrid.RowCount = 2;
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelGrid.TabIndex = 0;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.cmGrid;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.TabIndex = 0;
            this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
            this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseClick);
            this.dataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            this.dataGridView.DataSourceChanged += new System.EventHandler(this.dataGridView_DataSourceChanged);
            this.dataGridView.Sorted += new System.EventHandler(this.dataGridView_Sorted);
            this.dataGridView.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.dataGridView_UserDeletingRow);
            // 
            // cmGrid
            // 
            this.cmGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemChangeValue,
            this.menuItemDeleteRows,
            this.toolStripSeparator1,
            this.menuItemSelectColumn,
            this.menuItemSort,
            this.menuItemFilterBySelectedData,
            this.menuItemDistinctValues,
            this.menuItemRemoveFilter,
            this.toolStripSeparator2,
            this.menuItemCopyToClipboard});
            this.cmGrid.Name = "cmGrid";
            this.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(this.cmGrid_Opening);
            // 
            // menuItemChangeValue
            // 
            this.menuItemChangeValue.Name = "menuItemChangeValue";
            this.menuItemChangeValue.Text = "Change value";
            this.menuItemChangeValue.Click += new System.EventHandler(this.miChangeValue_Click);
            // 
            // menuItemDeleteRows
            // 
            this.menuItemDeleteRows.Name = "menuItemDeleteRows";
            this.menuItemDeleteRows.Text = "Delete";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // menuItemSelectColumn
            // 
            this.menuItemSelectColumn.Name = "menuItemSelectColumn";
            this.menuItemSelectColumn.Text = "Select columns";
            this.menuItemSelectColumn.Click += new System.EventHandler(this.miSelectColumn_Click);
            // 
            // menuItemSort
            // 
            this.menuItemSort.Name = "menuItemSort";
            this.menuItemSort.Text = "Sort";
            this.menuItemSort.Click += new System.EventHandler(this.miSort_Click);
            // 
            // menuItemFilterBySelectedData
            // 
            this.menuItemFilterBySelectedData.Name = "menuItemFilterBySelectedData";
            this.menuItemFilterBySelectedData.Text = "Filter by selection";
            this.menuItemFilterBySelectedData.Click += new System.EventHandler(this.miFilterBySelectedData_Click);
            // 
            // menuItemDistinctValues
            // 
            this.menuItemDistinctValues.Name = "menuItemDistinctValues";
            this.menuItemDistinctValues.Text = "Distinct values";
            this.menuItemDistinctValues.Click += new System.EventHandler(this.miDistinctValues_Click);
            // 
            // menuItemRemoveFilter
            // 
            this.menuItemRemoveFilter.Name = "menuItemRemoveFilter";
            this.menuItemRemoveFilter.Text = "Remove filter";
            this.menuItemRemoveFilter.Click += new System.EventHandler(this.miRemoveFilter_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // menuItemCopyToClipboard
            // 
            this.menuItemCopyToClipboard.Name = "menuItemCopyToClipboard";
            this.menuItemCopyToClipboard.Text = "Copy";
            this.menuItemCopyToClipboard.Click += new System.EventHandler(this.miCopyToClipboard_Click);
            // 
            // tableLayoutPanelButtons
            // 
            this.tableLayoutPanelButtons.AutoSize = true;
            this.tableLayoutPanelButtons.ColumnCount = 5;
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelButtons.Controls.Add(this.buttonExport2Excel, 0, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.buttonDrawTable, 1, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.btGeneric, 2, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.btGeneric1, 3, 0);
            this.tableLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
            this.tableLayoutPanelButtons.RowCount = 1;
            this.tableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelButtons.TabIndex = 1;
            // 
            // buttonExport2Excel
            // 
            this.buttonExport2Excel.AutoSize = true;
            this.buttonExport2Excel.Name = "buttonExport2Excel";
            this.buttonExport2Excel.TabIndex = 0;
            this.buttonExport2Excel.Text = "Excel";
            this.buttonExport2Excel.UseVisualStyleBackColor = true;
            this.buttonExport2Excel.Click += new System.EventHandler(this.buttonExport2Excel_Click);
            // 
            // buttonDrawTable
            // 
            this.buttonDrawTable.AutoSize = true;
            this.buttonDrawTable.Name = "buttonDrawTable";
            this.buttonDrawTable.TabIndex = 1;
            this.buttonDrawTable.Text = "Draw table";
            this.buttonDrawTable.UseVisualStyleBackColor = true;
            // 
            // btGeneric
            // 
            this.btGeneric.AutoSize = true;
            this.btGeneric.Name = "btGeneric";
            this.btGeneric.TabIndex = 2;
            this.btGeneric.UseVisualStyleBackColor = true;
            this.btGeneric.Visible = false;
            // 
            // btGeneric1
            // 
            this.btGeneric1.AutoSize = true;
            this.btGeneric1.Name = "btGeneric1";
            this.btGeneric1.TabIndex = 3;
            this.btGeneric1.UseVisualStyleBackColor = true;
            this.btGeneric1.Visible = false;
            // 
            // BidBrowserModify2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "BidBrowserModify2";
            this.Size = new System.Drawing.Size(774, 371);
            this.Load += new System.EventHandler(this.BidBrowser_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelGrouping.ResumeLayout(false);
            this.tableLayoutPanelGrouping.PerformLayout();
            this.tableLayoutPanelGrid.ResumeLayout(false);
            this.tableLayoutPanelGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.cmGrid.ResumeLayout(false);
            this.tableLayoutPanelButtons.ResumeLayout(false);
            this.tableLayoutPanelButtons.PerformLayout();
            this.ResumeLayout(false);
        }

        public SplitContainer splitContainer1;
        public TableLayoutPanel tableLayoutPanel1;
        public TableLayoutPanel tableLayoutPanelGrouping;
        public TableLayoutPanel tableLayoutPanelGrid;
        public TableLayoutPanel tableLayoutPanelButtons;
        public TreeView treeView;
        public DataGridView dataGridView;
        public ContextMenuStrip cmGrid;
        public ToolStripMenuItem menuItemChangeValue;
        public ToolStripMenuItem menuItemDeleteRows;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuItemSelectColumn;
        private ToolStripMenuItem menuItemSort;
        private ToolStripMenuItem menuItemFilterBySelectedData;
        private ToolStripMenuItem menuItemDistinctValues;
        private ToolStripMenuItem menuItemRemoveFilter;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuItemCopyToClipboard;
        public Button buttonConfigureGrouping;
        public Button buttonExport2Excel;
        public Button buttonDrawTable;
        public Button btGeneric;
        public Button btGeneric1;
        #endregion
    }
}
