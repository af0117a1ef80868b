// Stand-in for Autodesk.Revit.DB.Group: a group of elements.
namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
    }
}
