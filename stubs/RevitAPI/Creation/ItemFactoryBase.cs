// Stand-in for Autodesk.Revit.Creation.ItemFactoryBase (Revit API): creates elements in a document
// (in an open transaction, as in the host).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class ItemFactoryBase
    {
        internal ItemFactoryBase(Autodesk.Revit.DB.Document document)
        {
            OwnerDocument = document;
        }

        internal Autodesk.Revit.DB.Document OwnerDocument { get; }

        /// <summary>A model line for a line, a model curve for any other curve, on the sketch plane.</summary>
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            OwnerDocument.EnsureModifiable();
            ModelCurve modelCurve = curve is Line ? new ModelLine() : new ModelCurve();
            modelCurve.GeometryCurve = curve;
            modelCurve.SketchPlane = sketchPlane;
            modelCurve.CategoryId = new ElementId(BuiltInCategory.OST_Lines);
            return OwnerDocument.AddElement(modelCurve);
        }

        /// <summary>A reference plane through both ends; cutVec lies in it too.</summary>
        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
        {
            OwnerDocument.EnsureModifiable();
            var plane = new ReferencePlane { BubbleEnd = bubbleEnd, FreeEnd = freeEnd, CutVector = cutVec, OwnerViewId = ElementId.InvalidElementId };
            plane.GetPlane();
            plane.CategoryId = new ElementId(BuiltInCategory.OST_CLines);
            return OwnerDocument.AddElement(plane);
        }
    }
}
