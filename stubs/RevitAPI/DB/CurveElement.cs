// Stand-in for Autodesk.Revit.DB.CurveElement (Revit API): an element drawn along a curve on a sketch plane.
namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        // Stand-in only: a curve element read from a model file takes its location's curve.
        private Curve _geometryCurve;
        public Curve GeometryCurve
        {
            get { return _geometryCurve ?? (Location as LocationCurve)?.Curve; }
            set { _geometryCurve = value; }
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
