// Stand-in for Autodesk.Revit.DB.Structure.StructuralMaterialType: the structural material of a family (the host's numeric values).
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralMaterialType
    {
    }
}
