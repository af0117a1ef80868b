// Stand-in for Autodesk.Revit.DB.Wall: a wall.
namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
    }
}
