// Stand-in for Autodesk.Revit.DB.JunctionType (Revit): the junction types of MEP curve types (the
// host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum JunctionType
    {
        Tap = 0,
        Tee = 1
    }
}
