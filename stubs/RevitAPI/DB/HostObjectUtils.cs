// Stand-in for Autodesk.Revit.DB.HostObjectUtils: the faces of host objects.
namespace Autodesk.Revit.DB
{
    public static class HostObjectUtils
    {
    }
}
