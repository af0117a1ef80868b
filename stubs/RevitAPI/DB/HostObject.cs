// Stand-in for Autodesk.Revit.DB.HostObject: an element that hosts others (walls, floors, roofs, ceilings).
namespace Autodesk.Revit.DB
{
    public class HostObject : Element
    {
    }
}
