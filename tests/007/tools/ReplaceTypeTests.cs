using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Forms;
using Tests.Part007.Browse;
using Xunit;

namespace Tests.Part007.Tools
{
    [Collection("WinForms")]
    public class ReplaceTypeTests
    {
        const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;

        internal static Host StartCalc()
        {
            var host = new Host(Path.Combine(ToolsHost.Folder, "data", "calc.xml"));
            host.LoadAddIns(Path.Combine(ToolsHost.Folder, "FenveRex.Extentions.addin"));
            return host;
        }

        [Fact]
        public void OkGivesTheSelectedDeskTheChosenType()
        {
            var host = StartCalc();
            host.UIApplication.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(810) });
            Result result = ElementsFilterTests.RunWithForm<CategoryBrowserForm>(host, "ReplaceType", form =>
            {
                var tree = (TreeView)typeof(CategoryBrowserControl1).GetField("familyTree", Flags).GetValue(form.catBrowser);
                tree.SelectedNode = Nodes(tree.Nodes).Single(n => (n.Tag as TreeNodeTagInfo)?.TypeId?.IntegerValue == 802);
                ((Button)typeof(MCategoryBrowserForm).GetField("buttonOK", Flags).GetValue(form)).PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(802, ((FamilyInstance)host.Document.GetElement(new ElementId(810))).Symbol.Id.IntegerValue);
        }

        static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }
    }
}
