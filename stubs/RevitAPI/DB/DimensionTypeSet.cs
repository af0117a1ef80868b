// Stand-in for Autodesk.Revit.DB.DimensionTypeSet: a set of dimension types.
namespace Autodesk.Revit.DB
{
    public class DimensionTypeSet
    {
    }
}
