/*
 * Runs ReplaceType with one element selected and answers the category browser through reflection,
 * choosing a type and clicking the form's OK button. The tests check that the selected instance
 * gets the chosen type, or, with "keep old dimensions" ticked, a copy of it at the instance's old
 * size whose name adds the old size in millimetres. The chosen type itself keeps its own size. The
 * window test also checks which types are offered and chooses from the image list instead of the
 * tree.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Forms;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Tools
{
    [Collection("WinForms")]
    public class ReplaceTypeTests
    {
        /// <summary>
        /// Covers public and non-public instance fields, since familyTree and buttonOK are read by
        /// name.
        /// </summary>
        const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;

        [Fact]
        public void OkGivesTheSelectedDeskTheChosenTypeAndADoorACopyOfItAtItsOldSize()
        {
            var host = AddinHost.Start("calc.xml", 810);
            AddinHost.Run(host, "ReplaceType", out Result result, Pick(802));

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(802, ((FamilyInstance)host.Document.GetElement(new ElementId(810))).Symbol.Id.IntegerValue);

            // "Keep old dimensions" is ticked as the dialog opens: the door (3 x 7 ft) takes a copy of 411 at its old
            // size; 411 itself keeps its own.
            var doors = AddinHost.Start("calc.xml", 400);
            AddinHost.Run(doors, "ReplaceType", out result, Pick(411));

            Assert.Equal(Result.Succeeded, result);
            FamilySymbol copy = ((FamilyInstance)doors.Document.GetElement(new ElementId(400))).Symbol;
            // The old size of 3 × 7 ft is 914.4 × 2133.6 mm, which gives the "914x2134" suffix.
            Assert.Equal("Door 1000 x 2100 914x2134", copy.Name);
            Assert.Equal(new[] { 3.0, 7.0 }, Size(copy));
            Assert.Equal(new[] { 3.28, 7.0 }, Size(doors.Document.GetElement(new ElementId(411))));
        }

        static Action<Form> Pick(int type)
        {
            return AddinHost.Answer<CategoryBrowserForm>(form =>
            {
                // familyTree is read from the form's catBrowser control as a
                // CategoryBrowserControl1.
                var tree = (TreeView)typeof(CategoryBrowserControl1).GetField("familyTree", Flags).GetValue(form.catBrowser);
                // All nodes are searched, nested ones included; Single throws unless exactly one
                // node's tag has the type id.
                tree.SelectedNode = Nodes(tree.Nodes).Single(n => (n.Tag as TreeNodeTagInfo)?.TypeId?.IntegerValue == type);
                ((Button)typeof(MCategoryBrowserForm).GetField("buttonOK", Flags).GetValue(form)).PerformClick();
            });
        }

        static double[] Size(Element type)
        {
            // Rounding to 6 decimals lets the arrays compare exactly.
            return new[] { BuiltInParameter.FAMILY_WIDTH_PARAM, BuiltInParameter.FAMILY_HEIGHT_PARAM }.Select(p => Math.Round(type.get_Parameter(p).AsDouble(), 6)).ToArray();
        }

        [Fact]
        public void OkGivesTheSelectedWindowACopyOfTheChosenTypeAtItsOldSizeInsideTheCommandsTransaction()
        {
            // The window's family names no hosting behaviour: it is offered the window types all the same.
            var host = AddinHost.Start("forms.xml", 400);
            int[] offered = null;
            AddinHost.Run(host, "ReplaceType", out Result result, AddinHost.Answer<CategoryBrowserForm>(form =>
            {
                var tree = (TreeView)typeof(CategoryBrowserControl1).GetField("familyTree", Flags).GetValue(form.catBrowser);
                // Nodes without a type id count as 0 and are dropped; Distinct removes repeats
                // before sorting.
                offered = Nodes(tree.Nodes).Select(n => (n.Tag as TreeNodeTagInfo)?.TypeId?.IntegerValue ?? 0).Where(i => i != 0).Distinct().OrderBy(i => i).ToArray();
                var list = AddinHost.Field<ListView>(form.catBrowser, "ListViewImages");
                // This time the type is chosen in the ListViewImages list, where each item's Tag
                // is an ElementId.
                list.Items.Cast<ListViewItem>().Single(i => ((ElementId)i.Tag).IntegerValue == 42).Selected = true;
                AddinHost.Field<Button>(form, "buttonOK").PerformClick();
            }));

            Assert.Equal(new[] { 40, 41, 42, 50, 51, 52 }, offered);
            Assert.Equal(Result.Succeeded, result);
            // With "keep old dimensions" ticked the window (900 x 1200) takes a copy of 42 (1200 x 1500) at its old size.
            FamilySymbol copy = ((FamilyInstance)host.Document.GetElement(new ElementId(400))).Symbol;
            // The window's old size is 900 × 1200 mm, so the copy is named after 42 with
            // "900x1200" added.
            Assert.Equal("1200 x 1500 900x1200", copy.Name);
            Assert.Equal(41, copy.Family.Id.IntegerValue);
            // 900 mm and 1200 mm in feet.
            Assert.Equal(new[] { 2.952756, 3.937008 }, Size(copy));
            // 42 keeps 1200 × 1500 mm.
            Assert.Equal(new[] { 3.937008, 4.92126 }, Size(host.Document.GetElement(new ElementId(42))));
        }

        static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Flattens the tree depth first, each node followed by all of its descendants.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }
    }
}
