using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.StorageClasses
{
    /// <summary>
    /// The two end points of an element's axis (Point0 to Point1).
    /// </summary>
    public class PointsPair
    {
        public XYZ Point0;
        public XYZ Point1;

        public PointsPair()
        {
        }

        public PointsPair(XYZ point0, XYZ point1)
        {
            Point0 = point0;
            Point1 = point1;
        }
    }
}
