// Stand-in for Autodesk.Revit.UI.Selection.ObjectSnapTypes: the snaps a point pick uses (the host's
// numeric values).
namespace Autodesk.Revit.UI.Selection
{
    [System.Flags]
    public enum ObjectSnapTypes
    {
        None = 0
    }
}
