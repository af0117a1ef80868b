/*
 * Static helpers that turn Revit points, curves and elements into direction vectors, and that
 * classify pairs of vectors as parallel, collinear, perpendicular, equal, or left or right of each
 * other. Most methods catch exceptions themselves, often logging them through DebugUtils, and
 * return null, false or a zero vector instead of throwing, so callers must check results. Many
 * direction helpers end in GetVector, and CalculateFacingOrientation relies on the floor span and
 * floor normal helpers further down.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using Microsoft.VisualBasic;
using System;

namespace NordeMex.Geometry
{
    public static class VectorUtils
    {
        /// <summary>
        /// Unit direction from p0 to p1. Any exception from the subtraction or Normalize, such as
        /// one caused by a null point, is logged and gives null.
        /// </summary>
        public static XYZ GetVector(this XYZ p0, XYZ p1)
        {
            try
            {
                return ((p1 - p0).Normalize());
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);

            }
            return null;


        }

        /// <summary>
        /// Chord direction from the curve's first to its second end point, as
        /// CurveUtils.GetEndPoint returns them. For an arc this is the straight start-to-end
        /// direction, not a tangent. Curves other than Line or Arc return null.
        /// </summary>
        public static XYZ GetVectorOfCurve(this Curve curve)
        {
            try
            {
                if ((curve is Line || curve is Arc))
                {
                    XYZ p0 = CurveUtils.GetEndPoint(curve, 0);
                    XYZ p1 = CurveUtils.GetEndPoint(curve, 1);
                    return (p1 - p0).Normalize();
                }
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Same chord direction, but flipped so it runs toward increasing X, or toward increasing Y
        /// when the end points share X within 0.001. Z takes no part in the choice. Example: ends
        /// (5,0,0) and (1,0,0) give (1,0,0).
        /// </summary>
        public static XYZ GetVectorOfCurveByXY(Curve curve)
        {
            try
            {
                if ((curve is Line || curve is Arc))
                {
                    XYZ p0 = CurveUtils.GetEndPoint(curve, 0);
                    XYZ p1 = CurveUtils.GetEndPoint(curve, 1);
                    XYZ vector = (p1 - p0).Normalize();

                    // Near-equal X means the curve runs along Y in plan, so Y decides the
                    // orientation instead.
                    if (Math.Abs(p0.X - p1.X) < 0.001)
                    {
                        if (p0.Y > p1.Y)
                        {
                            return (p0 - p1).Normalize();
                        }
                        else
                        {
                            return vector;
                        }
                    }
                    else
                    {
                        if (p0.X > p1.X)
                        {
                            return (p0 - p1).Normalize();
                        }
                        else
                        {
                            return vector;
                        }
                    }

                }
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)  ", ex);
            }
            return null;

        }
        /// <summary>
        /// Orients the chord by priority: upward when the end Zs differ, else toward increasing Y
        /// when the Xs are equal, else toward positive X. Example: ends (0,0,3) and (0,0,1) give
        /// (0,0,1), because Z is checked first. Equality uses DoubleUtilities.IsDoublesEqual.
        /// </summary>
        public static XYZ GetVectorOfCurveByToPositiveDirection(Curve curve)
        {
            try
            {
                if ((curve is Line || curve is Arc))
                {
                    XYZ p0 = CurveUtils.GetEndPoint(curve, 0);
                    XYZ p1 = CurveUtils.GetEndPoint(curve, 1);
                    XYZ vector = GetVector(p0, p1);

                    if (!DoubleUtilities.IsDoublesEqual(p0.Z, p1.Z))
                    {
                        if ((p0.Z) > (p1.Z))
                        {
                            return GetVector(p1, p0);
                        }
                        else
                        {
                            return vector;
                        }
                    }
                    else if (DoubleUtilities.IsDoublesEqual(p0.X, p1.X) && p0.Y > p1.Y)
                    {
                        return GetVector(p1, p0);
                    }
                    else if ((vector.X) < 0)
                    {
                        return GetVector(p1, p0);
                    }

                    return vector;
                }
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns UseDefault when the test point lies within 0.001 of the line built from
        /// fromPoint and look. Otherwise it returns False or True from the angle between the
        /// point's direction and planeNormal. That angle is measured about the reversed look
        /// direction. TriState comes from Microsoft.VisualBasic.
        /// </summary>
        public static TriState isOnTheLeft(Application app, XYZ fromPoint, XYZ lookDirection, XYZ planeNormal, XYZ testPoint)
        {
            XYZ norm = planeNormal.Normalize();
            XYZ look = lookDirection.Normalize();

            XYZ toTestPoint = (testPoint - fromPoint).Normalize();

            Line ray = LineUtils.NewLine(fromPoint, look, false);

            double dist = ray.Distance(testPoint);

            if (dist < 0.001)
                return TriState.UseDefault;

            // AngleOnPlaneTo measures counter-clockwise about the given axis in [0, 2π), so using
            // -look as the axis decides which half-turn counts as False.
            double angle = toTestPoint.AngleOnPlaneTo(norm, look * -1);

            if (angle < Math.PI)
                return TriState.False;

            return TriState.True;

        }
        /// <summary>
        /// True when the angle to the Z axis is within 0.001 radians of 0 or π, so up and down both
        /// count. AngleTo ignores the vector's length.
        /// </summary>
        public static bool IsVertical(this XYZ vector)
        {
            double AngleZ = XYZ.BasisZ.AngleTo(vector);
            if (Math.Abs(AngleZ) < 0.001 || Math.Abs(Math.PI - AngleZ) < 0.001)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Tests the raw Z component, so the 0.001 limit is absolute and is not scaled by the
        /// vector's length. A null vector gives false.
        /// </summary>
        public static bool IsHorizontal(XYZ vector)
        {
            try
            {
                if (Math.Abs(vector.Z) < 0.001)
                {
                    return true;
                }

            }
            catch { }
            return false;

        }

        /// <summary>
        /// Uses the raw dot product, so for non-unit vectors the DoubleUtilities tolerance
        /// effectively scales with their lengths. Null input gives false.
        /// </summary>
        public static bool IsVectorsPerpendicular(XYZ vec1, XYZ vec2)
        {

            try
            {
                double dot = vec1.DotProduct(vec2);
                if (DoubleUtilities.IsDoublesEqual(dot, 0.0))
                {
                    return true;
                }

            }
            catch { }
            return false;
        }



        /// <summary>
        /// Facing orientation crossed with hand orientation; a failure, such as a null instance,
        /// gives null.
        /// </summary>
        public static XYZ GetFamilyInstanceCrossProduct(FamilyInstance familyInstance)
        {
            try
            {
                return familyInstance.FacingOrientation.CrossProduct(familyInstance.HandOrientation);
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" GetFamilyInstanceCrossProduct(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Flattens the vector to XY and rotates it counter-clockwise by angle radians. It then
        /// restores the original Z and renormalizes, so a tilted vector keeps its tilt sign but not
        /// its exact slope. Example: (1,0,0) rotated by π/2 gives (0,1,0).
        /// </summary>
        public static XYZ RotateVectorAroundZ(XYZ vector, double angle)
        {


            XYZ dir0 = new XYZ(vector.X, vector.Y, 0);
            dir0 = dir0.Normalize();
            XYZ dir1 = new XYZ((dir0.X * Math.Cos(angle) - dir0.Y * Math.Sin(angle)), (dir0.Y * Math.Cos(angle) + dir0.X * Math.Sin(angle)), dir0.Y);
            XYZ dir2 = new XYZ(dir1.X, dir1.Y, vector.Z);

            return (dir2.Normalize());

        }


        /// <summary>
        /// Returns the distance between the points, made negative when the direction point1→point2
        /// deviates from vector by more than 0.1 radians (about 5.7°). Example: (0,0,0) and (0,3,0)
        /// with vector (1,0,0) give -3, since the angle is π/2. defaultValue is returned only when
        /// an exception is caught.
        /// </summary>
        public static double GetDistanceByVector(XYZ point1, XYZ point2, XYZ vector, double defaultValue)
        {
            try
            {
                XYZ vector1 = (point2 - point1).Normalize();
                double dist = point1.DistanceTo(point2);
                double angleToFull = vector.AngleTo(vector1);
                if (angleToFull > 0.1)
                {
                    return dist * -1;
                }
                else
                {
                    return dist;
                }

            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" GetDistanceByVector(XYZ  point1,XYZ point2,XYZ vector, double defaultValue)  ", ex);
            }
            return defaultValue;
        }



        /// <summary>
        /// Classifies sideVector as left or right of mainVector in plan, using the
        /// counter-clockwise angle about +Z, which ignores Z parts. Example: main (1,0,0) with side
        /// (0,1,0) gives π/2, so Left. Side (0,-1,0) gives 3π/2, so Right.
        /// </summary>
        public static VectorDirection GetVectorDirection(XYZ mainVector, XYZ sideVector)
        {
            XYZ normal = new XYZ(0, 0, 1);
            VectorDirection vd = VectorDirection.Undefined;
            double angle = mainVector.AngleOnPlaneTo(sideVector, normal);
            // Same or opposite directions, within 0.001 radians, have no side.
            if (Math.Abs(angle) < 0.001 || Math.Abs(angle - Math.PI) < 0.001)
            {
                return VectorDirection.Undefined;
            }

            if (angle > Math.PI)
            {
                return VectorDirection.Right;
            }
            else if (angle < Math.PI)
            {
                return VectorDirection.Left;
            }



            return vd;

        }

        /// <summary>
        /// True for same or opposite directions within tolerance radians; failures such as a null
        /// vector give false.
        /// </summary>
        public static bool IsCollinearVectors(this XYZ vector1, XYZ vector2, double tolerance = 0.001)
        {
            try
            {
                double ang = vector1.AngleTo(vector2);
                if ((Math.Abs(ang) < tolerance) || (Math.Abs(Math.PI - ang) < tolerance))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine("  IsCollinearVectors(XYZ vector1, XYZ vector2, double tolerance = 0.001)  ", ex);
            }
            return false;
        }


        /// <summary>
        /// Delegates to PointUtils.IsTwoPointsEqual, so the vectors compare as points using that
        /// method's tolerance, and opposite directions are unequal.
        /// </summary>
        public static bool IsVectorsEqual(XYZ vector1, XYZ vector2)
        {
            try
            {
                return PointUtils.IsTwoPointsEqual(vector1, vector2);

            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" IsVectorsEqual(XYZ vector1, XYZ vector2)  ", ex);
            }

            return false;
        }




        /// <summary>
        /// Each component must differ by strictly less than treshold, so a treshold of zero never
        /// matches.
        /// </summary>
        public static bool IsVectorsEqual(XYZ vector1, XYZ vector2, double treshold)
        {
            try
            {
                if ((Math.Abs(vector1.X - vector2.X) < treshold)
                        && (Math.Abs(vector1.Y - vector2.Y) < treshold)
                        && (Math.Abs(vector1.Z - vector2.Z) < treshold))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" IsVectorsEqual(XYZ vector1, XYZ vector2)  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Accepts either the same vector or its negation, using the default tolerance of Revit's
        /// IsAlmostEqualTo.
        /// </summary>
        public static bool IsVectorsEqualAnySide(XYZ vector1, XYZ vector2)
        {
            try
            {
                if (vector1.IsAlmostEqualTo(vector2) || vector1.IsAlmostEqualTo(vector2.Negate()))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" IsVectorsEqual(XYZ vector1, XYZ vector2)  ", ex);
            }

            return false;
        }

        /// <summary>
        /// The cast throws for anything but a FamilyInstance, and a null element throws on the
        /// property access. Both exceptions are caught and give null.
        /// </summary>
        public static XYZ GetFacingOrientation(Element element)
        {
            try
            {
                return ((FamilyInstance)element).FacingOrientation;
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" XYZ GetFacingOrientation(Element element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Same casting rule as GetFacingOrientation, returning the hand orientation instead.
        /// </summary>
        public static XYZ GetHandOrientation(Element element)
        {
            try
            {
                return ((FamilyInstance)element).HandOrientation;
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" XYZ GetHandOrientation(Element element)  ", ex);
            }
            return null;
        }



        /// <summary>
        /// Turns a failing cross product, such as one with a null vector, into null.
        /// </summary>
        public static XYZ GetCrossProduct(XYZ vector0, XYZ vector1)
        {
            try
            {
                return vector0.CrossProduct(vector1);
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" GetCrossProduct(XYZ vector0, XYZ vector1)  ", ex);
            }
            return null;

        }

        /// <summary>
        /// Component-wise absolute value; null on failure.
        /// </summary>
        public static XYZ AbsXYZ(XYZ vector)
        {
            try
            {
                return new XYZ(Math.Abs(vector.X), Math.Abs(vector.Y), Math.Abs(vector.Z));
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine(" AbsXYZ(XYZ vector)  ", ex);
            }
            return null;

        }


        /// <summary>
        /// Both points pass through PointUtils.GetXYZWithZ with 0 before GetVector, so points that
        /// differ only in Z give no usable plan direction.
        /// </summary>
        public static XYZ Get2DVector(XYZ p0, XYZ p1)
        {
            try
            {
                if (p0 != null && p1 != null)
                {
                    return GetVector(PointUtils.GetXYZWithZ(p0, 0), PointUtils.GetXYZWithZ(p1, 0));
                }
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine("  XYZ Get2DVector(XYZ p0, XYZ p1)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Plan version of a single vector; a vertical vector loses its whole length here.
        /// </summary>
        public static XYZ Get2DVector(XYZ vec)
        {
            try
            {
                if (vec != null)
                {
                    return PointUtils.GetXYZWithZ(vec, 0).Normalize();
                }
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine("  XYZ Get2DVector(XYZ p0, XYZ p1)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Plan chord direction of any curve type from its two end points, unlike GetVectorOfCurve,
        /// which accepts only lines and arcs.
        /// </summary>
        public static XYZ Get2DVector(Curve curve)

        {
            try
            {
                if (curve != null)
                {
                    return Get2DVector(CurveUtils.GetEndPoint(curve, 0), CurveUtils.GetEndPoint(curve, 1));
                }
            }
            catch (Exception ex)
            {

                DebugUtils.WriteLine("  XYZ Get2DVector(XYZ p0, XYZ p1)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Builds two axes across the element's location line. vectorX = main × Z is horizontal,
        /// and vectorY = vectorX × main lies in the vertical plane through main. Example: main
        /// (1,0,0) gives X (0,-1,0) and Y (0,0,1). Neither axis is normalized, so a sloped main
        /// gives shorter axes.
        /// </summary>
        public static void GetVectorsOfElementCrossSection(Element element, out XYZ vectorX, out XYZ vectorY)
        {

            // Both outputs start null, so the early return or a caught exception leaves them null.
            vectorX = vectorY = null;
            XYZ mainVector;
            try
            {
                mainVector = LocationUtils.GetVectorOfElementLocationLine(element);
                // A vertical main vector would make main × Z zero, so both outputs stay null.
                if (IsVertical(mainVector))
                {
                    return;
                }
                vectorX = mainVector.CrossProduct(XYZ.BasisZ);
                vectorY = vectorX.CrossProduct(mainVector);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetVectorsOfElementCrossSection(Element element, out XYZ vectorX, out XYZ vectorY)  ", ex);

            }

        }



        /// <summary>
        /// specify if XYZ vectors are parallel
        /// </summary>
        /// <param name="v1">XYZ </param>
        /// <param name="v2">XYZ  vector 2</param>
        /// <returns>bool</returns>
        public static bool AreParallel(XYZ v1, XYZ v2)
        {
            // Compares the raw cross-product length to 0.01; for unit vectors this means the sine
            // of the angle is under 0.01, and the limit tightens for longer vectors. Opposite
            // directions count as parallel. A null vector makes GetCrossProduct return null, the
            // length call then throws into the empty catch, and the result stays false.
            bool res = false;
            try
            {
                XYZ cross = GetCrossProduct(v1, v2);
                if (cross.GetLength() < 0.01)
                {
                    res = true;
                }
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Direction from p0 to p1 after ProjectionUtils.PointProjectionOnPlane projects both
        /// points onto the plane; null on failure.
        /// </summary>
        public static XYZ GetVectorOnPlane(XYZ p0, XYZ p1, Plane tspPlane)
        {
            try
            {
                XYZ pnt0 = ProjectionUtils.PointProjectionOnPlane(tspPlane, p0);
                XYZ pnt1 = ProjectionUtils.PointProjectionOnPlane(tspPlane, p1);
                return GetVector(pnt0, pnt1);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Projects the origin and origin + 10·vec, so the result is vec's direction within the
        /// plane. The factor only lengthens the segment before GetVector normalizes it. A vec along
        /// the plane normal makes both projections meet.
        /// </summary>
        public static XYZ GetVectorOnPlane(XYZ vec, Plane tspPlane)
        {
            try
            {
                XYZ pnt0 = ProjectionUtils.PointProjectionOnPlane(tspPlane, XYZ.Zero);
                XYZ pnt1 = ProjectionUtils.PointProjectionOnPlane(tspPlane, XYZ.Zero + vec * 10);
                return GetVector(pnt0, pnt1);
            }
            catch { }
            return null;
        }


        /// <summary>
        /// return vector
        /// </summary>
        /// <param name="point"></param>
        /// <param name="faceNormal"></param>
        /// <returns></returns>
        public static XYZ GetSlopeVector(this XYZ point, XYZ faceNormal)
        {
            // The plane passes through the origin with faceNormal as its normal, so the result
            // depends only on faceNormal and not on point.
            Plane tspPlane = new Plane(faceNormal, XYZ.Zero);
            // Offsets the point by the normal's horizontal part and projects it; the vector from
            // that projection back to the point's own projection runs up the slope. Example:
            // normal (0.6,0,0.8) gives (-0.8,0,0.6). A horizontal face has no horizontal part, so
            // both projections coincide.
            XYZ pp2 = ProjectionUtils.PointProjectionOnPlane(tspPlane, point + PointUtils.GetXYZWithZ(faceNormal, 0) * 10);
            return GetVector(pp2, ProjectionUtils.PointProjectionOnPlane(tspPlane, point));
        }

        /// <summary>
        /// Picks a facing vector by element type, checked in order: family instance facing, wall
        /// orientation, floor span × floor normal, then truss location line × Z. Other types, null
        /// input or any exception give null.
        /// </summary>
        public static XYZ CalculateFacingOrientation(Element el)
        {
            try
            {
                if (el != null)
                {
                    if (el is FamilyInstance)
                    {

                        return (el as FamilyInstance).FacingOrientation;
                    }
                    else if (el is Wall)
                    {
                        return (el as Wall).Orientation;
                    }
                    else if (el is Floor)
                    {
                        Floor floor = el as Floor;
                        // Span × normal is perpendicular to the span within the floor's plane.
                        // Either helper returns XYZ.Zero on failure, which makes this result zero.
                        return GetFloorSpanDirection(floor).CrossProduct(GetFloorNormal(floor));
                    }
                    else if (el is Truss)
                    {
                        return LocationUtils.GetVectorOfElementLocationLine(el).CrossProduct(XYZ.BasisZ);
                    }





                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Rotates the X axis about Z by SpanDirectionAngle. Example: an angle of π/2 gives
        /// (0,1,0). On failure it returns XYZ.Zero, not null.
        /// </summary>
        public static XYZ GetFloorSpanDirection(Floor floor)
        {
            try
            {
                Transform trans = Transform.CreateRotationAtPoint(XYZ.BasisZ, floor.SpanDirectionAngle, XYZ.Zero);
                return trans.OfVector(XYZ.BasisX).Normalize();
            }
            catch { }
            return XYZ.Zero;
        }

        public static XYZ GetFloorNormal(Floor floor)
        {
            try
            {
                // If the floor has no top face, the origin is used as the sample point.
                XYZ sp = XYZ.Zero;
                // Normal is sampled at the top face point above the centre of the first top face's
                // first triangle, so the point lies over the floor wherever the floor is.
                System.Collections.Generic.IList<Reference> tops = HostObjectUtils.GetTopFaces(floor);
                Face top = tops.Count > 0 ? floor.GetGeometryObjectFromReference(tops[0]) as Face : null;
                if (top != null)
                {
                    MeshTriangle triangle = top.Triangulate().get_Triangle(0);
                    sp = (triangle.get_Vertex(0) + triangle.get_Vertex(1) + triangle.get_Vertex(2)) / 3.0;
                }
                // Projects the sample point vertically onto the top face, then reads the normal at
                // that projected point.
                XYZ pp = floor.GetVerticalProjectionPoint(sp, FloorFace.Top);
                XYZ norm = floor.GetNormalAtVerticalProjectionPoint(pp, FloorFace.Top);
                return RoundOffMicroValues(norm);
            }
            catch { }
            return XYZ.Zero;
        }

        /// <summary>
        /// Zeroes each component whose magnitude is under 1e-6, then renormalizes so the result
        /// keeps unit length. Example: (1e-9, 0, 1) becomes (0,0,1).
        /// </summary>
        public static XYZ RoundOffMicroValues(XYZ p)
        {
            return new XYZ(RoundOffMicroDouble(p.X), RoundOffMicroDouble(p.Y), RoundOffMicroDouble(p.Z)).Normalize();

        }
        static double RoundOffMicroDouble(double x)
        {
            double ret = x;
            // The limit is strict, so a value of exactly 1e-6 is kept.
            if (Math.Abs(x) < 0.000001)
            {
                ret = 0;
            }
            else
            {
                ret = x;
            }
            return ret;
        }

        /// <summary>
        /// Only family instances in the structural framing category return their hand orientation.
        /// Anything else, including an element whose category is null, gives null.
        /// </summary>
        public static XYZ CalculateHandOrientation(Element el)
        {
            try
            {
                if (el != null && el is FamilyInstance && (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming))
                {

                    return (el as FamilyInstance).HandOrientation;
                }
            }
            catch { }
            return null;
        }


    }
}
