// Stand-in for the host's Autodesk.Revit.DB.ElementQuickFilter (Revit).
namespace Autodesk.Revit.DB
{
    public abstract class ElementQuickFilter : ElementFilter { }
}
