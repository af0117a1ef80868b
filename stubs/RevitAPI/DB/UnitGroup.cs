// Stand-in for Revit's UnitGroup enumeration (Autodesk.Revit.DB): the discipline a unit type
// belongs to (UnitUtils.GetUnitGroup). Members in Revit's documented order.
namespace Autodesk.Revit.DB
{
    public enum UnitGroup
    {
        Common = 0,
        Structural = 1,
        HVAC = 2,
        Electrical = 3,
        Piping = 4,
    }
}
