// Stand-in for Autodesk.Revit.DB.SchedulableField: a field that a schedule can show.
namespace Autodesk.Revit.DB
{
    public class SchedulableField
    {
    }
}
