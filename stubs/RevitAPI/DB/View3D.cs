// Stand-in for Autodesk.Revit.DB.View3D (Revit API): a 3D view with its section box.
namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        private BoundingBoxXYZ _sectionBox;

        // A copy, as the host gives: changing it changes the view only through SetSectionBox.
        public BoundingBoxXYZ GetSectionBox() => _sectionBox == null ? null : new BoundingBoxXYZ { Min = _sectionBox.Min, Max = _sectionBox.Max, Transform = _sectionBox.Transform };

        public void SetSectionBox(BoundingBoxXYZ boundingBox)
        {
            Document?.EnsureModifiable();
            _sectionBox = new BoundingBoxXYZ { Min = boundingBox.Min, Max = boundingBox.Max, Transform = boundingBox.Transform };
        }

        private ViewOrientation3D orientation = new ViewOrientation3D(XYZ.Zero, new XYZ(-1, 1, 2).Normalize(), new XYZ(-1, 1, -1).Normalize());

        // An isometric view, looking down from the south-east as the host's default 3D view does.
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            document.EnsureModifiable();
            var type = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            if (type == null || type.ViewFamily != ViewFamily.ThreeDimensional)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view family type is not a 3D type.");
            var view = new View3D { Name = "{3D}", ViewType = ViewType.ThreeD };
            view.SetTypeId(viewFamilyTypeId);
            view.ViewDirection = view.orientation.ForwardDirection.Negate();
            return document.AddElement(view);
        }

        public ViewOrientation3D GetOrientation()
        {
            return orientation;
        }

        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            Document?.EnsureModifiable();
            orientation = newViewOrientation3D;
            ViewDirection = newViewOrientation3D.ForwardDirection.Negate();
            Origin = newViewOrientation3D.EyePosition;
        }
    }
}
