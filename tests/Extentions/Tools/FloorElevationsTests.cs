using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Tools
{
    [Collection("WinForms")]
    public class FloorElevationsTests
    {
        [Fact]
        public void FloorElevationsWritesTheFloorTopAndTheTopOfTheChosenMaterial()
        {
            var host = AddinHost.Start("calc.xml");
            AreasTests.Settings(host, true);

            string message;
            Assert.Equal(Result.Succeeded, host.Run("FloorElevations", out message));
            // Floor 960's top is at -0.1 ft; the screed lies under 0.05 ft of tiles.
            Element room = host.Document.GetElement(new ElementId(300));
            Assert.Equal(-0.1, room.LookupParameter("Floor Top").AsDouble(), 6);
            Assert.Equal(-0.15, room.LookupParameter("Floor Rough").AsDouble(), 6);
            // The progress window that the calculation opened is hidden again.
            Assert.False(Tallenex.Gui.Forms.Progress.IsShown);
        }
    }
}
