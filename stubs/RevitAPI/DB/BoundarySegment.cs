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

        // Older Revit API: the element that bounds the room here (null for none).
        public Element Element
        {
            get { return Document == null ? null : Document.GetElement(ElementId); }
        }

        // Stand-in only: the document of the room, which GetBoundarySegments gives it.
        internal Document Document { get; set; }
    }
}
