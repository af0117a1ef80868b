/*
 * Builds and drives a Revit element browser control: a tree of project, spatial elements,
 * categories, elements and their joined elements, plus a DataGridView with menu commands. The Init
 * overloads store whatever extra data they receive and then call the base Init, which resolves the
 * document, reads the saved filter, calls UpdateTree and enables the commands that the constructor
 * disabled. CreateTree turns a nested dictionary (space id, then category id, then element, then
 * joined elements) into tree nodes. It records in _treeRows the DataRow behind each element node.
 * The menu handlers act on the grid's selected cells, and Refresh and remove-filter re-run
 * treeView_AfterSelect for the current node.
 */
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using System.Windows.Forms;
using NordeMex.ElementExtentions.StorageClasses;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        public List<FenveRex.Extentions.Common.Openings.OpeningInfo> allOpenings = new List<FenveRex.Extentions.Common.Openings.OpeningInfo>();

        /// <summary>
        /// Sentinel outer key: in CreateTree a key equal to this value that resolves to no element
        /// is still shown, as a space node with the empty caption, so elements without a space can
        /// be listed.
        /// </summary>
        int emptySpatialElementId = -1234567890;
        /// <summary>
        /// Filled by the full Init overload from the keys of ElementsDictionary, keyed by integer
        /// element id; existing entries are kept, so repeated Init calls only add ids not already
        /// present.
        /// </summary>
        public Dictionary<int, Element> mainInterferenceCheckElements = new  Dictionary<int, Element>();

        List<string> _sortTmp = new List<string>();
        public List<KeyValue> _rowFilterTmp = new List<KeyValue>();
        public List<string> Sort = new List<string>();
        public List<KeyValue> RowFilter = new List<KeyValue>();
        public List<KeyValue> RowFilterGrid = new List<KeyValue>(); 

        /// <summary>
        /// Both start at -1, which is outside any valid DataGridView index.
        /// </summary>
        public int ColumnIndex = -1;
        public int RowIndex = -1;

        public bool RefreshDataNeeded = true;
        public bool isFlat = true;

        /// <summary>
        /// Read once when the control is constructed; later changes to the global value do not
        /// reach this field.
        /// </summary>
        public string Column_Code = FenveRex.Extentions.UniformatClasificationReader.GlobalParameters.Column_Code;

        /// <summary>
        /// Builds four to five node levels under one root: space nodes, category nodes, element
        /// nodes and joined-element nodes, skipping any branch that resolves to no element, no
        /// category or no data row.
        /// </summary>
        private void CreateTree(Dictionary<int, Dictionary<int, Dictionary<Element, List<Element>>>> ElementsDictionaryCategory)
        {
            // Both are cleared together so that _treeRows never keeps nodes from an earlier tree.
            _treeRows.Clear();
            treeView.Nodes.Clear();
            // Root
            TreeNode nodeProject = null;
            // The project name is used only when the UIDocument, its document, the project
            // information and a non-empty name all exist; otherwise the localized document caption
            // is used.
            if (_uidoc != null && _uidoc.Document != null && _uidoc.Document.ProjectInformation != null &&
                    !string.IsNullOrEmpty(_uidoc.Document.ProjectInformation.Name))
                // Only after load not when empty
                nodeProject = treeView.Nodes.Add(_uidoc.Document.ProjectInformation.Name);
            else
                // Only after load not when empty
                nodeProject = treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));

            // Gets all categories
            Categories categories = _document.Settings.Categories;
            foreach (KeyValuePair<int, Dictionary<int, Dictionary<Element, List<Element>>>> a in ElementsDictionaryCategory)
            {
                // The outer key is looked up as an element id in _document; keys that do not
                // resolve to a SpatialElement are skipped unless they equal the sentinel.
                Element spaceElement = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, a.Key);
                if (spaceElement != null && spaceElement is Autodesk.Revit.DB.SpatialElement ||
                    spaceElement == null && a.Key == emptySpatialElementId)
                {
                    // Declared per space and not reset per category, so once one element qualifies
                    // it stays true for the later categories of the same space and gates both
                    // their category nodes and the space node.
                    bool isAdded = false;

                    TreeNode spaceNode = null;
                    if (spaceElement != null)
                    {
                        string name = FenveRex.Extentions.Utilities.TranslationUtilities.GetMessageText("globalCaptionEmptyPlus");
                        // For a room numbered 101 the label is the category name, the parameter's
                        // name and " : 101"; a missing or empty number falls back to the empty
                        // caption.
                        Parameter param = NordeMex.ElementUtils.ParameterUtils.GetParameter(spaceElement, BuiltInParameter.ROOM_NUMBER);
                        if (param != null && param.HasValue)
                        {
                            string number = param.AsString();
                            if (!string.IsNullOrEmpty(number))
                                name = number;
                        }
                        // A spatial element lacking ROOM_NUMBER is shown without the parameter name.
                        spaceNode = new TreeNode(spaceElement.Category.Name + " " +  (param != null ? param.Definition.Name : string.Empty) + " : "  + name);
                    }
                    else
                        spaceNode = new TreeNode(FenveRex.Extentions.Utilities.TranslationUtilities.GetMessageText("globalCaptionEmptyPlus"));
                    
                    TreeNode catNode = null;
                    foreach (KeyValuePair<int, Dictionary<Element, List<Element>>> cat in a.Value)
                    {
                        // The integer key is cast to BuiltInCategory; if no category is returned,
                        // the whole category, with all its elements, is left out.
                        Category category = categories.get_Item((BuiltInCategory)cat.Key);
                        if (category != null)
                        {
                            string name = FenveRex.Extentions.Utilities.TranslationUtilities.GetMessageText("globalCaptionEmptyPlus");
                            if (!string.IsNullOrEmpty(category.Name))
                                name = category.Name;
                            catNode = new TreeNode(name);
                            foreach (KeyValuePair<Element, List<Element>> element in cat.Value)
                            {
                                // Only elements with at least one joined element qualify; isAdded
                                // is set even if no data row is found below, so the category and
                                // space nodes can be added without element nodes.
                                if (element.Key != null && element.Key.Id != null && 
                                    element.Value != null && element.Value.Count > 0)
                                {
                                    isAdded = true;

                                    // An element with no matching grid row gets no node of its own
                                    // and none for its joined elements.
                                    DataRow dataRow = GetDataRowByElementId(element.Key.Id.IntegerValue);
                                    if (dataRow != null)
                                    {
                                        // Only the display name returned through familyTypeName is used;
                                        // the family, type and space outputs are ignored.
                                        string familyName = string.Empty; string typeName = string.Empty; string familyTypeName = string.Empty; Autodesk.Revit.DB.Mechanical.Space space = null;
                                        NordeMex.ElementUtils.ElementInfoUtils.GetFamilyAndTypeInfo(element.Key, ref familyName, ref typeName, ref familyTypeName, ref space);
                                        // For element id 12345 the label is the family and type
                                        // text followed by ";  ID : 12345".
                                        TreeNode elNode = new TreeNode(familyTypeName + ";  ID : " + element.Key.Id.IntegerValue);
                                        catNode.Nodes.Add(elNode);
                                        if (!_treeRows.ContainsKey(elNode))
                                            _treeRows.Add(elNode, new List<DataRow>());
                                        // Records the row behind this node so that a later lookup
                                        // by node finds the grid row it stands for.
                                        _treeRows[elNode].Add(dataRow);

                                        if (cat.Value != null && cat.Value.Count > 0)
                                        {
                                            // Every element node that reaches this point is
                                            // coloured red and receives its joined elements as
                                            // children.
                                            elNode.ForeColor = System.Drawing.Color.Red;
                                            foreach (Element join in element.Value)
                                            {
                                                // Skips a joined entry with the element's own id so
                                                // an element never appears as its own child; joined
                                                // elements without a grid row are also omitted.
                                                if (join != null && join.Id != null && join.Id.IntegerValue != element.Key.Id.IntegerValue)
                                                {
                                                    dataRow = GetDataRowByElementId(join.Id.IntegerValue);
                                                    if (dataRow != null)
                                                    {
                                                        string joinFamilyName = string.Empty; string joinTypeName = string.Empty; string joinFamilyTypeName = string.Empty; 
                                                        Autodesk.Revit.DB.Mechanical.Space joinSpace = null;
                                                        NordeMex.ElementUtils.ElementInfoUtils.GetFamilyAndTypeInfo(join, ref joinFamilyName, ref joinTypeName, ref joinFamilyTypeName, ref joinSpace);
                                                        TreeNode joinNode = new TreeNode(joinFamilyTypeName + ";  ID : " + join.Id.IntegerValue);
                                                        elNode.Nodes.Add(joinNode);
                                                        if (!_treeRows.ContainsKey(joinNode))
                                                            _treeRows.Add(joinNode, new List<DataRow>());
                                                        _treeRows[joinNode].Add(dataRow);
                                                    }
                                                }
                                            }
                                        }

                                       
                                    }
                                }

                            }
                            if (isAdded) spaceNode.Nodes.Add(catNode);
                        }
                    }

                    if (isAdded) nodeProject.Nodes.Add(spaceNode);
                }
            }

            // Expand Root Nodes
            if (treeView.Nodes != null && treeView.Nodes.Count > 0)
            {
                // Expands three levels (root, spaces, categories); element nodes stay collapsed,
                // so joined elements are hidden until the user expands them.
                treeView.Nodes[0].Expand();
                if (treeView.Nodes[0].Nodes != null && treeView.Nodes[0].Nodes.Count > 0)
                    foreach (TreeNode child in treeView.Nodes[0].Nodes)
                    {
                        child.Expand();
                        if (child.Nodes != null && child.Nodes.Count > 0)
                            foreach (TreeNode grandchild in child.Nodes)
                            {
                                grandchild.Expand();
                            }
                    }

                // Setting SelectedNode on a WinForms TreeView raises its BeforeSelect and
                // AfterSelect events for the root.
                treeView.SelectedNode = treeView.Nodes[0];
            }
           
            
        }
 

        public event EventHandler DataSourceChanged;
        public event EventHandler TreeAfterSelect;
        public event EventHandler DataUpdate;
        public event DataRowChangeEventHandler RowDeleted;
        /// <summary>
        /// BeforeSelectColumns and AfterSelectColumns are raised around the select-column command.
        /// </summary>
        public event EventHandler BeforeSelectColumns;
        public event EventHandler AfterSelectColumns;

        /// <summary>
        /// Raised by the remove-filter command with the grid's row count, boxed as an int, as the
        /// sender argument and null event args.
        /// </summary>
        public event EventHandler RowCountChanged;

        public event EventHandler AfterDeletedAllOfSelected;

        public event EventHandler BeforeDelete;
        public event EventHandler AfterDelete;

        public event ListOfObjectsEventHandler SetRowFilterEvent;
        public event SortDataEventHandler SortDataEvent;

        #region Properties

        /// <summary>
        /// The properties below expose inner controls and state directly to hosting code; only
        /// UiApp, DataTable and TreeViewRootName can be set.
        /// </summary>
        public UIApplication UiApp
        {
            get { return _uiApp; }
            set { _uiApp = value; }
        }

        public Dictionary<DataRow, DataRow> NewOldRows
        {
            // Returns the dictionary itself, so callers change the control's own map.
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


        public List<String> GroupFields
        {
            get { return _groupFields; }
        }

        public ElementFilterSelected FilterSelected
        {
            get { return _filterSelected; }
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
            get { return treeView; }
        }

        public string TreeViewRootName { get; set; }

        #endregion

        public BidBrowserModify2()
        {
            InitializeComponent();
            // Hides the draw-table button; any exception from this step is swallowed.
            try
            {
                if (buttonDrawTable != null)
                    buttonDrawTable.Visible = false;
            }
            catch
            {
            }

             

            // At runtime it localizes the texts, creates the dictionaries that CreateTree and the
            // grid use, and disables the commands until Init enables them.
            if (!DesignMode)
            {
                // MultiLanguage
                Localization.SetControlsText(this);
                SetMenuItemsMultiLanguage();
                _treeRows = new Dictionary<TreeNode, List<DataRow>>();
                _newOldRows = new Dictionary<DataRow, DataRow>();
                _columnsWidths = new Dictionary<string, int>();

                buttonConfigureGrouping.Enabled = false;
                buttonExport2Excel.Enabled = false;
                buttonDrawTable.Enabled = false;
                cmGrid.Enabled = false;
            }
        }

        // Multilanguage
        private void SetMenuItemsMultiLanguage()
        {
            // Each menu item's text is fetched with a key equal to that item's name.
            menuItemDeleteRows.Text = Localization.GetString("menuItemDeleteRows");
            menuItemChangeValue.Text = Localization.GetString("menuItemChangeValue");
            menuItemSelectColumn.Text = Localization.GetString("menuItemSelectColumn");
            menuItemSort.Text = Localization.GetString("menuItemSort");
            menuItemFilterBySelectedData.Text = Localization.GetString("menuItemFilterBySelectedData");
            menuItemDistinctValues.Text = Localization.GetString("menuItemDistinctValues");
            menuItemRemoveFilter.Text = Localization.GetString("menuItemRemoveFilter");
            menuItemCopyToClipboard.Text = Localization.GetString("menuItemCopyToClipboard");
        }



        public void setRowCount()
        {
        }


        /// <summary>
        /// ElementsDictionary and elementSpaceDictionary are set only by the full Init overload and
        /// stay null otherwise.
        /// </summary>
        public Dictionary<Element, List<Element>> ElementsDictionary;
         public Dictionary<int, int> elementSpaceDictionary;

        /// <summary>
        /// Every other Init overload ends here after storing its extra data, so this method always
        /// runs last.
        /// </summary>
        public virtual void Init(UIApplication uiApp, DataTable dataTable, BidBrowserControler controler)
        {
            _dataTable = dataTable;
            _uiApp = uiApp;
            _controler = controler;
            // The document is taken from the UIApplication's active UI document at call time, and
            // a new UIDocument is created to wrap it for _uidoc.
            _document = _uiApp.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            // Filter
            try
            {
                // A failure in GetFilter or in deserializing is swallowed; _groupFields then keeps
                // its previous value and the tree is still built.
                _controler.GetFilter(out _filter, out _filterSelected);
                _groupFields = _filter.DeserializeSelected().Fields;
            }
            catch
            {
            }

            UpdateTree();


            // The commands disabled in the constructor are enabled only after UpdateTree returns
            // without throwing.
            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;
        }

        /// <summary>
        /// Please use Init with Dictionaty instead
        /// </summary>
        public void Init(UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler)
        {
            // Stored before delegating so the visible columns are already set when Init runs.
            _visibleColumns = visibleColumns;
            Init(uiApp, dataTable, controler);
        }


        public void Init(UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler,
            List<ElementInfoCS> elements, List<Document> allDocuments)
        {
            // The extra data is stored before delegating, so it is in place when Init runs.
            _allDocuments = allDocuments;
            _elements = elements;
            _visibleColumns = visibleColumns;
            Init(uiApp, dataTable, controler);


        }

        public void Init(UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler,
            List<ElementInfoCS> elements, Dictionary<Element,  List<Element>> elementsDictionary,
            List<Document> allDocuments, Dictionary<int, int> elementSpaceDictionary,
            FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager)
        {
            _allDocuments = allDocuments;
            _elements = elements;
            ElementsDictionary = elementsDictionary;
            this.elementSpaceDictionary = elementSpaceDictionary;
            this.InterferenceRunManager = InterferenceRunManager;
            // Only the keys of ElementsDictionary go into mainInterferenceCheckElements; their
            // joined elements are not added.
            if (ElementsDictionary != null && ElementsDictionary.Count > 0)
            {
                if (mainInterferenceCheckElements == null)
                    mainInterferenceCheckElements = new  Dictionary<int, Element>();
                foreach (var a in ElementsDictionary)
                {
                    // An exception for one entry skips only that entry, and the loop goes on.
                    try
                    {
                        // When two keys share an id, the first one stored is kept.
                        if (a.Key.Id != null && !mainInterferenceCheckElements.ContainsKey(a.Key.Id.IntegerValue))
                            mainInterferenceCheckElements.Add(a.Key.Id.IntegerValue, a.Key);
                    }
                    catch
                    {

                    }
                }
            }
            _visibleColumns = visibleColumns;
            Init(uiApp, dataTable, controler);


        }



        public virtual void buttonExport2Excel_Click(object sender, EventArgs e)
        {
            // Does nothing when there is no grid or the grid has no data source.
            if (dataGridView != null && dataGridView.DataSource != null)
                FenveRex.Extentions.Export.Excel.ExportToExcel(dataGridView);
        }

        private void miCopyToClipboard_Click(object sender, EventArgs e)
        {
            // The clipboard is cleared first, so with no selected cells it ends up empty instead
            // of keeping older content.
            Clipboard.Clear();
            if (dataGridView.SelectedCells.Count > 0)
                Clipboard.SetDataObject(dataGridView.GetClipboardContent());
        }

        private void miSelectColumn_Click(object sender, EventArgs e)
        {
            if (BeforeSelectColumns != null)
                BeforeSelectColumns(sender, e);
            // Only the first column in SelectedCells order is used; with cells selected in two
            // columns, only one of them is extended to a full column.
            var allSelectedColumns = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.Selected).Select(cell => cell.OwningColumn).Distinct();
            var column = allSelectedColumns.Select(o => o).Distinct().FirstOrDefault();
            if (column != null)
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    // Adds each row's cell in that column to the current selection without
                    // clearing other selected cells.
                    row.Cells[column.Index].Selected = true;
                }
            }
            // Raised even when no column was found, so both events always come as a pair.
            if (AfterSelectColumns != null)
                AfterSelectColumns(sender, e);
        }

        /// <summary>
        /// Re-runs treeView_AfterSelect for the currently selected node, which may be null, without
        /// the selection changing.
        /// </summary>
        public void Refresh()
        {
            TreeViewEventArgs evt = new TreeViewEventArgs(treeView.SelectedNode); // Fake obj
            treeView_AfterSelect(treeView, evt);
        }

        private void miRemoveFilter_Click(object sender, EventArgs e)
        {
            TreeViewEventArgs evt = new TreeViewEventArgs(treeView.SelectedNode); // Fake obj
            // The flag is set before the handler runs so that the handler sees it.
            _resetRowFilterGrid = true;
            treeView_AfterSelect(sender, evt);
            // The row count is read after the handler has run.
            if (RowCountChanged != null)
                RowCountChanged(dataGridView.Rows.Count, null);
        }

        public List<DataGridViewColumn> GetSelectedColumns()
        {
            // Returns one entry per column, in order of first appearance in SelectedCells, and an
            // empty list when no cell is selected.
            var selectedColumns = dataGridView.SelectedCells
              .Cast<DataGridViewCell>()
              .Select(cell => cell.OwningColumn)
              .Distinct()
              .ToList();

            return selectedColumns;
        }
    }
}
