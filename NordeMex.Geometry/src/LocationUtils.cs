/*
 * Reads and writes the location data of Revit elements. It unwraps an element's `Location` into a
 * curve, line or point, and derives values from it: a middle point, a direction vector,
 * tessellated points, an unbound copy of a line, or a point moved into host coordinates through a
 * link instance. Most helpers build on `GetLocationCurveCurve`, which gives null unless the
 * location is curve-based, so a missing or wrong kind of location flows through as null or false.
 * Exceptions are caught, sometimes written to `DebugUtils`, and turned into null, false or 0.
 */
using NordeMex.DebugUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace NordeMex.Geometry
{
    public static class LocationUtils
    {
        public static Autodesk.Revit.DB.Location GetLocation(Autodesk.Revit.DB.Element element)
        {
            // No null check here, so a null element throws a `NullReferenceException` to the
            // caller.
            return element.Location;
        }

        public static Autodesk.Revit.DB.LocationCurve GetLocationCurve(this Autodesk.Revit.DB.Element element)
        {
            // The `as` cast already gives null for any other kind of location, so point-based and
            // location-less elements both return null.
            if (element.Location != null && element.Location is Autodesk.Revit.DB.LocationCurve)
                return element.Location as Autodesk.Revit.DB.LocationCurve;
            return null;
        }

        public static Autodesk.Revit.DB.Curve GetLocationCurveCurve(this Autodesk.Revit.DB.Element element)
        {
            // A null element is allowed and gives null, as does any location that is not
            // curve-based or has no curve.
            if (element != null && element.Location != null && element.Location is Autodesk.Revit.DB.LocationCurve)
            {
                Autodesk.Revit.DB.LocationCurve lc = element.Location as Autodesk.Revit.DB.LocationCurve;
                if (lc.Curve != null)
                    return lc.Curve;
            }
            return null;
        }

        public static Autodesk.Revit.DB.LocationPoint GetLocationPoint(Autodesk.Revit.DB.Element element)
        {
            // Any exception, including the one a null element raises at `element.Location`, is
            // swallowed and returns null.
            try
            {
                if (element.Location == null) return null;

                if (element.Location is Autodesk.Revit.DB.LocationPoint)
                {
                    return element.Location as Autodesk.Revit.DB.LocationPoint;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        public static Autodesk.Revit.DB.XYZ GetLocationPointPoint(this Autodesk.Revit.DB.Element element)
        {
            // Same checks as `GetLocationPoint`, but returns the `XYZ` itself; curve-based and
            // location-less elements give null.
            try
            {
                if (element.Location == null) return null;

                if (element.Location is Autodesk.Revit.DB.LocationPoint)
                {
                    Autodesk.Revit.DB.LocationPoint lp = element.Location as Autodesk.Revit.DB.LocationPoint;
                    return lp.Point;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        public static Autodesk.Revit.DB.XYZ GetLocationPointPoint(this Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Instance linkedDocInstance)
        {
            // The point is read in the coordinates of the element's own document and is then
            // mapped through the instance transform.
            Autodesk.Revit.DB.XYZ pLink = GetLocationPointPoint(element);
            try
            {
                // With no instance, the point is returned untransformed. For example, a transform
                // that shifts by (10,0,0) turns (1,2,0) into (11,2,0).
                if (pLink != null && linkedDocInstance != null)
                {
                    Autodesk.Revit.DB.Transform transform = linkedDocInstance.GetTransform();
                    pLink = transform.OfPoint(pLink);
                }
            }
            catch (Exception ex)
            {
                // On failure the exception is logged and `pLink` is returned as it was before the
                // transform, which may be the untransformed point.
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return pLink;
        }

        public static bool IsCollinearLocationCurveCurves(Autodesk.Revit.DB.Element element1, Autodesk.Revit.DB.Element element2, ref Autodesk.Revit.DB.XYZ commonPoint)
        {
            try
            {
                // Reset first so the caller never keeps a value from an earlier call when the
                // check fails or throws.
                commonPoint = null;
                Autodesk.Revit.DB.Curve curve1 = GetLocationCurveCurve(element1);
                Autodesk.Revit.DB.Curve curve2 = GetLocationCurveCurve(element2);
                // Both curves are passed on even if either is null. What counts as collinear and
                // what the common point is come from `CurveUtils`.
                return CurveUtils.IsCollinearCurves(curve1, curve2, ref commonPoint);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ commonPoint)  ", ex);
            }
            return false;
        }

        public static bool IsCollinearLocationCurveCurves(Autodesk.Revit.DB.Element element1, Autodesk.Revit.DB.Element element2)
        {
            // The overload for callers that only need the yes or no answer; the common point is
            // dropped.
            XYZ commonPoint = null;
            return IsCollinearLocationCurveCurves(element1, element2, ref commonPoint);
        }

        /// <summary>
        /// Get left PointOfLocationLine and returns index of this point 0 or 1 => 0 if left point is the closest one
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="leftPoint"></param>
        /// <returns></returns>
        public static int GetLeftPointOfLocationLineOfCurtainWallByItsOrientation(Wall wall, ref XYZ leftPoint)
        {
            try
            {
                // The curve stays null when the wall's location is not curve-based, and a failure
                // further on falls through to the catch.
                Autodesk.Revit.DB.Curve curve = null;
                if (wall.Location is Autodesk.Revit.DB.LocationCurve)
                    curve = (wall.Location as Autodesk.Revit.DB.LocationCurve).Curve;

                // `vecMiddlePointToLeft` points from end 0 toward the middle, so for a line it is
                // the curve's direction. `wallNormal` is `Orientation` turned a quarter
                // counterclockwise about Z.
                XYZ middlePoint = (CurveUtils.GetEndPoint(curve, 0) + CurveUtils.GetEndPoint(curve, 1)) / 2;
                XYZ wallNormal = Autodesk.Revit.DB.XYZ.BasisZ.CrossProduct(wall.Orientation);
                XYZ vecMiddlePointToLeft = (middlePoint - CurveUtils.GetEndPoint(curve, 0)).Normalize();

                // Example: a line from (10,0,0) to (0,0,0) with `Orientation` (0,-1,0) gives
                // `wallNormal` (1,0,0) and a direction of (-1,0,0), which equals `-wallNormal`.
                // Unflipped, the left point is end 0 at (10,0,0).
                if (!wall.Flipped)
                {
                    if (vecMiddlePointToLeft.IsAlmostEqualTo(-wallNormal))
                    {
                        leftPoint = CurveUtils.GetEndPoint(curve, 0);
                        return 0;
                    }
                    else
                    {
                        leftPoint = CurveUtils.GetEndPoint(curve, 1);
                        return 1;
                    }
                }


                // A flipped wall swaps the choice, so the same line picks end 1 at (0,0,0). Any
                // direction other than exactly `-wallNormal`, within tolerance, picks the other
                // end.
                if (vecMiddlePointToLeft.IsAlmostEqualTo(-wallNormal))
                {
                    leftPoint = CurveUtils.GetEndPoint(curve, 1);
                    return 1;
                }
                else
                {
                    leftPoint = CurveUtils.GetEndPoint(curve, 0);
                    return 0;
                }
            }
            catch
            {
                // Any failure returns 0 and leaves `leftPoint` unchanged, so 0 alone does not show
                // success.
                return 0;
            }
        }
        public static Autodesk.Revit.DB.Line GetLocationCurveLine(Autodesk.Revit.DB.Element element)
        {
            try
            {
                Autodesk.Revit.DB.Curve curve = GetLocationCurveCurve(element);
                // Arcs and other non-line curves give null, as do elements without a location
                // curve.
                if (curve != null && curve is Autodesk.Revit.DB.Line)
                {
                    return curve as Autodesk.Revit.DB.Line;
                }
            }
            catch
            {

            }
            return null;
        }

        public static bool SetLocationCurveCurve(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Curve curve)
        {
            try
            {
                Autodesk.Revit.DB.LocationCurve lc = null;

                // Every input is checked, so a null element, a null curve or a non-curve location
                // returns false without touching the model.
                if (element != null && curve != null && element.Location != null &&
                    element.Location is Autodesk.Revit.DB.LocationCurve)
                {
                    lc = element.Location as Autodesk.Revit.DB.LocationCurve;
                    // Assigning the curve moves or reshapes the element in the model, so Revit
                    // needs an open transaction. Without one the call throws, and the result is
                    // logged and false.
                    lc.Curve = curve;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetLocationCurveCurve(Element element, Curve curve)  ", ex);
            }
            return false;
        }

        public static List<XYZ> GetPointsTessellatedOfLocationLine(Autodesk.Revit.DB.Element element)
        {
            try
            {
                Autodesk.Revit.DB.Curve curve = GetLocationCurveCurve(element);
                if (curve == null) return null;

                // `Tessellate` returns points along the curve that include both ends; a straight
                // line gives just its two endpoints.
                return curve.Tessellate().ToList();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetPointsTessellatedOfLocationLine(Element element)  ", ex);
            }
            return null;
        }

        public static Autodesk.Revit.DB.XYZ GetVectorOfElementLocationLine(Autodesk.Revit.DB.Element element)
        {
            try
            {
                Autodesk.Revit.DB.Curve curve = GetLocationCurveCurve(element);
                // The curve may be null here; the result, and any handling of null, come from
                // `VectorUtils`.
                return VectorUtils.GetVectorOfCurve(curve);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetVectorOfElementLocationLine(Element element)  ", ex);
            }
            return null;
        }

        public static Autodesk.Revit.DB.XYZ GetMiddlePointOfElementLocationCurve(Autodesk.Revit.DB.Element el)
        {
            try
            {
                Autodesk.Revit.DB.Curve curve = GetLocationCurveCurve(el);
                // As with the vector helper, a null curve goes to `CurveUtils` and exceptions are
                // logged and give null.
                return CurveUtils.GetMiddlePointOfCurve(curve);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetMiddlePointOfElementLocationCurve(Element el)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Get Middle point from location line or if location point than location point itself
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ GelLocationMiddlePoint(Autodesk.Revit.DB.Element element)
        {
            try
            {
                // Point locations return the point itself and curve locations return the curve's
                // middle point. Other kinds of location, and elements with none, fall through to
                // null.
                if (element != null && element.Location != null)
                {
                    if (element.Location is Autodesk.Revit.DB.LocationPoint)
                    {
                        return GetLocationPointPoint(element);
                    }
                    else if (element.Location is Autodesk.Revit.DB.LocationCurve)
                    {
                        return GetMiddlePointOfElementLocationCurve(element);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GelLocationMiddlePoint(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Gets location line curve and unbound it
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Line GetLocationCurveCurveAsLineUnbound(Autodesk.Revit.DB.Element element)
        {
            try
            {
                // The `as` cast makes arcs and other non-line curves give null instead of
                // throwing.
                Autodesk.Revit.DB.Line line = GetLocationCurveCurve(element) as Autodesk.Revit.DB.Line;
                if (line != null)
                {
                    // The clone keeps `MakeUnbound` from changing the element's own location
                    // curve, and the unbound copy extends infinitely in both directions.
                    Autodesk.Revit.DB.Line cloneLine = line.Clone() as Autodesk.Revit.DB.Line;
                    cloneLine.MakeUnbound();
                    return cloneLine;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetLocationCurveCurveAsLineUnbound(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// If a curve is grid Get its location grid curve
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Curve GetGridCurve(Autodesk.Revit.DB.Element element)
        {
            try
            {
                // Non-grid elements and grids without a curve both return null, and exceptions are
                // swallowed silently.
                if (element is Grid)
                {
                    Grid grid = element as Grid;

                    if (grid.Curve != null)
                        return grid.Curve;
                }
            }
            catch { }

            return null;
        }
    }
}
