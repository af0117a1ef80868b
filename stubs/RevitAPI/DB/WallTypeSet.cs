// Stand-in for Autodesk.Revit.DB.WallTypeSet: a set of wall types.
namespace Autodesk.Revit.DB
{
    public class WallTypeSet
    {
    }
}
