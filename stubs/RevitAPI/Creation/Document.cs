// Stand-in for Autodesk.Revit.Creation.Document (Revit API): creates elements in a project document.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Document : ItemFactoryBase
    {
        internal Document(Autodesk.Revit.DB.Document document) : base(document) { }

        /// <summary>An area boundary line: a model curve owned by the area plan.</summary>
        public ModelCurve NewAreaBoundaryLine(SketchPlane sketchPlane, Curve geometryCurve, ViewPlan areaView)
        {
            OwnerDocument.EnsureModifiable();
            var line = new ModelCurve { GeometryCurve = geometryCurve, SketchPlane = sketchPlane, OwnerViewId = areaView.Id };
            return OwnerDocument.AddElement(line);
        }
    }
}
