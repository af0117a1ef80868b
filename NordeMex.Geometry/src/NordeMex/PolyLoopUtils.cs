/*
 * Splits a Revit Polyloop into bounded edge lines and picks out its upper edges. GetLines turns
 * the loop's points into a closed ring of lines. GetPolyloopData then groups those lines into
 * runs, finds the run that holds the highest endpoint, and returns that run as UpperCurves and
 * every other line as OtherCurves. GetPerimeter sums the same ring of edges directly from the
 * points.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Analysis;
using System.Linq;
using Autodesk.Revit.DB;

namespace NordeMex
{
    namespace Geometry
    {
        public class PolyLoopUtils
        {
            public class PolyloopData
            {
                public List<CurveData> UpperCurves;
                public List<CurveData> OtherCurves;
            }

            /// <summary>
            /// Holds the runs of edges built by GetPolyloopData. Each edge index falls in exactly
            /// one run.
            /// </summary>
            public class PolyloopCombinedLinesArray
            {
                public List<PolyloopCombinedLine> CombinedLines;


                /// <summary>
                /// Scans the runs in order and returns the first one holding an edge with this
                /// index, or null if no run holds it.
                /// </summary>
                public PolyloopCombinedLine GetCombinedLine(int index)
                {
                    //  以索引搜尋
                    foreach (var combinedLine in CombinedLines)
                    {
                        foreach (var polyloopLine in combinedLine.PolyloopLines)
                        {
                            if (polyloopLine.Index == index)
                            {
                                return combinedLine;
                            }
                        }
                    }
                    //  無結果
                    return null;
                }
            }

            public class PolyloopCombinedLine
            {
                public List<PolyloopLine> PolyloopLines;
            }

            /// <summary>
            /// Pairs an edge with its position in the list from GetLines, so the index can be used
            /// to look the edge up there again.
            /// </summary>
            public class PolyloopLine
            {
                public int Index;
                public Line Line;

                public PolyloopLine(int Index,Line Line)
                {
                    this.Index = Index;
                    this.Line = Line;
                }
            }

            //  外邊界多邊線
            public static PolyloopData GetPolyloopData(Application app, Polyloop polyloop)
            {
                PolyloopData polyloopData = new PolyloopData();
                //  上邊線+邊線
                polyloopData.UpperCurves = new List<CurveData>();
                polyloopData.OtherCurves = new List<CurveData>();

                var lines = GetLines(app, polyloop);

                //  線段合線陣列
                PolyloopCombinedLinesArray combinedLines = new PolyloopCombinedLinesArray();
                combinedLines.CombinedLines = new List<PolyloopCombinedLine>();
                // This flag is true while the current run is collecting short edges (length up to
                // 1). A long edge sets it to false, so the next short edge starts a new run.
                bool isNewPolyloopCombinedLine = false;

                PolyloopCombinedLine currentCombinedLine = null;

                for (int i = 0; i < lines.Count; i++)
                {
                    var line = lines[i];
                    // An edge longer than 1 always forms a run of its own, while consecutive short
                    // edges share one run. For example, lengths [5, 0.5, 0.3, 4, 0.2] give the
                    // runs {0}, {1,2}, {3}, {4}. The last and first edges are never joined, even
                    // though the ring wraps around.
                    if (line.Length > 1)
                    {
                        //  存線合線
                        currentCombinedLine = new PolyloopCombinedLine();
                        combinedLines.CombinedLines.Add(currentCombinedLine);
                        currentCombinedLine.PolyloopLines = new List<PolyloopLine>();

                        var polyloopLine = new PolyloopLine(i, line);
                        currentCombinedLine.PolyloopLines.Add(polyloopLine);
                        isNewPolyloopCombinedLine = false;
                    }
                    else {
                        if (isNewPolyloopCombinedLine)
                        {
                            var polyloopLine = new PolyloopLine(i, line);
                            currentCombinedLine.PolyloopLines.Add(polyloopLine);
                        }
                        else {

                            //  存線合線
                            currentCombinedLine = new PolyloopCombinedLine();
                            combinedLines.CombinedLines.Add(currentCombinedLine);
                            currentCombinedLine.PolyloopLines = new List<PolyloopLine>();

                            var polyloopLine = new PolyloopLine(i, line);
                            currentCombinedLine.PolyloopLines.Add(polyloopLine);
                            isNewPolyloopCombinedLine = true;
                        }
                    }
                }

                // Adds two entries per edge, one for its start point and one for its end point, so
                // the ranking below can compare every vertex with the edge it belongs to.
                var curveEnds = new List<CurveData>();
                for (int i = 0; i < lines.Count; i++)
                {
                    var startData = new CurveData(i, LineUtils.GetEndPoint(lines[i], 0), lines[i]);
                    curveEnds.Add(startData);



                    var endData = new CurveData(i, LineUtils.GetEndPoint(lines[i], 1), lines[i]);

                    curveEnds.Add(endData);
                }

                // The query ranks endpoints by height, highest first. Heights are rounded to 5
                // decimals so that near-equal heights tie. Ties go to the edge with the smaller
                // vertical rise, then to the lower index. For example, endpoints at Z 10.000001 on
                // a sloped edge and Z 10.000003 on a flat edge both round to 10, so the flat edge
                // wins.
                var maxZLine = (from item in curveEnds
                                let p = item.Point
                                let curve = item.Curve
                                let p0 = CurveUtils.GetEndPoint(curve, 0)
                                let p1 = CurveUtils.GetEndPoint(curve, 1)
                                let distance = p0.DistanceTo(p1)
                                let distanceZ = Math.Abs(p0.Z - p1.Z)
                                let z = Convert.ToDecimal(Math.Round(p.Z, 5))
                                orderby z descending, distanceZ, item.Index
                                select new { item.Index, z, distanceZ, distance, p, item }).ToList();

                // This lookup cannot return null, because every edge index was placed in a run
                // above. The whole run becomes UpperCurves, not just the top edge.
                var combinedLine = combinedLines.GetCombinedLine(maxZLine[0].Index);
                for (int i = 0; i < combinedLine.PolyloopLines.Count; i++)
                {
                    var polyloopLine = combinedLine.PolyloopLines[i];
                    polyloopData.UpperCurves.Add(new CurveData(polyloopLine.Index, null, lines[polyloopLine.Index]));
                }

                for (int i = 0; i < lines.Count; i++)
                {
                    var curveData = new CurveData(i, null, lines[i]);
                    // Membership is tested with CurveDataIndexComparer rather than default
                    // equality, because each CurveData here is a new instance.
                    if (!polyloopData.UpperCurves.Contains(curveData, new CurveDataIndexComparer()))
                    {
                        polyloopData.OtherCurves.Add(curveData);
                    }
                }

                return polyloopData;
            }



            //  封閉
            public static List<Line> GetLines(Application app, Polyloop polyloop)
            {
                List<Line> lines = new List<Line>();

                var points = polyloop.GetPoints().ToList();
                // Joins each point to the next one. A separate closing segment below then links
                // the last point back to the first, so n points give n lines. An empty point list
                // throws on the closing index.
                for (int i = 0; i < points.Count - 1; i++)
                {
                    var curve = LineUtils.NewLineBound(points[i], points[i + 1]);
                    lines.Add(curve);
                }

                var lastcurve = LineUtils.NewLineBound(points[points.Count - 1], points[0]);
                lines.Add(lastcurve);

                return lines;
            }

            public static double GetPerimeter(Polyloop polyloop)
            {
                double peri = 0;
                var points = polyloop.GetPoints().ToList();
                for (int i = 0; i < points.Count - 1; i++)
                {
                    peri += points[i].DistanceTo(points[i + 1]);
                }

                // Adds the closing edge from the last point back to the first, matching the ring
                // of lines that GetLines builds.
                peri += points[points.Count-1].DistanceTo(points[0]);

                return peri;
            }
        }
    }
}
