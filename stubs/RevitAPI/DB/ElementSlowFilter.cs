// Stand-in for the host's Autodesk.Revit.DB.ElementSlowFilter (Revit).
namespace Autodesk.Revit.DB
{
    public abstract class ElementSlowFilter : ElementFilter { }
}
