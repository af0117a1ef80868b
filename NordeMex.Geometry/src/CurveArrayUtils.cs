/*
 * Utilities for Revit curve sets: they order, tessellate, merge, offset and measure lines and
 * curves, and build CurveLoops from them. Several methods first break curves into straight
 * segments between tessellation points, which either feed ProceedLinesData to be grouped into
 * continuous runs or are walked in list order to build loops. Endpoint matching uses a 0.001
 * tolerance almost everywhere; GetConnectedLines uses 0.01. No state is shared between calls. Most
 * methods catch exceptions and return null or a partial value instead of throwing.
 */
using NordeMex.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using NordeMex.DebugUtilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordeMex.Geometry
{
    /// <summary>
    /// Class with Utility methods for CurveArray class
    /// </summary>
    public static class CurveArrayUtils
    {

        /// <summary>
        /// Orders the lines into one chain where each line starts where the previous one ends,
        /// turning lines as needed; returns null if any line is left out of the chain or anything
        /// throws.
        /// </summary>
        public static List<Line> GetContinuosContourLines(Autodesk.Revit.ApplicationServices.Application app, List<Line> lineList)
        {
            try
            {
                // Keys are the lines' positions in the input list; the same keys later mark which
                // lines are already in the chain.
                Dictionary<int, Line> lineDictionary = new Dictionary<int, Line>();
                for (int i = 0; i < lineList.Count; i++)
                {
                    lineDictionary.Add(i, lineList[i]);
                }
                if (lineDictionary == null)
                    return null;

                Dictionary<int, Line> reversedLines = new Dictionary<int, Line>();

                int cidx = -1;
                // First pass looks for a free end: an endpoint of one line that lies within 0.001
                // of no endpoint of any other line. The first line found with one becomes the
                // chain's start, and the pass stops there.
                foreach (KeyValuePair<int, Line> item in lineDictionary)
                {
                    bool start = false;
                    bool end = false;
                    Line currentLine = item.Value;
                    XYZ startPoint = LineUtils.GetEndPoint(currentLine, 0);
                    XYZ endPoint = LineUtils.GetEndPoint(currentLine, 1);
                    foreach (KeyValuePair<int, Line> item2 in lineDictionary)
                    {
                        if (item.Key != item2.Key)
                        {
                            Line line2 = item2.Value;

                            XYZ p1 = LineUtils.GetEndPoint(line2, 0);
                            XYZ p2 = LineUtils.GetEndPoint(line2, 1);

                            double d1 = p1.DistanceTo(startPoint);
                            double d2 = p2.DistanceTo(startPoint);
                            // A start counts as connected when either end of another line is
                            // within 0.001 of it.
                            if (d1 > 0.001 && d2 > 0.001) { }
                            else
                            {
                                start = true;
                            }

                            double d3 = p1.DistanceTo(endPoint);
                            double d4 = p2.DistanceTo(endPoint);
                            if (d3 > 0.001 && d4 > 0.001) { }
                            else
                            {
                                end = true;
                            }
                        }
                    }

                    // A free start means the line already points away from its loose end and is
                    // kept as drawn; a free end means it is turned so the loose end comes first.
                    if (!start)
                    {
                        cidx = item.Key;
                        Line line = LineUtils.NewLine(startPoint, endPoint, true);
                        reversedLines.Add(cidx, line);
                        break;
                    }
                    else if (!end)
                    {
                        cidx = item.Key;

                        Line line = LineUtils.NewLine(endPoint, startPoint, true);
                        reversedLines.Add(cidx, line);
                        break;
                    }
                }
                if (lineList == null)
                    return null;
                // A closed contour has no free end: it starts at the first line as drawn. Each next
                // line is the unused one touching the chain's end, turned to start there.
                if (cidx == -1 && lineList.Count > 0)
                    reversedLines.Add(cidx = 0, lineList[0]);
                List<Line> orderedLines = reversedLines.Values.ToList();
                // Greedy chaining: each round takes the first unused line in index order with an
                // end at the chain's end. Example: A (0,0)-(1,0) and B (2,0)-(1,0); A's start is
                // free, so A leads, and B is turned to (1,0)-(2,0).
                while (orderedLines.Count > 0 && orderedLines.Count < lineList.Count)
                {
                    XYZ chainEnd = LineUtils.GetEndPoint(orderedLines.Last(), 1);
                    KeyValuePair<int, Line> next = lineDictionary.FirstOrDefault(item => !reversedLines.ContainsKey(item.Key)
                        && (LineUtils.GetEndPoint(item.Value, 0).DistanceTo(chainEnd) <= 0.001 || LineUtils.GetEndPoint(item.Value, 1).DistanceTo(chainEnd) <= 0.001));
                    if (next.Value == null)
                        break;
                    // The line is kept as drawn when its start touches the chain; otherwise a
                    // reversed copy is used.
                    Line line = LineUtils.GetEndPoint(next.Value, 0).DistanceTo(chainEnd) <= 0.001 ? next.Value
                        : LineUtils.NewLine(LineUtils.GetEndPoint(next.Value, 1), LineUtils.GetEndPoint(next.Value, 0), true);
                    reversedLines.Add(next.Key, line);
                    orderedLines.Add(line);
                }
                // A gap, or a branch that leaves some lines unreached, stops the loop early and
                // makes the counts differ.
                if (orderedLines.Count != lineList.Count)
                    return null;
                return orderedLines;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Wraps the single list into a list of lists, calls the overload below and unwraps its
        /// only result.
        /// </summary>
        public static List<Curve> MoveCurvesTessellated(Autodesk.Revit.ApplicationServices.Application app, List<Curve> curveList, XYZ vector, double distance)
        {
            List<List<Curve>> curveLists = new List<List<Curve>>();
            curveLists.Add(curveList);
            return MoveCurvesTessellated(app, curveLists, vector, distance)[0];
        }

        /// <summary>
        /// Each curve is tessellated and every pair of consecutive points becomes a bound line,
        /// moved by vector times distance. The vector is not normalized, so vector (0,0,2) with
        /// distance 3 moves by 6 in Z. The grouping of the input lists is kept.
        /// </summary>
        public static List<List<Curve>> MoveCurvesTessellated(Autodesk.Revit.ApplicationServices.Application app, List<List<Curve>> curveList, XYZ vector, double distance)
        {
            List<List<Curve>> newList = new List<List<Curve>>();

            foreach (List<Curve> srcCurves in curveList)
            {
                List<Curve> newCurves = new List<Curve>();
                foreach (Curve C in srcCurves)
                {
                    IList<XYZ> pnts = C.Tessellate();
                    for (int i = 0; i < pnts.Count - 1; i++)
                    {
                        XYZ p1 = pnts[i] + vector * distance; // MovePoint
                        XYZ p2 = pnts[i + 1] + vector * distance; // MovePoint

                        Line line = LineUtils.NewLineBound(p1, p2);
                        newCurves.Add(line);
                    }
                }
                newList.Add(newCurves);
            }

            return newList;
        }

        /// <summary>
        /// Builds one CurveLoop from each inner list and returns a one-element list holding the
        /// loop with the largest area. Ties keep the earlier loop, and an empty input gives null.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListMax(List<List<Curve>> curveList)
        {
            double maxArea = double.MinValue;

            List<CurveLoop> resultCurveloopList = null;

            foreach (List<Curve> currCurve in curveList)
            {
                CurveLoop cl = new CurveLoop();
                foreach (Curve C in currCurve)
                {
                    cl.Append(C);
                }

                List<CurveLoop> loopList = new List<CurveLoop>();
                loopList.Add(cl);

                // The area comes from the Revit IFC exporter utility, which takes a list of loops;
                // that is why each loop is wrapped in its own list.
                double area = Autodesk.Revit.DB.IFC.ExporterIFCUtils.ComputeAreaOfCurveLoops(loopList);

                if (area > maxArea)
                {
                    resultCurveloopList = loopList;
                    maxArea = area;
                }
            }

            return resultCurveloopList;
        }

        /// <summary>
        /// Walks the segments in list order and joins them into CurveLoops, starting a new loop
        /// whenever a segment touches neither end of the current chain. Each segment is stored so
        /// it starts at lastCorner, the current chain end.
        /// </summary>
        public static List<CurveLoop> GetCurveLoopListWithReverse(Document doc, List<Line> linesTesselated, ref List<Line> lines)
        {
            List<CurveLoop> cloopListRet = new List<CurveLoop>();

            List<Curve> currCurves = new List<Curve>();

            Autodesk.Revit.Creation.Application app = doc.Application.Create;

            XYZ lastCorner = null;

            int incBegin = 0;
            int incDir = 1;

            // The loop bound is not reduced for the reverse pass; that pass is ended by the check
            // against revStop.
            int incEnd = linesTesselated.Count;

            bool revFound = false;

            // fi counts the lines taken into the current loop, starting from 0 for the loop's
            // first line, so fi == 1 means the loop's second line.
            int fi = -1;

            int revStop = 0;

            for (int i = incBegin; i < incEnd; i += incDir)
            {
                // In the reverse pass, index revStop was already taken as the first segment of the
                // loop that turned, so reaching it again ends the walk.
                if (revFound && i == revStop)
                    break;

                bool restart = true;
                while (restart)
                {
                    restart = false;
                    // The while loop runs again only after the switch to the reverse pass, so that
                    // the element at the new i is processed without the for step moving past it.
                    fi++;
                    Line line = linesTesselated[i];
                    List<XYZ> pts = line.Tessellate().ToList();

                    for (int j = 0; j < pts.Count - 1; j++)
                    {
                        XYZ p1 = null;
                        XYZ p2 = null;

                        // With no corner yet, the segment is taken as tessellated and its end
                        // becomes the chain end.
                        if (lastCorner == null)
                        {
                            p1 = PointUtils.CloneXYZ(pts[j]);
                            p2 = PointUtils.CloneXYZ(pts[j + 1]);
                            lastCorner = PointUtils.CloneXYZ(pts[j + 1]);
                        }
                        else if (lastCorner.DistanceTo(pts[j]) < 0.001)
                        {
                            p1 = PointUtils.CloneXYZ(pts[j]);
                            p2 = PointUtils.CloneXYZ(pts[j + 1]);
                            lastCorner = PointUtils.CloneXYZ(pts[j + 1]);
                        }
                        else if (lastCorner.DistanceTo(pts[j + 1]) < 0.001)
                        {
                            p1 = PointUtils.CloneXYZ(pts[j + 1]);
                            p2 = PointUtils.CloneXYZ(pts[j]);
                            lastCorner = PointUtils.CloneXYZ(pts[j]);
                        }
                        else
                        {
                            // If the break comes at the second segment of a loop and no reverse
                            // pass has run yet, the walk restarts from the last segment and moves
                            // backwards down to the loop's first segment. That way a chain that ran
                            // past the start of the loop can be joined from the other side. fi is
                            // stepped back so the restarted segment is counted again as the second one.
                            if (!revFound)
                            {
                                // Example with four lines, where a loop starts at index 0 and
                                // index 1 does not join it: revStop becomes 0, and the walk goes
                                // 3, 2, 1 and stops before index 0, which is already in the loop.
                                if (fi == 1)
                                {
                                    revFound = true;
                                    revStop = i - 1;
                                    fi = fi - 1;
                                    incDir = -1;
                                    i = incEnd - 1;
                                    restart = true;
                                    break;
                                }
                            }

                            // The chain gathered so far is closed into a loop before the breaking
                            // segment starts a new one.
                            CurveLoop cloop = CurveLoop.Create(currCurves);
                            cloopListRet.Add(cloop);
                            // After a loop is closed the walk keeps its direction: forward, the
                            // next break may once more switch to a reverse pass; in the reverse
                            // pass the new loop is taken end to start, so that the segment before
                            // it in the list can join its start.
                            fi = 0;


                            lastCorner = null;
                            currCurves = new List<Curve>();

                            // s picks the orientation of the new loop's first segment: as
                            // tessellated going forward, flipped in the reverse pass.
                            int s = revFound ? 1 : 0;
                            p1 = PointUtils.CloneXYZ(pts[j + s]);
                            p2 = PointUtils.CloneXYZ(pts[j + 1 - s]);
                            lastCorner = PointUtils.CloneXYZ(pts[j + 1 - s]);
                        }

                        Line l = LineUtils.NewLineBound(p1, p2);
                        currCurves.Add(l);
                    }
                }
            }

            // The loop still open when the walk ends is added as well.
            CurveLoop cloopLast = CurveLoop.Create(currCurves);
            cloopListRet.Add(cloopLast);

            return cloopListRet;
        }

        /// <summary>
        /// Returns the start and end point of each curve in array order, two points per curve, so a
        /// corner shared by two curves appears twice.
        /// </summary>
        public static List<XYZ> GetPointsAll(CurveArray curveArray)
        {
            List<XYZ> listRet = new List<XYZ>();
            foreach (Curve C in curveArray)
            {
                listRet.Add(CurveUtils.GetEndPoint(C, 0));
                listRet.Add(CurveUtils.GetEndPoint(C, 1));
            }
            return listRet;
        }

        /// <summary>
        /// Same as GetPointsAll for a list; a null list gives an empty result instead of failing.
        /// </summary>
        public static List<XYZ> GetAllPoints(List<Curve> curves)
        {
            List<XYZ> listRet = new List<XYZ>();
            if (curves != null)
            {
                foreach (Curve C in curves)
                {
                    listRet.Add(CurveUtils.GetEndPoint(C, 0));
                    listRet.Add(CurveUtils.GetEndPoint(C, 1));
                }
            }
            return listRet;
        }

        /// <summary>
        /// Tessellates the curves into lines, lets ProceedLinesData group them into continuous
        /// runs, and makes one CurveLoop from each run.
        /// </summary>
        public static List<Autodesk.Revit.DB.CurveLoop> GetCurveLoopList(Autodesk.Revit.ApplicationServices.Application application, List<Autodesk.Revit.DB.Curve> curveList)
        {
            List<List<Curve>> contLinesCurvesList = GetContinuosLines(application, curveList);

            List<CurveLoop> curveloopList = new List<CurveLoop>();

            foreach (List<Curve> linelist in contLinesCurvesList)
            {
                CurveLoop cl = CurveLoop.Create(linelist);
                curveloopList.Add(cl);
            }

            return curveloopList;
        }

        private static List<List<Curve>> GetContinuosLines(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
        {
            List<Line> lineList = GetLinesTessellated(application, curveList);

            ProceedLinesData l = new ProceedLinesData(application, lineList);

            return l.GetLinesContinuos();
        }

        /// <summary>
        /// Replaces each curve with straight bound lines between consecutive tessellation points,
        /// in curve order. A straight line gives one segment; an arc gives several.
        /// </summary>
        public static List<Autodesk.Revit.DB.Line> GetLinesTessellated(Autodesk.Revit.ApplicationServices.Application application, List<Autodesk.Revit.DB.Curve> curveList)
        {
            List<Autodesk.Revit.DB.Line> lineList = new List<Line>();

            Autodesk.Revit.Creation.Application app = application.Create;

            foreach (Autodesk.Revit.DB.Curve curve in curveList)
            {
                List<XYZ> listPnt = curve.Tessellate().ToList();
                for (int f = 0; f < listPnt.Count - 1; f++)
                {
                    Autodesk.Revit.DB.Line line = LineUtils.NewLineBound(listPnt[f], listPnt[f + 1]);
                    lineList.Add(line);
                }
            }

            return lineList;
        }

        /// <summary>
        /// Merges lines lying on one infinite line into a single line covering all their endpoints.
        /// Each round takes the first line not yet marked Proceeded and, using an unbound copy of
        /// it as the axis, collects all unmarked lines whose two ends lie on that axis.
        /// </summary>
        public static List<Autodesk.Revit.DB.Line> ConsolidateLines(Autodesk.Revit.ApplicationServices.Application application, List<Autodesk.Revit.DB.Line> lines)
        {
            try
            {
                Autodesk.Revit.DB.Line longestLine;
                List<Autodesk.Revit.DB.Line> ret = new List<Line>();
                ProceedLinesData linesData = new ProceedLinesData(application, lines);

                while (true)
                {
                    var linesToCorrect = (from item in linesData.Data where item.Proceeded == false select item).ToList();
                    if (linesToCorrect.Count == 0)
                    {
                        return ret;
                    }

                    // The unbound copy makes the point test run along the whole infinite line
                    // rather than only the segment.
                    longestLine = linesToCorrect[0].Line.Clone() as Autodesk.Revit.DB.Line;
                    longestLine.MakeUnbound();

                    var sameLines = from item in linesToCorrect
                                    let p = new
                                    {
                                        item = item,
                                        p0 = LineUtils.GetEndPoint(item.Line, 0),
                                    }
                                    let o = new
                                    {
                                        item = p.item,
                                        p0 = p.p0,
                                        p1 = LineUtils.GetEndPoint(p.item.Line, 1),
                                    }
                                    let m = new
                                    {
                                        item = o.item,
                                        p0 = o.p0,
                                        p1 = o.p1,
                                        m0 = CurveUtils.IsPointOnCurve(longestLine, o.p0)
                                    }
                                    let m1 = new
                                    {
                                        item = m.item,
                                        p0 = m.p0,
                                        p1 = m.p1,
                                        m0 = m.m0,
                                        m1 = CurveUtils.IsPointOnCurve(longestLine, m.p1)
                                    }
                                    where m1.m0 && m1.m1
                                    select new
                                    {
                                        p0 = m1.p0,
                                        p1 = m1.p1,
                                        item = m1.item,
                                        m0 = m1.m0,
                                        m1 = m1.m1
                                    };

                    List<XYZ> pointsConsdt = new List<XYZ>();
                    XYZ startPoint = sameLines.First().p0;
                    // Marking the collected lines as Proceeded removes them from later rounds; the
                    // loop ends once no unmarked line is left.
                    foreach (var item in sameLines)
                    {
                        pointsConsdt.Add(item.p0);
                        pointsConsdt.Add(item.p1);
                        item.item.Proceeded = true;
                    }

                    XYZ newStart = PointUtils.GetMostDistantPoint(pointsConsdt, startPoint);
                    XYZ newEnd = PointUtils.GetMostDistantPoint(pointsConsdt, newStart);

                    Autodesk.Revit.DB.Line drawLine = LineUtils.NewLineBound(newStart, newEnd);

                    ret.Add(drawLine);
                }
            }
            catch (Exception e)
            {
                // On an exception the error is logged and null is returned, not the lines merged
                // so far.
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            return null;
        }

        /// <summary>
        /// Znajduje najbliższą krzywą do podanego punktu
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Curve GetNearestCurve(this List<Curve> curves, XYZ point, ref XYZ foundPoint)
        {
            try
            {
                if (curves == null) return null;
                if (curves.Count == 0) return null;

                double distance = double.MaxValue;
                Curve curveRet = null;
                foundPoint = null;

                foreach (Curve curve in curves)
                {
                    // Each curve is measured by its distance from the point to the point's
                    // projection on it; strict less-than keeps the earlier curve on ties.
                    // foundPoint receives the projection on the winning curve.
                    XYZ point2 = ProjectionUtils.GetPointProjected(curve, point);
                    double distance2 = point.DistanceTo(point2);
                    if (distance2 < distance)
                    {
                        curveRet = curve;
                        foundPoint = point2;
                        distance = distance2;
                    }
                }
                return curveRet;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            return null;
        }

        /// <summary>
        /// Builds a full circle as one CurveLoop from two half arcs, 0 to π and π to 2π, in the
        /// plane given by BasisX and BasisY, and returns it in a one-element list; returns null if
        /// creation throws.
        /// </summary>
        public static List<CurveLoop> GetCircle(Autodesk.Revit.ApplicationServices.Application application, XYZ point, double radius, XYZ BasisX, XYZ BasisY)
        {
            try
            {
                Autodesk.Revit.DB.CurveLoop ret = new CurveLoop();
                var newP = point;
                var arc1 = CurveUtils.NewArc(newP, radius, 0, Math.PI, BasisX, BasisY);
                var arc2 = CurveUtils.NewArc(newP, radius, Math.PI, Math.PI * 2, BasisX, BasisY);
                ret.Append(arc1);
                ret.Append(arc2);
                return new List<CurveLoop>() { ret };
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetCircle(Application application, XYZ point, double radius, XYZ BasisX, XYZ BasisY)  ", e);
            }

            return null;
        }

        /// <summary>
        /// Sums the approximate edge lengths of each loop and returns the loop with the largest
        /// total; ties keep the earlier loop.
        /// </summary>
        public static Autodesk.Revit.DB.EdgeArray GetLongestEdgeLoop(EdgeArrayArray edgeArrayArray)
        {
            double maxLoopLength = -1;
            EdgeArray longestloop = edgeArrayArray[0];
            foreach (EdgeArray edgeArray in edgeArrayArray)
            {
                double loopLength = 0;
                foreach (Edge edge in edgeArray)
                {
                    loopLength += edge.ApproximateLength;
                }
                if (loopLength > maxLoopLength)
                {
                    maxLoopLength = loopLength;
                    longestloop = edgeArray;
                }
            }
            return longestloop;
        }

        /// <summary>
        /// Same grouping as GetCurveLoopList, but it returns only the first continuous run as plain
        /// curves.
        /// </summary>
        public static List<Curve> GetContinuosLinesFromCurveList(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
        {
            List<Line> linesTesselated = GetLinesTessellated(application, curveList);

            ProceedLinesData linesData = new ProceedLinesData(application, linesTesselated);

            var listCurves = linesData.GetLinesContinuos();
            return listCurves[0];
        }



        /// <summary>
        /// Returns the largest Z among all curve endpoints. An empty array leaves the -1e18
        /// starting value, and an exception returns the maximum found so far.
        /// </summary>
        public static double GetTopZ(CurveArray oCurveArray)
        {
            const double BigNumber = -1000000000000000000;

            double curveZ = BigNumber;
            try
            {
                foreach (Curve C in oCurveArray)
                {
                    if (curveZ < CurveUtils.GetEndPoint(C, 0).Z)
                    {
                        curveZ = CurveUtils.GetEndPoint(C, 0).Z;
                    }
                    if (curveZ < CurveUtils.GetEndPoint(C, 1).Z)
                    {
                        curveZ = CurveUtils.GetEndPoint(C, 1).Z;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetTopZ(Autodesk.Revit.DB.CurveArray oCurveArray)  ", e);
            }
            return curveZ;
        }

        /// <summary>
        /// Returns True if line given as firts parameter is inside of profile shape
        /// </summary>
        /// <param name="line"></param>
        /// <param name="normal"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        public static bool RightOfLineIsInsideOfCurveArray(Autodesk.Revit.ApplicationServices.Application application, Line line, XYZ normal, CurveArray profile)
        {
            // Direction crossed with normal points to the right of the line: a line along +X with
            // normal +Z gives -Y. A ray from just off the midpoint out to 500 units on that side
            // is then counted against the profile's crossings.
            XYZ lineDir = (LineUtils.GetEndPoint(line, 1) - LineUtils.GetEndPoint(line, 0)).Normalize();
            XYZ POI = (LineUtils.GetEndPoint(line, 0) + LineUtils.GetEndPoint(line, 1)) / 2;
            XYZ RightOfLine = lineDir.CrossProduct(normal).Normalize();
            //  tangential Curve on right of line
            Line checkLine = LineUtils.NewLineBound(POI + RightOfLine * 0.01, POI + RightOfLine * 500);

            int intersections = 0;
            foreach (Curve cv in profile)
            {

                IntersectionResultArray intersectionResults = null;

                var testForIntersection = cv.Intersect(checkLine, out intersectionResults);

                if (testForIntersection == SetComparisonResult.Overlap)
                {
                    foreach (IntersectionResult ir in intersectionResults)
                    {
                        // A hit at a curve's start point is skipped, so a corner shared by the end
                        // of one curve and the start of the next is counted once.
                        if (ir.XYZPoint.DistanceTo(CurveUtils.GetEndPoint(cv, 0)) < 0.001) continue;
                        intersections++;
                    }
                }
            }

            // Even-odd rule: an odd number of crossings means the ray started inside the profile.
            if (intersections % 2 == 1)
            {
                return true;
            }
            return false;
        }

        public static bool GetConnectedLines(Curve oLine, CurveArray oLines, ref Curve oLineAtStart, ref Curve oLineAtEnd)
        {
            oLineAtStart = null;
            oLineAtEnd = null;

            foreach (Curve cv in oLines)
            {
                bool lineAtStart = false;
                bool lineAtEnd = false;

                // A curve is attached at oLine's start when one of its ends meets that start
                // within 0.01 and its other end lies off oLine. This leaves out oLine itself and
                // curves lying along it. The non-short-circuit | evaluates both sides.
                if ((CurveUtils.GetEndPoint(oLine, 0).DistanceTo(CurveUtils.GetEndPoint(cv, 0)) < 0.01 && oLine.Distance(CurveUtils.GetEndPoint(cv, 1)) > 0.01) | (CurveUtils.GetEndPoint(oLine, 0).DistanceTo(CurveUtils.GetEndPoint(cv, 1)) < 0.01 && oLine.Distance(CurveUtils.GetEndPoint(cv, 0)) > 0.01))
                {
                    lineAtStart = true;
                }
                if ((CurveUtils.GetEndPoint(oLine, 1).DistanceTo(CurveUtils.GetEndPoint(cv, 0)) < 0.01 && oLine.Distance(CurveUtils.GetEndPoint(cv, 1)) > 0.01) | (CurveUtils.GetEndPoint(oLine, 1).DistanceTo(CurveUtils.GetEndPoint(cv, 1)) < 0.01 && oLine.Distance(CurveUtils.GetEndPoint(cv, 0)) > 0.01))
                {
                    lineAtEnd = true;
                }

                // When several curves match, the last one in array order is kept.
                if (lineAtStart)
                {
                    oLineAtStart = cv;
                }

                if (lineAtEnd)
                {
                    oLineAtEnd = cv;
                }
            }

            if ((oLineAtStart != null) | (oLineAtEnd != null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the array into a CurveLoop and tests it for being rectangular in its own plane;
        /// any exception while building the loop or getting its plane returns false.
        /// </summary>
        public static bool IsRectangular(Autodesk.Revit.DB.CurveArray curveArray)
        {
            CurveLoop cLoop;
            bool rectangular;

            try
            {
                cLoop = new CurveLoop();
                (from Autodesk.Revit.DB.Curve c in curveArray select c).ToList().ForEach(x => { cLoop.Append(x); });
                rectangular = cLoop.IsRectangular(cLoop.GetPlane());
            }
            catch
            {
                return false;
            }
            return rectangular;
        }

        /// <summary>
        /// Find the highest z distance of cArrWall 
        /// </summary>
        /// <param name="cArrWall"></param>
        /// <returns></returns>
        public static double FindBiggestZ(CurveArray cArrWall)
        {
            double biggZ = double.MinValue;
            foreach (Curve C in cArrWall)
            {
                // For open curves, the normalized parameters 0 and 1 give the two endpoints.
                // Cyclic curves are tessellated so points along them are checked too. An empty
                // array returns double.MinValue.
                if (!C.IsCyclic)
                {
                    if (C.Evaluate(0, true).Z > biggZ)
                    {
                        biggZ = C.Evaluate(0, true).Z;
                    }
                    if (C.Evaluate(1, true).Z > biggZ)
                    {
                        biggZ = C.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    var pnts = C.Tessellate();
                    foreach (var pnt in pnts)
                    {
                        if (pnt.Z > biggZ)
                        {
                            biggZ = pnt.Z;
                        }
                    }
                }
            }
            return biggZ;
        }


        /// <summary>
        /// Find lowest z distance of cArrWall
        /// </summary>
        /// <param name="cArrWall"></param>
        /// <returns></returns>
        public static double FindSmallestZ(CurveArray cArrWall)
        {
            // Mirror of FindBiggestZ: it keeps the smallest Z, and an empty array returns
            // double.MaxValue.
            double smallZ = double.MaxValue;
            foreach (Curve C in cArrWall)
            {

                if (!C.IsCyclic)
                {

                    if (C.Evaluate(0, true).Z < smallZ)
                    {
                        smallZ = C.Evaluate(0, true).Z;
                    }
                    if (C.Evaluate(1, true).Z < smallZ)
                    {
                        smallZ = C.Evaluate(1, true).Z;
                    }
                }
                else
                {
                    var pnts = C.Tessellate();
                    foreach (var pnt in pnts)
                    {
                        if (pnt.Z < smallZ)
                        {
                            smallZ = pnt.Z;
                        }
                    }
                }
            }
            return smallZ;
        }
    }
}
