/*
 * Shows a dialog that reads Revit elements into a checkable tree, grouped by an ordered list of
 * fields, and reports which elements and categories the checks select. Assigning Filter, directly
 * or through CategoriesAndGroups, Settings or the filter control's relabelled button, rebuilds the
 * tree with FormFilterTree. That method scans the documents only while the catalog is empty and
 * otherwise regroups the cached elements. SelectedElementsInfo and SelectedCategories are lazy
 * caches over the checked nodes that the check handlers clear. Settings carry the grouping order,
 * checked filters and expanded paths, are serialized as XML, and are written to the application's
 * filter file on every close.
 */
#region References
using Tallenex.Mui;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.ElementsFilter.Forms;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;
#endregion

namespace FenveRex.Extentions.ElementsFilter
{
    ///Class return selected categories and built in categories. Based on form
    public class FormElementFiltering : Form, F1Help
    {
        /// <summary>
        /// Builds the controls only. No Revit application, root field, help handler or
        /// filter-control wiring is set, so rootNode stays null while the designer's node remains
        /// in the tree. Members that walk rootNode or scan documents rely on a constructor taking a
        /// UIApplication.
        /// </summary>
        public FormElementFiltering()
        {
            InitializeComponent();
            Localization.SetControlsText(this);
        }
        /// <summary>
        /// Every scanned element that passed the construction-time filters. FormFilterTree fills it
        /// once, later regroups reuse it, and FilterElements matches against it. An empty set is
        /// what triggers a fresh document scan.
        /// </summary>
        private HashSet<ElementInfoCS> _catalogCS = new HashSet<ElementInfoCS>();
        /// <summary>
        /// Lazy cache behind SelectedElementsInfo. Null means the next read recomputes it from the
        /// checked nodes.
        /// </summary>
        private HashSet<ElementInfoCS> _selectedElementsInfo;
        private UIApplication _revitApp;
        /// <summary>
        /// Ordered grouping field names, outermost level first. The stored reference is what the
        /// Filter setter compares against to decide whether to rebuild.
        /// </summary>
        private IEnumerable<string> _filter;
        /// <summary>
        /// Head of the grouping chain built from _filter. GetFilterTypeLevel walks it through
        /// NextLevelInfo, and FormFilterTree hands it to ElementFilter.FormFilterTree for every
        /// element. It stays null until Filter is first assigned.
        /// </summary>
        private GroupingNodeInfo filterRootNode;
        private TreeNode rootNode;
        /// <summary>
        /// Level names passed to the filter control's HideLevels, so they are not offered as
        /// grouping choices there.
        /// </summary>
        private List<string> _stringFilterLevels = new List<string>();
        /// <summary>
        /// Lazy cache behind SelectedCategories, cleared together with _selectedElementsInfo.
        /// </summary>
        private HashSet<string> _selectedCategories;
        /// <summary>
        /// Filters given at construction, possibly null. Elements that fail them never enter the
        /// tree or the catalog, and SelectedDataFilters merges them into its result.
        /// </summary>
        private IEnumerable<ElementFilterInfo> _elementFilters;
        private ElementFilterFormSettings _filterFormSettings;

        private bool _persistLocation = true;
        /// <summary>
        /// Passed to MyCategories.IsElementOfModelCategory during the scan to decide which
        /// elements' categories are accepted.
        /// </summary>
        private MyCategories.CategorySetType _categoryType;
        public enum ElementInfoTypeEnum
        {
            FromExtentions = 1
        }
        private ElementInfoTypeEnum _elementInfoType = ElementInfoTypeEnum.FromExtentions;

        /// <summary>
        /// Creates the root node, hides the functionality level and turns the embedded filter
        /// control into a regroup trigger. No tree is built and no document is read until Filter is
        /// assigned.
        /// </summary>
        public FormElementFiltering(
            UIApplication revitApplication,
            bool loadFormSettings = true,
            MyCategories.CategorySetType categoryType = MyCategories.CategorySetType.AllCategories,
            ElementInfoTypeEnum elementInfoType = ElementInfoTypeEnum.FromExtentions)
        {
            _revitApp = revitApplication;
            _categoryType = categoryType;
            _elementInfoType = elementInfoType;
            InitializeComponent();
            Localization.SetControlsText(this);
            treeViewFilter.Nodes.Clear();
            // The root is recreated at run time, replacing the designer node, and it is the node
            // all lookups start from.
            rootNode = treeViewFilter.Nodes.Add(GlobalConstants.Global_AllElements);
            // The functionality level is hidden by default.
            _stringFilterLevels.Add(GlobalConstants.Global_Functionality);
            // F1 on the form raises HelpRequested, which opens the help through OpenHelp.
            this.HelpRequested += OpenHelp;
            // The filter control's OK button is relabelled to refresh the grouping, and its Cancel
            // is hidden.
            ElementFilterControl1.buttonCancel.Visible = false;
            ElementFilterControl1.buttonOK.Text = Localization.GetString("buttonRefreshFilterData");
            // The relabelled button regroups the tree with the levels chosen in the control; see
            // ElementFilterControl1_OkClicked.
            ElementFilterControl1.OkClicked += ElementFilterControl1_OkClicked;

        }
        /// <summary>
        /// The chained constructor always receives AllCategories and FromExtentions, so this
        /// overload always scans all categories. The elementInfoType given here is applied only
        /// afterward.
        /// </summary>
        public FormElementFiltering(UIApplication revitApplication, IEnumerable<string> filterLevels,
            IEnumerable<ElementFilterInfo> elementFilters = null, List<string> hiddenLevels = null,
            bool loadFormSettings = true, ElementInfoTypeEnum elementInfoType = ElementInfoTypeEnum.FromExtentions) : this(revitApplication, loadFormSettings, MyCategories.CategorySetType.AllCategories, ElementInfoTypeEnum.FromExtentions)
        {
            // Stored before Filter is assigned below, because the scan started by that assignment
            // reads _elementFilters to decide which elements enter the tree.
            _elementFilters = elementFilters;
            // Replaces the list filled by the chained constructor, so only the given hidden levels
            // stay hidden.
            _stringFilterLevels = new List<string>();
            _elementInfoType = elementInfoType;
            if (hiddenLevels != null)
            {
                _stringFilterLevels.AddRange(hiddenLevels);
            }
            // Assigning Filter builds the tree and scans the documents, so this is skipped when no
            // levels are given.
            if (filterLevels != null && filterLevels.Count() > 0)
            {
                Filter = filterLevels;
                ElementFilterControl1.SetSelectedLevels(filterLevels);
            }
            // Runs even when no levels were given, so the hidden levels reach the control without
            // a tree being built.
            ElementFilterControl1.HideLevels(_stringFilterLevels);
        }
        public bool PersistLocation { get => _persistLocation; set => _persistLocation = value; }
        /// <summary>
        /// Built anew on every read, unlike the two cached selection properties, so repeated reads
        /// walk the tree again each time.
        /// </summary>
        public IEnumerable<ElementFilterInfo> SelectedDataFilters
        {
            get
            {
                List<ElementFilterInfo> elementFilterInfos = null;
                // Only leaves of the checked subtree are taken, each expected to carry an
                // ElementFilterInfo in its Tag.
                IEnumerable<ElementFilterInfo> selectedFilters = rootNode.GetOnlySelected(true).GetLeafNodes().Select(node => (ElementFilterInfo)node.Tag);
                // Returns null rather than an empty list when the first leaf carries no filter.
                if (selectedFilters != null && selectedFilters.ElementAt(0) != null)
                {
                    elementFilterInfos = new List<ElementFilterInfo>();
                    // Selected filters are merged with the filters given at construction before
                    // being returned or saved.
                    selectedFilters = ElementFilter.ExtendFilters(selectedFilters, _elementFilters);
                    elementFilterInfos.AddRange(selectedFilters);
                }
                return elementFilterInfos;
            }
        }
        public HashSet<string> SelectedCategories
        {
            get
            {
                // Cached until a check change or a regroup clears it. Every path that changes
                // checks must reset both caches, or the counts and categories stay stale.
                if (_selectedCategories == null)
                {
                    HashSet<string> resultCategorySet = null;
                    // Reading SelectedElementsInfo may itself fill that cache first, from the
                    // current checks.
                    if (SelectedElementsInfo.Count > 0)
                    {
                        // When categories form a grouping level, the checked node texts at that
                        // depth are the answer. Otherwise the categories are read from the
                        // selected elements, skipping null or empty names.
                        int level = GetFilterTypeLevel(GlobalConstants.Global_Category, filterRootNode);
                        if (level > -1)
                        {
                            // The depth in the grouping chain is used as the depth below rootNode.
                            // For example, with Filter = Level, Category, the category depth is 1,
                            // so the checked nodes two steps below the root are collected.
                            resultCategorySet = GetTreeLevels(level, true, rootNode);
                        }
                        else
                        {
                            resultCategorySet = new HashSet<string>();
                            foreach (ElementInfoCS element in SelectedElementsInfo)
                            {
                                if (!string.IsNullOrEmpty(element.Category))
                                {
                                    resultCategorySet.Add(element.Category);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no selected elements the result is empty, even if category nodes
                        // are checked.
                        resultCategorySet = new HashSet<string>();
                    }
                    _selectedCategories = resultCategorySet;
                }
                return _selectedCategories;
            }
        }
        /// <summary>
        /// Reduces the checked tree to as few filters as possible with GetSelectedFilters, then
        /// matches the whole catalog against them.
        /// </summary>
        public HashSet<ElementInfoCS> SelectedElementsInfo
        {
            get
            {
                if (_selectedElementsInfo == null)
                {
                    HashSet<ElementFilterInfo> selectedNodes = GetSelectedFilters(true, rootNode);
                    _selectedElementsInfo = FilterElements(selectedNodes);
                }
                return _selectedElementsInfo;
            }
        }
        public TreeNode RootTreeNode
        {
            get { return rootNode; }
        }
        /// <summary>
        /// The setter needs a non-null value, since Equals is called on it. It does not clear the
        /// selection caches; callers that rebuild the tree reset them themselves.
        /// </summary>
        public IEnumerable<string> Filter
        {
            get { return _filter; }
            set
            {
                // IEnumerable.Equals compares references. Passing the same list instance again
                // skips the rebuild, while a new list with equal contents rebuilds the tree and
                // loses all checks.
                if (!value.Equals(_filter))
                {
                    _filter = value;
                    // Keeps the filter control showing the same level order as the tree about to
                    // be built.
                    ElementFilterControl1.SetSelectedLevels(_filter);
                    ElementFilterControl1.HideLevels(_stringFilterLevels);
                    filterRootNode = ElementFilter.FormFilterList(_filter);
                    FormFilterTree();
                    // TreeView.Sort without a custom sorter orders sibling nodes alphabetically by
                    // their text at every level.
                    treeViewFilter.Sort();
                }
            }
        }

        /// <summary>
        /// The getter returns null until settings exist, either from this setter, from Settings, or
        /// from CollectSettings.
        /// </summary>
        public zaltezaChoosedCategories CategoriesAndGroups
        {
            get
            {
                if (_filterFormSettings != null)
                {
                    return _filterFormSettings.FilterSettings;
                }
                return null;
            }
            set
            {
                if (_filterFormSettings == null)
                {
                    _filterFormSettings = new ElementFilterFormSettings();
                }
                // Only the FilterSettings part is replaced; any ExpandedTreePaths already stored
                // in _filterFormSettings are kept.
                _filterFormSettings.FilterSettings = value;
                // The order of the grouping fields defines the nesting order of the tree levels.
                List<string> filterOrder = new List<string>();
                // Reads back through the getter, so the assigned value must be non-null for its
                // FilteringFields to be enumerated.
                foreach (string fieldName in CategoriesAndGroups.FilteringFields.Select(fieldName => fieldName.FieldName))
                {
                    filterOrder.Add(fieldName);
                }
                Filter = filterOrder;
            }
        }

        /// <summary>
        /// Errors from opening the file or deserializing it propagate to the caller.
        /// btLoadFile_Click catches them and shows a message.
        /// </summary>
        public void LoadSettings(string fileName)
        {
            ElementFilterFormSettings fileSettings = new ElementFilterFormSettings();
            XmlSerializer xmlSerializer = new XmlSerializer(fileSettings.GetType());

            // FileShare.Read lets other readers open the file while it is being read here.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                fileSettings = xmlSerializer.Deserialize(fileStream) as ElementFilterFormSettings;

                // If the cast yields null, the current setup stays unchanged because Settings
                // ignores null.
                Settings = fileSettings;
            }
        }
        /// <summary>
        /// CollectSettings replaces _filterFormSettings entirely, so expanded paths from a
        /// previously loaded file are also replaced by the current ones.
        /// </summary>
        public void SaveSettings(string fileName)
        {
            // Rebuilds the stored settings from the current tree, so what is written is the live
            // state rather than the last loaded file.
            CollectSettings();
            // The serializer is built from the runtime type of the settings instance.
            XmlSerializer xmlSerializer = new XmlSerializer(_filterFormSettings.GetType());
            // FileMode.Create overwrites an existing file.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                xmlSerializer.Serialize(fileStream, _filterFormSettings);
            }
        }
        #region HelpFunctions
        /// <summary>
        /// Walks the children of the given node and returns the smallest set of node filters that
        /// covers the checked elements. With onlySelected false, every uniform branch is taken
        /// whatever its check state. A node with a null Tag adds a null entry to the set once.
        /// </summary>
        private HashSet<ElementFilterInfo> GetSelectedFilters(bool onlySelected, TreeNode rootNode)
        {
            HashSet<ElementFilterInfo> resultSet = new HashSet<ElementFilterInfo>();
            foreach (TreeNode node in rootNode.Nodes)
            {
                int checkedSubNodesCount = node.CountSelectedDescendantNodes();
                int subNodeCount = node.CountAllDescendantNodes();
                // A node with some but not all descendants checked is split, and its checked parts
                // are collected from its children. A fully checked or fully unchecked branch is
                // taken as one filter from its own Tag. For example, 2 of 4 descendants checked
                // means recurse; 4 of 4 checked means the node's filter is added once. A node with
                // no descendants always falls to the else branch.
                if (subNodeCount > 0 && checkedSubNodesCount > 0 && checkedSubNodesCount != subNodeCount)
                {
                    // Recursion applies the same split rule one level down, so a mixed branch
                    // resolves to its fully checked sub-branches and checked leaves.
                    foreach (ElementFilterInfo nodeInfo in GetSelectedFilters(onlySelected, node))
                    {
                        if (!resultSet.Contains(nodeInfo))
                        {
                            resultSet.Add(nodeInfo);
                        }
                    }
                }
                else if (!onlySelected || node.Checked)
                {
                    if (!resultSet.Contains(node.Tag))
                    {
                        resultSet.Add(node.Tag as ElementFilterInfo);
                    }
                }
            }
            return resultSet;
        }
        /// <summary>
        /// Depth-first search that checks every node whose Tag equals one of the given filters,
        /// using ElementFilterInfo.Equals. Nodes with no Tag, such as the root, are never matched
        /// but are still descended into.
        /// </summary>
        private void SelectNodesByFilters(TreeNode node, IEnumerable<ElementFilterInfo> filterInfoList, bool expandSelectedNodes)
        {
            ElementFilterInfo filterInfo = (ElementFilterInfo)node.Tag;
            if (filterInfo != null)
            {
                foreach (ElementFilterInfo info in filterInfoList)
                {
                    // The first match stops the descent into this branch. Checking the node
                    // cascades down to its children and up to its parents instead.
                    if (filterInfo.Equals(info))
                    {
                        node.Checked = true;
                        node.checkNodes();
                        node.checkParents();
                        // Expanding the parent's path makes the newly checked node visible.
                        if (expandSelectedNodes)
                        {
                            // The root node is created from a string and has no Tag, so a match is
                            // never the root and node.Parent is never null here.
                            RootTreeNode.ExpandPath(node.Parent.FullPath);
                        }

                        return;
                    }
                }
            }
            // Reached only when this node did not match, so the children of a matched node are not
            // searched separately.
            foreach (TreeNode subNode in node.Nodes)
            {
                SelectNodesByFilters(subNode, filterInfoList, expandSelectedNodes);
            }

        }
        /// <summary>
        /// Collects the texts of nodes exactly `level` steps below the given node, with 0 meaning
        /// its direct children. The union is a set, so equal texts from different branches count
        /// once.
        /// </summary>
        private HashSet<string> GetTreeLevels(int level, bool onlyChecked, TreeNode node)
        {
            HashSet<string> filterLevels = new HashSet<string>();
            if (level == 0)
            {
                foreach (TreeNode subNode in node.Nodes)
                {
                    if (!onlyChecked || subNode.Checked)
                    {
                        filterLevels.Add(subNode.Text);
                    }
                }
            }
            else
            {
                foreach (TreeNode subNode in node.Nodes)
                {
                    HashSet<string> subLevelSet = GetTreeLevels(level - 1, onlyChecked, subNode);
                    foreach (string filterString in subLevelSet)
                    {
                        filterLevels.Add(filterString);
                    }
                }
            }
            return filterLevels;
        }
        /// <summary>
        /// Returns the depth of the grouping field in the level chain, or -1 if it is absent. For a
        /// chain Category → Level → Type, asking for "Level" gives 1.
        /// </summary>
        private int GetFilterTypeLevel(string typeString, GroupingNodeInfo levelInfo)
        {
            if (levelInfo.filterTypeString == typeString)
            {
                return 0;
            }
            if (levelInfo.NextLevelInfo == null)
            {
                return -1;
            }
            // Each step down the chain adds one to the depth found further on. A miss anywhere
            // below stays -1.
            int retValue = GetFilterTypeLevel(typeString, levelInfo.NextLevelInfo);
            if (retValue > -1)
            {
                return retValue + 1;
            }
            return -1;
        }

        /// <summary>
        /// Returns a new set on every call, so callers can cache it without it changing under them.
        /// </summary>
        private HashSet<ElementInfoCS> FilterElements(IEnumerable<ElementFilterInfo> filters)
        {
            // Matches against the full catalog, not against the tree, so grouping does not change
            // which elements match.
            HashSet<ElementInfoCS> catalog = new HashSet<ElementInfoCS>();
            foreach (ElementInfoCS element in _catalogCS)
            {
                if (ElementFilter.MatchElement(element, filters))
                {
                    catalog.Add(element);
                }
            }
            return catalog;
        }
        /// <summary>
        /// Rebuilds the children of rootNode for the current grouping chain. It either scans the
        /// Revit documents or reuses the cached elements, adding each element through
        /// ElementFilter.FormFilterTree.
        /// </summary>
        private void FormFilterTree()
        {
            // Starting unchecked and empty is what ElementFilterControl1_OkClicked relies on when
            // it sets the count to zero.
            rootNode.Checked = false;
            rootNode.Nodes.Clear();
            // The catalog is filled only on the first build. Later grouping changes only regroup
            // the cached elements, so model changes made after the first scan do not appear.
            if (_catalogCS == null || _catalogCS.Count == 0)
            {
                // Elements are read from every document returned, and the linked documents are
                // passed to each ElementInfoCS.
                List<Document> allDocuments = DocumentUtils.GetAllDocuments(_revitApp.ActiveUIDocument.Document);
                List<Document> linkedDocuments = DocumentUtils.GetLinkedDocuments(_revitApp.ActiveUIDocument.Document);

                foreach (Document document in allDocuments)
                {
                    Categories builtInCategories = document.Settings.Categories;
                    var collector = new FilteredElementCollector(document);
                    // WhereElementIsNotElementType keeps only element instances, leaving out type
                    // elements such as family types.
                    List<Element> collection = collector.WhereElementIsNotElementType().ToList();
                    foreach (Element element in collection)
                    {
                        try
                        {
                            // Elements without a category are skipped before the category test.
                            // builtInCategories is passed by reference into that test.
                            if (element != null && element.Category != null && element.Category.Id != null && MyCategories.IsElementOfModelCategory(element, ref builtInCategories, _categoryType))
                            {
                                Room elementRoom = SpatialElementUtils.GetRoom(element);
                                // Elements with no room are kept. Elements in a room are kept only
                                // when that room's area is above zero.
                                if (elementRoom == null || elementRoom.Area > 0)
                                {
                                    ElementInfoCS info = new ElementInfoCS(element, linkedDocuments, true);
                                    // The tree and the catalog receive exactly the same elements,
                                    // so the count shown always refers to elements present in the
                                    // tree.
                                    if (ElementFilter.MatchElement(info, _elementFilters))
                                    {
                                        // rootNode is passed by ref, so the call may assign a
                                        // different node to the field.
                                        ElementFilter.FormFilterTree(info, filterRootNode, ref rootNode, _elementFilters);
                                        _catalogCS.Add(info);
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // On any failure the scan stops for all remaining documents and the
                            // message is shown. Elements added before the failure are dropped with
                            // the catalog.
                            _catalogCS = new HashSet<ElementInfoCS>();
                            GC.Collect();
                            MessageBox.Show(ex.Message);
                            // The catalog is left empty here, so the next rebuild of the tree
                            // scans all documents again.
                            return;
                        }
                    }
                    // Collector and categories are disposed per document, after that document's
                    // elements are read.
                    if (collector != null)
                    {
                        collector.Dispose();
                    }
                    if (builtInCategories != null)
                    {
                        builtInCategories.Dispose();
                    }
                }
            }
            else
            {
                // Regrouping path: the cached elements already passed the construction filters
                // when they were scanned, and they are regrouped under the new chain.
                foreach (ElementInfoCS item in _catalogCS)
                {
                    ElementFilter.FormFilterTree(item, filterRootNode, ref rootNode, _elementFilters);
                }
            }
        }
        #endregion
        /// <summary>
        /// Rebuilds the settings object from the live state: the grouping order from Filter, the
        /// checked filters from the tree and the expanded paths.
        /// </summary>
        private void CollectSettings()
        {
            _filterFormSettings = new ElementFilterFormSettings();
            zaltezaChoosedCategories filterSettings = new zaltezaChoosedCategories();
            if (Filter != null)
            {
                foreach (string st in Filter)
                {
                    filterSettings.FilteringFields.Add(new zaltezaChoosedCategoryGroupingField(st));
                }
            }
            if (SelectedDataFilters != null)
            {
                // SelectedDataFilters is recomputed on each read, so the tree is walked once for
                // the null test and once more here.
                filterSettings.dataFilters = SelectedDataFilters.ToList();
            }
            _filterFormSettings.FilterSettings = filterSettings;
            // Expanded paths are stored so that a reload restores the same view.
            _filterFormSettings.ExpandedTreePaths = rootNode.GetExpandedPaths();
        }

        /// <summary>
        /// The setter ignores null. A non-null value rebuilds the tree for its grouping order, then
        /// applies its checks, count and expansion, in that order.
        /// </summary>
        public ElementFilterFormSettings Settings
        {
            get
            {
                return _filterFormSettings;
            }
            set
            {
                if (value != null)
                {
                    _filterFormSettings = value;
                    List<string> filters = new List<string>();
                    // The CategoriesAndGroups setter already assigns Filter. Filter must be set,
                    // which rebuilds the tree, before SelectNodesByFilters runs, because matching
                    // is done against the Tags of the rebuilt nodes.
                    CategoriesAndGroups = _filterFormSettings.FilterSettings;
                    foreach (zaltezaChoosedCategoryGroupingField info in _filterFormSettings.FilterSettings.FilteringFields)
                    {
                        filters.Add(info.FieldName);
                    }
                    ElementFilterControl1.SetSelectedLevels(filters);
                    // filters is a new list, so the reference test in Filter fails and the tree is
                    // rebuilt once more. The checks from dataFilters are applied only after this.
                    Filter = filters;
                    if (_filterFormSettings.FilterSettings.dataFilters != null)
                    {
                        // Nodes are expanded while they are checked only when the settings also
                        // store expanded paths.
                        bool selectExpandedNodes = _filterFormSettings.ExpandedTreePaths != null && _filterFormSettings.ExpandedTreePaths.Count > 0;
                        SelectNodesByFilters(rootNode, _filterFormSettings.FilterSettings.dataFilters, selectExpandedNodes);
                    }
                    // The count is current only if the caches were cleared beforehand, as
                    // fElementFiltering_Load does; otherwise the last cached selection is shown.
                    ShowSelectedElementCount();
                    // Expansion is applied after checking, so the stored paths win over any
                    // expansion done while selecting.
                    if (_filterFormSettings.ExpandedTreePaths != null)
                    {
                        foreach (string path in _filterFormSettings.ExpandedTreePaths)
                        {
                            rootNode.ExpandPath(path);
                        }
                    }
                }
            }
        }
        #region EventHandlers
        /// <summary>
        /// Clearing both caches first makes the count shown by Settings come from the tree as it is
        /// rebuilt here.
        /// </summary>
        private void fElementFiltering_Load(object sender, EventArgs e)
        {
            _selectedCategories = null;
            _selectedElementsInfo = null;
            // Reapplies any settings assigned before the form was shown. A null value is ignored
            // by the Settings setter.
            Settings = _filterFormSettings;
            // Runs after the settings are applied, so the stored bounds win over any size set
            // earlier.
            SetPosition();
        }

        /// <summary>
        /// Setting Checked from code raises AfterCheck with TreeViewAction.Unknown. Skipping those
        /// events keeps the cascade from checkNodes and checkParents from re-entering this handler
        /// for every node it touches. Only a user click triggers the cascade and the recount.
        /// </summary>
        private void treeViewFilter_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Action != TreeViewAction.Unknown)
            {
                e.Node.checkNodes();
                e.Node.checkParents();
                // Both caches are cleared before the recount, so the label reads the new
                // selection.
                _selectedCategories = null;
                _selectedElementsInfo = null;
                ShowSelectedElementCount();
            }
        }

        /// <summary>
        /// Reading SelectedElementsInfo here recomputes the cache if it was cleared.
        /// </summary>
        private void ShowSelectedElementCount()
        {
            // Count() on the set gives the number of distinct matched elements, not the number of
            // checked nodes.
            labelElementCountNumber.Text = SelectedElementsInfo.Count().ToString();
        }

        /// <summary>
        /// Cascading from the root checks every node. The AfterCheck events this raises come from
        /// code, so the handler skips them, and the count is recomputed here instead.
        /// </summary>
        private void checkAllButton_Click(object sender, EventArgs e)
        {
            rootNode.Checked = true;
            rootNode.checkNodes();
            _selectedCategories = null;
            _selectedElementsInfo = null;
            ShowSelectedElementCount();
        }
        /// <summary>
        /// Unchecking the root and cascading clears every node, so the selection is empty.
        /// </summary>
        private void checknoneButton_Click(object sender, EventArgs e)
        {
            rootNode.Checked = false;
            rootNode.checkNodes();
            _selectedCategories = null;
            _selectedElementsInfo = null;
            // Unchecking from code does not recount through AfterCheck, so the label is set
            // directly.
            labelElementCountNumber.Text = "0";
        }
        private void expandAllButton_Click(object sender, EventArgs e)
        {
            rootNode.ExpandAll();
        }

        private void collapseAllButton_Click(object sender, EventArgs e)
        {
            rootNode.Collapse();
        }
        /// <summary>
        /// Setting DialogResult on a modal form closes it, which also runs the save in
        /// fElementFiltering_FormClosing.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// XmlSerializer writes these public fields. Both start non-null, so a new instance
        /// serializes without null checks.
        /// </summary>
        public class ElementFilterFormSettings
        {
            public zaltezaChoosedCategories FilterSettings = new zaltezaChoosedCategories();
            public List<string> ExpandedTreePaths = new List<string>();
        }

        /// <summary>
        /// A null SelectedFilter leaves the tree and the caches as they are.
        /// </summary>
        private void ElementFilterControl1_OkClicked(object sender, EventArgs e)
        {
            if (ElementFilterControl1.SelectedFilter != null)
            {
                Filter = ElementFilterControl1.SelectedFilter;
                _selectedCategories = null;
                // The rebuilt tree lost all checks, so both cached selections are dropped.
                _selectedElementsInfo = null;
                // The rebuilt tree starts with the root unchecked and no children checked, so the
                // count is known to be zero without recomputing.
                labelElementCountNumber.Text = "0";
            }
        }

        /// <summary>
        /// Puts the control's level choices back to the grouping currently applied to the tree.
        /// </summary>
        private void ElementFilterControl1_CancelClicked(object sender, EventArgs e)
        {
            ElementFilterControl1.SetSelectedLevels(Filter);
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// SaveSettings writes the live tree state, not the last loaded file.
        /// </summary>
        private void btSaveFile_Click(object sender, EventArgs e)
        {
            if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                SaveSettings(SaveFileDialog1.FileName);
            }
        }

        private void btLoadFile_Click(object sender, EventArgs e)
        {
            if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    LoadSettings(OpenFileDialog1.FileName);
                }
                catch (Exception exception)
                {
                    MessageBox.Show("There was an error while loading filter.\r\n" + exception.Message, "Error in file", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// When the window is maximized or minimized, RestoreBounds gives its normal-state bounds,
        /// so the next dialog reopens at normal size.
        /// </summary>
        private void fElementFiltering_FormClosing(object sender, FormClosingEventArgs e)
        {
            System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            locationX = bounds.X;
            locationY = bounds.Y;
            height = bounds.Height;
            width = bounds.Width;
            // The last setup is written to the application's filter file on every close, including
            // Cancel.
            CollectSettings();
            // Saving here also replaces _filterFormSettings through CollectSettings.
            SaveSettings(ApplicationData.GetFileName(GlobalConstants.File_FilterFile, false));
        }

        /// <summary>
        /// Static fields are shared by all instances, so the window position and size carry over to
        /// the next dialog opened in the same process.
        /// </summary>
        private static int locationX, locationY, height, width;
        /// <summary>
        /// The designer sets StartPosition to Manual, which is why Location set here takes effect
        /// when the form is shown.
        /// </summary>
        private void SetPosition()
        {
            // An X of 0 is treated as "nothing stored". A window closed at X = 0 therefore reopens
            // at the default 100, 100.
            if (locationX != 0)
            {
                Location = new Point(locationX, locationY);
                Size = new Size(width, height);
            }
            else
            {
                Location = new Point(100, 100);
            }
        }
        #endregion

        /// <summary>
        /// Handler for F1, wired in the main constructor through HelpRequested.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        #region Designer
        private System.ComponentModel.IContainer components = null;
        internal Button buttonOK;
        internal Button buttonCollapseAll;
        internal Button buttonExpandAll;
        internal Button buttonCheckNone;
        internal Button buttonCheckAll;
        internal TreeView treeViewFilter;
        internal ElementFilterControl ElementFilterControl1;
        internal Button buttonCancel;
        internal Button buttonLoadFile;
        internal Button buttonSaveFile;
        internal OpenFileDialog OpenFileDialog1;
        internal SaveFileDialog SaveFileDialog1;
        internal Label labelFilterConfiguration;
        internal Label labelElementCount;
        internal Label labelElementCountNumber;
        private TableLayoutPanel tableLayoutPanelElementsTable;
        private TableLayoutPanel tableLayoutPanelTotalCount;
        private TableLayoutPanel tableLayoutPanelButtonsTable;
        private TableLayoutPanel tableLayoutPanelFilterTable;
        private TableLayoutPanel tableLayoutPanelMain;
        private TableLayoutPanel tableLayoutPanelSuperMain;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the tree with the count label, a button column, and the filter
        /// control on the right. Its "All elements" node is removed by the main constructor and
        /// replaced with the runtime root.
        /// </summary>
        private void InitializeComponent()
        {
            TreeNode allElementsNode = new TreeNode("All elements");
            this.buttonLoadFile = new Button();
            this.buttonSaveFile = new Button();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.buttonCollapseAll = new Button();
            this.buttonExpandAll = new Button();
            this.buttonCheckNone = new Button();
            this.buttonCheckAll = new Button();
            this.treeViewFilter = new TreeView();
            this.OpenFileDialog1 = new OpenFileDialog();
            this.SaveFileDialog1 = new SaveFileDialog();
            this.labelFilterConfiguration = new Label();
            this.labelElementCount = new Label();
            this.labelElementCountNumber = new Label();
            this.tableLayoutPanelElementsTable = new TableLayoutPanel();
            this.tableLayoutPanelTotalCount = new TableLayoutPanel();
            this.tableLayoutPanelButtonsTable = new TableLayoutPanel();
            this.tableLayoutPanelFilterTable = new TableLayoutPanel();
            this.tableLayoutPanelMain = new TableLayoutPanel();
            this.tableLayoutPanelSuperMain = new TableLayoutPanel();
            this.ElementFilterControl1 = new ElementFilterControl();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.tableLayoutPanelElementsTable.SuspendLayout();
            this.tableLayoutPanelTotalCount.SuspendLayout();
            this.tableLayoutPanelButtonsTable.SuspendLayout();
            this.tableLayoutPanelFilterTable.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelSuperMain.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonLoadFile
            // 
            this.buttonLoadFile.Anchor = AnchorStyles.None;
            this.buttonLoadFile.AutoSize = true;
            this.buttonLoadFile.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonLoadFile.Location = new Point(6, 328);
            this.buttonLoadFile.MinimumSize = new Size(107, 23);
            this.buttonLoadFile.Name = "buttonLoadFile";
            this.buttonLoadFile.Size = new Size(107, 23);
            this.buttonLoadFile.TabIndex = 17;
            this.buttonLoadFile.Text = "Load From File";
            this.buttonLoadFile.UseVisualStyleBackColor = true;
            this.buttonLoadFile.Click += new EventHandler(this.btLoadFile_Click);
            // 
            // buttonSaveFile
            // 
            this.buttonSaveFile.Anchor = AnchorStyles.None;
            this.buttonSaveFile.AutoSize = true;
            this.buttonSaveFile.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonSaveFile.Location = new Point(6, 299);
            this.buttonSaveFile.MinimumSize = new Size(107, 23);
            this.buttonSaveFile.Name = "buttonSaveFile";
            this.buttonSaveFile.Size = new Size(107, 23);
            this.buttonSaveFile.TabIndex = 16;
            this.buttonSaveFile.Text = "Save To File";
            this.buttonSaveFile.UseVisualStyleBackColor = true;
            this.buttonSaveFile.Click += new EventHandler(this.btSaveFile_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.None;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new Point(3, 3);
            this.buttonCancel.MinimumSize = new Size(107, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(107, 23);
            this.buttonCancel.TabIndex = 20;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.btCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.None;
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new Point(3, 3);
            this.buttonOK.MinimumSize = new Size(107, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(107, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.okButton_Click);
            // 
            // buttonCollapseAll
            // 
            this.buttonCollapseAll.Anchor = AnchorStyles.None;
            this.buttonCollapseAll.AutoSize = true;
            this.buttonCollapseAll.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCollapseAll.Location = new Point(6, 180);
            this.buttonCollapseAll.MinimumSize = new Size(107, 23);
            this.buttonCollapseAll.Name = "buttonCollapseAll";
            this.buttonCollapseAll.Size = new Size(107, 23);
            this.buttonCollapseAll.TabIndex = 13;
            this.buttonCollapseAll.Text = "Collapse All";
            this.buttonCollapseAll.UseVisualStyleBackColor = true;
            this.buttonCollapseAll.Click += new EventHandler(this.collapseAllButton_Click);
            // 
            // buttonExpandAll
            // 
            this.buttonExpandAll.Anchor = AnchorStyles.None;
            this.buttonExpandAll.AutoSize = true;
            this.buttonExpandAll.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonExpandAll.Location = new Point(6, 151);
            this.buttonExpandAll.MinimumSize = new Size(107, 23);
            this.buttonExpandAll.Name = "buttonExpandAll";
            this.buttonExpandAll.Size = new Size(107, 23);
            this.buttonExpandAll.TabIndex = 12;
            this.buttonExpandAll.Text = "Expand all";
            this.buttonExpandAll.UseVisualStyleBackColor = true;
            this.buttonExpandAll.Click += new EventHandler(this.expandAllButton_Click);
            // 
            // buttonCheckNone
            // 
            this.buttonCheckNone.Anchor = AnchorStyles.None;
            this.buttonCheckNone.AutoSize = true;
            this.buttonCheckNone.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCheckNone.Location = new Point(6, 32);
            this.buttonCheckNone.MinimumSize = new Size(107, 23);
            this.buttonCheckNone.Name = "buttonCheckNone";
            this.buttonCheckNone.Size = new Size(107, 23);
            this.buttonCheckNone.TabIndex = 11;
            this.buttonCheckNone.Text = "Check None";
            this.buttonCheckNone.UseVisualStyleBackColor = true;
            this.buttonCheckNone.Click += new EventHandler(this.checknoneButton_Click);
            // 
            // buttonCheckAll
            // 
            this.buttonCheckAll.Anchor = AnchorStyles.None;
            this.buttonCheckAll.AutoSize = true;
            this.buttonCheckAll.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCheckAll.Location = new Point(6, 3);
            this.buttonCheckAll.MinimumSize = new Size(107, 23);
            this.buttonCheckAll.Name = "buttonCheckAll";
            this.buttonCheckAll.Size = new Size(107, 23);
            this.buttonCheckAll.TabIndex = 10;
            this.buttonCheckAll.Text = "Check All";
            this.buttonCheckAll.UseVisualStyleBackColor = true;
            this.buttonCheckAll.Click += new EventHandler(this.checkAllButton_Click);
            // 
            // treeViewFilter
            // 
            this.treeViewFilter.CheckBoxes = true;
            this.treeViewFilter.Dock = DockStyle.Fill;
            this.treeViewFilter.Location = new Point(3, 3);
            this.treeViewFilter.Name = "treeViewFilter";
            allElementsNode.Name = "rootTreeNode";
            allElementsNode.Text = "All elements";
            this.treeViewFilter.Nodes.AddRange(new TreeNode[] { allElementsNode });
            this.treeViewFilter.Size = new Size(297, 492);
            this.treeViewFilter.TabIndex = 8;
            this.treeViewFilter.AfterCheck += new TreeViewEventHandler(this.treeViewFilter_AfterCheck);
            // 
            // OpenFileDialog1
            // 
            this.OpenFileDialog1.DefaultExt = "xml";
            this.OpenFileDialog1.Filter = "XML files|*.xml";
            this.OpenFileDialog1.Title = "Load filter";
            // 
            // SaveFileDialog1
            // 
            this.SaveFileDialog1.DefaultExt = "xml";
            this.SaveFileDialog1.Filter = "XML Files|*.xml";
            this.SaveFileDialog1.Title = "Save filter...";
            // 
            // labelFilterConfiguration
            // 
            this.labelFilterConfiguration.AutoSize = true;
            this.labelFilterConfiguration.BackColor = SystemColors.Control;
            this.labelFilterConfiguration.Location = new Point(3, 0);
            this.labelFilterConfiguration.Name = "labelFilterConfiguration";
            this.labelFilterConfiguration.Size = new Size(94, 13);
            this.labelFilterConfiguration.TabIndex = 18;
            this.labelFilterConfiguration.Text = "Filter Configuration";
            // 
            // labelElementCount
            // 
            this.labelElementCount.Anchor = AnchorStyles.Left;
            this.labelElementCount.AutoSize = true;
            this.labelElementCount.Location = new Point(3, 0);
            this.labelElementCount.Name = "labelElementCount";
            this.labelElementCount.Size = new Size(125, 13);
            this.labelElementCount.TabIndex = 19;
            this.labelElementCount.Text = "Total Selected Elements:";
            // 
            // labelElementCountNumber
            // 
            this.labelElementCountNumber.Anchor = AnchorStyles.Left;
            this.labelElementCountNumber.AutoSize = true;
            this.labelElementCountNumber.Location = new Point(134, 0);
            this.labelElementCountNumber.Name = "labelElementCountNumber";
            this.labelElementCountNumber.Size = new Size(13, 13);
            this.labelElementCountNumber.TabIndex = 20;
            this.labelElementCountNumber.Text = "0";
            // 
            // tableLayoutPanelElementsTable
            // 
            this.tableLayoutPanelElementsTable.AutoSize = true;
            this.tableLayoutPanelElementsTable.ColumnCount = 1;
            this.tableLayoutPanelElementsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelElementsTable.Controls.Add(this.tableLayoutPanelTotalCount, 0, 1);
            this.tableLayoutPanelElementsTable.Controls.Add(this.treeViewFilter, 0, 0);
            this.tableLayoutPanelElementsTable.Dock = DockStyle.Fill;
            this.tableLayoutPanelElementsTable.Location = new Point(3, 3);
            this.tableLayoutPanelElementsTable.Name = "tableLayoutPanelElementsTable";
            this.tableLayoutPanelElementsTable.RowCount = 2;
            this.tableLayoutPanelElementsTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelElementsTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelElementsTable.Size = new Size(303, 517);
            this.tableLayoutPanelElementsTable.TabIndex = 21;
            // 
            // tableLayoutPanelTotalCount
            // 
            this.tableLayoutPanelTotalCount.AutoSize = true;
            this.tableLayoutPanelTotalCount.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelTotalCount.ColumnCount = 2;
            this.tableLayoutPanelTotalCount.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelTotalCount.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelTotalCount.Controls.Add(this.labelElementCount, 0, 0);
            this.tableLayoutPanelTotalCount.Controls.Add(this.labelElementCountNumber, 1, 0);
            this.tableLayoutPanelTotalCount.Location = new Point(3, 501);
            this.tableLayoutPanelTotalCount.Name = "tableLayoutPanelTotalCount";
            this.tableLayoutPanelTotalCount.RowCount = 1;
            this.tableLayoutPanelTotalCount.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelTotalCount.Size = new Size(150, 13);
            this.tableLayoutPanelTotalCount.TabIndex = 22;
            // 
            // tableLayoutPanelButtonsTable
            // 
            this.tableLayoutPanelButtonsTable.AutoSize = true;
            this.tableLayoutPanelButtonsTable.ColumnCount = 1;
            this.tableLayoutPanelButtonsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelButtonsTable.Controls.Add(this.tableLayoutPanel2, 0, 10);
            this.tableLayoutPanelButtonsTable.Controls.Add(this.buttonCheckAll, 0, 0);
            this.tableLayoutPanelButtonsTable.Controls.Add(this.tableLayoutPanel1, 0, 9);
            this.tableLayoutPanelButtonsTable.Controls.Add(this.buttonCheckNone, 0, 1);
            this.tableLayoutPanelButtonsTable.Controls.Add(this.buttonExpandAll, 0, 3);
            this.tableLayoutPanelButtonsTable.Controls.Add(this.buttonLoadFile, 0, 7);
            this.tableLayoutPanelButtonsTable.Controls.Add(this.buttonCollapseAll, 0, 4);
            this.tableLayoutPanelButtonsTable.Controls.Add(this.buttonSaveFile, 0, 6);
            this.tableLayoutPanelButtonsTable.Dock = DockStyle.Fill;
            this.tableLayoutPanelButtonsTable.Location = new Point(317, 3);
            this.tableLayoutPanelButtonsTable.Margin = new Padding(8, 3, 8, 3);
            this.tableLayoutPanelButtonsTable.Name = "tableLayoutPanelButtonsTable";
            this.tableLayoutPanelButtonsTable.RowCount = 11;
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelButtonsTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelButtonsTable.Size = new Size(119, 517);
            this.tableLayoutPanelButtonsTable.TabIndex = 22;
            // 
            // tableLayoutPanelFilterTable
            // 
            this.tableLayoutPanelFilterTable.AutoSize = true;
            this.tableLayoutPanelFilterTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelFilterTable.ColumnCount = 1;
            this.tableLayoutPanelFilterTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelFilterTable.Controls.Add(this.labelFilterConfiguration, 0, 0);
            this.tableLayoutPanelFilterTable.Controls.Add(this.ElementFilterControl1, 0, 1);
            this.tableLayoutPanelFilterTable.Dock = DockStyle.Fill;
            this.tableLayoutPanelFilterTable.Location = new Point(447, 3);
            this.tableLayoutPanelFilterTable.Name = "tableLayoutPanelFilterTable";
            this.tableLayoutPanelFilterTable.RowCount = 2;
            this.tableLayoutPanelFilterTable.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelFilterTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelFilterTable.Size = new Size(193, 517);
            this.tableLayoutPanelFilterTable.TabIndex = 23;
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 3;
            this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelElementsTable, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelFilterTable, 2, 0);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelButtonsTable, 1, 0);
            this.tableLayoutPanelMain.Dock = DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new Point(7, 7);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 1;
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Size = new Size(643, 523);
            this.tableLayoutPanelMain.TabIndex = 24;
            // 
            // tableLayoutPanelSuperMain
            // 
            this.tableLayoutPanelSuperMain.AutoSize = true;
            this.tableLayoutPanelSuperMain.ColumnCount = 1;
            this.tableLayoutPanelSuperMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelSuperMain.Controls.Add(this.tableLayoutPanelMain, 0, 0);
            this.tableLayoutPanelSuperMain.Dock = DockStyle.Fill;
            this.tableLayoutPanelSuperMain.Location = new Point(0, 0);
            this.tableLayoutPanelSuperMain.Name = "tableLayoutPanelSuperMain";
            this.tableLayoutPanelSuperMain.Padding = new Padding(4);
            this.tableLayoutPanelSuperMain.RowCount = 1;
            this.tableLayoutPanelSuperMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelSuperMain.Size = new Size(657, 537);
            this.tableLayoutPanelSuperMain.TabIndex = 25;
            // 
            // ElementFilterControl1
            // 
            this.ElementFilterControl1.AutoSize = true;
            this.ElementFilterControl1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ElementFilterControl1.CancelButtonVisible = false;
            this.ElementFilterControl1.Dock = DockStyle.Fill;
            this.ElementFilterControl1.Location = new Point(3, 16);
            ((Control)this.ElementFilterControl1).MinimumSize = new Size(171, 278);
            this.ElementFilterControl1.Name = "ElementFilterControl1";
            this.ElementFilterControl1.Size = new Size(187, 498);
            this.ElementFilterControl1.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 0, 0);
            this.tableLayoutPanel1.Location = new Point(3, 447);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(113, 29);
            this.tableLayoutPanel1.TabIndex = 26;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanel2.Location = new Point(3, 482);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.Size = new Size(113, 29);
            this.tableLayoutPanel2.TabIndex = 27;
            // 
            // FormElementFiltering
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(657, 537);
            this.Controls.Add(this.tableLayoutPanelSuperMain);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Location = new Point(50, 50);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(543, 451);
            this.Name = "FormElementFiltering";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Filter Elements";
            this.FormClosing += new FormClosingEventHandler(this.fElementFiltering_FormClosing);
            this.Load += new EventHandler(this.fElementFiltering_Load);
            this.tableLayoutPanelElementsTable.ResumeLayout(false);
            this.tableLayoutPanelElementsTable.PerformLayout();
            this.tableLayoutPanelTotalCount.ResumeLayout(false);
            this.tableLayoutPanelTotalCount.PerformLayout();
            this.tableLayoutPanelButtonsTable.ResumeLayout(false);
            this.tableLayoutPanelButtonsTable.PerformLayout();
            this.tableLayoutPanelFilterTable.ResumeLayout(false);
            this.tableLayoutPanelFilterTable.PerformLayout();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.tableLayoutPanelSuperMain.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
