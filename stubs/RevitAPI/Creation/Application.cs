// Stand-in for Autodesk.Revit.Creation.Application (Revit API): the application's factory of
// geometry objects.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public Plane NewPlane(XYZ normal, XYZ origin) => new Plane(normal, origin);

        public Plane NewPlane(XYZ xVec, XYZ yVec, XYZ origin) => new Plane(xVec, yVec, origin);

        public Options NewGeometryOptions() => new Options();

        public CurveArray NewCurveArray() => new CurveArray();

        public CategorySet NewCategorySet() => new CategorySet();

        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);

        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
    }
}
