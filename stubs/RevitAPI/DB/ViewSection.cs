// Stand-in for Autodesk.Revit.DB.ViewSection: a section or detail view.
namespace Autodesk.Revit.DB
{
    public class ViewSection : View
    {
    }
}
