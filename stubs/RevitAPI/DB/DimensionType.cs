// Stand-in for Autodesk.Revit.DB.DimensionType: a dimension type.
namespace Autodesk.Revit.DB
{
    public class DimensionType : ElementType
    {
    }
}
