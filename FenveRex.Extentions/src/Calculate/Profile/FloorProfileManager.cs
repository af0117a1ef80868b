namespace FenveRex.Extentions.Calculate.Profile
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;

    using NordeMex.ElementUtils;
    using NordeMex.Geometry;
    using NordeMex.Geometry.Comparers;

    /// <summary>
    /// Splits a floor's layer profile into top, bottom, left and right edges, measured along the
    /// floor's start-to-end direction.
    /// </summary>
    public class FloorProfileManager : BaseProfileManager
    {
        /// <summary>
        /// Returns the top curves; the four out lists are always assigned, and any exception yields
        /// empty lists. leftDir is not read here.
        /// </summary>
        public static List<Curve> GetProfileSidesREF(Document doc, Floor floor, HostObjectProfileInLayer floorsProfile, out List<Curve> profileBottomCurves, out List<Curve> profileBottomCurvesUnCut, out List<Curve> profileLeftSideCurves, out List<Curve> profileRightSideCurves, XYZ leftDir)
        {
            var profile = floorsProfile.Profile;
            var list = new List<Curve>();
            profileBottomCurves = new List<Curve>();
            profileBottomCurvesUnCut = new List<Curve>();
            profileLeftSideCurves = new List<Curve>();
            profileRightSideCurves = new List<Curve>();
            var selectedLines = new List<Curve>();
            try
            {
                var lcDir = FloorUtils.GetFloorStartToEndDirection(floor);
                // Unbound line through the origin along the floor direction; curve midpoints are
                // projected onto it so they can be ordered along the span.
                var line = LineUtils.NewLineUnbound(XYZ.Zero, lcDir);
                var middlePointOfCurve = CurveUtils.GetMiddlePointOfCurve(LocationUtils.GetLocationCurveCurve(floor));
                var list2 = new List<XYZ>();
                foreach (Curve curve in profile)
                {
                    var pointProjected = ProjectionUtils.GetPointProjected(line, CurveUtils.GetMiddlePointOfCurve(curve));
                    if (pointProjected != null)
                    {
                        list2.Add(pointProjected);
                    }
                }
                // Sorting by distance from a point 1000 units behind the origin along lcDir orders
                // projections along the span, as long as the profile lies within that range of the
                // origin.
                list2 = list2.OrderBy(x => x.DistanceTo(XYZ.Zero + (lcDir * -1000.0))).ToList();
                // The centre is recomputed as the midpoint of the two extreme projections, e.g.
                // projections at 2 and 10 give 6, replacing the location-curve midpoint.
                middlePointOfCurve = PointUtils.GetMiddlePoint(list2.First(), list2.Last());
                var num = double.MinValue;
                var num2 = double.MinValue;
                Curve leftSide = null;
                Curve rightSide = null;
                foreach (Curve curve2 in profile)
                {
                    selectedLines.Add(curve2);
                    var pointProjected2 = ProjectionUtils.GetPointProjected(line, CurveUtils.GetMiddlePointOfCurve(curve2));
                    if (pointProjected2 != null)
                    {
                        var vector = VectorUtils.GetVector(middlePointOfCurve, pointProjected2);
                        // Curves whose projection lies ahead of the centre along the floor
                        // direction compete for leftSide, all others for rightSide; the farthest
                        // wins, and on a tie the later curve wins (>=).
                        if (vector.IsAlmostEqualTo(line.Direction))
                        {
                            if (middlePointOfCurve.DistanceTo(pointProjected2) >= num)
                            {
                                num = middlePointOfCurve.DistanceTo(pointProjected2);
                                leftSide = curve2;
                            }
                        }
                        else if (middlePointOfCurve.DistanceTo(pointProjected2) >= num2)
                        {
                            num2 = middlePointOfCurve.DistanceTo(pointProjected2);
                            rightSide = curve2;
                        }
                    }
                }

                var list3 = new List<Curve>();
                // A three-curve profile (a triangle) has one side plus two remaining curves that
                // become top and bottom.
                if (profile.Size == 3)
                {
                    var num3 = -1;
                    var num4 = -1;
                    if (leftSide != null)
                    {
                        try
                        {
                            num3 = selectedLines.FindIndex(x => IsCurvesEqual(x, leftSide));
                        }
                        catch
                        {
                        }
                    }

                    if (rightSide != null)
                    {
                        try
                        {
                            num4 = selectedLines.FindIndex(x => IsCurvesEqual(x, rightSide));
                        }
                        catch
                        {
                        }
                    }

                    var flag = true;
                    // If no left side was found, or the right side is vertical, the right side's
                    // index is used as the side instead.
                    if (num3 == -1)
                    {
                        flag = false;
                    }

                    try
                    {
                        // An index of -1 throws here; the catch leaves flag unchanged.
                        if (profile[num4] is Line line2
                            && (line2.Direction.IsAlmostEqualTo(XYZ.BasisZ) || line2.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate())))
                        {
                            flag = false;
                        }
                    }
                    catch
                    {
                    }

                    var num5 = num3;
                    if (!flag)
                    {
                        num5 = num4;
                    }

                    // The two curves other than the side are split between top and bottom, then
                    // reordered by average Z below.
                    if (num5 == 0)
                    {
                        list3.Add(selectedLines[1]);
                        profileBottomCurves.Add(selectedLines[2]);
                    }
                    else if (num5 == 1)
                    {
                        list3.Add(selectedLines[0]);
                        profileBottomCurves.Add(selectedLines[2]);
                    }
                    else if (num5 == 2)
                    {
                        list3.Add(selectedLines[0]);
                        profileBottomCurves.Add(selectedLines[1]);
                    }

                    var num6 = list3.Sum(x => AverageZOfCurve(x));
                    var num7 = profileBottomCurves.Sum(x => AverageZOfCurve(x));
                    // The list with the higher average Z is made the top.
                    if (num6 < num7)
                    {
                        var list4 = list3;
                        list3 = profileBottomCurves;
                        profileBottomCurves = list4;
                    }

                    profileBottomCurvesUnCut = profileBottomCurves;
                    // The uncut bottom keeps the curves before openings are taken into account.
                    profileBottomCurves = RecalculateProfileBottomCurves(floorsProfile, profileBottomCurves, doc);
                    profileLeftSideCurves.Add(selectedLines[num5]);
                    return list3;
                }

                // From here on both sides must have been found; an index of -1 fails later and the
                // catch returns empty lists.
                var num8 = selectedLines.FindIndex(x => IsCurvesEqual(x, leftSide));
                var num9 = selectedLines.FindIndex(x => IsCurvesEqual(x, rightSide));
                // Curves between the two side indices in profile order become top or bottom
                // depending on which index is larger, relying on the profile being a closed loop.
                if (num8 != 0 || num9 != 0)
                {
                    for (var i = 0; i < selectedLines.Count; i++)
                    {
                        if (i != num8 && i != num9)
                        {
                            if (num9 > num8)
                            {
                                if (i > num9 || i < num8)
                                {
                                    list3.Add(selectedLines[i]);
                                }
                                else if (i > num8 || i < num9)
                                {
                                    profileBottomCurves.Add(selectedLines[i]);
                                }
                            }
                            else if (i > num8 || i < num9)
                            {
                                profileBottomCurves.Add(selectedLines[i]);
                            }
                            else if (i > num9 || i < num8)
                            {
                                list3.Add(selectedLines[i]);
                            }
                        }
                    }
                }

                var hostObjectBottomToTopVector = HostObjectUtilities.GetHostObjectBottomToTopVector(floor);
                var xyz_ByDirectionComparer = new XYZ_ByDirectionComparer(hostObjectBottomToTopVector, doc);
                // The bottom-to-top comparer decides which group is on top; if the first top start
                // point compares below the first bottom start point, the groups are swapped.
                if (xyz_ByDirectionComparer.Compare(CurveUtils.GetEndPoint(list3[0], 0), CurveUtils.GetEndPoint(profileBottomCurves[0], 0)) == -1)
                {
                    var list5 = list3;
                    list3 = profileBottomCurves;
                    profileBottomCurves = list5;
                }

                profileBottomCurvesUnCut = profileBottomCurves;
                var line3 = LineUtils.NewLineUnbound(XYZ.Zero, lcDir);
                var curve3 = selectedLines[num8];
                var curve4 = selectedLines[num9];
                var pointProjected3 = ProjectionUtils.GetPointProjected(line3, CurveUtils.GetMiddlePointOfCurve(curve3));
                var pointProjected4 = ProjectionUtils.GetPointProjected(line3, CurveUtils.GetMiddlePointOfCurve(curve4));
                // Left and right are assigned so that left to right runs along the floor
                // direction.
                if (VectorUtils.GetVector(pointProjected3, pointProjected4).IsAlmostEqualTo(lcDir))
                {
                    profileLeftSideCurves.Add(selectedLines[num8]);
                    profileRightSideCurves.Add(selectedLines[num9]);
                }
                else
                {
                    profileLeftSideCurves.Add(selectedLines[num9]);
                    profileRightSideCurves.Add(selectedLines[num8]);
                }

                return list3;
            }
            catch
            {
            }

            return list;
        }

        /// <summary>
        /// When openings change the curve count, the bottom is replaced by the opening-aware curves
        /// that coincide (Intersect == Equal) with a bottom curve; otherwise the input list is
        /// returned as is.
        /// </summary>
        public static List<Curve> RecalculateProfileBottomCurves(HostObjectProfileInLayer wallsProfile, List<Curve> profileBottomCurves, Document doc)
        {
            var list = profileBottomCurves;
            try
            {
                if (wallsProfile.Profile.Size != wallsProfile.ProfileWithOpenings.Size)
                {
                    list = new List<Curve>();

                    foreach (Curve curve3 in wallsProfile.ProfileWithOpenings)
                    {
                        foreach (var curve4 in profileBottomCurves)
                        {
                            var setComparisonResult = curve3.Intersect(curve4);
                            if (setComparisonResult == SetComparisonResult.Equal)
                            {
                                list.Add(curve3);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return list;
        }
    }
}
