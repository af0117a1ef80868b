// Stand-in for Autodesk.Revit.DB.ElementArray: an ordered array of elements.
namespace Autodesk.Revit.DB
{
    public class ElementArray
    {
    }
}
