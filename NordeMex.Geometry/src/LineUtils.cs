/*
 * Static helpers that build, test and reshape Revit Line objects by working mostly on their two
 * end points, with index 0 as start and 1 as end. Nearly every method that returns a new line goes
 * through NewLine, which returns null instead of throwing when creation fails or a bound line is
 * too short. Callers of LengthenLine, MoveLine, ReverseLine and the like must therefore handle
 * null. The length limit comes from the static ShortCurveTolerance field, which callers assign,
 * for instance from MinimalCurveLength. Comparisons use fixed tolerances of 0.001 or 0.0001, and
 * many methods catch exceptions and return false, null or a default value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic;
namespace NordeMex.Geometry
{



    public class LineUtils
    {
        /// <summary>
        /// Minimum length NewLine accepts for a bound line. Nothing in this class assigns it, so it
        /// stays 0 until callers set it; at 0, any length not equal to zero passes.
        /// </summary>
        public static double ShortCurveTolerance;

        /// <summary>
        /// Concatenates the start string and then the end string, so unlike LineComparer a line and
        /// its reverse usually hash differently. If reading an end point throws, it falls back to
        /// the object's own hash.
        /// </summary>
        public static int GetHashCode(Line obj)
        {
            try
            {
                return (GetEndPoint(obj, 0).ToString() + GetEndPoint(obj, 1).ToString()).GetHashCode();
            }
            catch
            {
            }
            return obj.GetHashCode();
        }

        public static XYZ GetEndPoint(Line line, int index)
        {
            return CurveUtils.GetEndPoint(line, index);
        }

        /// <summary>
        /// With bound true, endOrDirection is the end point, and a line is built only when the
        /// length is nonzero and at least ShortCurveTolerance. With bound false, endOrDirection is
        /// the direction of an unbound line. Any exception from the Revit API leaves the result
        /// null.
        /// </summary>
        public static Line NewLine(XYZ point, XYZ endOrDirection, bool bound = true)
        {
            Line line = null;
            try
            {
                if (bound)
                {
                    double distance = point.DistanceTo(endOrDirection);
                    // Lengths within DoubleUtilities tolerance of ShortCurveTolerance count as
                    // long enough. Example: with the tolerance at 0.005 and a distance of 0.002,
                    // the second clause fails and null is returned.
                    if (!DoubleUtilities.IsDoublesEqual(distance, 0) && (distance > ShortCurveTolerance || DoubleUtilities.IsDoublesEqual(distance, ShortCurveTolerance)))
                    {
                        line = Line.CreateBound(point, endOrDirection);
                    }
                }
                else
                {
                    line = Line.CreateUnbound(point, endOrDirection);
                }
            }
            catch
            {
            }
            return line;
        }
        public static Line NewLineUnbound(XYZ point, XYZ direction)
        {
            return NewLine(point, direction, false);
        }
        public static Line NewLineBound(XYZ point, XYZ endPoint)
        {
            return NewLine(point, endPoint, true);
        }

        /// <summary>
        /// Midpoint of the two end points, computed by PointUtils.
        /// </summary>
        public static XYZ GetLineMiddle(Line line)
        {
            return PointUtils.GetLineMiddle(GetEndPoint(line, 0), GetEndPoint(line, 1));
        }
        /// <summary>
        /// Keeps X and Y and puts both ends at the given Z. A vertical line collapses to one point,
        /// so NewLine returns null for it.
        /// </summary>
        public static Line MoveLineToSameLevel(Line line, double elevetion)
        {
            XYZ pStartModif = new XYZ(GetEndPoint(line, 0).X, GetEndPoint(line, 0).Y, elevetion);
            XYZ pEndModif = new XYZ(GetEndPoint(line, 1).X, GetEndPoint(line, 1).Y, elevetion);
            return NewLine(pStartModif, pEndModif, true); // it should be bounded
        }
        /// <summary>
        /// Moves each end outward along the line by its own amount, and a negative amount pulls
        /// that end inward. Both directions come from the original points, so the results go into
        /// temporaries before either ref is overwritten. Example: start (0,0,0), end (10,0,0),
        /// amounts 1 and 2 give (-1,0,0) and (12,0,0).
        /// </summary>
        public static void LengthenLine(ref XYZ pStart, ref XYZ pEnd, double lengthenStart, double lengthenEnd)
        {

            //pStart & pEnd - Points for extend

            XYZ pStartModif = pStart + (pStart - pEnd).Normalize() * lengthenStart;//extened

            XYZ pEndModif = pEnd + (pEnd - pStart).Normalize() * lengthenEnd;//extened

            pStart = pStartModif;
            pEnd = pEndModif;
        }
        /// <summary>
        /// Returns a new bound line, or null if the lengthened result is shorter than
        /// ShortCurveTolerance.
        /// </summary>
        public static Line LengthenLine(Line sourceLine, double lengthenStart, double lengthenEnd)
        {
            XYZ pStart = GetEndPoint(sourceLine, 0);
            XYZ pEnd = GetEndPoint(sourceLine, 1);
            LengthenLine(ref pStart, ref pEnd, lengthenStart, lengthenEnd);

            return NewLineBound(pStart, pEnd);
        }
        /// <summary>
        /// Replaces whichever end lies nearer oPoint, and on a tie the end point is replaced.
        /// oPoint need not lie on the line, so the result can point another way. Example: line
        /// (0,0,0)-(10,0,0) and point (12,0,0) give distances 12 and 2, so the end moves and the
        /// result is (0,0,0)-(12,0,0).
        /// </summary>
        public static Line LengthenLineToPoint(Line oLine, XYZ oPoint)
        {
            XYZ pStart = GetEndPoint(oLine, 0);
            XYZ pEnd = GetEndPoint(oLine, 1);
            double maxDist1 = pStart.DistanceTo(oPoint);
            double maxDist2 = pEnd.DistanceTo(oPoint);
            //The END that is nearer to the oPoint -> change this END for the oPoint
            if (maxDist1 < maxDist2)
            {

                pStart = oPoint;
            }
            else
            {

                pEnd = oPoint;
            }



            return NewLineBound(pStart, pEnd);
        }
        /// <summary>
        /// Translates both end points by dv and always builds a bound line, or null.
        /// </summary>
        public static Line MoveLine(Line sourceline, XYZ dv)
        {

            XYZ newStartPoint = CurveUtils.GetEndPoint(sourceline, 0) + dv;
            XYZ newEndPoint = CurveUtils.GetEndPoint(sourceline, 1) + dv;
            return NewLine(newStartPoint, newEndPoint, true);

        }

        public static Line MoveLine(Line sourceline, double dx, double dy, double dz)
        {
            return MoveLine(sourceline, new XYZ(dx, dy, dz));



        }

        /// <summary>
        /// Returns the same instance if it is already unbound. Otherwise it returns an unbound line
        /// through the start point along the normalized start-to-end direction.
        /// </summary>
        public static Line MakeLineUnbound(Line line)
        {
            Line newLine = line;
            if (line.IsBound)
            {
                XYZ pStart = CurveUtils.GetEndPoint(line, 0);
                XYZ pEnd = CurveUtils.GetEndPoint(line, 1);
                XYZ firstDir = (pEnd - pStart).Normalize();
                newLine = NewLine(pStart, firstDir, false);

            }
            return newLine;
        }
        /// <summary>
        ///Line parameters is set by end points are rounded on some decimal points
        /// </summary>
        /// <param name="line"></param>
        /// <param name="roudTo"></param> digits after the decimal value 1.23456  if 2 => 1.23
        /// <returns></returns>
        public static Line GetLineWithRoundedEndPointCordinates(Line line, int roudTo)
        {
            Line newLine = null;
            try
            {
                // Rounding can pull close end points together, so NewLine may return null. Any
                // exception also yields null. Math.Round rounds exact midpoints to even by
                // default.
                XYZ p1 = GetEndPoint(line, 0);
                XYZ p2 = GetEndPoint(line, 1);
                if (p1 != null && p2 != null)
                {
                    XYZ p1New = new XYZ(Math.Round(p1.X, roudTo), Math.Round(p1.Y, roudTo), Math.Round(p1.Z, roudTo));
                    XYZ p2New = new XYZ(Math.Round(p2.X, roudTo), Math.Round(p2.Y, roudTo), Math.Round(p2.Z, roudTo));

                    newLine = NewLine(p1New, p2New, true);//bound
                }


            }
            catch (Exception)
            {
            }
            return newLine;
        }
        /// <summary>
        /// Flattens the line to the start point's Z and keeps X and Y of both ends.
        /// </summary>
        public static Line GetHorizontalLineFromStartPoint(Line line)
        {
            XYZ p1 = GetEndPoint(line, 0);
            XYZ p2 = GetEndPoint(line, 1);
            XYZ p1New = new XYZ(p1.X, p1.Y, p1.Z);
            XYZ p2New = new XYZ(p2.X, p2.Y, p1.Z);

            return NewLineBound(p1New, p2New);
        }

        /// <summary>
        /// Vertical means both ends differ by less than 0.001 in X and in Y. The TriState from
        /// Microsoft.VisualBasic gives UseDefault when reading end points throws, so callers can
        /// tell a failure from a non-vertical line.
        /// </summary>
        public static TriState IsLineVertical(Line line)
        {

            try
            {
                XYZ startPoint = GetEndPoint(line, 0);
                XYZ endPoint = GetEndPoint(line, 1);

                if ((Math.Abs(startPoint.X - endPoint.X) < 0.001) & (Math.Abs(startPoint.Y - endPoint.Y) < 0.001))
                {
                    return TriState.True;
                }
                else
                {
                    return TriState.False;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" IsLineVertical(Autodesk.Revit.DB.Line line)  ", ex);
            }
            return TriState.UseDefault;

        }

        /// <summary>
        /// Same 0.001 test as IsLineVertical, but a failure returns false.
        /// </summary>
        public static bool IsVertical(Line line)
        {

            try
            {
                XYZ startPoint = GetEndPoint(line, 0);
                XYZ endPoint = GetEndPoint(line, 1);

                if ((Math.Abs(startPoint.X - endPoint.X) < 0.001) & (Math.Abs(startPoint.Y - endPoint.Y) < 0.001))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" IsLineVertical(Autodesk.Revit.DB.Line line)  ", ex);
            }
            return false;


        }




        /// <summary>
        /// Takes the dot product of the vectors VectorUtils.GetVectorOfCurve returns for both
        /// curves. The curves are perpendicular when it equals zero within DoubleUtilities
        /// tolerance; any exception gives false.
        /// </summary>
        public static bool IsLinesPerpendicular(Line line, Curve wallLc)
        {
            try
            {
                double val = VectorUtils.GetVectorOfCurve(line).DotProduct(VectorUtils.GetVectorOfCurve(wallLc));

                if (DoubleUtilities.IsDoublesEqual(val, 0))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;

        }

        /// <summary>
        /// Same dot-product test, for any two curves.
        /// </summary>
        public static bool IsLinesPerpendicular(Curve curve1, Curve curve2)
        {
            try
            {
                double val = VectorUtils.GetVectorOfCurve(curve1).DotProduct(VectorUtils.GetVectorOfCurve(curve2));

                if (DoubleUtilities.IsDoublesEqual(val, 0))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Builds a direction for each line, from the end points if bound or from parameters 0 and
        /// 1 if unbound, and normalizes both. For unit vectors, the squared cross-product length is
        /// sin² of the angle between them. Opposite directions therefore count as parallel.
        /// </summary>
        public static bool IsLinesParallel(Line line1, Line line2)
        {
            try
            {

                XYZ line1Vector;
                if (line1.IsBound)
                {
                    line1Vector = CurveUtils.GetEndPoint(line1, 1) - CurveUtils.GetEndPoint(line1, 0);
                }
                else
                {
                    line1Vector = line1.Evaluate(1, false) - line1.Evaluate(0, false);
                }

                //line1Vector is direction of the line
                line1Vector = line1Vector.Normalize();


                XYZ line2Vector;

                if (line2.IsBound)
                {
                    line2Vector = CurveUtils.GetEndPoint(line2, 1) - CurveUtils.GetEndPoint(line2, 0);
                }
                else
                {
                    line2Vector = line2.Evaluate(1, false) - line2.Evaluate(0, false);
                }


                //line2Vector is direction of the line
                line2Vector = line2Vector.Normalize();

                // The limit 0.001 allows sin up to about 0.0316, an angle under roughly 1.8
                // degrees.
                double sineSquared = Math.Pow(line1Vector.CrossProduct(line2Vector).GetLength(), 2);

                if (Math.Abs(sineSquared) < 0.001)
                {
                    return true;
                }

            }
            catch
            {
            }
            return false;
        }


        /// <summary>
        /// Projects line1's ends onto line2, and both must lie within 0.001 of their projections.
        /// Each end of line2 must then match one of the projected points, so reversed lines count
        /// as equal. Exceptions are logged and give false.
        /// </summary>
        public static bool AreLinesEqual(Line line1, Line line2)
        {
            try
            {

                XYZ startPoint1 = GetEndPoint(line1, 0);
                XYZ endPoint1 = GetEndPoint(line1, 1);

                XYZ pointProjectStart = ProjectionUtils.GetPointProjected(line2, startPoint1);
                XYZ pointProjectEnd = ProjectionUtils.GetPointProjected(line2, endPoint1);

                if (startPoint1.DistanceTo(pointProjectStart) < 0.001 && endPoint1.DistanceTo(pointProjectEnd) < 0.001)
                {
                    //the projected points must coincide with the end points of line2
                    if (GetEndPoint(line2, 0).DistanceTo(pointProjectStart) < 0.001 || GetEndPoint(line2, 0).DistanceTo(pointProjectEnd) < 0.001)
                    {
                        if (GetEndPoint(line2, 1).DistanceTo(pointProjectStart) < 0.001 || GetEndPoint(line2, 1).DistanceTo(pointProjectEnd) < 0.001)
                        {
                            return true;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" AreLinesEqual(Line line1, Line line2)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Drops both ends to Z = 0 and keeps X and Y.
        /// </summary>
        public static Line GetHorizontalLineZ0(Line line)
        {
            XYZ p1 = GetEndPoint(line, 0);
            XYZ p2 = GetEndPoint(line, 1);
            XYZ p1New = new XYZ(p1.X, p1.Y, 0);
            XYZ p2New = new XYZ(p2.X, p2.Y, 0);

            return NewLineBound(p1New, p2New);
        }


        /// <summary>
        /// Merges two lines that share an end point and run in the same or opposite direction into
        /// one bound line spanning the outermost end points. It returns null when there is no
        /// shared end, the angle is more than 0.001 away from 0 or π, or any original point ends up
        /// more than 0.001 from the merged line.
        /// </summary>
        public static Line GetLineConsolidated(Line line1, Line line2)
        {

            try
            {
                XYZ oCommonPoint = GetCommonPoint(line1, line2);
                if (oCommonPoint == null)
                {
                    return null;
                }


                XYZ vector1 = VectorUtils.GetVectorOfCurve(line1);

                XYZ vector2 = VectorUtils.GetVectorOfCurve(line2);

                double radians = vector1.AngleTo(vector2);
                //return if vectors are not parallel
                if (radians > 0.001 && Math.Abs(Math.PI - radians) > 0.001)
                {
                    return null;
                }

                XYZ pointA1 = GetEndPoint(line1, 0);
                XYZ pointA2 = GetEndPoint(line1, 1);
                XYZ pointB1 = GetEndPoint(line2, 0);
                XYZ pointB2 = GetEndPoint(line2, 1);
                List<XYZ> lstPoints = new List<XYZ>() { pointA1, pointA2, pointB1, pointB2 };

                // Orders the four end points by GetDistanceByVector from the common point along
                // vector1. The first and last become the merged line's ends.
                List<MeasuredPoint<XYZ,double>> lstSortedPoints = lstPoints.Select(point => new MeasuredPoint<XYZ, double>(point, VectorUtils.GetDistanceByVector(oCommonPoint, point, vector1, 0.0))).OrderBy(a=>a.dist).Select(a=> new MeasuredPoint<XYZ, double>(a.point, a.dist)).ToList();
                XYZ nPoint1 = lstSortedPoints[0].point;
                XYZ nPoint2 = lstSortedPoints[lstSortedPoints.Count-1].point;

                Line consolidatedLine = NewLineBound(nPoint1, nPoint2);
                //check that all original points are on the new line
                foreach (XYZ xYZ in lstPoints)
                {
                    XYZ newPoint = ProjectionUtils.GetPointProjected(consolidatedLine, xYZ);
                    double offset = newPoint.DistanceTo(xYZ);

                    if (offset > 0.001)
                    {
                        return null;
                    }
                }

                return consolidatedLine;

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetLineConsolidated(Autodesk.Revit.ApplicationServices.Application application, Line line1, Line line2)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Checks end pairs in order A1-B1, A1-B2, A2-B1, A2-B2 and returns line1's point from the
        /// first pair closer than 0.001. When several pairs match, as for two identical lines, A1
        /// wins. Null means no match or an exception.
        /// </summary>
        public static XYZ GetCommonPoint(Line line1, Line line2)
        {
            try
            {
                XYZ pointA1 = GetEndPoint(line1, 0);
                XYZ pointA2 = GetEndPoint(line1, 1);
                XYZ pointB1 = GetEndPoint(line2, 0);
                XYZ pointB2 = GetEndPoint(line2, 1);


                if (pointA1.DistanceTo(pointB1) < 0.001)
                {
                    return pointA1;
                }
                if (pointA1.DistanceTo(pointB2) < 0.001)
                {
                    return pointA1;
                }
                if (pointA2.DistanceTo(pointB1) < 0.001)
                {
                    return pointA2;
                }
                if (pointA2.DistanceTo(pointB2) < 0.001)
                {
                    return pointA2;
                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;

        }

        /// <summary>
        /// Returns the nearest point on the curve as found by Curve.Project, or null when the
        /// projection yields no result or point.
        /// </summary>
        public static XYZ GetPointOnLine(Line line, XYZ point)
        {
            XYZ oPointOnLine = null;
            IntersectionResult iRes = line.Project(point);
            if (iRes != null)
            {
                if (iRes.XYZPoint != null)
                {
                    oPointOnLine = iRes.XYZPoint;
                }
            }

            return oPointOnLine;
        }

        /// <summary>
        /// Collects the lines of the element geometry, also those of its instance symbol geometry
        /// </summary>
        /// <param name="oElement"></param>
        /// <param name="t"></param>
        /// <param name="includeNotVisible"></param>
        /// <returns></returns>
        public static List<Line> GetLinesAll(Element oElement, out Transform t, bool includeNotVisible = false)
        {
            // t ends up as the transform of the last GeometryInstance met, or null if there is
            // none. Lines taken from symbol geometry are added as returned, without t applied.
            t = null;
            List<Line> lLines = new List<Line>();
            GeometryElement gElement = GeometryObjectUtils.GetGeometryElement(oElement, null, true, includeNotVisible, ViewDetailLevel.Fine);
            if (gElement != null)
            {
                foreach (GeometryObject obj in gElement)
                {
                    if (obj is Line)
                    {
                        Line l = (Line)obj; if (l != null)
                        {
                            lLines.Add(l);
                        }
                    }
                    if (obj is GeometryInstance)
                    {
                        // Reset before each instance, so a transform never carries over from an
                        // earlier instance.
                        t = null;
                        GeometryElement gEle = GeometryObjectUtils.GetSymbolGeometryElementFromGeometryInstance(obj, ref t);
                        if (gEle != null)
                        {
                            foreach (GeometryObject gObj in gEle)
                            {
                                if (gObj is Line)
                                {
                                    Line l = (Line)gObj;
                                    if (l != null)
                                    {
                                        lLines.Add(l);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            return lLines;
        }

        /// <summary>
        /// Orders the ends so the start has the lower Z. When both Z values are equal the else
        /// branch runs, so a horizontal line comes back reversed.
        /// </summary>
        public static Line MakeLineUpward(Line line)
        {

            XYZ pStart = GetEndPoint(line, 0);
            XYZ pEnd = GetEndPoint(line, 1);
            Line retLine = null;

            if (pStart.Z < pEnd.Z)
            {
                retLine = NewLineBound(pStart, pEnd);
            }
            else
            {
                retLine = NewLineBound(pEnd, pStart);
            }

            return retLine;
        }

        /// <summary>
        /// Returns a new line from end to start; a null or unbound input gives null.
        /// </summary>
        public static Line ReverseLine(Line line)
        {
            try
            {
                if (line != null && line.IsBound)
                {
                    XYZ p1 = GetEndPoint(line, 0);
                    XYZ p2 = GetEndPoint(line, 1);

                    //reverse vector
                    return NewLineBound(p2, p1);
                }
            }
            catch
            {

            }

            return null;
        }

        /// <summary>
        /// Smallest of the four end-to-end distances, not the closest approach between the
        /// segments. Two segments crossing in their middles can still give a positive value.
        /// </summary>
        public static double Distance(Line oLine1, Line oLine2)
        {
            XYZ p11 = GetEndPoint(oLine1, 0);
            XYZ p12 = GetEndPoint(oLine1, 1);
            XYZ p21 = GetEndPoint(oLine2, 0);
            XYZ p22 = GetEndPoint(oLine2, 1);

            double minDist = p11.DistanceTo(p21);
            minDist = Math.Min(minDist, p11.DistanceTo(p22));
            minDist = Math.Min(minDist, p12.DistanceTo(p21));
            minDist = Math.Min(minDist, p12.DistanceTo(p22));
            return minDist;
        }

        /// <summary>
        /// Start means mainLine's start touches either end of oLine2 within 0.0001 or
        /// DoubleUtilities tolerance. End means only mainLine's end does. The start is tested
        /// first, so for identical lines the result is Start. Undefined covers null input, no
        /// contact, or an exception.
        /// </summary>
        public static LineConection IsConectedOnEnd(Line mainLine, Line oLine2)
        {
            LineConection retConn = LineConection.Undefined;
            if (mainLine != null && oLine2 != null)
            {
                try
                {
                    XYZ p11 = GetEndPoint(mainLine, 0);
                    XYZ p12 = GetEndPoint(mainLine, 1);
                    XYZ p21 = GetEndPoint(oLine2, 0);
                    XYZ p22 = GetEndPoint(oLine2, 1);
                    if (p11.DistanceTo(p21) < 0.0001 || DoubleUtilities.IsDoublesEqual(p11.DistanceTo(p21), 0) || p11.DistanceTo(p22) < 0.0001 || DoubleUtilities.IsDoublesEqual(p11.DistanceTo(p22), 0))
                    {
                        retConn = LineConection.Start;
                    }
                    else if (p12.DistanceTo(p21) < 0.0001 || DoubleUtilities.IsDoublesEqual(p12.DistanceTo(p21), 0) || p12.DistanceTo(p22) < 0.0001 || DoubleUtilities.IsDoublesEqual(p12.DistanceTo(p22), 0))
                    {
                        retConn = LineConection.End;
                    }


                }
                catch
                {
                }
            }

            return retConn;
        }

        /// <summary>
        /// Crosses the line direction with normal and tests the sign of Z. Example: for a line
        /// along +X, normal +Y gives +Z and false, while normal -Y gives -Z and true.
        /// </summary>
        public static bool RightOfLineIsDownward(Line line, XYZ normal)
        {

            XYZ lineVector = (GetEndPoint(line, 1) - GetEndPoint(line, 0)).Normalize();

            XYZ perpendicularToNormal = lineVector.CrossProduct(normal).Normalize();
            if (perpendicularToNormal.Z < 0)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Intersects unbound copies of both lines. Only when they meet (Overlap) is each line's
        /// nearer end moved to the first intersection point. Otherwise the refs stay unchanged. A
        /// ref can become null if the moved line ends up too short for NewLine.
        /// </summary>
        public static void ConnectLines(ref Line oLine1, ref Line oLine2)
        {
            Line unboundLine1 = MakeLineUnbound(oLine1);
            Line unboundLine2 = MakeLineUnbound(oLine2);

            IntersectionResultArray iResArray = null;

            var res = unboundLine1.Intersect(unboundLine2, out iResArray);


            if (res == SetComparisonResult.Overlap)
            {
                XYZ commonPoint = iResArray[0].XYZPoint;

                oLine1 = LineUtils.LengthenLineToPoint(oLine1, commonPoint);
                oLine2 = LineUtils.LengthenLineToPoint(oLine2, commonPoint);
            }

        }

        /// <summary>
        /// Both overloads return the Revit application's ShortCurveTolerance, the same value
        /// IsLineLengthValid compares against.
        /// </summary>
        public static double MinimalCurveLength(UIApplication uiApp)
        {
            return MinimalCurveLength(uiApp.Application);
        }


        public static double MinimalCurveLength(Autodesk.Revit.ApplicationServices.Application application)
        {
            return application.ShortCurveTolerance;
        }


        /// <summary>
        /// Check if length is not below the short curve tolerance of the application
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static bool IsLineLengthValid(UIApplication uiApp, double length)
        {
            return IsLineLengthValid(uiApp.Application, length);
        }

        /// <summary>
        /// True when length is at least the application's ShortCurveTolerance, with near-equal
        /// values accepted through DoubleUtilities. Unlike NewLine, a zero length passes when the
        /// tolerance itself equals zero.
        /// </summary>
        public static bool IsLineLengthValid(Autodesk.Revit.ApplicationServices.Application application, double length)
        {
            if (DoubleUtilities.IsDoublesEqual((application.ShortCurveTolerance), length) || (length > application.ShortCurveTolerance))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
