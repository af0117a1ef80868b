/*
 * Exercises the virtual grid commands beyond plain insertion: placing a wall-hosted type in a row,
 * editing a placed grid through the HiddenGroupManage settings dialog, loading unloaded families
 * and placing sprinklers on a grid. Each test starts a host on virtualgrid.xml, queues the picks
 * the command will ask for, and runs it through VirtualGridTests.Run, which is imported
 * statically. It then reads back the instances of one type id by their location points. Manage
 * answers the modal settings dialog from a WinForms timer, because host.Run does not return until
 * that dialog closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.Common.Forms;
using Xunit;
using Tests.Extentions.Common;
using static Tests.Extentions.Insert.VirtualGridTests;

namespace Tests.Extentions.Insert
{
    [Collection("WinForms")]
    public class VirtualGridJobsTests
    {
        /// <summary>
        /// Sorts by X, then by Y, so that assertions can compare points by position whatever order
        /// the collector returns them in. The cast to LocationPoint throws for any instance of the
        /// type that is not point-based.
        /// </summary>
        private static XYZ[] Points(Host host, int typeId)
        {
            return Instances(host, typeId).Select(i => ((LocationPoint)i.Location).Point).OrderBy(p => p.X).ThenBy(p => p.Y).ToArray();
        }

        [Fact]
        public void OnAWallTheTypeIsPlacedInARowAlongTheWallWhoseCountManageChanges()
        {
            Host host = AddinHost.Start("virtualgrid.xml");
            // The first pick the command asks for gets element 60. The wall is then answered by
            // picking wall 10 at (2, 0, 0), not by an id in the same queue.
            host.QueuePicks(new[] { 60 });
            host.UIApplication.ActiveUIDocument.Selection.QueuePick(new ElementId(10), new XYZ(2, 0, 0));
            Assert.Equal(Result.Succeeded, Run(host, "HiddenGroupOnWall", 81));

            XYZ[] points = Points(host, 81);
            // The wall-hosted radiator: two (the default) along the 20 ft wall, at its cell centres on the wall's face towards
            // the space.
            Assert.Equal(new[] { 5.0, 15.0 }, points.Select(p => Math.Round(p.X, 3)));
            // Y is 0.25 for both points, which is where the space's boundary starts, so both lie
            // on the same line along the wall.
            Assert.All(points, p => Assert.Equal(0.25, Math.Round(p.Y, 3)));

            // Selects the first radiator (type 81) and sets Number_X to 4. With 20 ft split into
            // four 5 ft cells, the centres move to 2.5, 7.5, 12.5 and 17.5.
            Manage(host, settings => Tools.AreasTests.Row(settings, "Number_X").Cells["Value"].Value = "4", 81);
            Assert.Equal(new[] { 2.5, 7.5, 12.5, 17.5 }, Points(host, 81).Select(p => Math.Round(p.X, 3)));
        }

        // Runs HiddenGroupManage on the grid's first member; the settings dialog gets edit, then OK.
        private static void Manage(Host host, Action<FormExtendedRuleParameters> edit, int typeId = 31)
        {
            // The command acts on the selected member's grid. Indexing [0] throws if the type has
            // no instances, so a grid must already be placed.
            host.UIApplication.ActiveUIDocument.Selection.SetElementIds(new[] { Instances(host, typeId)[0].Id });
            // A WinForms timer ticks on the UI thread through the message loop that the modal
            // dialog pumps, so its handler runs while host.Run is still blocked inside the dialog.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Polls every 100 ms. Ticks that fire before the dialog is visible return and
                    // wait for the next one.
                    var settings = Application.OpenForms.OfType<FormExtendedRuleParameters>().FirstOrDefault(f => f.Visible);
                    if (settings == null)
                        return;
                    // The timer is stopped before the edit and the OK click, so that a later tick
                    // cannot handle the same dialog a second time.
                    timer.Stop();
                    edit(settings);
                    settings.buttonOk.PerformClick();
                };
                timer.Start();
                string message;
                Assert.Equal(Result.Succeeded, host.Run("HiddenGroupManage", out message));
            }
        }

        [Fact]
        public void ManageChangesTheGridsElevationAndTheGroupFollows()
        {
            // Starts from the standard 2 x 2 grid of type 31, whose members sit at the 9 ft
            // default height.
            Host host = InsertGrid();
            Manage(host, settings =>
            {
                // The "as" cast and "?." skip rows whose RuleParameter cell is empty or holds
                // something else, so only the Diffuser_Elevation row is edited.
                foreach (DataGridViewRow row in settings.dgData.Rows)
                    if ((row.Cells["RuleParameter"].Value as FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameter)?.Name == "Diffuser_Elevation")
                        row.Cells["Value"].Value = "8";
            });
            XYZ[] points = Points(host, 31);
            Assert.NotEmpty(points);
            Assert.All(points, p => Assert.Equal(8.0, Math.Round(p.Z, 3)));
        }

        [Fact]
        public void ManageTakesAValueEditedAfterApplyOnOk()
        {
            Host host = InsertGrid();
            Action<FormExtendedRuleParameters, string> elevation = (settings, value) =>
            {
                foreach (DataGridViewRow row in settings.dgData.Rows)
                    if ((row.Cells["RuleParameter"].Value as FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameter)?.Name == "Diffuser_Elevation")
                        row.Cells["Value"].Value = value;
            };
            Manage(host, settings =>
            {
                elevation(settings, "7");
                // 7 is applied, then the cell is changed to 8 without applying it again. The
                // members end at Z 8, not 7, so OK takes the value shown at the moment it is
                // clicked.
                settings.buttonApply.PerformClick();
                elevation(settings, "8");
            });
            XYZ[] points = Points(host, 31);
            Assert.NotEmpty(points);
            Assert.All(points, p => Assert.Equal(8.0, Math.Round(p.Z, 3)));
        }

        [Fact]
        public void ManageWithNothingChangedKeepsTheDistribution()
        {
            Host host = InsertGrid();
            // Snapshot taken before Manage, so the positions after it can be checked against the
            // original ones.
            XYZ[] before = Points(host, 31);
            // "Distribute by calculated throw" is shown unticked and left so: the counts stay, not distances.
            Manage(host, settings => { });
            Assert.Equal(before.Length, Points(host, 31).Length);
            // Together with the equal count, this shows that every member is still at one of the
            // positions it had before.
            Assert.All(Points(host, 31), p => Assert.Contains(before, b => b.IsAlmostEqualTo(p)));
        }

        [Fact]
        public void LoadUnloadedFamiliesLoadsThePlanningOriginFromTheLibrary()
        {
            Host host = AddinHost.Start("virtualgrid.xml");
            // No type has id 0, so if a type browser opens, nothing in it is selected before its
            // OK is clicked.
            Assert.Equal(Result.Succeeded, Run(host, "LoadUnloadedFamilies", 0));
            Assert.Contains(new FilteredElementCollector(host.Document).OfClass(typeof(Family)), f => f.Name == "I_Planning_Origin");
        }

        [Fact]
        public void SprinklersOnGridArePlacedAtTheSprinklerGridsPoints()
        {
            Host host = AddinHost.Start("virtualgrid.xml");
            // Picks 60 and then wall 10, the same two picks InsertGrid uses, but the grid is built
            // from type 32.
            host.QueuePicks(new[] { 60, 10 });
            Assert.Equal(Result.Succeeded, Run(host, "HiddenGroupInsert", 32));
            XYZ[] gridPoints = Points(host, 32);
            // The sprinkler command is given the first member of the type 32 grid as the grid to
            // place on.
            host.QueuePicks(new[] { Instances(host, 32)[0].Id.IntegerValue });
            Assert.Equal(Result.Succeeded, Run(host, "SprinklersOnGrid", 51));

            XYZ[] sprinklers = Points(host, 51);
            // One sprinkler for each of the grid's four points, and each grid point has a
            // sprinkler on it.
            Assert.Equal(4, sprinklers.Length);
            Assert.All(gridPoints, p => Assert.Contains(sprinklers, d => d.IsAlmostEqualTo(p)));
        }
    }
}
