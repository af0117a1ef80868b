// Stand-in for Autodesk.Revit.DB.ShellLayerType (Revit): the exterior or interior side of a layered
// element (the host's numeric values).
namespace Autodesk.Revit.DB
{
    public enum ShellLayerType
    {
        Interior = 0,
        Exterior = 1
    }
}
