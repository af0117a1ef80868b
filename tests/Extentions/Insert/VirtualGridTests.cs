/*
 * Tests placing a grid of family instances over a space with the HiddenGroupInsert command, and
 * then updating it, selecting it and placing diffusers on its points. Every test starts a fresh
 * host on virtualgrid.xml. Run starts a ribbon command and answers the forms it opens. Choose
 * finds a type by id in the family type browser, and Instances collects the placed instances of a
 * type. InsertGrid builds the standard 2 x 2 grid of type 31 that most tests start from.
 * VirtualGridJobsTests reuses Run, Instances and InsertGrid, which is why they are internal.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.InsertElements;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using Tests.Extentions.Common;
using Xunit;
using static Tests.Extentions.Common.AddinHost;

namespace Tests.Extentions.Insert
{
    [Collection("WinForms")]
    public class VirtualGridTests
    {
        // Runs the button's command; the family type browser that opens gets the type chosen (OK), the grid's
        // settings dialog is cancelled (the grid stays as placed), a message box is answered OK.
        internal static Result Run(Host host, string button, int typeId)
        {
            // The callback is called with each form the command opens. Forms that are neither the
            // browser nor the settings dialog are left alone. The command's Result comes back
            // through the out parameter.
            AddinHost.Run(host, button, out Result result, f =>
            {
                if (f is MCategoryBrowserForm browser)
                    Choose(browser, typeId);
                if (f is FormExtendedRuleParameters settings)
                    settings.buttonCancel.PerformClick();
            }, null, "OK");
            return result;
        }

        private static void Choose(MCategoryBrowserForm browser, int typeId)
        {
            // Gets the browser's ListViewImages list and familyTree tree by their member names,
            // because the test needs to work them directly.
            var list = Field<ListView>(browser.catBrowser, "ListViewImages");
            var tree = Field<TreeView>(browser.catBrowser, "familyTree");
            // The list shows the types of the node selected in the tree.
            foreach (TreeNode node in Nodes(tree.Nodes))
            {
                tree.SelectedNode = node;
                // Each item's Tag must be an ElementId. An item with any other tag makes the cast
                // throw.
                var item = list.Items.Cast<ListViewItem>().FirstOrDefault(i => ((ElementId)i.Tag).IntegerValue == typeId);
                // The current node holds no type with this id, so the search moves on to the next
                // node in tree order.
                if (item == null)
                    continue;
                item.Selected = true;
                break;
            }
            // OK is clicked even when no node held the type. With an unknown id the browser then
            // closes with no item picked by this method.
            Field<Button>(browser, "buttonOK").PerformClick();
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Flattens the tree depth-first in pre-order: each node comes before its children, and
            // the method recurses into every level. For example, root A with children B and C
            // gives A, B, C.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        internal static FamilyInstance[] Instances(Host host, int typeId)
        {
            // ToArray takes a snapshot, so deleting an element later does not change an array
            // already returned.
            return new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(i => i.Symbol.Id.IntegerValue == typeId).ToArray();
        }

        internal static Host InsertGrid()
        {
            Host host = AddinHost.Start("virtualgrid.xml");
            host.QueuePicks(new[] { 60, 10 });
            // Stops the calling test straight away if insertion fails, so no later assertion runs
            // on a half-built grid.
            Assert.Equal(Result.Succeeded, Run(host, "HiddenGroupInsert", 31));
            return host;
        }

        [Fact]
        public void HiddenGroupPlacesTheTypeOnAGridOverTheSpace()
        {
            Host host = InsertGrid();
            // Two by two (the default) over the 20 x 12 ft space along the wall: cell centres, at the imperial default height (9 ft).
            XYZ[] points = Instances(host, 31).Select(i => ((LocationPoint)i.Location).Point).OrderBy(p => p.X).ThenBy(p => p.Y).ToArray();
            Assert.Equal(4, points.Length);
            // 20 ft along the wall in two 10 ft cells puts the centres at x 5 and 15. Sorting by X
            // and then Y lists each column bottom to top.
            Assert.Equal(new[] { 5.0, 5.0, 15.0, 15.0 }, points.Select(p => Math.Round(p.X, 3)));
            // The space runs from y 0.25 to 12.25. Two 6 ft cells put the centres at 3.25 and
            // 9.25.
            Assert.Equal(new[] { 3.25, 9.25, 3.25, 9.25 }, points.Select(p => Math.Round(p.Y, 3)));
            Assert.All(points, p => Assert.Equal(9.0, Math.Round(p.Z, 3)));
        }
    

        [Fact]
        public void HiddenGroupTakesTheWallNearAPointPickedAtTheSpacesLevel()
        {
            Host host = AddinHost.Start("virtualgrid.xml");
            host.QueuePicks(new[] { 60 });
            // A point is queued in place of the wall pick. Only the resulting count of four
            // members is checked.
            host.UIApplication.ActiveUIDocument.Selection.QueuePoint(new XYZ(10, 0.5, 0));
            Assert.Equal(Result.Succeeded, Run(host, "HiddenGroupInsert", 31));
            Assert.Equal(4, Instances(host, 31).Length);
        }

        [Fact]
        public void UpdateAllPutsBackADeletedMemberAndSelectSameGroupSelectsTheGroup()
        {
            Host host = InsertGrid();
            FamilyInstance[] members = Instances(host, 31);
            // The position is read before the delete, because the element and its location are
            // gone afterwards.
            XYZ deletedAt = ((LocationPoint)members[0].Location).Point;
            // The delete runs in its own committed transaction, outside any command, as a user's
            // edit would.
            using (var transaction = new Transaction(host.Document, "delete"))
            {
                transaction.Start();
                host.Document.Delete(members[0].Id);
                transaction.Commit();
            }

            // UpdateAll must bring the member count back to four, with one member at the deleted
            // spot.
            Assert.Equal(Result.Succeeded, Run(host, "HiddenGroupUpdateAll", 0));
            FamilyInstance[] updated = Instances(host, 31);
            Assert.Equal(4, updated.Length);
            Assert.Contains(updated, i => ((LocationPoint)i.Location).Point.IsAlmostEqualTo(deletedAt));

            // Picks one restored member. Both id lists are sorted before comparing, because the
            // selection's order is not part of the check.
            host.QueuePicks(new[] { updated[0].Id.IntegerValue });
            Assert.Equal(Result.Succeeded, Run(host, "HiddenGroupSelectSame", 0));
            Assert.Equal(updated.Select(i => i.Id.IntegerValue).OrderBy(i => i),
                host.UIApplication.ActiveUIDocument.Selection.GetElementIds().Select(i => i.IntegerValue).OrderBy(i => i));
        }

        [Fact]
        public void DiffusersOnGridArePlacedAtTheGridsPointsAndBoundToIt()
        {
            Host host = InsertGrid();
            // The grid's points, kept to check that each one receives a diffuser.
            XYZ[] gridPoints = Instances(host, 31).Select(i => ((LocationPoint)i.Location).Point).ToArray();
            // The first grid member is picked as the grid to place on.
            host.QueuePicks(new[] { Instances(host, 31)[0].Id.IntegerValue });
            Assert.Equal(Result.Succeeded, Run(host, "DiffusersOnGrid", 41));

            FamilyInstance[] diffusers = Instances(host, 41);
            Assert.Equal(4, diffusers.Length);
            Assert.All(gridPoints, p => Assert.Contains(diffusers, d => ((LocationPoint)d.Location).Point.IsAlmostEqualTo(p)));
            // The diffusers form a group of their own, which the grid is bound to.
            var grid = new FenveRex.Extentions.InsertElements.VirtualGrid.VirtualGridManager(Instances(host, 31)[0], null, null);
            Assert.Equal(FenveRex.Extentions.InsertElements.Grouping.RvtGroup.GetGroup(diffusers[0]), grid.Binding.BindsToGroup);
        }

        [Fact]
        public void DiffusersWithoutGroupingAreStillPlacedAtTheGridsPoints()
        {
            Host host = InsertGrid();
            XYZ[] gridPoints = Instances(host, 31).Select(i => ((LocationPoint)i.Location).Point).ToArray();
            host.QueuePicks(new[] { Instances(host, 31)[0].Id.IntegerValue });
            // Calls the insertion manager directly, not through a command, so the test must supply
            // and commit the transaction itself.
            using (var transaction = new Transaction(host.Document, "diffusers"))
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Waits for the type browser opened by InsertToVirtualGrid and chooses type 41
                    // in it.
                    var browser = Application.OpenForms.OfType<MCategoryBrowserForm>().FirstOrDefault(f => f.Visible);
                    if (browser == null)
                        return;
                    timer.Stop();
                    Choose(browser, 41);
                };
                timer.Start();
                // Set before the call so the manager works inside this transaction. It is cleared
                // afterwards so no later code finds a transaction that has already finished.
                GlobalTransaction.Transaction = transaction;
                transaction.Start();
                new VGFamilyInstanceInsertionManager(host.UIApplication).InsertToVirtualGrid(host.Document, false, "Diffusers");
                GlobalTransaction.CommitOnlyTransaction();
                GlobalTransaction.Transaction = null;
            }

            FamilyInstance[] diffusers = Instances(host, 41);
            Assert.Equal(4, diffusers.Length);
            Assert.All(gridPoints, p => Assert.Contains(diffusers, d => ((LocationPoint)d.Location).Point.IsAlmostEqualTo(p)));
        }
    }
}
