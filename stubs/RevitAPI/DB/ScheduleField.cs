// Stand-in for Autodesk.Revit.DB.ScheduleField: a field (column) of a schedule.
namespace Autodesk.Revit.DB
{
    public class ScheduleField
    {
    }
}
