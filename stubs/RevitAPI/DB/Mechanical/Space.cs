// Stand-in for Autodesk.Revit.DB.Mechanical.Space: an MEP space.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
    }
}
