// Stand-in for Autodesk.Revit.DB.ScheduleFilter: a filter of a schedule.
namespace Autodesk.Revit.DB
{
    public class ScheduleFilter
    {
    }
}
