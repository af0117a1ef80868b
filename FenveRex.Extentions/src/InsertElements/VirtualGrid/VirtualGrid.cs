using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using NordeMex.ElementUtils;
using FenveRex.Extentions.BID.WallJoins.Enums;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// The rectangle of a room or space that a virtual grid spreads its elements over, laid along a
    /// wall: X runs along the wall, Y across it into the room (for a grid on the wall itself, along the
    /// wall only). Its values are those of its grid info (SetInfo); CalculateCoordinates gives the
    /// grid's points, null where a point falls outside the room.
    /// </summary>
    public class VirtualGrid
    {
        public SpatialElement _spatialElement;
        public XYZ origin;
        public WallEndType wallEnd = WallEndType.Start;

        private Document _doc;
        private FamilySymbol _fs;
        private VirtualGridInfo _gridInfo = new VirtualGridInfo();

        public VirtualGrid(Document doc, SpatialElement spatialElement, Wall wall, FamilySymbol fs)
        {
            _doc = doc;
            _spatialElement = spatialElement;
            Wall = wall;
            _fs = fs;
        }

        public Wall Wall { get; set; }

        public bool WallBased { get; set; }

        public VirtualGridInfo GridInfo
        {
            get { return _gridInfo; }
            set { SetInfo(value); }
        }

        public void SetInfo(VirtualGridInfo info)
        {
            _gridInfo = info;
            WallBased = info.WallBased;
            if (info.WallBased)
                wallEnd = info.WallEnd;
            if (info.origin != null)
                origin = info.Origin;
        }

        #region Values of the grid info
        public double Throw { get { return _gridInfo.Throw; } }
        public double Spacing { get { return _gridInfo.Spacing; } }
        public double Diffuser_Elevation { get { return _gridInfo.Diffuser_Elevation; } }
        public double Calculation_Elevation { get { return _gridInfo.Calculation_Elevation; } }
        public double Distances_Round_To { get { return _gridInfo.Distances_Round_To; } }
        public double Width { get { return _gridInfo.Width; } }
        public double Length { get { return _gridInfo.Length; } }
        public double Min_Distance_From_Wall { get { return _gridInfo.Min_Distance_From_Wall; } }
        public double Default_X { get { return _gridInfo.Default_X; } }
        public double Default_Y { get { return _gridInfo.Default_Y; } }
        public bool Reverse_X { get { return _gridInfo.Reverse_X; } }
        public bool Reverse_Y { get { return _gridInfo.Reverse_Y; } }
        public int Number_X { get { return _gridInfo.Number_X; } }
        public int Number_Y { get { return _gridInfo.Number_Y; } }
        public bool Use_Predefined_Number { get { return _gridInfo.Use_Predefined_Number; } }
        public bool Calculate_Array_Distance { get { return _gridInfo.Calculate_Array_Distance; } }
        public double Air_Speed_in_Space { get { return _gridInfo.Air_Speed_in_Space; } }
        public int X_Number_True { get { return _gridInfo.X_Number_True; } }
        public int Y_Number_True { get { return _gridInfo.Y_Number_True; } }
        public double Distance_X { get { return _gridInfo.Distance_X; } }
        public double Distance_Y { get { return _gridInfo.Distance_Y; } }
        public int MaximumCountX { get { return _gridInfo.MaximumCountX; } }
        public int MaximumCountY { get { return _gridInfo.MaximumCountY; } }
        #endregion

        /// <summary>
        /// The level of the room or space (the point is where the grid stands; the room's level
        /// decides).
        /// </summary>
        public Level GetLevelFromSpace(XYZ point)
        {
            Level level = LevelUtils.GetLevel(_spatialElement);
            if (level == null && point != null && _doc != null)
                level = LevelUtils.GetLevelByElevation(point.Z, true, _doc);
            return level;
        }

        private double LevelElevation
        {
            get
            {
                Level level = GetLevelFromSpace(origin);
                return level == null ? 0 : level.Elevation;
            }
        }

        /// <summary>
        /// The elevation of the grid's elements above the room's level, from a point at their height.
        /// </summary>
        public void RecalculateDiffuserElevation(XYZ point)
        {
            if (point != null)
                _gridInfo.Diffuser_Elevation = point.Z - LevelElevation;
        }

        /// <summary>
        /// The unit vector along the wall (from its start to its end), flat.
        /// </summary>
        private XYZ GetWallDirection()
        {
            Curve curve = Wall == null ? null : (Wall.Location as LocationCurve)?.Curve;
            if (curve == null)
                return XYZ.BasisX;
            XYZ d = curve.GetEndPoint(1) - curve.GetEndPoint(0);
            d = new XYZ(d.X, d.Y, 0);
            return d.IsZeroLength() ? XYZ.BasisX : d.Normalize();
        }

        private List<XYZ> GetSpatialElementCorners()
        {
            List<XYZ> corners = new List<XYZ>();
            if (_spatialElement == null)
                return corners;
            foreach (IList<BoundarySegment> loop in _spatialElement.GetBoundarySegments(new SpatialElementBoundaryOptions()))
                foreach (BoundarySegment segment in loop)
                    corners.AddRange(segment.Curve.Tessellate());
            if (corners.Count == 0)
            {
                BoundingBoxXYZ bb = _spatialElement.get_BoundingBox(null);
                if (bb != null)
                {
                    corners.Add(bb.Min);
                    corners.Add(new XYZ(bb.Max.X, bb.Min.Y, bb.Min.Z));
                    corners.Add(bb.Max);
                    corners.Add(new XYZ(bb.Min.X, bb.Max.Y, bb.Min.Z));
                }
            }
            return corners;
        }

        private XYZ GetSpatialElementMidPoint()
        {
            List<XYZ> corners = GetSpatialElementCorners();
            if (corners.Count == 0)
                return XYZ.Zero;
            return new XYZ(corners.Average(p => p.X), corners.Average(p => p.Y), corners.Average(p => p.Z));
        }

        /// <summary>
        /// The flat unit vector across the wall that points from the wall into the room.
        /// </summary>
        public XYZ GetVectorFromWallToSpatialElement()
        {
            XYZ x = GetWallDirection();
            XYZ y = XYZ.BasisZ.CrossProduct(x);
            XYZ wallPoint = Wall == null ? XYZ.Zero : (Wall.Location as LocationCurve).Curve.GetEndPoint(0);
            XYZ toRoom = GetSpatialElementMidPoint() - wallPoint;
            return y.DotProduct(new XYZ(toRoom.X, toRoom.Y, 0)) < 0 ? y.Negate() : y;
        }

        /// <summary>
        /// The room's rectangle along the wall: axes, origin (the corner with the smallest X and Y, at
        /// the elements' elevation), Length along X and Width along Y, written into info.
        /// </summary>
        public void CalculateBoundingRectangle(Document doc, VirtualGridInfo info)
        {
            XYZ x = GetWallDirection();
            XYZ y = GetVectorFromWallToSpatialElement();
            List<XYZ> corners = GetSpatialElementCorners();
            if (corners.Count == 0)
                return;
            double minX = corners.Min(p => p.DotProduct(x)), maxX = corners.Max(p => p.DotProduct(x));
            double minY = corners.Min(p => p.DotProduct(y)), maxY = corners.Max(p => p.DotProduct(y));
            XYZ flat = x * minX + y * minY;
            info.XVec = x;
            info.YVec = y;
            info.Origin = new XYZ(flat.X, flat.Y, LevelElevation + info.Diffuser_Elevation);
            info.Length = maxX - minX;
            info.Width = maxY - minY;
            if (Wall != null)
                info.WallId = Wall.Id.IntegerValue;
            origin = info.Origin;
        }

        /// <summary>
        /// The part of the wall inside the room, from the wall end that wallEnd names: origin at that
        /// end's projection on the wall's face towards the room (where the room's box holds the row),
        /// X along the wall away from it, Y up; Length is that part's length.
        /// </summary>
        public void CalculateBoundingRectangleWall(Document doc, VirtualGridInfo info)
        {
            Curve curve = Wall == null ? null : (Wall.Location as LocationCurve)?.Curve;
            if (curve == null)
                return;
            XYZ start = curve.GetEndPoint(wallEnd == WallEndType.End ? 1 : 0);
            XYZ end = curve.GetEndPoint(wallEnd == WallEndType.End ? 0 : 1);
            XYZ x = new XYZ(end.X - start.X, end.Y - start.Y, 0).Normalize();
            double wallLength = new XYZ(end.X - start.X, end.Y - start.Y, 0).GetLength();
            List<XYZ> corners = GetSpatialElementCorners();
            double from = 0, to = wallLength;
            if (corners.Count > 0)
            {
                from = Math.Max(0, corners.Min(p => (p - start).DotProduct(x)));
                to = Math.Min(wallLength, corners.Max(p => (p - start).DotProduct(x)));
            }
            XYZ flat = start + x * from + GetVectorFromWallToSpatialElement() * (Wall.Width / 2);
            info.WallBased = true;
            info.WallEnd = wallEnd;
            info.XVec = x;
            info.YVec = XYZ.BasisZ;
            info.Origin = new XYZ(flat.X, flat.Y, LevelElevation + info.Diffuser_Elevation);
            info.Length = Math.Max(0, to - from);
            info.Width = 0;
            info.WallId = Wall.Id.IntegerValue;
            origin = info.Origin;
        }

        /// <summary>
        /// Spacing and count along one axis: with a predefined number, the extent shared among that
        /// many (the distance rounded down to Distances_Round_To); otherwise the given distance (the
        /// calculated throw's spacing when Calculate_Array_Distance) repeated as often as the extent
        /// less the distances from the walls allows; at most max, at least one. Start is where the
        /// first point lies, the points centred in the extent.
        /// </summary>
        private void GetAxis(double extent, int number, double distance, int max, out int count, out double step, out double start)
        {
            double usable = Math.Max(0, extent - 2 * Min_Distance_From_Wall);
            if (Calculate_Array_Distance && Spacing > 0)
                distance = Spacing;
            if (Use_Predefined_Number && !Calculate_Array_Distance)
            {
                count = Math.Max(1, number);
                step = extent / count;
                if (Distances_Round_To > 0)
                    step = Math.Floor(step / Distances_Round_To + 1e-9) * Distances_Round_To;
            }
            else
            {
                step = distance;
                count = step > 0 ? (int)Math.Floor(usable / step + 1e-9) + 1 : 1;
            }
            if (max > 0)
                count = Math.Min(count, max);
            count = Math.Max(1, count);
            start = (extent - (count - 1) * step) / 2;
        }

        public XYZ[,] CalculateCoordinates()
        {
            VirtualGridInfo info = _gridInfo;
            int nx, ny;
            double dx, dy, sx, sy;
            GetAxis(info.Length, info.Number_X, info.Distance_X, info.MaximumCountX, out nx, out dx, out sx);
            if (WallBased)
            {
                ny = 1; dy = 0; sy = 0;
            }
            else
            {
                GetAxis(info.Width, info.Number_Y, info.Distance_Y, info.MaximumCountY, out ny, out dy, out sy);
            }
            info.X_Number_True = nx;
            info.Y_Number_True = ny;
            info.Dx_True = dx;
            info.Sy_True = dy;
            info.X_Start = sx;
            info.X_End = sx + (nx - 1) * dx;
            info.Y_Start = sy;
            info.Y_End = sy + (ny - 1) * dy;
            if (!Use_Predefined_Number || Calculate_Array_Distance)
            {
                info.Number_X = nx;
                info.Number_Y = ny;
            }

            XYZ o = info.Origin;
            XYZ xVec = info.XVec;
            XYZ yVec = WallBased ? XYZ.Zero : info.YVec;
            double z = LevelElevation + info.Diffuser_Elevation;
            BoundingBoxXYZ bb = _spatialElement == null ? null : _spatialElement.get_BoundingBox(null);
            XYZ[,] coords = new XYZ[nx, ny];
            for (int i = 0; i < nx; i++)
            {
                for (int j = 0; j < ny; j++)
                {
                    double along = info.Default_X + sx + (info.Reverse_X ? nx - 1 - i : i) * dx;
                    double across = info.Default_Y + sy + (info.Reverse_Y ? ny - 1 - j : j) * dy;
                    XYZ p = o + xVec * along + yVec * across;
                    p = new XYZ(p.X, p.Y, z);
                    // Points outside the room stay null; a grid on a wall stands on the room's edge.
                    if (!WallBased && bb != null && !IsInSpatialElement(new XYZ(p.X, p.Y, bb.Min.Z + 0.01)))
                        continue;
                    coords[i, j] = p;
                }
            }
            return coords;
        }

        private bool IsInSpatialElement(XYZ point)
        {
            Room room = _spatialElement as Room;
            if (room != null)
                return room.IsPointInRoom(point);
            Space space = _spatialElement as Space;
            if (space != null)
                return space.IsPointInSpace(point);
            return true;
        }
    }
}
