using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;
using Xunit;

namespace Tests.Part002
{
    public class ModifyTests
    {
        private static XYZ PointOf(Element element) => ((LocationPoint)element.Location).Point;

        [Fact]
        public void ElementsAreMovedCopiedArrayedCreatedAndDeleted()
        {
            var doc = Model.Open();
            Element box = doc.Get(10);
            Element copy = null;
            ElementSet arrayed = null;
            Wall wall = null;
            doc.Change(() =>
            {
                TransformationUtils.MoveElement(box, new XYZ(1, 0, 0), false);
                copy = TransformationUtils.CopyElement(box, new XYZ(0, 5, 0));
                arrayed = TransformationUtils.ArrayWithoutAssociate(box, doc, (View)doc.Get(1), true, new XYZ(0, 0, 6), 3);
                wall = WallUtils.NewWall(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), (WallType)doc.Get(200), (Level)doc.Get(100), 10, 0, false, true);
                DocumentUtils.DeleteElement(doc, 11);
            });

            Assert.True(PointOf(box).IsAlmostEqualTo(new XYZ(1, 0, 0)));
            Assert.True(PointOf(copy).IsAlmostEqualTo(new XYZ(1, 5, 0)));
            // Three members with the last 6 feet up: copies at 3 and 6.
            Assert.Equal(new[] { 3.0, 6.0 }, arrayed.Cast<Element>().Select(e => PointOf(e).Z));
            Assert.Equal(200, wall.WallType.Id.IntegerValue);
            Assert.Null(doc.Get(11));
        }
    }
}
