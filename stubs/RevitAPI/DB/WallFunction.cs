// Stand-in for Autodesk.Revit.DB.WallFunction (Revit API): what a wall type is for, the value of its
// Function parameter (FUNCTION_PARAM). The host's numeric values.
namespace Autodesk.Revit.DB
{
    public enum WallFunction
    {
        Interior = 0,
        Exterior = 1
    }
}
