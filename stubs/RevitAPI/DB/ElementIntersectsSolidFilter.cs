// Stand-in for Autodesk.Revit.DB.ElementIntersectsSolidFilter: elements that meet a solid (their bounding
// boxes overlap the box around the solid).
namespace Autodesk.Revit.DB
{
    public class ElementIntersectsSolidFilter : ElementSlowFilter
    {
        private readonly Solid solid;

        public ElementIntersectsSolidFilter(Solid solid)
        {
            this.solid = solid;
        }

        internal override bool Matches(Element other)
        {
            // Rooms and spaces have no solid geometry: they meet no solid.
            if (solid.Edges.Size == 0 || other is SpatialElement)
                return false;
            XYZ[] a = BooleanOperationsUtils.Box(solid);
            BoundingBoxXYZ b = other.get_BoundingBox(null);
            return b != null
                && a[0].X <= b.Max.X && a[1].X >= b.Min.X
                && a[0].Y <= b.Max.Y && a[1].Y >= b.Min.Y
                && a[0].Z <= b.Max.Z && a[1].Z >= b.Min.Z;
        }
    }
}
