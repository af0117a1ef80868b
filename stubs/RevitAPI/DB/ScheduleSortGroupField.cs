// Stand-in for Autodesk.Revit.DB.ScheduleSortGroupField: a sorting or grouping field of a schedule.
namespace Autodesk.Revit.DB
{
    public class ScheduleSortGroupField
    {
    }
}
