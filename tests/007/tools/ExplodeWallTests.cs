using System.Linq;
using Autodesk.Revit.DB;
using Tests.Part007.Common;
using Xunit;

namespace Tests.Part007.Tools
{
    [Collection("007 tools")]
    public class ExplodeWallTests
    {
        [Fact]
        public void ExplodeWallCommandPutsAWallPerLayerAndTheWindowInTheWidest()
        {
            var host = AddinHost.Start("tools.xml");
            host.QueuePicks(new[] { 201 });
            Assert.Contains("2 walls made.", AddinHost.Run(host, "ExplodeWall"));

            Document document = host.Document;
            Assert.Null(document.GetElement(new ElementId(201)));
            Assert.Null(document.GetElement(new ElementId(600)));
            var walls = new FilteredElementCollector(document).OfClass(typeof(Wall)).Cast<Wall>().ToList();
            // From the exterior (+Y) inwards: brick, then concrete; the membrane gets no wall.
            Assert.Equal(new[] { "Brick 108 mm", "Concrete 150 mm" }, walls.Select(w => w.WallType.Name));
            Assert.Equal(0.075 / 0.3048, ((LocationCurve)walls[0].Location).Curve.GetEndPoint(0).Y, 6);
            Assert.Equal(-0.054 / 0.3048, ((LocationCurve)walls[1].Location).Curve.GetEndPoint(0).Y, 6);
            Assert.Equal(9.84252, walls[1].get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6);
            var window = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Windows).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            Assert.Equal(walls[1].Id, window.Host.Id);
            Assert.Equal(610, window.Symbol.Id.IntegerValue);
        }
    }
}
