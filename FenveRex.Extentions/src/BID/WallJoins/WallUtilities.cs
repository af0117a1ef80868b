using System.Collections.Generic;
using Autodesk.Revit.DB;
using FenveRex.Extentions.BID.WallJoins.Enums;
using NordeMex.Geometry;

namespace FenveRex.Extentions.BID.WallJoins
{
    /// <summary>
    /// The wall geometry that the wall join tools work with: the wall's ends, its joins at each end, resizing
    /// an end along the wall's line, the planes of its side faces and the faces themselves.
    /// </summary>
    public static class WallUtilities
    {
        /// <summary>
        /// How far (in feet) a curve is drawn out at each end by <see cref="LengthenCurve"/>.
        /// </summary>
        private const double CurveExtension = 1000.0;

        /// <summary>
        /// The wall of the id in the document; null when the id names no wall.
        /// </summary>
        public static Wall GetWall(this ElementId id, Document doc)
        {
            if (id == null || doc == null)
                return null;
            return doc.GetElement(id) as Wall;
        }

        /// <summary>
        /// The element's location curve; null for elements placed by a point or not placed.
        /// </summary>
        public static LocationCurve GetLocationCurve(this Element element)
        {
            return LocationUtils.GetLocationCurve(element);
        }

        /// <summary>
        /// The end of the wall nearer to the clicked point; Invalid when there is no point or the wall has no
        /// location curve.
        /// </summary>
        public static WallEndType GetWallEndFromClickedPoint(Wall wall, XYZ point)
        {
            Curve curve = wall == null ? null : LocationUtils.GetLocationCurveCurve(wall);
            if (curve == null || point == null)
                return WallEndType.Invalid;
            return point.DistanceTo(curve.GetEndPoint(0)) <= point.DistanceTo(curve.GetEndPoint(1)) ? WallEndType.Start : WallEndType.End;
        }

        /// <summary>
        /// Allows the wall to join others at its start or end; the middle has no join of its own.
        /// </summary>
        public static void AllowWallJoinAtEnd(Wall wall, WallEndType endType)
        {
            if (wall != null && (endType == WallEndType.Start || endType == WallEndType.End))
                WallUtils.AllowWallJoinAtEnd(wall, (int)endType);
        }

        public static void DisallowWallJoinAtEnd(Wall wall, WallEndType endType)
        {
            if (wall != null && (endType == WallEndType.Start || endType == WallEndType.End))
                WallUtils.DisallowWallJoinAtEnd(wall, (int)endType);
        }

        /// <summary>
        /// The start (0) or end (1) point of the wall's location curve; null when it has none.
        /// </summary>
        public static XYZ GetWallEndPoint(Wall wall, int end)
        {
            Curve curve = wall == null ? null : LocationUtils.GetLocationCurveCurve(wall);
            if (curve == null || (end != 0 && end != 1))
                return null;
            return curve.GetEndPoint(end);
        }

        /// <summary>
        /// A copy of a line drawn out far beyond both its ends; other curves are returned as they are.
        /// </summary>
        public static Curve LengthenCurve(Curve curve, Document doc)
        {
            Line line = curve as Line;
            if (line == null || !line.IsBound)
                return curve;
            XYZ direction = line.Direction;
            return LineUtils.NewLineBound(line.GetEndPoint(0) - direction * CurveExtension, line.GetEndPoint(1) + direction * CurveExtension);
        }

        /// <summary>
        /// An unbound copy of the curve (the whole line it lies on).
        /// </summary>
        public static Curve MakeCurveUnbound(Curve curve, Document doc)
        {
            Curve unbound = curve.Clone();
            unbound.MakeUnbound();
            return unbound;
        }

        /// <summary>
        /// Moves the end (0 start, 1 end) of a straight wall back along its line by distance; returns the new end
        /// point, or null when the wall is not straight or would not be left with any length.
        /// </summary>
        public static XYZ MakeWallShorter(Wall wall, int end, double distance, Document doc)
        {
            return MoveWallEnd(wall, end, -distance);
        }

        /// <summary>
        /// Moves the end (0 start, 1 end) of a straight wall out along its line by distance; returns the new end
        /// point, or null when the wall is not straight.
        /// </summary>
        public static XYZ MakeWallLonger(Wall wall, int end, double distance, Document doc)
        {
            return MoveWallEnd(wall, end, distance);
        }

        /// <summary>
        /// The planes of the wall's two side faces, half its width either side of its location line: side on the
        /// interior, facing on the exterior (the wall's orientation). Both null when the wall is not straight.
        /// </summary>
        public static void GetWallSideFacesPlanes(Wall wall, out Plane side, out Plane facing)
        {
            side = null;
            facing = null;
            Line line = wall == null ? null : LocationUtils.GetLocationCurveCurve(wall) as Line;
            if (line == null)
                return;
            XYZ orientation = wall.Orientation;
            XYZ origin = line.GetEndPoint(0);
            facing = Plane.CreateByNormalAndOrigin(orientation, origin + orientation * (wall.Width / 2));
            side = Plane.CreateByNormalAndOrigin(orientation.Negate(), origin - orientation * (wall.Width / 2));
        }

        /// <summary>
        /// The planar faces of the wall's interior or exterior side (HostObjectUtils.GetSideFaces).
        /// </summary>
        public static List<PlanarFace> GetWallSidePlanarFaces(HostObject hostObject, ShellLayerType shellLayerType)
        {
            var faces = new List<PlanarFace>();
            foreach (Reference reference in HostObjectUtils.GetSideFaces(hostObject, shellLayerType))
            {
                PlanarFace face = hostObject.GetGeometryObjectFromReference(reference) as PlanarFace;
                if (face != null)
                    faces.Add(face);
            }
            return faces;
        }

        private static XYZ MoveWallEnd(Wall wall, int end, double distance)
        {
            LocationCurve lc = wall == null ? null : LocationUtils.GetLocationCurve(wall);
            Line line = lc == null ? null : lc.Curve as Line;
            if (line == null || (end != 0 && end != 1))
                return null;
            XYZ fixedPoint = line.GetEndPoint(1 - end);
            XYZ endPoint = line.GetEndPoint(end);
            XYZ outwards = (endPoint - fixedPoint).Normalize();
            double length = line.Length + distance;
            if (length <= 0)
                return null;
            XYZ newPoint = fixedPoint + outwards * length;
            lc.Curve = end == 0 ? LineUtils.NewLineBound(newPoint, fixedPoint) : LineUtils.NewLineBound(fixedPoint, newPoint);
            return newPoint;
        }
    }
}
