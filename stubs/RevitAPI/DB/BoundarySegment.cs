// Stand-in for Autodesk.Revit.DB.BoundarySegment: one piece of the boundary of a room or space, with
// the element that bounds it there.
namespace Autodesk.Revit.DB
{
    public class BoundarySegment
    {
        internal BoundarySegment(Curve curve, ElementId elementId)
        {
            Curve = curve;
            ElementId = elementId;
        }

        public Curve Curve { get; }

        public ElementId ElementId { get; }
    }
}
