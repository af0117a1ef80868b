using Xunit;

namespace Tests.Part007.Tools
{
    [Collection("007 tools")]
    public class OpeningAreasTests
    {
        [Fact]
        public void OpeningAreasCommandGivesTheWindowItsOpeningAndTheWallNone()
        {
            var host = ToolsHost.Start();
            host.UIApplication.ActiveUIDocument.Selection.SetElementIds(new[] { new Autodesk.Revit.DB.ElementId(600), new Autodesk.Revit.DB.ElementId(201) });
            string shown = ToolsHost.Run(host, "OpeningAreas");
            Assert.Contains("600: 1.8 m2", shown);
            Assert.Contains("201: 0 m2", shown);
        }
    }
}
