/*
 * Moves and rotates points and lines with Revit transforms, reads the placement transform of an
 * element's first geometry instance, and compares transforms. Line methods transform the two
 * endpoints and rebuild a bound line through LineUtils. Most methods log exceptions through
 * DebugUtils and return null or false.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using NordeMex.DebugUtilities;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Point = Autodesk.Revit.DB.Point;

namespace NordeMex.Geometry
{
    public static class TransformUtils
    {
        /// <summary>
        /// Rotates the point by angle, in radians as the Revit API uses, about an axis through
        /// origin. Null is returned if the transform cannot be built.
        /// </summary>
        public static XYZ GetPointRotated(this XYZ point, XYZ origin, XYZ axis, double angle) {
            try {
                Transform transform = Transform.CreateRotationAtPoint(axis, angle, origin);
                return transform.OfPoint(point);
            } catch (Exception ex) {
                #region Debug
                DebugUtils.WriteLine(" GetPointRotated(XYZ point, XYZ origin, XYZ axis, double angle)  ", ex);
                #endregion
            }
            return null;
        }

        /// <summary>
        /// Applies the transform by hand: each coordinate scales its basis vector and the origin is
        /// added, giving the same result as OfPoint. Example: basis X (0,1,0), Y (-1,0,0), Z
        /// (0,0,1), origin (10,0,0) and point (1,2,3) give (8,1,3).
        /// </summary>
        public static XYZ GetBasis(XYZ point, Transform transform) {
            double oX = point.X;
            double oY = point.Y;
            double oZ = point.Z;
            double ptX = 0;
            double ptY = 0;
            double ptZ = 0;

            XYZ rotX = transform.get_Basis(0);
            XYZ rotY = transform.get_Basis(1);
            XYZ rotZ = transform.get_Basis(2);
            XYZ offset = transform.Origin;

            ptX = oX * rotX.X + oY * rotY.X + oZ * rotZ.X + offset.X;
            ptY = oX * rotX.Y + oY * rotY.Y + oZ * rotZ.Y + offset.Y;
            ptZ = oX * rotX.Z + oY * rotY.Z + oZ * rotZ.Z + offset.Z;

            return new XYZ(ptX, ptY, ptZ);
        }

        /// <summary>
        /// Only the two endpoints are transformed, which works for lines because transforms map
        /// straight lines to straight lines. Any exception is logged and null is returned.
        /// </summary>
        public static Line GetLineTransformed(Document document, Transform transform, Line line) {
            try {
                XYZ p1 = LineUtils.GetEndPoint(line, 0);
                XYZ p2 = LineUtils.GetEndPoint(line, 1);
                XYZ xyzTransformed1 = transform.OfPoint(p1);
                XYZ xyzTransformed2 = transform.OfPoint(p2);
                return LineUtils.NewLineBound(xyzTransformed1, xyzTransformed2);
            }
            catch (System.Exception ex) {
                #region Debug
                DebugUtils.WriteLine(" GetLineTransformed(Document document, Transform transform, Line line)  ", ex);
                #endregion
            }
            return null;
        }

        /// <summary>
        /// Same as GetLineTransformed, but both transformed endpoints are dropped to Z = 0,
        /// projecting the result onto the XY plane.
        /// </summary>
        public static Line GetLineTransformedResetZ(Document document, Transform transform, Line line) {
            try
            {
                XYZ p1 = LineUtils.GetEndPoint(line, 0);
                XYZ p2 = LineUtils.GetEndPoint(line, 1);
                XYZ xyzTransformed1 = PointUtils.GetXYZWithZ(transform.OfPoint(p1), 0);
                XYZ xyzTransformed2 = PointUtils.GetXYZWithZ(transform.OfPoint(p2), 0);
                return LineUtils.NewLineBound(xyzTransformed1, xyzTransformed2);
            }
            catch (System.Exception ex)
            {
                #region Debug
                DebugUtils.WriteLine(" GetLineTransformed(Document document, Transform transform, Line line)  ", ex);
                #endregion
            }
            return null;
        }

        /// <summary>
        /// Extension wrapper around OfPoint that logs failures and returns null instead of
        /// throwing.
        /// </summary>
        public static XYZ GetPointTransformed(this Transform transform, XYZ point) {
            try {
                return transform.OfPoint(point);
            }
            catch (System.Exception ex) {
                #region Debug
                DebugUtils.WriteLine(" GetLineTransformed(Document document, Transform transform, Line line)  ", ex);
                #endregion
            }
            return null;
        }

        /// <summary>
        /// Returns the transform of the first GeometryInstance found at the top level of the
        /// element's fine geometry, or null when there is none. For several instances, later ones
        /// are ignored.
        /// </summary>
        public static Transform GetInstanceTransform(Element oElement) {
            GeometryElement geometryElement = GeometryObjectUtils.GetGeometryElement(oElement, null, true, false, ViewDetailLevel.Fine);
            if (geometryElement != null && geometryElement != null) {
                foreach (GeometryObject obj in geometryElement)
                {
                    if (obj != null && obj is GeometryInstance)
                    {
                        GeometryInstance oInstace = obj as GeometryInstance;
                        if (oInstace != null && oInstace.Transform != null)
                        {
                            return oInstace.Transform;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same search as GetInstanceTransform, but returns only the translation part of the first
        /// instance's transform.
        /// </summary>
        public static XYZ GetInstanceTransformOrigin(Element oElement)
        {
            GeometryElement geometryElement = GeometryObjectUtils.GetGeometryElement(oElement, null, true, false, ViewDetailLevel.Fine);
            if (geometryElement != null && geometryElement != null)
            {
                foreach (GeometryObject obj in geometryElement)
                {
                    if (obj != null && obj is GeometryInstance)
                    {
                        GeometryInstance oInstace = obj as GeometryInstance;
                        if (oInstace != null && oInstace.Transform != null)
                        {
                            return oInstace.Transform.Origin;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Applies trans1, then trans2, then trans3 to each endpoint. The order matters because
        /// transforms generally do not commute. Nothing is caught here.
        /// </summary>
        public static Line TransformLine(Application oApplication, Line line, Transform trans1, Transform trans2, Transform trans3)
        {           
            XYZ xyz1 = trans3.OfPoint(trans2.OfPoint(trans1.OfPoint(LineUtils.GetEndPoint(line, 0))));
            XYZ xyz2 = trans3.OfPoint(trans2.OfPoint(trans1.OfPoint(LineUtils.GetEndPoint(line, 1))));
            return LineUtils.NewLineBound(xyz1, xyz2);
        }

        /// <summary>
        /// Compares the three basis vectors through VectorUtils. Origins are compared only when
        /// includeOriginToCompare is true, so two transforms that differ only by a translation
        /// count as equal by default. A null transform or an exception gives false.
        /// </summary>
        public static bool IsTwoTransformsEqual(Transform t1, Transform t2, bool includeOriginToCompare = false) {
            try {
                if (t1 != null && t2 != null) {
                    if (VectorUtils.IsVectorsEqual(t1.BasisX, t2.BasisX) && VectorUtils.IsVectorsEqual(t1.BasisY, t2.BasisY) && VectorUtils.IsVectorsEqual(t1.BasisZ, t2.BasisZ)) {
                        if (includeOriginToCompare == false)
                            return true;
                        if (PointUtils.IsTwoPointsEqual(t1.Origin, t2.Origin)) {
                            return true;
                        }
                    }
                }
            } catch {
            }
            return false;
        }
    }
}
