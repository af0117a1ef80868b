// Stand-in for Autodesk.Revit.DB.Mechanical.MechanicalSystem (Revit): a duct system.
namespace Autodesk.Revit.DB.Mechanical
{
    public class MechanicalSystem : MEPSystem
    {
        internal MechanicalSystem() { }
    }
}
