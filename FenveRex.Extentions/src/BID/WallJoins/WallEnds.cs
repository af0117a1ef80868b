using System;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using FenveRex.Extentions.BID.WallJoins.Enums;
using FenveRex.Extentions.Common.FormSettings;

using NordeMex.Geometry;

namespace FenveRex.Extentions.BID.WallJoins
{
    /// <summary>
    /// wallEnds dictionary
    /// <remarks>key - wall end type (start - 0, End - 1, Middle - 2)</remarks>
    /// <remarks>But module distinctes only (start - 0, End - 1)</remarks>
    /// <remarks>Middle stuffs must be done through the wall end type</remarks>
    /// </summary>
    public class WallEnds
    {
        /// <summary>
        /// Collection of informations about wall ends.
        /// If <code>Count == 1</code> that means wallEnds[0] with <see cref="WallEndInformation.EndType"/> equals to <code>WallEndType.Midlle</code>.
        /// <para>
        /// If <code>Count == 2</code> that means wallEnds[0] and wallEnds[1] with <see cref="WallEndInformation.EndType"/> equals to, . <br/>
        /// wallEnds[0] <see cref="WallEndInformation.EndType"/> equals to <code>WallEndType.Start</code> and <br/>
        /// wallEnds[1] <see cref="WallEndInformation.EndType"/> equals to <code>WallEndType.End</code>.
        /// </para>
        /// </summary>
        public SerializableDictionary<WallEndType, WallEndInformation> wallEnds;


        /// <summary>
        /// Locaton curve of main wall. 
        /// </summary>
        public Curve Lc;
        /// <summary>
        /// ElementId of main wall. 
        /// </summary>
        public ElementId Id;

        /// <summary>
        /// Gets or sets the version of WallEnds class.
        /// </summary>
        public double Ver = 1.0; // -- default version is 1

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public WallEnds()
        {
        }

        /// <summary>
        /// Constructor that takes one element rvtWall.
        /// </summary>
        public WallEnds(Wall wall)
        {
            Id = wall.Id;
            Lc = LocationUtils.GetLocationCurveCurve(wall); 
        }

        /// <summary>
        /// Set LocationCurve of an element.
        /// </summary>
        public void SetLocationCurve(Autodesk.Revit.DB.Curve locationCurve)
        {
            Lc = locationCurve;
        }

        /// <summary>
        /// Add WallEndInformation.
        /// </summary>
        /// <param name="wei"></param>
        internal void AddWallEndInformation(WallEndInformation wei)
        {
            if (wallEnds == null)
                wallEnds = new SerializableDictionary<WallEndType, WallEndInformation>();

            // Both branches assign, so a repeated end type replaces the earlier record rather than
            // adding a second one.
            if (wallEnds.ContainsKey(wei.EndType))
                wallEnds[wei.EndType] = wei;
            else
                wallEnds[wei.EndType] = wei;
        }


        /// <summary>
        /// Reverse wall join information at end type to original state. And allow joins. And prapair wall in order to grip the original state from the Revit.
        /// </summary>
        /// <param name="endType"></param>
        /// <param name="uiApp"></param>
        public void Reverse(WallEndType endType, UIApplication uiApp, bool useTypeConfig = false)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {
                // If both this end and the wall it meets are already shortened, nothing is
                // reverted and the stored state stays unchanged.
                if (wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(uiApp.ActiveUIDocument.Document))
                    return;

                Wall w = WallUtilities.GetWall(Id, uiApp.ActiveUIDocument.Document);

                ResoreToOriginalState(endType, uiApp, w);

                Document doc = uiApp.ActiveUIDocument.Document;
                Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(doc, "aa");
                t.Start();
                WallJoinsManager wjm = new WallJoinsManager(uiApp);
                // The stored flags are read after the restore, so a shortened end is undone by a
                // lengthen pass and a lengthened end by a shorten pass, both with a zero gap.
                if (wallEnds[endType].Shortened)
                {
                    wjm.DisallowWallJoinsToOneEnd(w, 0, WallShorteningType.LenthenOneEnd, endType, false, true);
                }
                else if (wallEnds[endType].Lengthened)
                {
                    wjm.DisallowWallJoinsToOneEnd(w, 0, WallShorteningType.ShorthenOneEnd, endType, false, true);
                }
                t.Commit();
            }
        }

        /// <summary>
        /// Restores wall joins at <paramref name="endType"/> to the original state and allows wall joins but prepairs wall in order to grip the original state from the Revit.
        /// </summary>
        /// <param name="endType"></param>
        /// <param name="uiApp"></param>
        /// <param name="wall"></param>
        public void ResoreToOriginalState(WallEndType endType, UIApplication uiApp, Wall wall)
        {
            Document doc = uiApp.ActiveUIDocument.Document;
            Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(doc, "aa");
            t.Start();
            // Each step commits separately so the next one sees the committed result. Original
            // geometry is restored before any join is allowed, so joins form against the
            // unshortened ends.
            RestoreOriginalJoinedStateNoAllow(endType, uiApp);
            t.Commit();

            t.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);
            t.Commit();

            t.Start();
            AllowJoining(endType, uiApp);
            t.Commit();

            // Regenerate first so the earlier allow takes effect, then disallow and re-allow in
            // separate commits. This cycles the join at this end so Revit recomputes it from the
            // restored geometry.
            t.Start();
            uiApp.ActiveUIDocument.Document.Regenerate();
            WallUtilities.DisallowWallJoinAtEnd(wall, endType);
            t.Commit();

            t.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);
            t.Commit();

            t.Start();
            try
            {
                // Nudges the wall along its own direction by a tiny step so Revit regenerates the
                // end and rebuilds its joins. This throws when the location curve is not a Line,
                // and that is swallowed so the transaction still commits.
                wall.Location.Move(((LocationUtils.GetLocationCurveCurve(wall)) as Line).Direction * 0.0001);
            }
            catch { }
            t.Commit();
        }



        /// <summary>
        /// This variant also re-allows joins on each joined wall's end while restoring.
        /// </summary>
        private void RestoreOriginalJoinedState(WallEndType endType, UIApplication uiApp)
        {
            wallEnds[endType].RestoreOriginal(Id, uiApp, endType);

            foreach (IdWallEndType iwet in wallEnds[endType].JoinsTo ?? new System.Collections.Generic.List<IdWallEndType>())
            {
                Wall w = iwet.GetWall(uiApp.ActiveUIDocument.Document);
                if (w != null)
                {
                    WallUtilities.AllowWallJoinAtEnd(w, iwet.EndType);
                    WallEnds wj = WallJoinsPersistance.GetWallJoinInformation(w);
                    if (wj != null)
                    {
                        wj.wallEnds[iwet.EndType].RestoreOriginal(wj.Id, uiApp, iwet.EndType);
                    }
                }
            }
        }

        /// <summary>
        /// Any failure is swallowed, so a partial restore is possible and the caller goes on
        /// regardless.
        /// </summary>
        private void RestoreOriginalJoinedStateNoAllow(WallEndType endType, UIApplication uiApp)
        {
            try
            {
                wallEnds[endType].RestoreOriginal(Id, uiApp, endType);

                foreach (IdWallEndType iwet in wallEnds[endType].JoinsTo)
                {
                    Wall w = iwet.GetWall(uiApp.ActiveUIDocument.Document);
                    if (w != null)
                    {
                        WallEnds wj = WallJoinsPersistance.GetWallJoinInformation(w);
                        if (wj != null)
                        {
                            wj.wallEnds[iwet.EndType].RestoreOriginal(wj.Id, uiApp, iwet.EndType);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Joins are re-allowed only on the other walls' ends. This wall's own end is handled by
        /// the caller.
        /// </summary>
        private void AllowJoining(WallEndType endType, UIApplication uiApp)
        {
            foreach (IdWallEndType iwet in wallEnds[endType].JoinsTo ?? new System.Collections.Generic.List<IdWallEndType>())
            {
                Wall w = iwet.GetWall(uiApp.ActiveUIDocument.Document);
                if (w != null)
                    WallUtilities.AllowWallJoinAtEnd(w, iwet.EndType);
            }
        }


        /// <summary>
        /// Lengthen or shorthen a wall without reloading the persistance file -- <see cref="WallJoinsPersistance"/>.
        /// </summary>
        /// <remarks>Recording changes in Revit.</remarks>
        /// <param name="gapDistanceInFeet"></param>
        /// <param name="shorteningType"></param>
        /// <param name="endType"></param>
        /// <param name="uiApp"></param>
        internal void LengthenOrShorthenAlreadyDisjoined(double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType, UIApplication uiApp)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {

                // Shortening is refused when both sides are already shortened, and a request that
                // matches the current state is ignored. Only the opposite operation goes on to
                // restore and redo.
                if (wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(uiApp.ActiveUIDocument.Document) && shorteningType == WallShorteningType.ShorthenOneEnd)
                    return;

                if ((wallEnds[endType].Shortened && shorteningType == WallShorteningType.ShorthenOneEnd) || (wallEnds[endType].Lengthened && shorteningType == WallShorteningType.LenthenOneEnd))
                    return;

                Wall w = WallUtilities.GetWall(Id, uiApp.ActiveUIDocument.Document);

                ResoreToOriginalState(endType, uiApp, w);

                Document doc = uiApp.ActiveUIDocument.Document;
                Autodesk.Revit.DB.Transaction t = new Autodesk.Revit.DB.Transaction(doc, "aa");
                t.Start();

                WallJoinsManager wjm = new WallJoinsManager(uiApp);
                // The end's stored gap is reused, not the incoming value, and the operation is
                // flipped to the opposite of the current state.
                if ((wallEnds[endType].Shortened && shorteningType == WallShorteningType.LenthenOneEnd))
                {
                    wjm.DisallowWallJoinsToOneEnd(w, wallEnds[endType].GapDistance, WallShorteningType.LenthenOneEnd, endType, false, true);
                }
                else if ((wallEnds[endType].Lengthened && shorteningType == WallShorteningType.ShorthenOneEnd))
                {
                    wjm.DisallowWallJoinsToOneEnd(w, wallEnds[endType].GapDistance, WallShorteningType.ShorthenOneEnd, endType, false, true);
                }
                t.Commit();
            }
        }


        #region Change

        /// <summary>
        /// Change gap distance on both ends.
        /// </summary>
        /// <param name="newGapDistance">Gap distances need to be same for both ends. Just a formula but not necessary rule.</param>
        /// <param name="uiApp"></param>
        internal void ChangeGapDistanceBothEnds(double newGapDistance, UIApplication uiApp)
        {
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.Start, uiApp);
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.End, uiApp);
            // The middle entry has no geometry of its own. The new gap is passed to the end of
            // each wall that joins this one there.
            ChangeGapDistanceOneEndMidlle(newGapDistance, WallEndType.Midlle, uiApp);
        }

        /// <summary>
        /// Change gap distance on one end. To calculate actual gap distance for lengthened wall use <see cref="RecalculateGapDistance"/>.
        /// </summary>
        /// <param name="newGapDistance"></param>
        /// <param name="endType"></param>
        /// <param name="uiApp"></param>
        /// <param name="firstTime"></param>
        private void ChangeGapDistanceOneEnd(double newGapDistance, WallEndType endType, UIApplication uiApp, bool firstTime = true)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {
                double difference = 0.0;
                // This difference is used only when the end is not shortened. For shortened ends
                // it is replaced below by the gap actually measured in the model.
                double recalcGapDistance = newGapDistance - wallEnds[endType].GapDistance;

                if (wallEnds[endType].Shortened)
                {
                    Wall w = WallUtilities.GetWall(Id, uiApp.ActiveUIDocument.Document);
                    difference = RecalculateGapDistance(w, endType, uiApp);

                    // -1.0 means no gap could be measured, and the end is then left untouched.
                    if (difference != -1.0)
                    {
                        // A positive value means the wall must be cut back further. For example, a
                        // new gap of 0.5 with a measured gap of 0.2 cuts a further 0.3. A negative
                        // value lengthens by its absolute size.
                        recalcGapDistance = newGapDistance - difference;

                        if (w != null)
                        {
                            XYZ pt = null;

                            if (recalcGapDistance > 0)
                                pt = WallUtilities.MakeWallShorter(w, (int)endType, recalcGapDistance, uiApp.ActiveUIDocument.Document);
                            else
                            {
                                recalcGapDistance = Math.Abs(recalcGapDistance);
                                pt = WallUtilities.MakeWallLonger(w, (int)endType, recalcGapDistance, uiApp.ActiveUIDocument.Document);
                            }
                            // The stored gap is updated only when the resize returned a point, so
                            // a failed resize keeps the old value.
                            if (pt != null)
                                wallEnds[endType].GapDistance = newGapDistance;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Change gap distance on one end in the midlle region. To calculate actual gap distance for lengthened wall use <see cref="RecalculateGapDistance"/>.
        /// </summary>
        /// <param name="newGapDistance"></param>
        /// <param name="endType"></param>
        /// <param name="uiApp"></param>
        private void ChangeGapDistanceOneEndMidlle(double newGapDistance, WallEndType endType, UIApplication uiApp)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {
                if (endType == WallEndType.Midlle)
                {
                    foreach (IdWallEndType iwet in wallEnds[endType].JoinsTo ?? new System.Collections.Generic.List<IdWallEndType>())
                    {
                        Wall w = iwet.GetWall(uiApp.ActiveUIDocument.Document);

                        if (w != null)
                        {
                            WallEnds wj = WallJoinsPersistance.GetWallJoinInformation(w);
                            if (wj != null)
                            {
                                // firstTime=false is passed, and each changed record is written
                                // back so the other wall's stored gap persists.
                                wj.ChangeGapDistanceOneEnd(newGapDistance, iwet.EndType, uiApp, false);
                                WallJoinsPersistance.SetWallJoinInformation(w, wj);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Recalculate gap distance so no matter if wall is lengthen or not it returns actual gap distance.
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="endType"></param>
        /// <param name="uiApp"></param>
        /// <returns></returns>
        private double RecalculateGapDistance(Wall wall, WallEndType endType, UIApplication uiApp)
        {
            // Only the first joined wall whose line meets this end is used. The method returns on
            // the first hit, or on the first non-collinear miss.
            XYZ pt = WallUtilities.GetWallEndPoint(wall, (int)endType);

            LocationCurve lc = LocationUtils.GetLocationCurve(wall);

            if (pt != null)
            {
                foreach (IdWallEndType iwet in wallEnds[endType].JoinsTo ?? new System.Collections.Generic.List<IdWallEndType>())
                {
                    Wall w = iwet.GetWall(uiApp.ActiveUIDocument.Document);

                    LocationCurve lc0 = LocationUtils.GetLocationCurve(w);

                    var lengthenedCurve0 = WallUtilities.LengthenCurve(lc0.Curve, uiApp.ActiveUIDocument.Document);

                    // The joined wall's curve is lengthened so the projection still lands when
                    // this end sits beyond that wall's own extent.
                    XYZ ptProject = ProjectionUtils.GetPointProjected(lengthenedCurve0, pt);

                    if (ptProject != null)
                    {
                        var dirVector = VectorUtils.GetVector(pt, ptProject);
                        var wallLine = lc.Curve as Line;
                        if (wallLine == null)
                            return -1.0;
                        var wallVector = wallLine.Direction;

                        // The projection counts only if it lies along this wall's axis in either
                        // direction, meaning the joined wall is straight ahead of this end.
                        if (dirVector.IsAlmostEqualTo(wallVector) || dirVector.IsAlmostEqualTo(wallVector.Negate()))
                        {
                            return GetGapDistanceBetweenWalls(wall, w, endType, iwet.EndType, uiApp);
                        }
                        else
                        {
                            try
                            {
                                Line l1 = lc0.Curve as Line;
                                if (l1 != null)
                                {
                                    // Fallback: intersect this wall's unbounded axis with the
                                    // joined wall's line to find where that wall crosses it.
                                    Line l = LineUtils.NewLineUnbound(CurveUtils.GetEndPoint(lc.Curve, 0), VectorUtils.GetVector(CurveUtils.GetEndPoint(lc.Curve, 0), CurveUtils.GetEndPoint(lc.Curve, 1)));

                                    if (lc0.Curve is Line)
                                    {
                                        ptProject = IntersectionUtils.GetLinesIntersectionPoint(l, lc0.Curve as Line);

                                        if (ptProject != null)
                                        {
                                            dirVector = VectorUtils.GetVector(pt, ptProject);
                                            wallVector = (lc.Curve as Line).Direction;

                                            if (dirVector.IsAlmostEqualTo(wallVector) || dirVector.IsAlmostEqualTo(wallVector.Negate()))
                                            {
                                                return GetGapDistanceBetweenWalls(wall, w, endType, iwet.EndType, uiApp);
                                            }
                                        }
                                    }
                                }
                            }
                            catch { }
                            // A failed intersection, or a non-line joined wall, gives -1.0 at
                            // once. Later joined walls are not tried.
                            return -1.0;
                        }
                    }
                }
            }

            return -1.0;
        }

        /// <summary>
        /// Gets a gap distance between two walls.
        /// <para>
        /// As a wall0 submit a wall that you need to resize.
        /// </para>
        /// <para>
        /// As a wall1 submit a wall that you want for wall0 to gap.
        /// </para>
        /// <para>Warning: If everything above is not respected, erroneous result is to be expected.</para>
        /// </summary>
        /// <param name="wall0"></param>
        /// <param name="wall1"></param>
        /// <param name="wall0EndType"></param>
        /// <param name="wall1EndType"></param>
        /// <param name="uiApp"></param>
        /// <returns></returns>
        private double GetGapDistanceBetweenWalls(Wall wall0, Wall wall1, WallEndType wall0EndType, WallEndType wall1EndType, UIApplication uiApp)
        {
            LocationCurve lc0 = LocationUtils.GetLocationCurve(wall0);

            Plane side = null, facing = null;
            WallUtilities.GetWallSideFacesPlanes(wall1, out side, out facing);

            var infCurve = WallUtilities.MakeCurveUnbound(lc0.Curve, uiApp.ActiveUIDocument.Document);

            var pointStart = infCurve.Evaluate(0, false);
            var pointEnd = infCurve.Evaluate(1, false);

            // This wall's unbounded axis is crossed with both face planes of the other wall. The
            // nearer face is the gap, so the result does not depend on which side this wall
            // approaches from.
            XYZ p0 = IntersectionUtils.LinePlaneIntersection(side.Normal, side.Origin, pointStart, pointEnd);
            XYZ p1 = IntersectionUtils.LinePlaneIntersection(facing.Normal, facing.Origin, pointStart, pointEnd);

            // The end type is cast to an end index, so Start=0 and End=1 are assumed.
            XYZ s0 = CurveUtils.GetEndPoint(lc0.Curve, (int)wall0EndType);

            double distance0 = s0.DistanceTo(p0);
            double distance1 = s0.DistanceTo(p1);

            if (distance0 < distance1)
                return distance0;
            else
                return distance1;
        }

        #endregion
    }
}
