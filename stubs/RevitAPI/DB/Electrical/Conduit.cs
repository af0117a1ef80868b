// Stand-in for Autodesk.Revit.DB.Electrical.Conduit (Revit): a conduit along a line, with a connector
// at each end (a model file gives it with class="Conduit").
namespace Autodesk.Revit.DB.Electrical
{
    public class Conduit : MEPCurve
    {
        internal Conduit() { }
    }
}
