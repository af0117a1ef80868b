// Stand-in for Autodesk.Revit.DB.CompoundStructureLayer: one layer of a compound structure.
namespace Autodesk.Revit.DB
{
    public class CompoundStructureLayer
    {
    }
}
