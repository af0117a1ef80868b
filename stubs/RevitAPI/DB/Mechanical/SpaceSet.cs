// Stand-in for Autodesk.Revit.DB.Mechanical.SpaceSet: a set of spaces (a zone's spaces, the spaces
// to add to or take out of a zone).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Mechanical
{
    public class SpaceSet : ElementSet
    {
    }
}
