// Stand-in for Autodesk.Revit.DB.ViewSheet: a sheet.
namespace Autodesk.Revit.DB
{
    public class ViewSheet : View
    {
    }
}
