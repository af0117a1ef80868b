// Stand-in for Autodesk.Revit.DB.RoofBase: the base of roofs.
namespace Autodesk.Revit.DB
{
    public class RoofBase : HostObject
    {
    }
}
