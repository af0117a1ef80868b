// Stand-in for Autodesk.Revit.DB.Instance: an element that stands at a place with a transform: the base of family instances.
namespace Autodesk.Revit.DB
{
    public class Instance : Element
    {
    }
}
