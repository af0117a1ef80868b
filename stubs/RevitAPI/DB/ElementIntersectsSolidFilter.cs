// Stand-in for Autodesk.Revit.DB.ElementIntersectsSolidFilter: elements that meet a given solid (here: whose
// bounding box overlaps the box around the solid's edges, as ElementIntersectsElementFilter compares boxes).
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementIntersectsSolidFilter : ElementSlowFilter
    {
        private readonly XYZ min, max;

        public ElementIntersectsSolidFilter(Solid solid)
        {
            var points = solid.Edges.Cast<Edge>().SelectMany(e => e.Tessellate()).ToList();
            min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z));
            max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z));
        }

        internal override bool Matches(Element element)
        {
            BoundingBoxXYZ b = element.get_BoundingBox(null);
            return b != null
                && b.Min.X <= max.X && b.Max.X >= min.X
                && b.Min.Y <= max.Y && b.Max.Y >= min.Y
                && b.Min.Z <= max.Z && b.Max.Z >= min.Z;
        }
    }
}
