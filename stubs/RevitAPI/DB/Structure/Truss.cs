// Stand-in for Autodesk.Revit.DB.Structure.Truss: a truss with its members.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class Truss : Element
    {
    }
}
