// Stand-in for Autodesk.Revit.DB.CurveElement (Revit API): an element drawn along a curve on a sketch plane.
namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        // The element's curve is its location's curve: setting one sets the other, moving or copying moves both.
        public Curve GeometryCurve
        {
            get { return (Location as LocationCurve)?.Curve; }
            set { if (Location is LocationCurve) ((LocationCurve)Location).Curve = value; else Location = new LocationCurve(value); }
        }
        public SketchPlane SketchPlane { get; set; }

        // Stand-in only: the line styles the curve may take (a test gives them).
        public System.Collections.Generic.List<ElementId> LineStyleIds { get; } = new System.Collections.Generic.List<ElementId>();

        public System.Collections.Generic.ICollection<ElementId> GetLineStyleIds()
        {
            return new System.Collections.Generic.List<ElementId>(LineStyleIds);
        }
    }
}
