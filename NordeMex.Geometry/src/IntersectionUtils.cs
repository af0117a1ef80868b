namespace NordeMex.Geometry
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    /// <summary>
    /// Where curves meet planes, faces, other curves and the solids of elements. The face walks reuse
    /// FaceUtils, so an element's solids are searched as FaceUtils finds them: its own solids and one
    /// level of instance geometry.
    /// </summary>
    public static class IntersectionUtils
    {
        /// <summary>
        /// Point where the infinite line through la and lb meets the plane with normal n through p;
        /// null when the line runs parallel to the plane.
        /// </summary>
        public static XYZ LinePlaneIntersection(XYZ n, XYZ p, XYZ la, XYZ lb)
        {
            XYZ direction = lb - la;
            double denominator = n.DotProduct(direction);
            if (Math.Abs(denominator) < 1e-12)
            {
                return null;
            }
            return la + direction * (n.DotProduct(p - la) / denominator);
        }

        public static XYZ LinePlaneIntersection(this Plane plane, Line line)
        {
            return LinePlaneIntersection(plane.Normal, plane.Origin, line.Origin, line.Origin + line.Direction);
        }

        /// <summary>
        /// Points where the curve crosses the face: each point of an Overlap result, none otherwise.
        /// </summary>
        public static List<XYZ> GetIntersections(this Curve curve, Face face)
        {
            List<XYZ> points = new List<XYZ>();
            IntersectionResultArray results = null;
            if (face.Intersect(curve, out results) == SetComparisonResult.Overlap)
            {
                foreach (IntersectionResult result in results)
                {
                    if (result.XYZPoint != null)
                    {
                        points.Add(result.XYZPoint);
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Each crossing point of the curve with the given faces; faces is replaced by the face of
        /// each point, index for index.
        /// </summary>
        private static List<XYZ> GetIntersections(Curve curve, IEnumerable<Face> searchFaces, out List<Face> faces, Transform t = null)
        {
            List<XYZ> points = new List<XYZ>();
            faces = new List<Face>();
            // Faces in symbol coordinates are met by the curve moved into them; the points go back.
            Curve searchCurve = t == null ? curve : curve.CreateTransformed(t.Inverse);
            foreach (Face face in searchFaces)
            {
                foreach (XYZ point in GetIntersections(searchCurve, face))
                {
                    points.Add(t == null ? point : t.OfPoint(point));
                    faces.Add(face);
                }
            }
            return points;
        }

        public static List<XYZ> GetIntersections(this Line line, Element element, out List<Face> faces)
        {
            return GetIntersections(line, FaceUtils.GetFacesAll(element), out faces);
        }

        public static List<XYZ> GetIntersections(this Curve curve, Element element, ref List<Face> faces)
        {
            return GetIntersections(curve, FaceUtils.GetFacesAll(element), out faces);
        }

        public static List<XYZ> FindIntersectionsMethod(this Curve curve, Element element, ref List<Face> faces, Application app)
        {
            return GetIntersections(curve, FaceUtils.GetFacesAll(element), out faces);
        }

        public static List<XYZ> FindIntersectionsMethod(this Curve curve, Element element, ref List<Face> faces, UIApplication uiApp)
        {
            return FindIntersectionsMethod(curve, element, ref faces, uiApp.Application);
        }

        public static List<XYZ> FindIntersectionsMethod(this Curve curve, Element element)
        {
            List<Face> faces = null;
            return GetIntersections(curve, FaceUtils.GetFacesAll(element), out faces);
        }

        public static List<XYZ> FindIntersectionsMethod(this Curve curve, Solid solid, ref List<Face> faces, Application app)
        {
            return GetIntersections(curve, FaceUtils.GetFacesAll(solid), out faces);
        }

        /// <summary>
        /// Like FindIntersectionsMethod, but instance solids are searched in their symbol geometry:
        /// the faces stay in symbol coordinates and t is the instance transform that places them
        /// (null for an element with its own solids). The points are in model coordinates.
        /// </summary>
        public static List<XYZ> FindIntersectionsMethodEPP(Line line, Element element, out List<Face> faces, Application app, out Transform t)
        {
            List<Face> searchFaces = FaceUtils.GetFacesAll(element, out t);
            return GetIntersections(line, searchFaces, out faces, t);
        }

        /// <summary>
        /// Each face the line crosses exactly once, with that point.
        /// </summary>
        public static List<Tuple<Face, XYZ>> GetIntersectingFaces(Line line, List<Face> faces)
        {
            List<Tuple<Face, XYZ>> intersectingFaces = new List<Tuple<Face, XYZ>>();
            foreach (Face face in faces)
            {
                List<XYZ> points = GetIntersections(line, face);
                if (points.Count == 1)
                {
                    intersectingFaces.Add(new Tuple<Face, XYZ>(face, points[0]));
                }
            }
            return intersectingFaces;
        }

        /// <summary>
        /// The point where two curves cross, or null when they do not cross at a point (disjoint,
        /// collinear, equal).
        /// </summary>
        public static XYZ GetCurvesIntersectionPoint(Curve curve1, Curve curve2)
        {
            IntersectionResultArray results = null;
            if (curve1 != null && curve2 != null && curve1.Intersect(curve2, out results) == SetComparisonResult.Overlap)
            {
                return results.get_Item(0).XYZPoint;
            }
            return null;
        }

        public static XYZ GetLinesIntersectionPoint(Line line1, Line line2)
        {
            return GetCurvesIntersectionPoint(line1, line2);
        }

        /// <summary>
        /// Of the points where the curves cross, the one met first walking along curve1.
        /// </summary>
        public static XYZ GetIntersectPointFirst(Curve curve1, Curve curve2)
        {
            IntersectionResultArray results = null;
            if (curve1 != null && curve2 != null && curve1.Intersect(curve2, out results) == SetComparisonResult.Overlap)
            {
                return results.Cast<IntersectionResult>().OrderBy(r => r.Parameter).First().XYZPoint;
            }
            return null;
        }

        public static bool IsCurvesIntersectingInAnyWay(Curve curve1, Curve curve2)
        {
            return curve1.Intersect(curve2) != SetComparisonResult.Disjoint;
        }

        public static bool IsCurvesIntersectingInSubsetOrEqual(Curve curve1, Curve curve2)
        {
            SetComparisonResult result = curve1.Intersect(curve2);
            return result == SetComparisonResult.Subset || result == SetComparisonResult.Equal;
        }

        /// <summary>
        /// Whether the segment l1-l2 meets the axis-aligned box b1-b2 (corners in any order); hit is the
        /// first point where it enters the box. A segment that lies wholly inside the box counts only
        /// when includeInside is set (hit is then l1).
        /// </summary>
        public static bool IsLineIntersectingBox(XYZ b1, XYZ b2, XYZ l1, XYZ l2, ref XYZ hit, bool includeInside)
        {
            double[] lo = { Math.Min(b1.X, b2.X), Math.Min(b1.Y, b2.Y), Math.Min(b1.Z, b2.Z) };
            double[] hi = { Math.Max(b1.X, b2.X), Math.Max(b1.Y, b2.Y), Math.Max(b1.Z, b2.Z) };
            double[] p = { l1.X, l1.Y, l1.Z }, q = { l2.X, l2.Y, l2.Z };
            XYZ d = l2 - l1;
            double tEnter = 0.0, tExit = 1.0;
            bool startInside = true, endInside = true;
            for (int i = 0; i < 3; i++)
            {
                startInside &= p[i] >= lo[i] && p[i] <= hi[i];
                endInside &= q[i] >= lo[i] && q[i] <= hi[i];
                double di = q[i] - p[i];
                if (Math.Abs(di) < 1e-12)
                {
                    if (p[i] < lo[i] || p[i] > hi[i])
                        return false;
                    continue;
                }
                double t1 = (lo[i] - p[i]) / di, t2 = (hi[i] - p[i]) / di;
                tEnter = Math.Max(tEnter, Math.Min(t1, t2));
                tExit = Math.Min(tExit, Math.Max(t1, t2));
                if (tEnter > tExit)
                    return false;
            }
            if (startInside && endInside && !includeInside)
                return false;
            hit = l1 + d * tEnter;
            return true;
        }
    }
}
