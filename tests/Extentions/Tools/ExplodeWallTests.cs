using System.Linq;
using Autodesk.Revit.DB;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Tools
{
    [Collection("007 tools")]
    public class ExplodeWallTests
    {
        [Fact]
        public void ExplodeWallCommandPutsAWallPerLayerJoinedAtTheCornerAndTheFlippedWindowInTheWidest()
        {
            var host = AddinHost.Start("tools.xml");
            Document document = host.Document;
            // The wall and its window turned a quarter about the origin: the wall runs along +Y, its exterior towards -X.
            // A second wall of the type makes a corner at 201's end; the window is flipped both ways.
            Wall side;
            using (var transaction = new Transaction(document, "Corner"))
            {
                transaction.Start();
                foreach (int id in new[] { 201, 600 })
                    ElementTransformUtils.RotateElement(document, new ElementId(id), Line.CreateBound(XYZ.Zero, XYZ.BasisZ), System.Math.PI / 2);
                side = Wall.Create(document, Line.CreateBound(new XYZ(0, 32.808399, 0), new XYZ(20, 32.808399, 0)), new ElementId(200), new ElementId(100), 9.84252, 0, false, false);
                var flipped = (FamilyInstance)document.GetElement(new ElementId(600));
                flipped.flipFacing();
                flipped.flipHand();
                transaction.Commit();
            }
            host.QueuePicks(new[] { 201, side.Id.IntegerValue });
            Assert.Contains("4 walls made.", AddinHost.Run(host, "ExplodeWall"));

            Assert.Null(document.GetElement(new ElementId(201)));
            Assert.Null(document.GetElement(new ElementId(600)));
            var walls = new FilteredElementCollector(document).OfClass(typeof(Wall)).Cast<Wall>().ToList();
            // From the exterior inwards: brick, then concrete; the membrane gets no wall.
            Assert.Equal(new[] { "Brick 108 mm", "Concrete 150 mm", "Brick 108 mm", "Concrete 150 mm" }, walls.Select(w => w.WallType.Name));
            Assert.Equal(-0.075 / 0.3048, ((LocationCurve)walls[0].Location).Curve.GetEndPoint(0).X, 6);
            Assert.Equal(0.054 / 0.3048, ((LocationCurve)walls[1].Location).Curve.GetEndPoint(0).X, 6);
            Assert.Equal(0.15 / 0.3048, walls[1].WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble(), 6);
            Assert.Equal(9.84252, walls[1].get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6);
            // At the corner each layer meets the same layer of the other wall, and nothing else.
            foreach (Wall wall in walls)
                Assert.Equal(new[] { wall.WallType.Name }, new[] { 0, 1 }.SelectMany(end => ((LocationCurve)wall.Location).get_ElementsAtJoin(end).Cast<Wall>())
                    .Where(w => w.Id != wall.Id).Select(w => w.WallType.Name));
            var window = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Windows).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            Assert.Equal(walls[1].Id, window.Host.Id);
            Assert.Equal(610, window.Symbol.Id.IntegerValue);
            Assert.True(window.FacingFlipped && window.HandFlipped);
            Assert.True(window.HandOrientation.IsAlmostEqualTo(XYZ.BasisY));
        }

        [Fact]
        public void AWallOnAFoundationSlabIsExplodedToo()
        {
            // A foundation slab under the wall: a floor in the structural foundation category, no family instance.
            string model = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "explode-foundation.xml");
            System.IO.File.WriteAllText(model, System.IO.File.ReadAllText(System.IO.Path.Combine(AddinHost.Folder, "data", "tools.xml")).Replace("</model>",
                "  <element id=\"990\" class=\"Floor\" category=\"OST_StructuralFoundation\" name=\"Foundation slab\" level=\"100\">\n" +
                "    <box min=\"-2 -2 -1\" max=\"35 2 0.1\" />\n  </element>\n</model>"));
            try
            {
                var host = AddinHost.Start(model);
                host.QueuePicks(new[] { 201 });
                Assert.Contains("2 walls made.", AddinHost.Run(host, "ExplodeWall"));
            }
            finally
            {
                System.IO.File.Delete(model);
            }
        }
    }
}
