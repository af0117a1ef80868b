/*
 * Projects points onto planes, curves and faces, and lines onto planes, mostly by calling Revit's
 * Project and returning its XYZPoint. Failures become null or, for line projections, the original
 * line.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

using NordeMex.DebugUtilities;

namespace NordeMex.Geometry
{
    public static class ProjectionUtils
    {
        /// <summary>
        /// npoint lies one normal length from tp, so the line tp to npoint runs along n;
        /// IntersectionUtils.LinePlaneIntersection then meets it with the plane through p.
        /// </summary>
        public static XYZ PointProjectionOnPlane(XYZ n, XYZ p, XYZ tp) 
        {
            XYZ npoint = new XYZ(tp.X + n.X, tp.Y + n.Y, tp.Z + n.Z);
            return IntersectionUtils.LinePlaneIntersection(n, p, tp, npoint);
        }
        /// <summary>
        /// A bounded line's projection is returned only if its distance matches, within 0.001, the
        /// distance to the projection on an unbounded copy, meaning the perpendicular foot lies on
        /// the segment; otherwise the result is null.
        /// </summary>
        public static XYZ GetPointProjectedPerpendicular(this Line line, XYZ point)
        {
            try
            {
                XYZ boundLinePointProjected = GetPointProjected(line, point);

                if (!line.IsBound)
                {
                    return boundLinePointProjected;
                }

                // MakeUnbound changes the line it is called on, so a clone keeps the caller's line
                // bounded.
                Line unboundedLine = line.Clone() as Line;
                unboundedLine.MakeUnbound();

                XYZ boundLinePointProjectedWithout90Deg = GetPointProjected(unboundedLine, point);

                double dist90deg = point.DistanceTo(boundLinePointProjected);
                double distWithout90Deg = point.DistanceTo(boundLinePointProjectedWithout90Deg);

                if ( Math.Abs(dist90deg - distWithout90Deg) < 0.001)
                {
                    return boundLinePointProjected;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
        public static XYZ GetPointProjected(this Curve curve, XYZ point)
        {
            try
            {
                IntersectionResult intersectionResult = curve.Project(point);
                if (intersectionResult != null && intersectionResult.XYZPoint != null)
                {
                    return intersectionResult.XYZPoint;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetPointProjected(Curve curve, XYZ point)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// With no try/catch here, exceptions from Face.Project reach the caller.
        /// </summary>
        public static XYZ GetPointProjected(Face face, XYZ point)
        {
            IntersectionResult intersectionResult = face.Project(point);
            if (intersectionResult != null && intersectionResult.XYZPoint != null)
            {
                return intersectionResult.XYZPoint;
            }

            return null;
        }
        /// <summary>
        /// Delegates straight to GetPointProjected, so bounded lines can still yield an endpoint.
        /// </summary>
        public static XYZ GetPointProjectedWith90Deg(Line line, XYZ point)
        {
            return GetPointProjected(line, point);
        }
        public static XYZ PointProjectionOnPlane(Plane p, XYZ tp)
        {
            try
            {
                return ProjectionUtils.PointProjectionOnPlane(p.Normal, p.Origin, tp);
            }
            catch
            {

            }

            return null;
        }
        /// <summary>
        /// Projects both endpoints and joins them with a new bound line; a null plane or line, or
        /// any failure, returns the input line unchanged.
        /// </summary>
        public static Line LineProjectationOnPlane(Document doc, Plane plane, Line line)
        {
            try
            {
                if (plane != null && line != null)
                {
                    return LineUtils.NewLineBound(
                        ProjectionUtils.PointProjectionOnPlane(plane, LineUtils.GetEndPoint(line, 0)),
                        ProjectionUtils.PointProjectionOnPlane(plane, LineUtils.GetEndPoint(line, 1)));
                }
            }
            catch 
            {
            }

            return line;
        }
        public static Line LineProjectationOnPlane(Plane plane, Line line)
        {
            try
            {
                if (plane != null && line != null)
                {
                    return LineUtils.NewLineBound(
                        ProjectionUtils.PointProjectionOnPlane(plane, LineUtils.GetEndPoint(line, 0)),
                        ProjectionUtils.PointProjectionOnPlane(plane, LineUtils.GetEndPoint(line, 1)));
                }
            }
            catch 
            {
            }

            return line;
        }
    }
}
