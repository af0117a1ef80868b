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

        /// <summary>
        /// The distance between the points, rounded to the given decimals (not rounded when
        /// decimals is negative).
        /// </summary>
        public double GetDistance(int decimals)
        {
            double distance = Point0.DistanceTo(Point1);
            return decimals < 0 ? distance : System.Math.Round(distance, decimals);
        }

        /// <summary>
        /// The unit direction from Point0 to Point1.
        /// </summary>
        public XYZ GetVector()
        {
            return (Point1 - Point0).Normalize();
        }

        public Line ToLine(Document document)
        {
            return Line.CreateBound(Point0, Point1);
        }

        /// <summary>
        /// The axis as a line running upwards (from the lower point to the higher; from Point0 to
        /// Point1 when they are level); null when the points are missing or coincide.
        /// </summary>
        public Line ToLinePositiveZ(Document document)
        {
            if (Point0 == null || Point1 == null || Point0.IsAlmostEqualTo(Point1))
                return null;
            return Point1.Z < Point0.Z ? Line.CreateBound(Point1, Point0) : Line.CreateBound(Point0, Point1);
        }
    }
}
