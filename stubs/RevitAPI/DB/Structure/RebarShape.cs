// Stand-in for Autodesk.Revit.DB.Structure.RebarShape: a rebar shape.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarShape : ElementType
    {
    }
}
