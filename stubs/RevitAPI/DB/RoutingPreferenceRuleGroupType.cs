// Stand-in for Autodesk.Revit.DB.RoutingPreferenceRuleGroupType (Revit): the rule groups of a routing
// preference (the host's numeric values; only the groups the suite and the stand-in name).
namespace Autodesk.Revit.DB
{
    public enum RoutingPreferenceRuleGroupType
    {
        Undefined = -1,
        Segments = 0,
        Elbows = 1,
        Junctions = 2,
        Crosses = 3,
        Transitions = 4,
        Unions = 5
    }
}
