// Stand-in for Autodesk.Revit.DB.Floor: a floor.
namespace Autodesk.Revit.DB
{
    public class Floor : HostObject
    {
    }
}
