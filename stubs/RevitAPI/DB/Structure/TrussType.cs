// Stand-in for Autodesk.Revit.DB.Structure.TrussType: a truss type.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class TrussType : ElementType
    {
    }
}
