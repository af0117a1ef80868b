// Stand-in for Autodesk.Revit.DB.ViewPlan: a plan view of a level.
namespace Autodesk.Revit.DB
{
    public class ViewPlan : View
    {
    }
}
