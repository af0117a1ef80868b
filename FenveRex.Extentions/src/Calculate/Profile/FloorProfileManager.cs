/*
 * Splits a floor's cross-section profile into top, bottom, left-side and right-side curves. The
 * midpoint of each profile curve is projected onto an axis along the floor's start-to-end
 * direction, and the curve farthest from the centre of that projected span on each side becomes a
 * side. A three-curve profile keeps one side and splits the other two curves into top and bottom
 * by average Z. Longer profiles split the remaining curves by their loop position relative to the
 * two side indices, then orient the result with the floor's bottom-to-top vector.
 * RecalculateProfileBottomCurves replaces bottom curves with the matching curves from the profile
 * that includes openings.
 */
namespace FenveRex.Extentions.Calculate.Profile
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;

    using NordeMex.ElementUtils;
    using NordeMex.Geometry;
    using NordeMex.Geometry.Comparers;

    public class FloorProfileManager : BaseProfileManager
    {
        /// <summary>
        /// Returns the top curves and fills the out lists. Any exception is caught and gives an
        /// empty list, with the out lists left as far as they were filled.
        /// </summary>
        public static List<Curve> GetProfileSidesREF(Document doc, Floor floor, HostObjectProfileInLayer floorsProfile, out List<Curve> profileBottomCurves, out List<Curve> profileBottomCurvesUnCut, out List<Curve> profileLeftSideCurves, out List<Curve> profileRightSideCurves, XYZ leftDir)
        {
            var profile = floorsProfile.Profile;
            var emptyCurves = new List<Curve>();
            profileBottomCurves = new List<Curve>();
            profileBottomCurvesUnCut = new List<Curve>();
            profileLeftSideCurves = new List<Curve>();
            profileRightSideCurves = new List<Curve>();
            var selectedLines = new List<Curve>();
            try
            {
                var lcDir = FloorUtils.GetFloorStartToEndDirection(floor);
                // An unbound axis through the origin along the start-to-end direction; all side
                // tests are measured along it.
                var line = LineUtils.NewLineUnbound(XYZ.Zero, lcDir);
                var middlePointOfCurve = CurveUtils.GetMiddlePointOfCurve(LocationUtils.GetLocationCurveCurve(floor));
                var projections = new List<XYZ>();
                foreach (Curve curve in profile)
                {
                    var pointProjected = ProjectionUtils.GetPointProjected(line, CurveUtils.GetMiddlePointOfCurve(curve));
                    if (pointProjected != null)
                    {
                        projections.Add(pointProjected);
                    }
                }
                // Sorting by distance from a point 1000 units behind the origin orders the
                // projections along the axis, provided none lies farther behind than that. First
                // and last are then the two extremes.
                projections = projections.OrderBy(x => x.DistanceTo(XYZ.Zero + (lcDir * -1000.0))).ToList();
                // The centre of the profile's extent along the axis is the reference for splitting
                // sides. Example: projections at 2 and 10 along the axis give a centre at 6.
                middlePointOfCurve = PointUtils.GetMiddlePoint(projections.First(), projections.Last());
                var leftDistance = double.MinValue;
                var rightDistance = double.MinValue;
                Curve leftSide = null;
                Curve rightSide = null;
                foreach (Curve sideCurve in profile)
                {
                    // selectedLines records every curve in profile order, so indices found in it
                    // are profile indices.
                    selectedLines.Add(sideCurve);
                    var sideProjected = ProjectionUtils.GetPointProjected(line, CurveUtils.GetMiddlePointOfCurve(sideCurve));
                    if (sideProjected != null)
                    {
                        var vector = VectorUtils.GetVector(middlePointOfCurve, sideProjected);
                        // A curve whose projected midpoint lies in the axis direction from the
                        // centre is a left candidate; every other curve goes to the right branch.
                        if (vector.IsAlmostEqualTo(line.Direction))
                        {
                            // Using >= lets a later curve at the same distance replace an earlier
                            // one, so ties go to the last curve in profile order.
                            if (middlePointOfCurve.DistanceTo(sideProjected) >= leftDistance)
                            {
                                leftDistance = middlePointOfCurve.DistanceTo(sideProjected);
                                leftSide = sideCurve;
                            }
                        }
                        else if (middlePointOfCurve.DistanceTo(sideProjected) >= rightDistance)
                        {
                            rightDistance = middlePointOfCurve.DistanceTo(sideProjected);
                            rightSide = sideCurve;
                        }
                    }
                }

                var profileTopCurves = new List<Curve>();
                // With three curves there is one side, and the other two become top and bottom.
                if (profile.Size == 3)
                {
                    var leftIndex = -1;
                    var rightIndex = -1;
                    if (leftSide != null)
                    {
                        try
                        {
                            // IsCurvesEqual comes from the base class; an exception there leaves
                            // the index at -1.
                            leftIndex = selectedLines.FindIndex(x => IsCurvesEqual(x, leftSide));
                        }
                        catch
                        {
                        }
                    }

                    if (rightSide != null)
                    {
                        try
                        {
                            rightIndex = selectedLines.FindIndex(x => IsCurvesEqual(x, rightSide));
                        }
                        catch
                        {
                        }
                    }

                    var useLeftSide = true;
                    if (leftIndex == -1)
                    {
                        useLeftSide = false;
                    }

                    // A right side that is a straight vertical line is kept in place of the left
                    // candidate.
                    try
                    {
                        // An index of -1 throws here; the catch leaves useLeftSide unchanged.
                        if (profile[rightIndex] is Line sideLine
                            && (sideLine.Direction.IsAlmostEqualTo(XYZ.BasisZ) || sideLine.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate())))
                        {
                            useLeftSide = false;
                        }
                    }
                    catch
                    {
                    }

                    var sideIndex = leftIndex;
                    if (!useLeftSide)
                    {
                        sideIndex = rightIndex;
                    }

                    // The two curves other than sideIndex become top and bottom in profile order,
                    // and the height check below corrects them. A sideIndex of -1 adds neither,
                    // and the selectedLines[sideIndex] lookup further down then throws into the
                    // outer catch.
                    if (sideIndex == 0)
                    {
                        profileTopCurves.Add(selectedLines[1]);
                        profileBottomCurves.Add(selectedLines[2]);
                    }
                    else if (sideIndex == 1)
                    {
                        profileTopCurves.Add(selectedLines[0]);
                        profileBottomCurves.Add(selectedLines[2]);
                    }
                    else if (sideIndex == 2)
                    {
                        profileTopCurves.Add(selectedLines[0]);
                        profileBottomCurves.Add(selectedLines[1]);
                    }

                    var topZSum = profileTopCurves.Sum(x => AverageZOfCurve(x));
                    var bottomZSum = profileBottomCurves.Sum(x => AverageZOfCurve(x));
                    // Example: a top curve with average Z 0 and a bottom curve with average Z 3
                    // are swapped, so the higher curve is returned as top.
                    if (topZSum < bottomZSum)
                    {
                        var swap = profileTopCurves;
                        profileTopCurves = profileBottomCurves;
                        profileBottomCurves = swap;
                    }

                    // The uncut list is captured before bottom curves may be replaced with
                    // opening-aware ones. In this branch the right-side list stays empty.
                    profileBottomCurvesUnCut = profileBottomCurves;
                    profileBottomCurves = RecalculateProfileBottomCurves(floorsProfile, profileBottomCurves, doc);
                    profileLeftSideCurves.Add(selectedLines[sideIndex]);
                    return profileTopCurves;
                }

                var leftSideIndex = selectedLines.FindIndex(x => IsCurvesEqual(x, leftSide));
                var rightSideIndex = selectedLines.FindIndex(x => IsCurvesEqual(x, rightSide));
                // When both indices are 0, no curve is assigned, and the [0] access below throws
                // into the outer catch.
                if (leftSideIndex != 0 || rightSideIndex != 0)
                {
                    for (var i = 0; i < selectedLines.Count; i++)
                    {
                        if (i != leftSideIndex && i != rightSideIndex)
                        {
                            // Example with five curves, left 1 and right 3: indices 0 and 4 lie
                            // outside the pair and go to top, and index 2 goes to bottom. With
                            // left 3 and right 1, 0 and 4 go to bottom and 2 goes to top.
                            if (rightSideIndex > leftSideIndex)
                            {
                                if (i > rightSideIndex || i < leftSideIndex)
                                {
                                    profileTopCurves.Add(selectedLines[i]);
                                }
                                else if (i > leftSideIndex || i < rightSideIndex)
                                {
                                    profileBottomCurves.Add(selectedLines[i]);
                                }
                            }
                            else if (i > leftSideIndex || i < rightSideIndex)
                            {
                                profileBottomCurves.Add(selectedLines[i]);
                            }
                            else if (i > rightSideIndex || i < leftSideIndex)
                            {
                                profileTopCurves.Add(selectedLines[i]);
                            }
                        }
                    }
                }

                var hostObjectBottomToTopVector = HostObjectUtilities.GetHostObjectBottomToTopVector(floor);
                var xyz_ByDirectionComparer = new XYZ_ByDirectionComparer(hostObjectBottomToTopVector, doc);
                // The split above is only positional. The start points of the first top and first
                // bottom curves are compared along the floor's bottom-to-top vector, and a result
                // of -1 swaps the lists.
                if (xyz_ByDirectionComparer.Compare(CurveUtils.GetEndPoint(profileTopCurves[0], 0), CurveUtils.GetEndPoint(profileBottomCurves[0], 0)) == -1)
                {
                    var swap = profileTopCurves;
                    profileTopCurves = profileBottomCurves;
                    profileBottomCurves = swap;
                }

                // Here bottom curves are not passed through RecalculateProfileBottomCurves, so the
                // cut and uncut out lists are the same list instance.
                profileBottomCurvesUnCut = profileBottomCurves;
                var sideAxis = LineUtils.NewLineUnbound(XYZ.Zero, lcDir);
                var leftCurve = selectedLines[leftSideIndex];
                var rightCurve = selectedLines[rightSideIndex];
                var leftProjected = ProjectionUtils.GetPointProjected(sideAxis, CurveUtils.GetMiddlePointOfCurve(leftCurve));
                var rightProjected = ProjectionUtils.GetPointProjected(sideAxis, CurveUtils.GetMiddlePointOfCurve(rightCurve));
                // If the vector from the left projection to the right projection matches the
                // start-to-end direction, the assignments stay; otherwise they swap. Either way,
                // the curve output as left lies behind the one output as right.
                if (VectorUtils.GetVector(leftProjected, rightProjected).IsAlmostEqualTo(lcDir))
                {
                    profileLeftSideCurves.Add(selectedLines[leftSideIndex]);
                    profileRightSideCurves.Add(selectedLines[rightSideIndex]);
                }
                else
                {
                    profileLeftSideCurves.Add(selectedLines[rightSideIndex]);
                    profileRightSideCurves.Add(selectedLines[leftSideIndex]);
                }

                return profileTopCurves;
            }
            catch
            {
            }

            return emptyCurves;
        }

        /// <summary>
        /// Returns the input list unchanged when the plain profile and the opening-aware profile
        /// have the same curve count. Otherwise it builds a new list of the opening-aware curves
        /// that Curve.Intersect reports as Equal to some bottom curve. A curve matching several
        /// bottom curves is added once per match, and an exception midway returns the curves
        /// collected so far.
        /// </summary>
        public static List<Curve> RecalculateProfileBottomCurves(HostObjectProfileInLayer wallsProfile, List<Curve> profileBottomCurves, Document doc)
        {
            var bottomCurves = profileBottomCurves;
            try
            {
                if (wallsProfile.Profile.Size != wallsProfile.ProfileWithOpenings.Size)
                {
                    bottomCurves = new List<Curve>();

                    foreach (Curve openingCurve in wallsProfile.ProfileWithOpenings)
                    {
                        foreach (var bottomCurve in profileBottomCurves)
                        {
                            var setComparisonResult = openingCurve.Intersect(bottomCurve);
                            if (setComparisonResult == SetComparisonResult.Equal)
                            {
                                bottomCurves.Add(openingCurve);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return bottomCurves;
        }
    }
}
