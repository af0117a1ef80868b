// Stand-in for Autodesk.Revit.DB.Structure.Hub: an analytical hub joining analytical models, at a point.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class Hub : Element
    {
        public XYZ GetOrigin()
        {
            var point = Location as LocationPoint;
            if (point == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The hub has no origin.");
            return point.Point;
        }
    }
}
