/*
 * Runs LevelSectionRows on picked elements and checks the text output, which holds one
 * "id<TAB>level name" entry for each element and each level it is split over.
 */
using Autodesk.Revit.UI;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class LevelSectionRowsTests
    {
        [Fact]
        public void AColumnOverThreeStoreysGetsARowPerLevelAWallInOneStoreyKeepsOneAndALevelIsPassedOver()
        {
            var host = AddinHost.Start("levels.xml");
            // The level (100) and the element with no bounding box (502) cannot be split: they are passed over.
            host.QueuePicks(new[] { 500, 100, 502, 501 });

            Result result;
            string output = AddinHost.Run(host, "LevelSectionRows", out result);

            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("500\tLevel 1", output);
            Assert.Contains("500\tLevel 2", output);
            Assert.Contains("500\tLevel 3", output);
            Assert.Contains("501\tLevel 1", output);
            // Element 501 spans one storey, so it gets only the Level 1 row.
            Assert.DoesNotContain("501\tLevel 2", output);
            Assert.DoesNotContain("100\t", output);
            Assert.DoesNotContain("502\t", output);
        }
    }
}
