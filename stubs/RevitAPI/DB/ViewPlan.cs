// Stand-in for Autodesk.Revit.DB.ViewPlan (Revit API): a plan view.
namespace Autodesk.Revit.DB
{
    public class ViewPlan : View
    {
    }
}
