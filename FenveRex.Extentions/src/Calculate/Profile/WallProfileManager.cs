/*
 * Reads the outline of a wall's exterior side face as a set of curves and sorts outline curves
 * into top, bottom and side groups. The profile builders start a SubTransaction on the wall's
 * document, optionally delete the wall's inserts, clear sweeps and reveals from the wall type, and
 * regenerate. They then copy the edges of the first exterior side face, roll back and regenerate
 * again, so the document ends as it began while the copied curves are kept. A SubTransaction can
 * only run inside an open Transaction, so callers of the profile builders must already have one
 * started. Outlines made only of lines go through IsCurveArrayRectangleAndJoinSegments to merge
 * collinear neighbours, and the classifiers split an outline by height relative to the location
 * curve's start, by contact with a line laid along the location curve, or by the two curves
 * reaching farthest along it. Most methods catch their own exceptions and return an empty or
 * partly filled result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Autodesk.Revit;
using Autodesk.Revit.DB;

using NordeMex.GlobalConstants;
using NordeMex.Geometry;
using NordeMex.ElementUtils;
using NordeMex.ElementExtentions;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;

namespace FenveRex.Extentions.Calculate.Profile
{
    /// <summary>
    /// Holds no state; each method works only from its arguments and the wall's document.
    /// </summary>
    public static class WallProfileManager
    {
        /// <summary>
        /// Outline with doors, windows and other inserts removed first, so it is the face's
        /// boundary as if the wall had no inserts; empty when reading fails before any edge is
        /// copied.
        /// </summary>
        public static CurveArray GetProfile(Wall wall)
        {
            return CalculateProfile(wall);
        }

        /// <summary>
        /// Keeps the inserts, so an opening that reaches the wall's edge, such as a door at its
        /// base, changes the shape of the chosen loop.
        /// </summary>
        public static CurveArray GetProfileWithOpenings(Wall wall)
        {
            return CalculateProfileWithOpenings(wall);
        }

        /// <summary>
        /// Work order: delete inserts, strip sweeps and reveals, regenerate, read the face, roll
        /// back, then try to merge collinear segments.
        /// </summary>
        private static CurveArray CalculateProfile(Wall wall)
        {
            // Receives the raw edge curves; it is replaced below whenever the join step produces
            // any curves.
            CurveArray outputC = new CurveArray();

            try
            {
                //Get openings(doors or windows) in the wall. 
                //They can interfere with CompoundStructureLayerindex if openings are not deleted
                IList<ElementId> lstOfOpenIds = wall.FindInserts(true, true, true, true);

                // Second copy of the same edges, fed to the join step, which takes it by ref.
                CurveArray crvArr = new CurveArray();

                //Temporary changes to the Doc
                Autodesk.Revit.DB.SubTransaction st_a = new SubTransaction(wall.Document);
                // Start throws when no Transaction is open; that lands in the outer catch and an
                // empty array is returned.
                st_a.Start();

                // Any failure after Start comes to the catch below, which rolls back so the
                // deleted inserts and the altered wall type are restored.
                try
                {
                    //I am deleting the openings. This will help me find target boundary curve
                    foreach (ElementId openId in lstOfOpenIds)
                    {
                        // The ids were gathered before the SubTransaction started, and deleting an
                        // element does not change the list being walked.
                        Element elemToDelete = NordeMex.ElementUtils.CollectorUtils.GetElement(wall.Document, openId);
                        NordeMex.ElementUtils.DocumentUtils.DeleteElement(elemToDelete);
                    }

                    //Second, clear sweeps and reveals of the wall type
                    try
                    {
                        // The structure is edited and written back with SetCompoundStructure; the
                        // change is made on the wall type, so it reaches every wall of that type
                        // until the rollback.
                        CompoundStructure newCs = wall.WallType.GetCompoundStructure();
                        newCs.ClearWallSweeps(WallSweepType.Sweep);
                        newCs.ClearWallSweeps(WallSweepType.Reveal);
                        // If any call here throws, for example when the type has no compound
                        // structure to edit, the sweeps are left in place and the face is read as
                        // it is.
                        wall.WallType.SetCompoundStructure(newCs);
                    }
                    catch { }

                    //Regenerating the doc
                    wall.Document.Regenerate();

                    //I will use this to get the curvearray from wall external cobe face
                    Element wall_el = NordeMex.ElementUtils.CollectorUtils.GetElement(wall.Document, wall.Id);
                    // The wall is looked up again by id after regeneration. Only the first
                    // reference is used, and an empty list makes the indexing below throw, which
                    // goes to the rollback catch with outputC still empty.
                    IList<Reference> lstRefToTheFaces = HostObjectUtils.GetSideFaces(wall_el as Autodesk.Revit.DB.Wall, ShellLayerType.Exterior);


                    //Get the external face
                    GeometryObject lastLayerFace = wall.GetGeometryObjectFromReference(lstRefToTheFaces[0]);

                    //the external face is PlanarFace
                    if (lastLayerFace is PlanarFace)
                    {
                        // A face's EdgeLoops hold its outer boundary and any hole loops; only the
                        // loop picked by CurveArrayUtils.GetLongestEdgeLoop is kept.
                        PlanarFace face = lastLayerFace as PlanarFace;
                        if (face.EdgeLoops != null && !face.EdgeLoops.IsEmpty)
                        {
                            // Edges are appended in the order the loop yields them.
                            EdgeArray loop = CurveArrayUtils.GetLongestEdgeLoop(face.EdgeLoops);

                            foreach (Edge e in loop)
                            {
                                outputC.Append(e.AsCurve());//universal profile
                                crvArr.Append(e.AsCurve());//wanted profile
                            }
                        }
                    }
                    //the external face is CylindricalFace
                    if (lastLayerFace is CylindricalFace)
                    {
                        // A curved wall gives a cylindrical face; when its edges include arcs, the
                        // all-lines test below fails and the raw edges are returned unchanged.
                        CylindricalFace face = lastLayerFace as CylindricalFace;
                        //can be null
                        if (face.EdgeLoops != null && !face.EdgeLoops.IsEmpty)
                        {
                            EdgeArray loop = CurveArrayUtils.GetLongestEdgeLoop(face.EdgeLoops);

                            foreach (Edge e in loop)
                            {
                                outputC.Append(e.AsCurve());//universal profile
                                crvArr.Append(e.AsCurve());//wanted profile
                            }
                        }
                    }

                    //Rollback of changes in Document
                    if (st_a.GetStatus() == TransactionStatus.Started)
                    {
                        // Rolling back undoes the insert deletion and the wall type change; the
                        // curves already copied into the two arrays are kept.
                        st_a.RollBack();
                    }

                    // Regenerates so the model geometry again reflects the restored inserts and
                    // sweeps.
                    wall.Document.Regenerate();
                }
                catch (Exception)
                {
                    // On this path outputC keeps whatever edges were appended before the failure,
                    // and the join step below still runs on crvArr.
                    st_a.RollBack();
                    wall.Document.Regenerate();
                }

                // Stays empty unless the join helper is called and fills it.
                CurveArray correctCurveArr = new CurveArray();

                //IsCurveArrayRectangle
                if (crvArr.Cast<Curve>().All(c => c is Line) && IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref crvArr, out correctCurveArr))
                    outputC = correctCurveArr;

                // Any non-empty join result replaces the raw edges, even when the helper returned
                // false. Example: six lines with two collinear pairs join into four and return
                // true; a five-sided outline with one split edge joins into five lines and returns
                // false, yet those five still become the result. With fewer than four lines the
                // helper's output stays empty and the raw edges are kept.
                if (correctCurveArr.Size > 0)
                {
                    outputC = correctCurveArr;
                }
            }
            catch { }

            // Empty when the SubTransaction could not start or no face edges were read.
            return outputC;
        }

        /// <summary>
        /// Same sequence as CalculateProfile except the inserts stay in the wall, so openings have
        /// already cut the face when its loop is chosen.
        /// </summary>
        private static CurveArray CalculateProfileWithOpenings(Wall wall)
        {
            CurveArray outputC = new CurveArray();

            try
            {
                CurveArray crvArr = new CurveArray();

                //Temporary changes to the Doc
                Autodesk.Revit.DB.SubTransaction st_a = new SubTransaction(wall.Document);
                // Needs an open Transaction, as in CalculateProfile; without one the outer catch
                // returns an empty array.
                st_a.Start();

                try
                {
                    //Clear sweeps and reveals of the wall type
                    try
                    {
                        // With inserts kept, the wall type's sweeps and reveals are the only thing
                        // changed inside this SubTransaction.
                        CompoundStructure newCs = wall.WallType.GetCompoundStructure();
                        newCs.ClearWallSweeps(WallSweepType.Sweep);
                        newCs.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(newCs);
                    }
                    catch { }

                    //Regenerating the doc
                    wall.Document.Regenerate();

                    //I will use this to get the curvearray from wall external cobe face
                    Element wall_el = NordeMex.ElementUtils.CollectorUtils.GetElement(wall.Document, wall.Id);
                    IList<Reference> lstRefToTheFaces = HostObjectUtils.GetSideFaces(wall_el as Autodesk.Revit.DB.Wall, ShellLayerType.Exterior);


                    //Get the external face
                    GeometryObject lastLayerFace = wall.GetGeometryObjectFromReference(lstRefToTheFaces[0]);

                    //the external face is PlanarFace
                    if (lastLayerFace is PlanarFace)
                    {
                        PlanarFace face = lastLayerFace as PlanarFace;
                        if (face.EdgeLoops != null && !face.EdgeLoops.IsEmpty)
                        {
                            // Where an opening reaches the face's edge, the chosen loop follows
                            // the notch it makes.
                            EdgeArray loop = CurveArrayUtils.GetLongestEdgeLoop(face.EdgeLoops);

                            foreach (Edge e in loop)
                            {
                                outputC.Append(e.AsCurve());//universal profile
                                crvArr.Append(e.AsCurve());//wanted profile
                            }
                        }
                    }
                    //the external face is CylindricalFace
                    if (lastLayerFace is CylindricalFace)
                    {
                        CylindricalFace face = lastLayerFace as CylindricalFace;
                        //can be null
                        if (face.EdgeLoops != null && !face.EdgeLoops.IsEmpty)
                        {
                            EdgeArray loop = CurveArrayUtils.GetLongestEdgeLoop(face.EdgeLoops);

                            foreach (Edge e in loop)
                            {
                                outputC.Append(e.AsCurve());//universal profile
                                crvArr.Append(e.AsCurve());//wanted profile
                            }
                        }
                    }

                    //Rollback of changes in Document
                    if (st_a.GetStatus() == TransactionStatus.Started)
                    {
                        // Rollback restores the wall type's sweeps and reveals.
                        st_a.RollBack();
                    }

                    wall.Document.Regenerate();
                }
                catch (Exception)
                {
                    st_a.RollBack();
                    wall.Document.Regenerate();
                }

                CurveArray correctCurveArr = new CurveArray();

                //IsCurveArrayRectangle
                if (crvArr.Cast<Curve>().All(c => c is Line) && IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref crvArr, out correctCurveArr))
                    outputC = correctCurveArr;

                // Same replacement rule as in CalculateProfile: any non-empty join result wins
                // over the raw edges.
                if (correctCurveArr.Size > 0)
                {
                    outputC = correctCurveArr;
                }
            }
            catch { }

            return outputC;
        }

        /// <summary>
        /// Deletes inserts like CalculateProfile, but copies every edge loop of the face rather
        /// than just one.
        /// </summary>
        public static CurveArray CalculateProfileWithOpeningsWallSplit(Wall wall)
        {
            CurveArray outputC = new CurveArray();

            try
            {
                //Get openings(doors or windows) in the wall. 
                //They can interfere with CompoundStructureLayerindex if openings are not deleted
                IList<ElementId> lstOfOpenIds = wall.FindInserts(true, true, true, true);

                CurveArray crvArr = new CurveArray();

                //Temporary changes to the Doc
                Autodesk.Revit.DB.SubTransaction st_a = new SubTransaction(wall.Document);
                st_a.Start();

                try
                {
                    //I am deleting the openings. This will help me find target boundary curve
                    foreach (ElementId openId in lstOfOpenIds)
                    {
                        Element elemToDelete = NordeMex.ElementUtils.CollectorUtils.GetElement(wall.Document, openId);
                        NordeMex.ElementUtils.DocumentUtils.DeleteElement(elemToDelete);
                    }

                    //Second, clear sweeps and reveals of the wall type
                    try
                    {
                        CompoundStructure newCs = wall.WallType.GetCompoundStructure();
                        newCs.ClearWallSweeps(WallSweepType.Sweep);
                        newCs.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(newCs);
                    }
                    catch { }

                    //Regenerating the doc
                    wall.Document.Regenerate();

                    //I will use this to get the curvearray from wall external cobe face
                    Element wall_el = NordeMex.ElementUtils.CollectorUtils.GetElement(wall.Document, wall.Id);
                    IList<Reference> lstRefToTheFaces = HostObjectUtils.GetSideFaces(wall_el as Autodesk.Revit.DB.Wall, ShellLayerType.Exterior);


                    //Get the external face
                    GeometryObject lastLayerFace = wall.GetGeometryObjectFromReference(lstRefToTheFaces[0]);

                    //the external face is PlanarFace
                    if (lastLayerFace is PlanarFace)
                    {
                        PlanarFace face = lastLayerFace as PlanarFace;
                        if (face.EdgeLoops != null && !face.EdgeLoops.IsEmpty)
                        {
                            // Loops are appended one after another into a single flat array, so a
                            // face with several loops yields several closed chains back to back,
                            // not one outline.
                            foreach (EdgeArray loop in face.EdgeLoops)
                            {
                                foreach (Edge e in loop)
                                {
                                    outputC.Append(e.AsCurve());
                                    crvArr.Append(e.AsCurve());
                                }
                            }
                        }
                    }
                    //the external face is CylindricalFace
                    if (lastLayerFace is CylindricalFace)
                    {
                        // Same flattening of all loops for a cylindrical face.
                        CylindricalFace face = lastLayerFace as CylindricalFace;
                        //can be null
                        if (face.EdgeLoops != null && !face.EdgeLoops.IsEmpty)
                        {
                            foreach (EdgeArray loop in face.EdgeLoops)
                            {
                                foreach (Edge e in loop)
                                {
                                    outputC.Append(e.AsCurve());
                                    crvArr.Append(e.AsCurve());
                                }
                            }
                        }
                    }

                    //Rollback of changes in Document
                    if (st_a.GetStatus() == TransactionStatus.Started)
                    {
                        st_a.RollBack();
                    }

                    wall.Document.Regenerate();
                }
                catch (Exception)
                {
                    st_a.RollBack();
                    wall.Document.Regenerate();
                }

                CurveArray correctCurveArr = new CurveArray();

                //IsCurveArrayRectangle
                if (crvArr.Cast<Curve>().All(c => c is Line) && IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref crvArr, out correctCurveArr))
                    outputC = correctCurveArr;

                // With several loops the join helper receives all their lines together; any
                // non-empty output it produces still replaces the raw edges.
                if (correctCurveArr.Size > 0)
                {
                    outputC = correctCurveArr;
                }
            }
            catch { }

            return outputC;
        }

        /// <summary>
        /// Keeps the curves that start at or above the location curve's start height and have no
        /// contact with a line laid along the location curve in the face plane. Example: location
        /// start at Z 0 and a 4 by 3 rectangular outline: the bottom edge lies on that line and is
        /// dropped, while the top edge at Z 3 never meets it and is kept.
        /// </summary>
        public static List<Curve> GetTopCurves(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane)
        {
            List<Curve> topCurves = new List<Curve>();

            try
            {
                // The location start is projected onto lcFacePlane and an unbound line is run
                // through it along the location curve's direction, so the test line lies in the
                // face plane.
                Line bottomLine = LineUtils.NewLineUnbound(ProjectionUtils.PointProjectionOnPlane(
                    lcFacePlane.Normal,
                    lcFacePlane.Origin,
                    CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0)),
                     VectorUtils.GetVectorOfCurve(LocationUtils.GetLocationCurveCurve(wall)));

                // The height threshold is taken from the location curve's start point.
                double wallLevelZVal = CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0).Z;

                foreach (Curve c in profile)
                {
                    // Only each curve's start point is tested, so direction matters: a side
                    // running from Z -1 up to 3 fails the height test, while the same side running
                    // from 3 down to -1 passes it.
                    if ((CurveUtils.GetEndPoint(c, 0).Z >= wallLevelZVal) &&
                        !IntersectionUtils.IsCurvesIntersectingInAnyWay(c, bottomLine))

                        topCurves.Add(c);
                }
            }
            catch { }

            // Empty, or holding the curves accepted so far, if any step throws.
            return topCurves;
        }

        /// <summary>
        /// Same top test as GetTopCurves, but every curve that fails it goes into
        /// profileWithoutTopCurves, so the two outputs split the input between them.
        /// </summary>
        public static List<Curve> GetTopCurvesReturnWhatsLeftOfProfile(Document doc,
            CurveArray profile,
            Wall wall,
            Plane lcFacePlane,
            out CurveArray profileWithoutTopCurves)
        {
            List<Curve> topCurves = new List<Curve>();
            profileWithoutTopCurves = new CurveArray();

            try
            {
                Line bottomLine = LineUtils.NewLineUnbound(ProjectionUtils.PointProjectionOnPlane(
                    lcFacePlane.Normal,
                    lcFacePlane.Origin,
                    CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0)),
                     VectorUtils.GetVectorOfCurve(LocationUtils.GetLocationCurveCurve(wall)));

                double wallLevelZVal = CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0).Z;

                foreach (Curve c in profile)
                {
                    if (CurveUtils.GetEndPoint(c, 0).Z >= wallLevelZVal)
                    {
                        if (!IntersectionUtils.IsCurvesIntersectingInAnyWay(c, bottomLine))
                            topCurves.Add(c);
                        else
                            profileWithoutTopCurves.Append(c);
                    }
                    else
                        profileWithoutTopCurves.Append(c);
                }
            }
            catch { }

            // If a step throws, both outputs hold only the curves handled before the failure.
            return topCurves;
        }

        /// <summary>
        /// Picks the two profile curves whose midpoints, projected onto the location line, lie
        /// farthest from its middle: one along the line's direction and one against it. The loop is
        /// split at those two curves. The group with the higher average Z is returned as the top,
        /// and the other group is given back as the bottom. The two picked curves are the side
        /// curves.
        /// </summary>
        public static List<Curve> GetProfileSides(Document doc,
            CurveArray profile,
            Wall wall,
            Plane lcFacePlane,
            out List<Curve> profileBottomCurves,
            out CurveArray profileSideCurves,
            XYZ leftDir)
        {
            // Returned only when an exception stops the work below, so a failure yields an empty
            // list.
            List<Curve> topCurves = new List<Curve>();
            profileBottomCurves = new List<Curve>();
            profileSideCurves = new CurveArray();

            // Copy of the profile in its original order, used to find the two side curves by index
            // and to walk the loop between them.
            List<Curve> mayItBeTwoWalls = new List<Curve>();
            try
            {
                XYZ dirAlongTheInsideFace = VectorUtils.GetVectorOfCurve(LocationUtils.GetLocationCurveCurve(wall));

                // Unlike the top-curve methods, this reference line passes through the location
                // start itself, not a point projected onto lcFacePlane.
                Line bottomLine = LineUtils.NewLineUnbound(CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0),
                                                                        dirAlongTheInsideFace);

                // Distances along the reference line are measured from this midpoint.
                XYZ middlePointOfLocationLine = CurveUtils.GetMiddlePointOfCurve(LocationUtils.GetLocationCurveCurve(wall));

                Curve leftSide = null;//this side is left within the shell layer
                Curve rightSide = null;
                //the bigger distance away from middle point

                double maxMaxLeft = double.MinValue;
                // Starting at double.MinValue and comparing with >= means the first curve on each
                // side is always taken, and a later curve at an equal distance replaces an earlier
                // one.
                double maxMaxRight = double.MinValue;

                try
                {
                    foreach (Curve c in profile)
                    {
                        mayItBeTwoWalls.Add(c);

                        XYZ middlePointOfProfile = CurveUtils.GetMiddlePointOfCurve(c);

                        // A curve whose projection comes back null is still kept in
                        // mayItBeTwoWalls but can never be chosen as a side.
                        XYZ middlePointProjected = ProjectionUtils.GetPointProjected(bottomLine, middlePointOfProfile);

                        if (middlePointProjected != null)
                        {
                            XYZ vector_a = VectorUtils.GetVector(middlePointOfLocationLine, middlePointProjected);

                            // Only an offset vector that matches bottomLine.Direction counts as
                            // left; every other one, including a zero offset at the midpoint
                            // itself, is scored on the right.
                            if (vector_a.IsAlmostEqualTo(bottomLine.Direction))
                            {
                                if (middlePointOfLocationLine.DistanceTo(middlePointProjected) >= maxMaxLeft)
                                {
                                    maxMaxLeft = middlePointOfLocationLine.DistanceTo(middlePointProjected);
                                    leftSide = c;
                                }
                            }
                            else
                            {
                                if (middlePointOfLocationLine.DistanceTo(middlePointProjected) >= maxMaxRight)
                                {
                                    maxMaxRight = middlePointOfLocationLine.DistanceTo(middlePointProjected);
                                    rightSide = c;
                                }
                            }
                        }
                    }

                    // FindIndex yields -1 when no curve matches; IsCurvesEqual needs both
                    // endpoints in the same order.
                    int indexEdA = mayItBeTwoWalls.FindIndex(x => IsCurvesEqual(x, leftSide));
                    int indexEdB = mayItBeTwoWalls.FindIndex(x => IsCurvesEqual(x, rightSide));

                    List<Curve> profileSideCurvesTmp = new List<Curve>();

                    // The split is skipped only when both sides sit at index 0; the two lists then
                    // stay empty and both averages come out as 0.
                    if ((indexEdA != 0) || (indexEdB != 0))
                    {
                        // Curves strictly between the two side indexes form one group, and the
                        // rest of the loop, wrapping past the end, forms the other. Example with
                        // six curves, left at 0 and right at 3: curves 1 and 2 go to
                        // profileBottomCurves and curves 4 and 5 to profileSideCurvesTmp; with
                        // left at 3 and right at 0 the lists are the other way round, which the
                        // height comparison below settles.
                        for (int i = 0; i < mayItBeTwoWalls.Count; i++)
                        {
                            if (i != indexEdA &&
                                i != indexEdB)
                            {
                                if (indexEdB > indexEdA)
                                {
                                    if (i > indexEdB ||
                                        i < indexEdA)
                                    {
                                        profileSideCurvesTmp.Add(mayItBeTwoWalls[i]);
                                    }
                                    else
                                    {
                                        // Inside this branch the condition always holds, so every
                                        // curve between the two sides goes to the bottom list.
                                        if (i > indexEdA ||
                                          i < indexEdB)
                                        {
                                            profileBottomCurves.Add(mayItBeTwoWalls[i]);
                                        }
                                    }
                                }
                                else
                                {
                                    if (i > indexEdA ||
                                        i < indexEdB)
                                    {
                                        profileBottomCurves.Add(mayItBeTwoWalls[i]);
                                    }
                                    else
                                    {
                                        // Likewise always true here, so curves between the right
                                        // and left indexes go to the returned list.
                                        if (i > indexEdB ||
                                          i < indexEdA)
                                        {
                                            profileSideCurvesTmp.Add(mayItBeTwoWalls[i]);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // These are averages of the curves' mid-heights, so the number of curves in a
                    // group does not decide which group sits higher. An empty group counts as 0.
                    double bottomAvZ = profileSideCurvesTmp.Select(x => AverageZOfCurve(x)).DefaultIfEmpty(0).Average();
                    double mayBeBottomAvZ = profileBottomCurves.Select(x => AverageZOfCurve(x)).DefaultIfEmpty(0).Average();

                    // The group with the lower average ends up as the bottom curves, and the group
                    // with the higher average is returned as the top.
                    if (bottomAvZ < mayBeBottomAvZ)
                    {
                        // Example: if profileSideCurvesTmp averages Z 0.2 and profileBottomCurves
                        // averages Z 3, the lists are exchanged and the Z 3 group is returned.
                        List<Curve> tmp = profileSideCurvesTmp;
                        profileSideCurvesTmp = profileBottomCurves;
                        profileBottomCurves = tmp;
                    }

                    // A side index of -1 makes this indexing throw; the empty list is then
                    // returned, while profileBottomCurves may already hold curves.
                    profileSideCurves.Append(mayItBeTwoWalls[indexEdA]);
                    profileSideCurves.Append(mayItBeTwoWalls[indexEdB]);

                    return profileSideCurvesTmp;
                }
                catch { }
            }
            catch { }

            return topCurves;
        }

        /// <summary>
        /// Works like GetProfileSides on wallsProfile.Profile, but handles three-curve outlines
        /// separately, maps the groups onto wallsProfile.ProfileWithOpenings and orients them along
        /// leftDir.
        /// </summary>
        public static List<Curve> GetProfileSidesREF(Document doc,
         Wall wall,
         HostObjectProfileInLayer wallsProfile,
         out List<Curve> profileBottomCurves,
         out List<Curve> profileBottomCurvesUnCut,
         out CurveArray profileSideCurves,
         XYZ leftDir)
        {
            CurveArray profile = wallsProfile.Profile;
            List<Curve> topCurves = new List<Curve>();
            profileBottomCurves = new List<Curve>();
            // Receives the bottom group as it stood before RecalculateProfileBottomCurves swaps in
            // curves from the outline with openings.
            profileBottomCurvesUnCut = new List<Curve>();
            profileSideCurves = new CurveArray();

            List<Curve> mayItBeTwoWalls = new List<Curve>();
            try
            {
                // The reference direction here comes from the element's location line helper
                // instead of the location curve's vector.
                XYZ dirAlongTheInsideFace = LocationUtils.GetVectorOfElementLocationLine(wall);

                Line bottomLine = LineUtils.NewLineUnbound(CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0),
                                                                        dirAlongTheInsideFace);

                XYZ middlePointOfLocationLine = CurveUtils.GetMiddlePointOfCurve(LocationUtils.GetLocationCurveCurve(wall));

                Curve leftSide = null;//this side is left within the shell layer
                Curve rightSide = null;
                //the bigger distance away from middle point

                double maxMaxLeft = double.MinValue;
                double maxMaxRight = double.MinValue;

                try
                {
                    foreach (Curve c in profile)
                    {
                        mayItBeTwoWalls.Add(c);

                        XYZ middlePointOfProfile = CurveUtils.GetMiddlePointOfCurve(c);

                        XYZ middlePointProjected = ProjectionUtils.GetPointProjected(bottomLine, middlePointOfProfile);

                        if (middlePointProjected != null)
                        {
                            XYZ vector_a = VectorUtils.GetVector(middlePointOfLocationLine, middlePointProjected);

                            // Same left or right scoring rule as GetProfileSides, with the same
                            // tie and null handling.
                            if (vector_a.IsAlmostEqualTo(bottomLine.Direction))
                            {
                                if (middlePointOfLocationLine.DistanceTo(middlePointProjected) >= maxMaxLeft)
                                {
                                    maxMaxLeft = middlePointOfLocationLine.DistanceTo(middlePointProjected);
                                    leftSide = c;
                                }
                            }
                            else
                            {
                                if (middlePointOfLocationLine.DistanceTo(middlePointProjected) >= maxMaxRight)
                                {
                                    maxMaxRight = middlePointOfLocationLine.DistanceTo(middlePointProjected);
                                    rightSide = c;
                                }
                            }
                        }
                    }

                    List<Curve> profileSideCurvesTmp = new List<Curve>();

                    // A three-curve outline, such as a triangular gable wall, has a single side
                    // curve; the other two become top and bottom.
                    if (profile.Size == 3)
                    {
                        // -1 marks a side that was not found; errors from FindIndex are swallowed
                        // and leave -1.
                        int indexEdA = -1;
                        int indexEdB = -1;
                        if (leftSide != null)
                        {
                            try { indexEdA = mayItBeTwoWalls.FindIndex(x => IsCurvesEqual(x, leftSide)); }
                            catch { }
                        }
                        if (rightSide != null)
                        {
                            try { indexEdB = mayItBeTwoWalls.FindIndex(x => IsCurvesEqual(x, rightSide)); }
                            catch { }
                        }
                        // dont let to be vertical curved
                        bool bbbool = true;

                        // The left side is preferred. The right side is used instead when no left
                        // side was found or when the right side is a vertical line with direction
                        // plus or minus Z. If indexEdB is -1 the CurveArray indexer throws, the
                        // catch skips the vertical test, and the choice rests on the left side
                        // alone.
                        if (indexEdA == -1)
                            bbbool = false;

                        try
                        {
                            Line testLine = profile[indexEdB] as Line;
                            if (testLine != null)
                            {
                                if (testLine.Direction.IsAlmostEqualTo(XYZ.BasisZ) ||
                                    testLine.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                                    bbbool = false;
                            }
                        }
                        catch { }

                        int realIndex = -1;
                        if (bbbool)
                            realIndex = indexEdA;
                        else
                            realIndex = indexEdB;

                        // The two remaining curves, in index order, go first to
                        // profileSideCurvesTmp and second to profileBottomCurves. Example:
                        // realIndex 1 puts curve 0 in the first list and curve 2 in the second. If
                        // realIndex stays -1, neither list is filled and the indexing at the end
                        // throws.
                        if (realIndex == 0)
                        {
                            profileSideCurvesTmp.Add(mayItBeTwoWalls[1]);
                            profileBottomCurves.Add(mayItBeTwoWalls[2]);
                        }
                        else if (realIndex == 1)
                        {
                            profileSideCurvesTmp.Add(mayItBeTwoWalls[0]);
                            profileBottomCurves.Add(mayItBeTwoWalls[2]);
                        }
                        else if (realIndex == 2)
                        {
                            profileSideCurvesTmp.Add(mayItBeTwoWalls[0]);
                            profileBottomCurves.Add(mayItBeTwoWalls[1]);
                        }

                        // Each list holds one curve here, so the sum is that curve's mid-height.
                        // Example: curve 0 from Z 0 to 0 gives 0 and curve 2 from Z 0 to 3 gives
                        // 1.5, so the lists are swapped and the sloped curve is returned as the
                        // top.
                        double sideAvZ = profileSideCurvesTmp.Sum(x => AverageZOfCurve(x));
                        double mayBeSideAvZ = profileBottomCurves.Sum(x => AverageZOfCurve(x));

                        if (sideAvZ < mayBeSideAvZ)
                        {
                            List<Curve> tmp = profileSideCurvesTmp;
                            profileSideCurvesTmp = profileBottomCurves;
                            profileBottomCurves = tmp;
                        }

                        //correct method of getting bottom profiles

                        profileBottomCurvesUnCut = profileBottomCurves;

                        // profileBottomCurvesUnCut refers to the list from before this call; the
                        // helper returns either that same list or a new one, so the two outputs
                        // differ only when a replacement was made.
                        profileBottomCurves = RecalculateProfileBottomCurves(wallsProfile, profileBottomCurves, doc);

                        // In the three-curve case only the chosen curve is reported as a side.
                        profileSideCurves.Append(mayItBeTwoWalls[realIndex]);
                        return profileSideCurvesTmp;
                    }

                    // General case, using the same index walk as GetProfileSides.
                    int indexEdAX = mayItBeTwoWalls.FindIndex(x => IsCurvesEqual(x, leftSide));
                    int indexEdBX = mayItBeTwoWalls.FindIndex(x => IsCurvesEqual(x, rightSide));

                    if ((indexEdAX != 0) || (indexEdBX != 0))
                    {
                        for (int i = 0; i < mayItBeTwoWalls.Count; i++)
                        {
                            if (i != indexEdAX &&
                                i != indexEdBX)
                            {
                                if (indexEdBX > indexEdAX)
                                {
                                    if (i > indexEdBX ||
                                        i < indexEdAX)
                                    {
                                        profileSideCurvesTmp.Add(mayItBeTwoWalls[i]);
                                    }
                                    else
                                    {
                                        if (i > indexEdAX ||
                                          i < indexEdBX)
                                        {
                                            profileBottomCurves.Add(mayItBeTwoWalls[i]);
                                        }
                                    }
                                }
                                else
                                {
                                    if (i > indexEdAX ||
                                        i < indexEdBX)
                                    {
                                        profileBottomCurves.Add(mayItBeTwoWalls[i]);
                                    }
                                    else
                                    {
                                        if (i > indexEdBX ||
                                          i < indexEdAX)
                                        {
                                            profileSideCurvesTmp.Add(mayItBeTwoWalls[i]);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // These are averages of mid-heights, so the number of curves in each group does
                    // not affect which group becomes the top. An empty group counts as 0.
                    double bottomAvZ = profileSideCurvesTmp.Select(x => AverageZOfCurve(x)).DefaultIfEmpty(0).Average();
                    double mayBeBottomAvZ = profileBottomCurves.Select(x => AverageZOfCurve(x)).DefaultIfEmpty(0).Average();

                    if (bottomAvZ < mayBeBottomAvZ)
                    {
                        List<Curve> tmp = profileSideCurvesTmp;
                        profileSideCurvesTmp = profileBottomCurves;
                        profileBottomCurves = tmp;
                    }

                    profileBottomCurvesUnCut = profileBottomCurves;

                    profileBottomCurves = RecalculateProfileBottomCurves(wallsProfile, profileBottomCurves, doc);

                    // The returned top group is remapped onto the outline with openings with the
                    // same helper.
                    profileSideCurvesTmp = RecalculateProfileBottomCurves(wallsProfile, profileSideCurvesTmp, doc);

                    //Left side defines left
                    for (int i = 0; i < profileSideCurvesTmp.Count; i++)
                    {
                        // A curve pointing against leftDir is replaced by a bound line from its
                        // end to its start, so the kept curves run toward leftDir. Example: with
                        // leftDir (1,0,0), a curve from (5,0,3) to (0,0,3) has a negative dot
                        // product and becomes (0,0,3) to (5,0,3); a curve perpendicular to
                        // leftDir, dot product 0, keeps its direction.
                        if (VectorUtils.GetVectorOfCurve(profileSideCurvesTmp[i]).DotProduct(leftDir) < 0)
                        {
                            profileSideCurvesTmp[i] = LineUtils.NewLineBound(CurveUtils.GetEndPoint(profileSideCurvesTmp[i], 1), CurveUtils.GetEndPoint(profileSideCurvesTmp[i], 0));
                        }
                    }

                    for (int i = 0; i < profileBottomCurves.Count; i++)
                    {
                        // Same orientation step for the bottom group.
                        if (VectorUtils.GetVectorOfCurve(profileBottomCurves[i]).DotProduct(leftDir) < 0)
                        {
                            profileBottomCurves[i] = LineUtils.NewLineBound(CurveUtils.GetEndPoint(profileBottomCurves[i], 1), CurveUtils.GetEndPoint(profileBottomCurves[i], 0));
                        }
                    }

                    // The side curves are taken straight from the original outline, with no
                    // remapping or reorienting.
                    profileSideCurves.Append(mayItBeTwoWalls[indexEdAX]);
                    profileSideCurves.Append(mayItBeTwoWalls[indexEdBX]);

                    return profileSideCurvesTmp;
                }
                catch { }
            }
            catch { }

            return topCurves;
        }

        /// <summary>
        /// When the plain outline and the outline with openings differ in curve count, the list is
        /// rebuilt from ProfileWithOpenings, keeping in that order every curve that Curve.Intersect
        /// reports as Equal to one of the given curves. With equal counts the input list itself is
        /// returned. Example: 4 curves against 7 triggers the rebuild; 4 against 4 does not.
        /// </summary>
        private static List<Curve> RecalculateProfileBottomCurves(HostObjectProfileInLayer wallsProfile, List<Curve> profileBottomCurves, Document doc)
        {
            List<Curve> bottomCurves = profileBottomCurves;
            try
            {
                if (wallsProfile.Profile.Size != wallsProfile.ProfileWithOpenings.Size)
                {
                    bottomCurves = new List<Curve>();
                    foreach (Curve profileC in wallsProfile.ProfileWithOpenings)
                    {
                        foreach (Curve bottomC in profileBottomCurves)
                        {
                            SetComparisonResult result = profileC.Intersect(bottomC);
                            // A ProfileWithOpenings curve equal to two given curves is added
                            // twice, one that matches none is dropped, and no matches at all give
                            // an empty list.
                            if (result == SetComparisonResult.Equal)
                            {
                                bottomCurves.Add(profileC);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // If Intersect throws midway, the partly built new list is returned.
            return bottomCurves;
        }

        /// <summary>
        /// Mean of the two endpoint heights; the curve's shape between them is ignored. Example: an
        /// arc from Z 0 to Z 0 rising to Z 2 gives 0, and a line from Z 0 to 3 gives 1.5. Null or a
        /// failure gives 0.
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
            catch { }

            return 0;
        }

        /// <summary>
        /// Three-way split. A curve with both ends below the location start's height is bottom.
        /// Otherwise, a curve with no contact with the reference line is top, and one the helper
        /// finds lying on the line as a subset or equal is bottom. Any other curve that meets the
        /// line is bottom when neither end is above the threshold, and side otherwise.
        /// </summary>
        public static List<Curve> GetTopCurvesReturnWhatsLeftOfProfile(Document doc,
            CurveArray profile,
            Wall wall,
            Plane lcFacePlane,
            out CurveArray profileBottomCurves,
            out CurveArray profileSideCurves)
        {
            List<Curve> topCurves = new List<Curve>();
            profileBottomCurves = new CurveArray();
            profileSideCurves = new CurveArray();

            try
            {
                Line bottomLine = LineUtils.NewLineUnbound(ProjectionUtils.PointProjectionOnPlane(
                    lcFacePlane.Normal,
                    lcFacePlane.Origin,
                    CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0)),
                     VectorUtils.GetVectorOfCurve(LocationUtils.GetLocationCurveCurve(wall)));

                double wallLevelZVal = CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0).Z;

                foreach (Curve c in profile)
                {

                    if (CurveUtils.GetEndPoint(c, 0).Z >= wallLevelZVal ||
                        CurveUtils.GetEndPoint(c, 1).Z >= wallLevelZVal)//Average point is not ok, because of the location line bug
                    {
                        if (!IntersectionUtils.IsCurvesIntersectingInAnyWay(c, bottomLine))
                            topCurves.Add(c);
                        else // the bug. It will be intersecting the LC
                        {
                            if (IntersectionUtils.IsCurvesIntersectingInSubsetOrEqual(c, bottomLine))
                            {
                                profileBottomCurves.Append(c);
                            }
                            else
                            {
                                // Given the outer test, both ends at or below the threshold means
                                // at least one end sits exactly at it. Example with threshold 0: a
                                // curve from Z 0 to -0.5 that meets the line is bottom, and one
                                // from Z 0 up to 3 is side.
                                if ((CurveUtils.GetEndPoint(c, 0).Z <= wallLevelZVal) &&
                                    (CurveUtils.GetEndPoint(c, 1).Z <= wallLevelZVal))
                                {
                                    profileBottomCurves.Append(c);
                                }
                                else
                                {
                                    profileSideCurves.Append(c);
                                }
                            }
                        }
                    }
                    else
                    {
                        profileBottomCurves.Append(c);
                    }
                }
            }
            catch { }

            return topCurves;
        }


        /// <summary>
        /// Tessellates every curve and collects the points at the greatest Z, comparing heights
        /// exactly. A higher Z adds a new key, so keys only grow and Add never meets a duplicate,
        /// while points at the current maximum join that key's list. Tessellation includes
        /// endpoints, so a top corner shared by two curves appears once from each. A null or empty
        /// profile gives an empty list.
        /// </summary>
        public static List<XYZ> GetMaxZProfilePoints(CurveArray profile)
        {
            List<XYZ> rtrnPoints = new List<XYZ>();
            try
            {
                double maxZ = double.MinValue;
                Dictionary<double, List<XYZ>> maxZPoints = new Dictionary<double, List<XYZ>>();

                if (profile != null)
                {
                    foreach (Curve crv in profile)
                    {
                        if (crv != null)
                        {
                            try
                            {
                                // A curve whose tessellation throws is skipped; the other curves
                                // still count.
                                foreach (XYZ pt in crv.Tessellate())
                                {
                                    if (pt != null)
                                    {
                                        if (pt.Z > maxZ)
                                        {
                                            maxZ = pt.Z;
                                            maxZPoints.Add(pt.Z, new List<XYZ>() { pt });
                                        }
                                        else if (pt.Z == maxZ)
                                        {
                                            maxZPoints[pt.Z].Add(pt);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    if (maxZPoints.Count > 0)
                    {
                        // Each key was added above every earlier one; the entry read here is the
                        // last one enumerated.
                        KeyValuePair<double, List<XYZ>> lastZ = maxZPoints.Last();

                        return lastZ.Value;
                    }
                }
            }
            catch
            {

            }
            return rtrnPoints;
        }

        /// <summary>
        /// Lowest-height counterpart, but on a tie the stored entry is overwritten with the current
        /// curve and only the current point, so the value ends as the last curve in profile order
        /// that reaches the minimum, with one point on it. A failure or no points gives key 0 with
        /// a null value, so callers have to test Value, since 0 is also a valid height.
        /// </summary>
        public static KeyValuePair<double, Tuple<Curve, List<XYZ>>> GetMinZProfilePoints(CurveArray profile)
        {
            try
            {
                double minZ = double.MaxValue;
                Dictionary<double, Tuple<Curve, List<XYZ>>> minZPoints = new Dictionary<double, Tuple<Curve, List<XYZ>>>();

                if (profile != null)
                {
                    foreach (Curve crv in profile)
                    {
                        if (crv != null)
                        {
                            try
                            {
                                foreach (XYZ pt in crv.Tessellate())
                                {
                                    if (pt != null)
                                    {
                                        if (pt.Z < minZ)
                                        {
                                            minZ = pt.Z;
                                            minZPoints.Add(pt.Z, Tuple.Create(crv, new List<XYZ>() { pt }));
                                        }
                                        else if (pt.Z == minZ)
                                        {
                                            minZPoints[pt.Z] = Tuple.Create(crv, new List<XYZ>() { pt });
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    if (minZPoints.Count > 0)
                    {
                        KeyValuePair<double, Tuple<Curve, List<XYZ>>> lastZ = minZPoints.Last();

                        return lastZ;
                    }
                }
            }
            catch
            {

            }
            return new KeyValuePair<double, Tuple<Curve, List<XYZ>>>(0, null);
        }

        /// <summary>
        /// Averages the non-null points by summing them and dividing by their count. Example:
        /// (0,0,0) and (2,0,4) give (1,0,2). Null comes back for an empty list, a list of only
        /// nulls, or a null list, whose enumeration throws and is caught.
        /// </summary>
        public static XYZ GetMiddlePoint(List<XYZ> points)
        {
            try
            {
                int count = 0;
                XYZ middlePointX = null;
                foreach (XYZ t in points)
                {
                    if (t != null)
                    {
                        count = count + 1;
                        if (middlePointX == null)
                            middlePointX = t;
                        else
                            middlePointX = middlePointX + t;
                    }
                }

                if (middlePointX != null)
                {
                    XYZ min = middlePointX / count;
                    return min;
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Keeps only the Line curves, since casting anything else throws and is skipped, and needs
        /// at least four of them. ProceedLinesData then groups the lines into continuous runs, and
        /// neighbours within each run are merged. The result is true only when exactly four
        /// segments come out; that count alone decides it.
        /// </summary>
        public static bool IsCurveArrayRectangleAndJoinSegments(Autodesk.Revit.ApplicationServices.Application application,
            ref CurveArray posssibleCurveArray, out CurveArray rectangularCurveArr)
        {
            rectangularCurveArr = new CurveArray();

            // A null array, or one with two or fewer curves, gives an empty output and false.
            if (posssibleCurveArray != null && posssibleCurveArray.Size > 2)
            {
                List<Line> Ls = new List<Line>();

                //Selecting lines from an element curvearray
                foreach (Curve CAC in posssibleCurveArray)
                {
                    if (CAC != null)
                    {
                        Line uc_tmp = null;
                        try
                        {
                            uc_tmp = (Autodesk.Revit.DB.Line)CAC;
                        }
                        catch { }

                        if (uc_tmp != null)
                        {
                            Ls.Add(uc_tmp);
                        }
                    }
                }

                // Fewer than four lines also give an empty output and false.
                if (Ls.Count >= 4)
                {
                    ProceedLinesData PL = new ProceedLinesData(application, Ls);

                    //Attaching together lines
                    foreach (List<Curve> CurveList in PL.GetLinesContinuos())
                    {
                        // prevC holds the segment being built in the current run.
                        Curve prevC = null;

                        foreach (Curve c in CurveList)
                        {
                            if (prevC == null)
                                prevC = c;
                            else if (CurveUtils.GetEndPoint(prevC, 1).IsAlmostEqualTo(CurveUtils.GetEndPoint(c, 0)))
                            {
                                // prevCDir is c's vector and cDir is prevC's; only their equality
                                // is tested.
                                XYZ prevCDir = VectorUtils.GetVectorOfCurve(c);
                                XYZ cDir = VectorUtils.GetVectorOfCurve(prevC);

                                if (prevCDir != null && cDir != null && prevCDir.IsAlmostEqualTo(cDir))
                                {
                                    //Creating a new line by joining two segments together
                                    Line joinedLine = LineUtils.NewLine(CurveUtils.GetEndPoint(prevC, 0), CurveUtils.GetEndPoint(c, 1), true);
                                    prevC = joinedLine;
                                }
                                else
                                {
                                    // A change of direction closes the current segment and starts
                                    // a new one at c.
                                    rectangularCurveArr.Append(prevC);
                                    prevC = c;
                                }
                            }
                            else
                            {
                                // A gap between prevC's end and c's start also closes the current
                                // segment.
                                rectangularCurveArr.Append(prevC);
                                prevC = c;
                            }
                        }

                        // Flushes the run's last segment. Only neighbours within a run are
                        // compared, so a run's last and first segments are never merged even when
                        // they are collinear.
                        if (prevC != null)
                        {
                            rectangularCurveArr.Append(prevC);
                        }
                    }
                }
            }

            // Example: a square with one side split into two collinear halves has five lines,
            // which join into four, so true.
            if (rectangularCurveArr.Size == 4)
                return true;

            return false;
        }

        /// <summary>
        /// Matches curves only by their endpoints, in the same order and within IsAlmostEqualTo's
        /// tolerance; the shape between them is not compared. A curve and its reverse do not match,
        /// while a line and an arc with the same ends do.
        /// </summary>
        public static bool IsCurvesEqual(Curve curve, Curve curve_2)
        {
            if (CurveUtils.GetEndPoint(curve, 0).IsAlmostEqualTo(CurveUtils.GetEndPoint(curve_2, 0)) &&
                CurveUtils.GetEndPoint(curve, 1).IsAlmostEqualTo(CurveUtils.GetEndPoint(curve_2, 1)))
                return true;
            return false;
        }
    }
}
