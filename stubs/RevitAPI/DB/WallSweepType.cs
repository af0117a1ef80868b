// Stand-in for Autodesk.Revit.DB.WallSweepType (Revit): a sweep or a reveal of a wall type.
namespace Autodesk.Revit.DB
{
    public enum WallSweepType
    {
        Sweep = 0,
        Reveal = 1
    }
}
