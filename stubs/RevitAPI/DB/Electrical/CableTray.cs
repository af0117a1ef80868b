// Stand-in for Autodesk.Revit.DB.Electrical.CableTray (Revit): a cable tray along a line; the code only
// tells it apart from other MEP curves and reads its size parameters.
namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve
    {
        internal CableTray() { }
    }
}
