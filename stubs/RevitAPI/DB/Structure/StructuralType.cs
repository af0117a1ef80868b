// Stand-in for Autodesk.Revit.DB.Structure.StructuralType: the structural type a family instance is placed as (the host's numeric values).
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0,
        Beam = 1,
        Brace = 2,
        Column = 3
    }
}
