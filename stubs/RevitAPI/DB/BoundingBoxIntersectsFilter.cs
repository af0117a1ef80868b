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

        // How far apart the box and the outline may be and still count as meeting.
        public double Tolerance { get; set; }

        internal override bool Matches(Element element)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box == null)
                return false;
            XYZ min = outline.MinimumPoint, max = outline.MaximumPoint;
            double t = Tolerance;
            return box.Min.X <= max.X + t && box.Max.X >= min.X - t
                && box.Min.Y <= max.Y + t && box.Max.Y >= min.Y - t
                && box.Min.Z <= max.Z + t && box.Max.Z >= min.Z - t;
        }
    }
}
