using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tests.Extentions.Common;
using Xunit;
using Result = Autodesk.Revit.UI.Result;

namespace Tests.Extentions.Openings
{
    [Collection("WinForms")]
    public class SystemWalkTests
    {
        [Fact]
        public void TheSupplyTreeFollowsTheFlowWithTheDropOfTheLineUpToEachElement()
        {
            var host = AddinHost.Start("pipesystem.xml");
            host.QueuePicks(new[] { 10 });

            Result result;
            string output = AddinHost.Run(host, "SystemWalk", out result, null, null, "OK");

            Assert.Equal(Result.Succeeded, result);
            // Element, its own drop, the drop of the line from the pump up to it; the tee splits the run and the
            // walk stays out of the return system.
            Assert.Contains(string.Join("\n", new[] {
                "System walk: 10\t0\t0",
                "  50\t10\t0",
                "    20\t120\t10",
                "      30\t0\t130",
                "        21\t80\t130",
                "          40\t200\t210",
                "        22\t50\t130",
                "          41\t150\t180" }), Text(output));
        }

        [Fact]
        public void AStartWithoutASystemClassificationIsWalkedToo()
        {
            var host = AddinHost.Start("pipesystem.xml");
            using (var t = new Transaction(host.Document, "clear"))
            {
                t.Start();
                host.Document.GetElement(new ElementId(10)).get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM).Set((string)null);
                t.Commit();
            }
            host.QueuePicks(new[] { 10 });

            Result result;
            string output = AddinHost.Run(host, "SystemWalk", out result, null, null, "OK");

            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("System walk: 10\t0\t0\n  50\t10\t0", Text(output));
        }

        [Fact]
        public void BalancingGivesEachTerminalTheGapToTheWorstCircuitAndWritesIt()
        {
            var host = AddinHost.Start("pipesystem.xml");
            host.QueuePicks(new[] { 10, 10 });

            Result result;
            string output = AddinHost.Run(host, "SystemBalance", out result, null, null, "OK");

            Assert.Equal(Result.Succeeded, result);
            // Circuits (own + supply line + return line): 40: 200 + 210 + 140 = 550, 41: 150 + 180 + 130 = 460. The
            // balancing trees keep only the valves and terminals; the return side's valve takes the common part (0).
            Assert.Contains(string.Join("\n", new[] {
                "System balance: 10\t0", "  50\t0", "    40\t0", "    41\t90",
                "10\t0", "  51\t0", "    40\t0", "    41\t90" }), Text(output));
            Assert.Equal(90, host.Document.GetElement(new ElementId(41)).LookupParameter("Pressure Drop B").AsDouble(), 6);
            Assert.Equal(0, host.Document.GetElement(new ElementId(40)).LookupParameter("Pressure Drop B").AsDouble(), 6);
        }

        [Fact]
        public void StartsBelowTheValvesFailTheBalancingAndTheDropsWrittenAreUndone()
        {
            var host = AddinHost.Start("pipesystem.xml");
            // Pipes below the valves: the terminals' common parent in the trees has no balancing drop and the walker
            // throws after writing the terminals' drops; the host fails the command and undoes them, as Revit does.
            host.QueuePicks(new[] { 20, 25 });

            Result result;
            AddinHost.Run(host, "SystemBalance", out result, null, null, "OK");

            Assert.Equal(Result.Failed, result);
            Assert.Equal(0, host.Document.GetElement(new ElementId(41)).LookupParameter("Pressure Drop B").AsDouble(), 6);
        }

        [Fact]
        public void ARangePipeFedFromTheSideIsSplitAtItsSprinklerTapsAndCountsItsSprinklers()
        {
            var host = AddinHost.Start("sprinklers.xml");
            // The pick takes range pipes only: the sprinkler clicked first is passed over.
            host.QueuePicks(new[] { 80, 61 });
            host.UIApplication.ActiveUIDocument.Selection.QueuePoint(new XYZ(1, 0, 3));

            Result result;
            string output = AddinHost.Run(host, "SprinklerRange", out result, null, null, "OK");

            Assert.Equal(Result.Succeeded, result);
            // The tee feeds one range and goes on to a further range: a side junction, the tee the range's fitting,
            // with the two sprinklers of its range.
            Assert.Contains(string.Join("\n", new[] {
                "Sprinkler range: Junction: Sided",
                "70\tUndefined\tRange\t2",
                "  61\tRange\tUndefined\t0",
                "    point 2,0,3\tUndefined\tSprinkler\t0",
                "      80\tSprinkler\tSprinkler\t0",
                "      61\tRange\tUndefined\t0",
                "        point 4,0,3\tUndefined\tSprinkler\t0",
                "          81\tSprinkler\tSprinkler\t0" }), Text(output));
        }

        private static string Text(string output)
        {
            return output.Replace("\r", "").Replace("[host] ", "");
        }
    }
}
