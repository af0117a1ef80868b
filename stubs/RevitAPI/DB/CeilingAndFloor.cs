// Stand-in for Autodesk.Revit.DB.CeilingAndFloor: the base of floors and ceilings.
namespace Autodesk.Revit.DB
{
    public class CeilingAndFloor : HostObject
    {
    }
}
