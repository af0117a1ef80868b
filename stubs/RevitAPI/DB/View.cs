// Stand-in for Autodesk.Revit.DB.View (Revit API): a view of the model with its direction and work plane.
namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;
        public SketchPlane SketchPlane { get; set; }
    }
}
