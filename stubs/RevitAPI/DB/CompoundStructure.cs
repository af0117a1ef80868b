// Stand-in for Autodesk.Revit.DB.CompoundStructure: the layers of a wall, floor or roof type.
namespace Autodesk.Revit.DB
{
    public class CompoundStructure
    {
    }
}
