/*
 * Classifies how two walls meet by checking whether each one's id appears among the elements Revit
 * reports at the other's two location-curve joins. A join found from both sides counts as
 * end-to-end; a join found from one side only counts as a T, with the side that sees the other
 * wall at its own end as the connector. The Investigate methods walk both joins of one wall. They
 * add a WallsToConnectJoin for each new pair to a list shared across calls, so a pair met again
 * from the other wall is skipped.
 */
using Autodesk.Revit.DB;
using FenveRex.Extentions.BID.WallJoins.Enums;
using System.Collections.Generic;
using System.Linq;
using FenveRex.Extentions.BID.WallJoins;

using NordeMex.Geometry;

namespace FenveRex.Extentions.BID.WallJoins
{
	public class WallConnections
	{
		/// <summary>
		/// Same test as the overload below, with the connection type discarded.
		/// </summary>
		public static bool IsConnecting(Wall wall0, Wall wall1)
        {
			WallConnectionType tempOutVariable;
			return IsConnecting(wall0, wall1, out tempOutVariable);
		}

		/// <summary>
		/// Always returns EndToEnd in wtc when false is returned, so callers must check the result
		/// before using wtc.
		/// </summary>
		public static bool IsConnecting(Wall wall0, Wall wall1, out WallConnectionType wtc)
		{
			wtc = WallConnectionType.EndToEnd;
			LocationCurve lc0 = (LocationCurve)wall0.Location;
			LocationCurve lc1 = (LocationCurve)wall1.Location;
			bool wall1InWall0Connection = false;
			bool wall0InWall1Connection = false;
			// The break below only leaves the inner foreach, so both joins (0 and 1) are always
			// scanned.
			for (int i = 0; i < 2; i++)
			{
				ElementArray ea0 = lc0.get_ElementsAtJoin(i);
				foreach (Element _element in ea0)
				{
					if (_element.Id == wall1.Id)
					{
						wall1InWall0Connection = true;
						break;
					}
				}
			}
			for (int i = 0; i < 2; i++)
			{
				ElementArray ea1 = lc1.get_ElementsAtJoin(i);
				foreach (Element _element in ea1)
				{
					if (_element.Id == wall0.Id)
					{
						wall0InWall1Connection = true;
						break;
					}
				}
			}
			// Example: wall0's end touches wall1's middle, so wall1 shows up at a wall0 join but
			// wall0 is absent from both wall1 joins, giving TType.
			if (wall1InWall0Connection && wall0InWall1Connection)
			{
				wtc = WallConnectionType.EndToEnd;
				return true;
			}
			else if (wall1InWall0Connection || wall0InWall1Connection)
			{
				wtc = WallConnectionType.TType;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only joined walls that also appear in explodeWalls (matched by integer id) and differ
		/// from wallInQuestion are considered.
		/// </summary>
		public static void InvestigateWallsConnections(List<WallsToConnectJoin> listWallsToConnect, Wall wallInQuestion, List<Wall> explodeWalls)
		{
			LocationCurve lc0 = (LocationCurve)wallInQuestion.Location;
			for (int i = 0; i < 2; i++)
			{
				ElementArray ea0 = lc0.get_ElementsAtJoin(i);
				foreach (Element _connectingWall in ea0)
				{
					if (_connectingWall is Wall)
					{
						foreach (Wall exTemp in explodeWalls)
                        {
							if (exTemp.Id.IntegerValue == _connectingWall.Id.IntegerValue &&
    									wallInQuestion.Id.IntegerValue != exTemp.Id.IntegerValue)
							{
								bool allreadyConnected = false;
								// A pair counts as already recorded in either order of ids, so A–B
								// and B–A are never both added.
								foreach (WallsToConnectJoin ctc in listWallsToConnect)
								{
									if ((ctc.Wall0Id == wallInQuestion.Id.IntegerValue && ctc.Wall1Id == exTemp.Id.IntegerValue) ||
										(ctc.Wall1Id == wallInQuestion.Id.IntegerValue && ctc.Wall0Id == exTemp.Id.IntegerValue))
									{
										allreadyConnected = true;
									}
								}
								int end0 = 0; int end1 = 0;
								if (!allreadyConnected && ConnectingByEnds(wallInQuestion, exTemp, out end0, out end1, out var wtc, out var connector, out var connectsTo))
								{
									// The stored point is the end of wallInQuestion being scanned
									// (i), while end0 and end1 come from ConnectingByEnds and may
									// name a different end.
									listWallsToConnect.Add(new WallsToConnectJoin(
										wallInQuestion, exTemp, end0, end1,
										lc0.Curve.GetEndPoint(i),
										wtc, connectsTo, connector));
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Will Check all other Floor's walls to investigate all end-to-end and T types connections
		/// </summary>
		/// <param name="listWallsToConnect"> The current list of walls connections</param>
		/// <param name="wallInQuestion">The great majesty to investigate of course</param>
		/// <param name="explodeWalls">All walls on the floor</param>
		public static void InvestigateWallsConnections2(List<WallsToConnectJoin> listWallsToConnect, Wall wallInQuestion, List<Wall> explodeWalls)
		{
			LocationCurve lc0 = (LocationCurve)wallInQuestion.Location;
			for (int i = 0; i < 2; i++)
			{
				ElementArray ea0 = lc0.get_ElementsAtJoin(i);
				foreach (Element _connectingWall in ea0)
				{
					// Unlike the previous method, any joined wall qualifies, with no filtering
					// against the explodeWalls list.
					if (_connectingWall is Wall 
						&& wallInQuestion.Id.IntegerValue != 
						    ((Wall)_connectingWall).Id.IntegerValue)
					{
						bool allreadyConnected = false;
						foreach (WallsToConnectJoin ctc in listWallsToConnect)
						{
							if ((ctc.Wall0Id == wallInQuestion.Id.IntegerValue
								&& ctc.Wall1Id == ((Wall)_connectingWall).Id.IntegerValue) 
								|| (ctc.Wall1Id == wallInQuestion.Id.IntegerValue 
								&& ctc.Wall0Id == ((Wall)_connectingWall).Id.IntegerValue))
							{
								allreadyConnected = true;
							}
						}
						int end0 = 0; int end1 = 0;
						if (!allreadyConnected && ConnectingByEnds(wallInQuestion, 
							(Wall)_connectingWall, out end0, out end1, out var wtc, 
							out var connector, out var connectsTo))
						{
							listWallsToConnect.Add(new WallsToConnectJoin(
								wallInQuestion, (Wall)_connectingWall, end0, end1,
								lc0.Curve.GetEndPoint(i),
								wtc, connectsTo, connector));
						}
					}
				}
			}
        }

        /// <summary>
        /// The list is only appended to and never reassigned. Duplicate pairs are screened with
        /// IsConnectionEqualTo on existing entries, and the entry itself is built by
        /// ConnectingByEnds2 with a zero point.
        /// </summary>
        public static void InvestigateWallsConnections22(ref List<WallsToConnectJoin> connectingWalls, Wall wallInQuestion, List<Wall> allWalls)
        {
            var wqiLocCurve = wallInQuestion.GetLocationCurve();
            for (int i = 0; i < 2; i++)
            {
                ElementArray ea0 = wqiLocCurve.get_ElementsAtJoin(i);
                foreach (var elem in ea0)
                {
                    if (elem is Wall wall && wall.Id.IntegerValue != wallInQuestion.Id.IntegerValue)
                    {
                        if(connectingWalls.Any(x => x.IsConnectionEqualTo(wallInQuestion, wall))==false)
                        {
                            if (ConnectingByEnds2(wallInQuestion, wall, out var wtc))
                            {
                                connectingWalls.Add(wtc);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same as InvestigateWallsConnections22, but only the join at the given end is scanned;
        /// the enum value is cast directly to the join index 0 or 1.
        /// </summary>
        public static void InvestigateWallsConnectionsOneEnd(ref List<WallsToConnectJoin> connectingWalls, Wall wallInQuestion, WallEndType endType)
        {
            var wqiLocCurve = wallInQuestion.GetLocationCurve();
            ElementArray ea0 = wqiLocCurve.get_ElementsAtJoin((int)endType);
            foreach (var elem in ea0)
            {
                if (elem is Wall connectingWall && connectingWall.Id.IntegerValue != wallInQuestion.Id.IntegerValue)
                {
                    if (connectingWalls.Any(x => x.IsConnectionEqualTo(wallInQuestion, connectingWall)) == false)
                    {
                        if (ConnectingByEnds2(wallInQuestion, connectingWall,  out var wtc))
                        {
                            connectingWalls.Add(wtc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outputs start at -1 and null and keep those values for any side that never sees the
        /// other wall.
        /// </summary>
        public static bool ConnectingByEnds(Wall wall0, Wall wall1, out int wall0End, out int wall1End, out WallConnectionType wtc, out Wall connector, out Wall connectsTo)
		{
			wtc = WallConnectionType.EndToEnd; wall0End = -1; wall1End = -1; connector = null; connectsTo = null;
			LocationCurve lc0 = (LocationCurve)wall0.Location;
			LocationCurve lc1 = (LocationCurve)wall1.Location;
			bool wall1InWall0Connection = false;
			bool wall0InWall1Connection = false;
			for (int i = 0; i < 2; i++)
			{
				ElementArray ea0 = lc0.get_ElementsAtJoin(i);
				foreach (Element _element in ea0)
				{
					if (_element.Id == wall1.Id)
					{
						// If wall1 sits at both ends of wall0, the later scan wins and wall0End
						// ends as 1.
						wall0End = i;
						wall1InWall0Connection = true;
						break;
					}
				}
			}
			for (int i = 0; i < 2; i++)
			{
				ElementArray ea1 = lc1.get_ElementsAtJoin(i);
				foreach (Element _element in ea1)
				{
					if (_element.Id == wall0.Id)
					{
						wall1End = i;
						wall0InWall1Connection = true;
						break;
					}
				}
			}
			if (wall1InWall0Connection && wall0InWall1Connection)
			{
				wtc = WallConnectionType.EndToEnd;
				return true;
			}
			else if (wall1InWall0Connection || wall0InWall1Connection)
			{
				wtc = WallConnectionType.TType;
				// wall1 seen from wall0 means wall0 ends on wall1, so wall0 is the connector and
				// wall1 the wall it connects to.
				if (wall1InWall0Connection)
				{
					connector = wall0;
					connectsTo = wall1;
					
				}
				else
				{
					connector = wall1;
					connectsTo = wall0;
				}
				return true;
			}
			return false;
		}

        /// <summary>
        /// Records each wall's end as a WallEndType. Unlike ConnectingByEnds, it returns a fully
        /// built WallsToConnectJoin with XYZ.Zero as its point.
        /// </summary>
        public static bool ConnectingByEnds2(Wall wall0, Wall wall1, out WallsToConnectJoin wtcj)
        {
            wtcj =  null;
            WallEndType wall0End = WallEndType.Invalid; WallEndType wall1End = WallEndType.Invalid;
            
            LocationCurve lc0 = (LocationCurve)wall0.Location;
            LocationCurve lc1 = (LocationCurve)wall1.Location;
            for (int i = 0; i < 2; i++)
            {
                ElementArray ea0 = lc0.get_ElementsAtJoin(i);
                if (ea0.Cast<Element>().Any(e0 => e0.Id == wall1.Id))
                {
                    wall0End =(WallEndType) i;
                }
            }

            for (int i = 0; i < 2; i++)
            {
                ElementArray ea1 = lc1.get_ElementsAtJoin(i);
                if (ea1.Cast<Element>().Any(e1 => e1.Id == wall0.Id))
                {
                    wall1End = (WallEndType)i;
                }
            }

            if (wall0End.HasFlag(WallEndType.Invalid)==false && wall1End.HasFlag(WallEndType.Invalid) == false)
            {
                wtcj = new WallsToConnectJoin(wall0, wall1,  wall0End,  wall1End,  XYZ.Zero,  WallConnectionType.EndToEnd, null,  null);
                return true;
            }
            else if (wall0End.HasFlag(WallEndType.Invalid)==false || wall1End.HasFlag(WallEndType.Invalid)==false)
            {
                if(wall0End.HasFlag(WallEndType.Invalid) == false)
                {
                    // Constructor order is (…, type, connectsTo, connector), so here wall0 is the
                    // connector ending on wall1, matching ConnectingByEnds.
                    wtcj = new WallsToConnectJoin(wall0, wall1,  wall0End,  wall1End,  XYZ.Zero,  WallConnectionType.TType, wall1, wall0);
                }
                else
                {
                    // Only wall1 saw wall0 at one of its joins, so wall1 is the connector and
                    // wall0 the wall it meets.
                    wtcj = new WallsToConnectJoin(wall0, wall1, wall0End, wall1End, XYZ.Zero, WallConnectionType.TType, wall0,wall1);
                }
                return true;
            }

            return false;
        }
    }
}
