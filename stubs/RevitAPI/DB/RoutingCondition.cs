// Stand-in for Autodesk.Revit.DB.RoutingCondition (Revit): one condition of a routing preference
// lookup: a size.
namespace Autodesk.Revit.DB
{
    public class RoutingCondition
    {
        public RoutingCondition(double size)
        {
            Size = size;
        }

        public double Size { get; set; }
    }
}
