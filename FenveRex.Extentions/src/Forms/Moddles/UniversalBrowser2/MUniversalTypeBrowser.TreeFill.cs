/*
 * Builds the type browser's family tree from one of two sources: the rows of _dataTable for a
 * single category, or a set of element ids supplied by the caller. fillTreeView groups table rows
 * by family name under one category node. fillTreeViewFiltered walks the category ids in
 * familyHash and either nests each Family's symbols under its category, or, once it meets a
 * FamilySymbol id, builds a deeper tree grouped by type mark, a custom grouping delegate and
 * symbol name. Each type node gets a 128x128 preview image, taken from an assembly symbol found by
 * GetAssemblyId for windows and doors when changeImage is set, and from the type itself otherwise.
 * FindCreateCustomGroupingNode looks up existing grouping nodes by their text so that repeated
 * labels are merged. Both fill methods end by selecting and expanding the first root node and
 * refreshing ListViewImages.
 */
#region using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;
using NordeMex.MepUtils;
using FenveRex.Extentions.Common.Controls;
using NordeMex.ElementExtentions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
#endregion

namespace FenveRex.Extentions.Forms.Moddles.UniversalBrowser2
{
     
    public partial class MUniversalTypeBrowser : UserControl
    {

        #region Private members

        /// <summary>
        /// Rebuilds familyTree from _dataTable, whose rows must carry FamilyName, TypeName and
        /// TypeId columns, plus InstanceId when changeImage is set. The result is one category node
        /// tagged with catId, holding one node per family name in alphabetical order and one node
        /// per row beneath each family. Any existing nodes are discarded first.
        /// </summary>
        private void fillTreeView(ElementId catId)
        {
            // The grouping is deferred and runs when the foreach below enumerates it. Rows with an
            // equal FamilyName string share one family node.
            var query =
                from r in _dataTable.AsEnumerable()
                group r by r["FamilyName"].ToString() into grouping
                orderby grouping.Key
                select grouping;

            familyTree.Nodes.Clear();

            // Set by the first row processed, so the category node takes its text from that row's
            // type category. With an empty table the node keeps an empty label but is still added
            // to the tree.
            bool firstNodeCat = false;
            TreeNode catNode = new TreeNode();
            catNode.Tag = new TreeNodeTagInfo(catId, null, null);

            foreach (var grouping in query)
            {
                var familyNode = new TreeNode(grouping.Key);

                // Reassigned on every row, so after the inner loop it holds the symbol of the
                // group's last row. That symbol's Family.Id tags the family node.
                FamilySymbol firstFamilySymbol = null;

                // добавляем каждый type
                foreach (System.Data.DataRow row in grouping)
                {
                    TreeNode typeNode = new TreeNode(row["TypeName"].ToString());

                    var typeId = (ElementId)row["TypeId"];
                    Element type = CollectorUtils.GetElement(_document, typeId);

                    if (!firstNodeCat)
                    {
                        catNode.Text = type.Category.Name;
                        firstNodeCat = true;
                    }

                    // Every TypeId must resolve to a FamilySymbol; otherwise this cast throws
                    // InvalidCastException, which this method does not catch.
                    firstFamilySymbol = (FamilySymbol)type;
                    
                    TreeNodeTagInfo tagInfo = null;

                    if (changeImage)
                    {
                        // Определить сборку
                        
                        
                        ElementId assemblyId = null;
                        // Only the window and door categories look for an assembly on the type
                        // itself; other categories go straight to the instance fallback below.
                        if (catId.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            assemblyId = GetAssemblyId(type);
                        }
                        else if (catId.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            assemblyId = GetAssemblyId(type);
                        }

                        // This fallback runs when the type yields no single assembly id. It reads
                        // the row's InstanceId and passes that instance to GetAssemblyId, which
                        // checks both the instance and its symbol. A failing cast or lookup is
                        // logged and leaves assemblyId null, so the type's own preview is used.
                        if (assemblyId == null)
                        {
                            try
                            {

                               var rowInstanceId = (ElementId)row["InstanceId"];
                               if(rowInstanceId != null)
                               {
                                 Element instElem = CollectorUtils.GetElement(_document, rowInstanceId);
                                 assemblyId = GetAssemblyId(instElem);
                               }
                            }
                            catch (System.Exception exception)
                            {
                                DebugUtils.WriteLine(exception);
                            }
                        }


                         // When an assembly id is found, the node shows the assembly symbol's
                         // preview instead of the type's, while the tag still stores the row's
                         // TypeId. The assembly element must be a FamilySymbol for this cast to
                         // succeed.
                         if (assemblyId != null)
                        {
                            var assemblyElem = CollectorUtils.GetElement(_document, assemblyId);
                            var assemblyFamilySymbol = (FamilySymbol)assemblyElem;

                            tagInfo = new TreeNodeTagInfo(catId, (ElementId)row["TypeId"], assemblyFamilySymbol.GetPreviewImage(new System.Drawing.Size(128, 128)));
                        }
                        else
                        {
                            tagInfo = new TreeNodeTagInfo(catId, (ElementId)row["TypeId"], firstFamilySymbol.GetPreviewImage(new System.Drawing.Size(128, 128)));
                        }

                    }
                    else
                    {
                        tagInfo = new TreeNodeTagInfo(catId, (ElementId)row["TypeId"], firstFamilySymbol.GetPreviewImage(new System.Drawing.Size(128, 128)));
                    }

                    typeNode.Tag = tagInfo;
                    familyNode.Nodes.Add(typeNode);
                }

                // Groups produced by group-by always contain at least one row, so
                // firstFamilySymbol is set here. The family node's tag holds the category and the
                // family id, with no image.
                familyNode.Tag = new TreeNodeTagInfo(catId, firstFamilySymbol.Family.Id, null);
                catNode.Nodes.Add(familyNode);
            }

            familyTree.Nodes.Add(catNode);
            if (familyTree.Nodes.Count > 0)
            {
                //Reset the SelectedNode property.
                familyTree.SelectedNode = null;
                //SelectedNode property back to first node
                familyTree.SelectedNode = familyTree.Nodes[0];
                //Force a refresh as AfterSelect code is no longer executed here.
                if(familyTree.SelectedNode != null)
                {
                  familyTree.SelectedNode.Expand();
                }
                ListViewImages.Refresh();
            }
            else
            {
             ListViewImages.Clear();
            }
        }

        
        /// <summary>
        /// Reads the parameter named by WindowsAssemblyName.AssemblyParameterName twice, once from
        /// the element and once from its type; a FamilySymbol argument supplies both reads itself.
        /// It returns an id only when exactly one reading is set or both agree. For example,
        /// instance set and type null gives the instance id; both set to the same id gives that id.
        /// Both set but different, both null, or an element that is neither a FamilyInstance nor a
        /// FamilySymbol (including null) gives null. The casts require each parameter value to be
        /// an ElementId or null.
        /// </summary>
        public ElementId GetAssemblyId(Element window)
        {
            ElementId assemblyId_1 = null;
            ElementId assemblyId_2 = null;
            if (window is FamilyInstance)
            {
                var windowIns = window as FamilyInstance;

                // assemblyId_2 holds the instance-level value and assemblyId_1 the value on the
                // instance's type.
                assemblyId_2 = (ElementId)windowIns.GetParameterValue(WindowsAssemblyName.AssemblyParameterName);

                assemblyId_1 = (ElementId)(windowIns.Symbol).GetParameterValue(WindowsAssemblyName.AssemblyParameterName);
            }
            else if (window is FamilySymbol)
            {
                assemblyId_2 = (ElementId)window.GetParameterValue(WindowsAssemblyName.AssemblyParameterName);

                assemblyId_1 = (ElementId)((FamilySymbol)window).GetParameterValue(WindowsAssemblyName.AssemblyParameterName);
            }

            if (assemblyId_1 != null && assemblyId_2 == null)
            {
                return assemblyId_1;
            }
            else if (assemblyId_1 == null && assemblyId_2 != null)
            {
                return assemblyId_2;
            }
            else if (assemblyId_1 != null && assemblyId_2 != null && assemblyId_1 == assemblyId_2)
            {
                return assemblyId_2;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds familyTree from a set of ids that may mix Family and FamilySymbol elements,
        /// with one root node per category. Category ids come from familyHash in its iteration
        /// order, and Family elements are matched to them by FamilyCategory. FamilySymbol ids
        /// switch to the grouped layout built from filteredFamiliesEx4. Any exception is logged and
        /// leaves the tree as far as it was built.
        /// </summary>
        private void fillTreeViewFiltered(HashSet<ElementId> filteredFamilies)
        {
            familyTree.Nodes.Clear();

            try
            {
                // A deferred query over the symbol ids only; ids that resolve to anything other
                // than a FamilySymbol are dropped. It groups by category name, then within each
                // category by symbol Name. The query, including its element lookups, runs again
                // each time it is enumerated.
                var filteredFamiliesEx4 =
                    from es in filteredFamilies.Select(x => new { ElemId = x, FamilyElem = CollectorUtils.GetElement(_document, x) as FamilySymbol })
                    where es.FamilyElem != null
                    group es.FamilyElem by
                        (
                        es.FamilyElem.Category.Name
                        )
                        into grouping
                    select new
                    {
                        Key = grouping.Key,
                        SubGroups =
                                from sg in grouping
                                group sg by sg.Name into subgrouping
                                select subgrouping
                    };

                // Set once the symbol layout has been built. It ends both loops, so that layout is
                // built only once.
                bool found = false;

                // фильтрацыя по категорыи
                foreach (var familyHAshId in familyHash)
                {
                    // The category root for the current familyHash entry. It is created on the
                    // first matching Family, so a category with no matches gets no node.
                    TreeNode familyTreeNode = null;

                    foreach (var itemId in filteredFamilies)
                    {
                        var elem = CollectorUtils.GetElement(_document, itemId);

                        if (elem is Family)
                        {
                            var fam = elem as Family;

                            // Only families whose category equals the current familyHash entry are
                            // placed in this pass. A family whose category is absent from
                            // familyHash is never placed.
                            if (fam.FamilyCategory.Id == familyHAshId)
                            {
                                if (familyTreeNode == null)
                                {
                                    familyTreeNode = new TreeNode(fam.FamilyCategory.Name);
                                    familyTreeNode.Tag = new TreeNodeTagInfo(familyHAshId, null, null);
                                }

                                var familyNode = new TreeNode(fam.Name);

                                // Adds one type node per symbol of the family, using the same
                                // image choice as fillTreeView but without the instance fallback.
                                foreach (FamilySymbol fs in fam.Symbols)
                                {
                                    TreeNode typeNode = new TreeNode(fs.Name);
                                    TreeNodeTagInfo tagInfo = null;

                                    if (changeImage)
                                    {
                                        // Определить сборку
                                        
                                        ElementId assemblyId = null;
                                        if (familyHAshId.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                        {
                                            assemblyId = GetAssemblyId(fs);
                                        }
                                        else if (familyHAshId.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                        {
                                            assemblyId = GetAssemblyId(fs);
                                        }
                                        
                                        if (assemblyId != null)
                                        {
                                            var assemblyElem = CollectorUtils.GetElement(_document, assemblyId);
                                            var assemblyFamilySymbol = (FamilySymbol)assemblyElem;

                                            tagInfo = new TreeNodeTagInfo(familyHAshId, fs.Id, assemblyFamilySymbol.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                        }
                                        else
                                        {
                                            tagInfo = new TreeNodeTagInfo(familyHAshId, fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                        }

                                    }
                                    else
                                    {
                                        tagInfo = new TreeNodeTagInfo(familyHAshId, fs.Id, fs.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                    }

                                    typeNode.Tag = tagInfo;
                                    familyNode.Nodes.Add(typeNode);
                                }

                                familyNode.Tag = new TreeNodeTagInfo(familyHAshId, fam.Id, null);
                                familyTreeNode.Nodes.Add(familyNode);
                            }
                        }
                        else if (elem is FamilySymbol)
                        {
                            // Installs TMP as the second grouping delegate, so the outer grouping
                            // level is the symbol's type mark, or -Empty- when it has none.
                            _getCustomGroupingField2FromTypeName = TMP;

                            // Builds every category in filteredFamiliesEx4 in one pass, regardless
                            // of the current familyHash entry. Each category root is built afresh
                            // and is added only if it ends up with children.
                            foreach (var grping in filteredFamiliesEx4)
                            {
                                familyTreeNode = null;
                                System.Windows.Forms.TreeNode subgroup = null;
                                TreeNode subsubgroup = null;


                                foreach (var csubgrping in grping.SubGroups)
                                {

                                    // Symbol-name groups whose custom grouping label comes back as
                                    // an empty string are left out of the tree entirely.
                                    if (_getCustomGroupingFieldFromTypeName(csubgrping.Key) != "")
                                    {
                                        TreeNode typeSubNode = null;

                                        FamilySymbol firstIelem = null;

                                        // Each symbol is placed along the path category > type
                                        // mark > custom group > symbol name > symbol. Existing
                                        // levels are reused by looking them up by text, and new
                                        // grouping nodes get a tag with ElementId -1 instead of a
                                        // real category id.
                                        foreach (var csiterm in csubgrping)
                                        {
                                            if (familyTreeNode == null)
                                            {
                                                familyTreeNode = new TreeNode(csiterm.Category.Name);
                                                familyTreeNode.Tag = new TreeNodeTagInfo(csiterm.Category.Id, null, null);
                                            }


                                            // The lookup searches the whole category subtree
                                            // depth-first by text. So if a type mark equals a
                                            // label at another level, such as a custom group
                                            // label, that node is returned instead.
                                            subsubgroup = FindCreateCustomGroupingNode(_getCustomGroupingField2FromTypeName(csiterm), familyTreeNode);

                                            if (subsubgroup == null)
                                            {
                                                subsubgroup = new TreeNode(_getCustomGroupingField2FromTypeName(csiterm));
                                                subsubgroup.Tag = new TreeNodeTagInfo(new ElementId(-1), null, null);
                                            }


                                            subgroup = FindCreateCustomGroupingNode(_getCustomGroupingFieldFromTypeName(csubgrping.Key), subsubgroup);

                                            if (subgroup == null)
                                            {
                                                subgroup = new TreeNode(_getCustomGroupingFieldFromTypeName(csubgrping.Key));
                                                subgroup.Tag = new TreeNodeTagInfo(new ElementId(-1), null, null);
                                            }


                                            // Looked up under the type-mark node rather than under
                                            // subgroup, so a symbol-name node already placed under
                                            // another custom group of the same type mark is
                                            // reused.
                                            typeSubNode = FindCreateCustomGroupingNode(csubgrping.Key, subsubgroup);
                                            if (typeSubNode == null)
                                            {
                                                typeSubNode = new TreeNode(csubgrping.Key);
                                            }

                                            TreeNode typeNode = new TreeNode(csiterm.Name);

                                            firstIelem = csiterm;

                                            TreeNodeTagInfo tagInfo = null;

                                            
                                            if (changeImage)
                                            {
                                                // Определить сборку
                                                
                                                ElementId assemblyId = null;
                                                if (firstIelem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                                {
                                                    assemblyId = GetAssemblyId(csiterm);
                                                }
                                                else if (firstIelem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                                {
                                                    assemblyId = GetAssemblyId(csiterm);
                                                }
                                                
                                                if (assemblyId != null)
                                                {
                                                    var assemblyElem = CollectorUtils.GetElement(_document, assemblyId);
                                                    var assemblyFamilySymbol = (FamilySymbol)assemblyElem;

                                                    tagInfo = new TreeNodeTagInfo(familyHAshId, csiterm.Id, assemblyFamilySymbol.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                                }
                                                else
                                                {
                                                    tagInfo = new TreeNodeTagInfo(firstIelem.Category.Id, csiterm.Id, firstIelem.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                                }
                                            }
                                            else
                                            {
                                                tagInfo = new TreeNodeTagInfo(firstIelem.Category.Id, csiterm.Id, firstIelem.GetPreviewImage(new System.Drawing.Size(128, 128)));
                                            }

                                            typeNode.Tag = tagInfo;
                                            typeSubNode.Nodes.Add(typeNode);
                                            // Rewritten on every iteration, so the tag ends up
                                            // holding the family of the latest symbol added.
                                            typeSubNode.Tag = new TreeNodeTagInfo(firstIelem.Category.Id, firstIelem.Family.Id, null);

                                            // Nodes are attached bottom-up only after the symbol
                                            // is in place. Each attach first checks by text that
                                            // the parent level does not already hold the node, so
                                            // reused nodes are not added twice. typeSubNode is
                                            // never null here and always holds at least the node
                                            // just added.
                                            if (typeSubNode != null && typeSubNode.Nodes.Count > 0)
                                            {
                                                if (FindCreateCustomGroupingNode(typeSubNode.Text, subgroup) == null)
                                                    subgroup.Nodes.Add(typeSubNode);
                                            }

                                            if (subgroup != null && subgroup.Nodes.Count > 0)
                                            {
                                                // The type-mark node is attached to the category
                                                // only when a new custom group has just been
                                                // attached to it. A custom group that was found
                                                // already means its type-mark node is in the tree.
                                                if (FindCreateCustomGroupingNode(subgroup.Text, subsubgroup) == null)
                                                {
                                                    subsubgroup.Nodes.Add(subgroup);

                                                    if (FindCreateCustomGroupingNode(subsubgroup.Text, familyTreeNode) == null)
                                                        familyTreeNode.Nodes.Add(subsubgroup);
                                                }
                                            }
                                        }

                                    }
                                }


                                if (familyTreeNode != null && familyTreeNode.Nodes.Count > 0)
                                {
                                    familyTree.Nodes.Add(familyTreeNode);
                                }
                            }

                            // Ends the scan of ids; the check below then ends the familyHash loop,
                            // so no later entry is visited.
                            found = true;
                            break;
                        }

                    }

                    if (found)
                        break;

                    // Added after all ids have been scanned, so each category root appears once
                    // with all its families.
                    if (familyTreeNode != null)
                    {
                        familyTree.Nodes.Add(familyTreeNode);

                    }

                }

                if (familyTree.Nodes.Count > 0)
                {
                    //Reset the SelectedNode property.
                    familyTree.SelectedNode = null;
                    //SelectedNode property back to first node
                    familyTree.SelectedNode = familyTree.Nodes[0];
                    //Force a refresh as AfterSelect code is no longer executed here.
                    if (familyTree.SelectedNode != null)
                    {
                        familyTree.SelectedNode.Expand();
                    }
                    try
                    {
                        // Sorts every level by node text after the first root has been selected. A
                        // failure while sorting is ignored so that the image list still refreshes.
                        familyTree.Sort();
                    }
                    catch
                    {
                    }
                    ListViewImages.Refresh();
                }
                else
                {
                    ListViewImages.Clear();
                }
            }
            catch (System.Exception exception)
            {
                DebugUtils.WriteLine(exception);
            }

        }

        /// <summary>
        /// Returns the grouping label for a symbol: its type mark when that has non-blank text,
        /// otherwise -Empty-. -Empty- is also returned for a null symbol or when the read throws,
        /// so all symbols without a mark share one node.
        /// </summary>
        public string TMP(FamilySymbol fs)
        {
            try
            {
                if(fs != null)
                {
                    var val = ParameterUtils.GetParameterValueString(fs, BuiltInParameter.ALL_MODEL_TYPE_MARK);

                    if (!string.IsNullOrWhiteSpace(val))
                    {
                        return val;
                    }
                }
            }
            catch
            { }

            return "-Empty-";
            
        }

        /// <summary>
        /// Searches depth-first below rootNode, not including rootNode itself, for the first node
        /// whose Text matches name exactly. It returns null when nothing matches and adds no node,
        /// so callers create and attach nodes themselves. A null rootNode, or any exception during
        /// the walk, also yields null.
        /// </summary>
        private TreeNode FindCreateCustomGroupingNode(string name, TreeNode rootNode)
        {
            try
            {
                foreach (TreeNode snode in rootNode.Nodes)
                {
                    if (snode.Text == name)
                    {
                        return snode;
                    }
                    else
                    {
                        // Recurses into each child before moving on to the next sibling, so a
                        // deeper match under an earlier sibling wins over a later sibling with the
                        // same text.
                        var snode2 = FindCreateCustomGroupingNode(name, snode);
                        if (snode2 != null)
                            return snode2;
                    }
                }
            }
            catch { }
            return null;
        }
        
        #endregion
    }
}
