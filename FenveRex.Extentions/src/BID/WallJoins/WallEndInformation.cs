/*
 * Keeps what is needed to put one wall end back: the original end point, a gap distance, whether
 * it was shortened or lengthened, and the walls joined there. Joined walls are stored as
 * IdWallEndType entries, each an integer id with an end type. They are resolved against a Document
 * when read. Helpers look up the persisted WallEnds of those joined walls to find whether one was
 * also shortened and what gap it used.
 */
using System.Collections.Generic;
using FenveRex.Extentions.BID.WallJoins.Enums;
using NordeMex.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Document = Autodesk.Revit.DB.Document;

namespace FenveRex.Extentions.BID.WallJoins
{
	/// <summary>
	/// Holds the organic information to restore a shorthened or lengthener wall
	/// </summary>
	public class WallEndInformation
	{
		public double GapDistance;
		public double OrgPointX;
		public double OrgPointY;
		public double OrgPointZ;
		public WallEndType EndType;
		public List<IdWallEndType> JoinsTo;
        public bool Shortened;
        public bool Lengthened;
        public double Ver = 1.0;
		public WallEndInformation()
		{
		}

		/// <summary>
		/// A null point leaves all three coordinates at 0, so GetOrgPoint later returns the origin.
		/// </summary>
		public WallEndInformation(XYZ point, WallEndType endType, bool shortened, bool lengthened, double gapDistance = 0)
		{
			GapDistance = gapDistance;
			if (point != null)
			{
                OrgPointX = point.X;
				OrgPointY = point.Y;
				OrgPointZ = point.Z;
			}
			EndType = endType;
			Shortened = shortened;
			Lengthened = lengthened;
		}

		/// <summary>
		/// JoinsTo is created on first add; duplicates are not filtered.
		/// </summary>
		public void AddJoiningWall(IdWallEndType joiningWall)
		{
				if (JoinsTo == null)
				{
					JoinsTo = new List<IdWallEndType>() { joiningWall };
				}
				else
				{
					JoinsTo.Add(joiningWall);
				}
        }

		public XYZ GetOrgPoint()
		{
			// Any exception from building the XYZ yields null instead.
			try
			{
				return new XYZ(OrgPointX, OrgPointY, OrgPointZ);
			}
			catch { }
			return null;
		}

		/// <summary>
		/// A null JoinsTo gives an empty list, and ids that no longer resolve to a wall are
		/// dropped.
		/// </summary>
		public List<Wall> GetJoiningWalls(Document doc)
		{
			List<Wall> retList = new List<Wall>();
			foreach (var item in JoinsTo ?? new List<IdWallEndType>())
			{
				Wall w = WallUtilities.GetWall(new ElementId(item.IdInt), doc);
				if (w != null)
				{
					retList.Add(w);
				}
			}
			return retList;
		}

        public List<Wall> GetMiddleJoiningWalls(Document doc)
        {
            List<Wall> retList = new List<Wall>();
            foreach (var item in JoinsTo ?? new List<IdWallEndType>())
            {
				if (item.EndType == WallEndType.Midlle)
				{
					Wall w = WallUtilities.GetWall(new ElementId(item.IdInt), doc);
					if (w != null)
					{
						retList.Add(w);
					}
				}
            }
            return retList;
        }

        /// <summary>
        /// Only straight walls are changed. Start replaces end point 0 with the stored point and
        /// End replaces end point 1, while any other endType leaves the wall as it is. The caller
        /// supplies endType, which need not equal this object's EndType.
        /// </summary>
        public void RestoreOriginal(ElementId id, UIApplication uiApp, WallEndType endType)
        {
            var wall = id.GetWall(uiApp.ActiveUIDocument.Document);
            if (wall != null)
			{
                LocationCurve lc = wall.GetLocationCurve();
                if (lc.Curve is Line)
				{
                    XYZ orgPoint = GetOrgPoint();
                    if (endType == WallEndType.Start)
					{
                        lc.Curve = LineUtils.NewLineBound(orgPoint,lc.Curve.GetEndPoint(1)) ;
                    }
					else if (endType == WallEndType.End)
					{
                        lc.Curve = LineUtils.NewLineBound(lc.Curve.GetEndPoint(0), orgPoint);
                    }
				}
            }
        }

		internal bool IsShorthenedAndConnectingShorthenedToo(Document doc)
		{
			if (Shortened)
			{
				return IsConnectingWallsShorthened(doc);
			}
			return false;
		}

		/// <summary>
		/// Checks whether the connecting walls are also shorthened at their joining points
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		internal bool IsConnectingWallsShorthened(Document doc)
		{
			// Each joined wall's own persisted record is checked at the end named in its
			// IdWallEndType entry; any exception from that lookup is swallowed and the next wall
			// is tried.
			foreach (var item in JoinsTo ?? new List<IdWallEndType>())
			{
				var wall = item.GetWall(doc);
				if (wall != null)
				{
                    WallEnds we = WallJoinsPersistance.GetWallJoinInformation(wall); 

                    if (we != null)
					{
                        try
						{
							if (we.wallEnds[item.EndType].Shortened)
							{
								return true;
							}
						}
						catch
						{
						}
                    }
                }
			}
			return false;
		}

		internal void SetOrgPoint(XYZ point)
		{
            OrgPointX =point.X;
            OrgPointY = point.Y;
            OrgPointZ = point.Z;
        }

		/// <summary>
		/// Returns the GapDistance of the first joined wall whose recorded end is shortened, in
		/// JoinsTo order, or 0 when none is.
		/// </summary>
		internal double GetFirstConnectingShorthenedWallGap(Document doc)
		{
            foreach (var item in JoinsTo ?? new List<IdWallEndType>())
            {
                var wall = item.GetWall(doc);
                if (wall != null)
                {
                    WallEnds we = WallJoinsPersistance.GetWallJoinInformation(wall);

                    if (we != null)
                    {
                        try
                        {
                            if (we.wallEnds[item.EndType].Shortened)
                            {
                                return we.wallEnds[item.EndType].GapDistance;
                            }
                        }
                        catch
                        {
                        }
                    }

                }
            }

            return 0;
		}
    }
}
