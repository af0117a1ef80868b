/*
 * Static helpers for Revit MEP curves, mostly pipes. One group reads a pipe type's routing
 * preferences: it collects the allowed nominal sizes into a value/display table, maps the
 * preferred junction type, and looks up a transition for round pipes. Another group checks
 * connectors, for flow direction and for shape and alignment against a family instance. A third
 * group edits the model: it shortens, stretches and splits pipe location lines, creates
 * placeholders and new pipes, joins placeholders at tees and crosses through PlumbingUtils, and
 * connects pipes to family instances directly or through union or transition fittings. Most
 * methods catch exceptions, log them through DebugUtils and return null or false, so callers must
 * test the result. The methods that change locations or create elements need an open transaction
 * on the document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.Global;
using NordeMex.MepUtils;
using Line = Autodesk.Revit.DB.Line;
using Ac.Mui;

namespace NordeMex.MepUtils
{
    /// <summary>
    /// 
    /// </summary>
    public class MepCurveUtils
    {
        #region 20211020

        #region 获取MEPSize数据源

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pipeType"></param>
        /// <returns></returns>
        public static DataTable GetMepSizesData(PipeType pipeType)
        {
            // Takes the ascending size list from GetMepSizes and turns each MEPSize into one row.
            // The first column holds the nominal diameter as text in Revit internal units (feet).
            // The second holds the text from MyUnit.CovertFromAPI_Fractional, called with the
            // pipe-size unit type and the arguments true and 3. Rows keep GetMepSizes' ascending
            // order. If GetMepSizes returns null after its own failure, the foreach throws, and
            // the catch turns that into a null result.
            try
            {
                //
                List<MEPSize> mepSizes = GetMepSizes(pipeType);

                //
                Document doc = pipeType.Document;

                //
                DataTable dataTable = new DataTable();
                // Both columns are added without a type, so the value column stores strings, and
                // callers must parse them back to double. The column names come from
                // GlobalConstants, so readers of this table should look columns up by the same
                // constants.
                dataTable.Columns.Add(GlobalConstants.Value_ColumnName);
                dataTable.Columns.Add(GlobalConstants.Display_ColumnName);


                //
                string display;
                // Example: a size whose NominalDiameter is 0.0833333333 feet (one inch in internal
                // units) is stored as that double's ToString text in the value column, next to its
                // formatted display text.
                foreach (MEPSize item in mepSizes)
                {
                    //
                    display = MyUnit.CovertFromAPI_Fractional(doc, UnitType.UT_PipeSize,
                        item.NominalDiameter, true, 3);

                    //
                    dataTable.Rows.Add(item.NominalDiameter.ToString(), display);
                }

                //
                return dataTable;
            }
            catch (Exception e)
            {
                // Any failure, including a null pipe type or a null size list, is logged and ends
                // in null rather than an empty table.
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return null;
        }

        /// <summary>
        /// 获取有效的MEPSize列表，需要过滤，
        /// 比如PipeType Sprinkler
        /// </summary>
        /// <param name="pipeType"></param>
        /// <returns></returns>
        public static List<MEPSize> GetMepSizes(PipeType pipeType)
        {
            // Walks every rule in the type's Segments group, not just the first, and merges the
            // sizes of every segment those rules point to. Sizes are keyed by nominal diameter
            // rounded to 6 decimals, so near-equal values from different segments count as one
            // size, and the SortedDictionary keeps them ascending. When two segments share a
            // rounded diameter, the MEPSize from the earlier rule is kept. A type with no segment
            // rules gives an empty list, and an exception gives null.
            try
            {
                //
                SortedDictionary<double, MEPSize> useMepSizesAll = new SortedDictionary<double, MEPSize>();

                //
                RoutingPreferenceManager routingPreferenceManager =
                    pipeType.RoutingPreferenceManager;

                //
                int rulesCount = routingPreferenceManager.GetNumberOfRules(
                    RoutingPreferenceRuleGroupType.Segments);

                //
                for (int i = 0; i < rulesCount; i++)
                {
                    //
                    RoutingPreferenceRule rule = routingPreferenceManager.GetRule(
                        RoutingPreferenceRuleGroupType.Segments, i);

                    //
                    Segment segment = pipeType.Document.GetElement(rule.MEPPartId) as Segment;

                    //
                    ICollection<MEPSize> meppSizes = segment.GetSizes();
                    // Rounding example: 0.08333333331 and 0.08333333342 both round to 0.083333, so
                    // the second one is treated as a duplicate and not added.
                    foreach (MEPSize meppSize in meppSizes)
                    {
                        //
                        double d = Math.Round(meppSize.NominalDiameter, 6);
                        // The first MEPSize seen for a rounded key wins; later segments never
                        // replace it.
                        if (!useMepSizesAll.ContainsKey(d))
                        {
                            //
                            useMepSizesAll.Add(d, meppSize);
                        }
                    }
                }

                //
                List<MEPSize> useMepSizes = new List<MEPSize>();

                //
                // 获取实际使用的
                if (useMepSizesAll.Count > 0)
                {
                    //
                    foreach (var pair in useMepSizesAll)
                    {
                        // SortedDictionary enumerates in ascending key order, so the list runs
                        // from the smallest to the largest nominal diameter.
                        useMepSizes.Add(pair.Value);
                    }
                }

                //
                return useMepSizes;
            }
            catch (Exception e)
            {
                // Logged and falls through to null, so a null result here means failure, while an
                // empty list means no segment sizes were found.
                DebugUtils.WriteLine(" GetMepSizes(PipeType pipeType)  ", e);
            }

            //
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pipeType"></param>
        /// <returns></returns>
        public static List<MEPSize> GetMepSizes__0000(PipeType pipeType)
        {
            // Scans every PipeSegment in the document instead of following the routing rules, and
            // builds two candidate size sets keyed by diameter rounded to 6 decimals. The schedule
            // set takes sizes from segments whose ScheduleTypeId equals the id of pipeType.Class
            // and resolves to a PipeScheduleType. The range set takes sizes inside the minimum and
            // maximum of the first Segments rule's first criterion. The schedule set is returned
            // when it is non-empty, otherwise the range set, otherwise an empty list, all in
            // ascending order.
            try
            {
                //
                Document doc = pipeType.Document;

                //
                string materialName = ElementInfoUtils.GetPipeTypeMaterial(pipeType).Name;

                //
                int scheduleTypeId = pipeType.Class.Id.IntegerValue;

                //
                RoutingPreferenceManager routingPreferenceManager =
                    pipeType.RoutingPreferenceManager;

                //
                double minSize = -1;
                // Both bounds start at -1 so that the range filter below stays off unless the
                // inner try reads two positive bounds.
                double maxSize = -1;
                // The inner try swallows any failure, such as no segment rules or a first
                // criterion that is not a PrimarySizeCriterion. The bounds then stay at -1, and
                // only the schedule match can supply sizes.
                try
                {
                    //
                    routingPreferenceManager.GetNumberOfRules(
                        RoutingPreferenceRuleGroupType.Segments);

                    //
                    RoutingPreferenceRule rule = routingPreferenceManager.GetRule(
                        RoutingPreferenceRuleGroupType.Segments, 0);

                    //
                    PrimarySizeCriterion criterion = rule.GetCriterion(0) as PrimarySizeCriterion;
                    // The bounds are rounded the same way as the diameters compared against them,
                    // so a size exactly at a bound passes the inclusive >= and <= test.
                    minSize = Math.Round(criterion.MinimumSize, 6);
                    maxSize = Math.Round(criterion.MaximumSize, 6);
                }
                catch
                {
                }

                //
                RoutingConditions conditions = new RoutingConditions(RoutingPreferenceErrorLevel.OnlyErrors);
                ElementId segmentId = routingPreferenceManager.GetMEPPartId(
                    RoutingPreferenceRuleGroupType.Segments, conditions);
                int segmentIdValue = segmentId.IntegerValue;

                //
                SortedDictionary<double, MEPSize> scheduleMepSizes = new SortedDictionary<double, MEPSize>();
                // The two sorted sets are kept apart because they are alternatives: the range set
                // is used only when the schedule set ends up empty.
                SortedDictionary<double, MEPSize> rangeMepSizes = new SortedDictionary<double, MEPSize>();

                //
                FilteredElementCollector collector = new FilteredElementCollector(pipeType.Document);
                // OfClass narrows the collector to PipeSegment elements, so the as-cast below only
                // guards against a null result.
                collector.OfClass(typeof(PipeSegment));
                List<PipeSegment> pipeSegments = collector.Cast<PipeSegment>().ToList();

                //
                foreach (Element element in collector)
                {
                    //
                    PipeSegment pipeSegment = element as PipeSegment;
                    if (null != pipeSegment)
                    {
                        //
                        ICollection<MEPSize> meppSizes = pipeSegment.GetSizes();

                        //
                        if (pipeSegment.ScheduleTypeId.IntegerValue == scheduleTypeId)
                        {
                            //
                            PipeScheduleType pipeScheduleType = CollectorUtils.GetElement(doc,
                                pipeSegment.ScheduleTypeId) as PipeScheduleType;
                            // A segment contributes to the schedule set only when its schedule
                            // type id also resolves to a PipeScheduleType element.
                            if (null != pipeScheduleType)
                            {
                                foreach (MEPSize meppSize in meppSizes)
                                {
                                    //
                                    double d = Math.Round(meppSize.NominalDiameter, 6);
                                    // As in GetMepSizes, a rounded diameter already present keeps
                                    // its first MEPSize.
                                    if (!scheduleMepSizes.ContainsKey(d))
                                    {
                                        scheduleMepSizes.Add(d, meppSize);
                                    }
                                }
                            }
                        }

                        //
                        if (minSize > 0 && maxSize > 0)
                        {
                            // This block runs for every segment in the document, not only the
                            // schedule-matched ones, so the range set can mix sizes from several
                            // segments.
                            foreach (MEPSize meppSize in meppSizes)
                            {
                                //
                                double d = Math.Round(meppSize.NominalDiameter, 6);
                                // Example: with minSize 0.05 and maxSize 0.5, a size of 0.041667
                                // is skipped, while 0.083333 is added unless that key is already
                                // present.
                                if (d >= minSize && d <= maxSize && !rangeMepSizes.ContainsKey(d))
                                {
                                    rangeMepSizes.Add(d, meppSize);
                                }
                            }
                        }
                    }
                }

                //
                List<MEPSize> useMepSizes = new List<MEPSize>();

                //
                if (scheduleMepSizes.Count > 0)
                {
                    // The schedule match takes priority; when it has any size, the range set is
                    // ignored entirely.
                    foreach (var pair in scheduleMepSizes)
                    {
                        useMepSizes.Add(pair.Value);
                    }
                }
                else if (rangeMepSizes.Count > 0)
                {
                    // Fallback used only when no segment matched the schedule type.
                    foreach (var pair in rangeMepSizes)
                    {
                        useMepSizes.Add(pair.Value);
                    }
                }

                //
                return useMepSizes;
            }
            catch (Exception e)
            {
                // An exception anywhere outside the inner try is logged and ends in null.
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return null;
        }

        #endregion

        #region 首选连接类型

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mepCurveType"></param>
        /// <returns></returns>
        public static JunctionType GetPreferredJunctionType(MEPCurveType mepCurveType)
        {
            // Maps the routing preference's preferred junction onto the JunctionType enum: Tap
            // gives Tap and Tee gives Tee. Any other value, or an exception while reading the
            // preference, falls through to the Tee default.
            try
            {
                switch (mepCurveType.RoutingPreferenceManager.PreferredJunctionType)
                {
                    case PreferredJunctionType.Tap:
                        return JunctionType.Tap;
                    case PreferredJunctionType.Tee:
                        return JunctionType.Tee;
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return JunctionType.Tee;
        }

        #endregion

        #region 水管流向是否统一了

        /// <summary>
        /// 水管流向是否统一了：不是B-0模式，不是C-0模式
        /// </summary>
        /// <param name="mepCurve"></param>
        /// <returns></returns>
        public static bool IsBidirectional(MEPCurve mepCurve)
        {
            // The flag starts true and is cleared at the first connector whose flow direction is
            // not Bidirectional, so the result is true only when every connector is bidirectional.
            // A curve with a null ConnectorManager or no connectors also gives true, and any
            // exception gives false.
            try
            {
                //
                bool isDirectional = true;

                //
                MEPCurve curve = mepCurve;
                ConnectorManager cm = curve.ConnectorManager;
                if (cm != null)
                {
                    //
                    foreach (Connector c in cm.Connectors)
                    {
                        // The first non-bidirectional connector decides the answer, so the loop
                        // stops there.
                        if (c.Direction != FlowDirectionType.Bidirectional)
                        {
                            isDirectional = false;
                            break;
                        }
                    }
                }

                //
                return isDirectional;
            }
            catch
            {
            }

            //
            return false;
        }

        #endregion

        #region 找到Transition 判断水管是否是圆形水管

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="isRound"></param>
        /// <returns></returns>
        public static Element GetTransition4RoundPipe(Pipe pipe, ref bool isRound)
        {
            // Checks that every connector of the pipe is round. If so, it asks the pipe type's
            // routing preferences for the Transitions part that matches the pipe's current
            // diameter and returns that element. isRound is reset to false first, so a non-round
            // connector, or an exception before the shape check ends, leaves it false. Once all
            // connectors pass, isRound stays true even when the later lookup fails and null is
            // returned.
            try
            {
                //
                isRound = false;

                //
                List<Connector> connectors = ConnectorUtils.GetConnectors(pipe);

                //
                foreach (Connector connector in connectors)
                {
                    //
                    if (connector.Shape != ConnectorProfileType.Round)
                    {
                        // One non-round connector is enough to reject the pipe, and no transition
                        // lookup is done.
                        isRound = false;
                        return null;
                    }
                }

                //
                isRound = true;

                // 
                PipeType pipeType = ElementInfoUtils.GetObjectTypeAsElementType(pipe) as PipeType;

                // 
                RoutingPreferenceManager manager = pipeType.RoutingPreferenceManager;

                //
                RoutingConditions conditions = new RoutingConditions(RoutingPreferenceErrorLevel.None);
                // The diameter is read in internal units, and the condition built from it lets the
                // manager pick the transition rule whose size criteria cover this value. The error
                // level is set to None when the conditions object is created.
                double d = NordeMex.ElementUtils.ParameterUtils.GetParameterValueAsDoubleNotNullable(
                    pipe, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);

                //
                conditions.AppendCondition(new RoutingCondition(d));

                //
                ElementId elementId = manager.GetMEPPartId(
                    RoutingPreferenceRuleGroupType.Transitions, conditions);

                //
                return CollectorUtils.GetElement(pipeType.Document, elementId);
            }
            catch (Exception e)
            {
                // Logged; the caller gets null, and isRound keeps whatever value it reached before
                // the failure.
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return null;
        }
        #endregion

        #region 检查连接管件是否是45度或者90度

        /// <summary>
        /// 检查连接管件是否是45度或者90度，并且和MEPCurve的Connector一致
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool CheckUnionConnectors(ref FamilyInstance familyInstance,
            MEPCurve mepCurve, ref List<Connector> connsFI)
        {
            // Returns true only when the curve has exactly two connectors, GetConnectorsCollinear2
            // yields exactly two connectors on the instance, those two have collinear BasisZ
            // directions within 0.001, and all four connectors share one profile shape. connsFI is
            // assigned before any test, so the caller gets the instance's connectors even when the
            // result is false. familyInstance is passed by ref but never reassigned.
            try
            {
                // 
                List<Connector> connsMepCurve = ConnectorUtils.GetConnectors(mepCurve);

                // 
                connsFI = ConnectorUtils.GetConnectorsCollinear2(familyInstance);

                // 
                if (2 != connsMepCurve.Count || 2 != connsFI.Count)
                {
                    // Any count other than two on either side rules out a straight two-ended
                    // match, so the method stops here.
                    return false;
                }

                // 
                bool isCollinear = NordeMex.Geometry.VectorUtils.IsCollinearVectors(
                    connsFI[0].CoordinateSystem.BasisZ,
                    connsFI[1].CoordinateSystem.BasisZ,
                    0.001);
                // IsCollinearVectors is given a tolerance of 0.001, so the two instance connectors
                // must face along one line, as they do in a straight-through fitting.
                if (!isCollinear)
                {
                    return false;
                }

                //
                ConnectorProfileType connectorProfileType =
                    connsMepCurve[0].Shape;

                // 
                if (connectorProfileType != connsMepCurve[1].Shape)
                {
                    // The curve's own two ends must already agree on shape before the instance is
                    // compared against them.
                    return false;
                }

                //
                foreach (Connector conn in connsFI)
                {
                    // Every instance connector must match the curve's shape, for example Round
                    // against Round; one mismatch fails the whole check.
                    if (conn.Shape != connectorProfileType)
                    {
                        return false;
                    }
                }

                //
                return true;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return false;
        }
        #endregion

        #endregion

        /// <summary>
        /// Moves the end of a curve-located element that coincides with point onto toPoint. toPoint
        /// must lie on the curve (within 0.001 of its projection) and be more than 0.001 from both
        /// ends. If point is the start, the new line is projection to end; if point is the end, it
        /// is start to projection; otherwise nothing changes and false is returned. Example: line
        /// (0,0,0)-(10,0,0), point (0,0,0), toPoint (4,0,0) gives (4,0,0)-(10,0,0), followed by a
        /// regeneration and true. Exceptions are swallowed silently and give false.
        /// </summary>
        public static bool ShortenElement(Element element,
            XYZ point, XYZ toPoint)
        {
            try
            {
                //
                Document doc = element.Document;

                //
                LocationCurve locationCurve = LocationUtils.GetLocationCurve(element);

                // 
                Curve curve = LocationUtils.GetLocationCurveCurve(element);

                // 
                XYZ p = CurveUtils.GetEndPoint(curve, 0);
                // p and p1 are the start and end; point is compared against them to decide which
                // end moves.
                XYZ p1 = CurveUtils.GetEndPoint(curve, 1);

                // p2为 p 距离 curve的projection 。
                XYZ p2 = ProjectionUtils.GetPointProjected(curve, toPoint);

                // 
                if (p2.DistanceTo(toPoint) < 0.001
                    && p2.DistanceTo(p) > 0.001
                    && p2.DistanceTo(p1) > 0.001)
                {
                    // 缩短
                    Line line = null;
                    // shorten the line , p 起点， p1 终点
                    if (p.DistanceTo(point) < 0.001)
                    {
                        // This repeats the distance test from the outer condition, so the line
                        // cannot collapse to zero length.
                        if (p2.DistanceTo(p1) > 0.001)
                        {
                            // 保存近一端， p 开始得点。
                            line = LineUtils.NewLineBound(p2, p1);
                        }
                    }
                    else
                    {
                        // point matched neither end when this test also fails, and line stays
                        // null, so the method returns false.
                        if (p1.DistanceTo(point) < 0.001)
                        {
                            // The start p is kept and the end side is cut back to the projected
                            // point.
                            if (p2.DistanceTo(p) > 0.001)
                            {
                                // 保存近一端， p 开始得点。
                                line = LineUtils.NewLineBound(p, p2);
                            }
                        }
                    }


                    // 

                    if (null != line)
                    {
                        //
                        locationCurve.Curve = line;

                        //
                        DocumentRefreshUtils.RegenerateDocument(doc);

                        // 
                        return true;
                    }

                    // 
                }
            }
            catch (Exception e)
            {
            }

            //
            return false;
        }


        /// <summary>
        /// 取得连接水管
        /// </summary>
        /// <param name="couplings"></param>
        /// <returns></returns>
        public static List<MEPCurve> GetPipesOnConnectorsOFMepInstanceEnds(
            FamilyInstance damper)
        {
            // Convenience overload: it gathers all the instance's connectors and hands them to the
            // overload below, which works only when there are exactly two.
            try
            {
                //
                List<Connector> connectors =
                    ConnectorUtils.GetConnectors(damper);
                // A wrong connector count gives an empty list from the callee; exceptions here
                // give null.
                return GetPipesOnConnectorsOFMepInstanceEnds(damper, connectors);
            }
            catch
            {
            }

            //
            return null;
        }
        /// <summary>
        /// 取得连接水管
        /// </summary>
        /// <param name="couplings"></param>
        /// <returns></returns>
        public static List<MEPCurve> GetPipesOnConnectorsOFMepInstanceEnds(
            FamilyInstance damper,
            List<Connector> connectors)
        {
            // For each of the instance's two connectors, finds the curve on that side. When the
            // single connected element is an MEPCurve, it is taken directly. When it is a
            // two-connector family instance, the method steps through it: it takes the connector
            // farthest from c's origin and collects the single MEPCurve attached there, leaving
            // out the starting instance by UniqueId. Sides with zero or several connected elements
            // add nothing, so the list can hold 0, 1 or 2 curves. Exceptions give null.
            try
            {
                //
                List<MEPCurve> pipes = new List<MEPCurve>();
                // Only instances with exactly two connectors are processed; anything else returns
                // an empty list.
                if (null != connectors && connectors.Count == 2)
                {
                    // Each connector is handled on its own, so one side can succeed while the
                    // other adds nothing.
                    foreach (Connector c in connectors)
                    {
                        //
                        List<Element> elements = ConnectorUtils.GetConnectedElements(
                            c, (BuiltInCategory?)null);

                        //
                        if (null != elements && elements.Count == 1)
                        {
                            //
                            if (elements[0] is MEPCurve)
                            {
                                //
                                pipes.Add(elements[0] as MEPCurve);
                            }
                            else
                            {
                                //
                                if (elements[0] is Autodesk.Revit.DB.FamilyInstance)
                                {
                                    //
                                    List<Connector> fittingConnectors =
                                        ConnectorUtils.GetConnectors(elements[0]);

                                    //
                                    if (null != fittingConnectors && fittingConnectors.Count == 2)
                                    {
                                        //
                                        Connector farConnector = ConnectorUtils.GetConnectorFarthest(
                                            fittingConnectors,
                                            c.Origin);

                                        //
                                        if (null != farConnector)
                                        {
                                            //
                                            List<Element> elems = ConnectorUtils.GetConnectedElements(
                                                farConnector,
                                                new HashSet<string>() { damper.UniqueId });

                                            //
                                            if (null != elems && elems.Count == 1
                                                && elems[0] is MEPCurve)
                                            {
                                                //
                                                pipes.Add(elems[0] as MEPCurve);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //
                return pipes;
            }
            catch
            {
            }

            //
            return null;
        }

        #region 给三根管子连接Tee

        /// <summary>
        /// Reorders the three pipes so that the collinear pair comes first and the branch last. It
        /// then looks for a point that all three share: first pipe1's start, then pipe1's end, each
        /// within 0.001 of an end of every pipe. At the first such point, it gathers the connectors
        /// there and calls PlumbingUtils.ConnectPipePlaceholdersAtTee. When no pair is collinear,
        /// the list stays empty and the count test fails. When no shared point exists, or on an
        /// exception, the result is false.
        /// </summary>
        public static bool ConnectPipePlaceholdersAtTee(
            Pipe pipe1, Pipe pipe2, Pipe pipe3)
        {
            try
            {
                //
                List<MEPCurve> mepCurves = new List<MEPCurve>();

                //
                if (LocationUtils.IsCollinearLocationCurveCurves(pipe1, pipe2))
                {
                    //
                    mepCurves.Add(pipe1);
                    // Pair first, branch third: this order is what GetConnectorsAtPoint receives.
                    mepCurves.Add(pipe2);
                    mepCurves.Add(pipe3);
                }
                else
                {
                    //
                    if (LocationUtils.IsCollinearLocationCurveCurves(pipe1, pipe3))
                    {
                        //
                        mepCurves.Add(pipe1);
                        // pipe1 and pipe3 form the run and pipe2 is the branch.
                        mepCurves.Add(pipe3);
                        mepCurves.Add(pipe2);
                    }
                    else
                    {
                        //
                        if (LocationUtils.IsCollinearLocationCurveCurves(pipe2, pipe3))
                        {
                            //
                            mepCurves.Add(pipe2);
                            // pipe2 and pipe3 form the run and pipe1 is the branch.
                            mepCurves.Add(pipe3);
                            mepCurves.Add(pipe1);
                        }
                    }
                }
                //

                //
                Element e = pipe1;
                Document doc = e.Document;
                // pipe1's location is cast to Line, and its start point is the first candidate
                // junction point.
                Line line = LocationUtils.GetLocationCurveCurve(e) as Line;
                XYZ xyz = CurveUtils.GetEndPoint(line, 0);

                // 
                var atStart = from item in mepCurves
                         let l1 = LocationUtils.GetLocationCurveCurve(item) as Line
                         let p10 = CurveUtils.GetEndPoint(l1, 0)
                         let p11 = CurveUtils.GetEndPoint(l1, 1)
                         let dist0 = xyz.DistanceTo(p10)
                         let dist1 = xyz.DistanceTo(p11)
                         let dist = dist0 <= dist1 ? dist0 : dist1
                         where dist < 0.001
                         select item;

                //
                if (atStart.Count() == 3)
                {
                    // 为何点的时候 connector not found at location
                    List<Connector> connectorList =
                        ConnectorUtils.GetConnectorsAtPoint(mepCurves, xyz);

                    // connectorList is indexed 0 to 2 in the order GetConnectorsAtPoint returns
                    // them. The Revit call creates the tee between the three placeholder
                    // connectors and returns its own success flag.
                    return Autodesk.Revit.DB.Plumbing.PlumbingUtils
                        .ConnectPipePlaceholdersAtTee(
                            doc,
                            connectorList[0],
                            connectorList[1],
                            connectorList[2]);
                }
                else
                {
                    // The end of pipe1 is tried only when the three pipes do not all meet at its
                    // start.
                    XYZ xyz1 = CurveUtils.GetEndPoint(line, 1);
                    // 
                    var atEnd = from item in mepCurves
                             let l1 = LocationUtils.GetLocationCurveCurve(item) as Line
                             let p20 = CurveUtils.GetEndPoint(l1, 0)
                             let p21 = CurveUtils.GetEndPoint(l1, 1)
                             let dist0 = xyz1.DistanceTo(p20)
                             let dist1 = xyz1.DistanceTo(p21)
                             let dist = dist0 <= dist1 ? dist0 : dist1
                             where dist < 0.001
                             select item;

                    //
                    if (atEnd.Count() == 3)
                    {
                        // 为何点的时候 connector not found at location
                        List<Connector> connectorList =
                            ConnectorUtils.GetConnectorsAtPoint(mepCurves, xyz1);

                        // Same call as above, using the connectors found at pipe1's end point.
                        return Autodesk.Revit.DB.Plumbing.PlumbingUtils
                            .ConnectPipePlaceholdersAtTee(
                                doc,
                                connectorList[0],
                                connectorList[1],
                                connectorList[2]);
                    }
                }
            }
            catch (Exception e)
            {
                // Logged; any failure, including too few connectors at the point, gives false.
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return false;
        }

        #endregion

        #region 给4根管子连接十字管件

        /// <summary>
        /// 给3根管子连接十字管件
        /// </summary>
        /// <param name="pipe1"></param>
        /// <param name="pipe2"></param>
        /// <param name="pipe3"></param>
        /// <returns></returns>
        public static bool ConnectPipePlaceholdersAtCross(
            Pipe pipe1,
            Pipe pipe2,
            Pipe pipe3)
        {
            // Puts the pipe that is not in the collinear pair first and the collinear pair after
            // it, then passes the three ids to PlumbingUtils.ConnectPipePlaceholdersAtCross. When
            // no pair is collinear, the list stays empty, indexing it throws, and the catch
            // returns false.
            try
            {
                //
                Document document = pipe1.Document;

                //
                List<MEPCurve> mepCurves = new List<MEPCurve>();

                //
                if (LocationUtils.IsCollinearLocationCurveCurves(pipe1, pipe2))
                {
                    // pipe1 and pipe2 are in line, so pipe3 goes first.
                    mepCurves.Add(pipe3);
                    mepCurves.Add(pipe1);
                    mepCurves.Add(pipe2);
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(pipe1, pipe3))
                {
                    // pipe1 and pipe3 are in line, so pipe2 goes first.
                    mepCurves.Add(pipe2);
                    mepCurves.Add(pipe1);
                    mepCurves.Add(pipe3);
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(pipe2, pipe3))
                {
                    // pipe2 and pipe3 are in line, so pipe1 goes first.
                    mepCurves.Add(pipe1);
                    mepCurves.Add(pipe2);
                    mepCurves.Add(pipe3);
                }

                // 
                bool b = Autodesk.Revit.DB.Plumbing.PlumbingUtils
                    .ConnectPipePlaceholdersAtCross(document,
                        mepCurves[0].Id,
                        mepCurves[1].Id,
                        mepCurves[2].Id);

                // 
                return b;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return false;
        }

        /// <summary>
        /// 给4根管子连接十字管件
        /// </summary>
        /// <param name="pipe1"></param>
        /// <param name="pipe2"></param>
        /// <param name="pipe3"></param>
        /// <param name="pipe4"></param>
        /// <returns></returns>
        public static bool ConnectPipePlaceholdersAtCross(
            Pipe pipe1,
            Pipe pipe2,
            Pipe pipe3,
            Pipe pipe4)
        {
            // Splits the four pipes into two pairs by finding the pipe that is collinear with
            // pipe1. The collinearity test also fills commonPoint, where the cross sits. The
            // connectors of each pair at commonPoint are passed to PlumbingUtils, first pair then
            // second. Only pairings with pipe1 are tried, so pipe1 must be part of one straight
            // run. When none matches, both lists stay empty and commonPoint stays null, and the
            // result depends on how the helpers treat that; any exception is logged and gives
            // false.
            try
            {
                // 开始点、结束点在一条直线上的为一组管件
                XYZ commonPoint = null;
                List<MEPCurve> mepCurves = new List<MEPCurve>();
                List<MEPCurve> mepCurves2 = new List<MEPCurve>();

                // 
                if (LocationUtils.IsCollinearLocationCurveCurves(pipe1, pipe2,
                    ref commonPoint))
                {
                    // The two pipes in line with each other make one pair, and the remaining two
                    // make the other.
                    mepCurves.Add(pipe1);
                    mepCurves.Add(pipe2);
                    mepCurves2.Add(pipe3);
                    mepCurves2.Add(pipe4);
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(pipe1,
                    pipe3, ref commonPoint))
                {
                    mepCurves.Add(pipe1);
                    mepCurves.Add(pipe3);
                    mepCurves2.Add(pipe2);
                    mepCurves2.Add(pipe4);
                }
                else if (LocationUtils.IsCollinearLocationCurveCurves(pipe1,
                    pipe4, ref commonPoint))
                {
                    mepCurves.Add(pipe1);
                    mepCurves.Add(pipe4);
                    mepCurves2.Add(pipe2);
                    mepCurves2.Add(pipe3);
                }

                // 拿到十字的 4个connector
                List<Connector> connectors =
                    ConnectorUtils.GetConnectorsAtPoint(mepCurves, commonPoint);
                // The second pair's connectors are taken at the same shared point, so all four
                // connectors meet at the cross centre.
                List<Connector> connectors2 =
                    ConnectorUtils.GetConnectorsAtPoint(mepCurves2, commonPoint);

                //
                Document document = pipe1.Document;

                //
                bool b = Autodesk.Revit.DB.Plumbing.PlumbingUtils
                    .ConnectPipePlaceholdersAtCross(document,
                        connectors[0],
                        connectors[1],
                        connectors2[0],
                        connectors2[1]);

                // 
                return b;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return false;
        }

        /// <summary>
        /// 给2根管子连接十字管件
        /// </summary>
        /// <param name="pipe1"></param>
        /// <param name="pipe2"></param>
        /// <returns></returns>
        public static bool ConnectPipePlaceholdersAtCross(
            Pipe pipe1,
            Pipe pipe2)
        {
            // Passes both ids straight to the Revit call, which decides how the two pipes form the
            // cross; any exception is logged and gives false.
            try
            {
                //
                Document document = pipe1.Document;

                // 
                bool b = Autodesk.Revit.DB.Plumbing.PlumbingUtils
                    .ConnectPipePlaceholdersAtCross(document,
                        pipe1.Id,
                        pipe2.Id);

                // 
                return b;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return false;
        }
        #endregion

        #region Pipe & Conduit 占位

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Pipe CreatePlaceHolder(Pipe p, XYZ p1, XYZ p2)
        {
            //
            ElementId typeId = p.PipeType.Id;
            // Creates a placeholder between p1 and p2 that takes p's system type, pipe type and
            // level, then copies p's diameter parameter onto it. There is no try block, so
            // failures such as a missing level or bad points reach the caller.
            ElementId levelId = NordeMex.ElementUtils.LevelUtils.GetLevel(p).Id;

            //
            Autodesk.Revit.DB.XYZ xyz = NordeMex.Geometry.CurveUtils.GetEndPoint(
                NordeMex.Geometry.LocationUtils.GetLocationCurveCurve(p), 0);

            //
            Pipe pipePlaceHolder = CreatePlaceHolder(p.Document,
                MepSystemUtils.GetSystemTypeId(p),
                typeId,
                levelId,
                p1,
                p2);
            //
            double diameter = NordeMex.ElementUtils.ParameterUtils.GetParameterValueAsDoubleNotNullable(p,
                BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);

            //
            NordeMex.ElementUtils.ParameterUtils.SetParameterValue(pipePlaceHolder,
                BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, diameter);

            //
            return pipePlaceHolder;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="document"></param>
        /// <param name="p"></param>
        /// <param name="levelId"></param>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        /// <returns></returns>
        public static Pipe CreatePlaceHolder(Document document, Pipe p,
            ElementId levelId, XYZ firstPoint, XYZ secondPoint)
        {
            //
            return CreatePlaceHolder(document,
                MepSystemUtils.GetSystemTypeId(p),
                p.PipeType.Id,
                levelId,
                firstPoint,
                secondPoint);
        }

        /// <summary>
        /// 创建管道占位符
        /// </summary>
        /// <param name="document"></param>
        /// <param name="systemTypeId"></param>
        /// <param name="pipeTypeId"></param>
        /// <param name="levelId"></param>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        /// <returns></returns>
        public static Pipe CreatePlaceHolder(Document document,
            ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId,
            XYZ firstPoint, XYZ secondPoint)
        {
            // All placeholder overloads end here, in a thin wrapper over Pipe.CreatePlaceholder
            // with the ids and points unchanged.
            return Pipe.CreatePlaceholder(document,
                systemTypeId,
                pipeTypeId,
                levelId,
                firstPoint,
                secondPoint);
        }

        #endregion

        #region 点击不同的管道

        /// <summary>
        /// 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="fiList"></param>
        /// <param name="pipeList"></param>
        public static void QualifyElement(Element element,
            ref List<FamilyInstance> fiList,
            ref List<Pipe> pipeList)
        {
            //
            Pipe p = element as Pipe;
            // A Pipe is never a FamilyInstance, so at most one of the two lists grows for a given
            // element, and other element types are ignored. Both lists must be non-null when
            // passed in.
            if (null != p)
            {
                pipeList.Add(p);
            }

            //
            FamilyInstance fastener = element as FamilyInstance;
            if (null != fastener)
            {
                fiList.Add(fastener);
            }
        }

        #endregion

        #region 找到Bidirectional的水管

        /// <summary>
        /// 
        /// </summary>
        /// <param name="document"></param>
        /// <param name="nearestConnector"></param>
        /// <returns></returns>
        public static Pipe GetBidirectionalPipe(Document document,
            ref Connector nearestConnector)
        {
            // Asks the user to pick one element limited to the pipe-curve category. If the pick is
            // cancelled, it returns null and leaves nearestConnector unchanged. Otherwise it
            // resolves the picked element as a Pipe and sets nearestConnector from the pick
            // reference through GetNearestConnector2ReferenceGlobalPoint. This method performs no
            // flow-direction test; the filter only limits the category.
            try
            {
                //
                Pipe pipe = null;

                //
                Reference reference = null;

                //
                bool isCancelled = false;

                //
                ISelectionFilter filter = new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(
                    new BuiltInCategory[] { BuiltInCategory.OST_PipeCurves },
                    false);

                // The prompt text is looked up from the localization resources by key, so the
                // wording depends on the active language.
                string message = Localization.GetString("message056");

                // isCancelled is filled by the prompt helper and checked before the reference is
                // used.
                reference = SelectionUtils.PromptUserToSelectInModelReference(
                    document,
                    ObjectType.Element,
                    filter,
                    message, ref isCancelled);

                //
                if (isCancelled)
                {
                    //
                    return null;
                }

                //
                if (null != reference)
                {
                    //
                    pipe = document.GetElement(reference) as Pipe;

                    // 
                    nearestConnector = ConnectorUtils.GetNearestConnector2ReferenceGlobalPoint(pipe, reference);
                }

                // 
                return pipe;
            }
            catch (Exception e)
            {
                // Logged; failure and cancellation both give null, so only nearestConnector can
                // tell them apart if the caller reset it.
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            //
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="document"></param>
        /// <param name="nearestConnector"></param>
        /// <returns></returns>
        public static Pipe GetPipe(Document document, ref Connector nearestConnector)
        {
            // Same pick flow as GetBidirectionalPipe. The difference is how the connector is
            // found: GetConnectorNearest is given the pipe and the pick's global point, instead of
            // using the reference-based helper.
            try
            {
                //
                Pipe pipe = null;

                //
                Reference reference = null;

                //
                bool isCancelled = false;

                //
                ISelectionFilter filter = new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(
                    new BuiltInCategory[] { BuiltInCategory.OST_PipeCurves },
                    false);

                // The same localized prompt key as in GetBidirectionalPipe.
                string message = Ac.Mui.Localization.GetString("message056");

                reference = SelectionUtils.PromptUserToSelectInModelReference(
                    document,
                    ObjectType.Element,
                    filter,
                    message, ref isCancelled);

                //
                if (isCancelled)
                {
                    //
                    return null;
                }

                //
                if (null != reference)
                {
                    //
                    pipe = document.GetElement(reference) as Pipe;
                }

                // 
                nearestConnector = ConnectorUtils.GetConnectorNearest(pipe, reference.GlobalPoint);

                // 
                return pipe;
            }
            catch (Exception e)
            {
                // Logged; nearestConnector may already have been changed before a late failure.
                DebugUtils.WriteLine(" GetPipe(Document document, ref Connector nearestConnector)  ", e);
            }

            //
            return null;
        }
        #endregion

        #region 00 Public   

        #region 2 Strech & split pipe

        /// <summary>
        /// 设置水管长度
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        public static void StrechPipe(Pipe pipe, XYZ startPoint, XYZ endPoint)
        {
            // Replaces the pipe's location with a new bound line from startPoint to endPoint. The
            // existing line is read only to require a straight location; a pipe whose location is
            // not a Line is left alone. No regeneration or connector handling happens here, and
            // points too close for a bound line cause an exception that is logged.
            try
            {
                // 
                if (null == pipe)
                {
                    // A null pipe is ignored without logging.
                    return;
                }

                // 
                Document doc = pipe.Document;

                // 
                Line line = LocationUtils.GetLocationCurveCurve(pipe) as Line;
                // Arc or non-curve locations return without change.
                if (null == line)
                {
                    return;
                }

                // 
                Line line1 = LineUtils.NewLineBound(startPoint, endPoint);

                // 
                LocationCurve locationCurve = LocationUtils.GetLocationCurve(pipe);
                // Assigning Curve rewrites the location in place, so both ends move at once.
                locationCurve.Curve = line1;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine("  StrechPipe(Pipe pipe, XYZ startPoint, XYZ endPoint)  ", e);
            }
        }

        /// <summary>
        /// 设置水管长度
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="point"></param>
        public static void StrechPipe(Pipe pipe, XYZ point)
        {
            // Moves whichever end of the pipe is nearer to point onto point and keeps the other
            // end. Example: line (0,0,0)-(10,0,0) with point (-2,0,0) gives 2 to the start and 12
            // to the end, so the start moves and the result is (-2,0,0)-(10,0,0). When point is
            // equally far from both ends, the end moves. point need not lie on the line, so the
            // pipe can change direction.
            try
            {
                // 
                if (null == pipe)
                {
                    return;
                }

                // 
                Document doc = pipe.Document;

                // 
                Line line = LocationUtils.GetLocationCurveCurve(pipe) as Line;
                // Only straight pipes are stretched; other location types return unchanged.
                if (null == line)
                {
                    return;
                }

                //
                XYZ xyz1 = CurveUtils.GetEndPoint(line, 0);
                // xyz1, declared just above, holds the start (index 0) and xyz0 holds the end
                // (index 1), so d1 below is the distance to the start and d0 the distance to the
                // end.
                XYZ xyz0 = CurveUtils.GetEndPoint(line, 1);

                // 
                double d1 = point.DistanceTo(xyz1);
                double d0 = point.DistanceTo(xyz0);

                // 
                Line line1 = null;
                LocationCurve locationCurve = LocationUtils.GetLocationCurve(pipe);
                // d0 > d1 means point is nearer the start, so the start is replaced and the end
                // xyz0 is kept.
                if (d0 > d1)
                {
                    // 
                    line1 = LineUtils.NewLineBound(point, xyz0);
                }
                else
                {
                    // 
                    line1 = LineUtils.NewLineBound(xyz1, point);
                }

                // Set without regeneration; callers that read geometry right after may need to
                // regenerate.
                locationCurve.Curve = line1;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" StrechPipe(Pipe pipe, XYZ point)  ", e);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Pipe SplitPipe(Pipe pipe, XYZ point)
        {
            // Splits a straight pipe in two at point. point must lie on the curve (within 0.001)
            // and be more than 0.001 from both ends. The original pipe is cut to start to
            // projection and regenerated. It is then copied by TransformationUtils.CopyElement,
            // offset by that first part's vector, and the copy's location is reset to projection
            // to end. Example: (0,0,0)-(10,0,0) split at (4,0,0) leaves the original at 0 to 4,
            // and the copy is placed 4 along, then set to 4 to 10. Returns the copy, or null when
            // the point is not inside the pipe, the location is not a Line, or anything fails.
            try
            {
                // 
                Pipe pipe1 = null;

                // 
                Document doc = pipe.Document;

                //
                Curve curve = LocationUtils.GetLocationCurveCurve(pipe);
                XYZ p0 = CurveUtils.GetEndPoint(curve, 0);
                XYZ p1 = CurveUtils.GetEndPoint(curve, 1);
                XYZ xyzProjected = ProjectionUtils.GetPointProjected(curve, point);
                // All three tests must pass: point on the curve, and clear of both ends by more
                // than 0.001, so neither part has zero length.
                if (xyzProjected.DistanceTo(point) < 0.001
                    && xyzProjected.DistanceTo(p0) > 0.001
                    && xyzProjected.DistanceTo(p1) > 0.001)
                {
                    //
                    Line line = LocationUtils.GetLocationCurveCurve(pipe) as Line;
                    LocationCurve locationCurve = LocationUtils.GetLocationCurve(pipe);
                    // An on-curve point on a non-line location leaves the pipe unchanged and
                    // returns null.
                    if (null != line)
                    {
                        // 设置这个四段长度
                        Line line1 = LineUtils.NewLineBound(p0, xyzProjected);

                        // 
                        locationCurve.Curve = line1;

                        // 
                        DocumentRefreshUtils.RegenerateWithRefreshActiveView(doc);

                        //
                        Line line2 = line1;

                        // 拷贝一个新的
                        XYZ move = CurveUtils.GetEndPoint(line2, 1) - CurveUtils.GetEndPoint(line2, 0);
                        // The offset equals the first part's vector; in the example above it is
                        // (4,0,0). The copy's location is overwritten next anyway.
                        pipe1 = TransformationUtils.CopyElement(
                        pipe, move) as Pipe;

                        //
                        if (null != pipe1)
                        {
                            // 
                            LocationCurve locationCurve1 = LocationUtils.GetLocationCurve(pipe1);

                            // 
                            Line line3 = LineUtils.NewLineBound(xyzProjected, p1);

                            // 设置这个四段长度
                            locationCurve1.Curve = line3;
                        }

                        // The second regeneration makes the copy's new location visible before the
                        // copy is returned.
                        DocumentRefreshUtils.RegenerateWithRefreshActiveView(doc);
                    }
                }

                // 
                return pipe1;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SplitPipe(Pipe pipe, XYZ point)  ", e);
            }

            //
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="point"></param>
        /// <param name="disconect"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static Pipe SplitPipe(Pipe pipe, XYZ point, bool disconect,
            ref List<XYZ> points)
        {
            // When disconect is true, the pipe's connections are broken first through
            // ConnectorUtils.DisconnectElement, and points is passed through to it by ref. The
            // split then follows. An exception from either step is logged and gives null.
            try
            {
                if (disconect)
                {
                    // Disconnect
                    ConnectorUtils.DisconnectElement(pipe,
                        ref points);
                }

                // The split runs whether or not the disconnect happened; SplitPipe logs and
                // handles its own failures.
                return SplitPipe(pipe, point);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SplitPipe(Pipe pipe, XYZ point, bool disconect, ref List<XYZ> points)  ", e);
            }

            //
            return null;
        }

        #endregion

        #region 3 new pipe

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pipeType"></param>
        /// <param name="point0"></param>
        /// <param name="point1"></param>
        /// <param name="diameter"></param>
        /// <returns></returns>
        public static Pipe NewPipe(PipeType pipeType, XYZ point0, XYZ point1, double diameter)
        {
            // Creates a pipe of pipeType between the two points and regenerates. It then sets the
            // diameter parameter to diameter, given in internal units. The regeneration comes
            // before the parameter write, so the new pipe is fully formed when its size changes.
            // Any failure is logged and gives null, even if the pipe was already created.
            try
            {
                //
                Document document = pipeType.Document;

                // 
                Pipe pipe = document.Create.NewPipe(
                    point0, point1, pipeType);

                // 
                DocumentRefreshUtils.RegenerateDocument(document);

                // 
                ParameterUtils.SetParameterValue(pipe,
                    BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, diameter);

                //
                return pipe;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" NewPipe(PipeType pipeType, XYZ point0, XYZ point1, double diameter)  ", e);
            }

            //
            return null;
        }

        #endregion

        #region 保温找到对应的水管

        /// <summary>
        /// 保温找到对应的水管
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MEPCurve GetMepCurveElement(InsulationLiningBase element)
        {
            // Resolves the element that an insulation or lining is hosted on and returns it only
            // if it is an MEPCurve (a pipe or duct, for example). Anything else, a missing host,
            // or an exception gives null.
            try
            {
                if (null != element.Document
                    && null != element.HostElementId)
                {
                    //
                    Element curve = CollectorUtils.GetElement(element.Document,
                        element.HostElementId);
                    // The type test filters out hosts that are not curves, such as fittings that
                    // carry insulation.
                    if (null != curve && curve is MEPCurve)
                    {
                        //
                        return curve as MEPCurve;
                    }
                }

                //
                return null;
            }
            catch
            {
                // 出错

                //
                return null;
            }
        }

        #endregion

        #region 连接水管和家管件

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="familyInstance"></param>
        public static void ConnectPipe(Pipe pipe,
            FamilyInstance familyInstance)
        {
            // Compares every connector of the family instance with every connector of the pipe,
            // and joins each pair whose origins lie within 0.001 by calling ConnectTo from the
            // pipe side. Each ConnectTo has its own try, so a failure on one pair does not stop
            // the rest. An instance without an MEPModel throws at the outer loop, which is logged.
            try
            {
                // 
                foreach (Connector conn in familyInstance.MEPModel.ConnectorManager.Connectors)
                {
                    if (null != conn)
                    {
                        // 
                        foreach (Connector conn1 in pipe.ConnectorManager.Connectors)
                        {
                            if (null != conn1)
                            {
                                // 
                                try
                                {
                                    // Only connectors that coincide are joined; nothing is moved
                                    // to make them meet.
                                    double dist = conn1.Origin.DistanceTo(conn.Origin);
                                    if (dist < 0.001)
                                    {
                                        conn1.ConnectTo(conn);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged; connections made before the failure remain.
                DebugUtils.WriteLine(" ConnectPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, FamilyInstance sprinkler)  ", e);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="familyInstance"></param>
        public static void ConnectPipeWithTransitionTest(Pipe pipe,
            FamilyInstance familyInstance,
            Document doc)
        {
            //
            if (null != pipe
                && null != familyInstance
                && null != doc)
            {
                // Runs only when all three arguments are non-null. It uses the same all-pairs
                // coincidence test as ConnectPipe, but instead of connecting directly it asks the
                // document to create a union fitting between the pipe connector and the instance
                // connector. A failure on one pair is swallowed and the loops continue.
                try
                {
                    // 
                    foreach (Connector conn in familyInstance.MEPModel.ConnectorManager.Connectors)
                    {
                        // 
                        foreach (Connector conn1 in pipe.ConnectorManager.Connectors)
                        {
                            if (null != conn1)
                            {
                                // 
                                try
                                {
                                    double dist = conn1.Origin.DistanceTo(conn.Origin);
                                    // Same 0.001 coincidence tolerance as the other connect
                                    // helpers.
                                    if (dist < 0.001)
                                    {
                                        // NewUnionFitting receives the pipe's connector first and
                                        // the instance's connector second.
                                        doc.Create.NewUnionFitting(conn1, conn);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugUtils.WriteLine(" ConnectPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, FamilyInstance sprinkler)  ", e);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="familyInstance"></param>
        /// <param name="pipeFirst"></param>
        public static void ConnectPipeWithTransition(Pipe pipe,
            FamilyInstance familyInstance,
            bool pipeFirst = true)
        {
            // For each coincident pair of instance and pipe connectors (within 0.001), compares
            // their radii. Equal radii, within 0.001, are joined directly; unequal radii get a
            // transition fitting created between the pipe connector and the instance connector.
            // Example: radii 0.0417 and 0.0625 differ by about 0.021, so a transition is created.
            // Each pair has its own try, so one failure does not stop the rest.
            try
            {
                // 
                foreach (Connector conn in familyInstance.MEPModel.ConnectorManager.Connectors)
                {
                    if (null != conn)
                    {
                        // 
                        foreach (Connector conn1 in pipe.ConnectorManager.Connectors)
                        {
                            if (null != conn1)
                            {
                                // 
                                try
                                {
                                    double dist = conn1.Origin.DistanceTo(conn.Origin);
                                    if (dist < 0.001)
                                    {
                                        //
                                        double r0 = ConnectorUtils.GetRadius(conn);
                                        // The radii are read through ConnectorUtils.GetRadius for
                                        // both connectors, so the comparison uses the same units
                                        // on both sides.
                                        double r1 = ConnectorUtils.GetRadius(conn1);
                                        if (Math.Abs(r0 - r1) < 0.001)
                                        {
                                            // pipeFirst only chooses which connector calls
                                            // ConnectTo; the same two connectors are joined either
                                            // way.
                                            if (pipeFirst)
                                            {
                                                conn1.ConnectTo(conn);
                                            }
                                            else
                                            {
                                                // The instance connector calls ConnectTo when
                                                // pipeFirst is false.
                                                conn.ConnectTo(conn1);
                                            }
                                        }
                                        else
                                        {
                                            //
                                            pipe.Document.Create.NewTransitionFitting(conn1, conn);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged; connections and fittings created before the failure remain in the
                // document.
                DebugUtils.WriteLine(" ConnectPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, FamilyInstance sprinkler)  ", e);
            }
        }

        #endregion

        #endregion
    }
}
