using Autodesk.Revit.DB;

namespace FenveRex.Extentions.BID
{
    /// <summary>
    /// The element and document helpers that AreaManager calls to turn lines into area boundary lines.
    /// </summary>
    public static class AreaBoundaryExtentions
    {
        /// <summary>The curve of the element's location, or of the curve element; null for other elements.</summary>
        public static Curve LocationCurveCurve(this Element element)
        {
            LocationCurve location = element.Location as LocationCurve;
            if (location != null)
                return location.Curve;
            CurveElement curveElement = element as CurveElement;
            return curveElement == null ? null : curveElement.GeometryCurve;
        }

        /// <summary>An area boundary line along the curve in the area plan, on the plane of the plan's level.</summary>
        public static ModelCurve DrawAreaBoundaryCurve(this Document document, Curve curve, ViewPlan areaPlan)
        {
            Level level = areaPlan.GenLevel;
            XYZ origin = new XYZ(0, 0, level == null ? curve.GetEndPoint(0).Z : level.Elevation);
            SketchPlane sketchPlane = SketchPlane.Create(document, new Plane(XYZ.BasisZ, origin));
            return document.Create.NewAreaBoundaryLine(sketchPlane, curve, areaPlan);
        }

        public static void DeleteElement(this Document document, Element element)
        {
            document.Delete(element.Id);
        }
    }
}
