// Stand-in for Autodesk.Revit.DB.Structure.BeamSystem: a beam system.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class BeamSystem : Element
    {
    }
}
