/*
 * Computes the geometry for placing opening family instances through beams, walls and floors, and
 * then sizes them. A line crossing a host is intersected with its faces, and the entry and exit
 * faces are picked by their nearness to the line's two end points. For walls and floors the pair
 * comes from the side or top and bottom layer faces instead. A separate path turns a width vector
 * into an in-plane rotation angle for the family instance. Sizes are enlarged using the horizontal
 * and vertical deltas against the thickness, then written into the instance's parameters and
 * recorded on the ElementPair. Most methods swallow exceptions and return their defaults.
 */
using FenveRex.Extentions.CutOpening.PersistenceData;
namespace FenveRex.Extentions.Common.Openings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Autodesk.Revit.DB;

    using FenveRex.Extentions.Common;
    using FenveRex.Extentions.Common.Openings.Serialization;
    using FenveRex.Extentions.CutOpening;
    using FenveRex.Extentions.BID.Openings;
    using FenveRex.Extentions.ExplodeWall;

    using NordeMex.GlobalConstants;
    using NordeMex.Geometry;
    using NordeMex.ElementUtils;
    using NordeMex.Utilities;

    using Autodesk.Revit.ApplicationServices;

    public static partial class CommonForPROandSimple
    {
        #region BID

        /// <summary>
        /// Appends either two faces with two points or nothing to the caller's lists; it never
        /// clears them. The transform-aware intersection is tried first, and a plain scan of all
        /// beam faces is the fallback.
        /// </summary>
        public static void GetOuterIntersectionDataFromBeam(
           Autodesk.Revit.UI.UIApplication _uiApp,
           Autodesk.Revit.DB.Element beam,
           Autodesk.Revit.DB.Line oLine,
           ref System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> outerIntersectionPoints,
           ref System.Collections.Generic.List<System.Tuple<Autodesk.Revit.DB.Face, Autodesk.Revit.DB.Transform>> outerFaces)
        {
            // The empty catch below makes every geometry failure silent, so callers must check how
            // much was appended.
            try
            {
                //do on points
                Transform tOuterIntersection = null;
                List<Face> lFaceOuterIntersection = null;
                // The returned points and the out face list are read by the same index, so point i
                // is taken to lie on face i.
                List<XYZ> lXyzOuterIntersection = NordeMex.Geometry.IntersectionUtils.FindIntersectionsMethodEPP(oLine, beam, out lFaceOuterIntersection, _uiApp.ActiveUIDocument.Document.Application, out tOuterIntersection);

                // At least two hits are needed to have distinct entry and exit faces.
                if (lXyzOuterIntersection != null && lXyzOuterIntersection.Count > 1)
                {
                    List<Tuple<Face, XYZ>> intersectingFaces = new List<Tuple<Face, XYZ>>();
                    for (int i = 0; i < lXyzOuterIntersection.Count; i++)
                    {
                        intersectingFaces.Add(new Tuple<Face, XYZ>(lFaceOuterIntersection[i], lXyzOuterIntersection[i]));
                    }
                    // Cuts the candidates down to the face nearest the line start and a different
                    // face nearest the line end.
                    intersectingFaces = FindNearestFacesToLineEndPoints(oLine, intersectingFaces);
                    if (intersectingFaces != null && intersectingFaces.Count == 2) //in case we found first two most intersectiong faces leave the function.
                    {
                        // Both faces share the single transform returned by the intersection call.
                        outerFaces.Add(new System.Tuple<Face, Transform>(intersectingFaces[0].Item1, tOuterIntersection));
                        outerIntersectionPoints.Add(intersectingFaces[0].Item2);

                        outerFaces.Add(new System.Tuple<Face, Transform>(intersectingFaces[1].Item1, tOuterIntersection));
                        outerIntersectionPoints.Add(intersectingFaces[1].Item2);

                        // Returning here skips the face-scan fallback.
                        return;
                    }
                }

                //do on faces
                List<Face> lFaceFacesByIntersecton = NordeMex.Geometry.FaceUtils.GetFacesAll(beam);
                // Fallback: every face of the beam is tested on its own, with no transform.
                if (lFaceFacesByIntersecton != null && lFaceFacesByIntersecton.Count > 1)
                {
                    // Only faces the line meets at exactly one point survive.
                    List<Tuple<Face, XYZ>> intersectingFaces = GetIntersectingFaces(oLine, lFaceFacesByIntersecton);
                    if (intersectingFaces != null && intersectingFaces.Count > 1)
                    {
                        intersectingFaces = FindNearestFacesToLineEndPoints(oLine, intersectingFaces);
                        if (intersectingFaces != null && intersectingFaces.Count == 2)
                        {
                            // No transform is known for these faces, so Item2 is null and
                            // consumers must handle that.
                            outerFaces.Add(new System.Tuple<Face, Transform>(intersectingFaces[0].Item1, null));
                            outerIntersectionPoints.Add(intersectingFaces[0].Item2);

                            outerFaces.Add(new System.Tuple<Face, Transform>(intersectingFaces[1].Item1, null));
                            outerIntersectionPoints.Add(intersectingFaces[1].Item2);

                            return;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns an empty list or exactly two items, never null. For example, a line from x=0 to
        /// x=10 that hits face A at x=2 and face B at x=8 gives [A, B]. If only one distinct face
        /// exists, the second lookup returns null and the result is empty.
        /// </summary>
        public static List<Tuple<Face, XYZ>> FindNearestFacesToLineEndPoints(Line oLine, List<Tuple<Face, XYZ>> intersectingFaces)
        {
            List<Tuple<Face, XYZ>> newFaceAndPoints = new List<Tuple<Face, XYZ>>();

            // The end at index 0 picks the entry face.
            Tuple<Face, XYZ> firstFace = GetFaceNearestToPoint(CurveUtils.GetEndPoint(oLine, 0), intersectingFaces);
            if (firstFace != null)
            {
                // Passing the first face as excluded ensures two different faces, even when one
                // intersection point is nearest to both ends.
                Tuple<Face, XYZ> secondFace = GetFaceNearestToPoint(CurveUtils.GetEndPoint(oLine, 1), intersectingFaces, firstFace.Item1);
                if (secondFace != null)
                {
                    newFaceAndPoints.Add(firstFace);
                    newFaceAndPoints.Add(secondFace);
                }
            }

            return newFaceAndPoints;
        }

        /// <summary>
        /// Linear scan for the smallest DistanceTo. Because the test is strict, ties keep the
        /// earlier item. Returns null when the list is empty or holds only the excluded face.
        /// Exclusion uses NewWallInformation.IsFacesEqual, not reference equality.
        /// </summary>
        public static Tuple<Face, XYZ> GetFaceNearestToPoint(XYZ point, List<Tuple<Face, XYZ>> facesWithIntersectionPoints, Face ommitFace = null)
        {
            Tuple<Face, XYZ> faceWithPoint = null;

            double distGlobal = double.MaxValue;
            foreach (var item in facesWithIntersectionPoints)
            {
                double distLoc = item.Item2.DistanceTo(point);
                if (distLoc < distGlobal)
                {
                    // A skipped face leaves distGlobal unchanged, so a farther, non-excluded face
                    // later in the list can still win.
                    if (ommitFace != null && NewWallInformation.IsFacesEqual(ommitFace, item.Item1))
                    { }
                    else
                    {
                        faceWithPoint = item;
                        distGlobal = distLoc;
                    }
                }
            }

            return faceWithPoint;
        }

        /// <summary>
        /// Pairs each face with its single intersection point. Faces that the line misses or meets
        /// at more than one point are dropped.
        /// </summary>
        public static List<Tuple<Face, XYZ>> GetIntersectingFaces(Line oLine, List<Face> beamFaces)
        {
            List<Tuple<Face, XYZ>> iFaces = new List<Tuple<Face, XYZ>>();
            foreach (var oBeamFace in beamFaces)
            {
                List<XYZ> points = IntersectionUtils.GetIntersections(oLine, oBeamFace);
                if (points != null && points.Count == 1)
                {
                    iFaces.Add(new Tuple<Face, XYZ>(oBeamFace, points[0]));
                }
            }

            return iFaces;
        }

        #endregion BID

        #region General methods

        /// <summary>
        /// Returns true when no location line can be derived, so an unknown axis counts as
        /// collinear. It returns false if an exception is thrown.
        /// </summary>
        public static bool CheckLocationLineColinearityWithBeamLocationLine(Autodesk.Revit.DB.Line oLine, Autodesk.Revit.DB.Element beam)
        {
            bool result = false;

            try
            {
                Line oLocLineBeam = GetLocationCurveForBeam(beam);
                if (oLocLineBeam != null)
                {
                    result = NordeMex.Geometry.CurveUtils.IsCollinearCurves(oLine, oLocLineBeam);
                }
                else
                {
                    // With no beam line there is nothing to compare, so the check passes.
                    result = true;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Returns the beam's straight location line if it has one. For a point-placed family
        /// instance it builds a line along the instance's BasisZ. Otherwise it returns null, which
        /// includes curved location curves, because the cast to Line yields null.
        /// </summary>
        public static Line GetLocationCurveForBeam(Autodesk.Revit.DB.Element beam)
        {
            Line line = null;

            try
            {
                if (beam.Location != null)
                {
                    if (beam.Location is LocationCurve)
                    {
                        line = ((beam.Location as LocationCurve).Curve as Line);
                    }
                    else if (beam is FamilyInstance && beam.Location is LocationPoint)
                    {
                        FamilyInstance oFamilyInstanceBeam = beam as FamilyInstance;
                        if (oFamilyInstanceBeam != null)
                        {
                            Transform tFamilyInstanceBeam = oFamilyInstanceBeam.GetTransform();
                            if (tFamilyInstanceBeam != null)
                            {
                                XYZ ptStart = (beam.Location as LocationPoint).Point;
                                // Only the direction of this synthetic line matters to callers
                                // such as the collinearity test; its length is a fixed 3 internal
                                // units.
                                XYZ ptEnd = tFamilyInstanceBeam.BasisZ * 3d + ptStart;
                                line = LineUtils.NewLineBound(ptStart, ptEnd);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return line;
        }

        #endregion General methods

        #region reinsert
        /// <summary>
        /// Dispatches on host type; only walls and floors or ceilings are handled. For any other
        /// host, or a non-HostObject element, the ref arguments are left exactly as passed.
        /// </summary>
        public static void FindOpeningInsertionData(Element oHostElement,
            ref List<Face> lFace,
            Line oLine,
            ref List<XYZ> points)
        {
            HostObject hostObject = oHostElement as HostObject;
            if (hostObject != null)
            {
                if (oHostElement is Wall)
                {
                    FindOpeningInsertionDataForWall(oHostElement, ref lFace, oLine, ref points, hostObject);
                }
                else if (oHostElement is CeilingAndFloor || oHostElement is Autodesk.Revit.DB.Floor)
                {
                    FindOpeningInsertionDataForCeilingOrFloor(oHostElement, ref lFace, oLine, ref points, hostObject);
                }
            }
        }

        /// <summary>
        /// Finds where the line crosses a top-layer face and a bottom-layer face. The caller's
        /// lists are replaced only when both are found. The order is top first, then bottom, for
        /// both the points and the faces.
        /// </summary>
        private static void FindOpeningInsertionDataForCeilingOrFloor(Element oHostElement, 
            ref List<Face> lFace,
            Line oLine,
            ref List<XYZ> points, HostObject hostObject)
        {
            List<PlanarFace> sideFacesUp = FloorUtils.GetPlanarFaces(hostObject, FloorUtils.LayerType.Top);
            List<PlanarFace> sideFacesDown = FloorUtils.GetPlanarFaces(hostObject, FloorUtils.LayerType.Bottom);

            PlanarFace oFaceUp = null;
            PlanarFace oFaceDown = null;
            XYZ pFaceUp = null;
            XYZ pFaceDown = null;

            if (sideFacesUp != null && sideFacesUp.Count > 0)
            {
                GetPlanarFaceIfLineIntersectsItsPlane(oHostElement.Document, oLine, sideFacesUp, ref oFaceUp, ref pFaceUp);
            }
            if (sideFacesDown != null && sideFacesDown.Count > 0)
            {
                GetPlanarFaceIfLineIntersectsItsPlane(oHostElement.Document, oLine, sideFacesDown, ref oFaceDown, ref pFaceDown);
            }

            // If either side has no hit, the caller's lists are left untouched rather than
            // half-filled.
            if (oFaceUp != null && oFaceDown != null)
            {
                points = new List<XYZ>();
                points.Add(pFaceUp);
                points.Add(pFaceDown);

                lFace = new List<Face>();
                lFace.Add(oFaceUp);
                lFace.Add(oFaceDown);

                // The face list is then replaced by whatever GetFacesWithReferences returns for
                // these two faces.
                lFace = NewWallInformation.GetFacesWithReferences(oHostElement, lFace, null);
            }
        }

        /// <summary>
        /// Same pattern as the floor version, but it uses the wall's interior and exterior shell
        /// faces.
        /// </summary>
        private static void FindOpeningInsertionDataForWall(Element oHostElement,
            ref List<Face> lFace, 
            Line oLine,
            ref List<XYZ> points, HostObject hostObject)
        {
            List<PlanarFace> sideFacesInt = FenveRex.Extentions.BID.WallJoins.WallUtilities.GetWallSidePlanarFaces(hostObject, ShellLayerType.Interior);
            List<PlanarFace> sideFacesExt = FenveRex.Extentions.BID.WallJoins.WallUtilities.GetWallSidePlanarFaces(hostObject, ShellLayerType.Exterior);

            PlanarFace oFaceInt = null;
            PlanarFace oFaceExt = null;
            XYZ pFaceInt = null;
            XYZ pFaceExt = null;

            if (sideFacesInt != null && sideFacesInt.Count > 0)
            {
                GetPlanarFaceIfLineIntersectsItsPlane(oHostElement.Document, oLine, sideFacesInt, ref oFaceInt, ref pFaceInt);
            }
            if (sideFacesExt != null && sideFacesExt.Count > 0)
            {
                GetPlanarFaceIfLineIntersectsItsPlane(oHostElement.Document, oLine, sideFacesExt, ref oFaceExt, ref pFaceExt);
            }

            if (oFaceInt != null && oFaceExt != null)
            {
                points = new List<XYZ>();
                // Exterior comes first and interior second, the reverse position of the floor
                // version's top-then-bottom. Consumers index these lists as [0] and [1].
                points.Add(pFaceExt);
                points.Add(pFaceInt);

                lFace = new List<Face>();
                lFace.Add(oFaceExt);
                lFace.Add(oFaceInt);

                lFace = NewWallInformation.GetFacesWithReferences(oHostElement, lFace, null);
            }
        }

        /// <summary>
        /// Stops at the first face in the list whose plane the line crosses. The ref outputs hold
        /// the last attempt, so when nothing is hit both end up null.
        /// </summary>
        private static void GetPlanarFaceIfLineIntersectsItsPlane(Autodesk.Revit.DB.Document doc, Line oLine, List<PlanarFace> sideFaces, ref PlanarFace face, ref XYZ intersection)
        {
            try
            {
                foreach (PlanarFace planarFace in sideFaces)
                {
                    // Each attempt overwrites intersection, including resetting it to null on a
                    // miss.
                    GetPlanarFaceIfLineIntersectsItsPlane(doc, oLine, ref face, ref intersection, planarFace);
                    if (face != null)
                    {
                        break;
                    }
                }
            }
            catch { }
        }

        private static void GetPlanarFaceIfLineIntersectsItsPlane(Document doc, Line oLine, ref PlanarFace face, ref XYZ intersection, PlanarFace planarFace)
        {
            // The test is against the infinite plane through the face origin with the face normal.
            // No check against the face's edges is made here.
            Plane oPlane = PlaneUtils.NewPlane(doc.Application.Create, planarFace.Normal, planarFace.Origin);

            intersection = NordeMex.Geometry.IntersectionUtils.LinePlaneIntersection(oPlane, oLine);
            // On a miss, face is left as it was and only intersection becomes null.
            if (intersection == null)
            {
                oPlane = null;
                return;
            }
            face = planarFace;
        }
        #endregion reinsert

        #region family

        /// <summary>
        /// Wrapper over the vector overload. Any exception, such as a null mepWH, gives 0.
        /// </summary>
        public static double GetFamilyRotateAngle(FenveRex.Extentions.InsertElements.InsertElements.MepCurveWHVectors mepWH, Autodesk.Revit.DB.FamilyInstance oFamilyInstance)
        {
            try
            {
                return GetFamilyRotateAngle(mepWH.WidthVector, oFamilyInstance);
            }
            catch { }
            return 0d;
        }

        /// <summary>
        /// Measures the angle in the XY plane between the instance's hand orientation and the width
        /// vector, using the facing angle to pick the side. For example, with hand (1,0), facing
        /// (0,1) and width (0,1), the hand angle is π/2 and the facing angle is 0. That gives 3π/2,
        /// which is folded to π/2.
        /// </summary>
        public static double GetFamilyRotateAngle(XYZ widthVector, FamilyInstance oFamilyInstance)
        {
            double fRotateAngle = 0d;

            try
            {
                fRotateAngle = PointUtils.GetXYZWithZ(oFamilyInstance.HandOrientation, 0).AngleTo(PointUtils.GetXYZWithZ(widthVector, 0));
                double fFacingAngle = PointUtils.GetXYZWithZ(oFamilyInstance.FacingOrientation, 0).AngleTo(PointUtils.GetXYZWithZ(widthVector, 0));
                // AngleTo is unsigned, within 0 to π. When the width vector is on the facing side,
                // the angle is mirrored to 2π minus itself.
                if (fFacingAngle <= Math.PI / 2)
                {
                    fRotateAngle = 2 * Math.PI - fRotateAngle;
                }

                // Angles past π/2 are shifted down by π, so a width vector and its reverse give
                // the same result. For example, 3π/2 becomes π/2.
                if (fRotateAngle > Math.PI / 2)
                {
                    fRotateAngle = -(Math.PI - fRotateAngle);
                }

                // Parallel alignment ends up as 0. For example, width (1,0) with hand (1,0) gives
                // 0, then 2π, then π, and this check resets it to 0.
                if (DoubleUtilities.IsDoublesEqual(2 * Math.PI, fRotateAngle) ||
                    DoubleUtilities.IsDoublesEqual(Math.PI, fRotateAngle))
                {
                    fRotateAngle = 0;
                }
            }
            catch
            {
            }

            return fRotateAngle;
        }
        #endregion family

        #region dimentions

        /// <summary>
        /// also wall can be here
        /// as usual floor case only
        /// </summary>
        public static Face GetPointAndFaceForRoofFloor(List<Face> lFace, List<XYZ> points, ref XYZ pTmp)
        {
            // Takes the higher of the first two points, with ties going to the first, and returns
            // the face at the same index. It falls back to lFace[0] when only one face exists. For
            // example, Z values of 10 and 12 choose points[1] and lFace[1]. At least two points
            // and one face are required, and nothing here catches a failure.
            Face oFace = lFace[0];
            if (points[0].Z >= points[1].Z)
            {
                pTmp = points[0];
            }
            else
            {
                pTmp = points[1];
                if (lFace.Count > 1)
                {
                    oFace = lFace[1];
                }
            }

            return oFace;
        }

        /// <summary>
        /// Writes the cut offset, size parameters and depth into the instance according to
        /// CurrentElementForm. It also records the written sizes in Main.InsertedDimentions,
        /// creating that object on first use. Any exception stops the remaining writes silently.
        /// </summary>
        public static void SetOpeningDimmensionsAndParametersPro(ElementPair Main, FamilyInstance oFamilyInstance,
            double _object_width, double _object_height, double _horizontal_delta, double _vertical_d, double _wallThickness)
        {
            try
            {
                switch (Main.CurrentElementForm)
                {
                    case OpeningShape.Round:
                        {
                            // With a round source element, the height becomes the width so both
                            // axes start from the same size.
                            if (Main.ElementForm == OpeningShape.Round)
                            {
                                _object_width = _object_height;
                            }

                            // Uses the same formula as GetWHRecalculated: kh = w·dh/t, r2 = √(w² +
                            // kh²), and the final width is 2·r2 + dh. For example, w=1, dh=0.5 and
                            // t=1 give kh=0.5, r2≈1.118 and a width of about 2.736. A zero
                            // thickness makes these values non-finite.
                            double _horizontal_kh = _object_width * _horizontal_delta / _wallThickness;
                            double r2 = Math.Sqrt(Math.Pow(_object_width, 2) + Math.Pow(_horizontal_kh, 2));
                            double r22 = 0.0;
                            double _vertical_kh = _object_height * _vertical_d / _wallThickness;
                            // Vertical deltas of 0.01 or less skip the slope term, but _vertical_d
                            // is still added to the final height. The width has no such threshold.
                            if (_vertical_d > 0.01)
                                r22 = Math.Sqrt(Math.Pow(_object_height, 2) + Math.Pow(_vertical_kh, 2));
                            else
                                r22 = _object_height;

                            //set offset
                            Parameter opOffset = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_CutOffset);
                            if (opOffset != null && opOffset.StorageType == StorageType.Double)
                            {
                                opOffset.Set(Main.CutOffset);
                            }

                            //set width
                            Parameter opWidth = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.b_ParameterName);
                            if (opWidth != null && opWidth.StorageType == StorageType.Double)
                            {
                                double ddim2 = 0;
                                ddim2 = r2 * 2 + _horizontal_delta;
                                opWidth.Set(ddim2);

                                // In this branch, Dim2 stores the written width and Dim1 the
                                // written height.
                                if (Main.InsertedDimentions == null)
                                {
                                    Main.InsertedDimentions = new DimensionsInfo();
                                }

                                Main.InsertedDimentions.Dim2 = ddim2;
                            }

                            //set height
                            Parameter opHeight = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.h_ParameterName);
                            if (opHeight != null)
                            {
                                double ddim1 = 0;
                                if (opHeight.StorageType == StorageType.Double)
                                {
                                    ddim1 = r22 * 2 + _vertical_d;
                                    opHeight.Set(ddim1);

                                    if (Main.InsertedDimentions == null)
                                    {
                                        Main.InsertedDimentions = new DimensionsInfo();
                                    }

                                    Main.InsertedDimentions.Dim1 = ddim1;
                                }
                            }

                            //set depth
                            Parameter opDepth = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_Depth);
                            if (opDepth != null)
                            {
                                // Depth is written without a storage-type check. A failure lands
                                // in the outer catch.
                                opDepth.Set(_wallThickness);
                            }
                        }
                        break;
                    case OpeningShape.Rectangle:
                        {
                            //set offset
                            Parameter opOffset = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_CutOffset);
                            if (opOffset != null && opOffset.StorageType == StorageType.Double)
                            {
                                opOffset.Set(Main.CutOffset);
                            }

                            //set diamert
                            Parameter opDiameter = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.D_ParameterName);
                            if (opDiameter != null && opDiameter.StorageType == StorageType.Double)
                            {
                                double _object_width_recalculated;
                                double _object_height_recalculated;
                                // Width and height are enlarged exactly as in the Round branch
                                // before any diameter is derived from them.
                                GetWHRecalculated(_object_width, _object_height, _horizontal_delta, _vertical_d, _wallThickness, out _object_width_recalculated, out _object_height_recalculated);

                                if (Main.ElementForm == OpeningShape.Rectangle)
                                {
                                    // Worked example: a recalculated 3 by 4 with an offset of 0.5
                                    // gives √(4² + 5²) ≈ 6.403, which becomes 5.403 after the
                                    // offset is subtracted.
                                    double recalculate = Math.Sqrt(Math.Pow(_object_width_recalculated + Main.CutOffset*2, 2) + Math.Pow(_object_height_recalculated + Main.CutOffset * 2, 2)); //diagonal of rectangle with additional offset
                                    recalculate = recalculate - Main.CutOffset * 2; // attempted correction
                                    opDiameter.Set(recalculate);

                                    if (Main.InsertedDimentions == null)
                                    {
                                        Main.InsertedDimentions = new DimensionsInfo();
                                    }
                                    Main.InsertedDimentions.Dim1 = recalculate;
                                }
                                else
                                {
                                    // This initial value is overwritten at once, but reading
                                    // Main.Dimentions still throws if it is null. In that case the
                                    // catch skips this Set and the depth write.
                                    double newDim = Main.Dimentions.Dim1;

                                    // For non-rectangular sources, the diameter is the larger of
                                    // the two enlarged sides.
                                    newDim = Math.Max(_object_width_recalculated, _object_height_recalculated);

                                    opDiameter.Set(newDim);

                                    if (Main.InsertedDimentions == null)
                                    {
                                        Main.InsertedDimentions = new DimensionsInfo();
                                    }
                                    Main.InsertedDimentions.Dim1 = newDim;
                                }
                            }

                            //set depth
                            Parameter opDepth = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_Depth);
                            if (opDepth != null)
                            {
                                opDepth.Set(_wallThickness);
                            }
                        }
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enlarges a width and height for the horizontal and vertical deltas relative to
        /// thickness. With zero deltas the outputs are exactly 2w and 2h. Worked example: w=2, h=1,
        /// dh=0.4, dv=0.2 and t=0.8 give kh=1, r2≈2.236 and a width of about 4.872. They also give
        /// a vertical kh of 0.25, r22≈1.031 and a height of about 2.262.
        /// </summary>
        public static void GetWHRecalculated(double _object_width, double _object_height, double _horizontal_delta, double _vertical_d, double _wallThickness,
            out double width, out double height)
        {
            double _horizontal_kh = _object_width * _horizontal_delta / _wallThickness;
            double r2 = Math.Sqrt(Math.Pow(_object_width, 2) + Math.Pow(_horizontal_kh, 2));
            double r22 = 0.0;
            double _vertical_kh = _object_height * _vertical_d / _wallThickness;
            // The same 0.01 threshold as the Round branch applies, so small vertical deltas leave
            // r22 equal to the height.
            if (_vertical_d > 0.01)
                r22 = Math.Sqrt(Math.Pow(_object_height, 2) + Math.Pow(_vertical_kh, 2));
            else
                r22 = _object_height;

            //set width
            width = r2 * 2 + _horizontal_delta;

            //set height
            height = r22 * 2 + _vertical_d;
        }
        #endregion dimentions
        #region validate
        /// <summary>
        /// Rectangles check Dim2 against MinWidth and Dim1 against MinHeight; other shapes check
        /// Dim1 against MinDiameter. A minimum equal to 0 disables its check.
        /// </summary>
        internal static bool IsDimensionsValid(ElementPair oElementPair, double MinWidth,
            double MinHeight, double MinDiameter)
        {
            try
            {
                if (oElementPair.ElementForm == OpeningShape.Rectangle)
                {
                    if (!DoubleUtilities.IsDoublesEqual(MinWidth, 0) &&
                        oElementPair.Dimentions.Dim2 < MinWidth)
                    {
                        return false;
                    }
                    if (!DoubleUtilities.IsDoublesEqual(MinHeight, 0) &&
                        oElementPair.Dimentions.Dim1 < MinHeight)
                    {
                        return false;
                    }
                }
                else
                {
                    if (!DoubleUtilities.IsDoublesEqual(MinDiameter, 0) &&
                        oElementPair.Dimentions.Dim1 < MinDiameter)
                    {
                        return false;
                    }
                }
            }
            catch { }

            return true;
        }

        #endregion validate
    }
}
