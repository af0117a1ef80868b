// Stand-in for Autodesk.Revit.DB.Structure.TrussMemberInfo: what a truss member is: its truss, kind and lock.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class TrussMemberInfo
    {
    }
}
