// Stand-in for Autodesk.Revit.DB.LocationPoint (Revit API): an element placed at a point, turned about Z.
namespace Autodesk.Revit.DB
{
    public class LocationPoint : Location
    {
        /// <summary>Stand-in only: the point and its rotation (radians) about Z.</summary>
        public LocationPoint(XYZ point, double rotation = 0)
        {
            Point = point;
            Rotation = rotation;
        }

        public XYZ Point { get; set; }
        public double Rotation { get; }
    }
}
