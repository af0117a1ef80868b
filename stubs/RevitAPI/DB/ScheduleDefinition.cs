// Stand-in for Autodesk.Revit.DB.ScheduleDefinition: the fields, sorting and filters of a schedule.
namespace Autodesk.Revit.DB
{
    public class ScheduleDefinition
    {
    }
}
