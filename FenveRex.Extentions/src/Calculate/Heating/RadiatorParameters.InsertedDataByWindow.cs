/*
 * Finds the point on the window's room boundary nearest the window, raised to the radiator's
 * height, and returns it with the radiator's location point through the ref parameters. A window
 * from a linked document has its point mapped into host coordinates first.
 */
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;

namespace FenveRex.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters {
        /// <summary>
        /// Метод получает точку для определения вставленного радиатора относительно проёма. 
        /// В параметрах возвращается ближайшая к проёму точка на границе комнаты (на высоте радиатора) 
        /// и точка размещения радиатора.
        /// </summary>
        public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator) {
            var ei   = new ElementInfoCS(window, null, true, LinkedDocumentInformationData);
            var room = ElementInfoCS.GetSpatialElement(ei, false);
            var bo   = new  SpatialElementBoundaryOptions();
            // Finish boundaries follow the room's finish faces, so the nearest point lies on the
            // inner wall surface.
            bo.SpatialElementBoundaryLocation = Autodesk .Revit.DB.SpatialElementBoundaryLocation.Finish;
            var roomlines = room .GetBoundaryCurveList(bo);
            XYZ lpWindow = null;
            lpRadiator   = radiator.GetLocationPointPoint();
            var linkedDoc = DocumentInfo.GetLinkedDocument(LinkedDocumentInformationData, window );
            if (linkedDoc != null) {
                var pt = window.GetLocationPointPoint();
                // The link instance transform moves the linked window's point into host
                // coordinates, matching the radiator point.
                lpWindow = linkedDoc.instance.GetTransform().OfPoint(pt);
            }

            if (lpWindow == null) {
                lpWindow = window.GetLocationPointPoint();
            }
            XYZ lpResult = null;
            roomlines.GetNearestCurve( lpWindow , ref lpResult);
            // X and Y come from the boundary point, while Z comes from the radiator, so the check
            // point sits at radiator height.
            checkPoint = new XYZ(lpResult.X, lpResult.Y, lpRadiator.Z);
        }
    }
}
