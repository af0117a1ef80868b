/*
 * Runs OpeningAreas on the selected window 600 and wall 201 and checks the opening area reported
 * for each.
 */
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Tools
{
    [Collection("007 tools")]
    public class OpeningAreasTests
    {
        [Fact]
        public void OpeningAreasCommandGivesTheWindowItsOpeningAndTheWallNone()
        {
            var host = AddinHost.Start("tools.xml", 600, 201);
            string shown = AddinHost.Run(host, "OpeningAreas");
            Assert.Contains("600: 1.8 m2", shown);
            Assert.Contains("201: 0 m2", shown);
        }
    }
}
