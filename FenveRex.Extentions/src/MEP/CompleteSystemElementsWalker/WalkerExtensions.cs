/*
 * Lets walker code call parameter lookup and line geometry as instance methods on Revit elements
 * and lines; each method hands its arguments unchanged to a static NordeMex helper and returns
 * that helper's result.
 */
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// Parameter lookup and line geometry as the complete walker writes them
    /// (element.GetParameter(name or built-in), line.GetPointProjectedPerpendicular(point),
    /// line.IsOnCurve(point)), through parts 002 and 009.
    /// </summary>
    internal static class WalkerExtensions
    {
        /// <summary>
        /// A string argument selects this overload and a BuiltInParameter value selects the next,
        /// so callers use one method name for both kinds of lookup.
        /// </summary>
        public static Parameter GetParameter(this Element element, string parameterName)
        {
            return ParameterUtils.GetParameter(element, parameterName);
        }

        public static Parameter GetParameter(this Element element, BuiltInParameter parameter)
        {
            return ParameterUtils.GetParameter(element, parameter);
        }

        public static XYZ GetPointProjectedPerpendicular(this Line line, XYZ point)
        {
            return NordeMex.Geometry.ProjectionUtils.GetPointProjectedPerpendicular(line, point);
        }

        public static bool IsOnCurve(this Line line, XYZ point)
        {
            return NordeMex.Geometry.CurveUtils.IsOnCurve(line, point);
        }
    }
}
