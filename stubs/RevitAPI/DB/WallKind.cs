// Stand-in for Autodesk.Revit.DB.WallKind: the kind of a wall type (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum WallKind
    {
        Unknown = -1,
        Basic = 0,
        Curtain = 1,
        Stacked = 2
    }
}
