// Stand-in for Autodesk.Revit.DB.BooleanOperationsUtils: boolean operations on solids. The stand-in
// intersects the solids' axis-aligned boxes (exact for the box solids of its model files).
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            if (booleanType != BooleanOperationsType.Intersect)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in only intersects solids.");
            XYZ[] a = Box(solid0), b = Box(solid1);
            var min = new XYZ(System.Math.Max(a[0].X, b[0].X), System.Math.Max(a[0].Y, b[0].Y), System.Math.Max(a[0].Z, b[0].Z));
            var max = new XYZ(System.Math.Min(a[1].X, b[1].X), System.Math.Min(a[1].Y, b[1].Y), System.Math.Min(a[1].Z, b[1].Z));
            if (min.X >= max.X || min.Y >= max.Y || min.Z >= max.Z)
                return new Solid(Enumerable.Empty<Face>(), Enumerable.Empty<Edge>(), 0);
            return GeometryCreationUtilities.CreateBox(min, max);
        }

        // The corners of the box around the solid's edges.
        internal static XYZ[] Box(Solid solid)
        {
            var points = solid.Edges.Cast<Edge>().SelectMany(e => new[] { e.AsCurve().GetEndPoint(0), e.AsCurve().GetEndPoint(1) }).ToList();
            return new[]
            {
                new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }
    }
}
