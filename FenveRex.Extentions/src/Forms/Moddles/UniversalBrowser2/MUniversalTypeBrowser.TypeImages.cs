using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Forms.Moddles.UniversalBrowser2
{
    /// <summary>
    /// The universal type browser's list of type images for the node chosen in its tree. The tree is category, custom
    /// grouping, second grouping, family, type (levels 0 to 4): a node lists the types at the tree's type level below it
    /// (level 0 is addCategoryImagesToListView in MUniversalTypeBrowser.FamiliesAndCategoryImages.cs).
    /// </summary>
    public partial class MUniversalTypeBrowser
    {
        private void addCategoryImagesToListView2(ElementId catId, TreeNode node)
        {
            AddTypeNodesToListView(node, 3);
        }

        private void addTypeImagesToListViewXXX(ElementId typeId, TreeNode node)
        {
            AddTypeNodesToListView(node, 2);
        }

        private void addTypeImagesToListView(ElementId typeId, TreeNode node)
        {
            AddTypeNodesToListView(node, 1);
        }

        /// <summary>The chosen type node itself.</summary>
        private void addCTypeImagesToListView(ElementId typeId)
        {
            TreeNode node = familyTree.SelectedNode;
            if (node != null)
                AddTypeNodesToListView(node, 0);
        }

        /// <summary>
        /// One item per type node that many levels below the node: the type's preview (blank when it has none), its name
        /// (with the assembly's size where the browser shows assemblies) and its id as the tag; the first is selected.
        /// </summary>
        private void AddTypeNodesToListView(TreeNode node, int depth)
        {
            CheckIfDocumentIsNotNull();
            if (_document == null)
            {
                ClearItems();
                return;
            }
            IEnumerable<TreeNode> nodes = new[] { node };
            for (int i = 0; i < depth; i++)
                nodes = nodes.SelectMany(n => n.Nodes.Cast<TreeNode>()).ToList();
            foreach (TreeNode typeNode in nodes)
            {
                var ti = typeNode.Tag as Common.Controls.TreeNodeTagInfo;
                FamilySymbol fs = ti == null || ti.TypeId == null ? null : CollectorUtils.GetElement(_document, ti.TypeId) as FamilySymbol;
                if (fs == null)
                    continue;
                if (ti.PreviewImage == null)
                    ti.PreviewImage = new Bitmap(128, 128);
                string key = ti.TypeId.IntegerValue.ToString();
                ImageListImagesLarge.Images.Add(key, ti.PreviewImage);
                ListViewItem li = new ListViewItem(fs.Name) { ImageKey = key, Tag = fsTag ? ti.TypeId : fs.Id };
                if (assemblys)
                {
                    li.Text += " / " + getWxH(fs);
                    ElementId assemblyId = GetAssemblyId(fs);
                    FamilySymbol assembly = assemblyId == null ? null : CollectorUtils.GetElement(_document, assemblyId) as FamilySymbol;
                    if (assembly != null)
                        li.Text += "\n" + assembly.Family.Name + " : " + getWxH(assembly);
                }
                ListViewImages.Items.Add(li);
            }
            if (ListViewImages.Items.Count >= 1)
                ListViewImages.Items[0].Selected = true;
        }

        /// <summary>A document that can no longer be reached reads as none.</summary>
        private void CheckIfDocumentIsNotNull()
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

        public void ClearItems()
        {
            familyTree.Nodes.Clear();
            ListViewImages.Items.Clear();
        }

        /// <summary>The width x height of a window or its type, as shown (the instance's, or its type's where the
        /// instance has none).</summary>
        private string getWxH(Element window)
        {
            string width = "";
            string height = "";
            ElementNamingUtils.GetNameDimensions(window, ref width, ref height);
            return width + "x" + height;
        }
    }
}
