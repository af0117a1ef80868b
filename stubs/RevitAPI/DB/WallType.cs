// Stand-in for Autodesk.Revit.DB.WallType: a wall type.
namespace Autodesk.Revit.DB
{
    public class WallType : HostObjAttributes
    {
    }
}
