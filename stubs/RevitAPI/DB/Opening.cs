// Stand-in for Autodesk.Revit.DB.Opening: an opening cut in a host.
namespace Autodesk.Revit.DB
{
    public class Opening : Element
    {
    }
}
