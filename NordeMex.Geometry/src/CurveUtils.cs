/*
 * Collects static helpers around Revit curves and lines: comparing them, extending them, testing
 * points, building arcs and converting collections. Most methods catch exceptions and return null,
 * false, zero, the input or a partial result instead of throwing. Several also pass the exception
 * to DebugUtils.WriteLine, so callers must check return values rather than rely on exceptions. The
 * point tests use a distance of 0.001 in internal length units, while the parallel and bounds
 * tests use 0.01. Endpoints are read through GetEndPoint, and projection, vectors, angles and line
 * creation are handed to ProjectionUtils, VectorUtils, AngleUtils and LineUtils.
 */
namespace NordeMex.Geometry
{
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class CurveUtils
    {
        #region Methods

        /// <summary>
        /// Is Curves Equal
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="curve_2"></param>
        /// <returns></returns>
        public static bool IsCurvesEqual(Curve curve, Curve curve_2)
        {
            // Matches ends in order only, start with start and end with end, using
            // IsAlmostEqualTo's default tolerance, so the same curve with reversed direction
            // compares unequal; IsTheSameLineBounds is the orientation-free test.
            if (GetEndPoint(curve, 0).IsAlmostEqualTo(GetEndPoint(curve_2, 0)) &&
                GetEndPoint(curve, 1).IsAlmostEqualTo(GetEndPoint(curve_2, 1)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Index 0 gives the start point and 1 the end point; any exception from the API call is
        /// swallowed and turned into a null result.
        /// </summary>
        public static XYZ GetEndPoint(Curve curve, int index)
        {
            try
            {
                return curve.GetEndPoint(index);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        ///  Get Middle Point Of Curve
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static XYZ GetMiddlePointOfCurve(Curve curve)
        {
            try
            {
                // The true flag makes 0.5 a normalized parameter, halfway between the parameters
                // of the two ends; for a line that is the geometric midpoint, but for other curve
                // types the parameter midpoint need not lie halfway along the length.
                return curve.Evaluate(0.5, true);
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetMiddlePointOfCurve(Curve curve)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Extend Line
        /// </summary>
        /// <param name="pStart"></param>
        /// <param name="pEnd"></param>
        /// <param name="lengthenStart"></param>
        /// <param name="lengthenEnd"></param>
        public static void LengthenLine(ref XYZ pStart, ref XYZ pEnd, double lengthenStart, double lengthenEnd)
        {
            // Each end moves outward along the line's own direction by its own amount; start
            // (0,0,0), end (10,0,0), lengthenStart 2 and lengthenEnd 3 give (-2,0,0) and (13,0,0),
            // and negative amounts pull an end inward.
            XYZ extendedStartPoint = pStart + (pStart - pEnd).Normalize() * lengthenStart;
            XYZ extendedEndPoint = pEnd + (pEnd - pStart).Normalize() * lengthenEnd;
            // Both new points are computed from the original pair before either ref argument is
            // overwritten, so the end extension still uses the untouched start.
            pStart = extendedStartPoint;
            pEnd = extendedEndPoint;
        }

        /// <summary>
        /// Extend Line
        /// </summary>
        /// <param name="inputLine"></param>
        /// <param name="lengthenStart"></param>
        /// <param name="lengthenEnd"></param>
        /// <returns></returns>
        public static Line LengthenLine(Line inputLine, double lengthenStart, double lengthenEnd)
        {
            try
            {
                // Same arithmetic as the ref overload, but the result is rebuilt as a new bound
                // line through LineUtils.NewLineBound.
                var pStart = GetEndPoint(inputLine, 0);
                var pEnd = GetEndPoint(inputLine, 1);

                XYZ extendedStartPoint = pStart + (pStart - pEnd).Normalize() * lengthenStart;
                XYZ extendedEndPoint = pEnd + (pEnd - pStart).Normalize() * lengthenEnd;
                pStart = extendedStartPoint;
                pEnd = extendedEndPoint;

                return LineUtils.NewLineBound(pStart, pEnd);
            }
            catch
            {
            }

            // Any exception while reading ends, extending or building the line leads here,
            // returning the original line object unchanged rather than null.
            return inputLine;
        }

        /// <summary>
        /// Is Line Horizontal
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static bool IsHorizontal(Curve curve)
        {
            // Only the heights of the two ends are compared, so an arc whose ends share a Z within
            // 0.001 counts as horizontal even if it rises between them.
            var startPoint = GetEndPoint(curve, 0);
            var endPoint = GetEndPoint(curve, 1);
            if (Math.Abs(startPoint.Z - endPoint.Z) < 0.001)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Is Vertical Line
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static bool IsCurveVertical(Curve curve)
        {
            try
            {
                // Only Line instances can be reported as vertical; other curve types and null fall
                // through to false.
                if (curve != null && curve is Line)
                {
                    var startPoint = GetEndPoint(curve, 0);
                    var endPoint = GetEndPoint(curve, 1);
                    // Vertical means the ends share X and Y within 0.001 each, so the line runs
                    // along the Z direction.
                    if (Math.Abs(startPoint.X - endPoint.X) < 0.001 &&
                        Math.Abs(startPoint.Y - endPoint.Y) < 0.001)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(
                    " IsLineVertical(Autodesk.Revit.DB.Line line)  ", ex);
            }

            return false;
        }

        /// <summary>
        ///  Is Point On Curve
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool IsPointOnCurve(Curve curve, XYZ point)
        {
            try
            {
                // The point counts as on the curve when the point
                // ProjectionUtils.GetPointProjected returns for it lies closer than 0.001.
                XYZ pointProjected = ProjectionUtils.GetPointProjected(curve, point);
                if (pointProjected.DistanceTo(point) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(
                    " aaaa  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Check if curves are collinear by their direction vectors
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="curve2"></param>
        /// <returns></returns>
        public static bool IsCollinearCurves(this Curve curve1, Curve curve2)
        {
            // Null on either side returns false without calling the overload, and the common point
            // that overload finds is discarded.
            if (curve1 != null && curve2 != null)
            {
                XYZ commonPoint = null;
                return IsCollinearCurves(curve1, curve2, ref commonPoint);
            }

            return false;
        }

        /// <summary>
        /// Check if curves are collinear by their direction vectors
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="curve2"></param>
        /// <param name="commonPoint"></param>
        /// <returns></returns>
        public static bool IsCollinearCurves(this Curve curve1, Curve curve2, ref XYZ commonPoint)
        {
            try
            {
                // The result depends only on the angle between the vectors
                // VectorUtils.GetVectorOfCurve returns; commonPoint is a side output and does not
                // affect it.
                XYZ positionVector1 = VectorUtils.GetVectorOfCurve(curve1);
                XYZ positionVector2 = VectorUtils.GetVectorOfCurve(curve2);

                try
                {
                    // commonPoint is set only when both curves are Line instances, otherwise the
                    // caller's value is left as passed, and an exception from
                    // LineUtils.GetCommonPoint is swallowed so it cannot change the result.
                    var line1 = (curve1 as Line);
                    var line2 = (curve2 as Line);
                    if (line1 != null && line2 != null)
                    {
                        commonPoint = LineUtils.GetCommonPoint(line1, line2);
                    }
                }
                catch
                {
                }

                // AngleTo returns an angle from 0 to π, so the two checks accept vectors pointing
                // the same way or exactly opposite, each within 0.001 radians.
                double angle = positionVector1.AngleTo(positionVector2);
                if (Math.Abs(angle) < 0.001 || Math.Abs(Math.PI - angle) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(
                    " IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ commonPoint)  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Is Curve On the Other Curve
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="curve2"></param>
        /// <returns></returns>
        public static bool IsOnCurve(this Curve curve1, Curve curve2)
        {
            try
            {
                // Both ends of curve1 must project onto curve2 within 0.001; points between the
                // ends are not tested, so the shape of curve1 between its ends does not matter.
                XYZ point1IsProjByPlane = ProjectionUtils.GetPointProjected(curve2, GetEndPoint(curve1, 0));
                if (GetEndPoint(curve1, 0).DistanceTo(point1IsProjByPlane) > 0.001)
                {
                    return false;
                }

                XYZ point2IsProjByPlane = ProjectionUtils.GetPointProjected(curve2, GetEndPoint(curve1, 1));
                if (GetEndPoint(curve1, 1).DistanceTo(point2IsProjByPlane) > 0.001)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(
                    " aaaa  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Is Point On Curve
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool IsOnCurve(this Curve curve, XYZ point)
        {
            try
            {
                // Same projection test as IsPointOnCurve, callable as an extension method.
                XYZ pointOnCurve = ProjectionUtils.GetPointProjected(curve, point);
                if (pointOnCurve.DistanceTo(point) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(
                    " IsOnCurve(Curve curve, XYZ point)  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Is Point On Curve
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static bool IsOnCurve(this Curve curve, XYZ point, double tolerance)
        {
            try
            {
                XYZ pointOnCurve = ProjectionUtils.GetPointProjected(curve, point);
                // The comparison is strict: a distance equal to tolerance counts as off the curve.
                if (pointOnCurve.DistanceTo(point) < tolerance)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(
                    " IsOnCurve(Curve curve, XYZ point)  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Is On Curve By Distance
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool IsOnCurveByDistance(Curve curve, XYZ point)
        {
            try
            {
                // Uses the API's Curve.Distance directly instead of projecting through
                // ProjectionUtils, with the same 0.001 threshold.
                if (curve.Distance(point) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(
                    " IsOnCurve(Curve curve, XYZ point)  ", ex);
            }

            return false;
        }

        /// <summary>
        /// New Arc
        /// </summary>
        /// <param name="end0"></param>
        /// <param name="end1"></param>
        /// <param name="pointOnCurve"></param>
        /// <returns></returns>
        public static Arc NewArc(XYZ end0, XYZ end1, XYZ pointOnCurve)
        {
            Arc arc = null;

            try
            {
                // The arc runs from end0 to end1 through pointOnCurve; if Arc.Create throws, the
                // method returns null instead.
                arc = Arc.Create(end0, end1, pointOnCurve);
            }
            catch
            {
            }

            return arc;
        }

        /// <summary>
        /// New Arc
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="radius"></param>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <returns></returns>
        public static Arc NewArc(Plane plane, double radius, double startAngle, double endAngle)
        {
            Arc arc = null;

            try
            {
                // Angles are in radians measured in the plane; any failure returns null, as in the
                // other overloads.
                arc = Arc.Create(plane, radius, startAngle, endAngle);
            }
            catch
            {
            }

            return arc;
        }

        /// <summary>
        ///  New Arc
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <param name="xAxis"></param>
        /// <param name="yAxis"></param>
        /// <returns></returns>
        public static Arc NewArc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Arc arc = null;

            try
            {
                // Same construction with the plane given by center and the two axes, again null on
                // failure.
                arc = Arc.Create(center, radius, startAngle, endAngle, xAxis, yAxis);
            }
            catch
            {
            }

            return arc;
        }

        /// <summary>
        /// Get Points Of Curve
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static List<XYZ> GetPointsTessellated(Curve curve)
        {
            try
            {
                // Tessellate yields points approximating the curve, copied into a new list; null
                // here signals failure, not an empty curve.
                return curve.Tessellate().ToList();
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetPointsTessellated(Curve curve)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Are Points on CUrve
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool ArePointsOnCurve(Curve curve, List<XYZ> points)
        {
            try
            {
                // Stops at the first point not on the curve; an empty list returns true because no
                // point fails, and a null list throws inside the try and yields false.
                foreach (XYZ point in points)
                {
                    if (!IsPointOnCurve(curve, point))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" ArePointsOnCurve(Curve curve, List<XYZ> points)  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Get Grid Curve
        /// </summary>
        /// <param name="gridElement"></param>
        /// <returns></returns>
        public static Curve GetGridCurve(Element gridElement)
        {
            try
            {
                // A null element or one that is not a Grid returns null; grids go on to the typed
                // overload.
                if (gridElement is Grid)
                {
                    return GetGridCurve(gridElement as Grid);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetGridCurve(Element gridElement)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Get Grid Curve
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static Curve GetGridCurve(Grid grid)
        {
            try
            {
                if (grid != null && grid.Curve != null)
                {
                    return grid.Curve;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetGridCurve(Grid grid)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Check If 2 Lines Parallel
        /// </summary>
        /// <param name="oCurve1"></param>
        /// <param name="oCurve2"></param>
        /// <returns></returns>
        public static bool AreParallel(Curve oCurve1, Curve oCurve2)
        {
            // Parallel means within 0.01 radians of 0 or π, a looser angle than the 0.001 used by
            // IsCollinearCurves.
            double dAngle = AngleUtils.CurveAngle(oCurve1, oCurve2);
            return Math.Abs(dAngle) < 0.01 || Math.Abs(dAngle - Math.PI) < 0.01;
        }

        /// <summary>
        /// Is same line bounds
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        public static bool IsTheSameLineBounds(Curve line1, Line line2)
        {
            // Reads both lines' ends through GetEndPoint and defers to the point overload.
            return IsTheSameLineBounds(GetEndPoint(line1, 0), GetEndPoint(line1, 1), GetEndPoint(line2, 0),
                GetEndPoint(line2, 1));
        }

        /// <summary>
        ///  Is same line bounds
        /// </summary>
        /// <param name="line1EndPoint0"></param>
        /// <param name="line1EndPoint1"></param>
        /// <param name="line2EndPoint0"></param>
        /// <param name="line2EndPoint1"></param>
        /// <returns></returns>
        public static bool IsTheSameLineBounds(XYZ line1EndPoint0, XYZ line1EndPoint1, XYZ line2EndPoint0, XYZ line2EndPoint1)
        {
            // Accepts the lines in either orientation, each end pair within 0.01; for example
            // (0,0,0)-(5,0,0) and (5,0,0)-(0,0,0) count as the same bounds.
            if ((line1EndPoint0.DistanceTo(line2EndPoint0) < 0.01 & line1EndPoint1.DistanceTo(line2EndPoint1) < 0.01) ||
                (line1EndPoint0.DistanceTo(line2EndPoint1) < 0.01 & line1EndPoint1.DistanceTo(line2EndPoint0) < 0.01))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get distance between 2 parallel lines
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="curve1"></param>
        /// <param name="curve2"></param>
        /// <returns></returns>
        public static double GetDistanceBetweenParallelLines(Document doc, Curve curve1, Curve curve2)
        {
            try
            {
                if (curve1 != null && curve2 != null)
                {
                    // An unbounded line through curve2's start along its direction stands in for
                    // curve2, so curve1's start is measured to the infinite line; curve2 along the
                    // X axis from the origin and curve1 starting at (5,3,0) give 3. Only curve1's
                    // start is used, so the value is a spacing only for parallel curves.
                    Line line2 = LineUtils.NewLineUnbound(GetEndPoint(curve2, 0), VectorUtils.GetVectorOfCurve(curve2));
                    XYZ pointOnLine2 = ProjectionUtils.GetPointProjected(line2, GetEndPoint(curve1, 0));
                    return pointOnLine2.DistanceTo(GetEndPoint(curve1, 0));
                }
            }
            catch
            {
            }

            // Zero is returned for null curves or any exception, the same value as for lines that
            // coincide.
            return 0;
        }

        /// <summary>
        /// Convert CurveArray to List
        /// </summary>
        /// <param name="curveArray"></param>
        /// <returns></returns>
        public static List<Curve> ConvertCurveArrayToList(CurveArray curveArray)
        {
            // Curves added before an exception stay in the returned list, and an empty or failing
            // input still yields a list, never null.
            List<Curve> retLine = new List<Curve>();
            try
            {
                foreach (Curve curve in curveArray)
                {
                    retLine.Add(curve);
                }
            }
            catch
            {
            }

            return retLine;
        }

        #endregion
    }
}
