// Stand-in for Autodesk.Revit.DB.ViewSchedule: a schedule view.
namespace Autodesk.Revit.DB
{
    public class ViewSchedule : View
    {
    }
}
