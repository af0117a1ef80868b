// Stand-in for Autodesk.Revit.DB.Instance: an element that stands at a place with a transform: the
// base of family instances.
namespace Autodesk.Revit.DB
{
    public class Instance : Element
    {
        public virtual Transform GetTransform()
        {
            var point = Location as LocationPoint;
            return point == null ? Transform.Identity : Transform.CreateTranslation(point.Point);
        }
    }
}
