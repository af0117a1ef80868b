using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Example;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Forms;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Browser.ContextMenuTests;
using static Tests.Extentions.Browser.BrowserHost;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Browser
{
    /// <summary>
    /// The element browser's type commands (change type, replace element, door, window, curtain wall, replace nested type) from
    /// the grid's context menu, on types.xml: doors D1 (300) and D2 (301) of type 900 x 2100 (30, family Single Door, also
    /// 1000 x 2100: 32; their family-type parameter Panel: Glass 50, also Solid 52), D3 (302) of Double Door's 1800 x 2100 (34),
    /// window N1 (400, Fixed 600 x 600: 40, also 900 x 1200: 42) and curtain wall C1 (211), all in wall W1 (201); skylight S1
    /// (410, Skylight 600: 44, also Skylight 900: 46) in a roof. The door types are as wide and high as their names say.
    /// </summary>
    [Collection("WinForms")]
    public class TypeMenuTests : System.IDisposable
    {
        private readonly string previous = Isolate();

        public void Dispose()
        {
            Restore(previous);
        }

        [Fact]
        public void ChangeTypeGivesTheSelectedDoorsTheChosenTypeOfTheirFamily()
        {
            var host = AddinHost.Start("types.xml", 300, 301);
            string[] offered = null;
            RunWith(host, form => Click(form, "Mark", new[] { "D1", "D2" }, "menuItemChangeType"), Answer<FormShowData>(d =>
            {
                offered = d.dataGrid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
                d.dataGrid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "1000 x 2100").Selected = true;
                d.buttonOK.PerformClick();
            }));
            Assert.Equal(new[] { "1000 x 2100", "900 x 2100" }, offered);
            Assert.Equal(32, Get(host, 300).GetTypeId().IntegerValue);
            Assert.Equal(32, Get(host, 301).GetTypeId().IntegerValue);
        }

        // The column of the parameter, as the browser adds one that a command writes.
        static void ShowColumn(MODIFY2_TEST form, string parameter)
        {
            form.elementBrowser.AddToSelectedParameters(parameter);
            form.elementBrowser.RefreshDataLIGHT(parameter);
        }

        static readonly string[] TypeItems = { "menuItemChangeType", "menuItemReplaceElement", "menuItemReplaceWindow", "menuItemReplaceDoor", "menuItemReplaceCurtainWall", "menuItemReplaceNestedType" };

        // Selects the cells of the column in the rows of the marks and opens the grid's context menu: the type commands it offers.
        static string[] Offered(MODIFY2_TEST form, string column, params string[] marks)
        {
            DataGridView grid = form.elementBrowser.bidBrowser.DataGridView;
            grid.ClearSelection();
            foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && marks.Contains((string)r.Cells["Mark"].Value)))
                row.Cells[column].Selected = true;
            ContextMenuStrip menu = form.elementBrowser.bidBrowser.GridContextMenu;
            typeof(ToolStripDropDown).GetMethod("OnOpening", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { new CancelEventArgs() });
            return TypeItems.Where(name => menu.Items[name].Available).Select(name => name.Substring("menuItem".Length)).ToArray();
        }

        // Picks the type in the type browser's tree and confirms.
        static System.Action<Form> Pick(int type)
        {
            return Answer<MCategoryBrowserForm>(b =>
            {
                var tree = Field<TreeView>(Field<CategoryBrowserControl1>(b, "catBrowser"), "familyTree");
                tree.SelectedNode = Nodes(tree.Nodes).First(n => (n.Tag as TreeNodeTagInfo)?.TypeId?.IntegerValue == type);
                Field<Button>(b, "buttonOK").PerformClick();
            });
        }

        static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        [Fact]
        public void ReplaceElementGivesDoorsOfTwoFamiliesTheChosenType()
        {
            var host = AddinHost.Start("types.xml", 300, 302);
            RunWith(host, form => Click(form, "Mark", new[] { "D1", "D3" }, "menuItemReplaceElement"), Pick(32));
            Assert.Equal(32, Get(host, 300).GetTypeId().IntegerValue);
            Assert.Equal(32, Get(host, 302).GetTypeId().IntegerValue);
        }

        [Fact]
        public void ReplaceDoorAndReplaceWindowGiveTheChosenType()
        {
            // "Keep old dimensions" is ticked as the browser opens: each door takes a copy of the chosen type at its old size,
            // the doors of one size the same copy.
            var doors = AddinHost.Start("types.xml", 300, 301, 302);
            RunWith(doors, form => Click(form, "Mark", new[] { "D1", "D2", "D3" }, "menuItemReplaceDoor"), Pick(32));
            Assert.Equal(new[] { "1000 x 2100 900x2100", "1000 x 2100 900x2100", "1000 x 2100 1800x2100" },
                new[] { 300, 301, 302 }.Select(i => ((FamilyInstance)Get(doors, i)).Symbol.Name));
            Assert.Equal(5.905511811, ((FamilyInstance)Get(doors, 302)).Symbol.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsDouble(), 6);
            Assert.Equal(3.280839895, Get(doors, 32).get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsDouble(), 6);
            // A window in a wall is offered the window families that are not roof-hosted, a skylight (in a roof) only those.
            var window = AddinHost.Start("types.xml", 400);
            var skylight = AddinHost.Start("types.xml", 410);
            Assert.Equal(new[] { "Fixed" }, ReplaceWindow(window, "N1", 42));
            Assert.Equal(new[] { "Skylight" }, ReplaceWindow(skylight, "S1", 46));
            Assert.Equal(42, Get(window, 400).GetTypeId().IntegerValue);
            Assert.Equal(46, Get(skylight, 410).GetTypeId().IntegerValue);
        }

        // Replaces the window of the mark by the type; returns the families offered.
        static string[] ReplaceWindow(Host host, string mark, int type)
        {
            string[] families = null;
            RunWith(host, form => Click(form, "Mark", new[] { mark }, "menuItemReplaceWindow"), f =>
            {
                families = Nodes(Field<TreeView>(Field<CategoryBrowserControl1>(f, "catBrowser"), "familyTree").Nodes).Where(n => n.Level == 1).Select(n => n.Text).ToArray();
                Pick(type)(f);
            });
            return families;
        }

        [Fact]
        public void ReplaceCurtainWallPutsAWindowOfTheChosenTypeInItsPlace()
        {
            var host = AddinHost.Start("types.xml", 211);
            RunWith(host, form => Click(form, "Mark", new[] { "C1" }, "menuItemReplaceCurtainWall"), Pick(42));
            Document document = host.UIApplication.ActiveUIDocument.Document;
            Assert.Null(Get(host, 211));
            FamilyInstance placed = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(w => w.Symbol.Id.IntegerValue == 42);
            Assert.Equal(201, placed.Host.Id.IntegerValue);
            Assert.True(((LocationPoint)placed.Location).Point.IsAlmostEqualTo(new XYZ(26, 0, 0)));
        }

        [Fact]
        public void ReplaceNestedTypeWritesTheChosenTypeToTheSelectedColumn()
        {
            var host = AddinHost.Start("types.xml", 300, 301);
            RunWith(host, form =>
            {
                ShowColumn(form, "Panel");
                Click(form, "Panel", new[] { "D1", "D2" }, "menuItemReplaceNestedType");
            }, Pick(52));
            Assert.Equal(new[] { 52, 52 }, new[] { 300, 301 }.Select(i => Get(host, i).LookupParameter("Panel").AsElementId().IntegerValue));
        }

        [Fact]
        public void EachTypeCommandIsOfferedWhereTheSelectionAllowsIt()
        {
            string[] sameFamily = null, twoFamilies = null, nested = null, window = null, windowAndSkylight = null, walls = null;
            RunWith(AddinHost.Start("types.xml", 300, 301, 302), form =>
            {
                sameFamily = Offered(form, "Mark", "D1", "D2");
                twoFamilies = Offered(form, "Mark", "D1", "D3");
                ShowColumn(form, "Panel");
                nested = Offered(form, "Panel", "D1");
            }, f => { });
            RunWith(AddinHost.Start("types.xml", 400, 410), form =>
            {
                window = Offered(form, "Mark", "N1");
                windowAndSkylight = Offered(form, "Mark", "N1", "S1");
            }, f => { });
            RunWith(AddinHost.Start("types.xml", 201, 211), form => walls = Offered(form, "Mark", "W1", "C1"), f => { });
            Assert.Equal(new[] { "ChangeType", "ReplaceElement", "ReplaceDoor" }, sameFamily);
            Assert.Equal(new[] { "ReplaceElement", "ReplaceDoor" }, twoFamilies);
            Assert.Equal(new[] { "ChangeType", "ReplaceElement", "ReplaceDoor", "ReplaceNestedType" }, nested);
            Assert.Equal(new[] { "ChangeType", "ReplaceElement", "ReplaceWindow" }, window);
            Assert.Equal(new[] { "ReplaceElement" }, windowAndSkylight);
            Assert.Equal(new[] { "ReplaceCurtainWall" }, walls);
        }
    }
}
