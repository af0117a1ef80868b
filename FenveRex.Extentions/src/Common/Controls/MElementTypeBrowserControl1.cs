/*
 * Builds a Revit element-type browser: a tree of category, family and type nodes on the left and a
 * list of 128-pixel type previews on the right, with a second list for assembly types that starts
 * hidden. Each Init overload rebuilds the DataTable of type rows from the document, through
 * FilteredElementCollector queries or sets of ids, and most then fill the tree; some also expand
 * and select the nodes whose type matches the family instances currently selected in Revit.
 * Selecting a tree node raises AfterSelect, whose handler rebuilds the preview list from the
 * TreeNodeTagInfo stored in that node's Tag. For window and door categories, previews and labels
 * can use a linked assembly type read from a parameter, and width and height text is formatted
 * from FURNITURE_WIDTH and FURNITURE_HEIGHT. Hosts attach their own handlers to the preview list,
 * the assembly list and the tree through the callback methods.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Text.RegularExpressions;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using MCategoryBrowserControl1 = FenveRex.Extentions.Common.Controls.CategoryBrowserControl1;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Holds the session state: the document, the two type-row tables and several mode flags that
    /// change how tree nodes and list items are built. The fill and filter methods read _document
    /// and _dataTable, so an Init overload must run before any of them.
    /// </summary>
    public class MElementTypeBrowserControl1 : UserControl
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this control.
        /// </summary>
        public static SearchRequestManager _searchRequest;
        /// <summary>
        /// Handler stored by okButtonCallback.
        /// </summary>
        private EventHandler _handler;
        private UIApplication _uiApp;
        /// <summary>
        /// Document that every element lookup and collector runs against; most Init overloads take
        /// it from the active UI document, two take it from the caller, and one leaves it
        /// unchanged.
        /// </summary>
        private Document _document;
        /// <summary>
        /// Set of category ids; each id can become one root node in the multi-category fills, and
        /// SetFilteredElementTypes rebuilds the tree only when this set is non-null.
        /// </summary>
        private HashSet<ElementId> familyHash = null;
        private bool onlyOneFamily;
        /// <summary>
        /// With onlyOne set, the family overload of addTypeImagesToListView lists only the symbols
        /// whose Name equals oneElementName; with it cleared, it lists every symbol.
        /// </summary>
        private bool onlyOne = true;
        private string oneElementName = "";
        private bool onlySkylight;
        /// <summary>
        /// Tag of the single selected preview item, or null when nothing is selected;
        /// ListViewImages_SelectedIndexChanged_1 keeps it current.
        /// </summary>
        private ElementId selectedElementId;
        private List<int> _curtainWallIds = null;
        private System.Windows.Forms.Form _BIDForm;
        /// <summary>
        /// While true, preview items are tagged with the node's TypeId; FamilyInstanceTag sets it
        /// to false so that the resolved element's Id is used instead.
        /// </summary>
        private bool fsTag = true;
        /// <summary>
        /// While true, window and door type nodes take the preview of the assembly type that
        /// GetAssemblyId finds instead of their own preview.
        /// </summary>
        private bool changeImage = true;
        private bool showAllFamilySymbols;
        private ElementId _catId = null;
        /// <summary>
        /// Type rows for the current view, one per family symbol or element type, with the columns
        /// that InitDataTable defines; the tree builders and the parameter filters read it.
        /// </summary>
        private System.Data.DataTable _dataTable = null;
        /// <summary>
        /// Type rows for the assembly list; only the two replace fill methods add rows to it.
        /// </summary>
        private DataTable _dataTableAssemblies = null;
        /// <summary>
        /// Set only by the assembly Init; it makes preview labels append the type's width x height
        /// and the assembly family's name and size.
        /// </summary>
        private bool assemblys = false;
        /// <summary>
        /// Shared by the recursive SetExpandedNode walk: the first match in depth-first order is
        /// selected and sets this flag, so callers reset it to false before a walk and check it
        /// afterwards.
        /// </summary>
        private bool _nodeSelected = false;
        /// <summary>
        /// Controls the selection-based reselect at the end of the two Init overloads that take a
        /// category set; it is changed through SetReselectLeavesForWindowsCase.
        /// </summary>
        private bool _reselectLeavesForWindowsCase = true;

        private System.ComponentModel.IContainer components;
        internal SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        /// <summary>
        /// Preview list; each item's Tag holds an ElementId, and the list starts empty after every
        /// node selection.
        /// </summary>
        internal ListView ListViewImages;
        private ImageList ImageListImagesLarge;
        /// <summary>
        /// Second list for assembly types; it sits in a zero-height table row until
        /// AssemblyWindowVisible changes the layout.
        /// </summary>
        private ListView assemblyListView;
        private ImageList imageListAssemblies;
        public TreeView familyTree;

        /// <summary>
        /// Raised with the ListView as sender and its ItemDragEventArgs whenever a preview item is
        /// dragged.
        /// </summary>
        public event EventHandler DragDropEvent;

        /// <summary>
        /// Exposes the type-row table; every Init replaces it through InitDataTable, so a reference
        /// taken earlier no longer reflects the control.
        /// </summary>
        public System.Data.DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; }
        }

        public bool ShowAllFamilySymbols
        {
            get { return showAllFamilySymbols; }
            // Changing the value rebuilds the preview list by reselecting the current tree node.
            set
            {
                showAllFamilySymbols = value;
                ListViewImages.Clear();
                TreeNode selectedNode = familyTree.SelectedNode;
                // Assigning the node that is already selected would not raise AfterSelect, so the
                // selection goes through null first and the handler refills the list.
                familyTree.SelectedNode = null;
                familyTree.SelectedNode = selectedNode;
                ListViewImages.Refresh();
            }
        }

        /// <summary>
        /// Builds only the designer controls; no document is attached until an Init overload runs.
        /// </summary>
        public MElementTypeBrowserControl1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Category mode: builds the rows and a three-level tree for one category. It then selects
        /// the first node, in tree order, whose type matches a selected family instance, and falls
        /// back to the first root when nothing matches.
        /// </summary>
        public void Init(UIApplication uiApp, ElementId categoryId, List<Element> initialSelectedElements = null)
        {
            // The table has to exist before FillDataTable, which creates its rows with
            // DataTable.NewRow.
            InitDataTable();

            HashSet<int> intialElementsTypeId = null;
            try
            {
                // When the caller passes no list, the family instances in the current Revit
                // selection are used; a failure while reading the selection leaves the list null.
                if (initialSelectedElements == null)
                {
                    if (uiApp != null && uiApp != null && uiApp.ActiveUIDocument != null &&
                        uiApp.ActiveUIDocument.Selection != null && uiApp.ActiveUIDocument.Selection.Elements != null &&
                        uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
                    {
                        initialSelectedElements = new List<Element>();

                        foreach (Element element in uiApp.ActiveUIDocument.Selection.Elements)
                        {
                            if (element != null && element is FamilyInstance)
                            {
                                initialSelectedElements.Add(element);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Collects the distinct type ids of the instances; for example, two selected doors of
            // type 312 and one of type 415 give the set {312, 415}.
            if (initialSelectedElements != null && initialSelectedElements.Count > 0)
            {
                intialElementsTypeId = new HashSet<int>();

                foreach (Element element in initialSelectedElements)
                {
                    if (element is FamilyInstance)
                    {
                        try
                        {
                            FamilySymbol fs = ((FamilyInstance)element).Symbol;

                            if (fs != null && fs.Id != null && !intialElementsTypeId.Contains(fs.Id.IntegerValue))
                                intialElementsTypeId.Add(fs.Id.IntegerValue);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            _catId = categoryId;
            _uiApp = uiApp;
            // Requires an active UI document; the category's rows and tree are then built from it.
            _document = uiApp.ActiveUIDocument.Document;
            FillDataTable(categoryId);
            // fillTreeView reads the rows that were just added, so it has to follow FillDataTable.
            fillTreeView(categoryId);

            // Reset before the walk so that SetExpandedNode can select the first match.
            _nodeSelected = false;

            // With no instances or no resolvable type ids there is nothing to match, so the first
            // root is selected.
            if (initialSelectedElements == null || initialSelectedElements != null && initialSelectedElements.Count == 0 ||
                intialElementsTypeId == null || intialElementsTypeId != null && intialElementsTypeId.Count == 0)
            {
                SelectFirstNode();
                return;
            }

            if (familyTree.Nodes.Count > 0)
            {
                // Every root is walked: matching type nodes and all their ancestors are expanded,
                // and only the first match is selected.
                foreach (TreeNode rootNode in familyTree.Nodes)
                {
                    SetExpandedNode(rootNode, intialElementsTypeId);
                }

                // No node carried a selected type, so the first root is used.
                if (!_nodeSelected)
                {
                    SelectFirstNode();
                }
            }
        }

        /// <summary>
        /// Selects and expands the first root; when the selection changes this raises AfterSelect,
        /// which fills the preview list.
        /// </summary>
        private void SelectFirstNode()
        {
            if (familyTree.Nodes.Count > 0)
            {
                familyTree.SelectedNode = familyTree.Nodes[0];
                familyTree.SelectedNode.Expand();
            }
        }

        /// <summary>
        /// Depth-first walk that compares each node's TypeId with the given type ids; family nodes
        /// keep a family id in that slot and root nodes keep null, which the check skips.
        /// </summary>
        private void SetExpandedNode(TreeNode node, HashSet<int> intialElementsTypeId)
        {
            if (node != null)
            {
                if (node.Tag != null)
                {
                    try
                    {
                        TreeNodeTagInfo t = node.Tag as TreeNodeTagInfo;
                        if (t != null)
                        {
                            // A match expands the node, selects it if nothing has been selected
                            // yet, and then expands every ancestor up to the root.
                            if (t.TypeId != null && intialElementsTypeId.Contains(t.TypeId.IntegerValue))
                            {
                                node.Expand();

                                if (!_nodeSelected)
                                {
                                    familyTree.SelectedNode = node;
                                    _nodeSelected = true;
                                }

                                if (node.Parent != null)
                                {
                                    // Climbs the parent links until it passes the root, whose
                                    // Parent is null.
                                    bool breakflag = true;
                                    TreeNode ancestor = node.Parent;
                                    while (breakflag)
                                    {
                                        ancestor.Expand();
                                        ancestor = ancestor.Parent;
                                        if (ancestor == null)
                                            breakflag = false;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // Children are searched even below a match, so every matching node in the tree
                // gets expanded.
                foreach (TreeNode childNode in node.Nodes)
                {
                    SetExpandedNode(childNode, intialElementsTypeId);
                }
            }
        }

        /// <summary>
        /// Assembly mode: turns on assembly labels, fills the assembly list with the types of
        /// families whose names contain the assembly prefix, and builds the tree from one type per
        /// family of the given instance ids.
        /// </summary>
        public void Init(UIApplication uiApp, ElementId categoryId, List<int> selectedElementsIds, bool showAssembies)
        {
            changeImage = true;
            assemblys = true;
            InitDataTable();
            _catId = categoryId;
            _uiApp = uiApp;
            _document = uiApp.ActiveUIDocument.Document;
            FillDataTableAssembliesForReplace(categoryId);
            // Each id must resolve to a FamilyInstance; only the first instance of each family
            // adds a row, and that row keeps the instance's type.
            FillDataTableAssemblies(categoryId, selectedElementsIds);
            fillTreeView(categoryId);
        }

        /// <summary>
        /// Multi-category mode: familiesHash holds category ids, and each category that has element
        /// types becomes a root with its families and types.
        /// </summary>
        public void Init(UIApplication uiApp, HashSet<ElementId> familiesHash)
        {
            InitDataTable();
            // Kept for SetFilteredElementTypes and the filtered tree builders, which iterate this
            // set.
            familyHash = familiesHash;
            _uiApp = uiApp;
            _document = uiApp.ActiveUIDocument.Document;
            // Builds the tree and the rows in one pass; only the tree is cleared there, because
            // InitDataTable has just replaced the table.
            FillDataTable(familiesHash);

            // Then reselects the nodes that match the current Revit selection, unless that step
            // has been turned off.
            if (_reselectLeavesForWindowsCase)
            {
                ReselectLeavesForWindowsCase();
            }
        }

        /// <summary>
        /// Same as the previous overload, but elements are looked up in the given document, which
        /// does not have to be the active one.
        /// </summary>
        public void Init(UIApplication uiApp, HashSet<ElementId> familiesHash, Document document)
        {
            InitDataTable();
            familyHash = familiesHash;
            _uiApp = uiApp;
            _document = document;
            FillDataTable(familiesHash);

            if (_reselectLeavesForWindowsCase)
            {
                ReselectLeavesForWindowsCase();
            }
        }

        /// <summary>
        /// Type-filter mode: categoryHash gives the categories and filteredElementTypes gives the
        /// element type ids to show, in a two-level tree of category then type. Afterwards the
        /// whole tree is sorted alphabetically by node text.
        /// </summary>
        public void Init(UIApplication uiApp, Document doc, HashSet<ElementId> categoryHash,
            HashSet<ElementId> filteredElementTypes,
            bool filteredFamilies)
        {
            _uiApp = uiApp;
            _document = doc;
            familyHash = categoryHash;
            SetFilteredElementTypes(filteredElementTypes);
            familyTree.Sort();
        }

        /// <summary>
        /// Uses the same set as both the categories and the filter; _document is not assigned here,
        /// so an earlier Init must have set it.
        /// </summary>
        public void Init(UIApplication uiApp, HashSet<ElementId> familiesHash, bool filteredFamilies)
        {
            _uiApp = uiApp;
            familyHash = familiesHash;
            SetFilteredElementTypes(familiesHash);
            ReselectLeavesForWindowsCase();
        }

        /// <summary>
        /// Rebuilds the rows from element type ids and, only when familyHash is set, rebuilds the
        /// category-then-type tree.
        /// </summary>
        public void SetFilteredElementTypes(HashSet<ElementId> filteredElementTypes)
        {
            InitDataTable();
            FillDataTableFromElementTypesIdList(filteredElementTypes);

            if (familyHash != null)
            {
                familyTree.Nodes.Clear();
                fillTreeViewFilteredElementTypes(filteredElementTypes);
            }
        }

        /// <summary>
        /// For each category in familyHash, scans every filtered id and gathers that category's
        /// types under one root; each id is looked up once per category, so the work grows with the
        /// number of categories times the number of ids.
        /// </summary>
        private void fillTreeViewFilteredElementTypes(HashSet<ElementId> filteredElementTypes)
        {
            try
            {
                foreach (ElementId ehelemId in familyHash)
                {
                    TreeNode fam = null;

                    foreach (ElementId id in filteredElementTypes)
                    {
                        Element e = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, id);

                        if (e is ElementType)
                        {
                            ElementType ft = e as ElementType;
                            if (ft.Category.Id == ehelemId)
                            {
                                // The root is created on the first matching type, so a category
                                // with no filtered types gets no node.
                                if (fam == null)
                                {
                                    fam = new TreeNode(ft.Category.Name);
                                    fam.Tag = new TreeNodeTagInfo(ehelemId, null, null);
                                }

                                TreeNode type = new TreeNode(ft.Name);
                                // Type nodes hold the category id, the type id and a 128 by 128
                                // preview; a null preview is replaced by a blank bitmap later,
                                // when the node is listed.
                                type.Tag = new TreeNodeTagInfo(ehelemId, ft.Id, ft.GetPreviewImage(new Size(128, 128)));
                                fam.Nodes.Add(type);
                            }
                        }
                    }

                    if (fam != null)
                        familyTree.Nodes.Add(fam);
                }

                if (familyTree.Nodes.Count != 0)
                {
                    // Clearing the selection and then selecting the first root forces AfterSelect,
                    // which fills the preview list.
                    familyTree.SelectedNode = null;
                    familyTree.SelectedNode = familyTree.Nodes[0];
                    ListViewImages.Refresh();
                }
                else
                {
                    ListViewImages.Clear();
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the build, keeps the nodes added so far, and is only logged.
                DebugUtils.WriteLine(ex);
            }
        }

        /// <summary>
        /// Adds one row for each id that resolves to an ElementType, with FamilyID and InstanceID
        /// left empty; a row that fails to build is skipped.
        /// </summary>
        private void FillDataTableFromElementTypesIdList(HashSet<ElementId> filteredElementTypes)
        {
            foreach (ElementId id in filteredElementTypes)
            {
                Element e = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, id);

                if (e is ElementType)
                {
                    ElementType ft = e as ElementType;

                    try
                    {
                        DataRow myRow = DataTable.NewRow();
                        myRow["CategoryID"] = ft.Category.Id;
                        myRow["CategoryName"] = ft.Category.Name;
                        myRow["TypeID"] = ft.Id;
                        myRow["TypeName"] = ft.Name;
                        _dataTable.Rows.Add(myRow);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Accepts Family ids, which add a row for each of the family's symbols, and FamilySymbol
        /// ids, which add one row; ids of other elements are ignored.
        /// </summary>
        private void FillDataTableFromFamilyIdList(HashSet<ElementId> filteredFamilies)
        {
            foreach (ElementId elementId in filteredFamilies)
            {
                Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, elementId);

                if (element is Family)
                {
                    Family f = element as Family;

                    foreach (FamilySymbol fs in f.Symbols)
                    {
                        DataRow myRow = DataTable.NewRow();
                        myRow["CategoryID"] = fs.Category.Id;
                        myRow["CategoryName"] = fs.Category.Name;
                        myRow["FamilyID"] = fs.Family.Id;
                        myRow["FamilyName"] = fs.Family.Name;
                        myRow["TypeID"] = fs.Id;
                        myRow["TypeName"] = fs.Name;
                        _dataTable.Rows.Add(myRow);
                    }
                }
                else if (element is FamilySymbol)
                {
                    FamilySymbol fs = element as FamilySymbol;
                    DataRow myRow = DataTable.NewRow();
                    myRow["CategoryID"] = fs.Category.Id;
                    myRow["CategoryName"] = fs.Category.Name;
                    myRow["FamilyID"] = fs.Family.Id;
                    myRow["FamilyName"] = fs.Family.Name;
                    myRow["TypeID"] = fs.Id;
                    myRow["TypeName"] = fs.Name;
                    _dataTable.Rows.Add(myRow);
                }
            }
        }

        /// <summary>
        /// Sets changeImage, which affects only the trees that are built after this call.
        /// </summary>
        public void changeTypeImagesWithAssemblies(bool value)
        {
            changeImage = value;
        }

        /// <summary>
        /// Builds one category root with a family child for each FamilyName in ascending order, and
        /// a type node under it for each row; every row's type has to be a FamilySymbol of catId.
        /// </summary>
        private void fillTreeView(ElementId catId)
        {
            // The Select pairs each row with itself, so the grouping yields plain DataRows for
            // each family name.
            var elist = _dataTable.AsEnumerable()
                .Select(myRow => new {myRow, fs = myRow})
                .GroupBy(s => s.myRow.Field<string>("FamilyName"), s => s.fs)
                .OrderBy(pair => pair.Key);

            familyTree.Nodes.Clear();

            bool rootNamed = false;
            // The root text comes from the first row's category, so an empty table leaves the text
            // blank, but the root is still added.
            TreeNode catNode = new TreeNode();
            catNode.Tag = new TreeNodeTagInfo(catId, null, null);

            foreach (var grp in elist)
            {
                TreeNode family = new TreeNode(grp.Key.ToString());

                FamilySymbol fs = null;

                foreach (DataRow item in grp)
                {
                    TreeNode type = new TreeNode(item["TypeName"].ToString());

                    // The column is named TypeID; DataTable column lookup falls back to a
                    // case-insensitive match, so TypeId resolves to it.
                    ElementId typeId = (ElementId) item["TypeId"];
                    Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, typeId);

                    if (!rootNamed)
                    {
                        catNode.Text = element.Category.Name;
                        rootNamed = true;
                    }

                    // This cast requires the type of every row to be a FamilySymbol.
                    fs = (FamilySymbol) element;

                    TreeNodeTagInfo tagInfo = null;

                    if (changeImage)
                    {
                        ElementId windowAssembly = null;

                        // Only windows and doors look for an assembly type, and they check the
                        // type itself first.
                        if (catId.IntegerValue == (int) BuiltInCategory.OST_Windows)
                            windowAssembly = GetAssemblyId(element);
                        else if (catId.IntegerValue == (int) BuiltInCategory.OST_Doors)
                            windowAssembly = GetAssemblyId(element);

                        // Next they check the row's instance. Rows without an InstanceID hold
                        // DBNull, so the cast throws, the exception is logged, and the type keeps
                        // its own preview.
                        if (windowAssembly == null)
                        {
                            try
                            {
                                ElementId instanceID = (ElementId) item["InstanceId"];
                                if (instanceID != null)
                                {
                                    Element windowInstance =
                                        NordeMex.ElementUtils.CollectorUtils.GetElement(_document, instanceID);

                                    windowAssembly = GetAssemblyId(windowInstance);
                                }
                            }
                            catch (Exception ex)
                            {
                                DebugUtils.WriteLine(ex);
                            }
                        }

                        // With an assembly id the node shows that type's preview; GetAssemblyId
                        // returns null unless the instance and type values agree or only one of
                        // them is set.
                        if (windowAssembly != null)
                        {
                            Element assemblyWindow = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, windowAssembly);
                            FamilySymbol asemblyFs = (FamilySymbol) assemblyWindow;
                            tagInfo = new TreeNodeTagInfo(catId, (ElementId) item["TypeId"],
                                asemblyFs.GetPreviewImage(new Size(128, 128)));
                        }
                        else
                        {
                            tagInfo = new TreeNodeTagInfo(catId, (ElementId) item["TypeId"],
                                fs.GetPreviewImage(new Size(128, 128)));
                        }
                    }
                    else
                    {
                        tagInfo = new TreeNodeTagInfo(catId, (ElementId) item["TypeId"],
                            fs.GetPreviewImage(new Size(128, 128)));
                    }

                    type.Tag = tagInfo;
                    family.Nodes.Add(type);
                }

                // The family node stores the family id of the group's last symbol in its TypeId
                // slot, and no preview.
                family.Tag = new TreeNodeTagInfo(catId, fs.Family.Id, null);
                catNode.Nodes.Add(family);
            }

            familyTree.Nodes.Add(catNode);

            if (familyTree.Nodes.Count != 0)
            {
                // Going through null forces AfterSelect even when the first root was already
                // selected.
                familyTree.SelectedNode = null;
                familyTree.SelectedNode = familyTree.Nodes[0];
                ListViewImages.Refresh();
            }
            else
            {
                ListViewImages.Clear();
            }
        }

        /// <summary>
        /// Reads the assembly parameter from an instance and from its type, or twice from a type,
        /// and returns an id only when the reads agree. One set and the other null gives the set
        /// value, both set and equal gives that value, and anything else gives null. For example,
        /// an empty instance value with type 901 gives 901, while instance 902 with type 901 gives
        /// null.
        /// </summary>
        public ElementId GetAssemblyId(Element window)
        {
            ElementId winFMElementId = null;
            ElementId winInsElementId = null;

            if (window is FamilyInstance)
            {
                FamilyInstance fsLeaf = window as FamilyInstance;
                
                winInsElementId = (ElementId) NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fsLeaf, WindowsAssemblyName.AssemblyParameterName);

                winFMElementId = (ElementId) NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fsLeaf.Symbol, WindowsAssemblyName.AssemblyParameterName);
            }
            else if (window is FamilySymbol)
            {
                winInsElementId = (ElementId) NordeMex.ElementUtils.ParameterUtils.GetParameterValue(window, WindowsAssemblyName.AssemblyParameterName);

                winFMElementId = (ElementId) NordeMex.ElementUtils.ParameterUtils.GetParameterValue((FamilySymbol)window, WindowsAssemblyName.AssemblyParameterName);
            }

            if (winFMElementId != null && winInsElementId == null)
                return winFMElementId;
            if (winFMElementId == null && winInsElementId != null)
                return winInsElementId;

            // ElementId overloads ==, so two objects holding the same id value compare as equal.
            if (winFMElementId != null && winInsElementId != null && winFMElementId == winInsElementId)
                return winInsElementId;
            else
                return null;
        }

        /// <summary>
        /// Builds category, family and type trees from a set of Family or FamilySymbol ids, with
        /// family ids placed under the matching category in familyHash. The first FamilySymbol id
        /// it meets switches to building every root from all symbols in the set, grouped by
        /// category and then by family name, and ends both loops.
        /// </summary>
        private void fillTreeViewFiltered(HashSet<ElementId> filteredFamilies)
        {
            try
            {
                // Lazy grouping of every FamilySymbol in the set by category name and then family
                // name; only the symbol branch enumerates it.
                var elist = filteredFamilies
                    .Select(e => new {id = e, fs = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, e) as FamilySymbol})
                    .Where(c => c.fs != null)
                    .GroupBy(s => s.fs.Category.Name, s => s.fs)
                    .Select(g => new
                    {
                        categoryName = g.Key,
                        SubGroups = g
                            .GroupBy(st => st.Family.Name)
                            .Select(g2 => g2),
                    });

                // Tells the outer loop to stop once the symbol branch has built the tree.
                bool mainBreakFlag = false;

                foreach (ElementId ehelemId in familyHash)
                {
                    TreeNode fam = null;

                    foreach (ElementId id in filteredFamilies)
                    {
                        Element e = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, id);


                        if (e is Family)
                        {
                            Family f = e as Family;
                            // A family is matched to the current category through its
                            // FamilyCategory.
                            if (f.FamilyCategory.Id == ehelemId)
                            {
                                if (fam == null)
                                {
                                    fam = new TreeNode(f.FamilyCategory.Name);
                                    fam.Tag = new TreeNodeTagInfo(ehelemId, null, null);
                                }

                                TreeNode family = new TreeNode(f.Name);

                                // Each symbol of the family becomes a type node under the family
                                // node.
                                foreach (FamilySymbol fsm in f.Symbols)
                                {
                                    TreeNode type = new TreeNode(fsm.Name);

                                    TreeNodeTagInfo tagInfo = null;

                                    if (changeImage)
                                    {
                                        ElementId windowAssembly = null;

                                        if (ehelemId.IntegerValue ==
                                            (int) BuiltInCategory.OST_Windows)
                                        {
                                            windowAssembly = GetAssemblyId(fsm);
                                        }
                                        else if (ehelemId.IntegerValue ==
                                                 (int) BuiltInCategory.OST_Doors)
                                        {
                                            windowAssembly = GetAssemblyId(fsm);
                                        }

                                        if (windowAssembly != null)
                                        {
                                            Element assemblyWindow =
                                                NordeMex.ElementUtils.CollectorUtils.GetElement(_document, windowAssembly);

                                            FamilySymbol asemblyFs = (FamilySymbol) assemblyWindow;

                                            tagInfo = new TreeNodeTagInfo(ehelemId, fsm.Id,
                                                asemblyFs.GetPreviewImage(new Size(128, 128)));
                                        }
                                        else
                                        {
                                            tagInfo = new TreeNodeTagInfo(ehelemId, fsm.Id,
                                                fsm.GetPreviewImage(new Size(128, 128)));
                                        }
                                    }
                                    else
                                    {
                                        tagInfo = new TreeNodeTagInfo(ehelemId, fsm.Id,
                                            fsm.GetPreviewImage(new Size(128, 128)));
                                    }

                                    type.Tag = tagInfo;
                                    family.Nodes.Add(type);
                                }

                                family.Tag = new TreeNodeTagInfo(ehelemId, f.Id, null);
                                fam.Nodes.Add(family);
                            }
                        }
                        else if (e is FamilySymbol)
                        {
                            // Builds the roots directly from the grouped symbols, whatever the
                            // order of familyHash; family nodes and roots that end up empty are
                            // not added.
                            foreach (var grp in elist)
                            {
                                fam = null;

                                foreach (var subGroup in grp.SubGroups)
                                {
                                    TreeNode family = null;

                                    FamilySymbol fsmall = null;
                                    foreach (FamilySymbol fsm in subGroup)
                                    {
                                        if (fam == null)
                                        {
                                            fam = new TreeNode(fsm.Category.Name);
                                            fam.Tag = new TreeNodeTagInfo(fsm.Category.Id, null, null);
                                        }


                                        if (family == null)
                                        {
                                            family = new TreeNode(subGroup.Key.ToString());
                                        }

                                        TreeNode type = new TreeNode(fsm.Name);

                                        fsmall = fsm;

                                        TreeNodeTagInfo tagInfo = null;

                                        if (changeImage)
                                        {
                                            ElementId windowAssembly = null;

                                            if (fsmall.Category.Id.IntegerValue ==
                                                (int) BuiltInCategory.OST_Windows)
                                            {
                                                windowAssembly = GetAssemblyId(fsm);
                                            }
                                            else if (fsmall.Category.Id.IntegerValue ==
                                                     (int) BuiltInCategory.OST_Doors)
                                            {
                                                windowAssembly = GetAssemblyId(fsm);
                                            }

                                            if (windowAssembly != null)
                                            {
                                                Element assemblyWindow =
                                                    NordeMex.ElementUtils.CollectorUtils.GetElement(_document, windowAssembly);

                                                FamilySymbol asemblyFs = (FamilySymbol) assemblyWindow;

                                                tagInfo = new TreeNodeTagInfo(ehelemId, fsm.Id,
                                                    asemblyFs.GetPreviewImage(new Size(128, 128)));
                                            }
                                            else
                                            {
                                                tagInfo = new TreeNodeTagInfo(fsm.Category.Id, fsm.Id,
                                                    fsm.GetPreviewImage(new Size(128, 128)));
                                            }
                                        }
                                        else
                                        {
                                            tagInfo = new TreeNodeTagInfo(fsm.Category.Id, fsm.Id,
                                                fsm.GetPreviewImage(new Size(128, 128)));
                                        }

                                        type.Tag = tagInfo;
                                        family.Nodes.Add(type);

                                        // Rewritten for every symbol, so it ends with the last
                                        // symbol's family id.
                                        family.Tag = new TreeNodeTagInfo(fsm.Category.Id, fsmall.Family.Id, null);
                                    }

                                    if (family != null && family.Nodes.Count > 0)
                                        fam.Nodes.Add(family);
                                }

                                if (fam != null && fam.Nodes.Count > 0)
                                    familyTree.Nodes.Add(fam);
                            }

                            // The break leaves the inner loop and the flag then leaves the outer
                            // loop, so the symbol grouping is built once.
                            mainBreakFlag = true;
                            break;
                        }
                    }

                    if (mainBreakFlag)
                        break;
                    // In the family branch, a category root is added only when at least one of its
                    // families matched.
                    if (fam != null)
                        familyTree.Nodes.Add(fam);
                }

                if (familyTree.Nodes.Count != 0)
                {
                    familyTree.SelectedNode = null;
                    familyTree.SelectedNode = familyTree.Nodes[0];
                    ListViewImages.Refresh();
                }
                else
                {
                    ListViewImages.Clear();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the tree keeps whatever was added before them.
                NordeMex.DebugUtilities.DebugUtils.WriteLine(ex);
            }
        }

        /// <summary>
        /// Appends one root for each category in familyHash that has element types, without
        /// clearing the tree first. Within a root, families are sorted by name, types keep
        /// collector order, and window and door previews may be swapped for the assembly type's
        /// preview.
        /// </summary>
        private void fillTreeView()
        {
            foreach (ElementId elementId in familyHash)
            {
                FilteredElementCollector collector = new FilteredElementCollector(_document);
                IList<Element> results = collector.OfCategoryId(elementId).WhereElementIsElementType().ToElements();
                // Categories without element types are skipped, which also keeps results[0] below
                // valid.
                if (results.Count == 0)
                    continue;

                var elist = results
                    .Select(e => new { id = e, fs = e as FamilySymbol })
                    .Where(c => c.fs != null)
                    .GroupBy(s => s.fs.Family.Name, s => s.fs)
                    .OrderBy(pair => pair.Key);

                // The root text is the first element's category name; elements that are not
                // FamilySymbols are left out of the grouping.
                TreeNode catNode = new TreeNode(results[0].Category.Name);
                catNode.Tag = new TreeNodeTagInfo(elementId, null, null);

                foreach (var grp in elist)
                {
                    TreeNode family = new TreeNode(grp.Key.ToString());

                    FamilySymbol fsmall = null;
                    foreach (FamilySymbol fs in grp)
                    {
                        TreeNode type = new TreeNode(fs.Name);
                        fsmall = fs;

                        TreeNodeTagInfo tagInfo = null;

                        if (changeImage)
                        {
                            ElementId windowAssembly = null;

                            if (elementId.IntegerValue == (int) BuiltInCategory.OST_Windows)
                            {
                                windowAssembly = GetAssemblyId(fs);
                            }
                            else if (elementId.IntegerValue == (int) BuiltInCategory.OST_Doors)
                            {
                                windowAssembly = GetAssemblyId(fs);
                            }

                            if (windowAssembly != null)
                            {
                                Element assemblyWindow =
                                    NordeMex.ElementUtils.CollectorUtils.GetElement(_document, windowAssembly);

                                FamilySymbol asemblyFs = (FamilySymbol) assemblyWindow;

                                tagInfo = new TreeNodeTagInfo(elementId, fs.Id,
                                    asemblyFs.GetPreviewImage(new Size(128, 128)));
                            }
                            else
                            {
                                tagInfo = new TreeNodeTagInfo(elementId, fs.Id,
                                    fs.GetPreviewImage(new Size(128, 128)));
                            }
                        }
                        else
                        {
                            tagInfo = new TreeNodeTagInfo(elementId, fs.Id,
                                fs.GetPreviewImage(new Size(128, 128)));
                        }

                        type.Tag = tagInfo;
                        family.Nodes.Add(type);
                    }

                    // fsmall is the last symbol of the group, and its family id is stored on the
                    // family node.
                    family.Tag = new TreeNodeTagInfo(elementId, fsmall.Family.Id, null);
                    catNode.Nodes.Add(family);
                }

                familyTree.Nodes.Add(catNode);
            }
        }

        /// <summary>
        /// Appends a row for each FamilySymbol in the category; other element types are skipped and
        /// InstanceID stays empty.
        /// </summary>
        private void FillDataTable(ElementId categoryId)
        {

            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Element> results = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
            foreach (Element element in results)
            {
                if (element is FamilySymbol)
                {
                    FamilySymbol fs = (FamilySymbol) element;

                    DataRow myRow = DataTable.NewRow();
                    myRow["CategoryID"] = fs.Category.Id;
                    myRow["CategoryName"] = fs.Category.Name;
                    myRow["FamilyID"] = fs.Family.Id;
                    myRow["FamilyName"] = fs.Family.Name;
                    myRow["TypeID"] = fs.Id;
                    myRow["TypeName"] = fs.Name;
                    _dataTable.Rows.Add(myRow);
                }
            }
        }

        /// <summary>
        /// Builds rows from selected instance ids: one row per distinct family, for the symbol of
        /// that family whose name equals the first selected instance's type name, tagged with that
        /// instance's id.
        /// </summary>
        private void FillDataTableAssemblies(ElementId categoryId, List<int> selectedElementsIds)
        {
            Dictionary<Family, string> winToAssemblyFamily = new Dictionary<Family, string>();
            List<Family> _families = new List<Family>();
            List<string> names = new List<string>();
            List<FamilyInstance> instances = new List<FamilyInstance>();

            foreach (int elementId in selectedElementsIds)
            {
                // Each id must resolve to a FamilyInstance, or this cast throws.
                Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, elementId);
                FamilyInstance fi = (FamilyInstance) element;
                // Only the first selected instance of each family is kept, so every kept instance
                // adds exactly one dictionary entry.
                if (winToAssemblyFamily.ContainsKey(fi.Symbol.Family))
                    continue;
                instances.Add(fi);
                names.Add(fi.Symbol.Name);
                _families.Add(fi.Symbol.Family);
                winToAssemblyFamily.Add(fi.Symbol.Family, fi.Symbol.Name);
            }

            // counter walks the instances in step with the dictionary entries, which were added in
            // the same order.
            int counter = 0;
            foreach (KeyValuePair<Family, string> kvp in winToAssemblyFamily)
            {
                FamilyInstance fi = (FamilyInstance) instances[counter];
                counter++;
                // The type is found again by name among the family's symbols; the first symbol
                // with that name adds the row and ends the search.
                foreach (FamilySymbol fs in kvp.Key.Symbols)
                {
                    if (fs.Name == kvp.Value)
                    {
                        DataRow myRow = DataTable.NewRow();
                        myRow["CategoryID"] = fs.Category.Id;
                        myRow["CategoryName"] = fs.Category.Name;
                        myRow["FamilyID"] = kvp.Key.Id;
                        myRow["FamilyName"] = kvp.Key.Name;
                        myRow["TypeID"] = fs.Id;
                        myRow["TypeName"] = fs.Name;
                        myRow["InstanceID"] = fi.Id;
                        _dataTable.Rows.Add(myRow);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For window and door categories, collects the families whose name contains the assembly
        /// prefix constant, from window instances and types. It then adds every type of those
        /// families to the assembly rows, the assembly image list and the assembly list view.
        /// </summary>
        private void FillDataTableAssembliesForReplace(ElementId categoryId)
        {
            string prefix = "";

            if (categoryId.IntegerValue == (int) BuiltInCategory.OST_Windows)
            {
                prefix = WindowsAssemblyName.AssemblyNameConst;
            }
            else if (categoryId.IntegerValue == (int) BuiltInCategory.OST_Doors)
            {
                prefix = WindowsAssemblyName.AssemblyNameConst;
            }


            FilteredElementCollector collector = new FilteredElementCollector(_document);
            // Without WhereElementIsElementType the collector returns both instances and types,
            // which is why there are two branches below.
            IList<Element> results = collector.OfCategory(BuiltInCategory.OST_Windows).ToElements();

            Dictionary<ElementId, Family> families = new Dictionary<ElementId, Family>();
            foreach (Element element in results)
            {
                if (element is FamilyInstance)
                {
                    FamilyInstance fs = (FamilyInstance) element;

                    // Each family is stored once, keyed by its id, however many of its instances
                    // or types appear.
                    if (isPrefixInStartOfFamilyName(fs.Symbol.Family.Name, prefix) &&
                        !families.Keys.Contains(fs.Symbol.Family.Id))
                    {
                        families.Add(fs.Symbol.Family.Id, fs.Symbol.Family);
                    }
                }
                else if (element is FamilySymbol)
                {
                    FamilySymbol fs = (FamilySymbol) element;
                    if (isPrefixInStartOfFamilyName(fs.Family.Name, prefix) && !families.Keys.Contains(fs.Family.Id))
                    {
                        families.Add(fs.Family.Id, fs.Family);
                    }
                }
            }


            foreach (KeyValuePair<ElementId, Family> entry in families)
            {
                foreach (FamilySymbol fs in entry.Value.Symbols)
                {
                    DataRow myRow = _dataTableAssemblies.NewRow();
                    myRow["CategoryID"] = fs.Category.Id;
                    myRow["CategoryName"] = fs.Category.Name;
                    myRow["FamilyID"] = entry.Key;
                    myRow["FamilyName"] = entry.Value.Name;
                    myRow["TypeID"] = fs.Id;
                    myRow["TypeName"] = fs.Name;
                    _dataTableAssemblies.Rows.Add(myRow);

                    ListViewItem listItem = new ListViewItem();
                    // A missing preview is replaced by a blank 128-pixel bitmap, so the image list
                    // gets an image for every type.
                    Bitmap bmp = fs.GetPreviewImage(new Size(128, 128));
                    if (bmp == null)
                    {
                        bmp = new Bitmap(128, 128);
                    }

                    // The image is keyed by the type id as text, the same key that is set on the
                    // list item.
                    imageListAssemblies.Images.Add(fs.Id.IntegerValue.ToString(), bmp);
                    Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, fs.Id);
                    FamilySymbol fsTemp = (FamilySymbol) element;
                    listItem.Text = NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fsTemp, BuiltInParameter.SYMBOL_NAME_PARAM) as string;
                    listItem.ImageKey = fs.Id.IntegerValue.ToString();
                    // The Tag carries the type id for the assembly-list selection handlers.
                    listItem.Tag = fs.Id;
                    assemblyListView.Items.Add(listItem);
                }
            }

            assemblyListView.Refresh();
        }
        //--------------------------------------------------------------------
        public void FillDataTableAssembliesForReplaceFiltered(HashSet<ElementId> filteredFamilies)
        {
            // Replaces the assembly rows, images and list items with entries for the given ids:
            // every symbol of a Family id, or the single symbol of a FamilySymbol id; any other id
            // adds nothing.
            DocumentUtils.GetAllDocuments(_document);
            Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(_document);

            BuiltInCategory windowCategory = BuiltInCategory.OST_Windows;
            collector.OfCategory(windowCategory).ToElements();

            // All three are cleared first so that rows, image keys and list items stay in step.
            _dataTableAssemblies.Clear();
            imageListAssemblies.Images.Clear();
            assemblyListView.Clear();

            foreach (ElementId elementId in filteredFamilies)
            {
                Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, elementId);

                if (element is Family)
                {
                    Family f = element as Family;

                    foreach (FamilySymbol fs in f.Symbols)
                    {
                        DataRow myRow = _dataTableAssemblies.NewRow();
                        myRow["CategoryID"] = fs.Category.Id;
                        myRow["CategoryName"] = fs.Category.Name;
                        myRow["FamilyID"] = f.Id;
                        myRow["FamilyName"] = f.Name;
                        myRow["TypeID"] = fs.Id;
                        myRow["TypeName"] = fs.Name;
                        _dataTableAssemblies.Rows.Add(myRow);

                        ListViewItem listItem = new ListViewItem();
                        Bitmap bmp = fs.GetPreviewImage(new Size(128, 128));

                        if (bmp == null)
                        {
                            bmp = new Bitmap(128, 128);
                        }

                        imageListAssemblies.Images.Add(fs.Id.IntegerValue.ToString(), bmp);

                        listItem.Text = NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM) as string;
                        listItem.ImageKey = fs.Id.IntegerValue.ToString();
                        listItem.Tag = fs.Id;
                        assemblyListView.Items.Add(listItem);

                    }
                }
                else if (element is FamilySymbol)
                {
                    FamilySymbol fs = element as FamilySymbol;
                    DataRow myRow = _dataTableAssemblies.NewRow();
                    myRow["CategoryID"] = fs.Category.Id;
                    myRow["CategoryName"] = fs.Category.Name;
                    myRow["FamilyID"] = fs.Family.Id;
                    myRow["FamilyName"] = fs.Family.Name;
                    myRow["TypeID"] = fs.Id;
                    myRow["TypeName"] = fs.Name;
                    _dataTableAssemblies.Rows.Add(myRow);

                    ListViewItem listItem = new ListViewItem();
                    Bitmap bmp = fs.GetPreviewImage(new Size(128, 128));

                    if (bmp == null)
                    {
                        bmp = new Bitmap(128, 128);
                    }

                    imageListAssemblies.Images.Add(fs.Id.IntegerValue.ToString(), bmp);

                    listItem.Text = NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM) as string;
                    listItem.ImageKey = fs.Id.IntegerValue.ToString();
                    listItem.Tag = fs.Id;
                    assemblyListView.Items.Add(listItem);
                }
            }

            assemblyListView.Refresh();
        }
        //--------------------------------------------------------------------
        public bool isPrefixInStartOfFamilyName(string name, string prefix)
        {
            // Matches the prefix anywhere in the name, not only at its start; for example, "Big
            // ASM" contains "ASM".
            return name.Contains(prefix);
        }

        /// <summary>
        /// For each category id, adds a root with its families sorted by name and their types, then
        /// a row for each FamilySymbol. Tree and rows come from the same collector results, so they
        /// list the same types, and previews are never swapped for assembly ones.
        /// </summary>
        private void FillDataTable(HashSet<ElementId> familiesHash)
        {
            // Only the tree is cleared here; the caller supplies a fresh table from InitDataTable.
            familyTree.Nodes.Clear();

            foreach (ElementId elementId in familiesHash)
            {
                FilteredElementCollector collector = new FilteredElementCollector(_document);
                IList<Element> results = collector.OfCategoryId(elementId).WhereElementIsElementType().ToElements();
                if (results.Count == 0)
                    continue;

                var elist =
                    results
                        .Select(e => new {e, fs = e as FamilySymbol})
                        .Where(c => c.fs != null)
                        .GroupBy(s => s.fs.Family.Name, s => s.fs)
                        .OrderBy(pair => pair.Key);

                TreeNode catNode = new TreeNode(results[0].Category.Name);
                catNode.Tag = new TreeNodeTagInfo(elementId, null, null);

                foreach (var grp in elist)
                {
                    TreeNode family = new TreeNode(grp.Key.ToString());

                    FamilySymbol fsmall = null;

                    foreach (FamilySymbol fs in grp)
                    {
                        TreeNode type = new TreeNode(fs.Name);
                        fsmall = fs;

                        TreeNodeTagInfo tagInfo = null;

                        tagInfo = new TreeNodeTagInfo(elementId, fs.Id, fs.GetPreviewImage(new Size(128, 128)));

                        type.Tag = tagInfo;
                        family.Nodes.Add(type);
                    }

                    family.Tag = new TreeNodeTagInfo(elementId, fsmall.Family.Id, null);
                    catNode.Nodes.Add(family);
                }

                familyTree.Nodes.Add(catNode);

                foreach (Element element in results)
                {
                    if (element is FamilySymbol)
                    {
                        FamilySymbol fs = (FamilySymbol) element;

                        DataRow myRow = DataTable.NewRow();
                        myRow["CategoryID"] = fs.Category.Id;
                        myRow["CategoryName"] = fs.Category.Name;
                        myRow["FamilyID"] = fs.Family.Id;
                        myRow["FamilyName"] = fs.Family.Name;
                        myRow["TypeID"] = fs.Id;
                        myRow["TypeName"] = fs.Name;
                        _dataTable.Rows.Add(myRow);
                    }
                }
            }
        }

        /// <summary>
        /// Switches item tagging from the node's TypeId to the resolved element's Id; nothing in
        /// this class sets it back.
        /// </summary>
        public void FamilyInstanceTag()
        {
            fsTag = false;
        }

        /// <summary>
        /// Replaces both tables with empty ones, dropping the rows added earlier and detaching any
        /// references to the old tables; the assembly table has no InstanceID column.
        /// </summary>
        private void InitDataTable()
        {
            _dataTable = new System.Data.DataTable("Elements");
            _dataTable.Columns.Add("CategoryID", typeof (ElementId));
            _dataTable.Columns.Add("CategoryName", typeof (string));
            _dataTable.Columns.Add("FamilyID", typeof (ElementId));
            _dataTable.Columns.Add("FamilyName", typeof (string));
            _dataTable.Columns.Add("TypeID", typeof (ElementId));
            _dataTable.Columns.Add("TypeName", typeof (string));
            // Only FillDataTableAssemblies fills InstanceID; in every other row it stays DBNull.
            _dataTable.Columns.Add("InstanceID", typeof (ElementId));

            _dataTableAssemblies = new DataTable("Elements");
            _dataTableAssemblies.Columns.Add("CategoryID", typeof (ElementId));
            _dataTableAssemblies.Columns.Add("CategoryName", typeof (string));
            _dataTableAssemblies.Columns.Add("FamilyID", typeof (ElementId));
            _dataTableAssemblies.Columns.Add("FamilyName", typeof (string));
            _dataTableAssemblies.Columns.Add("TypeID", typeof (ElementId));
            _dataTableAssemblies.Columns.Add("TypeName", typeof (string));
        }

        /// <summary>
        /// Removes the rows of each family whose built-in parameter equals parameterValue and
        /// rebuilds the tree each time; st chooses how the value is read and compared, and
        /// ElementId or None storage removes nothing. parameterValue must box the matching type,
        /// such as an int for Integer, or the unboxing cast throws.
        /// </summary>
        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter,
            StorageType st, object parameterValue)
        {
            // OrderBy buffers all groups when the loop starts, so rows deleted inside the loop do
            // not disturb the iteration.
            var elist = _dataTable.AsEnumerable()
                .Select(myRow => new { myRow, fs = myRow })
               .GroupBy(s => s.myRow.Field<string>("FamilyName"), s => s.fs)
               .OrderBy(pair => pair.Key);

            foreach (var grp in elist)
            {
                Family fam = null;

                // Only the first row is needed to reach the group's Family.
                foreach (DataRow item in grp)
                {
                    ElementId typeId = (ElementId) item["TypeId"];
                    Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, typeId);

                    FamilySymbol fs = (FamilySymbol) element;

                    fam = fs.Family;
                    break;
                }

                if (fam != null)
                {
                    // The parameter is read from the family rather than from a type, and is
                    // unboxed to the type that st names.
                    switch (st)
                    {
                        case StorageType.Integer:
                            {
                                int paramValue = (int)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fam, parameter);
                                if (paramValue == (int) parameterValue)
                                    removeFamilyFormDataTable(fam);
                            }
                            break;
                        case StorageType.Double:
                            {
                                double paramValue = (double)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fam,parameter);
                                if (paramValue == (double) parameterValue)
                                    removeFamilyFormDataTable(fam);
                            }
                            break;
                        case StorageType.String:
                            {
                                string paramValue = (string)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fam,parameter);
                                if (paramValue == (string) parameterValue)
                                    removeFamilyFormDataTable(fam);

                            }
                            break;
                        case StorageType.ElementId:
                            {
                            }
                            break;
                        case StorageType.None:
                            {
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of the exclude filter: removes every family whose parameter differs from
        /// parameterValue, then reselects the nodes that match the current Revit selection.
        /// </summary>
        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter,
            StorageType st, object parameterValue)
        {
            var elist = _dataTable.AsEnumerable()
                .Select(myRow => new { myRow, fs = myRow })
               .GroupBy(s => s.myRow.Field<string>("FamilyName"), s => s.fs)
               .OrderBy(pair => pair.Key);

            foreach (var grp in elist)
            {
                Family fam = null;

                foreach (DataRow item in grp)
                {
                    ElementId typeId = (ElementId)item["TypeId"];
                    Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, typeId);

                    FamilySymbol fs = (FamilySymbol)element;

                    fam = fs.Family;
                    break;
                }

                if (fam != null)
                {
                    switch (st)
                    {
                        case StorageType.Integer:
                            {
                                int paramValue = (int)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fam, parameter);
                                // Each removal deletes that family's rows and rebuilds the whole
                                // tree through removeFamilyFormDataTable.
                                if (paramValue != (int)parameterValue)
                                    removeFamilyFormDataTable(fam);
                            }
                            break;
                        case StorageType.Double:
                            {
                                double paramValue = (double)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fam,parameter);
                                if (paramValue != (double)parameterValue)
                                    removeFamilyFormDataTable(fam);
                            }
                            break;
                        case StorageType.String:
                            {
                                string paramValue = (string) NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fam, parameter);
                                if (paramValue != (string)parameterValue)
                                    removeFamilyFormDataTable(fam);

                            }
                            break;
                        case StorageType.ElementId:
                            {
                            }
                            break;
                        case StorageType.None:
                            {
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            ReselectLeavesForWindowsCase();
        }

        /// <summary>
        /// Reads the family instances in the current Revit selection and, if any have types,
        /// expands and selects the matching nodes, falling back to the first root. With no
        /// selection the tree is left as it is, and errors are swallowed.
        /// </summary>
        private void ReselectLeavesForWindowsCase()
        {
            try
            {
                HashSet<int> intialElementsTypeId = null;
                List<Element> initialSelectedElements = null;

                initialSelectedElements = GetElementsFromSelection(initialSelectedElements);

                if (initialSelectedElements != null && initialSelectedElements.Count > 0)
                {
                    intialElementsTypeId = GetElementsTypeIds(intialElementsTypeId, initialSelectedElements);

                    if (familyTree.Nodes.Count > 0)
                    {
                        if (intialElementsTypeId != null && intialElementsTypeId.Count > 0)
                        {
                            // Reset so that the walk below can select its first match.
                            _nodeSelected = false;
                            foreach (TreeNode rootNode in familyTree.Nodes)
                            {
                                SetExpandedNode(rootNode, intialElementsTypeId);
                            }

                            if (!_nodeSelected)
                            {
                                SelectFirstNode();
                            }
                        }
                        else
                        {
                            SelectFirstNode();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns a new set with the distinct type ids of the FamilyInstance elements; the
        /// incoming set is only overwritten, and an outer failure returns null.
        /// </summary>
        private static HashSet<int> GetElementsTypeIds(HashSet<int> intialElementsTypeId, List<Element> initialSelectedElements)
        {
            try
            {
                intialElementsTypeId = new HashSet<int>();

                foreach (Element element in initialSelectedElements)
                {
                    if (element is FamilyInstance)
                    {
                        try
                        {
                            FamilySymbol fs = ((FamilyInstance)element).Symbol;

                            if (fs != null && fs.Id != null && !intialElementsTypeId.Contains(fs.Id.IntegerValue))
                                intialElementsTypeId.Add(fs.Id.IntegerValue);
                        }
                        catch
                        {
                        }
                    }
                }

                return intialElementsTypeId;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the FamilyInstances in the current Revit selection; when nothing is selected the
        /// argument comes back unchanged, and a failure returns null.
        /// </summary>
        private List<Element> GetElementsFromSelection(List<Element> initialSelectedElements)
        {
            try
            {
                if (_uiApp != null && _uiApp != null && _uiApp.ActiveUIDocument != null &&
                    _uiApp.ActiveUIDocument.Selection != null && _uiApp.ActiveUIDocument.Selection.Elements != null &&
                    _uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    initialSelectedElements = new List<Element>();

                    foreach (Element element in _uiApp.ActiveUIDocument.Selection.Elements)
                    {
                        if (element != null && element is FamilyInstance)
                        {
                            initialSelectedElements.Add(element);
                        }
                    }
                }

                return initialSelectedElements;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes every row whose FamilyID equals the family's id, then rebuilds the tree for
        /// _catId from the rows that remain.
        /// </summary>
        private void removeFamilyFormDataTable(Family fam)
        {
            List<DataRow> removedRows = new List<DataRow>();

            foreach (DataRow myRow in _dataTable.Rows)
            {
                if ((ElementId) myRow["FamilyId"] == fam.Id)
                {
                    removedRows.Add(myRow);
                    _dataTable.AcceptChanges();
                }
            }

            // Rows are deleted after the scan, because deleting them while enumerating Rows would
            // change the collection being walked.
            foreach (DataRow myRow in removedRows)
            {
                myRow.Delete();
            }

            // Committing removes the rows marked as deleted, so the rebuild's Field reads never
            // reach a deleted row.
            _dataTable.AcceptChanges();
            fillTreeView(_catId);
        }

        /// <summary>
        /// Returns the window families, in family-name order, whose
        /// FAMILY_CONTENT_CURTAIN_PANEL_TYPE value is 4; the break keeps each group's family from
        /// being added more than once.
        /// </summary>
        private List<Family> getSkylightFamilies()
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Element> results = collector.OfCategory(BuiltInCategory.OST_Windows).WhereElementIsElementType()
                .ToElements();

            var elist = results
                .Select(e => new {e, fs = e as FamilySymbol})
                .Where(c => c.fs != null)
                .GroupBy(s => s.fs.Family.Name, s => s.fs)
                .OrderBy(pair => pair.Key);

            List<Family> families = new List<Family>();

            foreach (var grp in elist)
            {
                foreach (FamilySymbol fs in grp)
                {
                    int winType = (int)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fs.Family,
                        BuiltInParameter.FAMILY_CONTENT_CURTAIN_PANEL_TYPE);
                    if (winType == 4)
                    {
                        families.Add(fs.Family);
                        break;
                    }
                }
            }

            return families;
        }

        /// <summary>
        /// Uses the argument as a category id for the collector and puts the families whose panel
        /// type value is 4 as family nodes under one root; the root is appended only when at least
        /// one family qualified.
        /// </summary>
        private void FillWithOneFamily(ElementId familyId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Element> results = collector.OfCategoryId(familyId).WhereElementIsElementType().ToElements();
            if (results.Count == 0)
                return;

            var elist =
                results
                    .Select(e => new {e, fs = e as FamilySymbol})
                    .Where(c => c.fs != null)
                    .GroupBy(s => s.fs.Family.Name, s => s.fs)
                    .OrderBy(pair => pair.Key);

            TreeNode catNode = new TreeNode(results[0].Category.Name);
            catNode.Tag = new TreeNodeTagInfo(familyId, null, null);

            List<Family> families = new List<Family>();
            foreach (var grp in elist)
            {
                foreach (FamilySymbol fs in grp)
                {
                    int winType = (int)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fs.Family,
                        BuiltInParameter.FAMILY_CONTENT_CURTAIN_PANEL_TYPE);
                    if (winType == 4)
                    {
                        families.Add(fs.Family);
                        break;
                    }
                }
            }

            if (families.Count > 0)
            {
                foreach (Family f in families)
                {
                    TreeNode family = new TreeNode(f.Name);

                    foreach (FamilySymbol fs in f.Symbols)
                    {
                        TreeNode type = new TreeNode(fs.Name);

                        // Type nodes carry the family id in the category slot, and family nodes
                        // get a null category.
                        TreeNodeTagInfo tagInfo = new TreeNodeTagInfo(f.Id, fs.Id,
                            fs.GetPreviewImage(new Size(128, 128)));

                        type.Tag = tagInfo;
                        family.Nodes.Add(type);
                    }

                    family.Tag = new TreeNodeTagInfo(null, f.Id, null);
                    catNode.Nodes.Add(family);
                }

                familyTree.Nodes.Add(catNode);
            }
        }

        /// <summary>
        /// Appends a root for the category that holds each family group, except groups whose family
        /// reports panel type 4; the root is appended even when every family was dropped.
        /// </summary>
        public void excludingSkylights(ElementId categoryId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Element> results = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
            if (results.Count == 0)
                return;

            var elist = results
                .Select(e => new {e, fs = e as FamilySymbol})
                .Where(c => c.fs != null)
                .GroupBy(s => s.fs.Family.Name, s => s.fs)
                .OrderBy(pair => pair.Key);

            TreeNode catNode = new TreeNode(results[0].Category.Name);
            catNode.Tag = new TreeNodeTagInfo(categoryId, null, null);

            foreach (var grp in elist)
            {
                bool isSkylight = false;
                TreeNode family = new TreeNode(grp.Key.ToString());

                FamilySymbol fsmall = null;
                foreach (FamilySymbol fs in grp)
                {
                    int winType = (int)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fs.Family,
                        BuiltInParameter.FAMILY_CONTENT_CURTAIN_PANEL_TYPE);
                    // The group stops at that symbol, and the nodes already built for it are
                    // discarded together with the family node.
                    if (winType == 4)
                    {
                        isSkylight = true;
                        break;
                    }

                    TreeNode type = new TreeNode(fs.Name);
                    fsmall = fs;

                    TreeNodeTagInfo tagInfo = new TreeNodeTagInfo(categoryId, fs.Id, fs.GetPreviewImage(new Size(128, 128)));

                    type.Tag = tagInfo;
                    family.Nodes.Add(type);
                }

                if (!isSkylight)
                {
                    // The loop ran to its end here, so fsmall is the group's last symbol.
                    family.Tag = new TreeNodeTagInfo(categoryId, fsmall.Family.Id, null);
                    catNode.Nodes.Add(family);
                }
            }

            familyTree.Nodes.Add(catNode);
        }

        /// <summary>
        /// Appends roots without clearing the tree: with showAll, one for each category from
        /// FillCategories that has element types; otherwise one for categoryId. Types keep their
        /// own previews.
        /// </summary>
        public void FillWithFamilies(ElementId categoryId, bool showAll)
        {
            if (showAll)
            {
                HashSet<ElementId> famHash = new HashSet<ElementId>();
                // FillCategories replaces famHash with a new set through ref, so the empty set
                // created above is discarded.
                FillCategories(_document, ref famHash);

                foreach (ElementId elementId in famHash)
                {
                    FilteredElementCollector collectorLocal = new FilteredElementCollector(_document);
                    IList<Element> resultsLocal =
                        collectorLocal.OfCategoryId(elementId).WhereElementIsElementType().ToElements();
                    // Categories without element types get no root.
                    if (resultsLocal.Count == 0)
                        continue;

                    var elistLocal = resultsLocal
                        .Select(e => new { e, fs = e as FamilySymbol })
                        .Where(c => c.fs != null)
                        .GroupBy(s => s.fs.Family.Name, s => s.fs)
                        .OrderBy(pair => pair.Key);

                    TreeNode catNode = new TreeNode(resultsLocal[0].Category.Name);
                    catNode.Tag = new TreeNodeTagInfo(elementId, null, null);

                    foreach (var grp in elistLocal)
                    {
                        TreeNode family = new TreeNode(grp.Key.ToString());

                        FamilySymbol fsmall = null;
                        foreach (FamilySymbol fs in grp)
                        {
                            TreeNode type = new TreeNode(fs.Name);
                            fsmall = fs;

                            TreeNodeTagInfo tagInfoLocal = new TreeNodeTagInfo(elementId, fs.Id, fs.GetPreviewImage(new Size(128, 128)));

                            type.Tag = tagInfoLocal;
                            family.Nodes.Add(type);
                        }

                        family.Tag = new TreeNodeTagInfo(elementId, fsmall.Family.Id, null);
                        catNode.Nodes.Add(family);
                    }

                    familyTree.Nodes.Add(catNode);
                }
            }
            else
            {
                FilteredElementCollector collector = new FilteredElementCollector(_document);
                IList<Element> results = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
                if (results.Count == 0)
                    return;

                var elist = results
                    .Select(e => new { e, fs = e as FamilySymbol })
                    .Where(c => c.fs != null)
                    .GroupBy(s => s.fs.Family.Name, s => s.fs)
                    .OrderBy(pair => pair.Key);

                TreeNode catNode = new TreeNode(results[0].Category.Name);
                catNode.Tag = new TreeNodeTagInfo(categoryId, null, null);

                foreach (var grp in elist)
                {
                    TreeNode family = new TreeNode(grp.Key.ToString());

                    FamilySymbol fsmall = null;
                    foreach (FamilySymbol fs in grp)
                    {
                        TreeNode type = new TreeNode(fs.Name);
                        fsmall = fs;

                        TreeNodeTagInfo tagInfo = new TreeNodeTagInfo(categoryId, fs.Id, fs.GetPreviewImage(new Size(128, 128)));

                        type.Tag = tagInfo;
                        family.Nodes.Add(type);
                    }

                    family.Tag = new TreeNodeTagInfo(categoryId, fsmall.Family.Id, null);
                    catNode.Nodes.Add(family);
                }

                familyTree.Nodes.Add(catNode);
            }
        }

        /// <summary>
        /// Dispatches on tree depth. Level 0 lists all children of a root, level 1 shows the node
        /// itself or, for a family node, its types, and level 2 shows one family symbol. A node without a tag leaves the list
        /// unchanged.
        /// </summary>
        private void familyTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A Tag that is not null and not a TreeNodeTagInfo makes this cast throw.
            TreeNodeTagInfo tagInfo = (TreeNodeTagInfo) e.Node.Tag;

            if (tagInfo == null)
            {
                return;
            }

            if (e.Node.Level == 0)
            {
                ListViewImages.Clear();
                // Scrolling is switched on only when a root is selected.
                ListViewImages.Scrollable = true;
                addCategoryImagesToListView(tagInfo.CategoryId, e.Node);
                ListViewImages.Refresh();
            }

            if (e.Node.Level == 1)
            {
                ListViewImages.Clear();
                // Level 1 is a family in the three-level trees but a type in the
                // category-then-type tree; addTypeImagesToListView handles both.
                addTypeImagesToListView(tagInfo.TypeId, e.Node);
            }

            if (e.Node.Level == 2)
            {
                ListViewImages.Clear();
                // Level 2 ids are expected to be FamilySymbols, which addCTypeImagesToListView
                // casts to.
                addCTypeImagesToListView(tagInfo.TypeId);
            }
        }

        /// <summary>
        /// One list item per child type node. A child without a preview gets a blank bitmap, and that
        /// bitmap is also stored back in the tag so later visits reuse it.
        /// </summary>
        private void addCategoryImagesToListView(ElementId catId, TreeNode rootNode)
        {
            // Sets _document to null if touching it throws, so that a lost document clears the
            // views below.
            CheckIfDocumentIsNotNull();

            if (_document != null)
            {
                List<ListViewItem> tmpRangeViewItems = new List<ListViewItem>();

                // A root's children are family nodes in the three-level trees and type nodes in
                // the category-then-type tree.
                foreach (TreeNode tn in rootNode.Nodes)
                {
                    TreeNodeTagInfo tagInfo = (TreeNodeTagInfo) tn.Tag;

                    if (tagInfo.PreviewImage == null)
                    {
                        tagInfo.PreviewImage = new Bitmap(128, 128);
                    }

                    ListViewItem listItem = new ListViewItem();
                    // The image is added under the node's TypeId key before the element check, so
                    // skipped children still add an image.
                    ImageListImagesLarge.Images.Add(tagInfo.TypeId.IntegerValue.ToString(), tagInfo.PreviewImage);
                    Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, tagInfo.TypeId);
                    // Children whose id does not resolve to an ElementType, such as family nodes,
                    // are skipped.
                    ElementType fsTemp = element as ElementType;
                    if (fsTemp == null)
                        continue;
                    listItem.Text = NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fsTemp, BuiltInParameter.SYMBOL_NAME_PARAM) as string;

                    if (assemblys)
                    {
                        // Example label: the type name, then " / 900x1200", then a second line
                        // with the assembly family's name and its size.
                        string widthHeight = " / " + getWxH(fsTemp);

                        listItem.Text = listItem.Text + widthHeight;

                        ElementId windowAssembly = GetAssemblyId(fsTemp);

                        if (windowAssembly != null)
                        {
                            Element assemblyWindow =
                                NordeMex.ElementUtils.CollectorUtils.GetElement(_document, windowAssembly);

                            FamilySymbol asemblyFs = (FamilySymbol) assemblyWindow;

                            listItem.Text = listItem.Text + "\n" + asemblyFs.Family.Name + " : " +
                                            getWxH(asemblyFs);
                        }
                    }

                    listItem.ImageKey = tagInfo.TypeId.IntegerValue.ToString();

                    if (fsTag)
                    {
                        listItem.Tag = tagInfo.TypeId;
                    }
                    else
                    {
                        listItem.Tag = element.Id;
                    }

                    tmpRangeViewItems.Add(listItem);
                }

                if (tmpRangeViewItems != null)
                {
                    ListViewImages.Items.AddRange(tmpRangeViewItems.ToArray());
                }

                if (ListViewImages.Items.Count >= 1)
                {
                    // Selecting the first item raises SelectedIndexChanged, which updates
                    // selectedElementId.
                    ListViewImages.Items[0].Selected = true;
                }
            }
            else
            {
                ClearItems();
            }
        }

        /// <summary>
        /// Any exception from touching _document, including the NullReferenceException when it is
        /// null, sets it to null for the callers' check.
        /// </summary>
        void CheckIfDocumentIsNotNull()
        {
            try
            {
                _document.GetHashCode();
            }
            catch
            {
                _document = null;
            }
        }

        /// <summary>
        /// Returns " / " plus the FormatDefaultName text of the assembly type, or an empty string
        /// when there is no assembly or it does not resolve to a FamilySymbol.
        /// </summary>
        private string GetAssemblysWidthHeightAsString(FamilySymbol fs)
        {
            string Assemblys = string.Empty;

            ElementId WindowAssembly = GetAssemblyId(fs);

            if (WindowAssembly != null)
            {
                ElementId assemblyId = GetAssemblyId(fs);
                Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, assemblyId);

                if (element is FamilySymbol)
                {
                    FamilySymbol elementFs = (FamilySymbol) element;
                    string assemblyName = FormatDefaultName(elementFs);

                    Assemblys = " / " + assemblyName;
                }
            }

            return Assemblys;
        }

        /// <summary>
        /// Shows a single item for a type node, or the types under a family node. Any failure while building it is swallowed,
        /// leaving the list empty.
        /// </summary>
        private void addTypeImagesToListView(ElementId elementId, TreeNode rootNode)
        {
            CheckIfDocumentIsNotNull();

            if (_document != null)
            {
                List<ListViewItem> tmpRangeViewItems = new List<ListViewItem>();

                try
                {
                    TreeNode tn = rootNode;
                    TreeNodeTagInfo tagInfo = (TreeNodeTagInfo) tn.Tag;

                    // Family nodes hold a family id, so they are handled like a root and list
                    // their child types.
                    if (NordeMex.ElementUtils.CollectorUtils.GetElement(_document, tagInfo.TypeId) is Family)
                    {
                        addCategoryImagesToListView(tagInfo.CategoryId, rootNode);
                        return;
                    }

                    if (tagInfo.PreviewImage == null)
                    {
                        tagInfo.PreviewImage = new Bitmap(128, 128);
                    }

                    ListViewItem listItem = new ListViewItem();
                    ImageListImagesLarge.Images.Add(tagInfo.TypeId.IntegerValue.ToString(), tagInfo.PreviewImage);

                    Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, tagInfo.TypeId);
                    // An id that does not resolve to an ElementType makes this cast throw, and the
                    // catch leaves the list empty.
                    ElementType fsTemp = (ElementType) element;
                    listItem.Text = NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fsTemp, BuiltInParameter.SYMBOL_NAME_PARAM) as string;

                    if (assemblys)
                    {
                        string widthHeight = " / " + getWxH(fsTemp);

                        listItem.Text = listItem.Text + widthHeight;

                        ElementId windowAssembly = GetAssemblyId(fsTemp);

                        if (windowAssembly != null)
                        {
                            Element assemblyWindow =
                                NordeMex.ElementUtils.CollectorUtils.GetElement(_document, windowAssembly);

                            FamilySymbol asemblyFs = (FamilySymbol) assemblyWindow;

                            listItem.Text = listItem.Text + "\n" + asemblyFs.Family.Name + " : " +
                                            getWxH(asemblyFs);
                        }
                    }

                    listItem.ImageKey = tagInfo.TypeId.IntegerValue.ToString();

                    if (fsTag)
                    {
                        listItem.Tag = tagInfo.TypeId;
                    }
                    else
                    {
                        listItem.Tag = element.Id;
                    }

                    tmpRangeViewItems.Add(listItem);
                }
                catch
                {
                }

                if (tmpRangeViewItems != null)
                {
                    ListViewImages.Items.AddRange(tmpRangeViewItems.ToArray());
                }

                if (ListViewImages.Items.Count >= 1)
                {
                    ListViewImages.Items[0].Selected = true;
                }
            }
            else
            {
                ClearItems();
            }
        }

        /// <summary>
        /// Empties the tree and the preview list; ImageListImagesLarge keeps its images.
        /// </summary>
        public void ClearItems()
        {
            try
            {
                if (familyTree != null && familyTree.Nodes != null)
                {
                    familyTree.Nodes.Clear();
                }

                if (ListViewImages != null && ListViewImages.Items != null)
                {
                    ListViewImages.Items.Clear();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lists the symbols of a Family id: with onlyOne, only the ones named oneElementName,
        /// tagged only while fsTag is set; otherwise every symbol, tagged with its id. A non-Family
        /// element makes the cast throw, and the list stays as it was.
        /// </summary>
        private void addTypeImagesToListView(ElementId elementId)
        {
            CheckIfDocumentIsNotNull();

            if (_document != null)
            {
                try
                {
                    Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, elementId);

                    if (element != null)
                    {
                        Family fam = (Family) element;

                        if (fam != null)
                        {
                            foreach (FamilySymbol item in fam.Symbols)
                            {
                                if (item != null)
                                {
                                    if (onlyOne)
                                    {
                                        if (item.Name == oneElementName)
                                        {
                                            Bitmap bmp = item.GetPreviewImage(new Size(128, 128));
                                            if (bmp == null)
                                            {
                                                bmp = new Bitmap(128, 128);
                                            }

                                            ImageListImagesLarge.Images.Add(item.Id.IntegerValue.ToString(), bmp);
                                            ListViewItem listItem = new ListViewItem();
                                            listItem.Name = item.Name;
                                            listItem.Text = NordeMex.ElementUtils.ParameterUtils.GetParameterValue(item, BuiltInParameter.SYMBOL_NAME_PARAM) as string;
                                            listItem.ImageKey = item.Id.IntegerValue.ToString();

                                            if (fsTag)
                                            {
                                                listItem.Tag = item.Id;
                                            }

                                            ListViewImages.Items.Add(listItem);
                                        }
                                    }
                                    else
                                    {
                                        Bitmap bmp = item.GetPreviewImage(new Size(128, 128));
                                        if (bmp == null)
                                        {
                                            bmp = new Bitmap(128, 128);
                                        }

                                        ImageListImagesLarge.Images.Add(item.Id.IntegerValue.ToString(), bmp);
                                        ListViewItem listItem = new ListViewItem();
                                        listItem.Name = item.Name;
                                        listItem.Text = NordeMex.ElementUtils.ParameterUtils.GetParameterValue(item, BuiltInParameter.SYMBOL_NAME_PARAM) as string;
                                        listItem.ImageKey = item.Id.IntegerValue.ToString();
                                        listItem.Tag = item.Id;
                                        ListViewImages.Items.Add(listItem);
                                    }
                                }
                            }

                            if (ListViewImages.Items.Count >= 1)
                            {
                                ListViewImages.Items[0].Selected = true;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            else
                ClearItems();
        }

        /// <summary>
        /// Shows a single item for a FamilySymbol id, then selects and focuses it; a null element
        /// returns without changes.
        /// </summary>
        private void addCTypeImagesToListView(ElementId elementId)
        {
            CheckIfDocumentIsNotNull();

            if (_document != null)
            {
                Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, elementId);
                if (element == null)
                    return;

                FamilySymbol item = (FamilySymbol) element;

                if (item == null)
                    return;

                try
                {
                    Bitmap bmp = item.GetPreviewImage(new Size(128, 128));
                    if (bmp == null)
                    {
                        bmp = new Bitmap(128, 128);
                    }

                    ImageListImagesLarge.Images.Add(item.Id.IntegerValue.ToString(), bmp);
                    ListViewItem listItem = new ListViewItem();
                    listItem.Name = item.Name;
                    listItem.Text = NordeMex.ElementUtils.ParameterUtils.GetParameterValue(item, BuiltInParameter.SYMBOL_NAME_PARAM) as string;

                    if (assemblys)
                    {
                        string widthHeight = " / " + getWxH(item);

                        listItem.Text = listItem.Text + widthHeight;

                        ElementId windowAssembly = GetAssemblyId(item);

                        if (windowAssembly != null)
                        {
                            Element assemblyWindow =
                                NordeMex.ElementUtils.CollectorUtils.GetElement(_document, windowAssembly);

                            FamilySymbol asemblyFs = (FamilySymbol) assemblyWindow;

                            listItem.Text = listItem.Text + "\n" + asemblyFs.Family.Name + " : " +
                                            getWxH(asemblyFs);
                        }
                    }

                    listItem.ImageKey = item.Id.IntegerValue.ToString();

                    if (fsTag)
                    {
                        listItem.Tag = item.Id;
                    }
                    else
                    {
                        listItem.Tag = element.Id;
                    }

                    // The subitem colours take effect only because UseItemStyleForSubItems is
                    // turned off.
                    listItem.UseItemStyleForSubItems = false;
                    listItem.SubItems.Add(new ListViewItem.ListViewSubItem(listItem, "subitem", System.Drawing.Color.White, System.Drawing.Color.Blue,
                        listItem.Font));
                    ListViewImages.Items.Add(listItem);

                    // The new item is at index 0 because AfterSelect cleared the list before
                    // calling this method.
                    ListViewImages.Items[0].Selected = true;
                    ListViewImages.Items[0].Focused = true;
                    ListViewImages.Focus();
                }
                catch
                {
                }
            }
            else
                ClearItems();
        }

        /// <summary>
        /// MultiSelect is off, so at most one item is selected; selectedElementId takes that item's
        /// Tag, or null.
        /// </summary>
        private void ListViewImages_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            selectedElementId = null;

            if (ListViewImages.SelectedItems.Count == 1)
                selectedElementId = (ElementId) ListViewImages.SelectedItems[0].Tag;
        }

        private void selectAssemblyInListView(ElementId assemblyId)
        {
        }

        /// <summary>
        /// Sets the width of the tree panel, which FixedPanel.Panel1 keeps fixed when the control
        /// resizes.
        /// </summary>
        public void setSplitterDistance(int dist)
        {
            splitContainer1.SplitterDistance = dist;
        }

        public int getSplitterDistance()
        {
            return splitContainer1.SplitterDistance;
        }

        /// <summary>
        /// Stores the handler in _handler.
        /// </summary>
        public void okButtonCallback(EventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Host handlers run after the control's own SelectedIndexChanged handler, in the order
        /// they were added.
        /// </summary>
        public void selectedItemChangedCallBack(EventHandler handler)
        {
            ListViewImages.SelectedIndexChanged += handler;
        }

        public void selectedItemAssemblyChangedCallBack(EventHandler handler)
        {
            assemblyListView.SelectedIndexChanged += handler;
        }

        public void treeAfterSelectCallBack(EventHandler handler)
        {
            // handler.Invoke converts to a TreeViewEventHandler because TreeViewEventArgs derives
            // from EventArgs; the host receives the tree as sender.
            familyTree.AfterSelect += handler.Invoke;
        }

        /// <summary>
        /// Same effect as selectedItemAssemblyChangedCallBack.
        /// </summary>
        public void AssemblySelectionChangedCallback(EventHandler handler)
        {
            assemblyListView.SelectedIndexChanged += handler;
        }

        /// <summary>
        /// Shows the assembly list: the preview row becomes 210 pixels high, and the assembly row,
        /// which is 0 pixels high at design time, takes the remaining height.
        /// </summary>
        public void AssemblyWindowVisible()
        {
            assemblyListView.Dock = DockStyle.Fill;
            RowStyle r1 = new RowStyle(SizeType.Absolute, 210f);
            RowStyle r2 = new RowStyle(SizeType.Percent, 100f);

            RowStyle rs1 = tableLayoutPanel3.RowStyles[0];
            RowStyle rs2 = tableLayoutPanel3.RowStyles[1];

            tableLayoutPanel3.RowStyles[0] = r1;
            tableLayoutPanel3.RowStyles[1] = r2;

            this.Refresh();
        }

        /// <summary>
        /// Replaces the referenced set with the ids of a fixed list of model categories; two of the
        /// entries are given as numeric BuiltInCategory values.
        /// </summary>
        private static void FillCategories(Document oDocument, ref HashSet<ElementId> familyHash)
        {
            Categories categories = oDocument.Settings.Categories;
            Category category = null;

            familyHash = new HashSet<ElementId>();
            category = categories[BuiltInCategory.OST_DuctTerminal];
            familyHash.Add(category.Id);
            category = categories[(BuiltInCategory) (-2005301)];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_CableTrayFitting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Casework];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Columns];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_CommunicationDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_ConduitFitting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_DataDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Doors];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_DuctAccessory];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_DuctFitting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_ElectricalEquipment];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_ElectricalFixtures];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Entourage];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_FireAlarmDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Furniture];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_FurnitureSystems];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_GenericModel];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_LightingDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_LightingFixtures];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Mass];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_MechanicalEquipment];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_NurseCallDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Parking];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_PipeAccessory];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_PipeFitting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Planting];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_PlumbingFixtures];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_SecurityDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Site];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_SpecialityEquipment];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Sprinklers];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_StructuralColumns];
            familyHash.Add(category.Id);
            category = categories[(BuiltInCategory) (-2009030)];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_StructuralFoundation];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_StructuralFraming];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_StructuralStiffener];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_TelephoneDevices];
            familyHash.Add(category.Id);
            category = categories[BuiltInCategory.OST_Windows];
            familyHash.Add(category.Id);
        }

        private void assemblyListView_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Creates The Search Field Name String
        /// </summary>
        /// <param name="elementFs"></param>
        /// <returns></returns>
        private string FormatDefaultName(FamilySymbol elementFs)
        {
            // Example: a type named "W 90 x 120 cm" with width and height texts "900.0" and
            // "1200.0" gives "900 x 1200 cm".
            string hasFirstSeparator = string.Empty;
            string hasSecondSeparator = string.Empty;
            string separator = string.Empty;

            double pWidth =
                NordeMex.ElementUtils.ParameterUtils.GetParameter(elementFs, BuiltInParameter.FURNITURE_WIDTH).AsDouble();

            double pHeight =
                NordeMex.ElementUtils.ParameterUtils.GetParameter(elementFs, BuiltInParameter.FURNITURE_HEIGHT).AsDouble();

            string one = NordeMex.ElementUtils.ParameterUtils.GetParameter(elementFs, BuiltInParameter.FURNITURE_WIDTH).AsValueString();
            string two = NordeMex.ElementUtils.ParameterUtils.GetParameter(elementFs, BuiltInParameter.FURNITURE_HEIGHT).AsValueString();

            // Cuts both texts at their decimal separator, which getWithoutEmptyDecimals does only
            // when both texts contain one.
            getWithoutEmptyDecimals(pWidth, pHeight, ref one, ref two);

            findUnitNameAddin(elementFs.Name, ref hasFirstSeparator, ref hasSecondSeparator, ref separator);
            string newStringName = string.Empty;

            // With no x or X found in the name, the separator defaults to "x", so "900" and "1200"
            // give "900x1200".
            if (separator == "")
            {
                separator = "x";
            }

            // A first part made only of spaces collapses to one space, which is then written on
            // both sides of the separator; other first parts lose their spaces and are written
            // only before the separator.
            if (hasFirstSeparator.Length > 0)
            {
                hasFirstSeparator = hasFirstSeparator.Replace(" ", "");

                if (hasFirstSeparator == "")
                {
                    hasFirstSeparator = " ";
                }
            }

            if (hasFirstSeparator == " ")
            {
                newStringName = one + hasFirstSeparator + separator + hasFirstSeparator + two + hasSecondSeparator;
            }
            else
            {
                newStringName = one + hasFirstSeparator + separator + two + hasSecondSeparator;
            }

            return newStringName;
        }

        /// <summary>
        /// Parses names like "90 x 120 cm": first is the text between the leading number and the
        /// last x or X that is followed by a number, separatorX is that letter, and second is the
        /// rest after the second number. With no match the ref values are kept, and with several
        /// matches the last one wins.
        /// </summary>
        public static void findUnitNameAddin(string input, ref string first, ref string second, ref string separatorX)
        {
            Regex r = new Regex(
                @"(\d+)(?<first>(.*)(\s*))((?<separator>[xX]))(\s*)(\d+)(?<second>(.*)(\s*)(\w*))");
            MatchCollection mc = r.Matches(input);

            foreach (Match m in mc)
            {
                first = m.Groups["first"].Value;
                second = m.Groups["second"].Value;
                separatorX = m.Groups["separator"].Value;
            }
        }

        /// <summary>
        /// Truncates both strings at their last comma when both contain one, otherwise at their
        /// last point when both do, and otherwise leaves them as given. Any decimals are dropped,
        /// zero or not: "1200,0" and "1,25" become "1200" and "1", while "1,25" paired with "2"
        /// stays unchanged.
        /// </summary>
        public void getWithoutEmptyDecimals(double number1, double number2, ref string stringNumber1,
            ref string stringNumber2)
        {
            string numberText1 = number1.ToString();
            string numberText2 = number2.ToString();

            int commaIndex1;
            int commaIndex2;

            commaIndex1 = numberText1.Length;
            commaIndex2 = numberText2.Length;

            int pointIndex1 = numberText1.Length;
            int pointIndex2 = numberText2.Length;

            commaIndex1 = stringNumber1.LastIndexOf(",");
            commaIndex2 = stringNumber2.LastIndexOf(",");

            pointIndex1 = stringNumber1.LastIndexOf(".");
            pointIndex2 = stringNumber2.LastIndexOf(".");

            if (commaIndex1 != -1 && commaIndex2 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, commaIndex1);
                stringNumber2 = stringNumber2.Substring(0, commaIndex2);
            }
            else
            {
                if (pointIndex1 != -1 && pointIndex2 != -1)
                {
                    stringNumber1 = stringNumber1.Substring(0, pointIndex1);
                    stringNumber2 = stringNumber2.Substring(0, pointIndex2);
                }
            }
        }

        /// <summary>
        /// GetWxH return String for WxH parameters
        /// </summary>
        /// <param name="windowElement"></param>
        /// <returns></returns>
        public string getWxH(Element windowElement)
        {
            // Returns width x height text for a FamilySymbol or a FamilyInstance: the element's
            // own values, unless its width text reads 0.0 or 0,0, in which case the type's values
            // are used; the decimals are then cut. For example, an instance width of "0,0" with
            // type texts "900,0" and "1200,0" gives "900x1200".
            FamilySymbol windowFs = null;

            if (windowElement is FamilySymbol)
            {
                windowFs = (FamilySymbol) windowElement;
            }

            if (windowElement is FamilyInstance)
            {
                FamilyInstance windowInstance = (FamilyInstance) windowElement;
                windowFs = windowInstance.Symbol;
            }

            double instanceWidth =
                (double)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(windowElement, BuiltInParameter.FURNITURE_WIDTH);
            double instanceHeight =
                (double) NordeMex.ElementUtils.ParameterUtils.GetParameterValue(windowElement, BuiltInParameter.FURNITURE_HEIGHT);

            double typeWidth =
                (double)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(windowFs, BuiltInParameter.FURNITURE_WIDTH);
            double typeHeight =
                (double)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(windowFs, BuiltInParameter.FURNITURE_HEIGHT);

            double shownWidth = 0.0;
            double shownHeight = 0.0;

            if (instanceWidth == 0.0 && instanceHeight == 0.0)
            {
                shownWidth = typeWidth;
                shownHeight = typeHeight;
            }
            else
            {
                shownWidth = instanceWidth;
                shownHeight = instanceHeight;
            }

            string instanceWidthText =
                NordeMex.ElementUtils.ParameterUtils.GetParameter(windowElement, BuiltInParameter.FURNITURE_WIDTH).AsValueString();
            string instanceHeightText =
                NordeMex.ElementUtils.ParameterUtils.GetParameter(windowElement, BuiltInParameter.FURNITURE_HEIGHT).AsValueString();
            string typeWidthText =
                NordeMex.ElementUtils.ParameterUtils.GetParameter(windowFs, BuiltInParameter.FURNITURE_WIDTH).AsValueString();
            string typeHeightText =
                NordeMex.ElementUtils.ParameterUtils.GetParameter(windowFs, BuiltInParameter.FURNITURE_HEIGHT).AsValueString();

            string widthText;
            string heightText;

            // Only the width text is tested, so a zero width with a nonzero height still switches
            // both texts to the type's.
            if (instanceWidthText == "0.0" || instanceWidthText == "0,0")
            {
                widthText = typeWidthText;
                heightText = typeHeightText;
            }
            else
            {
                widthText = instanceWidthText;
                heightText = instanceHeightText;
            }

            getWithoutEmptyDecimals(shownWidth, shownHeight, ref widthText, ref heightText);

            return (widthText + "x" + heightText);
        }

        /// <summary>
        /// Forwards the drag to the DragDropEvent subscribers; when there are none, nothing happens
        /// here.
        /// </summary>
        private void ListViewImages_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (DragDropEvent != null)
            {
                DragDropEvent(sender, e);
            }
        }

        /// <summary>
        /// Must be set before an Init call to affect that call's reselect step.
        /// </summary>
        public void SetReselectLeavesForWindowsCase(bool p)
        {
            this._reselectLeavesForWindowsCase = p;
        }

        /// <summary>
        /// Disposes the designer container, which includes the two image lists created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the tree fills the fixed left panel of a 360 by 447 split, the preview
        /// list fills the top row on the right, and the assembly list starts at zero size in a
        /// zero-height row. Resources are read from CategoryBrowserControl1's resource file through
        /// the alias, and the preview image list starts with the images in its resource stream.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MCategoryBrowserControl1));
            this.splitContainer1 = new SplitContainer();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.familyTree = new TreeView();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.ListViewImages = new ListView();
            this.ImageListImagesLarge = new ImageList(this.components);
            this.assemblyListView = new ListView();
            this.imageListAssemblies = new ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel2);
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel3);
            this.splitContainer1.Size = new System.Drawing.Size(360, 447);
            this.splitContainer1.SplitterDistance = 220;
            this.splitContainer1.TabIndex = 40;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel2.Controls.Add(this.familyTree, 0, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(220, 447);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // familyTree
            // 
            this.familyTree.Dock = DockStyle.Fill;
            this.familyTree.Location = new System.Drawing.Point(3, 3);
            this.familyTree.Name = "familyTree";
            this.familyTree.Size = new System.Drawing.Size(214, 441);
            this.familyTree.TabIndex = 0;
            this.familyTree.AfterSelect += new TreeViewEventHandler(this.familyTree_AfterSelect);
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel3.Controls.Add(this.ListViewImages, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.assemblyListView, 0, 1);
            this.tableLayoutPanel3.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 0f));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(136, 447);
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // ListViewImages
            // 
            this.ListViewImages.Dock = DockStyle.Fill;
            this.ListViewImages.HideSelection = false;
            this.ListViewImages.LargeImageList = this.ImageListImagesLarge;
            this.ListViewImages.Location = new System.Drawing.Point(3, 3);
            this.ListViewImages.MultiSelect = false;
            this.ListViewImages.Name = "ListViewImages";
            this.ListViewImages.Size = new System.Drawing.Size(130, 441);
            this.ListViewImages.TabIndex = 3;
            this.ListViewImages.UseCompatibleStateImageBehavior = false;
            this.ListViewImages.ItemDrag += new ItemDragEventHandler(this.ListViewImages_ItemDrag);
            this.ListViewImages.SelectedIndexChanged += new EventHandler(this.ListViewImages_SelectedIndexChanged_1);
            // 
            // ImageListImagesLarge
            // 
            this.ImageListImagesLarge.ImageStream = (ImageListStreamer)resources.GetObject("ImageListImagesLarge.ImageStream");
            this.ImageListImagesLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageListImagesLarge.Images.SetKeyName(0, "Blue hills.jpg");
            this.ImageListImagesLarge.Images.SetKeyName(1, "Sunset.jpg");
            this.ImageListImagesLarge.Images.SetKeyName(2, "Water lilies.jpg");
            this.ImageListImagesLarge.Images.SetKeyName(3, "Winter.jpg");
            // 
            // assemblyListView
            // 
            this.assemblyListView.LargeImageList = this.imageListAssemblies;
            this.assemblyListView.Location = new System.Drawing.Point(3, 450);
            this.assemblyListView.Name = "assemblyListView";
            this.assemblyListView.Size = new System.Drawing.Size(0, 0);
            this.assemblyListView.TabIndex = 4;
            this.assemblyListView.UseCompatibleStateImageBehavior = false;
            this.assemblyListView.SelectedIndexChanged += new EventHandler(this.assemblyListView_SelectedIndexChanged);
            // 
            // imageListAssemblies
            // 
            this.imageListAssemblies.ColorDepth = ColorDepth.Depth8Bit;
            this.imageListAssemblies.ImageSize = new System.Drawing.Size(128, 128);
            this.imageListAssemblies.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // MElementTypeBrowserControl1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "MCategoryBrowserControl1";
            this.Size = new System.Drawing.Size(360, 447);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
