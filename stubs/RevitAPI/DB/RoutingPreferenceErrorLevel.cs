// Stand-in for Autodesk.Revit.DB.RoutingPreferenceErrorLevel (Revit): whether a routing preference
// lookup that finds no rule posts errors. None carries the host's value; the host's value of
// OnlyErrors (an older member that the suite names) could not be checked here, so it gets a number
// outside the host's range: put the host's value in place when it is known.
namespace Autodesk.Revit.DB
{
    public enum RoutingPreferenceErrorLevel
    {
        None = 0,
        OnlyErrors = 100
    }
}
