// Stand-in for Autodesk.Revit.DB.SketchPlane: a sketch plane.
namespace Autodesk.Revit.DB
{
    public class SketchPlane : Element
    {
    }
}
