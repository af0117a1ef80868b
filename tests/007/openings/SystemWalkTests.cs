using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;
using Result = Autodesk.Revit.UI.Result;

namespace Tests.Part007.Openings
{
    [Collection("WinForms")]
    public class SystemWalkTests
    {
        [Fact]
        public void TheSupplyTreeFollowsTheFlowWithTheDropOfTheLineUpToEachElement()
        {
            var host = OpeningsHost.Start("pipesystem.xml");
            host.QueuePicks(new[] { 10 });
            var messages = new List<string>();

            Result result;
            string output = OpeningsHost.Run(host, "SystemWalk", out result, DialogResult.OK, messages);

            Assert.Equal(Result.Succeeded, result);
            // Element, its own drop, the drop of the line from the pump up to it; the tee splits the run.
            Assert.Contains(string.Join("\n", new[] {
                "System walk: 10\t0\t0",
                "  20\t120\t0",
                "    30\t0\t120",
                "      21\t80\t120",
                "        40\t0\t200",
                "      22\t50\t120",
                "        41\t0\t170" }), output.Replace("\r", "").Replace("[host] ", ""));
        }
    }
}
