// Stand-in for the host's duct system type that the suite names as Autodesk.Revit.DB.Mechanical.DuctSystem
// (older name of the mechanical system of ducts).
namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctSystem : MechanicalSystem
    {
        internal DuctSystem() { }
    }
}
