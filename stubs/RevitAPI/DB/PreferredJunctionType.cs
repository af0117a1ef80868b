// Stand-in for Autodesk.Revit.DB.PreferredJunctionType (Revit): the preferred junction of a routing
// preference (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum PreferredJunctionType
    {
        Tee = 0,
        Tap = 1
    }
}
