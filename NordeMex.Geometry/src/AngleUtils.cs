/*
 * Static helpers that compute angles in radians between Revit vectors, curves, lines and family
 * orientations. The curve, line and element overloads reduce their input to a direction vector, or
 * to a pair of vectors, and pass it to the vector-based methods. ConnectedLinesHorAngle feeds
 * ConnectedLinesHorAngleOnPlane, which finds the shared endpoint and then calls HorAngleOnPlane.
 * GetRealAngle builds on GetMinAngle. No state is kept between calls. When a Document is passed,
 * some methods also draw the vectors and show a blocking message box with the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;

namespace NordeMex.Geometry
{
    public static class AngleUtils
    {
        /// <summary>
        /// Returns false for NaN and for either infinity, and true for every finite value,
        /// including zero and negatives.
        /// </summary>
        public static bool IsValid(double angleTan)
        {
            try
            {
                if (double.IsInfinity(angleTan) || double.IsNaN(angleTan) || double.IsNegativeInfinity(angleTan) || double.IsPositiveInfinity(angleTan))
                {
                    return false;
                }
            }
            catch
            {

            }
            return true;
        }
        /// <summary>
        /// rad
        /// </summary>
        public static bool IsAngle0(this double angle)
        {
            try
            {
                if (Math.Abs(angle) < 0.001 || Math.Abs(2 * Math.PI - angle) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" IsAngle0(double angle)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// angle between 2 curve
        /// </summary>
        /// <param name="oCurve1"></param>
        /// <param name="oCurve2"></param>
        /// <returns></returns>
        public static double CurveAngle(Curve oCurve1, Curve oCurve2)
        {
            XYZ oVector1 = CurveUtils.GetEndPoint(oCurve1, 1) - CurveUtils.GetEndPoint(oCurve1, 0);
            XYZ oVector2 = CurveUtils.GetEndPoint(oCurve2, 1) - CurveUtils.GetEndPoint(oCurve2, 0);
            return oVector1.AngleTo(oVector2);
        }
        public static double GetAngleWithHorizontalPlain(Element element)
        {
            // Any location curve that is not a Line, including a null result, falls through and
            // returns 0.
            Line oLine = LocationUtils.GetLocationCurveCurve(element) as Line;
            if (oLine != null)
            {
                return GetAngleWithHorizontalPlain(oLine);
            }
            return 0;
        }
        /// <summary>
        /// Angle rad = 0.0174532925199433
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static double GetAngleWithHorizontalPlain(Line line, bool returnMinusValuesAlso = false)
        {
            try
            {
                if (line != null)
                {
                    XYZ from = LineUtils.GetEndPoint(line, 0);
                    XYZ to = LineUtils.GetEndPoint(line, 1);
                    XYZ vectorFrom;
                    XYZ vectorFromHorPlain;
                    XYZ vectorToHorPlain;
                    bool minus = false;

                    // Endpoints at nearly the same height count as horizontal, which also keeps
                    // the vertical branch below from dividing the work.
                    if (Math.Abs(from.Z - to.Z) < 0.001)
                    {
                        return 0;
                    }
                    // The direction is always taken from the lower point to the higher one, and
                    // the horizontal vector uses the same pair of points projected to Z = 0.
                    // Example: (0,0,0) to (1,0,1) gives (0.707,0,0.707) against (1,0,0), so the
                    // result is π/4. Reversing the endpoints gives -π/4 when the flag is set.
                    if (from.Z < to.Z)
                    {
                        vectorFrom = (to - from).Normalize();
                        vectorFromHorPlain = new XYZ(from.X, from.Y, 0);
                        vectorToHorPlain = new XYZ(to.X, to.Y, 0);
                    }
                    else
                    {
                        vectorFrom = (from - to).Normalize();
                        vectorFromHorPlain = new XYZ(to.X, to.Y, 0);
                        vectorToHorPlain = new XYZ(from.X, from.Y, 0);
                        minus = true;
                    }
                    // If the projected points coincide, the line is vertical and has no horizontal
                    // direction to normalize, so π/2 is returned directly.
                    if (Math.Abs(vectorToHorPlain.DistanceTo(vectorFromHorPlain)) < 0.001)
                    {
                        return Math.PI / 2.0;
                    }

                    XYZ vectorTo = (vectorToHorPlain - vectorFromHorPlain).Normalize();
                    double retAngle = vectorFrom.AngleTo(vectorTo);
                    if (returnMinusValuesAlso)
                    {
                        if (minus)
                        {
                            retAngle *= -1;
                        }
                    }
                    return retAngle;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetAngleWithHorizontalPlain(Autodesk.Revit.DB.Element element) ", ex);
            }
            return 0;
        }

        /// <summary>
        /// rad
        /// </summary>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        /// <returns></returns>
        public static double? GetAngleNullable(XYZ vector1, XYZ vector2)
        {
            try
            {
                return vector1.AngleTo(vector2);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetAngle(XYZ vector1, XYZ vector2)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// rad
        /// </summary>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        /// <returns></returns>
        public static double GetAngle(XYZ vector1, XYZ vector2, double defaultValue)
        {
            try
            {
                return vector1.AngleTo(vector2);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetAngle(XYZ vector1, XYZ vector2, double defaultValue)  ", ex);
            }
            return defaultValue;
        }
        /// <summary>
        /// SlopeAngle()
        /// </summary>
        /// <returns>rad</returns>
        public static double SlopeAngle(XYZ direction)
        {
            XYZ oVector1 = direction.Normalize();
            XYZ oVectorInXYPlane = new XYZ(oVector1.X, oVector1.Y, 0);
            // A projection shorter than 0.01 means the direction is practically vertical, so π/2
            // is returned instead of normalizing a near-zero vector.
            if (oVectorInXYPlane.GetLength() < 0.01)
            {
                return Math.PI / 2.0;
            }
            oVectorInXYPlane = oVectorInXYPlane.Normalize();
            return oVector1.AngleTo(oVectorInXYPlane);// maybe exception
        }

        /// <summary>
        /// SlopeAngle()
        /// </summary>
        /// <returns>rad</returns>
        public static double SlopeAngle(Curve curve)
        {
            // Measures the chord between the curve's endpoints, not the tangent at either end.
            XYZ direction = CurveUtils.GetEndPoint(curve, 1) - CurveUtils.GetEndPoint(curve, 0);
            return SlopeAngle(direction);
        }
        public static double ConnectedLinesHorAngle(Curve oLineMain, Curve oLineOther, Document oDocument = null)
        {
            // Measures around the global Z axis, which gives the turning angle between the lines
            // as seen in plan.
            return ConnectedLinesHorAngleOnPlane(oLineMain, oLineOther, new XYZ(0, 0, 1), oDocument);
        }
        public static double ConnectedLinesHorAngleOnPlane(Curve oLineMain, Curve oLineOther, XYZ normal, Document oDocument = null)
        {
            // The non-short-circuit | still evaluates both null tests. A missing curve gives 0,
            // the same value as curves that are not connected.
            if (oLineMain == null | oLineOther == null)
            {
                return 0;
            }
            bool AinM = false;
            bool BinM = false;
            bool AinO = false;
            bool BinO = false;
            // Endpoint pairs are tested in a fixed order: start–start, start–end, end–start, then
            // end–end. The first pair within 0.01 decides the joint. The flags record which end of
            // each curve lies at the joint.
            if (CurveUtils.GetEndPoint(oLineMain, 0).DistanceTo(CurveUtils.GetEndPoint(oLineOther, 0)) < 0.01)
            {
                AinM = true;
                AinO = true;
            }
            else if (CurveUtils.GetEndPoint(oLineMain, 0).DistanceTo(CurveUtils.GetEndPoint(oLineOther, 1)) < 0.01)
            {
                AinM = true;
                BinO = true;
            }
            else if (CurveUtils.GetEndPoint(oLineMain, 1).DistanceTo(CurveUtils.GetEndPoint(oLineOther, 0)) < 0.01)
            {
                BinM = true;
                AinO = true;
            }
            else if (CurveUtils.GetEndPoint(oLineMain, 1).DistanceTo(CurveUtils.GetEndPoint(oLineOther, 1)) < 0.01)
            {
                BinM = true;
                BinO = true;
            }
            else
            {
                // lines are not connected
                return 0;
            }
            XYZ vectorM = null;
            // Both vectors are oriented to point away from the shared joint, so the angle
            // describes the opening between the two legs.
            if (AinM)
            {
                vectorM = CurveUtils.GetEndPoint(oLineMain, 1) - CurveUtils.GetEndPoint(oLineMain, 0);// get vector from A to B 
            }
            else
            {
                vectorM = CurveUtils.GetEndPoint(oLineMain, 0) - CurveUtils.GetEndPoint(oLineMain, 1);// get vector from A to B 
            }
            XYZ vectorO = null;
            if (AinO)
            {
                vectorO = CurveUtils.GetEndPoint(oLineOther, 1) - CurveUtils.GetEndPoint(oLineOther, 0);// get right vector from intersection 
            }
            else
            {
                vectorO = CurveUtils.GetEndPoint(oLineOther, 0) - CurveUtils.GetEndPoint(oLineOther, 1);// get right vector from intersection 
            }
            double angle = 0;
            // Example: main runs from (0,0,0) to (1,0,0) and other from (0,0,0) to (0,1,0), with
            // the Z normal. The angle is measured counterclockwise from (0,1,0) to (1,0,0), which
            // gives 3π/2.
            if (AinM)
            {
                angle = HorAngleOnPlane(vectorO, vectorM, normal, CurveUtils.GetEndPoint(oLineMain, 0), oDocument);
            }
            else
            {
                angle = HorAngleOnPlane(vectorM, vectorO, normal, CurveUtils.GetEndPoint(oLineMain, 1), oDocument);
            }
            // Debug path only. The vectors are drawn into the document, and the message box blocks
            // until the user closes it.
            if (oDocument != null)
            {
                if (AinM)
                {
                    DrawUtils.DrawVector(oDocument, CurveUtils.GetEndPoint(oLineMain, 0), vectorM);
                    DrawUtils.DrawVector(oDocument, CurveUtils.GetEndPoint(oLineMain, 0), vectorO);
                }
                else
                {
                    DrawUtils.DrawVector(oDocument, CurveUtils.GetEndPoint(oLineMain, 0), vectorM);
                    DrawUtils.DrawVector(oDocument, CurveUtils.GetEndPoint(oLineMain, 0), vectorO);
                }
                DrawUtils.DrawVector(oDocument, CurveUtils.GetEndPoint(oLineMain, 0), normal);
                Microsoft.VisualBasic.Interaction.MsgBox(angle, Microsoft.VisualBasic.MsgBoxStyle.OkOnly, null);
            }
            return angle;
        }

        /// <summary>
        /// rad
        /// </summary>
        public static double HorAngleOnPlane(XYZ vectorFrom, XYZ vectorTo, XYZ normal, XYZ point = null, Document oDocument = null)
        {
            if (Math.Abs(vectorFrom.Normalize().Z - 1) < 0.01)
            {
                // A direction pointing straight up has no horizontal component to measure against,
                // so the angle is reported as zero instead of calling AngleOnPlaneTo. The test is
                // made on the unit direction, so any upward vertical vector is caught whatever its
                // length.
                return 0;
            }
            // The same rule applies to the target direction: a straight-up vectorTo also yields 0.
            if (Math.Abs(vectorTo.Normalize().Z - 1) < 0.01)
            {
                return 0;
            }
            XYZ vectorF = vectorFrom.Normalize();
            XYZ vectorT = vectorTo.Normalize();
            XYZ oNormal = normal.Normalize();
            double angle = vectorF.AngleOnPlaneTo(vectorT, oNormal);
            if (point != null && oDocument != null)
            {
                DrawUtils.DrawVector(oDocument, point, vectorF * 3);
                DrawUtils.DrawVector(oDocument, point, vectorT * 3);
                DrawUtils.DrawVector(oDocument, point, oNormal * 3);
                Microsoft.VisualBasic.Interaction.MsgBox(angle, Microsoft.VisualBasic.MsgBoxStyle.OkOnly, null);
            }
            return angle;
        }
        /// <summary>
        /// Also measures against the reversed v2, so the result treats the vectors as undirected
        /// lines and lies in [0, π/2]. Example: (1,0,0) and (-1,0.01,0) are nearly π apart, but the
        /// method returns about 0.01.
        /// </summary>
        public static double GetMinAngle(XYZ v1, XYZ v2)
        {
            double angle1 = v1.AngleTo(v2);
            double angle2 = v2.AngleTo(v1);
            double angle3 = v1.AngleTo(v2.Negate());
            double angle4 = v2.Negate().AngleTo(v1);
            return (new List<double> { angle1, angle2, angle3, angle4 }).Min();
        }
        /// <summary>
        /// >= 0°
        /// </summary>
        public static double GetRealAngle(XYZ v1, XYZ v2)
        {
            double dotProdukt = v1.DotProduct(v2);
            // A zero or positive dot product means the vectors are at most 90° apart, so the
            // undirected minimum is used. A negative dot product keeps the obtuse angle, in (π/2,
            // π]. Example: (1,0,0) and (-1,1,0) give 3π/4.
            if (dotProdukt > 0 || DoubleUtilities.IsDoublesEqual(dotProdukt, 0))
            {
                return GetMinAngle(v1, v2);
            }
            double angle1 = v1.AngleTo(v2);
            double angle2 = v2.AngleTo(v1);
            return (new List<double> { angle1, angle2 }).Min();
        }
        public static double GetFamilyRotateAngle(XYZ heightVector, FamilyInstance oFamilyInstance)
        {
            double retValue = 0;
            try
            {
                // Both orientations and heightVector are passed through GetXYZWithZ(0) before
                // comparing. Example: a hand orientation perpendicular to heightVector gives π/2.
                // If facing is parallel to heightVector, angleFS is 0, so the value becomes 3π/2,
                // then -(π - 3π/2) = π/2.
                retValue = oFamilyInstance.HandOrientation.GetXYZWithZ(0).AngleTo(heightVector.GetXYZWithZ(0));
                double angleFS = oFamilyInstance.FacingOrientation.GetXYZWithZ(0).AngleTo(heightVector.GetXYZWithZ(0));
                if (angleFS <= Math.PI / 2.0)
                {
                    retValue = (2 * Math.PI) - retValue;
                }
                if (retValue > Math.PI / 2.0) {
                    retValue = -(Math.PI - retValue);
                }

                // Results that land on a full or half turn are reported as no rotation. For
                // example, hand parallel to heightVector with facing perpendicular to it gives 2π,
                // which is then folded to π and reset to 0. Any exception leaves the value at 0.
                if (DoubleUtilities.IsDoublesEqual(2 * Math.PI, retValue) || DoubleUtilities.IsDoublesEqual(Math.PI, retValue))
                {
                    retValue = 0;
                }
            }
            catch
            {

            }
            return retValue;
        }
        /// <summary>
        /// Is the angle a multiple of 90°
        /// </summary>
        /// <param name="p">angle in radian</param>
        /// <returns></returns>
        public static bool IsAnglePerpendicular(double p)
        {
            try
            {
                // C# % keeps the sign of p, so Math.Abs makes negative angles work too. Both ends
                // of the remainder are tested because rounding can leave a value just under π/2.
                // Example: 3.1415 leaves a remainder of about 1.570704, which is within 0.001 of
                // π/2, so the method returns true.
                double rest = Math.Abs(p % (Math.PI / 2));
                if (rest < 0.001 || Math.PI / 2 - rest < 0.001)
                {
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }
    }
}
