// Stand-in for Autodesk.Revit.DB.View3D (Revit API): a 3D view with its section box.
namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        private BoundingBoxXYZ _sectionBox;

        public BoundingBoxXYZ GetSectionBox() => _sectionBox;

        public void SetSectionBox(BoundingBoxXYZ boundingBox)
        {
            Document?.EnsureModifiable();
            _sectionBox = new BoundingBoxXYZ { Min = boundingBox.Min, Max = boundingBox.Max, Transform = boundingBox.Transform };
        }
    }
}
