/*
 * Fills the familyTree TreeView with one root node per category. Under each root are family nodes,
 * grouped and sorted by family name, and under those are type nodes whose tags carry 128 by 128
 * preview images. Three fill methods share the same collect-and-group query and differ in
 * filtering: FillWithOneFamily keeps only families whose FAMILY_CONTENT_PART_TYPE value is 4,
 * excludingSkylights drops those families, and FillWithFamilies filters nothing but can loop over
 * a whole category set. familyTree_AfterSelect reads the selected node's TreeNodeTagInfo and
 * dispatches on node depth. Its root-level handler walks four levels below the selected node and
 * turns each FamilySymbol it finds into a ListViewImages item, linked to its picture in
 * ImageListImagesLarge by a shared key.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using NordeMex.ElementUtils;

#region Revit UI

using Autodesk.Revit.DB;

#endregion

namespace FenveRex.Extentions.Forms.Moddles.UniversalBrowser2
{
    public partial class MUniversalTypeBrowser
    {
        #region Private methods

        /// <summary>
        /// Collects the element types of the category whose id is passed in and groups the
        /// FamilySymbols among them by family name. Only families whose FAMILY_CONTENT_PART_TYPE
        /// value is 4 are kept. The root node is added to familyTree only when at least one such
        /// family exists, so a category without them leaves the tree unchanged.
        /// </summary>
        private void FillWithOneFamily(ElementId familyId)
        {
            var catFamilyCollector
                = new FilteredElementCollector(this._document);
            var categoryFamilys
                = catFamilyCollector.OfCategoryId(familyId).
                WhereElementIsElementType().ToElements();

            // With no element types there is no category name for the root node, since that name
            // is read from the first element below.
            if (categoryFamilys.Count == 0)
            {
                return;
            }

            // Types that are not FamilySymbol drop out here, so a category whose types are all of
            // other classes yields no groups. Groups come out in ascending family-name order, e.g.
            // families B and A are visited as A, then B.
            var sappedCatFamilies = from cf in categoryFamilys
                                    let fsType
                                        = cf as FamilySymbol
                                    where fsType != null
                                    group fsType
                                        by fsType.Family.Name into k
                                    orderby k.Key
                                    select k;
            var rootNode = new TreeNode(categoryFamilys[0].Category.Name);
            rootNode.Tag = new Common.Controls.TreeNodeTagInfo(familyId, null, null);

            var ductF_s = new List<Family>();
            foreach (var ff in sappedCatFamilies)
            {
                foreach (var fs in ff)
                {

                    var kind = (int)ParameterUtils.GetParameterValue(fs.Family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE);

                    // The value is read from the symbol's family, not the symbol, so every symbol
                    // of one family gives the same answer. The break stops after the first hit, so
                    // each group adds its family to ductF_s at most once.
                    if (kind == 4)
                    {
                        ductF_s.Add(fs.Family);

                        break;
                    }
                }
            }
            if (ductF_s.Count != 0)
            {
                foreach (var fms in ductF_s)
                {
                    var familyNode = new TreeNode(fms.Name);

                    // Type nodes come from the family's own Symbols, not from the grouped
                    // collector results, so all of the family's types are listed.
                    foreach (FamilySymbol fs in fms.Symbols)
                    {
                        var typeNode = new TreeNode(fs.Name);
                        // Here the family id goes into the first tag slot of type nodes. The
                        // family node below carries null in that slot and the family id in the
                        // second, whereas the other fill methods put the category id first and the
                        // family id second.
                        Common.Controls.TreeNodeTagInfo ti = new Common.Controls.TreeNodeTagInfo(fms.Id, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                        typeNode.Tag = ti;
                        familyNode.Nodes.Add(typeNode);
                    }
                    familyNode.Tag = new Common.Controls.TreeNodeTagInfo(null, fms.Id, null);
                    rootNode.Nodes.Add(familyNode);
                }
                this.familyTree.Nodes.Add(rootNode);
            }
        }
        /// <summary>
        /// Builds the same category tree as FillWithFamilies for one category, but leaves out every
        /// family for which the part-type check finds 4. The root node is added even when every
        /// family is left out or no FamilySymbol exists, which gives a childless category node.
        /// </summary>
        public void excludingSkylights(ElementId categoryId)
        {
            var catFamilyCollector = new FilteredElementCollector(this._document);
            var categoryFamilys = catFamilyCollector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

            if (categoryFamilys.Count == 0)
            {
                return;
            }

            var sappedCatFamilies = from cf in categoryFamilys
                                    let fsType
                                        = cf as FamilySymbol
                                    where fsType != null
                                    group fsType
                                        by fsType.Family.Name into k
                                    orderby k.Key
                                    select k;

            var rootNode = new TreeNode(categoryFamilys[0].Category.Name);
            rootNode.Tag = new Common.Controls.TreeNodeTagInfo(categoryId, null, null);

            foreach (var ff in sappedCatFamilies)
            {
                var familyNode = new TreeNode(ff.Key);
                FamilySymbol tempHost = null;
                bool next = false;

                // Type nodes are added before the check runs, so when the check fires partway
                // through they are discarded together with familyNode rather than removed one by
                // one.
                foreach (var fs in ff)
                {
                    var kind = (int)ParameterUtils.GetParameterValue(fs.Family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
                    if (kind == 4)
                    {
                        next = true;
                        break;
                    }
                    var typeNode = new TreeNode(fs.Name);
                    tempHost = fs;
                    Common.Controls.TreeNodeTagInfo ti = new Common.Controls.TreeNodeTagInfo(categoryId, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                    typeNode.Tag = ti;
                    familyNode.Nodes.Add(typeNode);
                }

                // tempHost is non-null here: every group from the query holds at least one symbol,
                // and next stays false only when the loop ran to the end. The family id for the
                // tag is taken from the last symbol visited.
                if (!next)
                {
                    familyNode.Tag = new Common.Controls.TreeNodeTagInfo(categoryId, tempHost.Family.Id, null);
                    rootNode.Nodes.Add(familyNode);
                }
            }
            this.familyTree.Nodes.Add(rootNode);
        }
        /// <summary>
        /// When showAll is true the categoryId argument is not read. Categories come from
        /// CategoryBrowserFormAssemblyForm.FillCategories instead, and each one with element types
        /// gets its own root node, in the set's enumeration order, which HashSet does not define.
        /// </summary>
        public void FillWithFamilies(ElementId categoryId , bool showAll)
        {
           
            if (showAll)
            {
                HashSet<ElementId> lookupCategories = new HashSet<ElementId>();
                CategoryBrowserFormAssemblyForm.FillCategories(_document, ref lookupCategories);
                foreach (ElementId elementId in lookupCategories)
                {                
                    var catFamilyCollector = new FilteredElementCollector(this._document);
                    var categoryFamilys = catFamilyCollector.OfCategoryId(elementId).WhereElementIsElementType().ToElements();

                    // A category without element types is skipped rather than ending the method,
                    // so the loop goes on to the next category.
                    if (categoryFamilys.Count != 0)
                    {
                        var sappedCatFamilies = from cf in categoryFamilys
                                                let fsType
                                                    = cf as FamilySymbol
                                                where fsType != null
                                                group fsType
                                                    by fsType.Family.Name into k
                                                orderby k.Key
                                                select k;

                        var rootNode = new TreeNode(categoryFamilys[0].Category.Name);
                        rootNode.Tag = new Common.Controls.TreeNodeTagInfo(elementId, null, null);

                        foreach (var ff in sappedCatFamilies)
                        {
                            var familyNode = new TreeNode(ff.Key);
                            FamilySymbol tempHost = null;

                            foreach (var fs in ff)
                            {
                                var typeNode = new TreeNode(fs.Name);
                                tempHost = fs;
                                Common.Controls.TreeNodeTagInfo ti = new Common.Controls.TreeNodeTagInfo(elementId, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                                typeNode.Tag = ti;
                                familyNode.Nodes.Add(typeNode);
                            }

                            // The group always has at least one symbol, so tempHost is set by the
                            // time this line runs.
                            familyNode.Tag = new Common.Controls.TreeNodeTagInfo(elementId, tempHost.Family.Id, null);
                            rootNode.Nodes.Add(familyNode);
                        }
                        this.familyTree.Nodes.Add(rootNode);
                    }
                }
                
            }
            else
            {
                // Single-category path: the tree has the same shape as one pass of the loop above,
                // but an empty category returns without adding a root.
                var catFamilyCollector = new FilteredElementCollector(this._document);
                var categoryFamilys = catFamilyCollector.OfCategoryId(categoryId).WhereElementIsElementType().ToElements();

                if (categoryFamilys.Count == 0)
                {
                    return;
                }               

                var sappedCatFamilies = from cf in categoryFamilys
                                        let fsType
                                            = cf as FamilySymbol
                                        where fsType != null
                                        group fsType
                                            by fsType.Family.Name into k
                                        orderby k.Key
                                        select k;

                var rootNode = new TreeNode(categoryFamilys[0].Category.Name);
                rootNode.Tag = new Common.Controls.TreeNodeTagInfo(categoryId, null, null);

                foreach (var ff in sappedCatFamilies)
                {
                    var familyNode = new TreeNode(ff.Key);
                    FamilySymbol tempHost = null;

                    foreach (var fs in ff)
                    {
                        var typeNode = new TreeNode(fs.Name);
                        tempHost = fs;
                        Common.Controls.TreeNodeTagInfo ti = new Common.Controls.TreeNodeTagInfo(categoryId, fs.Id, fs.GetPreviewImage(new Size(128, 128)));
                        typeNode.Tag = ti;
                        familyNode.Nodes.Add(typeNode);
                    }

                    familyNode.Tag = new Common.Controls.TreeNodeTagInfo(categoryId, tempHost.Family.Id, null);
                    rootNode.Nodes.Add(familyNode);
                }
                this.familyTree.Nodes.Add(rootNode);
            }
        }
        /// <summary>
        /// Dispatches on the selected node's depth. Roots (0) and family nodes (1) reload the list
        /// view with scrolling on and refresh it, while depths 2 to 4 pass the type id to their own
        /// handlers. Each branch clears ListViewImages first, so items never pile up across
        /// selections.
        /// </summary>
        private void familyTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // This is a direct cast, so a tag of another type throws here. A node without a tag
            // returns below and leaves the list view as it was.
            var ti = (Common.Controls.TreeNodeTagInfo)e.Node.Tag;

            if (ti == null)
            {
                return;
            }

            if (e.Node.Level == 0)
            {
                this.ListViewImages.Clear();
                this.ListViewImages.Scrollable = true;
                addCategoryImagesToListView(ti.CategoryId,e.Node);
                this.ListViewImages.Refresh();
            }
            if (e.Node.Level == 1)
            {
                this.ListViewImages.Clear();
                this.ListViewImages.Scrollable = true;
                addCategoryImagesToListView2(ti.CategoryId, e.Node);
                this.ListViewImages.Refresh();
            }
            if (e.Node.Level == 2)
            {
                this.ListViewImages.Clear();
                addTypeImagesToListViewXXX(ti.TypeId, e.Node);
            }
            if (e.Node.Level == 3)
            {
                this.ListViewImages.Clear();
                addTypeImagesToListView(ti.TypeId, e.Node);
            }

            if (e.Node.Level == 4)
            {
                this.ListViewImages.Clear();
                addCTypeImagesToListView(ti.TypeId);
            }
        }

        /// <summary>
        /// Collects list items from the nodes exactly four levels below rootNode and adds them in a
        /// single AddRange. The catId argument is not read.
        /// </summary>
        private void addCategoryImagesToListView(ElementId catId, TreeNode rootNode)
        {
            this.CheckIfDocumentIsNotNull();

            // The document is checked again after CheckIfDocumentIsNotNull, and a null document
            // clears the items instead of building any.
            if (this._document == null)
            {
                this.ClearItems();
            }
            else
            {
                var items = new List<ListViewItem>();

                foreach (TreeNode nodeL0 in rootNode.Nodes)
                {
                    foreach (TreeNode nodeL1 in nodeL0.Nodes)
                    {
                        foreach (TreeNode nodeL2 in nodeL1.Nodes)
                        {
                            foreach (TreeNode nodeL3 in nodeL2.Nodes)
                            {
                                // Any exception for one node, such as a tag that is null or not a
                                // TreeNodeTagInfo, is swallowed, so the remaining nodes are still
                                // listed.
                                try
                                {
                                    var ti = (Common.Controls.TreeNodeTagInfo)nodeL3.Tag;
                                    var element = CollectorUtils.GetElement(this._document, ti.TypeId);
                                    if (element != null)
                                    {
                                        // A missing preview is replaced by a blank 128 by 128
                                        // bitmap and stored back on the tag, so later passes reuse
                                        // that bitmap.
                                        if (ti.PreviewImage == null)
                                            ti.PreviewImage = new Bitmap(128, 128);

                                        if (ti.TypeId != null)
                                        {
                                            var fts = element as FamilySymbol;
                                            if (fts != null)
                                            {
                                                ListViewItem li = new ListViewItem();
                                                // The image key is the type id's integer value as
                                                // text, e.g. 4711 becomes "4711". The same key is
                                                // set as ImageKey below, which is how the item finds
                                                // its picture in ImageListImagesLarge.
                                                this.ImageListImagesLarge.Images.Add(ti.TypeId.IntegerValue.ToString(), ti.PreviewImage);
                                                li.Text = (string)ParameterUtils.GetParameterValue(fts, BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                                                // With assemblys set, the text becomes the family
                                                // name, " / " and the size from getWxH. When
                                                // GetAssemblyId finds an assembly, a second line
                                                // with the assembly's family name and size is
                                                // appended.
                                                if (assemblys)
                                                {
                                                    var s = " / " + getWxH(fts);
                                                    li.Text = li.Text + s;
                                                    var assemblyId = GetAssemblyId(fts);
                                                    if (assemblyId != null)
                                                    {
                                                        var ele = CollectorUtils.GetElement(_document, assemblyId);
                                                        var assemblyFts = ele as FamilySymbol;
                                                        li.Text = li.Text + "\n" + assemblyFts.Family.Name + " : " + getWxH(assemblyFts);
                                                    }

                                                }
                                                li.ImageKey = ti.TypeId.IntegerValue.ToString();
                                                // fsTag chooses whether the item's tag is the type
                                                // id stored on the tree node or the id of the
                                                // element fetched with it.
                                                if (fsTag)
                                                {
                                                    li.Tag = ti.TypeId;
                                                }
                                                else
                                                {
                                                    li.Tag = element.Id;
                                                }
                                                items.Add(li);
                                            }
                                        }
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }

                if (items != null)
                {
                    this.ListViewImages.Items.AddRange(items.ToArray());
                }
                // Selecting the first item gives the list view an initial selection whenever
                // anything was added.
                if (this.ListViewImages.Items.Count >= 1)
                {
                    this.ListViewImages.Items[0].Selected = true;
                }
            }
        }
        #endregion
    }
}
