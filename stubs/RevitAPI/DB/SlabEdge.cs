// Stand-in for Autodesk.Revit.DB.SlabEdge: a slab edge along the edges of a floor (in the DB
// namespace, where the code finds it).
namespace Autodesk.Revit.DB
{
    public class SlabEdge : Element
    {
    }
}
