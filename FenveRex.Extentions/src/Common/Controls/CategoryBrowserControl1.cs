using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using System.Linq;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class CategoryBrowserControl1 : UserControl
    {
        /// <summary>
        /// Static, so one value is shared by every CategoryBrowserControl1 on every form.
        /// </summary>
        public static SearchRequestManager _searchRequest;
        #region events
        /// <summary>
        /// Raised from ListViewImages_ItemDrag with the image list as sender and the
        /// ItemDragEventArgs passed through, so a subscriber receives the dragged ListViewItem,
        /// whose Tag holds the ElementId set by the list builders.
        /// </summary>
        public event EventHandler DragDropEvent;
    
        #endregion

        #region openway
        /// <summary>
        /// InitializeComponent leaves assemblyListView at 0×0 in a second row of absolute height 0,
        /// so it stays invisible until this runs. Swapping the row styles gives the image list a
        /// fixed 210-pixel row and lets the assembly list take the rest of the right panel's
        /// height.
        /// </summary>
        public void AssemblyWindowVisible()
        {
            // Dock Fill is needed because the list's size is 0×0; without it the list would stay
            // invisible even after its row grows.
            assemblyListView.Dock = DockStyle.Fill;
            RowStyle newStyle = new RowStyle(SizeType.Absolute, 210);
            RowStyle newStyle2 = new RowStyle(SizeType.Percent, 100);
            RowStyle oldStyle1 = tableLayoutPanel3.RowStyles[0];
            RowStyle oldStyle2 = tableLayoutPanel3.RowStyles[1];
            // RowStyles is indexed by row, so these assignments replace the two styles in place;
            // Refresh then repaints the control with the new row sizes.
            tableLayoutPanel3.RowStyles[0] = newStyle;
            tableLayoutPanel3.RowStyles[1] = newStyle2;
            Refresh();
        }

        /// <summary>
        /// Returns the live _dataTable. InitDataTable replaces the table on every Init, so a
        /// reference taken earlier keeps the old rows. A table assigned here becomes what the fill
        /// methods write into, and it needs the column names that InitDataTable creates.
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; }
        }
        /// <summary>
        /// Every element lookup and collector reads _uiApp.ActiveUIDocument.Document, so each Init
        /// stores this before any fill or tree-building call.
        /// </summary>
        private UIApplication _uiApp;

        /// <summary>
        /// Set by the family-set Init overloads. When no category id is stored, SetFilteredFamilies
        /// builds the tree with fillTreeViewFiltered only if this is non-null.
        /// </summary>
        private HashSet<ElementId> familyHash;
        /// <summary>
        /// Updated whenever exactly one image is selected, from that item's Tag.
        /// </summary>
        private ElementId selectedElementId;
        private List<int> _curtainWallIds;
        private Form _BIDForm;

        private EventHandler _handler;

        private bool onlyOneFamily = false;
        private bool onlySkylight = false;
        /// <summary>
        /// With onlyOne true, the single-argument addTypeImagesToListView lists only the type whose
        /// name equals oneElementName; with it false, every type of the family is listed.
        /// </summary>
        private bool onlyOne = true;
        private string oneElementName = "";

        /// <summary>
        /// True by default, so list items get the type id in Tag. FamilyInstanceTag sets it to
        /// false. The category, family and type list builders then tag items with the looked-up
        /// element's Id instead, and the onlyOne branch of the single-argument
        /// addTypeImagesToListView leaves Tag empty.
        /// </summary>
        private bool fsTag = true;
        /// <summary>
        /// When true, tree builders for the windows and doors categories ask GetAssemblyId for an
        /// assembly type. If one is found, its preview is stored on the type node in place of the
        /// type's own. This affects only trees built after the flag changes.
        /// </summary>
        private bool changeImage = true;

        private bool showAllFamilySymbols = false;
        public bool ShowAllFamilySymbols
        {
            get { return showAllFamilySymbols; }
            set 
            { 
                showAllFamilySymbols = value;
                this.ListViewImages.Clear();
                // Setting SelectedNode to null before assigning the same node back makes the
                // second assignment a change, so AfterSelect runs again and refills the cleared
                // list. When no node was selected, the list simply stays empty.
                TreeNode selectedNode = familyTree.SelectedNode;
                familyTree.SelectedNode = null;
                familyTree.SelectedNode = selectedNode;
                this.ListViewImages.Refresh();
            }
        }

        /// <summary>
        /// Category of the last category-based Init. When set, SetFilteredFamilies and
        /// removeFamilyFormDataTable rebuild the tree through fillTreeView with it.
        /// </summary>
        private ElementId _catId;
        /// <summary>
        /// One row per family type, with the columns CategoryID, CategoryName, FamilyID,
        /// FamilyName, TypeID, TypeName and InstanceID created by InitDataTable; fillTreeView
        /// groups these rows by FamilyName.
        /// </summary>
        DataTable _dataTable;


        /// <summary>
        /// Same columns as _dataTable without InstanceID; holds the types shown in
        /// assemblyListView, one row per list item and in the same order.
        /// </summary>
        DataTable _dataTableAssemblies;

        /// <summary>
        /// Set by the assembly Init overload. The list builders then append the type's width ×
        /// height to each item text and, when GetAssemblyId finds one, the assembly family name and
        /// its width × height.
        /// </summary>
        private bool assemblys = false;
        /// <summary>
        /// Shared by the recursive SetExpandedNode walk: callers reset it to false, the first
        /// matching node sets it to true, and later matches only expand.
        /// </summary>
        private bool _nodeSelected;
        /// <summary>
        /// Read only by the two-argument family-set Init; the overload taking filteredFamilies
        /// calls ReselectLeavesForWindowsCase regardless of this flag.
        /// </summary>
        private bool _reselectLeavesForWindowsCase = true;
        public CategoryBrowserControl1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Category mode: fills _dataTable with every FamilySymbol of categoryId and builds a
        /// one-root tree from it. It then selects the node of a type used by the given instances,
        /// or, when the list is null, by the FamilyInstance elements selected in the active
        /// document.
        /// </summary>
        public void Init(UIApplication uiApp, ElementId categoryId, List<Element> initialSelectedElements = null)
        {
            // InitDataTable replaces both tables, so rows from a previous Init never mix with this
            // category's rows.
            InitDataTable();

            HashSet<int> initialElementsTypeId = null;


            try
            {
                if (initialSelectedElements == null)
                {

                    // Only FamilyInstance elements count, since only they have a Symbol whose id
                    // can match a type node. An exception from the selection API is swallowed, so
                    // a failing selection read behaves like an empty or partly read selection.
                    if (uiApp != null && uiApp != null && uiApp.ActiveUIDocument != null && uiApp.ActiveUIDocument.Selection != null
                        && uiApp.ActiveUIDocument.Selection.Elements != null && uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
                    {
                        initialSelectedElements = new List<Element>();
                        foreach (Autodesk.Revit.DB.Element element in uiApp.ActiveUIDocument.Selection.Elements)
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

            // Distinct type ids are kept as integer values; for example, three selected instances
            // of two window types give a set of two integers. A failure reading one instance's
            // Symbol skips only that instance.
            if (initialSelectedElements != null && initialSelectedElements.Count > 0)
            {
                initialElementsTypeId = new HashSet<int>();
              
                foreach (Element item in initialSelectedElements)
                {
                    if (item is FamilyInstance)
                    {
                        try
                        {
                            FamilySymbol fs = (item as FamilyInstance).Symbol;
                            if (fs != null && fs.Id != null && initialElementsTypeId.Contains(fs.Id.IntegerValue) == false)
                            {
                                initialElementsTypeId.Add(fs.Id.IntegerValue);
                            }
                        }
                        catch
                        {
                        }
                    }

                }
            }

            // Both fields must be set before FillDataTable and fillTreeView, which read the
            // document through _uiApp; later rebuilds also reuse _catId.
            _catId = categoryId;
            _uiApp = uiApp;
            FillDataTable(categoryId);
            // fillTreeView already selects the root, which fills the image list once before the
            // selection below may move it.
            fillTreeView(categoryId);

            this._nodeSelected = false;
            // When nothing usable was selected, the root is selected and expanded. The condition
            // also covers a non-empty list whose instances gave no type ids.
            if (initialSelectedElements == null || (initialSelectedElements != null && initialSelectedElements.Count == 0) || (initialElementsTypeId == null || initialElementsTypeId.Count == 0))
            {
                SelectFirstNode();
            }
            else
            {
                // Walks every root. The first type node whose id is in the set becomes selected
                // and is expanded with its ancestors; the first root is used when no type matched.
                if (familyTree.Nodes.Count > 0)
                {
                    foreach (TreeNode rootNode in familyTree.Nodes)
                    {
                        SetExpandedNode(rootNode, initialElementsTypeId);
                    }
                    if (this._nodeSelected == false)
                    {
                        SelectFirstNode();
                    }
                }
            }
        }

        /// <summary>
        /// Assigning SelectedNode raises AfterSelect, so this also refills the image list with
        /// every type under the first root; on an empty tree it does nothing.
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
        /// Depth-first over the node and all its descendants. Each node whose TreeNodeTagInfo
        /// TypeId is in the set is expanded together with all its ancestors, and only the first one
        /// found while _nodeSelected is false is selected. Root nodes carry a null TypeId, so they
        /// are never matched themselves.
        /// </summary>
        private void SetExpandedNode(TreeNode node, HashSet<int> intialElementsTypeId)
        {
            if (node != null)
            {
                if (node.Tag != null)
                {
                    try
                    {
                        TreeNodeTagInfo tagInfo = node.Tag as TreeNodeTagInfo;

                        // Family nodes store the family id in the TypeId slot. Element ids are
                        // unique within a document, so a set of type ids matches only type nodes.
                        if (tagInfo != null && (tagInfo.TypeId != null && intialElementsTypeId.Contains(tagInfo.TypeId.IntegerValue) == true))
                        {
                            node.Expand();

                            if (_nodeSelected == false)
                            {
                                familyTree.SelectedNode = node;
                                _nodeSelected = true;
                            }
                        

                        // This parent walk sits inside the match block, so only matched nodes open
                        // their ancestors. For a type node it expands the family node, then the
                        // root, and stops when Parent becomes null.
                        if (node.Parent != null)
                        {
                            bool expandParent = true;
                            TreeNode ancestor = node.Parent;

                            while (expandParent)
                            {
                                ancestor.Expand();
                                ancestor = ancestor.Parent;

                                if (ancestor == null)
                                {
                                    expandParent = false;
                                }
                            }
                        }
                        }
                    }
                    catch
                    {
                    }
                }

                // Children are visited even when this node's tag check throws, since the try
                // covers only this node.
                foreach (TreeNode childNode in node.Nodes)
                {
                    SetExpandedNode(childNode, intialElementsTypeId);
                }
            }
        }

        /// <summary>
        /// Assembly mode: both flags are set first because fillTreeView reads changeImage and the
        /// list builders read assemblys. The assembly list is filled from window families before
        /// _dataTable gets one row per selected instance. fillTreeView then builds the tree from
        /// those rows, so the InstanceID column is available for the assembly preview lookup.
        /// </summary>
        public void Init(UIApplication uiApp, ElementId categoryId, List<int> selectedElementsIds, bool showAssembies)
        {
            changeImage = true;
            assemblys = true;

            InitDataTable();

            _catId = categoryId;
            _uiApp = uiApp;
            FillDataTableAssembliesForReplace(categoryId);
            FillDataTableAssemblies(categoryId, selectedElementsIds);
            fillTreeView(categoryId);
        }

        /// <summary>
        /// Category-set mode: each id in the set is used as a category id, and FillDataTable builds
        /// the tree and the rows together without the assembly preview swap. _catId keeps whatever
        /// an earlier category Init stored.
        /// </summary>
        public void Init(UIApplication uiApp, HashSet<ElementId> familiesHash)
        {
            InitDataTable();

            this.familyHash = familiesHash;
            _uiApp = uiApp;
            FillDataTable(familiesHash);
            // Unless SetReselectLeavesForWindowsCase turned it off, the node of a type used by a
            // selected FamilyInstance is selected and expanded. With an empty selection no node is
            // selected, because FillDataTable does not select one.
            if (this._reselectLeavesForWindowsCase)
            {
                ReselectLeavesForWindowsCase();
            }
        }

        /// <summary>
        /// The family type browser's call after it switched documents: this control lists the families of the
        /// active document, which is the one the browser shows unless another open document was chosen.
        /// </summary>
        public void Init(UIApplication uiApp, HashSet<ElementId> familiesHash, Document document)
        {
            Init(uiApp, familiesHash);
        }

        /// <summary>
        /// Here the set holds family or type ids, not category ids, and it is also stored as
        /// familyHash; fillTreeViewFiltered then walks the categories of its elements.
        /// </summary>
        public void Init(UIApplication uiApp, HashSet<ElementId> familiesHash, bool filteredFamilies)
        {
            // _uiApp and familyHash are assigned before SetFilteredFamilies, because it reads the
            // document through _uiApp. It also builds the filtered tree only when familyHash is
            // non-null and _catId is null.
            _uiApp = uiApp;
            this.familyHash = familiesHash;
            this.SetFilteredFamilies(familiesHash);
            ReselectLeavesForWindowsCase();
        }

        /// <summary>
        /// Rebuilds both tables and fills _dataTable from the family and type ids. The tree is then
        /// rebuilt from the rows for _catId when a category was stored, and otherwise straight from
        /// the ids. With neither a category nor familyHash, the old tree nodes stay in place even
        /// though the tables were replaced.
        /// </summary>
        public void SetFilteredFamilies(HashSet<ElementId> filteredFamilies)
        {
            InitDataTable();
            FillDataTableFromFamilyIdList(filteredFamilies);
            if (this._catId != null)
            {
                this.fillTreeView(_catId);
            }
            else
            {
                if (this.familyHash != null)
                {
                    familyTree.Nodes.Clear();
                    fillTreeViewFiltered(filteredFamilies);
                }
            }
        }
        /// <summary>
        /// A Family id adds one row per type of that family, a FamilySymbol id adds one row, and
        /// ids of other elements add nothing. A set holding both a family and one of its types adds
        /// that type twice. InstanceID stays DBNull in every row.
        /// </summary>
        private void FillDataTableFromFamilyIdList(HashSet<ElementId> filteredFamilies)
        {

            foreach (ElementId familyId in filteredFamilies)
            {
                Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, familyId);

                if (element is Family)
                {
                    Family family = element as Family;
                    foreach (FamilySymbol fs in family.Symbols)
                    {
                        DataRow newRow = DataTable.NewRow();
                        newRow["CategoryID"] = fs.Category.Id;
                        newRow["CategoryName"] = fs.Category.Name;
                        newRow["FamilyID"] = fs.Family.Id;
                        newRow["FamilyName"] = fs.Family.Name;
                        newRow["TypeID"] = fs.Id;
                        newRow["TypeName"] = fs.Name;
                        _dataTable.Rows.Add(newRow);
                    }
                }
                else if (element is FamilySymbol)
                {
                    FamilySymbol fs = element as FamilySymbol;
                    DataRow newRow = DataTable.NewRow();
                    newRow["CategoryID"] = fs.Category.Id;
                    newRow["CategoryName"] = fs.Category.Name;
                    newRow["FamilyID"] = fs.Family.Id;
                    newRow["FamilyName"] = fs.Family.Name;
                    newRow["TypeID"] = fs.Id;
                    newRow["TypeName"] = fs.Name;
                    _dataTable.Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Stores the flag that the tree builders read. Call it before Init, because trees already
        /// built keep their previews.
        /// </summary>
        public void changeTypeImagesWithAssemblies(bool value)
        {
            changeImage = value;
        }

        /// <summary>
        /// Builds one root for catId, with a family node per distinct FamilyName and a type node
        /// per row; each type is read from the document for its category name and preview. The root
        /// text comes from the first row's category and stays empty when the table has no rows, but
        /// the root is added either way.
        /// </summary>
        private void fillTreeView(ElementId catId)
        {
            // Each anonymous item holds the same row twice, so the grouping below yields DataRows
            // grouped by FamilyName and ordered by that name with the default string comparer.
            var elementsWithFamilyName = from myRow in _dataTable.AsEnumerable()
                                         select new { myRow, fs = myRow };

            var groups = elementsWithFamilyName.GroupBy(group => group.myRow.Field<string>("FamilyName"), group => group.fs).OrderBy(g => g.Key);

            familyTree.Nodes.Clear();
            bool isFirst = false;
            TreeNode typeRootNode = new TreeNode();
            typeRootNode.Tag = new TreeNodeTagInfo(catId, null, null);

            foreach (var group in groups)
            {
                TreeNode familyNode = new TreeNode(group.Key.ToString());
                FamilySymbol lastType = null;
                foreach (DataRow row in group)
                {
                    TreeNode typeNode = new TreeNode(row["TypeName"].ToString());

                    // DataTable column lookup by name is case-insensitive, so "TypeId" finds the
                    // TypeID column.
                    ElementId typeid = (ElementId)row["TypeId"];
                    Element elementType = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, typeid);
                    if (isFirst == false)
                    {
                        typeRootNode.Text = elementType.Category.Name;
                        isFirst = true;
                    }
                    FamilySymbol fs = elementType as FamilySymbol;
                    lastType = fs;
                    TreeNodeTagInfo tagInfo = null;
                    if (this.changeImage)
                    {
                        ElementId iid = null;
                        // Only the windows and doors categories look up an assembly through the
                        // type; for any other category iid stays null here.
                        if (catId.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            iid = GetAssemblyId(elementType);
                        }
                        else if(catId.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            iid = GetAssemblyId(elementType);
                        }

                        // When the type has no assembly, the instance stored in InstanceID is
                        // tried. Only the assembly Init fills that column, and the DBNull check
                        // keeps rows without it from failing the ElementId cast. Errors here are
                        // logged, and the type's own preview is used instead.
                        if(iid == null)
                        {
                            try
                            {
                                if (!(row["InstanceId"] is DBNull))
                                {
                                    ElementId elid = (ElementId)row["InstanceId"];
                                    if (elid != null)
                                    {
                                        Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, elid);
                                        iid = GetAssemblyId(element);
                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                DebugUtils.WriteLine(ex);
                            }
                        }
                        
                        // The assembly type's preview replaces the type's own. A null preview is
                        // stored as is and is replaced by a blank 128×128 bitmap only when the
                        // list is built.
                        if (iid != null)
                        {
                            Element elementAssemblyFamilySymbol = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, iid);
                            FamilySymbol fsAssembly = elementAssemblyFamilySymbol as FamilySymbol;
                            tagInfo = new TreeNodeTagInfo(catId, (ElementId)row["TypeId"], fsAssembly.GetPreviewImage(new Size(128, 128)));
                        }
                        else
                        {
                            tagInfo = new TreeNodeTagInfo(catId, (ElementId)row["TypeId"], fs.GetPreviewImage(new Size(128, 128)));

                        }
                    }
                    else
                    {
                        tagInfo = new TreeNodeTagInfo(catId, (ElementId)row["TypeId"], fs.GetPreviewImage(new Size(128, 128)));
                    }
                   

                    typeNode.Tag = tagInfo;
                    familyNode.Nodes.Add(typeNode);
                }
                // The family node's TypeId slot holds the family id, taken from the last type in
                // the group; that type always exists because groups are never empty.
                familyNode.Tag = new TreeNodeTagInfo(catId, lastType.Family.Id, null);

                typeRootNode.Nodes.Add(familyNode);
            }

            // Setting SelectedNode to null first makes the root assignment a change, so
            // AfterSelect fills the image list with every type in the tree. A root was just added,
            // so the count check always takes the first branch here.
            familyTree.Nodes.Add(typeRootNode);
            if (familyTree.Nodes.Count != 0)
            {
                familyTree.SelectedNode = null;
                familyTree.SelectedNode = familyTree.Nodes[0];
                this.ListViewImages.Refresh();
            }
           else
            {
                ListViewImages.Clear();
            }

        }

        /// <summary>
        /// Reads the parameter named by WindowsAssemblyName.AssemblyParameterName, from an instance
        /// and from its type, or twice from a type, and returns a single assembly type id. A value
        /// only on the type gives the type value, and a value only on the instance gives the
        /// instance value. Values on both give that value only when they are equal; any other case,
        /// including an element of another kind, gives null.
        /// </summary>
        public ElementId GetAssemblyId(Element window)
        {
            ElementId fromFamilySymbolId = null, fromFamilyInstanceId = null;
            if (window is FamilyInstance)
            {
                FamilyInstance fi = window as FamilyInstance;
                fromFamilyInstanceId = (ElementId)ParameterUtils.GetParameterValue(fi, FenveRex.Extentions.Forms.WindowsAssemblyName.AssemblyParameterName);
                fromFamilySymbolId = (ElementId)ParameterUtils.GetParameterValue(fi.Symbol, FenveRex.Extentions.Forms.WindowsAssemblyName.AssemblyParameterName);
            }
            else if (window is FamilySymbol)
            {
                fromFamilyInstanceId = (ElementId)ParameterUtils.GetParameterValue(window, FenveRex.Extentions.Forms.WindowsAssemblyName.AssemblyParameterName);
                fromFamilySymbolId = (ElementId)ParameterUtils.GetParameterValue((FamilySymbol)window, FenveRex.Extentions.Forms.WindowsAssemblyName.AssemblyParameterName);
            }
            // Example: a type value of 501 with no instance value gives 501, and type 501 with
            // instance 502 gives null. For a FamilySymbol both reads give the same value, so the
            // result is that value or null.
            if (fromFamilySymbolId != null && fromFamilyInstanceId == null)
            {
                return fromFamilySymbolId;
            }
            else
                if (fromFamilySymbolId == null && fromFamilyInstanceId != null)
                {
                    return fromFamilyInstanceId;
                }
                else
                    if (fromFamilySymbolId != null && fromFamilyInstanceId != null)
                    {
                        if (fromFamilySymbolId == fromFamilyInstanceId)
                        {
                            return fromFamilyInstanceId;
                        }
                        else
                        {
                            return null;
                        }

                    }
                    else
                        if (fromFamilySymbolId == null && fromFamilyInstanceId == null)
                        {
                            return null;
                        }

            return null;



        }

        /// <summary>
        /// Builds the tree from a set of family and type ids, with one root per category. Each pass
        /// of the outer loop handles one category and adds a family node with all its types for
        /// every family id of that category. As soon as a type id is met, all types in the set are
        /// grouped by category name and family name into roots added directly, and both loops end.
        /// </summary>
        private void fillTreeViewFiltered(HashSet<ElementId> filteredFamilies)
        {
            try
            {
                // This first grouping is not read below; only categoryFamilyGroups drives the tree.
                var groups =
                    filteredFamilies.Select(e => Tuple.Create(e, CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, e) as FamilySymbol))
                    .Where(a => a.Item2 != null)
                    .GroupBy(a => a.Item2.Category.Name, a => a.Item2)
                    .OrderBy(g => g.Key);

                // Groups the symbols in the set by category name, then within each category by
                // family name; this drives the branch taken when the set holds type ids.
                var categoryFamilyGroups =
                    filteredFamilies.Select(e => Tuple.Create(e, CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, e) as FamilySymbol))
                    .Where(a => a.Item2 != null)
                    .GroupBy(a => a.Item2.Category.Name, a => a.Item2)
                    .Select(g => Tuple.Create(g.Key, g.GroupBy(c => c.Family.Name, c => c)));

                // Set once the type-id branch has built its roots, so the outer loop stops after
                // the inner loop breaks.
                bool isFamilySymbol = false;
                // The outer loop runs over the distinct categories of the filtered elements, and a
                // family is placed under a root only when its category id equals the current
                // outer id.
                foreach (var cat in filteredFamilies
                    .Select(id => CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, id))
                    .Select(el => el is Family ? (el as Family).FamilyCategory.Id : (el is FamilySymbol ? el.Category.Id : null))
                    .Where(c => c != null)
                    .GroupBy(c => c.IntegerValue)
                    .Select(g => g.First()))
                {
                    // One root per outer category, created when the first family of that category
                    // is met, so a category with no family ids in the set adds no root.
                    TreeNode typeRootNode = null;
                    foreach (var elementItem in filteredFamilies)
                    {
                        Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, elementItem);

                        if (element is Family)
                        {
                            Family family = element as Family;

                            // Families of other categories are skipped here and handled on their
                            // own category's pass.
                            if (family.FamilyCategory.Id.IntegerValue == cat.IntegerValue)
                            {
                                if (typeRootNode == null)
                                {
                                    typeRootNode = new TreeNode(family.FamilyCategory.Name);
                                    typeRootNode.Tag = new TreeNodeTagInfo(cat, null, null);
                                }
                                TreeNode familyNode = new TreeNode(family.Name);


                                foreach (FamilySymbol fs in family.Symbols)
                                {
                                    TreeNode typeNode = new TreeNode(fs.Name);
                                    TreeNodeTagInfo tagInfo = null;
                                    if (changeImage)
                                    {
                                        ElementId iid = null;
                                        if (cat.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                        {
                                            iid = GetAssemblyId(fs);
                                        }
                                        else if (cat.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                        {
                                            iid = GetAssemblyId(fs);

                                        }

                                        if (iid != null)
                                        {
                                            Element elementAssemblyFamilySymbol = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, iid);
                                            FamilySymbol fsAssembly = elementAssemblyFamilySymbol as FamilySymbol;

                                            tagInfo = new TreeNodeTagInfo(cat, fs.Id, fsAssembly.GetPreviewImage(new Size(128, 128)));

                                        }
                                        else
                                        {
                                            tagInfo = new TreeNodeTagInfo(cat, fs.Id, fs.GetPreviewImage(new Size(128, 128)));

                                        }
                                    }
                                    else
                                    {
                                        tagInfo = new TreeNodeTagInfo(cat, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                                    }
                                    typeNode.Tag = tagInfo;
                                    familyNode.Nodes.Add(typeNode);
                                }
                                familyNode.Tag = new TreeNodeTagInfo(cat, family.Id, null);
                                typeRootNode.Nodes.Add(familyNode);
                            }
                        }
                        else if (element is FamilySymbol)
                        {
                            // Each category group yields one root, created from its first symbol
                            // and added only when at least one family node has types. typeRootNode
                            // is reset for each group so roots do not share nodes.
                            foreach (var item in categoryFamilyGroups)
                            {
                                typeRootNode = null;
                           
                                foreach (var group in item.Item2)
                                {
                                    TreeNode familyNode = null;

                                    FamilySymbol fs = null;
                                    foreach (FamilySymbol val in group)
                                    {
                                     
                                        if (typeRootNode == null)
                                        {
                                            typeRootNode = new TreeNode(val.Category.Name);
                                            typeRootNode.Tag = new TreeNodeTagInfo(val.Category.Id, null, null);
                                        }
                                        if (familyNode == null)
                                        {
                                            familyNode = new TreeNode(group.Key.ToString());

                                        }
                                        TreeNode typeNode = new TreeNode(val.Name);
                                        fs = val;

                                        TreeNodeTagInfo tagInfo = null;
                                        if (changeImage)
                                        {
                                            ElementId iid = null;
                                            if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                            {
                                                iid = GetAssemblyId(val);

                                            }
                                            else if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                            {
                                                iid = GetAssemblyId(val);

                                            }
                                            if (iid != null)
                                            {
                                                Element elementAssemblyFamilySymbol = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, iid);
                                                FamilySymbol fsAssembly = elementAssemblyFamilySymbol as FamilySymbol;
                                                tagInfo = new TreeNodeTagInfo(cat, val.Id, fsAssembly.GetPreviewImage(new Size(128, 128)));
                                            }
                                            else
                                            {
                                                tagInfo = new TreeNodeTagInfo(fs.Category.Id, val.Id, val.GetPreviewImage(new Size(128, 128)));

                                            }
                                        }
                                        else
                                        {
                                            tagInfo = new TreeNodeTagInfo(fs.Category.Id, val.Id, val.GetPreviewImage(new Size(128, 128)));
                                        }
                                        typeNode.Tag = tagInfo;
                                        familyNode.Nodes.Add(typeNode);
                                        // Reassigned for every type, so the tag ends up with the
                                        // family id of the group's last type.
                                        familyNode.Tag = new TreeNodeTagInfo(fs.Category.Id, val.Family.Id, null);
                                    }
                                    if (familyNode != null && familyNode.Nodes.Count > 0)
                                    {
                                        typeRootNode.Nodes.Add(familyNode);
                                    }

                                }
                                if (typeRootNode != null && typeRootNode.Nodes.Count > 0)
                                {
                                    familyTree.Nodes.Add(typeRootNode);
                                }

                            }
                            // The type-id branch has already added every root it needs, so the
                            // inner loop ends here and the flag ends the outer loop before
                            // typeRootNode is added again.
                            isFamilySymbol = true;
                      
                            break;
                        }

                    }
                    if (isFamilySymbol == true)
                    {
                        break;
                    }
                
                    
                    // Reached only in the family-id path; a category whose families produced a
                    // root gets it appended here.
                    if (typeRootNode != null)
                    {
                        familyTree.Nodes.Add(typeRootNode);
                    }
                }

                // Reselects the first root so AfterSelect repopulates the image list, or clears
                // the list when no root was built.
                if (familyTree.Nodes.Count != 0)
                {
                    familyTree.SelectedNode = null;
                    familyTree.SelectedNode = familyTree.Nodes[0];
                    ListViewImages.Refresh();
                }
                else
                {
                    ListViewImages.Clear();
                };

            }
            catch (Exception ex)
            {
                // Any failure is only logged. Roots already added stay in the tree, and the image
                // list keeps its previous items when the failure comes before the selection step.
                DebugUtils.WriteLine(ex);
            }
        }

        /// <summary>
        /// Appends, without clearing, one root per category id in familyHash, with family and type
        /// nodes taken from the category's element types; a category with no element types is
        /// skipped. Previews follow the same windows and doors assembly swap as fillTreeView.
        /// </summary>
        private void fillTreeView()
        {
            foreach (ElementId catgory in this.familyHash)
            {
                FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
                IList<Element> fsList = collector.OfCategoryId(catgory).WhereElementIsElementType().ToElements();
                if (fsList.Count == 0)
                {
                    continue;
                }
                // Types are sorted by category name, then type name, before grouping. GroupBy
                // keeps that order within each group, so type nodes come out alphabetical inside
                // each family, and OrderBy then sorts the families by name.
                var familyTypeNames = from fs in fsList
                                      let f = fs as FamilySymbol
                                      where f != null 
                                      orderby fs.Category.Name, fs.Name
                                      select f;

                var familyGroups = familyTypeNames.GroupBy(group => group.Family.Name, group => group).OrderBy(g => g.Key);
                // The root name is read from the first collected element type, which shares the
                // category even when it is not a FamilySymbol.
                TreeNode rootNode = new TreeNode(fsList[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(catgory, null, null);
                foreach (var familyGroup in familyGroups)
                {
                    TreeNode familyNode = new TreeNode(familyGroup.Key.ToString());
                    FamilySymbol elementSymbol = null;
                    foreach (FamilySymbol fs in familyGroup)
                    {
                        TreeNode type = new TreeNode(fs.Name);
                        elementSymbol = fs;
                        TreeNodeTagInfo tagInfo = null;
                        if (changeImage)
                        {
                            ElementId iid = null;
                            if (catgory.IntegerValue == (int)BuiltInCategory.OST_Windows)
                            {
                                iid = GetAssemblyId(fs);

                            }
                            else if (catgory.IntegerValue == (int)BuiltInCategory.OST_Doors)
                            {
                                iid = GetAssemblyId(fs);

                            }
                            if (iid != null)
                            {
                                Element elementAssemblyFamilySymbol = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, iid);
                                FamilySymbol fsAssembly = elementAssemblyFamilySymbol as FamilySymbol;
                                tagInfo = new TreeNodeTagInfo(catgory, fs.Id, fsAssembly.GetPreviewImage(new Size(128, 128)));
                            }
                            else
                            {
                                tagInfo = new TreeNodeTagInfo(catgory, fs.Id, fs.GetPreviewImage(new Size(128, 128)));

                            }
                        }
                        else
                        {
                            tagInfo = new TreeNodeTagInfo(catgory, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                        }
                        type.Tag = tagInfo;
                        familyNode.Nodes.Add(type);
                    }
                    // elementSymbol is the last type of a non-empty group, so its family id tags
                    // the family node.
                    familyNode.Tag = new TreeNodeTagInfo(catgory, elementSymbol.Family.Id, null);
                    rootNode.Nodes.Add(familyNode);
                }
                familyTree.Nodes.Add(rootNode);
            }
        }

        /// <summary>
        /// Adds one row per FamilySymbol in the category. Other element types of the category are
        /// skipped, and InstanceID stays DBNull.
        /// </summary>
        private void FillDataTable(ElementId categoryId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
            IList<Element> fsList = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
            foreach (Element element in fsList)
            {
                if (element is FamilySymbol)
                {
                    FamilySymbol fs = element as FamilySymbol;

                    DataRow newRow = DataTable.NewRow();
                    newRow["CategoryID"] = fs.Category.Id;
                    newRow["CategoryName"] = fs.Category.Name;
                    newRow["FamilyID"] = fs.Family.Id;
                    newRow["FamilyName"] = fs.Family.Name;
                    newRow["TypeID"] = fs.Id;
                    newRow["TypeName"] = fs.Name;
                    _dataTable.Rows.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Adds one row per selected instance, holding that instance's type. The host hands out a new
        /// Family object on each call, so instances of one family are keyed apart.
        /// </summary>
        private void FillDataTableAssemblies(ElementId categoryId, List<int> selectedElementsIds)
        {
            Dictionary<Family, string> finalWindowElements = new Dictionary<Family, string>();
            Dictionary<string, Family> windowElements = new Dictionary<string, Family>();
            List<Family> familyDoors = new List<Family>();
            List<string> familyDoorsNames = new List<string>();
            List<FamilyInstance> familyInstances = new List<FamilyInstance>();
            // Each id is read as a FamilyInstance, and its type's family and name are recorded;
            // familyInstances keeps the instances in the same order the dictionary entries were
            // added.
            foreach (int item in selectedElementsIds)
            {
                Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, item);
                FamilyInstance fi = element as FamilyInstance;
                familyInstances.Add(fi);
                familyDoorsNames.Add(fi.Symbol.Name);
                familyDoors.Add(fi.Symbol.Family);
                finalWindowElements.Add(fi.Symbol.Family, fi.Symbol.Name);
            }

            int index = 0;
            foreach (KeyValuePair<Family, string> windowFamily in finalWindowElements)
            {
                // The n-th dictionary entry is paired with the n-th selected instance, which
                // relies on the dictionary returning entries in the order they were added.
                FamilyInstance fi = familyInstances[index];
                index++;
                // Searches the family's types for the one whose name equals the instance's type
                // name. Only the first match adds a row, with InstanceID set so that fillTreeView
                // can try the instance's assembly.
                foreach (FamilySymbol item in windowFamily.Key.Symbols)
                {
                    if (item.Name == windowFamily.Value)
                    {
                        DataRow newRow = DataTable.NewRow();
                        newRow["CategoryID"] = item.Category.Id;
                        newRow["CategoryName"] = item.Category.Name;
                        newRow["FamilyID"] = windowFamily.Key.Id;
                        newRow["FamilyName"] = windowFamily.Key.Name;
                        newRow["TypeID"] = item.Id;
                        newRow["TypeName"] = item.Name;
                        newRow["InstanceID"] = fi.Id;
                        _dataTable.Rows.Add(newRow);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills _dataTableAssemblies, imageListAssemblies and assemblyListView with every type of
        /// each window family whose name contains the assembly name constant. The windows and doors
        /// categories use the same constant, and the collector reads the windows category whatever
        /// categoryId is.
        /// </summary>
        private void FillDataTableAssembliesForReplace(ElementId categoryId)
        {

            string windowsAssemblyPrefix = "";

            if (categoryId.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                windowsAssemblyPrefix = FenveRex.Extentions.Forms.WindowsAssemblyName.AssemblyNameConst;
            }
            else if (categoryId.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                windowsAssemblyPrefix = FenveRex.Extentions.Forms.WindowsAssemblyName.AssemblyNameConst;
            }
     
            FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
            // No element-type filter is applied, so both instances and types of the windows
            // category are collected, and a family is found from either.
            IList<Element> windowList = collector.OfCategory(BuiltInCategory.OST_Windows).ToElements();


            Dictionary<ElementId, Family> windows = new Dictionary<ElementId, Family>();
            foreach (Element item in windowList)
            {
                if (item is FamilyInstance)
                {
                    FamilyInstance fi = item as FamilyInstance;
                    if (isPrefixInStartOfFamilyName(fi.Symbol.Family.Name, windowsAssemblyPrefix))
                    {
                        // Families are de-duplicated by id, so a family with many placed instances
                        // adds its types only once.
                        if (windows.Keys.Contains(fi.Symbol.Family.Id) == false)
                        {
                             windows.Add(fi.Symbol.Family.Id, fi.Symbol.Family);

                        }
                    }
                }
                else if (item is FamilySymbol)
                {
                    FamilySymbol fs = item as FamilySymbol;
                    if (isPrefixInStartOfFamilyName(fs.Family.Name, windowsAssemblyPrefix))
                    {
                        if (windows.Keys.Contains(fs.Family.Id) == false)
                        {
                            windows.Add(fs.Family.Id, fs.Family);
                           
                        }
                    }
                }
            }



            foreach (KeyValuePair<ElementId, Family> windowFamily in windows)
            {
                foreach (FamilySymbol windowType in windowFamily.Value.Symbols)
                {
                
                    // Each type adds one table row and one list item, in the same order.
                    DataRow newRow = _dataTableAssemblies.NewRow();
                    newRow["CategoryID"] = windowType.Category.Id;
                    newRow["CategoryName"] = windowType.Category.Name;
                    newRow["FamilyID"] = windowFamily.Key;
                    newRow["FamilyName"] = windowFamily.Value.Name;
                    newRow["TypeID"] = windowType.Id;
                    newRow["TypeName"] = windowType.Name;
                    _dataTableAssemblies.Rows.Add(newRow);
                    ListViewItem lvi = new ListViewItem();         
                    // A type without a preview gets a blank 128×128 bitmap, so every item's
                    // ImageKey resolves to an image of the list's size.
                    Bitmap bmp = windowType.GetPreviewImage(new Size(128, 128));
                    if (bmp == null)
                        bmp = new Bitmap(128, 128);
                    // The image key is the type id's integer as text; for example, type id 4321
                    // gives "4321", and the item's ImageKey uses the same string to find it.
                    imageListAssemblies.Images.Add(windowType.Id.IntegerValue.ToString(), bmp);
                    Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, windowType.Id);
                    var windowSymbol = element as FamilySymbol;
                    // The item text is the type's SYMBOL_NAME_PARAM value. Its Tag is the type's
                    // ElementId, which handlers attached through
                    // selectedItemAssemblyChangedCallBack can read.
                    lvi.Text = (string)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(windowSymbol, BuiltInParameter.SYMBOL_NAME_PARAM);
                    lvi.ImageKey = windowType.Id.IntegerValue.ToString();
                    lvi.Tag = windowType.Id;
                    this.assemblyListView.Items.Add(lvi);

                }
            }
            assemblyListView.Refresh();
        }

        /// <summary>
        /// Replaces the assembly table, images and list items with the types of the given family
        /// and type ids. A Family id adds all its types, a FamilySymbol id adds that type, and
        /// other ids add nothing. The three clears run first, so repeated calls do not pile up
        /// items.
        /// </summary>
        public void FillDataTableAssembliesForReplaceFiltered(HashSet<ElementId> filteredFamilies)
        {
            NordeMex.ElementUtils.DocumentUtils.GetAllDocuments(_uiApp.ActiveUIDocument.Document);

            FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
            IList<Element> fsList = collector.OfCategory(BuiltInCategory.OST_Windows).ToElements();

            // DataTable.Clear removes only rows; the columns created by InitDataTable remain.
            this._dataTableAssemblies.Clear();
            this.imageListAssemblies.Images.Clear();
            // ListView.Clear removes any columns as well as the items.
            this.assemblyListView.Clear();


            foreach (ElementId familyId in filteredFamilies)
            {
                Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, familyId);

                if (element is Family)
                {
                    Family family = element as Family;
                    foreach (FamilySymbol fs in family.Symbols)
                    {
                        DataRow newRow = _dataTableAssemblies.NewRow();
                        newRow["CategoryID"] = fs.Category.Id;
                        newRow["CategoryName"] = fs.Category.Name;
                        newRow["FamilyID"] = family.Id;
                        newRow["FamilyName"] = family.Name;
                        newRow["TypeID"] = fs.Id;
                        newRow["TypeName"] = fs.Name;
                        _dataTableAssemblies.Rows.Add(newRow);
                        ListViewItem lvi = new ListViewItem();
                        Bitmap bmp = fs.GetPreviewImage(new Size(128, 128));
                        if (bmp == null)
                            bmp = new Bitmap(128, 128);
                        imageListAssemblies.Images.Add(fs.Id.IntegerValue.ToString(), bmp);
                        lvi.Text = (string)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM);
                        lvi.ImageKey = fs.Id.IntegerValue.ToString();
                        lvi.Tag = fs.Id;
                        this.assemblyListView.Items.Add(lvi);
                    }

                }
                else if (element is FamilySymbol)
                {
                    FamilySymbol fs = element as FamilySymbol;
                    DataRow newRow = _dataTableAssemblies.NewRow();
                    newRow["CategoryID"] = fs.Category.Id;
                    newRow["CategoryName"] = fs.Category.Name;
                    newRow["FamilyID"] = fs.Family.Id;
                    newRow["FamilyName"] = fs.Family.Name;
                    newRow["TypeID"] = fs.Id;
                    newRow["TypeName"] = fs.Name;
                    _dataTableAssemblies.Rows.Add(newRow);
                    ListViewItem lvi = new ListViewItem();
                    Bitmap bmp = fs.GetPreviewImage(new Size(128, 128));
                    if (bmp == null)
                        bmp = new Bitmap(128, 128);
                    imageListAssemblies.Images.Add(fs.Id.IntegerValue.ToString(), bmp);
                    lvi.Text = (string)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM);
                    lvi.ImageKey = fs.Id.IntegerValue.ToString();
                    lvi.Tag = fs.Id;
                    this.assemblyListView.Items.Add(lvi);
                }

            }
            assemblyListView.Refresh();
        }




        /// <summary>
        /// Returns true when prefix occurs anywhere in name, not only at its start, using a
        /// case-sensitive ordinal search; for example, name "DoorAssembly" with prefix "Assembly"
        /// gives true.
        /// </summary>
        public bool isPrefixInStartOfFamilyName(string name, string prefix)
        {
            return name.Contains(prefix);
        }

        /// <summary>
        /// Treats each id as a category id and clears the tree. For each category with element
        /// types, it appends a root with family and type nodes and adds one row per FamilySymbol to
        /// _dataTable. Previews are used as they are, with no assembly swap, and no node is
        /// selected.
        /// </summary>
        private void FillDataTable(HashSet<ElementId> familiesHash)
        {
            familyTree.Nodes.Clear();
            foreach (ElementId catgory in familiesHash)
            {
                FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
                IList<Element> fsList = collector.OfCategoryId(catgory).WhereElementIsElementType().ToElements();
                if (fsList.Count == 0)
                {
                    continue;
                }
                var familyTypeNames = from fs in fsList
                                      let f = fs as FamilySymbol
                                      where f != null
                                      orderby fs.Category.Name, fs.Name
                                      select f;

                var familyGroups = familyTypeNames.GroupBy(group => group.Family.Name, group => group).OrderBy(g => g.Key);
                TreeNode rootNode = new TreeNode(fsList[0].Category.Name);
                rootNode.Tag = new TreeNodeTagInfo(catgory, null, null);

                foreach (var familyGroup in familyGroups)
                {
                    TreeNode familyNode = new TreeNode(familyGroup.Key.ToString());
                    FamilySymbol elementSymbol = null;
                    foreach (FamilySymbol fs in familyGroup)
                    {
                        TreeNode type = new TreeNode(fs.Name);
                        elementSymbol = fs;
                        TreeNodeTagInfo tagInfo = new TreeNodeTagInfo(catgory, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                        type.Tag = tagInfo;
                        familyNode.Nodes.Add(type);
                    }
                    familyNode.Tag = new TreeNodeTagInfo(catgory, elementSymbol.Family.Id, null);
                    rootNode.Nodes.Add(familyNode);
                }
                familyTree.Nodes.Add(rootNode);

                // fsList is iterated again, so the table gets the same FamilySymbols as the tree,
                // in collector order.
                foreach (Element fs in fsList)
                {
                    if (fs is FamilySymbol)
                    {
                        FamilySymbol familySymbol = fs as FamilySymbol;
                        DataRow newRow = DataTable.NewRow();
                        newRow["CategoryID"] = familySymbol.Category.Id;
                        newRow["CategoryName"] = familySymbol.Category.Name;
                        newRow["FamilyID"] = familySymbol.Family.Id;
                        newRow["FamilyName"] = familySymbol.Family.Name;
                        newRow["TypeID"] = familySymbol.Id;
                        newRow["TypeName"] = familySymbol.Name;
                        _dataTable.Rows.Add(newRow);
                    }
                }
            }
        }

        #endregion

        #region skylight
        /// <summary>
        /// A one-way switch: nothing in the class sets fsTag back to true, and it affects only
        /// lists built after the call.
        /// </summary>
        public void FamilyInstanceTag()
        {
            fsTag = false;
        }

        /// <summary>
        /// Replaces both tables rather than clearing them, so earlier rows are dropped and any
        /// reference obtained through DataTable keeps the old table. The id columns are typed
        /// ElementId, so they accept only ElementId values or DBNull.
        /// </summary>
        private void InitDataTable()
        {
            _dataTable = new DataTable("Elements");
            _dataTable.Columns.Add("CategoryID", typeof(ElementId));
            _dataTable.Columns.Add("CategoryName", typeof(string));
            _dataTable.Columns.Add("FamilyID", typeof(ElementId));
            _dataTable.Columns.Add("FamilyName", typeof(string));
            _dataTable.Columns.Add("TypeID", typeof(ElementId));
            _dataTable.Columns.Add("TypeName", typeof(string));
            _dataTable.Columns.Add("InstanceID", typeof(ElementId));

            ////assembly
            _dataTableAssemblies = new DataTable("Elements");
            _dataTableAssemblies.Columns.Add("CategoryID", typeof(ElementId));
            _dataTableAssemblies.Columns.Add("CategoryName", typeof(string));
            _dataTableAssemblies.Columns.Add("FamilyID", typeof(ElementId));
            _dataTableAssemblies.Columns.Add("FamilyName", typeof(string));
            _dataTableAssemblies.Columns.Add("TypeID", typeof(ElementId));
            _dataTableAssemblies.Columns.Add("TypeName", typeof(string));
        }

        /// <summary>
        /// Exclude families having the given system family parameter value
        /// </summary>
        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId catId,
                                                                BuiltInParameter parameter,
                                                                StorageType st,
                                                                object parameterValue)
        {
            // Looks up each family once, through the first row of its FamilyName group, and reads
            // the parameter from the Family element. When the value equals parameterValue, the
            // family's rows are removed.
            var elementsWithFamilyName =
                _dataTable.
                    AsEnumerable().
                    Select(myRow => new { myRow, fs = myRow });
            // GroupBy and OrderBy buffer all rows on the first iteration, so removing a family's
            // rows inside the loop does not disturb the groups still to come.
            var groups = elementsWithFamilyName.GroupBy(group => group.myRow.Field<string>("FamilyName"), group => group.fs).OrderBy(g => g.Key);

            foreach (var group in groups)
            {
                Family family = null;
                foreach (DataRow row in group)
                {
                    ElementId typeid = (ElementId)row["TypeId"];
                    Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, typeid);
                    FamilySymbol fs = element as FamilySymbol;
                    family = fs.Family;
                    break;
                }
                if (family == null)
                {
                    continue;
                }
                // parameterValue must be boxed as exactly the type that st names (int, double or
                // string); unboxing it as another type, such as a boxed long for Integer, throws
                // InvalidCastException. Inside this switch, continue moves on to the next family
                // and break leaves only the switch; any other storage type keeps the family.
                switch (st)
                {
                    case StorageType.Integer:
                        int i = (int)ParameterUtils.GetParameterValue(family, parameter);
                        // Example: with parameterValue 1, a family whose value is 1 is removed and
                        // one whose value is 0 is kept.
                        if (i != (int)parameterValue)
                        {
                            continue;
                        }
                        // Each removal rebuilds the whole tree through fillTreeView(_catId).
                        removeFamilyFormDataTable(family);
                        break;
                    case StorageType.Double:
                        double d = (double)ParameterUtils.GetParameterValue(family, parameter);
                        if (d != (double)parameterValue)
                        {
                            continue;
                        }
                        removeFamilyFormDataTable(family);
                        break;
                    case StorageType.String:
                        string s = (string)ParameterUtils.GetParameterValue(family, parameter);
                        if (s != (string)parameterValue)
                        {
                            continue;
                        }
                        removeFamilyFormDataTable(family);
                        break;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Only show those families having a system family parameter value
        /// </summary>
        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId catId,
                                                                  BuiltInParameter parameter,
                                                                  StorageType st,
                                                                  object parameterValue)
        {
            // The reverse of the exclude filter: a family is kept when its parameter value equals
            // parameterValue and removed otherwise, with the same boxing rule for parameterValue.
            // Afterwards the tree selection moves to the types of the selected instances.
            var elementsWithFamilyName =
                _dataTable.
                    AsEnumerable().
                    Select(myRow => new { myRow, fs = myRow });
            var groups = elementsWithFamilyName.GroupBy(group => group.myRow.Field<string>("FamilyName"), group => group.fs).OrderBy(g => g.Key);

            foreach (var group in groups)
            {
                Family family = null;
                foreach (DataRow row in group)
                {
                    ElementId typeid = (ElementId)row["TypeId"];
                    Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, typeid);
                    FamilySymbol fs = element as FamilySymbol;
                    family = fs.Family;
                    break;
                }
                if (family == null)
                {
                    continue;
                }
                switch (st)
                {
                    case StorageType.Integer:
                        int i = (int)ParameterUtils.GetParameterValue(family, parameter);
                        // Example: with parameterValue 1, a family whose value is 0 is removed and
                        // one whose value is 1 is kept.
                        if (i == (int)parameterValue)
                        {
                            continue;
                        }
                        removeFamilyFormDataTable(family);
                        break;
                    case StorageType.Double:
                        double d = (double)ParameterUtils.GetParameterValue(family, parameter);
                        if (d == (double)parameterValue)
                        {
                            continue;
                        }
                        removeFamilyFormDataTable(family);
                        break;
                    case StorageType.String:
                        string s = (string)ParameterUtils.GetParameterValue(family, parameter);
                        if (s == (string)parameterValue)
                        {
                            continue;
                        }
                        removeFamilyFormDataTable(family);
                        break;
                    default:
                        continue;
                }
            }
            ReselectLeavesForWindowsCase();
        }

        /// <summary>
        /// Moves the tree selection to the first type node used by a FamilyInstance in the active
        /// document's selection, expanding every matching node and its ancestors, and falls back to
        /// the first root. With an empty selection the current tree selection is left as it is, and
        /// any exception is swallowed.
        /// </summary>
        private void ReselectLeavesForWindowsCase()
        {
            try
            {
                HashSet<int> initialElementsTypeId = null;
                List<Element> initialSelectedElements = null;

                initialSelectedElements = GetElementsFromSelection(initialSelectedElements);

                if (initialSelectedElements != null && initialSelectedElements.Count > 0)
                {
                    initialElementsTypeId = GetElementsTypeIds(initialElementsTypeId, initialSelectedElements);

                    if (familyTree.Nodes.Count > 0)
                    {
                        if (initialElementsTypeId != null && initialElementsTypeId.Count > 0)
                        {
                            // Reset before the walk so the first match is selected even if an
                            // earlier walk already selected a node.
                            _nodeSelected = false;
                            foreach (TreeNode rootNode in familyTree.Nodes)
                            {
                                SetExpandedNode(rootNode, initialElementsTypeId);
                            }

                            if (this._nodeSelected == false)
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
        /// The incoming set argument is replaced, so only the returned value counts. It holds each
        /// selected instance's type id once, as an integer, and is null only if the loop itself
        /// throws.
        /// </summary>
        private static HashSet<int> GetElementsTypeIds(HashSet<int> initialElementsTypeId, List<Element> initialSelectedElements)
        {
            try
            {
                initialElementsTypeId = new HashSet<int>();

                foreach (Element item in initialSelectedElements)
                {
                    if (item is FamilyInstance)
                    {
                        try
                        {
                            FamilySymbol fs = (item as FamilyInstance).Symbol;
                            if (fs != null && fs.Id != null && initialElementsTypeId.Contains(fs.Id.IntegerValue) == false)
                            {
                                initialElementsTypeId.Add(fs.Id.IntegerValue);
                            }
                        }
                        catch
                        {
                        }
                    }

                }

                return initialElementsTypeId;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a new list of the FamilyInstance elements in the active selection, the argument
        /// unchanged when nothing is selected, or null on any exception.
        /// </summary>
        private List<Element> GetElementsFromSelection(List<Element> initialSelectedElements)
        {
            try
            {
                if (_uiApp != null && _uiApp != null && _uiApp.ActiveUIDocument != null && _uiApp.ActiveUIDocument.Selection != null
                                    && _uiApp.ActiveUIDocument.Selection.Elements != null && _uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    initialSelectedElements = new List<Element>();
                    foreach (Autodesk.Revit.DB.Element element in _uiApp.ActiveUIDocument.Selection.Elements)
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
        /// Rows are gathered first and deleted afterwards, because Delete can remove an Added row
        /// from Rows at once, which would change the collection being enumerated. The AcceptChanges
        /// inside the loop turns the added rows to Unchanged, so Delete only marks them Deleted,
        /// and the final AcceptChanges removes them. The tree is then rebuilt from the remaining
        /// rows for _catId.
        /// </summary>
        private void removeFamilyFormDataTable(Family fam)
        {
            List<DataRow> familyList = new List<DataRow>();
            foreach (DataRow item in _dataTable.Rows)
            {
                if ((ElementId)item["FamilyId"] == fam.Id)
                {
                    familyList.Add(item);
                    this._dataTable.AcceptChanges();
                }
            }
            foreach (DataRow item in familyList)
            {
                item.Delete();
            }
            this._dataTable.AcceptChanges();
            fillTreeView(_catId);
        }

        /// <summary>
        /// Lists each window family once when its Family-level FUNCTION_PARAM value is 4. The value
        /// is read from the Family, so the first type of a group decides and the inner loop stops
        /// there.
        /// </summary>
        private List<Family> getSkylightFamilies()
        {
            FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
            IList<Element> fsList = collector.OfCategory(BuiltInCategory.OST_Windows).WhereElementIsElementType().ToElements();
            var familyTypeNames = from fs in fsList
                                  let f = fs as FamilySymbol
                                  where f != null
                                  orderby fs.Category.Name, fs.Name
                                  select f;
            var filteredFamilies = familyTypeNames.GroupBy(fsp => fsp.Family.Name).OrderBy(g => g.Key);
            List<Family> skylightFamilies = new List<Family>();
            foreach (var groupFamily in filteredFamilies)
            {
                foreach (FamilySymbol fs in groupFamily)
                {
                    int functionParameterValue = (int)ParameterUtils.GetParameterValue(fs.Family, BuiltInParameter.FUNCTION_PARAM);
                    if (functionParameterValue == 4)
                    {
                        skylightFamilies.Add(fs.Family);
                        break;
                    }
                }
            }
            return skylightFamilies;
        }

        /// <summary>
        /// The id is passed to OfCategoryId, so it is used as a category id. Only families whose
        /// Family-level FUNCTION_PARAM equals 4 get nodes, each with all its types. The root is
        /// appended, without clearing the tree, only when at least one family qualified.
        /// </summary>
        private void FillWithOneFamily(ElementId familyId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
            IList<Element> fsList = collector.OfCategoryId(familyId).WhereElementIsElementType().ToElements();
            if (fsList.Count == 0)
            {
                return;
            }
            var familyTypeNames = from fs in fsList
                                  let f = fs as FamilySymbol
                                  where f != null
                                  orderby fs.Category.Name, fs.Name
                                  select f;
            var filteredFamilies = familyTypeNames.GroupBy(fsp => fsp.Family.Name).OrderBy(g => g.Key);
            TreeNode rootNode = new TreeNode(fsList[0].Category.Name);
            rootNode.Tag = new TreeNodeTagInfo(familyId, null, null);
            List<Family> skylightFamilies = new List<Family>();
            foreach (var groupFamily in filteredFamilies)
            {
                foreach (FamilySymbol fs in groupFamily)
                {
                    int functionParameterValue = (int)ParameterUtils.GetParameterValue(fs.Family, BuiltInParameter.FUNCTION_PARAM);
                    if (functionParameterValue == 4)
                    {
                        skylightFamilies.Add(fs.Family);
                        break;
                    }
                }
            }
            if (skylightFamilies.Count != 0)
            {
                foreach (Family family in skylightFamilies)
                {
                    TreeNode category = new TreeNode(family.Name);
                    foreach (FamilySymbol fs in family.Symbols)
                    {
                        TreeNode type = new TreeNode(fs.Name);
                        // Type tags here carry the family id in the category slot, and family tags
                        // carry a null category. The list builders read only TypeId and
                        // PreviewImage from type tags, so selecting these nodes still fills the
                        // list.
                        TreeNodeTagInfo tagInfo = new TreeNodeTagInfo(family.Id, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                        type.Tag = tagInfo;
                        category.Nodes.Add(type);
                    }
                    category.Tag = new TreeNodeTagInfo(null, family.Id, null);
                    rootNode.Nodes.Add(category);
                }
                familyTree.Nodes.Add(rootNode);
            }
        }

        /// <summary>
        /// Appends a root for the category with every family except those whose Family-level
        /// FUNCTION_PARAM is 4. The value comes from the Family, so the first type already decides
        /// and an excluded family never gets type nodes. The root is added even when every family
        /// was excluded.
        /// </summary>
        public void excludingSkylights(ElementId categoryId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
            IList<Element> fsList = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
            if (fsList.Count == 0)
            {
                return;
            }

            var familyTypeNames = from fs in fsList
                                  let f = fs as FamilySymbol
                                  where f != null
                                  orderby fs.Category.Name, fs.Name
                                  select f;
            var filteredFamilies = familyTypeNames.GroupBy(fsp => fsp.Family.Name).OrderBy(g => g.Key);

            TreeNode rootNode = new TreeNode(fsList[0].Category.Name);
            rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);

            foreach (var groupFamily in filteredFamilies)
            {
                TreeNode family = new TreeNode(groupFamily.Key.ToString());
                bool isSkylightFamily = false;
                FamilySymbol lastType = null;
                foreach (FamilySymbol fs in groupFamily)
                {
                    int functionParameterValue = (int)ParameterUtils.GetParameterValue(fs.Family, BuiltInParameter.FUNCTION_PARAM);
                    if (functionParameterValue == 4)
                    {
                        isSkylightFamily = true;
                        break;
                    }

                    TreeNode type = new TreeNode(fs.Name);
                    lastType = fs;
                    TreeNodeTagInfo tagInfo = new TreeNodeTagInfo(categoryId, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                    type.Tag = tagInfo;
                    family.Nodes.Add(type);
                }
                if (isSkylightFamily == false)
                {
                    family.Tag = new TreeNodeTagInfo(categoryId, lastType.Family.Id, null);
                    rootNode.Nodes.Add(family);
                }

            }
            familyTree.Nodes.Add(rootNode);
        }

        /// <summary>
        /// With showAll, builds one root for each category from FillCategories that has element
        /// types; otherwise builds one root for categoryId. Roots are appended without clearing the
        /// tree, previews are the types' own, and no node is selected.
        /// </summary>
        public void FillWithFamilies(ElementId categoryId, bool showAll)
        {
            if (showAll)
            {
                HashSet<ElementId> eIDs = new HashSet<ElementId>();
                // FillCategories assigns a new set through ref, so the set created just above is
                // replaced.
                FillCategories(_uiApp.ActiveUIDocument.Document, ref eIDs);

                foreach (var item in eIDs)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(this._uiApp.ActiveUIDocument.Document);
                    IList<Element> fsList = collector.OfCategoryId(item).WhereElementIsElementType().ToElements();
                    if (fsList.Count == 0)
                    {
                        continue;
                    }
                    var familyTypeNames = from fs in fsList
                                          let f = fs as FamilySymbol
                                          where f != null
                                          orderby fs.Category.Name, fs.Name
                                          select f;

                    var familyGroups = familyTypeNames.GroupBy(group => group.Family.Name, group => group).OrderBy(g => g.Key);
                    TreeNode rootNode = new TreeNode(fsList[0].Category.Name);

                    rootNode.Tag = new TreeNodeTagInfo(item, null, null);
                    foreach (var familyGroup in familyGroups)
                    {
                        TreeNode familyNode = new TreeNode(familyGroup.Key.ToString());
                        FamilySymbol elementSymbol = null;
                        foreach (FamilySymbol fs in familyGroup)
                        {
                            TreeNode type = new TreeNode(fs.Name);
                            elementSymbol = fs;
                            TreeNodeTagInfo tagInfo = new TreeNodeTagInfo(item, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                            type.Tag = tagInfo;
                            familyNode.Nodes.Add(type);
                        }
                        familyNode.Tag = new TreeNodeTagInfo(item, elementSymbol.Family.Id, null);
                        rootNode.Nodes.Add(familyNode);
                    }
                    this.familyTree.Nodes.Add(rootNode);
                }
            }
            else
            {
                FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
                IList<Element> fsList = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
                if (fsList.Count == 0)
                {
                    return;
                }
                var familyTypeNames = from fs in fsList
                                      let f = fs as FamilySymbol
                                      where f != null
                                      orderby fs.Category.Name, fs.Name
                                      select f;

                var familyGroups = familyTypeNames.GroupBy(group => group.Family.Name, group => group).OrderBy(g => g.Key);
                TreeNode rootNode = new TreeNode(fsList[0].Category.Name);

                rootNode.Tag = new TreeNodeTagInfo(categoryId, null, null);
                foreach (var familyGroup in familyGroups)
                {
                    TreeNode familyNode = new TreeNode(familyGroup.Key.ToString());
                    FamilySymbol elementSymbol = null;
                    foreach (FamilySymbol fs in familyGroup)
                    {
                        TreeNode type = new TreeNode(fs.Name);
                        elementSymbol = fs;
                        TreeNodeTagInfo tagInfo = new TreeNodeTagInfo(categoryId, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                        type.Tag = tagInfo;
                        familyNode.Nodes.Add(type);
                    }
                    familyNode.Tag = new TreeNodeTagInfo(categoryId, elementSymbol.Family.Id, null);
                    rootNode.Nodes.Add(familyNode);
                }
                this.familyTree.Nodes.Add(rootNode);
            }
        }
        #endregion

        #region treeEvents
        /// <summary>
        /// Rebuilds the image list for the selected node according to its depth: a root lists every
        /// type under all its families, a family node lists its types, and a type node lists
        /// itself. A node whose Tag is null changes nothing; a Tag of any other type makes the cast
        /// throw.
        /// </summary>
        private void familyTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNodeTagInfo tagInfo = (TreeNodeTagInfo)e.Node.Tag;
            if (tagInfo == null)
                return;
            // Cleared first because items find their pictures by ImageKey in this list; otherwise
            // the previous node's images would remain under the same keys.
            this.ImageListImagesLarge.Images.Clear();

            if (e.Node.Level == 0)
            {
                this.ListViewImages.Clear();
                this.ListViewImages.Scrollable = true;
                addCategoryImagesToListView(tagInfo.CategoryId, e.Node);
                this.ListViewImages.Refresh();
            }
            if (e.Node.Level == 1)
            {
                this.ListViewImages.Clear();
                addTypeImagesToListView(tagInfo.TypeId, e.Node);
            }
            if (e.Node.Level == 2)
            {
                this.ListViewImages.Clear();
                addCTypeImagesToListView(tagInfo.TypeId);
            }


        }
        /// <summary>
        /// Walks two levels below the root, family nodes and then type nodes, and adds one item per
        /// type tag. A null preview is replaced by a blank 128×128 bitmap written back into the
        /// tag, so later selections reuse it. Selecting the first item raises SelectedIndexChanged,
        /// which reaches handlers added through selectedItemChangedCallBack.
        /// </summary>
        private void addCategoryImagesToListView(ElementId catId,
         TreeNode rootNode)
        {
            List<ListViewItem> images = new List<ListViewItem>();
            foreach (TreeNode node in rootNode.Nodes)
            {
                foreach (TreeNode cnode in node.Nodes)
                {
                    TreeNodeTagInfo tagInfo = (TreeNodeTagInfo)cnode.Tag;
                    if (tagInfo.PreviewImage == null)
                        tagInfo.PreviewImage = new Bitmap(128, 128);

                    ListViewItem lvi = new ListViewItem();
                    ImageListImagesLarge.Images.Add(tagInfo.TypeId.IntegerValue.ToString(), tagInfo.PreviewImage);
                    Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, tagInfo.TypeId);
                    FamilySymbol fs = element as FamilySymbol;


                    lvi.Text = (string)ParameterUtils.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM);
                    if (this.assemblys)
                    {
                        // Example: a type named T1 that getWxH renders as 1200x1000, with an
                        // assembly family A rendered as 1300x1100, gets the text "T1 / 1200x1000",
                        // then a line break and "A : 1300x1100".
                        string assemblyWxH = " / " + getWxH(fs);

                        lvi.Text += assemblyWxH;
                        ElementId assemblyId = this.GetAssemblyId(fs);
                        if (assemblyId != null)
                        {
                            Element assemblyElement = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, assemblyId);
                            FamilySymbol assemblySymbol = assemblyElement as FamilySymbol;

                            lvi.Text += "\n" + assemblySymbol.Family.Name + " : " + this.getWxH(assemblySymbol);
                        }


                    }
                    lvi.ImageKey = tagInfo.TypeId.IntegerValue.ToString();
                    // With fsTag true, the Tag is the node's TypeId; otherwise it is the Id of the
                    // element looked up from that same id.
                    if (this.fsTag)
                    {
                        lvi.Tag = tagInfo.TypeId;
                    }
                    else
                    {
                        lvi.Tag = element.Id;
                    }
                    images.Add(lvi);
                }
            }
            if (images != null)
            {
                ListViewImages.Items.AddRange(images.ToArray());
            }
            if (ListViewImages.Items.Count >= 1)
            {
                ListViewImages.Items[0].Selected = true;
            }
        }

  

        /// <summary>
        /// Returns " / " followed by the FormatDefaultName text of the assembly type, or an empty
        /// string when GetAssemblyId finds none or the id does not resolve to a FamilySymbol.
        /// </summary>
        private string GetAssemblysWidthHeightAsString(FamilySymbol fs)
        {
            string assemblyWxH = string.Empty;
            ElementId assemblyId = this.GetAssemblyId(fs);
            if (assemblyId != null)
            {
                ElementId assemblyId1 = this.GetAssemblyId(fs);
                Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, assemblyId1);

                if (element is FamilySymbol)
                {
                    FamilySymbol assemblySymbol = element as FamilySymbol;
                    string assemblyName = this.FormatDefaultName(assemblySymbol);
                    assemblyWxH = " / " + assemblyName;
                }
         

            }
            return assemblyWxH;
        }

        /// <summary>
        /// Family-node case: one item per child type node, built as in addCategoryImagesToListView
        /// but one level down, with the same blank-bitmap and assembly-text handling.
        /// </summary>
        private void addTypeImagesToListView(ElementId elementId,

   TreeNode rootNode)
        {
            List<ListViewItem> images = new List<ListViewItem>();
            foreach (TreeNode node in rootNode.Nodes)
            {
                TreeNodeTagInfo tagInfo = (TreeNodeTagInfo)node.Tag;
                if (tagInfo.PreviewImage == null)
                    tagInfo.PreviewImage = new Bitmap(128, 128);
                ListViewItem lvi = new ListViewItem();
                ImageListImagesLarge.Images.Add(tagInfo.TypeId.IntegerValue.ToString(), tagInfo.PreviewImage);
                Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, tagInfo.TypeId);
                FamilySymbol fs = element as FamilySymbol;

                lvi.Text = (string)ParameterUtils.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM);
             
                
                if (this.assemblys)
                {
                    string assemblyWxH = " / " + getWxH(fs);
                    lvi.Text += assemblyWxH;

                    ElementId assemblyId = this.GetAssemblyId(fs);
                    if (assemblyId != null)
                    {
                        Element assemblyElement = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, assemblyId);
                        FamilySymbol assemblySymbol = assemblyElement as FamilySymbol;
                        lvi.Text += "\n" + assemblySymbol.Family.Name + " : " + this.getWxH(assemblySymbol);
                    }
                }

                lvi.ImageKey = tagInfo.TypeId.IntegerValue.ToString();
                if (this.fsTag)
                {
                    lvi.Tag = tagInfo.TypeId;
                }
                else
                {
                    lvi.Tag = element.Id;
                }
                images.Add(lvi);
            }
            if (images != null)
            {
                ListViewImages.Items.AddRange(images.ToArray());
            }
            if (ListViewImages.Items.Count >= 1)
            {
                ListViewImages.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Lists the types of the Family whose id is given. With onlyOne true, only the type named
        /// oneElementName gets an item, tagged with the type id only while fsTag is true. With
        /// onlyOne false, every type gets an item tagged with its id. Null previews become blank
        /// 128×128 bitmaps.
        /// </summary>
        private void addTypeImagesToListView(ElementId elementId)
        {
            Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, elementId);
            Family family = element as Family;
            foreach (FamilySymbol fs in family.Symbols)
            {
                if (this.onlyOne == true)
                {
                    if (fs.Name == this.oneElementName)
                    {
                        Bitmap bmp = fs.GetPreviewImage(new Size(128, 128));
                        if (bmp == null)
                            bmp = new Bitmap(128, 128);
                        ImageListImagesLarge.Images.Add(fs.Id.IntegerValue.ToString(), bmp);
                        ListViewItem lvi = new ListViewItem();
                        lvi.Name = fs.Name;
                        lvi.Text = (string)ParameterUtils.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM);
                        lvi.ImageKey = fs.Id.IntegerValue.ToString();
                        if (this.fsTag)
                        {
                            lvi.Tag = fs.Id;
                        }
                        ListViewImages.Items.Add(lvi);
                    }
                }
                else
                {
                    Bitmap bmp = fs.GetPreviewImage(new Size(128, 128));
                    if (bmp == null)
                        bmp = new Bitmap(128, 128);
                    ImageListImagesLarge.Images.Add(fs.Id.IntegerValue.ToString(), bmp);
                    ListViewItem lvi = new ListViewItem();
                    lvi.Name = fs.Name;
                    lvi.Text = (string)ParameterUtils.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM);
                    lvi.ImageKey = fs.Id.IntegerValue.ToString();
                    lvi.Tag = fs.Id;
                    ListViewImages.Items.Add(lvi);
                }



            }
            if (ListViewImages.Items.Count >= 1)
            {
                ListViewImages.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Type-node case: a single item for the type, with its text extended as in the other
        /// builders when assemblys is set. The blue sub-item needs UseItemStyleForSubItems set to
        /// false for its own colours to apply, and it is drawn only in views that show sub-items.
        /// </summary>
        private void addCTypeImagesToListView(ElementId elementId)
        {
            Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, elementId);
            FamilySymbol fs = element as FamilySymbol;
            Bitmap bmp = fs.GetPreviewImage(new Size(128, 128));
            if (bmp == null)
                bmp = new Bitmap(128, 128);
            ImageListImagesLarge.Images.Add(fs.Id.IntegerValue.ToString(), bmp);
            ListViewItem lvi = new ListViewItem();
            lvi.Name = fs.Name;
            lvi.Text = (string)ParameterUtils.GetParameterValue(fs, BuiltInParameter.SYMBOL_NAME_PARAM);

            if (this.assemblys)
            {
                string assemblyWxH = " / " + getWxH(fs);
                lvi.Text += assemblyWxH;

                ElementId assemblyId = this.GetAssemblyId(fs);
                if (assemblyId != null)
                {
                    Element assemblyElement = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, assemblyId);
                    FamilySymbol assemblySymbol = assemblyElement as FamilySymbol;
                    lvi.Text += "\n" + assemblySymbol.Family.Name + " : " + this.getWxH(assemblySymbol);
                }
            }

            lvi.ImageKey = fs.Id.IntegerValue.ToString();
            if (this.fsTag)
            {
                lvi.Tag = fs.Id;
            }
            else
            {
                lvi.Tag = element.Id;
            }
            lvi.UseItemStyleForSubItems = false;
            lvi.SubItems.Add(new ListViewItem.ListViewSubItem(lvi, "subitem", Color.White, Color.Blue, lvi.Font));
            ListViewImages.Items.Add(lvi);
            // Index 0 is this item, since familyTree_AfterSelect cleared the list before the call.
            // Selecting it raises SelectedIndexChanged, and focusing the list puts keyboard input
            // there.
            ListViewImages.Items[0].Selected = true;
            ListViewImages.Items[0].Focused = true;
            ListViewImages.Focus();
        }
        #endregion

        /// <summary>
        /// Runs only when exactly one item is selected, which also skips the event raised with no
        /// selection while the selection moves. The Tag is cast to ElementId and kept in
        /// selectedElementId; the type's parameter named "assembly" is read and passed to
        /// selectAssemblyInListView.
        /// </summary>
        private void ListViewImages_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            if (ListViewImages.SelectedItems.Count == 1)
            {
                selectedElementId = (ElementId)ListViewImages.SelectedItems[0].Tag;
                Element element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, selectedElementId);
                FamilySymbol el = element as FamilySymbol;
                ElementId assemblyId = (ElementId)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(el, "assembly");
                this.selectAssemblyInListView(assemblyId);
            }

        }

        private void selectAssemblyInListView(ElementId assemblyId)
        {
        }

        /// <summary>
        /// SplitContainer throws an exception for a distance outside the range its panel minimum
        /// sizes allow.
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
        /// Keeps the handler in _handler; a later call replaces it.
        /// </summary>
        public void okButtonCallback(EventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Each call adds the handler again without removing earlier ones, so calling twice with
        /// the same handler runs it twice per selection change.
        /// </summary>
        public void selectedItemChangedCallBack(EventHandler handler)
        {
            ListViewImages.SelectedIndexChanged += handler;
        }
        public void selectedItemAssemblyChangedCallBack(EventHandler handler)
        {
            assemblyListView.SelectedIndexChanged += handler;
        }
        /// <summary>
        /// The lambda adapts an EventHandler to the TreeViewEventHandler signature. Because the
        /// lambda is not kept, this subscription cannot be removed later. The passed handler runs
        /// after familyTree_AfterSelect, which InitializeComponent subscribed first.
        /// </summary>
        public void treeAfterSelectCallBack(EventHandler handler)
        {
            this.familyTree.AfterSelect += (s, e) => handler(s, e);
        }

        /// <summary>
        /// Has the same effect as selectedItemAssemblyChangedCallBack: the handler is added to
        /// assemblyListView.SelectedIndexChanged.
        /// </summary>
        public void AssemblySelectionChangedCallback(EventHandler handler)
        {
            assemblyListView.SelectedIndexChanged += handler;
        }

        /// <summary>
        /// Builds the fixed set of 39 built-in category ids that FillWithFamilies uses with
        /// showAll. The ref argument is replaced by a new set, and each category is looked up
        /// through the document's category settings.
        /// </summary>
        private static void FillCategories(Document oDocument, ref HashSet<ElementId> familyHash)
        {

            var cat_set = oDocument.Settings.Categories;
            Category cat = null;

            familyHash = new HashSet<ElementId>();
            cat = cat_set[BuiltInCategory.OST_DuctTerminal];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_BoundaryConditions];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_CableTrayFitting];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Casework];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Columns];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_CommunicationDevices];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_ConduitFitting];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_DataDevices];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Doors];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_DuctAccessory];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_DuctFitting];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_ElectricalEquipment];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_ElectricalFixtures];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Entourage];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_FireAlarmDevices];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Furniture];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_FurnitureSystems];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_GenericModel];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_LightingDevices];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_LightingFixtures];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Mass];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_MechanicalEquipment];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_NurseCallDevices];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Parking];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_PipeAccessory];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_PipeFitting];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Planting];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_PlumbingFixtures];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_SecurityDevices];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Site];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_SpecialityEquipment];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Sprinklers];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_StructuralColumns];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_StructConnections];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_StructuralFoundation];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_StructuralFraming];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_StructuralStiffener];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_TelephoneDevices];
            familyHash.Add(cat.Id);
            cat = cat_set[BuiltInCategory.OST_Windows];
            familyHash.Add(cat.Id);
        }

        private void assemblyListView_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Builds a type label from the CTR_WIDTH and CTR_HEIGHT display strings, with the part
        /// after the last decimal separator cut off. The two sizes are joined with the separator,
        /// spacing and suffix that findUnitNameAddin finds in the type name. Example: a type named
        /// "1200 x 1000 mm" whose values display as "1200.0" and "1000.0" gives "1200 x 1000 mm".
        /// </summary>
        private string FormatDefaultName(FamilySymbol elementFs)
        {
            string first = string.Empty;
            string second = string.Empty;
            string separatorX = string.Empty;

            double typeHeight = ParameterUtils.GetParameter(elementFs, BuiltInParameter.CTR_HEIGHT).AsDouble();
            double typeWidth = ParameterUtils.GetParameter(elementFs, BuiltInParameter.CTR_WIDTH).AsDouble();

            string width = ParameterUtils.GetParameter(elementFs, BuiltInParameter.CTR_WIDTH).AsValueString();
            string height = ParameterUtils.GetParameter(elementFs, BuiltInParameter.CTR_HEIGHT).AsValueString();
            getWithoutEmptyDecimals(typeHeight, typeWidth, ref width, ref height);
            findUnitNameAddin(elementFs.Name, ref first, ref second, ref separatorX);
            string name = string.Empty;
            // When the type name gave no separator, a plain x is used.
            if (separatorX == "")
            {
                separatorX = "x";
            }
            // A first part made only of spaces collapses to one space, which is then placed on
            // both sides of the separator; any other first part loses its spaces and sits only
            // before the separator. With "1200mm x 1000mm", first is "mm " and becomes "mm",
            // giving width + "mm" + "x" + height + "mm".
            if (first.Length > 0)
            {
                first = first.Replace(" ", "");
                if (first == "")
                {
                    first = " ";
                }
            }
            if (first == " ")
            {
                name = width + first + separatorX + first + height + second;
            }
            else
            {
                name = width + first + separatorX + height + second;
            }
            return name;
        }

        /// <summary>
        /// The pattern needs digits, any text, an x or X, optional spaces, digits and a trailing
        /// part. The greedy first group makes the last x followed by digits the separator. With
        /// several matches the last one wins, and with none the ref values stay unchanged. Example:
        /// "1200 x 1000 mm" gives first " ", separator "x" and second " mm".
        /// </summary>
        public static void findUnitNameAddin(string input, ref string first, ref string second, ref string separatorX)
        {
            Regex regex = new Regex(@"(\d+)(?<first>(.*)(\s*))((?<separator>[xX]))(\s*)(\d+)(?<second>(.*)(\s*)(\w*))");
            MatchCollection matchCollection = regex.Matches(input);
            foreach (Match m in matchCollection)
            {
                first = m.Groups["first"].Value;
                second = m.Groups["second"].Value;
                separatorX = m.Groups["separator"].Value;
            }
        }

        /// <summary>
        /// Cuts both strings at their last comma when both contain one, otherwise at their last
        /// point when both contain one. When only one string has that separator, both are left
        /// alone. Everything after the separator goes, so "1200.0" becomes "1200" and "1200.5" also
        /// becomes "1200".
        /// </summary>
        public void getWithoutEmptyDecimals(double number1, double number2, ref string stringNumber1, ref string stringNumber2)
        {
            string numberText1 = number1.ToString();
            string numberText2 = number2.ToString();
            int commaIndex1 = numberText1.Length;
            int commaIndex2 = numberText2.Length;
            commaIndex1 = numberText1.Length;
            commaIndex2 = numberText2.Length;
            commaIndex1 = stringNumber1.LastIndexOf(",");
            commaIndex2 = stringNumber2.LastIndexOf(",");
            int pointIndex1 = stringNumber1.LastIndexOf(".");
            int pointIndex2 = stringNumber2.LastIndexOf(".");
            if (commaIndex1 != -1 && commaIndex2 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, commaIndex1);
                stringNumber2 = stringNumber2.Substring(0, commaIndex2);
                return;
            }
            if (pointIndex1 != -1 && pointIndex2 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, pointIndex1);
                stringNumber2 = stringNumber2.Substring(0, pointIndex2);
                return;
            }
        }
        /// <summary>
        /// Formats a window's size as width x height from the CTR_WIDTH and CTR_HEIGHT display
        /// strings. An instance whose width displays as "0.0" or "0,0" falls back to its type's
        /// texts, and a FamilySymbol is its own type, so both reads give the same values. Decimals
        /// are then cut by getWithoutEmptyDecimals; for example, "1200.0" and "1000.0" give
        /// "1200x1000".
        /// </summary>
        public string getWxH(Element windowElement)
        {
            FamilySymbol fs = null;
            if (windowElement is FamilySymbol)
                fs = (FamilySymbol)windowElement;
            if (windowElement is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)windowElement;
                fs = fi.Symbol;
            }

            double instanceHeight = (double)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(windowElement, BuiltInParameter.CTR_HEIGHT);
            double instanceWidth = (double)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(windowElement, BuiltInParameter.CTR_WIDTH);

            double typeHeight = (double)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fs, BuiltInParameter.CTR_HEIGHT);
            double typeWidth = (double)NordeMex.ElementUtils.ParameterUtils.GetParameterValue(fs, BuiltInParameter.CTR_WIDTH);

            double shownHeight = 0;
            double shownWidth = 0;
            if (instanceHeight == 0 && instanceWidth == 0)
            {
                shownHeight = typeHeight;
                shownWidth = typeWidth;
            }
            else
            {
                shownHeight = instanceHeight;
                shownWidth = instanceWidth;
            }

            string width = NordeMex.ElementUtils.ParameterUtils.GetParameter(windowElement, BuiltInParameter.CTR_WIDTH).AsValueString();
            string height = NordeMex.ElementUtils.ParameterUtils.GetParameter(windowElement, BuiltInParameter.CTR_HEIGHT).AsValueString();
            string typeWidthText = NordeMex.ElementUtils.ParameterUtils.GetParameter(fs, BuiltInParameter.CTR_WIDTH).AsValueString();
            string typeHeightText = NordeMex.ElementUtils.ParameterUtils.GetParameter(fs, BuiltInParameter.CTR_HEIGHT).AsValueString();
            string widthText = null;
            string heightText = null;

            if (width == "0.0" || width == "0,0")
            {
                widthText = typeWidthText;
                heightText = typeHeightText;
            }
            else
            {
                widthText = width;
                heightText = height;
            }




            getWithoutEmptyDecimals(shownHeight, shownWidth, ref widthText, ref heightText);

            return widthText + "x" + heightText;
        }

        /// <summary>
        /// The null check skips the call when nothing has subscribed, since invoking a null event
        /// would throw.
        /// </summary>
        private void ListViewImages_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (DragDropEvent != null)
            {
                this.DragDropEvent(sender, e);
            }
        }

        /// <summary>
        /// Affects only later calls of the two-argument family-set Init.
        /// </summary>
        public void SetReselectLeavesForWindowsCase(bool p)
        {
            _reselectLeavesForWindowsCase = p;
        }
    }
}
