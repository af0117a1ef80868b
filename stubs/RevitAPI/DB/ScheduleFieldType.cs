// Stand-in for Autodesk.Revit.DB.ScheduleFieldType: where a schedule field takes its value (the host's
// numeric values).
namespace Autodesk.Revit.DB
{
    public enum ScheduleFieldType
    {
        Instance = 0,
        ElementType = 1,
        Count = 2,
        Formula = 4
    }
}
