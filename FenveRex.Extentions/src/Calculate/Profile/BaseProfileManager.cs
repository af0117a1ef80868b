/*
 * Extracts a planar outline of a Revit wall, floor or other host object and offers helpers for
 * inspecting such outlines. The two profile methods open a SubTransaction, clear sweeps and
 * reveals from the host's type (CalculateProfile also deletes the inserts), regenerate, and read
 * the edge loop that CurveArrayUtils.GetLongestEdgeLoop picks from the interior side face or top
 * face. They then roll everything back so the model returns to its prior state. The collected
 * edges go through IsCurveArrayRectangleAndJoinSegments, which merges collinear neighbours. The
 * remaining helpers work on finished outlines: highest points, their centroid, average height and
 * endpoint-based curve equality.
 */
namespace FenveRex.Extentions.Calculate.Profile
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;

    using NordeMex.ElementUtils;
    using NordeMex.Geometry;


    /// <summary>
    /// Holds no state; all members are static, and most of them catch their own exceptions and
    /// return an empty or default value instead of throwing.
    /// </summary>
    public class BaseProfileManager
    {
        #region Metodos

        /// <summary>
        /// Returns the outline of hostObject as if it had no inserts, sweeps or reveals. If
        /// anything fails outside the inner rollback block, it returns an empty array, including
        /// when the SubTransaction cannot start.
        /// </summary>
        public static CurveArray CalculateProfile(HostObject hostObject)
        {
            CurveArray curvearr = new CurveArray();

            try
            {
                // With all four flags set, FindInserts collects rectangular openings, shadows,
                // embedded walls and shared embedded inserts, so none of them cuts the face read
                // below.
                IList<ElementId> elemIds = hostObject.FindInserts(true, true, true, true);

                // Second copy of the raw edges, used only for the join so that curvearr keeps the
                // unjoined edges when the join is skipped.
                CurveArray realCurves = new CurveArray();

                // The deletions and type edits below exist only to measure a clean face. Revit
                // allows a SubTransaction to start only inside an open Transaction, so the caller
                // must already have one.
                SubTransaction tr = new SubTransaction(hostObject.Document);
                tr.Start();

                try
                {
                    foreach (ElementId elemId in elemIds)
                    {
                        Element elem = CollectorUtils.GetElement(hostObject.Document, elemId);
                        // Deleting an insert removes the cut it made in the host, so the loop read
                        // below follows the uncut boundary.
                        DocumentUtils.DeleteElement(elem);
                    }

                    try
                    {
                        // Sweeps and reveals live on the type, which other hosts may share; the
                        // rollback below restores it for all of them. A failure here, such as a
                        // type that is not HostObjAttributes, is ignored, and the profile is then
                        // read with sweeps still present.
                        var hostObjAttr = ElementInfoUtils.GetObjectTypeAsElement(hostObject, null) as HostObjAttributes;
                        var compoundStruc = CompoundStructureLayerUtils.GetCompoundStructure(hostObjAttr);
                        compoundStruc.ClearWallSweeps(WallSweepType.Sweep);
                        compoundStruc.ClearWallSweeps(WallSweepType.Reveal);
                        hostObjAttr.SetCompoundStructure(compoundStruc);
                    }
                    catch
                    { }

                    // Regenerate so the faces queried next reflect the deletions and type change
                    // rather than the old geometry.
                    hostObject.Document.Regenerate();

                    IList<Reference> refVect = new List<Reference>();
                    if (hostObject is Wall)
                    {
                        // Walls use their interior side face; every other host uses its top face.
                        refVect = HostObjectUtils.GetSideFaces(hostObject, ShellLayerType.Interior);
                    }
                    else
                    {
                        refVect = HostObjectUtils.GetTopFaces(hostObject);
                    }

                    // Only the first reference is used. An empty list throws here and is caught
                    // below, which leaves both arrays empty.
                    var geo = hostObject.GetGeometryObjectFromReference(refVect[0]);

                    // Faces that are neither planar nor cylindrical add no curves, and the method
                    // then returns an empty array.
                    if (geo is PlanarFace)
                    {
                        PlanarFace face = geo as PlanarFace;
                        if (face.EdgeLoops != null && !face.EdgeLoops.IsEmpty)
                        {
                            // Only one loop of the face is kept, so any other loops on it
                            // contribute no curves.
                            EdgeArray edgeArr = CurveArrayUtils.GetLongestEdgeLoop(face.EdgeLoops);

                            foreach (Edge edge in edgeArr)
                            {
                                curvearr.Append(edge.AsCurve());
                                realCurves.Append(edge.AsCurve());
                            }
                        }
                    }
                    else if (geo is CylindricalFace)
                    {
                        CylindricalFace cylFace = geo as CylindricalFace;
                        if (cylFace.EdgeLoops != null && !cylFace.EdgeLoops.IsEmpty)
                        {
                            EdgeArray edgeArr = CurveArrayUtils.GetLongestEdgeLoop(cylFace.EdgeLoops);

                            foreach (Edge edge in edgeArr)
                            {
                                curvearr.Append(edge.AsCurve());
                                realCurves.Append(edge.AsCurve());
                            }
                        }
                    }

                    // Undo the deletions and the type edit; the curves already appended stay in
                    // both arrays.
                    if (tr.GetStatus() == TransactionStatus.Started)
                    {
                        tr.RollBack();
                    }

                    // Regenerate again so the restored inserts and sweeps show in the geometry
                    // seen by later callers.
                    hostObject.Document.Regenerate();

                }
                catch (Exception)
                {
                    // A failure after Start is rolled back as well, restoring the inserts. Any
                    // edges appended before the failure are still processed below.
                    tr.RollBack();
                    hostObject.Document.Regenerate();
                }

                CurveArray newArr = new CurveArray();
                // A successful join replaces the raw edges with four joined lines. Outlines that
                // contain a non-line edge are not joined and keep their raw edges.
                if (realCurves.Cast<Curve>().All(c => c is Line) && IsCurveArrayRectangleAndJoinSegments(hostObject.Document.Application, ref realCurves, out newArr))
                {
                    curvearr = newArr;
                }

                // Any non-empty join result replaces the raw edges, even when the join returned
                // false, for example when it produced three or five segments.
                if (newArr.Size > 0)
                {
                    curvearr = newArr;
                }
            }
            catch
            { }

            return curvearr;
        }

        /// <summary>
        /// Same steps as CalculateProfile except that inserts are not deleted, so any cuts they
        /// make in the face stay in the loop that is read.
        /// </summary>
        public static CurveArray CalculateProfileWithOpenings(HostObject hostObject)
        {
            CurveArray curvearr = new CurveArray();

            try
            {
                CurveArray realCurves = new CurveArray();

                SubTransaction tr = new SubTransaction(hostObject.Document);
                tr.Start();

                try
                {
                    try
                    {
                        var hostObjAttr = ElementInfoUtils.GetObjectTypeAsElement(hostObject, null) as HostObjAttributes;
                        var compoundStruc = CompoundStructureLayerUtils.GetCompoundStructure(hostObjAttr);
                        compoundStruc.ClearWallSweeps(WallSweepType.Sweep);
                        compoundStruc.ClearWallSweeps(WallSweepType.Reveal);
                        hostObjAttr.SetCompoundStructure(compoundStruc);
                    }
                    catch
                    { }

                    hostObject.Document.Regenerate();

                    IList<Reference> refVect = new List<Reference>();
                    if (hostObject is Wall)
                    {
                        refVect = HostObjectUtils.GetSideFaces(hostObject, ShellLayerType.Interior);
                    }
                    else
                    {
                        refVect = HostObjectUtils.GetTopFaces(hostObject);
                    }

                    var geo = hostObject.GetGeometryObjectFromReference(refVect[0]);

                    if (geo is PlanarFace)
                    {
                        PlanarFace face = geo as PlanarFace;
                        if (face.EdgeLoops != null && !face.EdgeLoops.IsEmpty)
                        {
                            EdgeArray edgeArr = CurveArrayUtils.GetLongestEdgeLoop(face.EdgeLoops);

                            foreach (Edge edge in edgeArr)
                            {
                                curvearr.Append(edge.AsCurve());
                                realCurves.Append(edge.AsCurve());
                            }
                        }
                    }
                    else if (geo is CylindricalFace)
                    {
                        CylindricalFace cylFace = geo as CylindricalFace;
                        if (cylFace.EdgeLoops != null && !cylFace.EdgeLoops.IsEmpty)
                        {
                            EdgeArray edgeArr = CurveArrayUtils.GetLongestEdgeLoop(cylFace.EdgeLoops);

                            foreach (Edge edge in edgeArr)
                            {
                                curvearr.Append(edge.AsCurve());
                                realCurves.Append(edge.AsCurve());
                            }
                        }
                    }

                    if (tr.GetStatus() == TransactionStatus.Started)
                    {
                        tr.RollBack();
                    }

                    hostObject.Document.Regenerate();

                }
                catch (Exception)
                {
                    tr.RollBack();
                    hostObject.Document.Regenerate();
                }

                CurveArray newArr = new CurveArray();
                // An outline notched by an insert joins into more than four segments, so the join
                // returns false. The check below still swaps in the joined segments.
                if (realCurves.Cast<Curve>().All(c => c is Line) && IsCurveArrayRectangleAndJoinSegments(hostObject.Document.Application, ref realCurves, out newArr))
                {
                    curvearr = newArr;
                }

                if (newArr.Size > 0)
                {
                    curvearr = newArr;
                }
            }
            catch
            { }

            return curvearr;
        }

        /// <summary>
        /// Merges consecutive collinear lines within each list returned by
        /// ProceedLinesData.GetLinesContinuos and reports whether exactly four segments result;
        /// rectangularCurveArr is filled even when the answer is false. Example: a rectangle whose
        /// bottom edge is split into two collinear pieces gives five lines; the two pieces merge,
        /// four segments remain, and the method returns true.
        /// </summary>
        public static bool IsCurveArrayRectangleAndJoinSegments(Application application, ref CurveArray posssibleCurveArray, out CurveArray rectangularCurveArr)
        {
            rectangularCurveArr = new CurveArray();

            if (posssibleCurveArray != null && posssibleCurveArray.Size > 2)
            {
                List<Line> straightlines = new List<Line>();
                foreach (var item in posssibleCurveArray)
                {
                    var cur = item as Curve;
                    // Non-line curves are skipped, so arcs never count toward the four.
                    if (cur != null && cur as Line != null)
                    {
                        var line = (Line)cur;
                        if (line != null)
                        {
                            straightlines.Add(line);
                        }
                    }
                }

                // Fewer than four lines cannot give four segments, so the output stays empty and
                // false is returned.
                if (straightlines.Count >= 4)
                {
                    ProceedLinesData pro = new ProceedLinesData(application, straightlines);
                    var lstCurves = pro.GetLinesContinuos();

                    foreach (var lstLines in lstCurves)
                    {
                        Curve c_ant = null;
                        foreach (var c in lstLines)
                        {
                            if (c_ant == null)
                            {
                                c_ant = c;
                            }
                            else
                            {
                                var p = CurveUtils.GetEndPoint(c, 0);
                                var p_ant = CurveUtils.GetEndPoint(c_ant, 1);

                                // Lines merge only when the previous end meets the current start
                                // and both direction vectors match within Revit's tolerance. A
                                // reversed collinear line is not merged, and neither is the last
                                // line of a list that meets the first.
                                if (p_ant.IsAlmostEqualTo(p))
                                {
                                    var vect = VectorUtils.GetVectorOfCurve(c);
                                    var vectAnt = VectorUtils.GetVectorOfCurve(c_ant);
                                    if (vect != null && vectAnt != null && vect.IsAlmostEqualTo(vectAnt))
                                    {
                                        // The merged line runs from the start of the accumulated
                                        // line to the end of the current one and becomes the new
                                        // previous line, so a run of three or more collinear
                                        // pieces collapses into one.
                                        c_ant = LineUtils.NewLine(CurveUtils.GetEndPoint(c_ant, 0), CurveUtils.GetEndPoint(c, 1), true);
                                    }
                                    else
                                    {
                                        rectangularCurveArr.Append(c_ant);
                                        c_ant = c;
                                    }
                                }
                                else
                                {
                                    rectangularCurveArr.Append(c_ant);
                                    c_ant = c;
                                }
                            }
                        }
                        // Flush the last accumulated line of each list, which no later line
                        // appended.
                        if (c_ant != null)
                            rectangularCurveArr.Append(c_ant);
                    }
                }
            }
            // The count covers all lists together, and no angles are checked. Any four segments
            // pass, including two lists of two segments each.
            if (rectangularCurveArr.Size == 4)
                return true;
            else return false;
        }

        /// <summary>
        /// Endpoints are compared in order, so a segment stored with reversed direction is not
        /// equal. Only endpoints are checked, so an arc and a line that share both ends count as
        /// equal.
        /// </summary>
        public static bool IsCurvesEqual(Curve curve, Curve curve_2)
        {
            var p0 = CurveUtils.GetEndPoint(curve, 0);
            var p0_2 = CurveUtils.GetEndPoint(curve_2, 0);
            var p1 = CurveUtils.GetEndPoint(curve, 1);
            var p1_2 = CurveUtils.GetEndPoint(curve_2, 1);

            if (p0.IsAlmostEqualTo(p0_2) && p1.IsAlmostEqualTo(p1_2))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Mean height of the two endpoints; for example, Z of 2 and 4 gives 3. The shape between
        /// the ends is ignored, and a null curve or a failure returns 0.0, which looks the same as
        /// a real zero.
        /// </summary>
        public static double AverageZOfCurve(Curve c)
        {
            try
            {
                if (c != null)
                {
                    return (CurveUtils.GetEndPoint(c, 0).Z + CurveUtils.GetEndPoint(c, 1).Z) / 2;
                }
            }
            catch
            { }
            return 0.0;
        }

        /// <summary>
        /// Returns the tessellated profile points that lie at the greatest Z, or an empty list for
        /// a null or empty profile.
        /// </summary>
        public static List<XYZ> GetMaxZProfilePoints(CurveArray profile)
        {
            var lst = new List<XYZ>();
            try
            {
                var maxZ = double.MinValue;
                var pointsAndFaces = new Dictionary<double, List<XYZ>>();

                if (profile != null)
                {
                    foreach (var item in profile)
                    {
                        var c = item as Curve;
                        if (c != null)
                        {
                            // A curve that fails to tessellate is skipped; points from earlier
                            // curves are kept.
                            try
                            {
                                foreach (var point in c.Tessellate())
                                {
                                    if (point != null)
                                    {
                                        if (point.Z > maxZ)
                                        {
                                            maxZ = point.Z;
                                            // A key is added only when Z is strictly above every
                                            // earlier height, so keys never repeat and Add cannot
                                            // hit a duplicate key.
                                            pointsAndFaces.Add(point.Z, new List<XYZ> { point });
                                        }
                                        else if (point.Z == maxZ)
                                        {
                                            // Heights are compared exactly, so a point a hair
                                            // below the maximum is dropped. Tessellate includes
                                            // curve endpoints, so a vertex shared by two curves is
                                            // added once per curve.
                                            pointsAndFaces[point.Z].Add(point);
                                        }
                                    }
                                }
                            }
                            catch
                            { }
                        }
                    }

                    if (pointsAndFaces.Count > 0)
                    {
                        // The last entry was added at the highest Z, because each new key exceeds
                        // all earlier ones.
                        return pointsAndFaces.Last().Value;
                    }
                }
            }
            catch
            { }
            return lst;
        }

        /// <summary>
        /// Works like GetMaxZProfilePoints, but each point is first mapped by the inverse of t.
        /// Height is therefore measured along t's Z axis, and the returned points are in t's
        /// coordinates, not model coordinates. A null t makes every curve fail and yields an empty
        /// list.
        /// </summary>
        public static List<XYZ> GetMaxZProfilePointsFloor(CurveArray profile, Transform t)
        {
            var lst = new List<XYZ>();
            try
            {
                var maxZ = double.MinValue;
                var pointsAndFaces = new Dictionary<double, List<XYZ>>();

                if (profile != null)
                {
                    foreach (var item in profile)
                    {
                        var c = item as Curve;
                        if (c != null)
                        {
                            try
                            {
                                foreach (var point in c.Tessellate())
                                {
                                    if (point != null)
                                    {
                                        var iPoint = t.Inverse.OfPoint(point);
                                        if (iPoint.Z > maxZ)
                                        {
                                            maxZ = iPoint.Z;
                                            pointsAndFaces.Add(iPoint.Z, new List<XYZ> { iPoint });
                                        }
                                        else if (iPoint.Z == maxZ)
                                        {
                                            pointsAndFaces[iPoint.Z].Add(iPoint);
                                        }
                                    }
                                }
                            }
                            catch
                            { }
                        }
                    }

                    if (pointsAndFaces.Count > 0)
                    {
                        return pointsAndFaces.Last().Value;
                    }
                }
            }
            catch
            { }
            return lst;
        }

        /// <summary>
        /// Centroid of the non-null points. For example, (0,0,0), (2,0,0) and (4,3,0) sum to
        /// (6,3,0), and dividing by 3 gives (2,1,0). A null, empty or all-null list returns null.
        /// </summary>
        public static XYZ GetMiddlePoint(List<XYZ> points)
        {
            XYZ newXYZ = null;
            try
            {
                XYZ sumXYZ = null;
                int count = 0;
                foreach (var xyz in points)
                {
                    if (xyz != null)
                    {
                        count += 1;
                        if (sumXYZ == null)
                        {
                            sumXYZ = xyz;
                        }
                        else
                        {
                            sumXYZ = sumXYZ + xyz;
                        }
                    }
                }
                if (sumXYZ != null)
                {
                    return sumXYZ / count;
                }
            }
            catch
            { }
            return newXYZ;
        }

        /// <summary>
        /// True when any curve in curves matches c by ordered endpoints; a null list is caught and
        /// reported as false.
        /// </summary>
        public static bool IsCurvesEqual(Curve c, List<Curve> curves)
        {
            try
            {
                foreach (var cur in curves)
                {
                    if (IsCurvesEqual(c, cur))
                    {
                        return true;
                    }
                }
            }
            catch
            { }
            return false;
        }

        #endregion Metodos
    }
}
