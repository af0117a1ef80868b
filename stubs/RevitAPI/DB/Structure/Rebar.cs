// Stand-in for Autodesk.Revit.DB.Structure.Rebar: a rebar set.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class Rebar : Element
    {
    }
}
