// Stand-in for Autodesk.Revit.DB.Instance (Revit API): an element placed by a transform.
namespace Autodesk.Revit.DB
{
    public class Instance : Element
    {
        /// <summary>From the location point: moved there and turned by its rotation about Z.</summary>
        public virtual Transform GetTransform()
        {
            var point = Location as LocationPoint;
            if (point == null)
                return Transform.Identity;
            Transform turn = Transform.CreateRotation(XYZ.BasisZ, point.Rotation);
            turn.Origin = point.Point;
            return turn;
        }
    }
}
