using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Example;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using Xunit;

namespace Tests.Extentions.Insert
{
    public class VirtualGridRulesTests
    {
        // An L-shaped space (20 x 12 ft less its north-east 10 x 6 ft) on the virtual grid model's level, laid along wall 10.
        private static VirtualGrid Grid(out VirtualGridInfo info)
        {
            Document document = new Host(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "virtualgrid.xml")).Document;
            var space = (Space)document.GetElement(new ElementId(20));
            XYZ[] corners = { new XYZ(0, 0.25, 0), new XYZ(20, 0.25, 0), new XYZ(20, 6.25, 0), new XYZ(10, 6.25, 0), new XYZ(10, 12.25, 0), new XYZ(0, 12.25, 0) };
            // The model's rectangle gives way to the L (the stand-in keeps the loops in its Boundary list).
            ((System.Collections.IList)typeof(SpatialElement).GetField("Boundary", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(space)).Clear();
            space.AddBoundaryLoop(corners.Select((c, i) => (Curve)Line.CreateBound(c, corners[(i + 1) % corners.Length])));
            var grid = new VirtualGrid(document, space, (Wall)document.GetElement(new ElementId(10)), null);
            info = new VirtualGridInfo { Min_Distance_From_Wall = 0, Distances_Round_To = 0 };
            grid.CalculateBoundingRectangle(document, info);
            grid.SetInfo(info);
            return grid;
        }

        [Fact]
        public void PointsOutsideTheRoomAreLeftOutAndDistancesGiveTheCountWithoutAPredefinedNumber()
        {
            VirtualGridInfo info;
            VirtualGrid grid = Grid(out info);
            XYZ[,] points = grid.CalculateCoordinates();
            // Two by two: the north-east cell centre (15, 9.25) lies outside the L.
            Assert.Equal(3, PlacementGridUtilities.GetValidCoordinatesCount(points));
            Assert.Null(points[1, 1]);

            info.Use_Predefined_Number = false;
            info.Distance_X = 6;
            info.Distance_Y = 3.5;
            points = grid.CalculateCoordinates();
            // 20 ft at 6 ft: 4 points along the wall (x 1 to 19), 12 ft at 3.5 ft: 4 across it; the 2 x 2 in the
            // cut-out corner are left out.
            Assert.Equal(4, points.GetLength(0));
            Assert.Equal(4, points.GetLength(1));
            Assert.Equal(4 * 4 - 2 * 2, PlacementGridUtilities.GetValidCoordinatesCount(points));
        }
    }
}
