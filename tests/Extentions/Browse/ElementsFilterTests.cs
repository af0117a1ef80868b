/*
 * Runs the ElementsFilter command on a test model, with settings held in a folder of each test's
 * own. One test reads the category nodes of the filter tree, clears all checks, checks Doors as a
 * user would and confirms. The other confirms with element 301 preselected and expects it to stay
 * the selection.
 */
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using FenveRex.Extentions.ElementsFilter;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Browse
{
    [Collection("WinForms")]
    public class ElementsFilterTests : System.IDisposable
    {
        // No filter saved yet: the settings go to a folder of the test's own.
        private readonly string settings = Tests.Extentions.Browser.BrowserHost.Isolate();

        public void Dispose()
        {
            Tests.Extentions.Browser.BrowserHost.Restore(settings);
        }

        // The user checks a node's box: AfterCheck tells of a mouse action.
        internal static void Check(TreeView tree, TreeNode node)
        {
            // Setting Checked alone raises AfterCheck with TreeViewAction.Unknown. Calling
            // OnAfterCheck again with ByMouse gives the form a second, mouse-caused AfterCheck for
            // the same node.
            node.Checked = true;
            typeof(TreeView).GetMethod("OnAfterCheck", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeViewEventArgs(node, TreeViewAction.ByMouse) });
        }

        [Fact]
        public void TheDefaultFilterStartsCheckedAndOkSelectsTheElementsOfTheCheckedCategory()
        {
            var host = AddinHost.Start("browse007.xml");
            string[] categories = null;
            bool doorsAtStart = false;
            Run(host, "ElementsFilter", out Result result, Answer<FormElementFiltering>(form =>
            {
                var tree = Field<TreeView>(form, "treeViewFilter");
                // The first root's children are the category nodes.
                var byCategory = tree.Nodes[0].Nodes.Cast<TreeNode>();
                categories = byCategory.Select(n => n.Text).ToArray();
                doorsAtStart = byCategory.Single(n => n.Text == "Doors").Checked;
                // Check none clears every box first, so Doors is the only category checked.
                Field<Button>(form, "buttonCheckNone").PerformClick();
                Check(tree, byCategory.Single(n => n.Text == "Doors"));
                Field<Button>(form, "buttonOK").PerformClick();
            }));

            Assert.True(doorsAtStart);
            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("Doors", categories);
            Assert.Contains("Walls", categories);
            var selected = host.UIApplication.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue).OrderBy(i => i);
            // 300 and 301 are the door elements, and nothing from Walls is selected.
            Assert.Equal(new[] { 300, 301 }, selected);
        }

        [Fact]
        public void ThePreselectedElementStartsCheckedAndOkKeepsItSelected()
        {
            // Element 301 is preselected when the host starts.
            var host = AddinHost.Start("browse007.xml", 301);
            Run(host, "ElementsFilter", out Result result, Answer<FormElementFiltering>(form => Field<Button>(form, "buttonOK").PerformClick()));

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(new[] { 301 }, host.UIApplication.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue));
        }
    }
}
