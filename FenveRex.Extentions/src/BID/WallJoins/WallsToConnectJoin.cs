using Autodesk.Revit.DB;
using FenveRex.Extentions.BID.WallJoins.Enums;
using FenveRex.Extentions.ExplodeWall;

namespace FenveRex.Extentions.BID.WallJoins
{
    /// <summary>
    /// Two walls that meet, as ExplodeWall's WallsToConnect keeps them, with the end of each wall at the joint
    /// (Invalid where a wall is met in its middle) and, for a T, which wall butts (connector) into which
    /// (connectsTo).
    /// </summary>
    public class WallsToConnectJoin : WallsToConnect
    {
        public WallsToConnectJoin(Wall wall0, Wall wall1, int wall0End, int wall1End, XYZ originalPoint, WallConnectionType wcc, Wall connectsTo, Wall connector)
            : this(wall0, wall1, (WallEndType)wall0End, (WallEndType)wall1End, originalPoint, wcc, connectsTo, connector)
        {
        }

        public WallsToConnectJoin(Wall wall0, Wall wall1, WallEndType wall0End, WallEndType wall1End, XYZ originalPoint, WallConnectionType wcc, Wall connectsTo, Wall connector)
            : base(wall0, wall1, originalPoint, wcc)
        {
            Wall0End = wall0End;
            Wall1End = wall1End;
            if (connector != null)
                connectorId = connector.Id.IntegerValue;
            if (connectsTo != null)
                connectsToId = connectsTo.Id.IntegerValue;
        }

        public WallEndType Wall0End { get; private set; }

        public WallEndType Wall1End { get; private set; }

        /// <summary>
        /// True when this joint is between the two walls, in either order.
        /// </summary>
        public bool IsConnectionEqualTo(Wall wall0, Wall wall1)
        {
            int id0 = wall0.Id.IntegerValue, id1 = wall1.Id.IntegerValue;
            return (Wall0Id == id0 && Wall1Id == id1) || (Wall0Id == id1 && Wall1Id == id0);
        }
    }
}
