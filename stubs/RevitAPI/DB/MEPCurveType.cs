// Stand-in for Autodesk.Revit.DB.MEPCurveType (Revit): a pipe or duct type, with the routing
// preferences that choose its segments and fittings.
namespace Autodesk.Revit.DB
{
    public class MEPCurveType : ElementType
    {
        private RoutingPreferenceManager _routingPreferenceManager;

        public RoutingPreferenceManager RoutingPreferenceManager
        {
            get { return _routingPreferenceManager ?? (_routingPreferenceManager = new RoutingPreferenceManager(Id)); }
        }
    }
}
