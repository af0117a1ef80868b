// Stand-in for Autodesk.Revit.DB.ScheduleFilterType: how a schedule filter compares (the host's
// numeric values).
namespace Autodesk.Revit.DB
{
    public enum ScheduleFilterType
    {
        NotEqual = 3
    }
}
