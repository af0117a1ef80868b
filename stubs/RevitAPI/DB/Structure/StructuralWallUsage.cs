// Stand-in for Autodesk.Revit.DB.Structure.StructuralWallUsage: the structural usage of a wall (the host's numeric values).
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralWallUsage
    {
        NonBearing = 0,
        Bearing = 1,
        Shear = 2,
        Combined = 3
    }
}
