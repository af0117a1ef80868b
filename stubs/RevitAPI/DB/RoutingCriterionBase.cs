// Stand-in for Autodesk.Revit.DB.RoutingCriterionBase (Revit): the base of the criteria of a routing
// preference rule.
namespace Autodesk.Revit.DB
{
    public abstract class RoutingCriterionBase
    {
        internal abstract bool Accepts(double size);
    }
}
