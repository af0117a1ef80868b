// Stand-in for Autodesk.Revit.DB.Structure.TrussTypeSet: a set of truss types.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class TrussTypeSet
    {
    }
}
