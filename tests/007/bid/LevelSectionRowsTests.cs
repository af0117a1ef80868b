using Autodesk.Revit.UI;
using Tests.Part007.Common;
using Xunit;

namespace Tests.Part007.Bid
{
    [Collection("WinForms")]
    public class LevelSectionRowsTests
    {
        [Fact]
        public void AColumnOverThreeStoreysGetsARowPerLevelAndAWallInOneStoreyKeepsOne()
        {
            var host = AddinHost.Start("levels.xml");
            host.QueuePicks(new[] { 500, 501 });

            Result result;
            string output = AddinHost.Run(host, "LevelSectionRows", out result);

            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("500\tLevel 1", output);
            Assert.Contains("500\tLevel 2", output);
            Assert.Contains("500\tLevel 3", output);
            Assert.Contains("501\tLevel 1", output);
            Assert.DoesNotContain("501\tLevel 2", output);
        }
    }
}
