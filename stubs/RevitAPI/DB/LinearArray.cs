// Stand-in for Autodesk.Revit.DB.LinearArray: a linear array of copies of elements.
namespace Autodesk.Revit.DB
{
    public class LinearArray : Element
    {
    }
}
