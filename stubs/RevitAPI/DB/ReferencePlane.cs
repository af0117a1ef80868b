// Stand-in for Autodesk.Revit.DB.ReferencePlane (Revit API): a named plane through two ends and a cut vector.
namespace Autodesk.Revit.DB
{
    public class ReferencePlane : Element
    {
        public XYZ BubbleEnd { get; set; }
        public XYZ FreeEnd { get; set; }
        // Stand-in only: the third direction that, with the line between the ends, spans the plane.
        public XYZ CutVector { get; set; }

        public Plane Plane => GetPlane();
        public Plane GetPlane() => new Plane(FreeEnd - BubbleEnd, CutVector, BubbleEnd);
    }
}
