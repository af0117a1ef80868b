// Stand-in for Autodesk.Revit.DB.BooleanOperationsType: the kind of a boolean operation on solids (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum BooleanOperationsType
    {
        Union = 0,
        Difference = 1,
        Intersect = 2
    }
}
