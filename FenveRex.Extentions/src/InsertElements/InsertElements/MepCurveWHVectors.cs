using Autodesk.Revit.DB;
using NordeMex.MepUtils;

namespace FenveRex.Extentions.InsertElements.InsertElements
{
    /// <summary>
    /// The directions of the width and the height of an MEP curve's section. (Also named
    /// MepCurveWidthHeightVectors by its callers: one class.)
    /// </summary>
    public class MepCurveWHVectors
    {
        public XYZ WidthVector;
        public XYZ HeigthVector;

        /// <summary>
        /// For an MEP curve taken as running in the positive direction (towards larger X, else
        /// larger Y, else upwards): the width and height directions of its section, from its end
        /// connector's coordinate system where it has one; otherwise, for a sloped or level curve,
        /// the width level and to the left and the height upwards, and for a vertical one the
        /// model's X and Y. Null for other elements.
        /// </summary>
        public static MepCurveWHVectors GetMepCurveWHVectorsByPositiveDirection(Element element)
        {
            return GetMepCurveWHVectors(element, true);
        }

        /// <summary>
        /// As GetMepCurveWHVectorsByPositiveDirection, for the curve as it runs (from its start to its end).
        /// </summary>
        public static MepCurveWHVectors GetMepCurveWHVectors(MEPCurve mepCurve)
        {
            return GetMepCurveWHVectors(mepCurve, false);
        }

        private static MepCurveWHVectors GetMepCurveWHVectors(Element element, bool positiveDirection)
        {
            LocationCurve location = element == null ? null : element.Location as LocationCurve;
            if (!(element is MEPCurve) || location == null)
                return null;
            XYZ d = (location.Curve.GetEndPoint(1) - location.Curve.GetEndPoint(0)).Normalize();
            const double eps = 1e-9;
            bool reversed = d.X < -eps || (System.Math.Abs(d.X) < eps && (d.Y < -eps || (System.Math.Abs(d.Y) < eps && d.Z < 0)));
            if (positiveDirection && reversed)
                d = d.Negate();

            MepCurveWHVectors result = new MepCurveWHVectors();
            Connector connector = null;
            try
            {
                connector = ConnectorUtils.GetConnectors(element).Find(c => c.ConnectorType == ConnectorType.End);
            }
            catch
            {
            }
            if (connector != null && connector.CoordinateSystem != null)
            {
                result.WidthVector = connector.CoordinateSystem.BasisX;
                result.HeigthVector = connector.CoordinateSystem.BasisY;
            }
            else if (System.Math.Abs(d.Z) > 1 - 1e-6)
            {
                result.WidthVector = XYZ.BasisX;
                result.HeigthVector = XYZ.BasisY;
            }
            else
            {
                result.WidthVector = XYZ.BasisZ.CrossProduct(d).Normalize();
                result.HeigthVector = d.CrossProduct(result.WidthVector).Normalize();
            }
            return result;
        }
    }
}
