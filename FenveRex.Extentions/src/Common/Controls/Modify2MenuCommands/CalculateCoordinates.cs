using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// The coordinates of an element's start, middle or end point (a point-placed element's point
    /// for all three), in the project's internal or in the shared coordinates, as text "X; Y; Z".
    /// </summary>
    public class CalculateCoordinates
    {
        public enum CurveCalculationtype
        {
            SharedStartPoint,
            SharedMiddlePoint,
            SharedEndPoint,
            ProjectStartPoint,
            ProjectMiddlePoint,
            ProjectEndPoint
        }

        private UIApplication _uiApp;
        // The values in the document's length units (otherwise in feet, the internal unit).
        private bool _inDisplayUnits;

        public CalculateCoordinates(UIApplication uiApp, bool inDisplayUnits = false)
        {
            _uiApp = uiApp;
            _inDisplayUnits = inDisplayUnits;
        }

        /// <summary>
        /// An empty text for an element placed neither at a point nor along a curve.
        /// </summary>
        public string CalculateCoordinatess(Element element, CurveCalculationtype pointType)
        {
            XYZ point = null;
            LocationCurve locationCurve = element.Location as LocationCurve;
            LocationPoint locationPoint = element.Location as LocationPoint;
            if (locationCurve != null)
            {
                if (pointType == CurveCalculationtype.SharedStartPoint || pointType == CurveCalculationtype.ProjectStartPoint)
                    point = locationCurve.Curve.GetEndPoint(0);
                else if (pointType == CurveCalculationtype.SharedEndPoint || pointType == CurveCalculationtype.ProjectEndPoint)
                    point = locationCurve.Curve.GetEndPoint(1);
                else
                    point = locationCurve.Curve.Evaluate(0.5, true);
            }
            else if (locationPoint != null)
            {
                point = locationPoint.Point;
            }
            if (point == null)
                return string.Empty;

            Document document = element.Document;
            if (pointType == CurveCalculationtype.SharedStartPoint || pointType == CurveCalculationtype.SharedMiddlePoint || pointType == CurveCalculationtype.SharedEndPoint)
                point = document.ActiveProjectLocation.GetTotalTransform().Inverse.OfPoint(point);

            return Format(document, point.X) + "; " + Format(document, point.Y) + "; " + Format(document, point.Z);
        }

        private string Format(Document document, double value)
        {
            if (_inDisplayUnits)
                return UnitFormatUtils.FormatValueToString(document.GetUnits(), UnitType.UT_Length, value, false, false, new FormatValueOptions());
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
