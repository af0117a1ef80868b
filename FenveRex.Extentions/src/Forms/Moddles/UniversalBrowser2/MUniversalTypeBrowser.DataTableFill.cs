/*
 * Builds the browser's views of a Revit document's family types: a category, family and type tree,
 * plus DataTable rows that describe each type. The tree builders collect the element types of each
 * category id, keep the FamilySymbols, and group them by family name in ascending order. Each node
 * is tagged with a TreeNodeTagInfo holding the category id, a family or type id, and a 128×128
 * preview for type nodes. The assembly methods fill _dataTableAssemblies, imageListAssemblies and
 * assemblyListView together, linking each row, image and list item through the type's integer id.
 * Only the filtered replace method clears its table, images and list first, and the two-argument
 * FillDataTable clears only the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Controls;
using FenveRex.NetworkLicense;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;
using System.Drawing;
using System.Data;

namespace FenveRex.Extentions.Forms.Moddles.UniversalBrowser2
{
    public partial class MUniversalTypeBrowser : UserControl
    {
        /// <summary>
        /// Adds one category node for each id in familyHash that has element types. The tree is not
        /// cleared first, so a second call adds every category again.
        /// </summary>
        private void fillTreeView()
        {
            foreach (var key in familyHash)
            {
                //the categoryId is the key in the dictionary
                //column CategoryId in the datatable contains the key

                FilteredElementCollector ElementCollector = new FilteredElementCollector(_document);
                IList<Element> symbols = ElementCollector.OfCategoryId(key).WhereElementIsElementType().ToElements();

                // Guards the symbols[0] read below. A category whose types include no FamilySymbol
                // still gets a category node, but the node has no children.
                if (symbols.Count != 0)
                {
                    var elementClassTypesSelection =
                     from x in symbols
                     where x is FamilySymbol
                     let y = (FamilySymbol)x
                     select new
                     {
                         Name = y.Name,
                         FamilyName = y.Family.Name,
                         Symbol = y
                     };


                    // Types are grouped by family name, and the groups are ordered ascending by
                    // that name; types keep collector order inside a group. For example, families
                    // "B" and "A" become nodes A then B. Two families sharing one name merge into
                    // a single node.
                    var familySymbolsFound =
                    from x in elementClassTypesSelection
                    where x is object
                    group x.Symbol by x.FamilyName into grp
                    orderby grp.Key
                    select grp;

                    //First category node
                    TreeNode node = new TreeNode(symbols[0].Category.Name);
                    // The null family or type id and the null image mark this node as category
                    // level.
                    node.Tag = new TreeNodeTagInfo(key, null, null);

                    //each symbol from the category will create a group with the
                    //respective familyname as a key
                    //each group will display as a node and inside the group there will be 
                    //the family symbols
                    foreach (var group in familySymbolsFound)
                    {
                        TreeNode node2 = new TreeNode(group.Key);
                        FamilySymbol familySymbol = null;
                        foreach (FamilySymbol fs in group)
                        {
                            TreeNode node3 = new TreeNode(fs.Name);
                            familySymbol = fs;
                            TreeNodeTagInfo treeNodeTagInfo;
                            // When changeImage is set and the category is one of the two ids
                            // checked below, the preview comes from the symbol that GetAssemblyId
                            // returns. Every other case uses fs's own preview, but the node's id
                            // stays fs.Id either way.
                            if (changeImage)
                            {
                                ElementId assemblyId = null;
                                if (key.IntegerValue == -2000014)
                                {
                                    assemblyId = GetAssemblyId(fs);
                                }
                                else if (key.IntegerValue == -2000023)
                                {
                                    assemblyId = GetAssemblyId(fs);
                                }

                                // A null id falls back to fs's own preview.
                                if (assemblyId != null)
                                {
                                    var assemblyElement = CollectorUtils.GetElement(_document, assemblyId);
                                    // The cast throws InvalidCastException if the returned element
                                    // is not a FamilySymbol.
                                    FamilySymbol assemblySymbol = (FamilySymbol)assemblyElement;
                                    treeNodeTagInfo = new TreeNodeTagInfo(key, fs.Id, assemblySymbol.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                }
                                else
                                {
                                    treeNodeTagInfo = new TreeNodeTagInfo(key, fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                }
                            }
                            else
                            {
                                treeNodeTagInfo = new TreeNodeTagInfo(key, fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                            }
                            node3.Tag = treeNodeTagInfo;
                            node2.Nodes.Add(node3);
                        }
                        // The family node takes the family id of the last type in its group. When
                        // names merge, this is the last family seen.
                        node2.Tag = new TreeNodeTagInfo(key, familySymbol.Family.Id, null);
                        node.Nodes.Add(node2);
                    }

                    familyTree.Nodes.Add(node);


                }
            }
        }

        /// <summary>
        /// Appends one row per FamilySymbol type in the category and skips other element types.
        /// InstanceID and CustomGroupingField are left unset.
        /// </summary>
        private void FillDataTable(ElementId categoryId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            IList<Element> typesOnCategory = collector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();
            //From collector from doc I need
            //CategoryId
            //CategoryName
            //FamilyName
            //Type Name
            //Type ID

            foreach (Element e in typesOnCategory)
            {
                if (e is FamilySymbol)
                {
                    FamilySymbol symbol = (FamilySymbol)e;
                    DataRow symbolRow = DataTable.NewRow();

                    symbolRow["CategoryID"] = symbol.Category.Id;
                    symbolRow["CategoryName"] = symbol.Category.Name;
                    symbolRow["FamilyID"] = symbol.Family.Id;
                    symbolRow["FamilyName"] = symbol.Family.Name;
                    symbolRow["TypeID"] = symbol.Id;
                    symbolRow["TypeName"] = symbol.Name;
                    _dataTable.Rows.Add(symbolRow);
                }
            }
        }


        /// <summary>
        /// Appends one row for each selected instance, giving its type's category, family and type
        /// ids and names, plus the instance id.
        /// </summary>
        private void FillDataTableAssemblies(ElementId categoryId, List<int> selectedElementsIds)
        {
            Dictionary<Family, string> fams = new Dictionary<Family, string>();
            List<Family> families = new List<Family>();
            List<string> symbols = new List<string>();
            List<FamilyInstance> symbols2 = new List<FamilyInstance>();

            // Every id must resolve to a FamilyInstance; any other element makes the cast below
            // throw.
            foreach (var selectedElementId in selectedElementsIds)
            {
                var incomingFamilyInstance = CollectorUtils.GetElement(_document, selectedElementId);
                FamilyInstance incomingFamInst = (FamilyInstance)incomingFamilyInstance;
                symbols2.Add(incomingFamInst);
                symbols.Add(incomingFamInst.Symbol.Name);
                families.Add(incomingFamInst.Symbol.Family);
                // Keyed by the Family object, which the host hands out anew on each call: instances
                // of one family are keyed apart.
                fams.Add(incomingFamInst.Symbol.Family, incomingFamInst.Symbol.Name);
            }


            // index pairs the n-th dictionary entry with the n-th selected instance. InstanceID is
            // therefore right only while fams enumerates in the order the ids were added.
            int index = 0;
            foreach (KeyValuePair<Family, string> keyValuePair in fams)
            {
                var incomingFamilyInstance = symbols2[index];
                index = ++index;

                //the most importantl KeyValuePair<Family, string> of FamilyName and page name (to find the symbol)

                foreach (FamilySymbol symbol in keyValuePair.Key.Symbols)
                {
                    // Finds the family's type whose name equals the instance's type name, and
                    // break keeps it to one row. For example, selecting instances 101 and 202
                    // gives two rows with InstanceID 101 and 202.
                    if (symbol.Name == keyValuePair.Value)
                    {
                        DataRow symbolRow = DataTable.NewRow();

                        symbolRow["CategoryID"] = symbol.Category.Id;
                        symbolRow["CategoryName"] = symbol.Category.Name;
                        symbolRow["FamilyID"] = keyValuePair.Key.Id;
                        symbolRow["FamilyName"] = keyValuePair.Key.Name;
                        symbolRow["TypeID"] = symbol.Id;
                        symbolRow["TypeName"] = symbol.Name;
                        symbolRow["InstanceID"] = incomingFamilyInstance.Id;
                        _dataTable.Rows.Add(symbolRow);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Lists every type of each matching family in _dataTableAssemblies and assemblyListView.
        /// Each type also gets its preview stored under its id. Rows and items are appended without
        /// clearing.
        /// </summary>
        private void FillDataTableAssembliesForReplace(ElementId categoryId)
        {
            // Both checked category ids pick the same prefix; every other id keeps the initial
            // value.
            string prefix = "";
            if (categoryId.IntegerValue == -2000014)
            {
                prefix = WindowsAssemblyName.AssemblyNameConst;
            }
            else if (categoryId.IntegerValue == -2000023)
            {
                prefix = WindowsAssemblyName.AssemblyNameConst;
            }
            FilteredElementCollector collector = new FilteredElementCollector(_document);
            // The category here is fixed, so categoryId affects only the prefix. Without
            // WhereElementIsElementType the collector returns both instances and types, so both
            // branches below run.
            var cableTrayAssemblies = collector.OfCategory(BuiltInCategory.OST_Windows).ToElements();

            // Keying by family id lets each family enter once, whether it is reached through an
            // instance or through a type.
            Dictionary<ElementId, Family> families = new Dictionary<ElementId, Family>();

            foreach (Element symbol in cableTrayAssemblies)
            {
                if (symbol is FamilyInstance)
                {
                    FamilyInstance fInst = (FamilyInstance)symbol;
                    if (isPrefixInStartOfFamilyName(fInst.Symbol.Family.Name, prefix))
                    {
                        if (!families.Keys.Contains(fInst.Symbol.Family.Id))
                        {
                            families.Add(fInst.Symbol.Family.Id, fInst.Symbol.Family);
                        }
                    }
                }
                else if (symbol is FamilySymbol)
                {
                    FamilySymbol fSymbol = (FamilySymbol)symbol;
                    if (isPrefixInStartOfFamilyName(fSymbol.Family.Name, prefix))
                    {
                        if (!families.Keys.Contains(fSymbol.Family.Id))
                        {
                            families.Add(fSymbol.Family.Id, fSymbol.Family);
                        }
                    }
                }
            }


            // Each stored family expands to all of its types, so each type yields one row, one
            // image and one list item.
            foreach (KeyValuePair<ElementId, Family> keyValuePair in families)
            {
                foreach (FamilySymbol symbol in keyValuePair.Value.Symbols)
                {
                    DataRow symbolRow = _dataTableAssemblies.NewRow();

                    symbolRow["CategoryID"] = symbol.Category.Id;
                    symbolRow["CategoryName"] = symbol.Category.Name;
                    symbolRow["FamilyID"] = keyValuePair.Key;
                    symbolRow["FamilyName"] = keyValuePair.Value.Name;
                    symbolRow["TypeID"] = symbol.Id;
                    symbolRow["TypeName"] = symbol.Name;
                    _dataTableAssemblies.Rows.Add(symbolRow);

                    //after fill the datatable, then we start building the listview
                    ListViewItem item = new ListViewItem();
                    // A null preview is replaced by a blank 128×128 bitmap, so every item has an
                    // image under its key.
                    Bitmap bitmap = symbol.GetPreviewImage(new System.Drawing.Size(128, 128));

                    if (bitmap == null)
                    {
                        bitmap = new Bitmap(128, 128);
                    }

                    imageListAssemblies.Images.Add(symbol.Id.IntegerValue.ToString(), bitmap);
                    // The symbol is fetched again by id and cast, and the list text comes from
                    // that copy's description parameter.
                    var value = CollectorUtils.GetElement(_document, symbol.Id);
                    FamilySymbol fSym = (FamilySymbol)value;
                    // The cast throws if the parameter value is a non-string object; a null value
                    // leaves the text null.
                    item.Text = (string)ParameterUtils.GetParameterValue(fSym, BuiltInParameter.ALL_MODEL_DESCRIPTION);
                    item.ImageKey = symbol.Id.IntegerValue.ToString();
                    item.Tag = symbol.Id;
                    assemblyListView.Items.Add(item);
                }
            }

            assemblyListView.Refresh();
        }

        /// <summary>
        /// Rebuilds the assembly table, image list and list view from an id set. A Family id adds
        /// all its types, a FamilySymbol id adds just that type, and any other element is skipped.
        /// </summary>
        public void FillDataTableAssembliesForReplaceFiltered(HashSet<ElementId> filteredFamilies)
        {
            DocumentUtils.GetAllDocuments(_document);

            FilteredElementCollector collector = new FilteredElementCollector(_document);
            var cableTrayAssemblies = collector.OfCategory(BuiltInCategory.OST_Windows).ToElements();

            //Clean the lists
            _dataTableAssemblies.Clear();
            // Clearing the table, images and list first keeps repeat calls from stacking entries
            // and image keys.
            imageListAssemblies.Images.Clear();
            assemblyListView.Clear();

            //uses the hashed filter ids to get the family or family symbols, to build the datatable again
            foreach (ElementId e in filteredFamilies)
            {
                var element = CollectorUtils.GetElement(_document, e);

                // A Family expands to every type it holds, so one id can yield many rows.
                if (element is Family)
                {
                    Family f = element as Family;
                    foreach (FamilySymbol symbol in f.Symbols)
                    {
                        DataRow symbolRow = _dataTableAssemblies.NewRow();

                        symbolRow["CategoryID"] = symbol.Category.Id;
                        symbolRow["CategoryName"] = symbol.Category.Name;
                        symbolRow["FamilyID"] = f.Id;
                        symbolRow["FamilyName"] = f.Name;
                        symbolRow["TypeID"] = symbol.Id;
                        symbolRow["TypeName"] = symbol.Name;
                        _dataTableAssemblies.Rows.Add(symbolRow);

                        //after fill the datatable, then we start building the listview
                        ListViewItem item = new ListViewItem();
                        Bitmap bitmap = symbol.GetPreviewImage(new System.Drawing.Size(128, 128));

                        if (bitmap == null)
                        {
                            bitmap = new Bitmap(128, 128);
                        }

                        imageListAssemblies.Images.Add(symbol.Id.IntegerValue.ToString(), bitmap);
                        // List text is the description parameter; image and tag follow the same id
                        // scheme as the unfiltered method.
                        item.Text = (string)ParameterUtils.GetParameterValue(symbol, BuiltInParameter.ALL_MODEL_DESCRIPTION);
                        item.ImageKey = symbol.Id.IntegerValue.ToString();
                        item.Tag = symbol.Id;
                        assemblyListView.Items.Add(item);
                    }
                }
                else if (element is FamilySymbol)
                {
                    // A single type id yields exactly one row and item; InstanceID is not set on
                    // these rows.
                    FamilySymbol symbol = element as FamilySymbol;
                    DataRow symbolRow = _dataTableAssemblies.NewRow();

                    symbolRow["CategoryID"] = symbol.Category.Id;
                    symbolRow["CategoryName"] = symbol.Category.Name;
                    symbolRow["FamilyID"] = symbol.Family.Id;
                    symbolRow["FamilyName"] = symbol.Family.Name;
                    symbolRow["TypeID"] = symbol.Id;
                    symbolRow["TypeName"] = symbol.Name;
                    _dataTableAssemblies.Rows.Add(symbolRow);

                    //after fill the datatable, then we start building the listview
                    ListViewItem item = new ListViewItem();
                    Bitmap bitmap = symbol.GetPreviewImage(new System.Drawing.Size(128, 128));

                    if (bitmap == null)
                    {
                        bitmap = new Bitmap(128, 128);
                    }

                    imageListAssemblies.Images.Add(symbol.Id.IntegerValue.ToString(), bitmap);
                    item.Text = (string)ParameterUtils.GetParameterValue(symbol, BuiltInParameter.ALL_MODEL_DESCRIPTION);
                    item.ImageKey = symbol.Id.IntegerValue.ToString();
                    item.Tag = symbol.Id;
                    assemblyListView.Items.Add(item);
                }
            }
            assemblyListView.Refresh();
        }

        /// <summary>
        /// Returns true when prefix occurs anywhere in name, not only at its start, and the match
        /// is ordinal and case-sensitive.
        /// </summary>
        public bool isPrefixInStartOfFamilyName(string name, string prefix)
        {
            return name.Contains(prefix);
        }


        /// <summary>
        /// Rebuilds the tree and appends table rows for each category id in one pass. Unlike
        /// fillTreeView, it clears the tree first and always uses each type's own preview.
        /// </summary>
        private void FillDataTable(HashSet<ElementId> familiesHash, Func<string,string> getCustomGroupingFieldFromTypeName)
        {
            // Only the tree is cleared; rows already in the data table remain and new ones are
            // appended.
            this.familyTree.Nodes.Clear();

            foreach (var key in familiesHash)
            {
                FilteredElementCollector ElementCollector = new FilteredElementCollector(_document);
                IList<Element> symbols = ElementCollector.OfCategoryId(key).WhereElementIsElementType().ToElements();

                if (symbols.Count != 0)
                {
                    var elementClassTypesSelection =
                     from x in symbols
                     where x is FamilySymbol
                     let y = (FamilySymbol)x
                     select new
                     {
                         Name = y.Name,
                         FamilyName = y.Family.Name,
                         Symbol = y
                     };

                    var familySymbolsFound =
                    from x in elementClassTypesSelection
                    where x is object
                    group x.Symbol by x.FamilyName into grp
                    orderby grp.Key
                    select grp;

                    //fill Tree view
                    TreeNode node = new TreeNode(symbols[0].Category.Name);
                    // The null family or type id and the null image mark this node as category
                    // level.
                    node.Tag = new TreeNodeTagInfo(key, null, null);
                    foreach (var group in familySymbolsFound)
                    {
                        TreeNode node2 = new TreeNode(group.Key);
                        FamilySymbol familySymbol = null;
                        foreach (FamilySymbol fs in group)
                        {
                            TreeNode node3 = new TreeNode(fs.Name);
                            familySymbol = fs;
                            TreeNodeTagInfo treeNodeTagInfo = new TreeNodeTagInfo(key, fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                            node3.Tag = treeNodeTagInfo;
                            node2.Nodes.Add(node3);
                        }
                        // The group is never empty, so familySymbol is set here; the family node
                        // carries the id of the last type's family.
                        node2.Tag = new TreeNodeTagInfo(key, familySymbol.Family.Id, null);
                        node.Nodes.Add(node2);
                    }
                    familyTree.Nodes.Add(node);


                    //fill datatble
                    foreach (Element e in symbols)
                    {
                        if (e is FamilySymbol)
                        {
                            FamilySymbol symbol = (FamilySymbol)e;
                            DataRow symbolRow = this.DataTable.NewRow();

                            symbolRow["CategoryID"] = symbol.Category.Id;
                            symbolRow["CategoryName"] = symbol.Category.Name;
                            symbolRow["FamilyID"] = symbol.Family.Id;
                            symbolRow["FamilyName"] = symbol.Family.Name;
                            symbolRow["TypeID"] = symbol.Id;
                            symbolRow["TypeName"] = symbol.Name;
                            // The delegate is called once per FamilySymbol type with that type's
                            // name, and its return is stored as the row's grouping value.
                            symbolRow["CustomGroupingField"] = getCustomGroupingFieldFromTypeName.Invoke(symbol.Name);
                            _dataTable.Rows.Add(symbolRow);
                        }
                    }
                }
            }
        }
    }
}
