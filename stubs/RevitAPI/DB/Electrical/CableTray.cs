// Stand-in for Autodesk.Revit.DB.Electrical.CableTray (Revit): a cable tray along a line, with a connector
// at each end (a model file gives it with class="CableTray").
namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve
    {
        internal CableTray() { }
    }
}
