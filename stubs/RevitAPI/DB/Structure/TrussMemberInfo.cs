// Stand-in for Autodesk.Revit.DB.Structure.TrussMemberInfo: what a truss member is: its truss and kind.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class TrussMemberInfo
    {
        public ElementId hostTrussId;

        public TrussMemberType memberTypeKey;
    }
}
