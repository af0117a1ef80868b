// Stand-in for Autodesk.Revit.DB.CurveElement (Revit API): an element drawn along a curve on a sketch plane.
namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        public Curve GeometryCurve { get; set; }
        public SketchPlane SketchPlane { get; set; }
    }
}
