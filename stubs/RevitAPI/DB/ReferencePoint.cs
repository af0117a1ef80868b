// Stand-in for Autodesk.Revit.DB.ReferencePoint: a reference point.
namespace Autodesk.Revit.DB
{
    public class ReferencePoint : Element
    {
    }
}
