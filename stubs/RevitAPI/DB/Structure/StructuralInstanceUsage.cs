// Stand-in for Autodesk.Revit.DB.Structure.StructuralInstanceUsage: the structural usage of a family instance; ShearWall, of older hosts, has no documented value here (the host's numeric values).
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralInstanceUsage
    {
        Undefined = 0,
        Wall = 1,
        TrussChord = 11,
        TrussWeb = 12,
        ShearWall = 13
    }
}
