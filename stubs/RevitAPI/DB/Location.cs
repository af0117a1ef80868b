// Stand-in for Autodesk.Revit.DB.Location (Revit API): where an element stands.
namespace Autodesk.Revit.DB
{
    public class Location
    {
        public virtual bool Move(XYZ translation)
        {
            return false;
        }

        public virtual bool Rotate(Line axis, double angle)
        {
            return false;
        }
    }
}
