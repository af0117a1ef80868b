/*
 * Reads and writes the cross-section size of structural framing elements, turns it into points and
 * lines on a beam's faces, and places new beams over wall openings and along curtain walls. Size
 * lookups try a fixed sequence of parameter names on the element, then on its type. They return 0
 * when nothing is found or an exception is caught, so callers test sizes against small thresholds.
 * The point and line helpers combine those sizes with justification, offset and section-rotation
 * parameters. Insertion runs Insert, a type search, creation, rotation and then a move across the
 * host wall, in that order.
 */
#region usings
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using NordeMex.ElementUtils.Properties;
using Document = Autodesk.Revit.DB.Document;
using NordeMex.Utilities;
using NordeMex.Utilities.Comparers; 
#endregion

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// All members are static and the class keeps no per-call state, so methods can be called in
    /// any order. Those that create, set, rotate or move elements change the model and, like any
    /// Revit model change, need an open transaction.
    /// </summary>
    public class BeamUtils
    {
        #region Static Fields

        /// <summary>
        /// Ordered names handed to ParameterUtils.GetParameter by GetBeamHParameter. GetBeamH, its
        /// out overload and SetBeamH spell the same four names inline in the same order, so editing
        /// this list changes GetBeamHParameter alone.
        /// </summary>
        public static List<string> beamHParameters = new List<string> { "h", "d", "H", "D" };
        /// <summary>
        /// Ordered names handed to ParameterUtils.GetParameter by GetBeamBParameter. The out
        /// overload of GetBeamB tries the same four names inline, while GetBeamB(Element) and
        /// SetBeamB try just "b" and "bf", so editing this list changes GetBeamBParameter alone.
        /// </summary>
        public static List<string> beamBParameters = new List<string> { "b", "bf", "B", "BF" };
	
        #endregion

        #region isBeam
        /// <summary>
        /// Accepts an element only if it is located by a curve, belongs to the structural framing
        /// category and has the beam, brace or column structural type. The checks run in this order
        /// so each null test comes before the member it guards; the beam argument itself must be
        /// non-null.
        /// </summary>
        public static bool isBeam(FamilyInstance beam)
        {
            if (beam.Location == null)
                return false;

            if (beam.Location as LocationCurve == null)
                return false;

            if (beam.Category == null)
                return false;

            // Built-in category ids carry the enum's integer value, so casting the enum gives a
            // direct comparison.
            if (beam.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming)
                return false;

            // Other structural types, such as footing or non-structural, return false here.
            if (beam.StructuralType != StructuralType.Beam &&
                beam.StructuralType != StructuralType.Brace &&
                beam.StructuralType != StructuralType.Column)
                return false;

            return true;

        }
        #endregion

        #region Angle
        /// <summary>
        /// Both beams need a location curve; the angle and its unit are whatever
        /// AngleUtils.CurveAngle produces for the two curves.
        /// </summary>
        public static double Angle(FamilyInstance oBeam1, FamilyInstance oBeam2)
        {
            Curve curve1 = LocationUtils.GetLocationCurveCurve(oBeam1);
            Curve curve2 = LocationUtils.GetLocationCurveCurve(oBeam2);
            return AngleUtils.CurveAngle(curve1, curve2);
        }
        #endregion

        #region GetBeamH
        /// <summary>
        /// Returns the first of "h", "d", "H", "D" found on the element and, only if all four miss,
        /// the first found on its type. A parameter found with value 0 still ends the search.
        /// Example: the instance has "d" = 0.8 and the type has "h" = 1.0, so the result is 0.8,
        /// because the instance is searched completely first.
        /// </summary>
        public static double GetBeamH(Element oBeam)
        {
            try
            {

                Parameter parameter = null;
                if (oBeam != null)
                {
                    parameter = ParameterUtils.GetParameter(oBeam, "h");
                    if (parameter != null)
                        return parameter.AsDouble();
                    parameter = ParameterUtils.GetParameter(oBeam, "d");
                    if (parameter != null)
                        return parameter.AsDouble();
                    parameter = ParameterUtils.GetParameter(oBeam, "H");
                    if (parameter != null)
                        return parameter.AsDouble();
                    parameter = ParameterUtils.GetParameter(oBeam, "D");
                    if (parameter != null)
                        return parameter.AsDouble();

                    var oBeamType = CollectorUtils.GetObjectType(oBeam);
                    if (oBeamType != null)
                    {
                        parameter = ParameterUtils.GetParameter(oBeamType, "h");
                        if (parameter != null)
                            return parameter.AsDouble();
                        parameter = ParameterUtils.GetParameter(oBeamType, "d");
                        if (parameter != null)
                            return parameter.AsDouble();
                        parameter = ParameterUtils.GetParameter(oBeamType, "H");
                        if (parameter != null)
                            return parameter.AsDouble();
                        parameter = ParameterUtils.GetParameter(oBeamType, "D");
                        if (parameter != null)
                            return parameter.AsDouble();
                    }
                }

            }
            catch (Exception exc)
            {
            }
            // 0 stands alike for a null element, no matching parameter, or a swallowed exception.
            // RecalculateBeamPoint and GetValidBeamTypes therefore reject values below 0.001
            // instead of checking for failure.
            return 0;
        }
        #endregion

        #region GetBeamH
        /// <summary>
        /// Same search order as GetBeamH(Element). hParameter receives the exact parameter whose
        /// value was returned, so a caller can write back to whichever of instance or type actually
        /// holds the height.
        /// </summary>
        public static double GetBeamH(Element oBeam, out Parameter hParameter)
        {
            // Set before the try so the out argument is assigned on every path; it stays null
            // whenever 0 is returned for a missing parameter or a caught exception.
            hParameter = null;
            try
            {

                Parameter parameter = null;
                if (oBeam != null)
                {
                    parameter = ParameterUtils.GetParameter(oBeam, "h");
                    if (parameter != null)
                    {
                        hParameter = parameter;
                        return parameter.AsDouble();
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "d");
                    if (parameter != null)
                    {
                        hParameter = parameter;
                        return parameter.AsDouble();
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "H");
                    if (parameter != null)
                    {
                        hParameter = parameter;
                        return parameter.AsDouble();
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "D");
                    if (parameter != null)
                    {
                        hParameter = parameter;
                        return parameter.AsDouble();
                    }

                    // A parameter found from here on belongs to the type, so writing to the
                    // returned hParameter changes every instance of that type.
                    var oBeamType = CollectorUtils.GetObjectType(oBeam);
                    if (oBeamType != null)
                    {
                        parameter = ParameterUtils.GetParameter(oBeamType, "h");
                        if (parameter != null)
                        {
                            hParameter = parameter;
                            return parameter.AsDouble();
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "d");
                        if (parameter != null)
                        {
                            hParameter = parameter;
                            return parameter.AsDouble();
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "H");
                        if (parameter != null)
                        {
                            hParameter = parameter;
                            return parameter.AsDouble();
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "D");
                        if (parameter != null)
                        {
                            hParameter = parameter;
                            return parameter.AsDouble();
                        }
                    }
                }

            }
            catch (Exception exc)
            {
            }
            return 0;
        }
        #endregion

        #region GetBeamB
        /// <summary>
        /// This overload looks up just two names, "b" then "bf", on the element and then on its
        /// type. The out overload below also tries "B" and "BF", so the two overloads can give
        /// different results for the same element.
        /// </summary>
        public static double GetBeamB(Element oBeam)
        {
            try
            {

                Parameter parameter = null;
                if (oBeam != null)
                {
                    parameter = ParameterUtils.GetParameter(oBeam, "b");
                    if (parameter != null)
                        return parameter.AsDouble();
                    parameter = ParameterUtils.GetParameter(oBeam, "bf");
                    if (parameter != null)
                        return parameter.AsDouble();

                    var oBeamType = CollectorUtils.GetObjectType(oBeam);
                    if (oBeamType != null)
                    {
                        parameter = ParameterUtils.GetParameter(oBeamType, "b");
                        if (parameter != null)
                            return parameter.AsDouble();
                        parameter = ParameterUtils.GetParameter(oBeamType, "bf");
                        if (parameter != null)
                            return parameter.AsDouble();
                    }
                }

            }
            catch (Exception exc)
            {
            }
            return 0;
        }
        #endregion

        #region GetBeamB
        /// <summary>
        /// Tries "b", "bf", "B", "BF" on the element and then on its type, stopping at the first
        /// hit and handing that parameter out through bParameter; bParameter stays null whenever 0
        /// comes back.
        /// </summary>
        public static double GetBeamB(Element oBeam, out Parameter bParameter)
        {
            bParameter = null;
            try
            {

                Parameter parameter = null;
                if (oBeam != null)
                {
                    parameter = ParameterUtils.GetParameter(oBeam, "b");
                    if (parameter != null)
                    {
                        bParameter = parameter;
                        return parameter.AsDouble();
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "bf");
                    if (parameter != null)
                    {
                        bParameter = parameter;
                        return parameter.AsDouble();
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "B");
                    if (parameter != null)
                    {
                        bParameter = parameter;
                        return parameter.AsDouble();
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "BF");
                    if (parameter != null)
                    {
                        bParameter = parameter;
                        return parameter.AsDouble();
                    }

                    var oBeamType = CollectorUtils.GetObjectType(oBeam);
                    if (oBeamType != null)
                    {
                        parameter = ParameterUtils.GetParameter(oBeamType, "b");
                        if (parameter != null)
                        {
                            bParameter = parameter;
                            return parameter.AsDouble();
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "bf");
                        if (parameter != null)
                        {
                            bParameter = parameter;
                            return parameter.AsDouble();
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "B");
                        if (parameter != null)
                        {
                            bParameter = parameter;
                            return parameter.AsDouble();
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "BF");
                        if (parameter != null)
                        {
                            bParameter = parameter;
                            return parameter.AsDouble();
                        }
                    }
                }

            }
            catch (Exception exc)
            {
            }
            return 0;
        }
        #endregion

        #region GetBeamHParameter
        /// <summary>
        /// Search order, and whether the type is also searched, follow
        /// ParameterUtils.GetParameter's list overload. GetHParameter is the variant whose
        /// instance-then-type order is written out in this class.
        /// </summary>
        public static Parameter GetBeamHParameter(Element oBeam)
        {
            return ParameterUtils.GetParameter(oBeam, beamHParameters);
        }
        #endregion

        #region GetBeamBParameter
        /// <summary>
        /// Width counterpart of GetBeamHParameter, handing over the four names of beamBParameters
        /// in list order.
        /// </summary>
        public static Parameter GetBeamBParameter(Element oBeam)
        {
            return ParameterUtils.GetParameter(oBeam, beamBParameters);
        }
        #endregion

        #region SetHBeam
        /// <summary>
        /// Writes valueAPI to the first parameter that GetBeamH would read, in the same name order,
        /// so a read straight after a successful set returns the new value. If the only match is on
        /// the type, every instance of that type changes. Any exception is swallowed and the bool
        /// returned by Set is ignored, so the caller cannot tell whether the write took effect.
        /// </summary>
        public static void SetBeamH(Element oBeam, double valueAPI)
        {
            try
            {

                Parameter parameter = null;
                if (oBeam != null)
                {
                    parameter = ParameterUtils.GetParameter(oBeam, "h");
                    if (parameter != null)
                    {
                        parameter.Set(valueAPI);
                        return;
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "d");
                    if (parameter != null)
                    {
                        parameter.Set(valueAPI);
                        return;
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "H");
                    if (parameter != null)
                    {
                        parameter.Set(valueAPI);
                        return;
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "D");
                    if (parameter != null)
                    {
                        parameter.Set(valueAPI);
                        return;
                    }

                    // Reached only when none of the four names exists on the element itself.
                    var oBeamType = CollectorUtils.GetObjectType(oBeam);
                    if (oBeamType != null)
                    {
                        parameter = ParameterUtils.GetParameter(oBeamType, "h");
                        if (parameter != null)
                        {
                            parameter.Set(valueAPI);
                            return;
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "d");
                        if (parameter != null)
                        {
                            parameter.Set(valueAPI);
                            return;
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "H");
                        if (parameter != null)
                        {
                            parameter.Set(valueAPI);
                            return;
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "D");
                        if (parameter != null)
                        {
                            parameter.Set(valueAPI);
                            return;
                        }
                    }
                }

            }
            catch (Exception exc)
            {
            }
        }
        #endregion

        #region SetBeamB
        /// <summary>
        /// Writes to "b" or "bf", on the element first and then on its type, mirroring
        /// GetBeamB(Element) rather than the four-name out overload; exceptions are swallowed as in
        /// SetBeamH.
        /// </summary>
        public static void SetBeamB(Element oBeam, double valueAPI)
        {
            try
            {

                Parameter parameter = null;
                if (oBeam != null)
                {
                    parameter = ParameterUtils.GetParameter(oBeam, "b");
                    if (parameter != null)
                    {
                        parameter.Set(valueAPI);
                        return;
                    }
                    parameter = ParameterUtils.GetParameter(oBeam, "bf");
                    if (parameter != null)
                    {
                        parameter.Set(valueAPI);
                        return;
                    }

                    var oBeamType = CollectorUtils.GetObjectType(oBeam);
                    if (oBeamType != null)
                    {
                        parameter = ParameterUtils.GetParameter(oBeamType, "b");
                        if (parameter != null)
                        {
                            parameter.Set(valueAPI);
                            return;
                        }
                        parameter = ParameterUtils.GetParameter(oBeamType, "bf");
                        if (parameter != null)
                        {
                            parameter.Set(valueAPI);
                            return;
                        }
                    }
                }

            }
            catch (Exception exc)
            {
            }
        }
        #endregion

        #region RecalculateBeamPoint
        /// <summary>
        /// Shifts a point by amounts built from the cross-section vectors, h, b, the top Z
        /// coefficient and the side coefficient. There are three outcomes: the shifted point, the
        /// unchanged input point when a vector is missing or a size is under 0.001, or null when
        /// anything throws.
        /// </summary>
        public static XYZ RecalculateBeamPoint(Element element, XYZ point)
        {
            try
            {
                XYZ vectorX = null;
                XYZ vectorY = null;
                VectorUtils.GetVectorsOfElementCrossSection(element, out vectorX, out vectorY);
                if (vectorX == null || vectorY == null)
                    return point;
                double h = GetBeamH(element);
                double b = GetBeamB(element);

                // Also catches the 0 that GetBeamH and GetBeamB return when no size parameter
                // exists, so such elements come back unmoved.
                if (h < 0.001 || b < 0.001)
                    return point;

                double coeffh = GetBeamTopZDirectionMoveCoef(element);
                double coeffb = GetBeamSideMoveCoef(element);

                return RecalculatePointForBeamLocation(element, point, vectorX, vectorY, h, b, coeffh, coeffb);

            }
            catch (Exception exc)
            {
                DebugUtils.WriteLine(" RecalculateBeamPoint(Element element, XYZ point)  " , exc);
            }
            // Null only after an exception; callers need to handle both null and an unchanged
            // point.
            return null;
        }
        #endregion

        #region RecalculateBeamPointToBottomFace
        /// <summary>
        /// Same as RecalculateBeamPoint except for the vertical coefficient, taken from
        /// GetBeamBottomZDirectionMoveCoef. That coefficient is the top one minus 1 for every
        /// justification value, so for the same input the two shifts differ by exactly h times the
        /// sin and cos of the rotation along vectorX and vectorY.
        /// </summary>
        public static XYZ RecalculateBeamPointToBottomFace(Element element, XYZ point)
        {
            try
            {
                XYZ vectorX = null;
                XYZ vectorY = null;
                VectorUtils.GetVectorsOfElementCrossSection(element, out vectorX, out vectorY);
                if (vectorX == null || vectorY == null)
                    return point;
                double h = GetBeamH(element);
                double b = GetBeamB(element);

                if (h < 0.001 || b < 0.001)
                    return point;
                double coeffh = GetBeamBottomZDirectionMoveCoef(element);
                double coeffb = GetBeamSideMoveCoef(element);

                return RecalculatePointForBeamLocation(element, point, vectorX, vectorY, h, b, coeffh, coeffb);

            }
            catch (Exception exc)
            {
                DebugUtils.WriteLine(" RecalculateBeamPoint(Element element, XYZ point)  " , exc);
            }
            return null;
        }
        #endregion

        #region RecalculatePointForBeamLocation
        /// <summary>
        /// Rotates a section-plane offset by the negated cross-section rotation. Before rotation
        /// the offset is (b*coeffb - Y offset) along vectorX and h*coeffh along vectorY. Example:
        /// rotation 0, b 0.5, coeffb 0.5, Y offset 0, h 1, coeffh 0.5 give shifts (0.25, 0.5); a
        /// rotation of π/2 makes angleAxis -π/2 and gives (-0.5, 0.25).
        /// </summary>
        private static XYZ RecalculatePointForBeamLocation(Element element, XYZ point, XYZ vectorX, XYZ vectorY,
            double h, double b, double coeffh, double coeffb)
        {
            double angleAxis = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE) * (-1);
            double locRelAxisDist = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.Z_OFFSET_VALUE);
            double distOffPlaneFromOffAxis = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.Y_OFFSET_VALUE);
            int ccord = ParameterUtils.GetParameterValueAsInteger(element, BuiltInParameter.Z_JUSTIFICATION, 0);

            double shiftOnX = (b * coeffb - distOffPlaneFromOffAxis) * Math.Cos(angleAxis) + h * coeffh * Math.Sin(angleAxis);
            double shiftOnY = h * coeffh * Math.Cos(angleAxis) - (b * coeffb - distOffPlaneFromOffAxis) * Math.Sin(angleAxis);

            // The Z offset is added along the same rotated direction as h*coeffh: with rotation 0
            // and Z offset 0.2, only shiftOnY grows, by 0.2. Skipping it at zero only saves work,
            // since adding 0 would leave the shifts unchanged.
            if (!DoubleUtilities.IsDoublesEqual(locRelAxisDist, 0))
            {
                shiftOnX += locRelAxisDist * Math.Sin(angleAxis);
                shiftOnY += locRelAxisDist * Math.Cos(angleAxis);
            }

            // Vector addition commutes, so the result is point plus both shifts whichever is
            // applied first.
            XYZ firstPoint = point + vectorX * shiftOnX;
            return firstPoint + vectorY * shiftOnY;
        }
        #endregion

        #region GetBeamTopZDirectionMoveCoef
        /// <summary>
        /// Maps the Z justification integer to the share of h used for the top shift: 1 or 2 give
        /// 0.5, 0 gives 0, and every other value, 3 included, gives 1.
        /// </summary>
        private static double GetBeamTopZDirectionMoveCoef(Element e)
        {
            double res = 0;
            int val = ParameterUtils.GetParameterValueAsInteger(e, BuiltInParameter.Z_JUSTIFICATION, 0);
            if (val == 1 || val == 2)
                res = 0.5;
            else if (val == 0)
                res = 0;
            else
                res = 1;

            return res;
        }
        #endregion

        #region GetBeamBottomZDirectionMoveCoef
        /// <summary>
        /// Bottom counterpart: 1 or 2 give -0.5, 0 gives -1, and any other value gives 0. Each
        /// result equals the top coefficient minus 1.
        /// </summary>
        private static double GetBeamBottomZDirectionMoveCoef(Element e)
        {

            double res = 0;
            int val = ParameterUtils.GetParameterValueAsInteger(e, BuiltInParameter.Z_JUSTIFICATION, 0);
            if (val == 1 || val == 2)
                res = -0.5;
            else if (val == 0)
                res = -1;
            else
                res = 0;

            return res;
        }
        #endregion

        #region GetBeamSideMoveCoef
        /// <summary>
        /// Maps the Y justification integer to the share of b used for the lateral shift: 1 or 2
        /// give 0, 3 gives -0.5, and any other value, 0 included, gives 0.5.
        /// </summary>
        public static double GetBeamSideMoveCoef(Element e)
        {
            double res = 0;
            int val = ParameterUtils.GetParameterValueAsInteger(e, BuiltInParameter.Y_JUSTIFICATION, 0);
            if (val == 1 || val == 2)
                res = 0.0;
            else if (val == 3)
                res = -0.5;
            else
                res = 0.5;

            return res;
        }
        #endregion

        #region GetTopFaceLine
        /// <summary>
        /// Builds a copy of a straight beam's location line lifted by an amount chosen from
        /// YZ_JUSTIFICATION. When the section is rotated, it then re-places that copy by probing
        /// the beam's solid with a vertical line. Returns null for a non-line location or on any
        /// exception, including a missing YZ_JUSTIFICATION parameter, whose AsInteger call on null
        /// lands in the catch.
        /// </summary>
        public static Line GetTopBoundLine(Autodesk.Revit.ApplicationServices.Application oApplication, FamilyInstance beam)
        {
            try
            {
                if (beam.Location == null)
                    return null;
                var loc = beam.Location;
                if (!(loc as LocationCurve != null))
                {
                    return null;
                }
                LocationCurve locCurve = loc as LocationCurve;
                if (!(locCurve.Curve as Line != null))
                    return null;
                Line oLine = locCurve.Curve as Line;
                // Index 0 goes into endP and index 1 into startP; the line built below runs from
                // endP to startP, so it keeps the original direction.
                var endP = LineUtils.GetEndPoint(oLine, 0);
                var startP = LineUtils.GetEndPoint(oLine, 1);

                double moveUp = 0;
                double h = GetBeamH(beam);
                Parameter parameter = ParameterUtils.GetParameter(beam, BuiltInParameter.YZ_JUSTIFICATION);
                int intVal = parameter.AsInteger();
                // Any value outside 0 to 3 leaves moveUp at 0, the same as case 0.
                switch (intVal)
                {
                    case 0://aaaTop
                        moveUp = 0;
                        break;
                    case 1://aaaCenter
                        moveUp = h / 2.0;
                        break;
                    case 2://aaaOrigin
                        moveUp = h;
                        break;
                    case 3://aaaSpecified
                        // Case 3 uses the start-end elevation, stretched by 1/cos of the slope for
                        // a sloped beam: elevation 1.0 at a slope of π/3 radians becomes 2.0.
                        // Slopes of 0.001 or less are left unstretched, and a missing parameter
                        // leaves moveUp at 0.
                        Parameter stPlParam = ParameterUtils.GetParameter(beam, BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
                        if (stPlParam != null)
                        {
                            double specifedVal = stPlParam.AsDouble();
                            moveUp = specifedVal;
                            double angle = AngleUtils.GetAngleWithHorizontalPlain(beam);
                            if (Math.Abs(angle) > 0.001)
                                moveUp = moveUp / Math.Cos(angle);
                        }
                        break;
                }

                // Both ends rise by the same amount, so the lifted line stays parallel to the
                // location line.
                Line newLine = LineUtils.NewLineBound(new XYZ(endP.X, endP.Y, endP.Z + moveUp), new XYZ(startP.X, startP.Y, startP.Z + moveUp));

                var rot = ParameterUtils.GetParameterValueAsDoubleNotNullable(beam, BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE);
                // Rotations of 0.001 or less skip the probe and return the lifted line as it is.
                if (Math.Abs(rot) > 0.001)
                {
                    XYZ midPoint = LineUtils.GetLineMiddle(newLine);
                    // An unbound vertical line through the lifted midpoint, intersected with the
                    // beam's faces to find the nearest surface above or below it.
                    Line linZ = LineUtils.NewLineUnbound(midPoint, new XYZ(0.0, 0.0, 1.0));
                    List<Face> intersectingFaces = null;
                    List<XYZ> intersectingPoints = IntersectionUtils.GetIntersections(linZ, beam, out intersectingFaces);
                    // Picks the intersection nearest the midpoint; an empty list gives null here,
                    // which the check below handles.
                    var closestInterPoint = intersectingPoints.Select(point => new { point = point, dist = midPoint.DistanceTo(point) }).OrderBy(b => b.dist).Select(b => new { dist = b.dist, point = b.point }).FirstOrDefault();


                    XYZ firstPoint = null;
                    XYZ secondPoint = null;

                    if (closestInterPoint != null && closestInterPoint.point != null)
                    {
                        // Moves the line toward the nearest hit by its distance plus 0.001.
                        // Example: midpoint Z 10.0 and a nearest hit at Z 9.6 give a distance of
                        // 0.4, so both ends drop by 0.401 and end 0.001 below that hit.
                        if (midPoint.Z - closestInterPoint.point.Z > 0)
                        {
                            firstPoint = new XYZ(LineUtils.GetEndPoint(newLine, 0).X, LineUtils.GetEndPoint(newLine, 0).Y, LineUtils.GetEndPoint(newLine, 0).Z - (closestInterPoint.dist + 0.001));
                            secondPoint = new XYZ(LineUtils.GetEndPoint(newLine, 1).X, LineUtils.GetEndPoint(newLine, 1).Y, LineUtils.GetEndPoint(newLine, 1).Z - (closestInterPoint.dist + 0.001));
                        }
                        else
                        {
                            firstPoint = new XYZ(LineUtils.GetEndPoint(newLine, 0).X, LineUtils.GetEndPoint(newLine, 0).Y, LineUtils.GetEndPoint(newLine, 0).Z + (closestInterPoint.dist + 0.001));
                            secondPoint = new XYZ(LineUtils.GetEndPoint(newLine, 1).X, LineUtils.GetEndPoint(newLine, 1).Y, LineUtils.GetEndPoint(newLine, 1).Z + (closestInterPoint.dist + 0.001));
                        }
                    }
                    else
                    {
                        // With no hit, the line is only nudged up by 0.001.
                        firstPoint = new XYZ(LineUtils.GetEndPoint(newLine, 0).X, LineUtils.GetEndPoint(newLine, 0).Y, LineUtils.GetEndPoint(newLine, 0).Z + 0.001);
                        secondPoint = new XYZ(LineUtils.GetEndPoint(newLine, 1).X, LineUtils.GetEndPoint(newLine, 1).Y, LineUtils.GetEndPoint(newLine, 1).Z + 0.001);
                    }

                    newLine = LineUtils.NewLineBound(firstPoint, secondPoint);
                }

                return newLine;
            }
            catch (Exception exc)
            {
                DebugUtils.WriteLine(" aaaa  " , exc);
            }
            return null;
        }
        #endregion

        #region GetWidthAndHeight
        /// <summary>
        /// Fills Width and Height from the family width and height parameters, taking only
        /// double-stored values. It reads the instance first, then the type whenever the value so
        /// far is within 0.001 of zero. Values already in Width and Height survive when no double
        /// parameter is found and no name-based fallback runs.
        /// </summary>
        public static void GetWidthAndHeight(FamilyInstance oFamilyInstance, ref double Width, ref double Height)
        {
            Parameter parameterWidth = ParameterUtils.GetParameter(oFamilyInstance, BuiltInParameter.FAMILY_WIDTH_PARAM);
            Parameter parameterHeight = ParameterUtils.GetParameter(oFamilyInstance, BuiltInParameter.FAMILY_HEIGHT_PARAM);
            if (parameterWidth != null && parameterWidth.StorageType == StorageType.Double)
                Width = parameterWidth.AsDouble();
            if (parameterHeight != null && parameterHeight.StorageType == StorageType.Double)
                Height = parameterHeight.AsDouble();


            if (oFamilyInstance.Symbol != null)
            {
                if (Math.Abs(Width) < 0.001)
                {
                    parameterWidth = ParameterUtils.GetParameter(oFamilyInstance.Symbol, BuiltInParameter.FAMILY_WIDTH_PARAM);
                    if (parameterWidth != null && parameterWidth.StorageType == StorageType.Double)
                        Width = parameterWidth.AsDouble();
                }
                if (Math.Abs(Height) < 0.001)
                {
                    parameterHeight = ParameterUtils.GetParameter(oFamilyInstance.Symbol, BuiltInParameter.FAMILY_HEIGHT_PARAM);
                    if (parameterHeight != null && parameterHeight.StorageType == StorageType.Double)
                        Height = parameterHeight.AsDouble();
                }
            }

            // Tests whichever lookup ran last. Example: the instance has a width parameter holding
            // 0 and the type has none, so parameterWidth ends null and GetWidthByName overwrites
            // Width. A width parameter with non-double storage keeps parameterWidth non-null, so
            // no fallback runs.
            if (parameterWidth == null)
                Width = GetWidthByName(oFamilyInstance);
            if (parameterHeight == null)
                Height = GetHeightByName(oFamilyInstance);
        }

        #endregion

        #region GetWidthByName
        /// <summary>
        /// Splits the mlWidth resource on ';' into candidate names and returns the first
        /// double-stored match, or 0 when none matches.
        /// </summary>
        public static double GetWidthByName(FamilyInstance oFamilyInstance)
        {
            string strValue = Properties.Resources.mlWidth;
            char delimiter = ';';
            string[] strParameterVariants = strValue.Split(delimiter);
            Parameter elementParameter = null;
            foreach (var strParameter in strParameterVariants)
            {
                elementParameter = ParameterUtils.GetParameter(oFamilyInstance, strParameter);
                if (elementParameter != null && elementParameter.StorageType == StorageType.Double)
                    return elementParameter.AsDouble();
            }
            // Every name is tried on the instance before any on the type, so an instance match
            // under a later name beats a type match under the first name.
            foreach (var strParameter in strParameterVariants)
            {
                elementParameter = ParameterUtils.GetParameter(oFamilyInstance.Symbol, strParameter);
                if (elementParameter != null && elementParameter.StorageType == StorageType.Double)
                    return elementParameter.AsDouble();
            }
            return 0;
        }
        #endregion

        #region GetHeightByName
        /// <summary>
        /// Same search as GetWidthByName, with the mlHeight resource as the list of names.
        /// </summary>
        public static double GetHeightByName(FamilyInstance oFamilyInstance)
        {
            string strValue = Properties.Resources.mlHeight;
            char delimiter = ';';
            string[] strParameterVariants = strValue.Split(delimiter);
            Parameter elementParameter = null;
            foreach (var strParameter in strParameterVariants)
            {
                elementParameter = ParameterUtils.GetParameter(oFamilyInstance, strParameter);
                if (elementParameter != null && elementParameter.StorageType == StorageType.Double)
                    return elementParameter.AsDouble();
            }
            foreach (var strParameter in strParameterVariants)
            {
                elementParameter = ParameterUtils.GetParameter(oFamilyInstance.Symbol, strParameter);
                if (elementParameter != null && elementParameter.StorageType == StorageType.Double)
                    return elementParameter.AsDouble();
            }
            return 0;
        }
        #endregion

        #region GetBeamBTransformed

        /// <summary>
        /// Returns GetBeamB when GetBeamTransformedWay is true and GetBeamH otherwise. When the
        /// flag is false, this method therefore reports the height and GetBeamHTransformed reports
        /// the breadth.
        /// </summary>
        public static double GetBeamBTransformed(Element oBeam)
        {
            double b = 0;
            bool transformedBreadth = GetBeamTransformedWay(oBeam);
            try
            {
                if (transformedBreadth)
                    b = GetBeamB(oBeam);
                else
                    b = GetBeamH(oBeam);
            }
            catch (Exception exc)
            {
                DebugUtils.WriteLine(" GetBeamBTransformed(Autodesk.Revit.DB.Element oBeam) ", exc);
            }
            return b;
        }
        #endregion

        #region GetBeamHTransformed

        /// <summary>
        /// Mirror of GetBeamBTransformed: H when the flag is true, B when false. For one element
        /// the two methods return the same pair of values, in one order or the other.
        /// </summary>
        public static double GetBeamHTransformed(Element oBeam)
        {
            double h = 0;
            bool transformedBreadth = GetBeamTransformedWay(oBeam);
            try
            {
                if (transformedBreadth)
                    h = GetBeamH(oBeam);
                else
                    h = GetBeamB(oBeam);
            }
            catch (Exception exc)
            {
                DebugUtils.WriteLine(" GetBeamHTransformed(Autodesk.Revit.DB.Element oBeam) ", exc);
            }
            return h;
        }
        #endregion

        #region GetBeamTransformedWay
        /// <summary>
        /// Starts at true and toggles once for wall or shear-wall usage. It toggles again when the
        /// rotation lies outside both [-π/12, π/12] and [11π/12, 13π/12]. Example: beam usage at
        /// π/2 gives false, wall usage at 0 gives false, and wall usage at π/2 gives true.
        /// </summary>
        public static bool GetBeamTransformedWay(Element oBeam)
        {
            bool transformedBreadth = true;
            try
            {
                FamilyInstance fi = oBeam as FamilyInstance;
                if (fi != null)
                {
                    StructuralInstanceUsage structuralInstanceUsage = fi.StructuralUsage;

                    if (structuralInstanceUsage == StructuralInstanceUsage.Wall ||
                                structuralInstanceUsage == StructuralInstanceUsage.ShearWall)
                        transformedBreadth = !transformedBreadth;

                    // A null value from GetParameterValue makes the unboxing cast throw; the catch
                    // then returns the flag as it stood after the usage check.
                    double rotationAngle = (double)ParameterUtils.GetParameterValue(fi, BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE);
                    if (!(Math.Abs(rotationAngle) <= Math.PI / 12)
                        && !(Math.Abs(Math.PI - rotationAngle) <= Math.PI / 12))
                        transformedBreadth = !transformedBreadth;
                }

            }
            catch (Exception exc)
            {
                DebugUtils.WriteLine(" GetBeamTransformedWay(Autodesk.Revit.DB.Element oBeam) ", exc);
            }
            return transformedBreadth;
        }
        #endregion

        #region CheckLocationLineColinearityWithBeamLocationLine     

        /// <summary>
        /// True when the beam has no straight line to compare with and false when an exception is
        /// caught. Otherwise the result is whatever CurveUtils.IsCollinearCurves reports for the
        /// two lines.
        /// </summary>
        public static bool CheckLocationLineColinearityWithBeamLocationLine(Line oLine, Autodesk.Revit.DB.Element beam)
        {
            bool result = false;
            try
            {
                Line beamLocationCurve = GetLocationCurveForBeam(beam);
                if (beamLocationCurve != null)
                {
                    result = CurveUtils.IsCollinearCurves(oLine, beamLocationCurve);
                }
                else
                {
                    result = true;
                }
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Returns the location curve when it is a line and null for any other curve. For a
        /// point-located family instance it builds a line from the location point running 3 units
        /// along the instance transform's Z axis. Any exception yields null.
        /// </summary>
        public static Line GetLocationCurveForBeam(Autodesk.Revit.DB.Element beam)
        {
            Line result = null;
            try
            {
                if (beam.Location != null)
                {
                    if (beam.Location as LocationCurve != null)
                    {
                        result = (beam.Location as LocationCurve).Curve as Line;
                    }
                    else if (beam as FamilyInstance != null
                             && beam.Location as LocationPoint != null)
                    {
                        FamilyInstance instance = beam as FamilyInstance;
                        if (instance != null)
                        {
                            Transform trans = instance.GetTransform();
                            if (trans != null)
                            {
                                XYZ p1 = (instance.Location as LocationPoint).Point;
                                XYZ p2 = trans.BasisZ * 3 + p1;
                                result = LineUtils.NewLineBound(p1, p2);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Reuses GetLocationCurveForBeam, so point-located instances yield their transform's Z
        /// direction.
        /// </summary>
        public static XYZ GetBeamLocationLineVector(Autodesk.Revit.DB.Element beam)
        {
            Line locationCurve = GetLocationCurveForBeam(beam);
            return VectorUtils.GetVectorOfCurve(locationCurve);
        }

        #endregion

        #region GetOuterIntersectionDataFromBeam

        /// <summary>
        /// Appends to the two ref lists the two beam faces nearest the ends of oLine, with their
        /// intersection points. It tries FindIntersectionsMethodEPP first and, failing that, every
        /// face of the beam. The lists are appended to, never cleared, and must be non-null.
        /// Nothing is appended unless exactly two faces remain after
        /// FaceUtils.FindNearestFacesToLineEndPoints, and every exception is swallowed.
        /// </summary>
        public static void GetOuterIntersectionDataFromBeam(UIApplication _uiApp,  Autodesk.Revit.DB.Element beam, Line oLine, ref List<XYZ> outerIntersectionPoints, ref List<Tuple<Face, Transform>> outerFaces)
        {
            try
            {
                Transform wallTrans = null;
                List<Face> facesList = null;
                List<XYZ> intersections = IntersectionUtils.FindIntersectionsMethodEPP(oLine, beam, out facesList, _uiApp.ActiveUIDocument.Document.Application, out wallTrans);

                if (intersections != null && intersections.Count > 1)
                {
                    List<Tuple<Face, XYZ>> facesIntersectionPoints = new List<Tuple<Face, XYZ>>();

                    // Pairs faces and points by index, which requires facesList to have at least
                    // as many entries as intersections.
                    for (int i = 0; i < intersections.Count; i++)
                    {
                        facesIntersectionPoints.Add(new Tuple<Face, XYZ>(facesList[i], intersections[i]));
                    }

                    facesIntersectionPoints = FaceUtils.FindNearestFacesToLineEndPoints(oLine, facesIntersectionPoints);

                    if (facesIntersectionPoints != null && facesIntersectionPoints.Count == 2)
                    {
                        // Faces from this strategy are stored with wallTrans, while the fallback
                        // below stores null, so a null transform in the output marks the second
                        // strategy.
                        outerFaces.Add(new Tuple<Face, Transform>(facesIntersectionPoints[0].Item1, wallTrans));
                        outerIntersectionPoints.Add(facesIntersectionPoints[0].Item2);

                        outerFaces.Add(new Tuple<Face, Transform>(facesIntersectionPoints[1].Item1, wallTrans));
                        outerIntersectionPoints.Add(facesIntersectionPoints[1].Item2);

                        return;
                    }
                }

                // Fallback when the first strategy gives fewer than two points or not exactly two
                // nearest faces.
                List<Face> faces = FaceUtils.GetFacesAll(beam);
                if (faces != null && faces.Count > 1)
                {
                    List<Tuple<Face, XYZ>> intersectingFaces = IntersectionUtils.GetIntersectingFaces(oLine, faces);
                    if (intersectingFaces != null && intersectingFaces.Count > 1)
                    {
                        intersectingFaces = FaceUtils.FindNearestFacesToLineEndPoints(oLine, intersectingFaces);
                        if (intersectingFaces != null && intersectingFaces.Count == 2)
                        {
                            outerFaces.Add(new Tuple<Face, Transform>(intersectingFaces[0].Item1, null));
                            outerIntersectionPoints.Add(intersectingFaces[0].Item2);

                            outerFaces.Add(new Tuple<Face, Transform>(intersectingFaces[1].Item1, null));
                            outerIntersectionPoints.Add(intersectingFaces[1].Item2);

                            return;
                        }
                    }
                }
            }
            catch { }
        }

        #endregion

        #region GetBeamB, GetBeamH

        /// <summary>
        /// GetB and GetH are null-guarded entry points to the overloads without an out parameter,
        /// so GetB reads just "b" and "bf".
        /// </summary>
        public static double GetB(Element beam)
        {
            if (beam != null)
                return BeamUtils.GetBeamB(beam);
            return 0;
        }

        public static double GetH(Element beam)
        {
            if (beam != null)
                return BeamUtils.GetBeamH(beam);
            return 0;
        }

        /// <summary>
        /// Uses the out overload, which also tries "B" and "BF", so GetBParameter can return a
        /// parameter while GetB returns 0 for the same element.
        /// </summary>
        public static Parameter GetBParameter(Element beam)
        {
            Parameter b = null;
            if (beam != null)
                BeamUtils.GetBeamB(beam, out b);
            return b;
        }

        public static Parameter GetHParameter(Element beam)
        {
            Parameter h = null;
            if (beam != null)
                BeamUtils.GetBeamH(beam, out h);
            return h;
        }

        #endregion


        #region FlipFacingIfNeeded
        /// <summary>
        /// Flips only when the instance allows flipping and is not flipped yet, so repeated calls
        /// flip at most once; exceptions are swallowed.
        /// </summary>
        public static void FlipFacingIfNeeded(FamilyInstance beam, XYZ rightDir)
        {
            try
            {
                if (beam != null)
                {

                    if (beam.CanFlipFacing && !beam.FacingFlipped)
                    {
                        beam.flipFacing();
                    }
                }
            }
            catch { }

        }
        #endregion

        #region CreateBeam
        /// <summary>
        /// Places an instance of optimalBeam at the opening's location point, raised by the
        /// opening's height and the beam type's H and lowered by the level's elevation. Example:
        /// opening Z 10, height 7, beam H 0.5 and level elevation 10 give Z 7.5. The opening must
        /// have a location point and a level, as nothing here catches the failure otherwise.
        /// </summary>
        public static FamilyInstance _CreateBeam(UIApplication uiApp, FamilyInstance element, FamilySymbol optimalBeam)
        {
            double Width = 0;
            double Height = 0;
            GetWidthAndHeight(element, ref Width, ref Height);

            LocationPoint loc = element.Location as LocationPoint;

            Level level = LevelUtils.Level(element);
            XYZ puntoBeam = new XYZ(loc.Point.X, loc.Point.Y, loc.Point.Z + Height + GetBeamH(optimalBeam) - level.Elevation);

            return uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(puntoBeam, optimalBeam, level, StructuralType.Beam);
        }

        /// <summary>
        /// Places the beam at the midpoint of the wall's straight location line. It is raised by
        /// the wall's "Unconnected Height", the beam type's H and the base offset, minus the level
        /// elevation. Example: midpoint Z 0, height 9, H 0.5, offset 1 and level elevation 0 give Z
        /// 10.5. Each parameter is called with AsDouble directly, so each must exist.
        /// </summary>
        public static FamilyInstance CreateCurtainBeam(UIApplication uiApp, Autodesk.Revit.DB.Wall curtainWall, FamilySymbol optimalCurtainBeam)
        {
            double Height = 0;

            double wallWidth = curtainWall.Width;
            double wallLength = ParameterUtils.GetParameter(curtainWall, "Length").AsDouble();
            double wallUnconnectedHeight = ParameterUtils.GetParameter(curtainWall, "Unconnected Height").AsDouble();
            double baseOffset = ParameterUtils.GetParameter(curtainWall, BuiltInParameter.WALL_BASE_OFFSET).AsDouble();

            LocationCurve loc = (curtainWall.Location) as LocationCurve;
            Line line = loc.Curve as Line;
            XYZ puntoMedio = LineUtils.GetLineMiddle(line);

            Height = wallUnconnectedHeight;

            Level level = LevelUtils.Level(curtainWall);

            puntoMedio = new XYZ(puntoMedio.X, puntoMedio.Y,
                puntoMedio.Z + Height + GetBeamH(optimalCurtainBeam) + baseOffset - level.Elevation);

            return uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(puntoMedio, optimalCurtainBeam, level, StructuralType.Beam);
        }
        #endregion

        #region RotateBeam

        /// <summary>
        /// Rotates the instance until its FacingOrientation points along direction, measuring the
        /// angle in the XY plane about +Z, from 0 to 2π. It first rotates about the beam's own
        /// location line, re-measures, and only if the facing still differs rotates about a
        /// vertical axis through the line's start. Example: facing (1,0,0) and direction (0,1,0)
        /// measure π/2.
        /// </summary>
        public static void RotateBeamByVector(FamilyInstance fi, XYZ direction)
        {
            if (fi != null)
            {
                // Each FacingOrientation read follows a MoveElementToRefresh call, so the angle is
                // taken after the preceding change.
                TransformationUtils.MoveElementToRefresh(fi);

                double ang = fi.FacingOrientation.AngleOnPlaneTo(direction, XYZ.BasisZ);
                // Angles of 0.001 or less, or equal to 2π under DoubleUtilities' tolerance, count
                // as already aligned.
                if (ang > 0.001 && !DoubleUtilities.IsDoublesEqual(ang, 2 * Math.PI))
                {
                    Line beamLine = LocationUtils.GetLocationCurveCurve(fi) as Line;

                    // The location curve must be a Line; otherwise beamLine is null and is passed
                    // on as the axis, and nothing here catches a resulting failure.
                    ElementTransformUtils.RotateElement(fi.Document, fi.Id, beamLine, ang);

                    TransformationUtils.MoveElementToRefresh(fi);

                    ang = fi.FacingOrientation.AngleOnPlaneTo(direction, XYZ.BasisZ);
                    if (ang > 0.001 && !DoubleUtilities.IsDoublesEqual(ang, 2 * Math.PI))
                    {
                        beamLine = LineUtils.NewLineUnbound(CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(fi), 0), XYZ.BasisZ);
                        ElementTransformUtils.RotateElement(fi.Document, fi.Id, beamLine, ang);

                        TransformationUtils.MoveElementToRefresh(fi);
                    }

                }
            }

        }

        /// <summary>
        /// Rotates the new beam about a downward axis through the opening's location point. AngleTo
        /// returns 0 to π without sign, and π is added when the opening faces positive X. Example:
        /// an opening facing (0,1,0) takes the else branch, whose vector becomes (0,-1,0), so a
        /// beam facing (1,0,0) turns π/2.
        /// </summary>
        public static void _RotateBeam(UIApplication uiApp, FamilyInstance element, FamilyInstance beam)
        {
            LocationPoint loc = element.Location as LocationPoint;
            Location oldLoc = beam.Location;

            double ang = 0;
            if (element.FacingOrientation.X > 0)
            {
                ang = beam.FacingOrientation.AngleTo(element.FacingOrientation);
                ang += Math.PI;
            }
            else
            {
                // Negating the X-mirrored vector gives (X, -Y, 0): the opening facing reflected
                // across the X axis, with Z dropped.
                XYZ mirroredFacing = new XYZ(-element.FacingOrientation.X, element.FacingOrientation.Y, 0);
                ang = beam.FacingOrientation.AngleTo(-mirroredFacing);
            }

            // The beam was created at the opening's X and Y, so rotating about this axis keeps its
            // plan position; rotating after _MoveBeam would swing the offset around the opening,
            // and Insert therefore calls this first.
            Line axisR = LineUtils.NewLineBound(loc.Point, loc.Point - new XYZ(0, 0, 1));

            TransformationUtils.RotateElement(uiApp.ActiveUIDocument.Document, beam.Id, axisR, ang, true);
        }

        /// <summary>
        /// Moves the beam along the host wall's normalized Orientation by the distance from the
        /// middle of the total layer width to the middle of the first structural layer, plus
        /// offdist. Nothing moves, not even by offdist, when the opening has no host wall, no
        /// compound structure or no structural layer.
        /// </summary>
        public static void _MoveBeam(UIApplication uiApp, FamilyInstance element, FamilyInstance beam, double offdist)
        {
            Autodesk.Revit.DB.Wall host = element.Host as Autodesk.Revit.DB.Wall;
            bool containsStructLayer = false;
            if (host != null)
            {
                CompoundStructure compoundStructure = host.WallType.GetCompoundStructure();
                if (compoundStructure != null)
                {
                    IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                    if (layers != null)
                    {
                        foreach (var layer in layers)
                        {
                            if (layer.Function == MaterialFunctionAssignment.Structure)
                                containsStructLayer = true;
                        }

                        if (containsStructLayer)
                        {
                            double totalLayersWidth = 0;
                            double widthBeforeStructLayer = 0;
                            bool structLayerFinded = false;
                            // widthBeforeStructLayer sums the layers before the first structural
                            // one, plus half of that layer. Example: layers 0.2, 0.6 (structural)
                            // and 0.1 give a total of 0.9 and 0.2 + 0.3 = 0.5 before, so moveOn =
                            // 0.45 - 0.5 = -0.05; layers 0.1, 0.6, 0.1 give 0.
                            foreach (var layer in layers)
                            {
                                // All layers count toward the total, including those after the
                                // structural one.
                                totalLayersWidth += layer.Width;
                                if (!structLayerFinded)
                                {
                                    if (layer.Function == MaterialFunctionAssignment.Structure)
                                    {
                                        widthBeforeStructLayer += layer.Width / 2;
                                        structLayerFinded = true;
                                    }
                                    else
                                        widthBeforeStructLayer += layer.Width;
                                }
                            }

                            double moveOn = totalLayersWidth / 2 - widthBeforeStructLayer;
                            TransformationUtils.MoveElement(beam, host.Orientation.Normalize() * (moveOn + offdist), true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rotation rule as _RotateBeam, with the curtain wall's Orientation in place of the
        /// opening's facing. The vertical axis runs through the wall line's midpoint, where
        /// CreateCurtainBeam placed the beam.
        /// </summary>
        public static void RotateCurtainBeam(UIApplication uiApp, Autodesk.Revit.DB.Wall curtainWall, FamilyInstance beam)
        {
            Location oldLoc = beam.Location;

            LocationCurve loc = (curtainWall.Location) as LocationCurve;
            Line line = loc.Curve as Line;
            XYZ puntoMedio = LineUtils.GetLineMiddle(line);

            double ang = 0;
            if (curtainWall.Orientation.X > 0)
            {
                ang = beam.FacingOrientation.AngleTo(curtainWall.Orientation);
                ang += Math.PI;
            }
            else
            {
                XYZ mirroredOrientation = new XYZ(-curtainWall.Orientation.X, curtainWall.Orientation.Y, 0);
                ang = beam.FacingOrientation.AngleTo(-mirroredOrientation);
            }

            Line axisR = LineUtils.NewLineBound(puntoMedio, puntoMedio - new XYZ(0, 0, 1));

            TransformationUtils.RotateElement(uiApp.ActiveUIDocument.Document, beam.Id, axisR, ang, true);
        }

        #endregion

        #region InsertBeams
        /// <summary>
        /// Gives each opening (a window, door or generic-model family instance) one or two beams
        /// chosen from the candidate types, and each curtain wall one curtain beam; other elements
        /// are skipped. quantity is parsed with Convert.ToInt16 outside any try, so non-numeric or
        /// out-of-range text throws before any beam is made. Opening beams are made only when the
        /// count is 1 or 2.
        /// </summary>
        public static void Insert(UIApplication uiApp, HashSet<Element> relatedElements, HashSet<FamilySymbol> family, string quantity, string SortOptimization, bool fixType)
        {
            List<FamilySymbol> unionBeams = new List<FamilySymbol>();
            int beamCount = System.Convert.ToInt16(quantity);
            
            if(fixType)
            {
                // With fixType true, exactly the given types are candidates.
                foreach (FamilySymbol type in family)
                {
                    unionBeams.Add(type);
                }    
            }
            else
            {
                // Otherwise every type of each given type's family is a candidate, so two given
                // types from one family add that family's types twice.
                foreach (FamilySymbol loadedFamily in family)
                {
                    FamilySymbol type1;
                    Family family1 = loadedFamily.Family;
                    FamilySymbolSetIterator iterator = family1.Symbols.ForwardIterator();
                    while (iterator.MoveNext())
                    {
                        type1 = iterator.Current as FamilySymbol;
                        unionBeams.Add(type1);
                    }
                }
            }

            foreach (var element in relatedElements)
            {
                // element.Category is read without a null check.
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows 
                    || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors
                    || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                {
                    // An element of a matching category that is not a family instance falls
                    // through to the wall test below, where the cast fails and the element is
                    // skipped.
                    if (element is FamilyInstance)
                    {
                        FamilyInstance fi = element as FamilyInstance;

                        FamilySymbol familyOptimalBeam = null;
                        FamilySymbol[] optimalSet = new FamilySymbol[2];
                        // optimalSet keeps the two empty slots it starts with unless beamCount is 2. The
                        // later beamCount checks are therefore the only guard against using it.
                        if (beamCount == 1)
                        {
                            familyOptimalBeam = _FindOptimalBeam(uiApp, fi, unionBeams, SortOptimization);                        
                        }
                        else if (beamCount == 2)
                        {
                            optimalSet = FindOptimalBeamSet(uiApp, fi, unionBeams, SortOptimization);
                        }

                        if (beamCount == 1 && familyOptimalBeam != null)
                        {
                            FamilyInstance newBeam = _CreateBeam(uiApp, fi, familyOptimalBeam);

                            // Stores the opening's element id as an integer in the beam's "HostID"
                            // parameter when the beam type has one; types without it still get a
                            // beam.
                            int idValue = fi.Id.IntegerValue;
	                   
                            Parameter hostParam = ParameterUtils.GetParameter(newBeam, "HostID");
                            if (hostParam != null)
                                hostParam.Set(idValue);

                            // Rotation comes before the move because _RotateBeam turns about the
                            // opening's point, where the beam was created; the move then shifts it
                            // across the wall.
                            _RotateBeam(uiApp, fi, newBeam);
                            _MoveBeam(uiApp, fi, newBeam, 0);
                        }
                        else if (beamCount == 2)
                        {
                            // The set search put one type in slot 0 and none in slot 1, so one
                            // beam is placed as in the single-count case.
                            if (optimalSet[1] == null && optimalSet[0] != null)
                            {
                                FamilyInstance newBeam1 = _CreateBeam(uiApp, fi, optimalSet[0]);

                                int idValue = fi.Id.IntegerValue;

                                Parameter hostParam1 = ParameterUtils.GetParameter(newBeam1, "HostID");

                                if (hostParam1 != null)
                                    hostParam1.Set(idValue);

                                _RotateBeam(uiApp, fi, newBeam1);
                                _MoveBeam(uiApp, fi, newBeam1, 0);
                            }
                            else if (optimalSet[1] != null)
                            {
                                // The host checks come before any creation, so an opening whose
                                // host is not a compound wall gets no beams rather than a partial
                                // pair.
                                Autodesk.Revit.DB.Wall host = fi.Host as Autodesk.Revit.DB.Wall;
                                double homogeneousLayerWidth = 0;

                                if (host == null)
                                    continue;
                                CompoundStructure compoundStructure = host.WallType.GetCompoundStructure();
                                if (compoundStructure == null)
                                    continue;
                                IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                                if (layers == null)
                                    continue;

                                // Width of the first structural layer, or 0 when the wall has
                                // none.
                                foreach (var layer in layers)
                                {
                                    if (layer.Function == MaterialFunctionAssignment.Structure)
                                    {
                                        homogeneousLayerWidth = layer.Width;
                                        break;
                                    }
                                }

                                FamilyInstance beam1 = _CreateBeam(uiApp, fi, optimalSet[0]);
                                FamilyInstance beam2 = _CreateBeam(uiApp, fi, optimalSet[1]);

                                int idValue = fi.Id.IntegerValue;

                                Parameter hostParam1 = ParameterUtils.GetParameter(beam1, "HostID");
                                Parameter hostParam2 = ParameterUtils.GetParameter(beam2, "HostID");

                                if (hostParam1 != null)
                                    hostParam1.Set(idValue);
                                if (hostParam2 != null)
                                    hostParam2.Set(idValue);

                                _RotateBeam(uiApp, fi, beam1);
                                _RotateBeam(uiApp, fi, beam2);

                                // Both types must carry a parameter named "b"; AsDouble on a
                                // missing one throws, with no catch in this method.
                                double w1 = ParameterUtils.GetParameter(optimalSet[0], "b").AsDouble();
                                double w2 = ParameterUtils.GetParameter(optimalSet[1], "b").AsDouble();
                                double totalWidth = w1 + w2;
                                double dif = homogeneousLayerWidth - totalWidth;

                                //equals beams
                                if (w1 == w2)
                                {
                                    // Each beam moves half a beam width either way from the
                                    // structural layer's centre, so equal beams sit side by side
                                    // centred on it: w 0.3 gives offsets +0.15 and -0.15.
                                    _MoveBeam(uiApp, fi, beam1, w1 / 2);
                                    _MoveBeam(uiApp, fi, beam2, -(w1 / 2));
                                }
                                //w1 beam smaller
                                else if (w1 < w2)
                                {
                                    // Example: a 0.8 layer with w1 0.2 and w2 0.4 gives offsets
                                    // 0.4 + 0.1 = 0.5 for beam1 and 0.4 - 0.2 = 0.2 for beam2.
                                    _MoveBeam(uiApp, fi, beam1, homogeneousLayerWidth / 2 + w1 / 2);
                                    _MoveBeam(uiApp, fi, beam2, homogeneousLayerWidth / 2 - w2 / 2);
                                }
                                //w2 beam smaller
                                else if (w1 > w2)
                                {
                                    // Here dif = layer width - (w1 + w2). Example: a 0.8 layer
                                    // with w1 0.4 and w2 0.2 gives dif 0.2 and offsets 0.4 - 0.2 -
                                    // 0.2 = 0 for beam1 and 0.4 + 0.1 - 0.2 = 0.3 for beam2.
                                    _MoveBeam(uiApp, fi, beam1, homogeneousLayerWidth / 2 - w1 / 2 - dif);
                                    _MoveBeam(uiApp, fi, beam2, homogeneousLayerWidth / 2 + w2 / 2 - dif);
                                }
                            }
                        }

                        continue;
                    }
                }

                // Elements reaching this point are tried as walls; only curtain walls get a beam.
                FamilySymbol optimalCurtainBeam = null;
                Autodesk.Revit.DB.Wall curtainWall = element as Autodesk.Revit.DB.Wall;
                if (curtainWall == null)
                    continue;

                curtainWall.WallType.Kind.ToString();

                // Basic and stacked walls pass the cast but fail this kind test and get nothing.
                if (curtainWall.WallType.Kind == WallKind.Curtain)
                {
                    // If no curtain type fits, optimalCurtainBeam is null and the wall is
                    // skipped.
                    optimalCurtainBeam = FindCurtainOptimalBeam(uiApp, curtainWall, unionBeams, SortOptimization);
                    if (optimalCurtainBeam == null)
                        continue;

                    // Created at the wall's midpoint, then turned about that same midpoint by
                    // RotateCurtainBeam.
                    FamilyInstance newBeam = CreateCurtainBeam(uiApp, curtainWall, optimalCurtainBeam);

                    RotateCurtainBeam(uiApp, curtainWall, newBeam);
                }
            }
        }
        #endregion

        #region FindCurtainOptimalBeam

        /// <summary>
        /// Picks the type whose "Length" exceeds the wall's "Length" plus twice its "MinSupport" by
        /// the smallest non-negative margin. Example: for a wall of 10, a type with Length 12 and
        /// MinSupport 0.5 (margin 1) loses to one with Length 11 and MinSupport 0.5 (margin 0).
        /// Strict &lt; keeps the earlier type on ties, no fit gives null, and a missing parameter
        /// throws.
        /// </summary>
        public static FamilySymbol FindCurtainOptimalBeam(UIApplication uiApp, Autodesk.Revit.DB.Wall curtainWall, List<FamilySymbol> list, string SortOptimization)
        {
            FamilySymbol optimalBeam = null;
            double wallLength = 0;

            double wallWidth = curtainWall.Width;
            wallLength = ParameterUtils.GetParameter(curtainWall, "Length").AsDouble();

            double delta = Double.MaxValue;
            foreach (var type in list)
            {
                double Lrey = ParameterUtils.GetParameter(type, "Length").AsDouble();
                double k = ParameterUtils.GetParameter(type, "MinSupport").AsDouble();

                double prDelta = Lrey - wallLength - 2 * k;

                if (prDelta >= 0 && prDelta < delta)
                {
                    delta = prDelta;
                    optimalBeam = type;
                }
            }

            return optimalBeam;
        }
        #endregion

        #region FindOptimalBeam
        /// <summary>
        /// Chooses one type for an opening from the opening width given by GetWidthAndHeight and
        /// the first structural layer width (0 without a host wall). A type fits on length when
        /// "Length" - width - 2*"MinSupport" ≥ 0. "L" ranks by that slack first, "W" by |structural
        /// width - b| first, and any other SortOptimization value returns null.
        /// </summary>
        public static FamilySymbol _FindOptimalBeam(UIApplication uiApp, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
        {
            //Find thickness of the structural layer in basic wall
            Autodesk.Revit.DB.Wall host = element.Host as Autodesk.Revit.DB.Wall;
            double structuralWidth = 0;

            if (host != null)
            {
                CompoundStructure compoundStructure = host.WallType.GetCompoundStructure();
                if (compoundStructure != null)
                {
                    IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                    if (layers != null)
                    {
                        foreach (var layer in layers)
                        {
                            if (layer.Function == MaterialFunctionAssignment.Structure)
                            {
                                structuralWidth = layer.Width;
                                break;
                            }
                        }
                    }
                }
            }

            FamilySymbol optimalBeam = null;

            double Width = 0;
            double Height = 0;
            GetWidthAndHeight(element, ref Width, ref Height);

            double delta = Double.MaxValue;
            double delta1 = Double.MaxValue;

            foreach (var type in list)
            {
                double b1 = ParameterUtils.GetParameter(type, "b").AsDouble();

                double Lrey = ParameterUtils.GetParameter(type, "Length").AsDouble();
                double k = ParameterUtils.GetParameter(type, "MinSupport").AsDouble();

                double delta2 = Lrey - Width - 2 * k;
                double widthDifference = structuralWidth - b1;

                switch (SortOptimization)
                {
                    case "L":
                        // delta is lowered before the width test, so a type with less slack but a
                        // worse width fit is not chosen yet still tightens the slack limit.
                        // Example: for an opening of 3, type A (Length 4, MinSupport 0.25, slack
                        // 0.5, width gap 0.1) then type B (Length 3.6, slack 0.1, gap 0.3) ends
                        // with A.
                        if (delta2 >= 0 && delta2 < delta)
                        {
                            delta = delta2;
                            if (Math.Abs(widthDifference) <= delta1)
                            {
                                delta1 = Math.Abs(widthDifference);
                                optimalBeam = type;
                            }
                        }
                        break;
                    case "W":
                        // Mirror of "L": delta1 drops before the length test, and because ties on
                        // width gap pass (<=), a later type can win when its slack is also better.
                        if (Math.Abs(widthDifference) <= delta1)
                        {
                            delta1 = Math.Abs(widthDifference);
                            if (delta2 >= 0 && delta2 < delta)
                            {
                                delta = delta2;
                                optimalBeam = type;
                            }
                        }
                        break;
                }
            }

            return optimalBeam;
        }

        /// <summary>
        /// Picks two types to sit side by side in the host wall's structural layer, returned as a
        /// two-slot array. If the opening has no host wall, compound structure or layer list, both
        /// slots come back null and the single-type fallback at the end is not reached. Otherwise a
        /// failed pair search leaves slot 1 null and fills slot 0 from _FindOptimalBeam.
        /// </summary>
        public static FamilySymbol[] FindOptimalBeamSet(UIApplication uiApp, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
        {
            Autodesk.Revit.DB.Wall host = element.Host as Autodesk.Revit.DB.Wall;
            double structuralWidth = 0;

            FamilySymbol[] optimalSet = new FamilySymbol[2];

            //Find thickness of the structural layer in basic wall
            if (host == null)
                return optimalSet;
            CompoundStructure compoundStructure = host.WallType.GetCompoundStructure();
            if (compoundStructure == null)
                return optimalSet;
            IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
            if (layers == null)
                return optimalSet;

            foreach (var layer in layers)
            {
                if (layer.Function == MaterialFunctionAssignment.Structure)
                {
                    structuralWidth = layer.Width;
                    break;
                }
            }

            FamilySymbol optimalBeam1 = null, optimalBeam2 = null;
            HashSet<double> deltas = new HashSet<double>();

            double Width = 0;
            double Height = 0;
            GetWidthAndHeight(element, ref Width, ref Height);

            double delta = Double.MaxValue;
            double maxSL = 0;
            double deltaW = 0;

            // "L" first pass: maxSL becomes the "Length" of the type with the smallest
            // non-negative slack, the earlier type on ties; it stays 0 when no type fits.
            if (SortOptimization == "L")
            {
                foreach (var type in list)
                {
                    double LenghtMT = ParameterUtils.GetParameter(type, "Length").AsDouble();
                    double k = ParameterUtils.GetParameter(type, "MinSupport").AsDouble();

                    double delta2 = LenghtMT - Width - 2 * k;
                    if (delta2 >= 0 && delta2 < delta)
                    {
                        delta = delta2;
                        maxSL = LenghtMT;
                    }
                }
            }
            else if (SortOptimization == "W")
            {
                // "W" first pass over ordered pairs, a type paired with itself included: dif =
                // structural width - b1 - b2, and |dif| goes into deltas. A pair wider than the
                // layer has a negative dif, never above the non-negative minimum, so it always
                // sets deltaW. A non-negative dif sets it only when no smaller gap has been seen,
                // and deltaW ends as the last sum set.
                foreach (var type in list)
                {
                    double LenghtMT = ParameterUtils.GetParameter(type, "b").AsDouble();

                    for (int i = 0; i < list.Count(); i++)
                    {
                        double LenghtMT1 = ParameterUtils.GetParameter(list.ElementAt(i), "b").AsDouble();

                        double dif = structuralWidth - LenghtMT - LenghtMT1;
                        deltas.Add(Math.Abs(dif));

                        if (deltas.Min() >= dif)
                        {
                            deltaW = LenghtMT + LenghtMT1;
                        }
                    }
                }
            }

            // Pairs whose types both have Length equal to maxSL, a type with itself and both
            // orders included, are kept when b1 + b2 fits the structural width, "MinSupport" and
            // "d" match, and the reserve is the smallest so far; later pairs win ties. Example:
            // width 0.8 with A (b 0.3) and B (b 0.4) ends with B,B, reserve 0.
            if (SortOptimization == "L")
            {
                for (int i = 0; i < list.Count(); i++)
                {
                    double b1 = ParameterUtils.GetParameter(list.ElementAt(i), "b").AsDouble();
                    double d1 = ParameterUtils.GetParameter(list.ElementAt(i), "d").AsDouble();
                    double length1 = ParameterUtils.GetParameter(list.ElementAt(i), "Length").AsDouble();
                    double k1 = ParameterUtils.GetParameter(list.ElementAt(i), "MinSupport").AsDouble();

                    if (length1 == maxSL)
                    {
                        for (int j = 0; j < list.Count(); j++)
                        {
                            double b2 = ParameterUtils.GetParameter(list.ElementAt(j), "b").AsDouble();
                            double d2 = ParameterUtils.GetParameter(list.ElementAt(j), "d").AsDouble();
                            double length2 = ParameterUtils.GetParameter(list.ElementAt(j), "Length").AsDouble();
                            double k2 = ParameterUtils.GetParameter(list.ElementAt(j), "MinSupport").AsDouble();

                            if (length2 == maxSL)
                            {
                                double widthReserve = structuralWidth - b1 - b2;
                                if (widthReserve >= 0)
                                {
                                    deltas.Add(Math.Abs(widthReserve));
                                    if (k1 == k2 && d1 == d2 && deltas.Min() >= widthReserve)
                                    {
                                        optimalBeam1 = list.ElementAt(i);
                                        optimalBeam2 = list.ElementAt(j);
                                        optimalSet[0] = optimalBeam1;
                                        optimalSet[1] = optimalBeam2;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (SortOptimization == "W")
            {
                // "W" second pass: pairs whose b values sum exactly to deltaW and share Length,
                // "MinSupport" and "d" are kept when their slack is non-negative. delta is never
                // lowered in this mode, so the last qualifying pair in loop order wins.
                for (int i = 0; i < list.Count(); i++)
                {
                    double b1 = ParameterUtils.GetParameter(list.ElementAt(i), "b").AsDouble();
                    double d1 = ParameterUtils.GetParameter(list.ElementAt(i), "d").AsDouble();
                    double length1 = ParameterUtils.GetParameter(list.ElementAt(i), "Length").AsDouble();
                    double k1 = ParameterUtils.GetParameter(list.ElementAt(i), "MinSupport").AsDouble();

                    for (int j = 0; j < list.Count(); j++)
                    {
                        double b2 = ParameterUtils.GetParameter(list.ElementAt(j), "b").AsDouble();
                        double d2 = ParameterUtils.GetParameter(list.ElementAt(j), "d").AsDouble();
                        double length2 = ParameterUtils.GetParameter(list.ElementAt(j), "Length").AsDouble();
                        double k2 = ParameterUtils.GetParameter(list.ElementAt(j), "MinSupport").AsDouble();

                        if (b1 + b2 == deltaW && length1 == length2 && k1 == k2 && d1 == d2)
                        {
                            double delta2 = length1 - Width - 2 * k1;
                            if (delta2 >= 0 && delta2 < delta)
                            {
                                optimalBeam1 = list.ElementAt(i);
                                optimalBeam2 = list.ElementAt(j);
                                optimalSet[0] = optimalBeam1;
                                optimalSet[1] = optimalBeam2;
                            }
                        }
                    }
                }
            }

            // Both null means no pair qualified; slot 1 stays null, which Insert reads as the
            // single-beam case.
            if (optimalBeam1 == null && optimalBeam2 == null)
            {
                optimalBeam1 = _FindOptimalBeam(uiApp, element, list, SortOptimization);
                optimalSet[0] = optimalBeam1;
            }

            return optimalSet;
        }
        #endregion

        #region GetBeamEdges
        /// <summary>
        /// Collects one line per edge of the solids in the beam's fine-detail geometry, both solids
        /// at the top level and those one level inside geometry instances. Each edge becomes the
        /// line between its first two tessellation points, so a curved edge contributes only its
        /// first chord. Edges whose line cannot be built are logged and skipped.
        /// </summary>
        public static List<Line> GetBeamEdges(Autodesk.Revit.Creation.Application appCreate, FamilyInstance oMainBeam)
        {
            List<Line> BeamEdges = new List<Line>();

            GeometryElement geoE = GeometryObjectUtils.GetGeometryElement(oMainBeam, appCreate, null, true, false, ViewDetailLevel.Fine);

            if (geoE != null)
            {
                foreach (GeometryObject geoO in geoE)
                {
                    if (geoO != null && geoO as Solid != null)
                    {
                        Solid geoS = geoO as Solid;

                        if (geoS != null && geoS.Edges != null)
                        {
                            foreach (Edge e in geoS.Edges)
                            {
                                if (e is Edge)
                                {
                                    Edge edge = e as Edge;

                                    // For a straight edge, the tessellation is its two end points.
                                    var points = edge.Tessellate();
                                    Line line = null;

                                    try
                                    {
                                        line = LineUtils.NewLine(points[0], points[1], true);
                                    }
                                    catch (Exception exc)
                                    {
                                        DebugUtils.WriteLine(" GetBeamEdges(Autodesk.Revit.DB.FamilyInstance oMainBeam)  ", exc);
                                        continue;
                                    }
                                    BeamEdges.Add(line);
                                }
                            }
                        }
                    }
                    if (geoO != null && geoO as GeometryInstance != null)
                    {
                        // Geometry instances are expanded by
                        // GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance;
                        // instances nested inside that result are not expanded further.
                        GeometryElement geometryElement = GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(geoO);

                        if (geometryElement != null)
                        {
                            foreach (GeometryObject go in geometryElement)
                            {
                                if (go != null && go as Solid != null)
                                {
                                    Solid geoSol = go as Solid;

                                    if (geoSol != null && geoSol.Edges != null)
                                    {
                                        foreach (Edge e in geoSol.Edges)
                                        {
                                            if (e is Edge)
                                            {
                                                Edge edge = e as Edge;

                                                var points = edge.Tessellate();
                                                Line line = null;

                                                try
                                                {
                                                    line = LineUtils.NewLine(points[0], points[1], true);
                                                }
                                                catch (Exception exc)
                                                {
                                                    DebugUtils.WriteLine(" GetBeamEdges(Autodesk.Revit.DB.FamilyInstance oMainBeam)  ", exc);
                                                    continue;
                                                }
                                                BeamEdges.Add(line);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return BeamEdges;
        }
        #endregion

        #region FindIntersection
        /// <summary>
        /// True as soon as any solid face, direct or one level inside a geometry instance, reports
        /// Overlap with the line. False for null arguments, missing geometry or no such face.
        /// </summary>
        public static bool FindIntersection(Autodesk.Revit.Creation.Application appCreate, Line oMainLine, Autodesk.Revit.DB.FamilyInstance oBeam)
        {
            if (oMainLine != null && oBeam != null && appCreate != null)
            {
                GeometryElement geoE = GeometryObjectUtils.GetGeometryElement(oBeam, appCreate, null, true, false, ViewDetailLevel.Fine);

                if (geoE != null)
                {
                    foreach (GeometryObject geoO in geoE)
                    {
                        if (geoO != null && geoO as Solid != null)
                        {
                            Solid geoS = geoO as Solid;

                            if (geoS != null && geoS.Faces != null)
                            {
                                foreach (Face f in geoS.Faces)
                                {
                                    if (f is Face)
                                    {
                                        Face oFace = f as Face;

                                        // Face.Intersect(Curve) reports Overlap when the curve
                                        // meets the face; other results do not count as a hit
                                        // here.
                                        SetComparisonResult setIntersaction = oFace.Intersect(oMainLine);
                                        if (setIntersaction == SetComparisonResult.Overlap)
                                        {
                                            return true;
                                        }

                                    }
                                }
                            }
                        }
                        if (geoO != null && geoO as GeometryInstance != null)
                        {
                            GeometryElement geometryElement = GeometryObjectUtils.GetInstanceGeometryElementFromGeometryInstance(geoO);

                            if (geometryElement != null)
                            {
                                foreach (GeometryObject go in geometryElement)
                                {
                                    if (go != null && go as Solid != null)
                                    {
                                        Solid geoSol = go as Solid;

                                        if (geoSol != null && geoSol.Faces != null)
                                        {
                                            foreach (Face f in geoSol.Faces)
                                            {
                                                if (f is Face)
                                                {
                                                    Face oFace = f as Face;

                                                    SetComparisonResult setIntersaction = oFace.Intersect(oMainLine);
                                                    if (setIntersaction == SetComparisonResult.Overlap)
                                                    {
                                                        return true;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region GetValidBeamTypes

        /// <summary>
        /// Collects element types in the structural framing category, plus structural connections
        /// when onlyLineBased is false, whose GetB and GetH both exceed 0.001. With onlyLineBased
        /// true, only curve-based placement types are kept; with false, those same types are
        /// excluded. Generic-model types are added when allowed, with no placement check, and the
        /// list is sorted by family name, then type name.
        /// </summary>
        public static List<FamilySymbol> GetValidBeamTypes(Document doc, bool allowGenericModel, 
            bool onlyLineBased = true, bool orderByName = false)
        {
            List<FamilySymbol> oBeamSymTypes = new List<FamilySymbol>();
            try
            {
                if (doc != null)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);

                    ElementMulticategoryFilter filter = null;
                    
                    if (onlyLineBased)
                        filter = new ElementMulticategoryFilter(new List<BuiltInCategory>
                   {
							BuiltInCategory.OST_StructuralFraming
                   });
                    else
                        filter = new ElementMulticategoryFilter(new List<BuiltInCategory>
                   {
                           BuiltInCategory.OST_StructuralFraming,
                           BuiltInCategory.OST_StructConnections
                   });

                    IList<Element> beams = collector.WherePasses(filter)
                                         .WhereElementIsElementType()
                                         .ToElements();
                    foreach (Element elem in beams)
                    {
                        if (elem != null && elem as FamilySymbol != null)
                        {
                            FamilySymbol fs = elem as FamilySymbol;
                            // 0 here means GetB or GetH found no size parameter; GetB reads just
                            // "b" and "bf", so a type with only "B" or "BF" is left out.
                            if (GetB(elem) > 0.001 && GetH(elem) > 0.001)
                            {
                                if (onlyLineBased)
                                {
                                    if (fs.Family.FamilyPlacementType == FamilyPlacementType.CurveBasedDetail
                                                        || fs.Family.FamilyPlacementType == FamilyPlacementType.CurveDrivenStructural ||
                                                        fs.Family.FamilyPlacementType == FamilyPlacementType.CurveBased)
                                        oBeamSymTypes.Add(fs);
                                }
                                else if (fs.Family.FamilyPlacementType != FamilyPlacementType.CurveBasedDetail
                                                        && fs.Family.FamilyPlacementType != FamilyPlacementType.CurveDrivenStructural
                                                        && fs.Family.FamilyPlacementType != FamilyPlacementType.CurveBased)
                                    oBeamSymTypes.Add(fs);
                            }
                        }
                    }

                    // Generic-model types are appended after the framing types and are filtered by
                    // size only.
                    if (allowGenericModel)
                    {
                        collector = new FilteredElementCollector(doc);

                        beams = collector.OfCategory(BuiltInCategory.OST_GenericModel)
                                             .WhereElementIsElementType()
                                             .ToElements();
                        foreach (Element elem in beams)
                        {
                            if (elem != null && elem as FamilySymbol != null)
                            {
                                FamilySymbol fs = elem as FamilySymbol;
                                if (GetB(elem) > 0.001 && GetH(elem) > 0.001)
                                {
                                    oBeamSymTypes.Add(fs);
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            // Sorting sits after the catch, so a list cut short by an exception is still returned
            // sorted, with AlphanumComparatorFast comparing family names first and type names
            // second.
            if (!CollectionUtils.IsNullOrEmpty<FamilySymbol>(oBeamSymTypes))
            {
                oBeamSymTypes = oBeamSymTypes.OrderBy(x => x.Family.Name, new AlphanumComparatorFast<string>())
                .ThenBy(x => x.Name, new AlphanumComparatorFast<string>()).ToList();
            }

            return oBeamSymTypes;
        }

        #endregion
    }
}
