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
        public double Rotation { get; private set; }

        public override bool Move(XYZ translation)
        {
            Point = Point + translation;
            return true;
        }

        // The point turns about the axis; about a vertical axis the element's rotation turns with it.
        public override bool Rotate(Line axis, double angle)
        {
            XYZ direction = axis.Direction;
            Point = Transform.CreateRotationAtPoint(direction, angle, axis.Origin).OfPoint(Point);
            if (direction.CrossProduct(XYZ.BasisZ).GetLength() < 1e-9)
                Rotation += direction.Z > 0 ? angle : -angle;
            return true;
        }
    }
}
