/*
 * Static helpers for Revit XYZ points: tolerant equality, component-wise bounds, midpoints,
 * picking the nearest, farthest, lowest or highest point, plane flattening and on-curve or on-face
 * tests. Most methods wrap their work in try/catch and turn any exception into a fallback such as
 * null, false, 0 or a caller-supplied default, often after logging it through DebugUtils.
 * Coordinate equality goes through DoubleUtilities, while RemoveFromList and IsPointOnFace use
 * Revit's IsAlmostEqualTo. Curve, line and face work is handed to CurveUtils, LineUtils,
 * LocationUtils and ProjectionUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using NordeMex.DebugUtilities;
using NordeMex.Utilities;

namespace NordeMex.Geometry
{
    public static class PointUtils
    {
        /// <summary>
        /// True only when all three coordinates pass DoubleUtilities.IsDoublesEqual; a null on
        /// either side throws inside the try and is swallowed, so it also gives false.
        /// </summary>
        public static bool IsTwoPointsEqual(this XYZ p1, XYZ p2)
        {
            try
            {
                if (DoubleUtilities.IsDoublesEqual(p1.X, p2.X) &&
                    DoubleUtilities.IsDoublesEqual(p1.Y, p2.Y) &&
                    DoubleUtilities.IsDoublesEqual(p1.Z, p2.Z))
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
        /// Component-wise minimum, so the result need not be either input: (1,5,2) and (3,0,4) give
        /// (1,0,2). A null argument gives null.
        /// </summary>
        public static XYZ GetXYZMin(XYZ p1, XYZ p2)
        {
            try
            {
                return  new XYZ(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Min(p1.Z, p2.Z));
            }
            catch
            {

            }

            return null;
        }
        /// <summary>
        /// Component-wise maximum: (1,5,2) and (3,0,4) give (3,5,4); a null argument gives null.
        /// </summary>
        public static XYZ GetXYZMax(this XYZ p1, XYZ p2)
        {
            try
            {
                return new XYZ(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), Math.Max(p1.Z, p2.Z));
            }
            catch
            {

            }

            return null;
        }
        public static XYZ CloneXYZ(this XYZ xYZ)
        {
            return new XYZ(xYZ.X, xYZ.Y, xYZ.Z);
        }
        /// <summary>
        /// Mean of the two points, e.g. (0,0,0) and (2,4,6) give (1,2,3); if either is null the
        /// origin is returned rather than null.
        /// </summary>
        public static XYZ GetLineMiddle(XYZ startPoint, XYZ endPoint)
        {
            XYZ value = new XYZ(0, 0, 0);
            if (startPoint != null && endPoint != null)
            {
                value = (startPoint + endPoint) / 2;
            }
            return value;
        }
        /// <summary>
        /// Walks half the distance along the unit direction from point1: (0,0,0) to (4,0,0) gives
        /// distance 4, direction (1,0,0) and result (2,0,0). Failures are logged and give null.
        /// </summary>
        public static XYZ GetMiddlePoint(this XYZ point1, XYZ point2)
        {
            try
            {
                double oDist = point1.DistanceTo(point2);
                XYZ vec = (point2 - point1).Normalize();
                return point1 + vec * oDist / 2;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetMiddlePoint(XYZ point1, XYZ point2)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Fewer than two points is false. Otherwise an unbounded line runs through the first point
        /// along the vector to the second, and every point, the first two included, must pass
        /// CurveUtils.IsPointOnCurve; an exception is logged and also gives false.
        /// </summary>
        public static bool ArePointsOnOneLine(Autodesk.Revit.DB.Document document, XYZ[] points)
        {
            try
            {
                if (points.Length < 2)
                {
                    return false;
                }

                XYZ vector = VectorUtils.GetVector(points[0], points[1]);
                Line line = LineUtils.NewLineUnbound(points[0], vector);

                foreach (XYZ point in points)
                {
                    if (!CurveUtils.IsPointOnCurve(line, point))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ArePointsOnOneLine(Document document, XYZ[] points)  ", ex);
            }

            return false;
        }
        /// <summary>
        /// Keeps the first occurrence of each point in input order, checking each candidate against
        /// all kept points, so cost grows quadratically. A null list gives an empty list; null
        /// elements never match under EqualsXYZ, so each one is kept.
        /// </summary>
        public static List<XYZ> GetDistinctPoints(List<XYZ> allPoints)
        {
            List<XYZ> retPoints = new List<XYZ>();

            try
            {
                if (allPoints != null)
                {
                    foreach (XYZ point in allPoints)
                    {
                        if (!retPoints.Any(x => EqualsXYZ(x, point)))
                        {
                            retPoints.Add(point);
                        }
                    }

                }
            }
            catch 
            {
            }

            return retPoints;
        }
        /// <summary>
        /// Same per-coordinate test as IsTwoPointsEqual, but null on either side is rejected up
        /// front instead of through the catch.
        /// </summary>
        public static bool EqualsXYZ(XYZ p1, XYZ p2)
        {
            try
            {
                if (p1 != null && p2 != null 
                    && DoubleUtilities.IsDoublesEqual(p1.X, p2.X)
                    && DoubleUtilities.IsDoublesEqual(p1.Y, p2.Y) 
                    && DoubleUtilities.IsDoublesEqual(p1.Z, p2.Z))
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
        /// Returns the curve endpoint farther from commonPoint; on equal distances end 0 wins
        /// because end 1 needs a strictly greater distance.
        /// </summary>
        public static XYZ GetMostDistantPoint(Curve c1, XYZ commonPoint)
        {
            try
            {
                XYZ retPoint = CurveUtils.GetEndPoint(c1, 0);

                double dist1 = commonPoint.DistanceTo(CurveUtils.GetEndPoint(c1, 0));
                double dist2 = commonPoint.DistanceTo(CurveUtils.GetEndPoint(c1, 1));

                if (dist2 > dist1)
                {
                    retPoint = CurveUtils.GetEndPoint(c1, 1);
                }

                return retPoint;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
        /// <summary>
        /// The closer curve endpoint, again keeping end 0 on a tie.
        /// </summary>
        public static XYZ GetNearestPoint(Curve c1, XYZ commonPoint)
        {
            try
            {
                XYZ retPoint = CurveUtils.GetEndPoint(c1, 0);

                double dist1 = commonPoint.DistanceTo(CurveUtils.GetEndPoint(c1, 0));
                double dist2 = commonPoint.DistanceTo(CurveUtils.GetEndPoint(c1, 1));

                if (dist1 > dist2)
                {
                    retPoint = CurveUtils.GetEndPoint(c1, 1);
                }

                return retPoint; 
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Sorts by distance and takes the first; OrderBy is stable, so among equally near points
        /// the earliest in the list wins, and an empty list gives null.
        /// </summary>
        public static XYZ GetNearestPoint(XYZ point, List<XYZ> points)
        {
            try
            {
                IEnumerable<XYZ> lsPoints = points.Select(item =>
                        new { item, dist = point.DistanceTo(item) })
                   .OrderBy(a => a.dist).Select(a => a.item);
                return lsPoints.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetNearestPoint(XYZ point, List<XYZ> points)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Location curves that are not a Line become null through the as cast before
        /// LineUtils.GetCommonPoint sees them.
        /// </summary>
        public static XYZ GetCommonPoint(Element element1, Element element2)
        {
            try
            {
                Line l1 = LocationUtils.GetLocationCurveCurve(element1) as Line;
                Line l2 = LocationUtils.GetLocationCurveCurve(element2) as Line;

                return LineUtils.GetCommonPoint(l1, l2);
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetCommonPoint(Element element1, Element element2)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// The farthest point, earliest in the list on a tie, null for an empty list.
        /// </summary>
        public static XYZ GetMostDistantPoint(List<XYZ> points, XYZ point)
        {
            try
            {
                IEnumerable<XYZ> lsPoints = points.Select(item =>
                        new { item, dist = point.DistanceTo(item) })
                   .OrderByDescending(a => a.dist).Select(a => a.item);
                return lsPoints.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
        /// <summary>
        /// A null input is returned as is, so callers get null back rather than an exception.
        /// </summary>
        public static XYZ GetXYZWithZ(this XYZ p, double z)
        {
            if (p != null)
            {
                try
                {
                    return new XYZ(p.X, p.Y, z);
                }
                catch
                {

                }
            }

            return p;
        }
        public static XYZ GetPointWithZ(XYZ p, double z=0)
        {
            return GetXYZWithZ( p, z);
        }
        /// <summary>
        /// True when the perpendicular foot of point lies within the segment. Projecting onto the
        /// bounded line stays between its endpoints, while the unbounded copy gives the true
        /// perpendicular, which is never longer; the distances agree within 1e-6 only when the foot
        /// is inside. For segment (0,0,0)-(10,0,0), point (5,3,0) gives 3 and 3, true; point
        /// (12,3,0) gives 3.606 against 3, false. Unbound input lines are false.
        /// </summary>
        public static bool IsPointInBoundLimits(Autodesk.Revit.ApplicationServices.Application application, XYZ point, Line boundLine)
        {
            if (!boundLine.IsBound)
            {
                return false;
            }

            XYZ boundLinePointFirst = LineUtils.GetEndPoint(boundLine, 0);
            XYZ boundLinePointSecond = LineUtils.GetEndPoint(boundLine, 1);

            XYZ boundLineDirection = (boundLinePointSecond - boundLinePointFirst).Normalize();
            Line boundLineUnbound = LineUtils.NewLineUnbound(boundLinePointFirst, boundLineDirection);

            XYZ boundLinePointOnNearestPoint2 = ProjectionUtils.GetPointProjected(boundLine, point);

            if (boundLinePointOnNearestPoint2 != null)
            {
                XYZ boundLinePointOnWallBehind2 = ProjectionUtils.GetPointProjected(boundLineUnbound, point);
                
                if (boundLinePointOnWallBehind2 != null)
                {
                    double distanceNearestPoint2 = boundLinePointOnNearestPoint2.DistanceTo(point);
                    double distanceWallBehind2 = boundLinePointOnWallBehind2.DistanceTo(point);

                    if ((distanceWallBehind2 - distanceNearestPoint2 + 0.000001) > 0)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }
        /// <summary>
        /// Sorts by Z ascending, so ties go to the earliest point; an empty list gives null.
        /// </summary>
        public static XYZ GetLowestPoint(List<XYZ> points)
        {
            try
            {
                IEnumerable<XYZ> lsPoints = points.Select(item => 
                        new { item, z = item.Z })
                   .OrderBy(a => a.z).Select(a => a.item);
                return lsPoints.FirstOrDefault();

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetLowestPoint(List<XYZ> points)  ", ex);
            }

            return null;
        }
        public static double GetDistance(XYZ p1, XYZ p2, double defaultValue)
        {
            try
            {
                return p1.DistanceTo(p2);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetDistance(XYZ p1, XYZ p2, double defaultValue)  ", ex);
            }

            return defaultValue;
        }
        /// <summary>
        /// Distance in plan, ignoring Z: (0,0,5) and (3,4,0) give 5. A null point returns 0, the
        /// same as for coincident points.
        /// </summary>
        public static double Get2DDistance(XYZ p0, XYZ p1)
        {
            try
            {
                if (p0 != null && p1 != null)
                {
                    return PointUtils.GetXYZWithZ(p0, 0).DistanceTo(PointUtils.GetXYZWithZ(p1, 0));
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  double Get2DDistance(XYZ p0, XYZ p1)  ", ex);
            }

            return 0;
        }
        /// <summary>
        /// On the face means the face projection returns the same point within IsAlmostEqualTo's
        /// tolerance; a null projection is false.
        /// </summary>
        public static bool IsPointOnFace(Autodesk.Revit.DB.Face face, XYZ point)
        {
            XYZ result = ProjectionUtils.GetPointProjected(face, point);

            if (result != null && result.IsAlmostEqualTo(point))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Samples curveMain at normalized parameters 0, 1/n, ..., (n-1)/n and returns the first
        /// sample within 0.001 of its projection on curveSecond. With pointCount 4 the samples are
        /// 0, 0.25, 0.5 and 0.75, so parameter 1 is never tested. A pointCount of 0 or less runs no
        /// iterations and gives null, as does finding no match.
        /// </summary>
        public static XYZ GetCommonPointFirst(Autodesk.Revit.DB.Curve curveMain, Autodesk.Revit.DB.Curve curveSecond, int pointCount)
        {
            try
            {
                double step = 1.0 / pointCount;
                for (int i=0; i< pointCount; i++)
                {
                    double paramMainCurve = step * i;
                    XYZ pointMainCurve = curveMain.Evaluate(paramMainCurve, true);
                    XYZ pointSecondLineProjected = ProjectionUtils.GetPointProjected(curveSecond, pointMainCurve);

                    if (pointMainCurve.DistanceTo(pointSecondLineProjected) < 0.001)
                    {
                        return pointMainCurve;
                    }
                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetCommonPointFirst(Curve curveMain, Curve curveSecond, int pointCount)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// The strict comparison keeps the first of several equally high points; an empty list
        /// gives null.
        /// </summary>
        public static XYZ GetTopPoint(List<XYZ> oPoints)
        {
            XYZ resultPoint = null;
            try
            {
                foreach (XYZ tmpPoint in oPoints)
                {
                    if (resultPoint != null)
                    {
                        if (resultPoint.Z < tmpPoint.Z)
                        {
                            resultPoint = tmpPoint;
                        }
                    }
                    else
                    {
                        resultPoint = tmpPoint;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetTopPoint(List<Autodesk.Revit.DB.XYZ> oPoints)  ", ex);
            }

            return resultPoint;
        }
        /// <summary>
        /// Unlike the list overload, a tie returns end 1, since end 0 wins only when strictly
        /// higher.
        /// </summary>
        public static XYZ GetTopPoint(Autodesk.Revit.DB.Curve curve)
        {
            try
            {
                XYZ p0 = CurveUtils.GetEndPoint(curve, 0);
                XYZ p1 = CurveUtils.GetEndPoint(curve, 1);

                if (p0.Z > p1.Z)
                {
                    return p0;
                }

                return p1;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetTopPoint(Autodesk.Revit.DB.Curve oLine)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Component-wise minimum over any number of points, matching none of them in general. An
        /// empty array makes Min throw, which is caught and gives null.
        /// </summary>
        public static XYZ GetXYZMinFromMany(params XYZ[] points)
        {
            try
            {
                return new XYZ(points.Min(x => x.X), points.Min(x => x.Y), points.Min(x => x.Z));
            }
            catch
            {
            }

            return null;
        }
        public static XYZ GetXYZMaxFromMany(params XYZ[] points)
        {
            try
            {
                return new XYZ(points.Max(x => x.X), points.Max(x => x.Y), points.Max(x => x.Z));
            }
            catch
            {
            }

            return null;
        }
        /// <summary>
        /// vec is not normalized here, so the offset scales with its length: point (1,0,0), dist 2
        /// and vec (0,1,0) give (1,2,0), but vec (0,3,0) gives (1,6,0). A null point or vec gives
        /// null.
        /// </summary>
        public static XYZ GetPointByVectorAndDist(XYZ point, double dist, XYZ vec)
        {
            XYZ retPoint = null;
            try
            {
                if (point != null && vec != null)
                {
                    retPoint = dist * vec + point;
                }
            }
            catch
            {

            }

            return retPoint;
        }
        /// <summary>
        /// Mutates points in place, dropping every element that IsAlmostEqualTo matches any entry
        /// of pointsToRemove, so one entry can remove several near-duplicates.
        /// </summary>
        public static void RemoveFromList(ref List<XYZ> points, List<XYZ> pointsToRemove)
        {
            foreach (XYZ pToRemove in pointsToRemove)
            {
                points.RemoveAll(x => x.IsAlmostEqualTo(pToRemove));
            }
        }
    }
}
