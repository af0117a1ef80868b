/*
 * Reads, rewrites, copies and splits the straight location lines of elements, and also checks
 * whether a family symbol is point based. The two Recalculated readers adjust the location curve
 * by category: generic models are raised by their elevation parameter, and structural framing
 * endpoints are passed to beam helpers. The methods that edit elements change the document, so
 * they must run inside an open transaction. Failures are written to the debug log and reported as
 * null, or as no change.
 */
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils.GeometryUtils
{
    public static class LocationExtensionUtils
    {
        /// <summary>
        /// An element without a category returns null. Categories other than generic model and
        /// structural framing get their location curve back unchanged.
        /// </summary>
        public static Curve GetLocationCurveCurveRecalculated(this Element element)
        {
            try
            {
                if (element.Category == null)
                {
                    return null;
                }
                var curve = LocationUtils.GetLocationCurveCurve(element);
                if (element.Category.Id.IntegerValue == GlobalConstantsCategories.GenericModel)
                {
                    try
                    {
                        // Example: endpoints at Z = 0 and Z = 2 with an elevation of 3 become Z =
                        // 3 and Z = 5. X and Y are kept.
                        var height = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                        var p1 = curve.GetEndPoint(0);
                        var p2 = curve.GetEndPoint(1);
                        return LineUtils.NewLineBound(PointUtils.GetXYZWithZ(p1, p1.Z + height), PointUtils.GetXYZWithZ(p2, p2.Z + height));
                    }
                    catch
                    {

                    }
                }
                else if (element.Category.Id.IntegerValue == GlobalConstantsCategories.StructuralFraming)
                {
                    // Beam
                    var p1 = BeamUtils.RecalculateBeamPoint(element, curve.GetEndPoint(0));
                    // The result is always a bound line between the two recalculated points, even
                    // if the original location curve was not a line.
                    var p2 = BeamUtils.RecalculateBeamPoint(element, curve.GetEndPoint(1));
                    return LineUtils.NewLineBound(p1, p2);
                }
                return curve;
            }
            catch (System.Exception exception)
            {
                DebugUtils.WriteLine(" GetLocationCurveCurveRecalculated(Element element)  ", exception);
            }

            return null;
        }

        /// <summary>
        /// Same steps as GetLocationCurveCurveRecalculated; only the framing branch differs,
        /// sending endpoints to RecalculateBeamPointToBottomFace.
        /// </summary>
        public static Curve GetLocationCurveCurveRecalculatedToBottom(Element element)
        {
            try
            {
                if (element.Category == null)
                {
                    return null;
                }
                var curve = LocationUtils.GetLocationCurveCurve(element);
                if (element.Category.Id.IntegerValue == GlobalConstantsCategories.GenericModel)
                {
                    try
                    {
                        var height = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                        var p1 = curve.GetEndPoint(0);
                        var p2 = curve.GetEndPoint(1);
                        return LineUtils.NewLineBound(PointUtils.GetXYZWithZ(p1, p1.Z + height), PointUtils.GetXYZWithZ(p2, p2.Z + height));
                    }
                    catch
                    {

                    }
                }
                else if (element.Category.Id.IntegerValue == GlobalConstantsCategories.StructuralFraming)
                {
                    // Beam
                    var p1 = BeamUtils.RecalculateBeamPointToBottomFace(element, curve.GetEndPoint(0));
                    var p2 = BeamUtils.RecalculateBeamPointToBottomFace(element, curve.GetEndPoint(1));
                    return LineUtils.NewLineBound(p1, p2);
                }
                return curve;
            }
            catch (System.Exception exception)
            {
                DebugUtils.WriteLine(" GetLocationCurveCurveRecalculated(Element element)  ", exception);
            }

            return null;
        }

        /// <summary>
        /// Copies the element by the offset from its current start point to point1, then sets the
        /// copy's location to point1→point2. Example: start (0,0,0) and point1 (5,0,0) give a copy
        /// offset of (5,0,0). A location that is not a Line makes the cast null, the exception is
        /// logged and null is returned.
        /// </summary>
        public static Element CopyElementOfLocationLine(Element pipe, XYZ point1, XYZ point2)
        {
            try
            {
                Element copy = null;
                Document document = pipe.Document;
                var lineOld = LocationUtils.GetLocationCurveCurve(pipe) as Line;
                var p = lineOld.GetEndPoint(0);
                var transform = point1 - p;
                copy = TransformationUtils.CopyElement(pipe, transform);
                if (copy != null)
                {
                    LocationCurve locationCurve = LocationUtils.GetLocationCurve(copy);
                    Line lineNew = LineUtils.NewLineBound(point1, point2);
                    locationCurve.Curve = lineNew;
                }

                // Runs even when the copy failed, so the document and active view are regenerated
                // in both cases.
                DocumentRefreshUtils.RegenerateWithRefreshActiveView(document);

                return copy;
            }
            catch (System.Exception exception)
            {
                DebugUtils.WriteLine(" CopyElementOfLocationLine(Element pipe, XYZ point1, XYZ point2)  ", exception);
            }
            return null;
        }

        /// <summary>
        /// An element whose Location is not a LocationCurve throws inside the try, which is logged,
        /// and the element is left unchanged.
        /// </summary>
        public static void ChangeLocationLine(Element element, XYZ point1, XYZ point2)
        {
            try
            {
                LocationCurve locationCurve = element.Location as LocationCurve;
                Line lineNew = LineUtils.NewLineBound(point1, point2);
                locationCurve.Curve = lineNew;
            }
            catch (System.Exception exception)
            {
                DebugUtils.WriteLine(" aaaa  ", exception);
            }
        }

        /// <summary>
        /// Splits a straight element at a point on its location line. The original keeps
        /// start→point and a copy takes point→end. Example: a line from (0,0,0) to (10,0,0) split
        /// at (4,0,0) leaves the original at (0,0,0)–(4,0,0) and returns a copy spanning
        /// (4,0,0)–(10,0,0).
        /// </summary>
        public static Element SplitElement(Element element, XYZ point)
        {
            try
            {
                Element copy = null;
                Document document = element.Document;
                Curve lc = LocationUtils.GetLocationCurveCurve(element);  
                XYZ lc1 = lc.GetEndPoint(0);
                XYZ lc2 = lc.GetEndPoint(1);

                XYZ prjPoint = ProjectionUtils.GetPointProjected(lc, point);

                // The split happens only when the point lies within 0.001 of the curve and more
                // than 0.001 from both ends; otherwise nothing changes and null is returned.
                if ( prjPoint.DistanceTo(point) < 0.001 && prjPoint.DistanceTo(lc1) > 0.001 && prjPoint.DistanceTo(lc2) > 0.001)
                {
                    var lineOld = LocationUtils.GetLocationCurveCurve(element) as Line;
                    LocationCurve locationCurve = LocationUtils.GetLocationCurve(element);
                    if (lineOld != null)
                    {
                        // Change Line
                        Line newLine = LineUtils.NewLineBound(lc1, prjPoint);
                        locationCurve.Curve = newLine;
                        // Regeneration after shortening lets the copy start from the updated
                        // geometry before its own location is reset.
                        DocumentRefreshUtils.RegenerateDocument(document);

                        // Copy Line
                        XYZ point1 = newLine.GetEndPoint(1) - newLine.GetEndPoint(0);
                        // The offset equals the new segment's length vector, so the copy starts
                        // where the shortened original ends; its location is then set to
                        // prjPoint→lc2 anyway.
                        copy = TransformationUtils.CopyElement(element, point1);
                        if (copy != null)
                        {
                            LocationCurve locationCurve1 = LocationUtils.GetLocationCurve(copy);
                            Line lineNew = LineUtils.NewLineBound(prjPoint, lc2);
                            locationCurve1.Curve = lineNew;
                        }

                        DocumentRefreshUtils.RegenerateDocument(document);
                    }
                }

                return copy;
            }
            catch (System.Exception exception)
            {
                DebugUtils.WriteLine(" SplitElement(Element element, XYZ point)  ", exception);
            }
            return null;
        }

        /// <summary>
        /// Check if family has selected mode - point based.
        /// </summary>
        /// <param name="symbol">Family symbol.</param>
        /// <returns>Is point based.</returns>
        public static bool CheckIfFamilyIsPointBased(Element symbol)
        {
            // Stays false when the element is not a FamilySymbol, when it has no family or when
            // the hosting lookup throws.
            bool isPointBased = false;
            try
            {
                FamilySymbol familySymbol = symbol as FamilySymbol;
                if (familySymbol != null && familySymbol.Family != null)
                {
                    FamilyHostingBehavior fhb = HostUtils.GetFamilyHostingBehavior(familySymbol.Family);

                    if (fhb == FamilyHostingBehavior.None)
                    {
                        isPointBased = true;
                    }
                }

            }
            catch
            {
            }

            return isPointBased;
        }
    }
}
