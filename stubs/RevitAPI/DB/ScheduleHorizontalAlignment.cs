// Stand-in for Autodesk.Revit.DB.ScheduleHorizontalAlignment: how a column's text is aligned (the
// host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum ScheduleHorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}
