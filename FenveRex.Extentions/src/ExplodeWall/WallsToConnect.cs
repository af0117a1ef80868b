/*
 * Records, at the moment two walls are found meeting at a point, everything a later joining step
 * needs about the pair. It stores their ids, whether their types differ, their flip states and
 * orientations, whether each location curve is a line, and a unit vector per wall pointing from
 * that wall toward the meeting point. All values are read once in the constructor. Only
 * WallVector1 and the connection type can be changed afterwards.
 */
using System;
using Autodesk.Revit.DB;
using NordeMex.Geometry;
using FenveRex.Extentions.BID.WallJoins.Enums;

namespace FenveRex.Extentions.ExplodeWall
{
    public class WallsToConnect
	{
        private WallConnectionType _connectionType;
        
        /// <summary>
        /// Both ids start at -1 and nothing in this class sets them; they are public fields for
        /// callers to fill in.
        /// </summary>
        public int connectorId = -1;
        public int connectsToId = -1;

        private bool isLine0 = false;

        private bool isLine1 = false;

        private XYZ wallVector0;

        private XYZ wallVector1;

		private XYZ originalPoint;

		private int wall0Id;

		private int wall1Id;

		private bool different;

		private bool flipped0;

		private bool flipped1;

		private XYZ orientation0;

		private XYZ orientation1;

        /// <summary>
        /// originalPoint must be assigned before GetWallVector is called, because both vectors are
        /// measured toward it.
        /// </summary>
        public WallsToConnect(Wall wall0, Wall wall1, XYZ originalPoint, WallConnectionType connectionType)
		{
            this._connectionType = connectionType;
			this.wall0Id = wall0.Id.IntegerValue;
			this.wall1Id = wall1.Id.IntegerValue;
			this.originalPoint = originalPoint;
			// True when the two walls use different wall types. The comparison is by type element
			// id, not by name.
			this.different = wall0.WallType.Id != wall1.WallType.Id;
			this.flipped0 = wall0.Flipped;
			this.flipped1 = wall1.Flipped;
			this.orientation0 = wall0.Orientation;
			this.orientation1 = wall1.Orientation;
			this.wallVector0 = this.GetWallVector(wall0);
			this.wallVector1 = this.GetWallVector(wall1);
            this.isLine0 = this.IsLine(wall0);
            this.isLine1 = this.IsLine(wall1);
        }

        /// <summary>
        /// Type for wall connection
        /// </summary>
        public WallConnectionType WallConenctionType
        {
            get { return _connectionType; }
            set { _connectionType = value; }
        }


        public bool IsLine0
        {
            get
            {
                return this.isLine0;
            }
        }

        public bool IsLine1
        {
            get
            {
                return this.isLine1;
            }
        }

        public XYZ WallVector0
        {
            get
            {
                return this.wallVector0;
            }
        }

        public XYZ WallVector1
        {
            get
            {
                return this.wallVector1;
            }
            set
            {
                this.wallVector1 = value;
            }
        }

        private bool IsLine(Wall wall)
        {
            LocationCurve lc = (LocationCurve)wall.Location;
            Curve curve = lc.Curve;
            
            if (curve as Line != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a unit vector pointing along the wall toward originalPoint, or null when the
        /// location curve is neither a line nor an arc. For a line, the vector starts at whichever
        /// end point is farther away. Example: for a line from (0,0,0) to (10,0,0) and
        /// originalPoint (10,0,0), end point 0 is 10 away and end point 1 is 0 away, so the result
        /// is (10,0,0) normalized, which is (1,0,0).
        /// </summary>
        private XYZ GetWallVector(Wall wall)
        {
            LocationCurve lc = (LocationCurve)wall.Location;
            Curve curve = lc.Curve;                       
            if (curve as Line != null)
            {
                if ((originalPoint - CurveUtils.GetEndPoint(curve, 0)).GetLength() > (originalPoint - CurveUtils.GetEndPoint(curve, 1)).GetLength())
                {
                    // originalPoint er tættest på endpoint 1
                    // Derfor har vi vektoren fra endpoint 0 til originalPoint
                    return (originalPoint - CurveUtils.GetEndPoint(curve, 0)).Normalize();
                }
                else
                {
                    // originalPoint er tættest på endpoint 0
                    // Derfor har vi vektoren fra endpoint 1 til originalPoint
                    return (originalPoint - CurveUtils.GetEndPoint(curve, 1)).Normalize();
                }
            }

            // For an arc, points at normalized parameters 0.1 and 0.9 are sampled and the vector
            // runs from the nearer sample to originalPoint. This gives a direction close to the
            // arc's direction at the joined end.
            if (curve as Arc != null)
            {
                Arc arc = (Arc)curve;

                if ((originalPoint - arc.Evaluate(0.1, true)).GetLength() < (originalPoint - arc.Evaluate(0.9, true)).GetLength())
                {
                    return (originalPoint - arc.Evaluate(0.1, true)).Normalize();
                }
                else
                {
                    return (originalPoint - arc.Evaluate(0.9, true)).Normalize();
                }

            }
           
            return null;
        }

        public XYZ OriginalPoint
		{
			get
			{
				return this.originalPoint;
			}
		}

		public int Wall0Id
		{
			get
			{
				return this.wall0Id;
			}
		}

		public int Wall1Id
		{
			get
			{
				return this.wall1Id;
			}
		}

		public bool Different
		{
			get
			{
				return this.different;
			}
		}

		public bool Flipped0
		{
			get
			{
				return this.flipped0;
			}
		}

		public bool Flipped1
		{
			get
			{
				return this.flipped1;
			}
		}

		public XYZ Orientation0
		{
			get
			{
				return this.orientation0;
			}
		}

		public XYZ Orientation1
		{
			get
			{
				return this.orientation1;
			}
		}
	}
}
