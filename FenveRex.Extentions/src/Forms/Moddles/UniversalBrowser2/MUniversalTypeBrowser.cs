/*
 * A WinForms user control that shows Revit family types in a tree grouped by category and family,
 * with a list of type images and an optional list of assemblies. Every Init overload stores the UI
 * application and a document. Most of them also reset the data table through InitDataTable, fill
 * it from the model, build the tree and then pick a node to select. The document must be set
 * before any fill step runs, because the fill methods read elements through _document. The tree
 * walk that restores a prior selection relies on the shared _nodeSelected flag, so only the first
 * matching type node becomes selected.
 */
using System;using System.Collections.Generic;using System.ComponentModel;using System.Data;using System.Drawing;using System.Linq;using System.Text;using System.Windows.Forms;using FenveRex.Extentions.Common.Controls;using NordeMex.ElementUtils;using NordeMex.Geometry;using NordeMex.MepUtils;using Autodesk.Revit.DB;using Autodesk.Revit.UI;using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;

namespace FenveRex.Extentions.Forms.Moddles.UniversalBrowser2
{
    /// <summary>
    /// Универсальный селектор типов
    /// </summary>
    public partial class MUniversalTypeBrowser : UserControl
    {
        /// <summary>
        /// Maps a type name to the value stored in the CustomGroupingField column.
        /// FillDataTableFromFamilyIdList invokes it directly for each symbol, so it must be
        /// assigned before that method runs.
        /// </summary>
        public Func<string, string> _getCustomGroupingFieldFromTypeName;
        public Func<FamilySymbol, string> _getCustomGroupingField2FromTypeName;
        /// <summary>
        /// Static, so a single instance is shared by every browser control in the process.
        /// </summary>
        public static SearchRequestManager _searchRequest;
        private bool onlyOne = true;                         // оставить у какого-то типа только один экземпляр
        private string oneElementName = "";                  // название обязательного типа
        private bool fsTag = true;
        private UIApplication _uiApp;
        private Document _document;
        private HashSet<ElementId> familyHash;
        private ElementId selectedElementId;
        private List<int> _curtainWallIds;
        private System.Windows.Forms.Form _BIDForm = null;         // форма которая содержит данный контрол. Для нее вызываем Dispose после закрытия

        /// <summary>
        /// Held by the control; nothing in this part of the class assigns it.
        /// </summary>
        private EventHandler _handler;

        public event EventHandler DragDropEvent;

        private bool onlyOneFamily = false;
        private bool onlySkylight = false;
        private bool showAllFamilySymbols = false;
        private ElementId _catId;
        private DataTable _dataTable;
        public DataTable DataTable    // основная таблица с данными
        {
            get { return _dataTable; }
            set { _dataTable = value; }
        }
        DataTable _dataTableAssemblies;
        /// <summary>
        /// Starts as true and is set back to true by the assemblies Init overload;
        /// changeTypeImagesWithAssemblies can switch it off in between.
        /// </summary>
        bool changeImage = true;
        bool assemblys = false;
        /// <summary>
        /// Reset to false in Init before the tree walk; SetExpandedNode sets it once it selects a
        /// node, so later matches are only expanded.
        /// </summary>
        private bool _nodeSelected = false;    // узел выделен
        /// <summary>
        /// Decides whether the two familiesHash-only Init overloads call
        /// ReselectLeavesForWindowsCase; the filtered overload calls it regardless.
        /// </summary>
        private bool _reselectLeavesForWindowsCase = true;

        private System.ComponentModel.IContainer components;
        internal SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        internal ListView ListViewImages;
        private ImageList ImageListImagesLarge;
        private ListView assemblyListView;
        private ImageList imageListAssemblies;
        public TreeView familyTree;

        /// <summary>
        /// The setter clears the images, then sets SelectedNode to null and back to the same node,
        /// so the tree counts it as a fresh selection rather than an assignment of the node it
        /// already holds.
        /// </summary>
        public bool ShowAllFamilySymbols
        {
            get { return showAllFamilySymbols; }
            set
            {
                showAllFamilySymbols = value;
                ListViewImages.Clear();
                TreeNode treeNode = familyTree.SelectedNode;
                familyTree.SelectedNode = null;
                familyTree.SelectedNode = treeNode;
                if (familyTree.SelectedNode != null)
                {
                    familyTree.SelectedNode.Expand();
                }
                ListViewImages.Refresh();
            }
        }

        /// <summary>
        /// Gives the first row of tableLayoutPanel3 a fixed 210 px height and lets the second row
        /// take all remaining space, with the assemblies list filling its cell.
        /// </summary>
        public void AssemblyWindowVisible()
        {
            assemblyListView.Dock = DockStyle.Fill;
            RowStyle Abs215Height = new RowStyle(SizeType.Absolute, 210F);
            RowStyle AbsF100Height = new RowStyle(SizeType.Percent, 100F);
            RowStyle tableStyle0 = tableLayoutPanel3.RowStyles[0];
            RowStyle tableStyle1 = tableLayoutPanel3.RowStyles[1];
            tableLayoutPanel3.RowStyles[0] = Abs215Height;
            tableLayoutPanel3.RowStyles[1] = AbsF100Height;
            Refresh();
        }

        public MUniversalTypeBrowser()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Restores a prior selection. If no elements are passed, it takes the FamilyInstances from
        /// the active selection. Their distinct symbol ids are later matched against the tree node
        /// tags.
        /// </summary>
        public void Init(Autodesk.Revit.UI.UIApplication uiApp, ElementId categoryId, List<Element> initialSelectedElements = null)
        {
            InitDataTable();

            HashSet<int> selectedTypesIds = null;
            // Any exception while reading the active selection is swallowed, so the code goes on
            // with whatever instances were gathered before the failure.
            try
            {
                if ((initialSelectedElements == null) && (uiApp != null) && (uiApp != null) && (uiApp.ActiveUIDocument != null) && (uiApp.ActiveUIDocument.Selection != null) && (uiApp.ActiveUIDocument.Selection.Elements != null) && (uiApp.ActiveUIDocument.Selection.Elements.Size > 0))
                {
                    initialSelectedElements = new List<Element>();
                    foreach (Element selectedElement in uiApp.ActiveUIDocument.Selection.Elements)
                    {
                        if ((selectedElement != null) && (selectedElement is FamilyInstance))
                        {
                            initialSelectedElements.Add(selectedElement);
                        }
                    }
                }
            }
            catch
            {
            }

            // Only FamilyInstance elements count; an instance whose Symbol cannot be read is
            // skipped, and the set keeps each type id once.
            if ((initialSelectedElements != null) && (initialSelectedElements.Count > 0))
            {
                selectedTypesIds = new HashSet<int>();
                foreach (var initialSelectedElement in initialSelectedElements)
                {
                    if (initialSelectedElement is FamilyInstance)
                    {
                        try
                        {
                            FamilySymbol familySymbol = ((FamilyInstance) initialSelectedElement).Symbol;
                            if ((familySymbol != null) && (familySymbol.Id != null) && !selectedTypesIds.Contains(familySymbol.Id.IntegerValue))
                                selectedTypesIds.Add(familySymbol.Id.IntegerValue);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            _catId = categoryId;
            _uiApp = uiApp;
            // Unlike the guarded check above, this line requires uiApp and its ActiveUIDocument to
            // be non-null.
            _document = uiApp.ActiveUIDocument.Document;
            this.FillDataTable(categoryId);
            this.fillTreeView(categoryId);
            _nodeSelected = false;

            // Falls back to the first root node when no elements were given or none of them
            // yielded a type id.
            if ((initialSelectedElements == null) || ((initialSelectedElements != null) && (initialSelectedElements.Count == 0)) || ((selectedTypesIds == null) || ((selectedTypesIds != null) && (selectedTypesIds.Count == 0))))
            {
                SelectFirstNode();
            }
            else
            {
                // Walks every root; if no node tag matched any stored type id, _nodeSelected stays
                // false and the first node is selected instead.
                if (familyTree.Nodes.Count > 0)
                {
                    foreach (TreeNode treeNode in familyTree.Nodes)
                    {
                        SetExpandedNode(treeNode, selectedTypesIds);
                    }
                    if (!_nodeSelected)
                    {
                        SelectFirstNode();
                    }
                }                
            }
        }

        /// <summary>
        /// Does nothing on an empty tree; otherwise it selects and expands the first root.
        /// </summary>
        private void SelectFirstNode()
        {
            if (familyTree.Nodes.Count > 0)
            {
                familyTree.SelectedNode = (TreeNode)familyTree.Nodes[0];
                if ((TreeNode)familyTree.SelectedNode != null)
                {
                    familyTree.SelectedNode.Expand();
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order walk. Take a tree Category &gt; Family &gt; Type where the Type
        /// tag holds id 123 and the set contains 123. The Type node is expanded and, if it is the
        /// first match, selected, and then Family and Category are expanded too. An exception on
        /// one node is swallowed, and its children are still visited.
        /// </summary>
        private void SetExpandedNode(TreeNode node, HashSet<int> intialElementsTypeId)
        {
            if (node != null)
            {
                if (node.Tag != null)
                {
                    try
                    {
                        TreeNodeTagInfo nodeInfo = node.Tag as TreeNodeTagInfo;
                        if ((nodeInfo != null) && (nodeInfo.TypeId != null) && (intialElementsTypeId.Contains(nodeInfo.TypeId.IntegerValue)))
                        {
                            node.Expand();
                            if (!_nodeSelected)
                            {
                                familyTree.SelectedNode = node;
                                _nodeSelected = true;
                            }

                            // Climbs to the root, expanding each ancestor so the matched node is
                            // visible.
                            if (node.Parent != null)
                            {
                                bool isParentNotNull = true;
                                TreeNode parentNode = node.Parent;
                                while (isParentNotNull)
                                {
                                    parentNode.Expand();
                                    parentNode = parentNode.Parent;
                                    if (parentNode == null)
                                        isParentNotNull = false;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                foreach (TreeNode childNode in node.Nodes)
                {
                    SetExpandedNode(childNode, intialElementsTypeId);
                }
            }
        }

        /// <summary>
        /// Assembly mode: it sets the flags, fills both assembly tables and then builds the tree.
        /// selectedElementsIds is passed only to FillDataTableAssemblies.
        /// </summary>
        public void Init(Autodesk.Revit.UI.UIApplication uiApp, ElementId categoryId, List<int> selectedElementsIds, bool showAssembies)
        {
            changeImage = true;
            assemblys = true;
            this.InitDataTable();
            _catId = categoryId;
            _uiApp = uiApp;
            _document = uiApp.ActiveUIDocument.Document;
            
            FillDataTableAssembliesForReplace(categoryId);
            FillDataTableAssemblies(categoryId, selectedElementsIds);
            this.fillTreeView(categoryId);
        }

        /// <summary>
        /// Takes the document from the active UI document; the next overload is the same but uses
        /// an explicitly given document.
        /// </summary>
        public void Init(Autodesk.Revit.UI.UIApplication uiApp, HashSet<ElementId> familiesHash)
        {
            this.InitDataTable();
            familyHash = familiesHash;
            _uiApp = uiApp;
            _document = uiApp.ActiveUIDocument.Document;
            this.FillDataTable(familiesHash, this._getCustomGroupingFieldFromTypeName);
            if (_reselectLeavesForWindowsCase)
                ReselectLeavesForWindowsCase();
        }

        public void Init(Autodesk.Revit.UI.UIApplication uiApp, HashSet<ElementId> familiesHash, Document document)
        {
            this.InitDataTable();
            familyHash = familiesHash;
            _uiApp = uiApp;
            _document = document; 
            this.FillDataTable(familiesHash, this._getCustomGroupingFieldFromTypeName);
            if (_reselectLeavesForWindowsCase)
                ReselectLeavesForWindowsCase();
        }

        /// <summary>
        /// Unlike the other overloads, it does not call InitDataTable. The document is chosen
        /// before SetFilteredFamilies because that method looks elements up through _document.
        /// Sorting happens after the first node is selected, and any sort error is ignored.
        /// </summary>
        public void Init(Autodesk.Revit.UI.UIApplication uiApp, HashSet<ElementId> familiesHash, bool filteredFamilies, Func<string, string> getCustomGroupingFieldFromTypeName, Document document = null)
        {
            this._getCustomGroupingFieldFromTypeName = getCustomGroupingFieldFromTypeName;
            _uiApp = uiApp;
            if (document == null)
                _document = uiApp.ActiveUIDocument.Document;
            else
                _document = document;
            familyHash = familiesHash;
            this.SetFilteredFamilies(familiesHash);
            ReselectLeavesForWindowsCase();
            SelectFirstNode();
            try
            {
                familyTree.Sort();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns a mix of family and type ids into type ids only. A family adds all its symbols, a
        /// symbol adds itself, and any other id is dropped. For example, a family with 3 types plus
        /// one of those types listed separately gives 3 ids, because the set keeps each id once.
        /// </summary>
        public void SetFilteredFamilies(HashSet<ElementId> filteredFamilies)
        {
            HashSet<ElementId> newFilteredFamilies = new HashSet<ElementId>();
            foreach (ElementId filteredFamilyId in filteredFamilies)
            {
                Family filteredFamily = CollectorUtils.GetElement(_document, filteredFamilyId) as Family;
                if (filteredFamily != null)
                {
                    foreach (FamilySymbol filteredFamilySymbol in filteredFamily.Symbols)
                        newFilteredFamilies.Add(filteredFamilySymbol.Id);
                    continue;
                }

                FamilySymbol filteredFamilySymbol_ = CollectorUtils.GetElement(_document, filteredFamilyId) as FamilySymbol;
                if (filteredFamilySymbol_ != null)
                {
                    newFilteredFamilies.Add(filteredFamilySymbol_.Id);
                }
            }
            fillTreeViewFiltered(newFilteredFamilies);
        }

        /// <summary>
        /// Adds one row per symbol, expanding a family into all its symbols, and leaves other
        /// element kinds out. It needs DataTable already created with these columns and the
        /// grouping delegate set.
        /// </summary>
        private void FillDataTableFromFamilyIdList(HashSet<ElementId> filteredFamilies)
        {
            foreach (ElementId fId in filteredFamilies)
            {
                Element el = CollectorUtils.GetElement(_document, fId);
                if (el is Family)
                {
                    Family family = el as Family;
                    foreach (FamilySymbol symbol in family.Symbols)
                    {
                        DataRow dataRow = DataTable.NewRow();
                        dataRow["CategoryID"] = symbol.Category.Id;
                        dataRow["CategoryName"] = symbol.Category.Name;
                        dataRow["FamilyID"] = symbol.Family.Id;
                        dataRow["FamilyName"] = symbol.Family.Name;
                        dataRow["TypeID"] = symbol.Id;
                        dataRow["TypeName"] = symbol.Name;
                        dataRow["CustomGroupingField"] = this._getCustomGroupingFieldFromTypeName.Invoke(symbol.Name);
                        this._dataTable.Rows.Add(dataRow);
                    }
                }
                else if (el is FamilySymbol)
                {
                    FamilySymbol symbol = el as FamilySymbol;
                    DataRow dataRow = DataTable.NewRow();
                    dataRow["CategoryID"] = symbol.Category.Id;
                    dataRow["CategoryName"] = symbol.Category.Name;
                    dataRow["FamilyID"] = symbol.Family.Id;
                    dataRow["FamilyName"] = symbol.Family.Name;
                    dataRow["TypeID"] = symbol.Id;
                    dataRow["TypeName"] = symbol.Name;
                    dataRow["CustomGroupingField"] = this._getCustomGroupingFieldFromTypeName.Invoke(symbol.Name);
                    this._dataTable.Rows.Add(dataRow);
                }
            }
        }

        /// <summary>
        /// Sets the changeImage flag; the assemblies Init overload sets it back to true.
        /// </summary>
        public void changeTypeImagesWithAssemblies(bool value)
        {
            changeImage = value;
        }
    }
}
