// Stand-in for Autodesk.Revit.DB.ScheduleHeadingOrientation: how a column heading is turned (the
// host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum ScheduleHeadingOrientation
    {
    }
}
