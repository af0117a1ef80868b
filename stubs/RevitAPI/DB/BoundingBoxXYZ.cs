// Stand-in for Autodesk.Revit.DB.BoundingBoxXYZ (Revit API): a box given by its Min and Max corners.
namespace Autodesk.Revit.DB
{
    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
    }
}
