// Stand-in for Autodesk.Revit.DB.BoundingBoxIntersectsFilter: elements whose bounding box meets an
// outline.
namespace Autodesk.Revit.DB
{
    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        private readonly Outline outline;

        public BoundingBoxIntersectsFilter(Outline outline)
        {
            this.outline = outline;
        }

        internal override bool Matches(Element element)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box == null)
                return false;
            XYZ min = outline.MinimumPoint, max = outline.MaximumPoint;
            return box.Min.X <= max.X && box.Max.X >= min.X
                && box.Min.Y <= max.Y && box.Max.Y >= min.Y
                && box.Min.Z <= max.Z && box.Max.Z >= min.Z;
        }
    }
}
