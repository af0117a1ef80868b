// Stand-in for Autodesk.Revit.DB.SpatialElement: a room, space or area, bounded by boundary segments.
namespace Autodesk.Revit.DB
{
    public class SpatialElement : Element
    {
    }
}
