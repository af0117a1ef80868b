using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.BID.WallJoins.Enums;
using NordeMex.Geometry;

namespace FenveRex.Extentions.BID.WallJoins
{
    /// <summary>
    /// Shortens, lengthens and reverses a wall at one end against the walls joined there, and changes the gap
    /// it keeps to them, storing what it changed on the walls (WallJoinsPersistance).
    /// </summary>
    public class WallJoinsManager
    {
        private readonly UIApplication _uiApp;

        public WallJoinsManager(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        private Document Doc
        {
            get { return _uiApp.ActiveUIDocument.Document; }
        }

        /// <summary>
        /// Shortens the wall at the end so that it stops the gap short of the walls joined there.
        /// </summary>
        public void ClickOnWallShorthen(Wall wall, WallEndType endType, double gapDistanceInFeet)
        {
            ClickOnWall(wall, endType, gapDistanceInFeet, WallShorteningType.ShorthenOneEnd);
        }

        /// <summary>
        /// Lengthens the wall at the end through the walls joined there, to their far face.
        /// </summary>
        public void ClickOnWallLengthen(Wall wall, WallEndType endType, double gapDistanceInFeet)
        {
            ClickOnWall(wall, endType, gapDistanceInFeet, WallShorteningType.LenthenOneEnd);
        }

        /// <summary>
        /// Turns a shortened end into a lengthened one and back; an end the tools never changed is left.
        /// </summary>
        public void ClickOnWallReverse(Wall wall, WallEndType endType)
        {
            WallEnds we = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (we != null)
                we.Reverse(endType, _uiApp);
        }

        /// <summary>
        /// Sets the gap of the wall's shortened ends, and of the walls that stop at its middle, to the new gap
        /// (a transaction must be open).
        /// </summary>
        public void ChangeGapDistanceFromConfigClick(Wall wall, double gapDistanceInFeet)
        {
            WallEnds we = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (we == null)
                return;
            we.ChangeGapDistanceBothEnds(gapDistanceInFeet, _uiApp);
            WallJoinsPersistance.SetWallJoinInformation(wall, we);
        }

        private void ClickOnWall(Wall wall, WallEndType endType, double gapDistanceInFeet, WallShorteningType shorteningType)
        {
            if (endType != WallEndType.Start && endType != WallEndType.End)
                return;
            WallEnds we = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (we != null && we.wallEnds != null && we.wallEnds.ContainsKey(endType) && (we.wallEnds[endType].Shortened || we.wallEnds[endType].Lengthened))
            {
                // An end changed before is restored and changed the other way (in its own transactions).
                we.LengthenOrShorthenAlreadyDisjoined(gapDistanceInFeet, shorteningType, endType, _uiApp);
                return;
            }
            Transaction t = new Transaction(Doc, "Wall joins");
            t.Start();
            DisallowWallJoinsToOneEnd(wall, gapDistanceInFeet, shorteningType, endType, false, true);
            t.Commit();
        }

        /// <summary>
        /// Disallows the wall's joins at the end and shortens it to stop the gap short of the nearest face of the
        /// walls joined there (ShorthenOneEnd), or lengthens it to their farthest face (LenthenOneEnd). With
        /// disallowJoiningWallEnds the walls joined there by their own end stop joining at it too; with
        /// saveInformation the original end point and the walls joined there are stored on the walls (a
        /// transaction must be open).
        /// </summary>
        public void DisallowWallJoinsToOneEnd(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType, bool disallowJoiningWallEnds, bool saveInformation)
        {
            Line line = LocationUtils.GetLocationCurveCurve(wall) as Line;
            if (line == null || (endType != WallEndType.Start && endType != WallEndType.End))
                return;
            var joins = new List<WallsToConnectJoin>();
            WallConnections.InvestigateWallsConnectionsOneEnd(ref joins, wall, endType);

            XYZ fixedPoint = line.GetEndPoint(1 - (int)endType);
            XYZ endPoint = line.GetEndPoint((int)endType);
            XYZ outwards = (endPoint - fixedPoint).Normalize();
            double? nearest = null, farthest = null;
            var joined = new List<KeyValuePair<Wall, WallEndType>>();
            foreach (WallsToConnectJoin join in joins)
            {
                bool first = join.Wall0Id == wall.Id.IntegerValue;
                Wall other = WallUtilities.GetWall(new ElementId(first ? join.Wall1Id : join.Wall0Id), Doc);
                WallEndType otherEnd = first ? join.Wall1End : join.Wall0End;
                Plane side, facing;
                WallUtilities.GetWallSideFacesPlanes(other, out side, out facing);
                if (side == null || System.Math.Abs(side.Normal.DotProduct(outwards)) < 1e-9)
                    continue;
                // Distances along the wall's line from its other end to the two faces of the joined wall.
                foreach (Plane plane in new[] { side, facing })
                {
                    double distance = (plane.Origin - fixedPoint).DotProduct(plane.Normal) / outwards.DotProduct(plane.Normal);
                    nearest = nearest == null ? distance : System.Math.Min(nearest.Value, distance);
                    farthest = farthest == null ? distance : System.Math.Max(farthest.Value, distance);
                }
                joined.Add(new KeyValuePair<Wall, WallEndType>(other, otherEnd == WallEndType.Invalid ? WallEndType.Midlle : otherEnd));
            }
            if (joined.Count == 0)
                return;

            bool shorten = shorteningType == WallShorteningType.ShorthenOneEnd;
            double length = shorten ? nearest.Value - gapDistanceInFeet : farthest.Value;
            if (length <= 0)
                return;

            WallUtilities.DisallowWallJoinAtEnd(wall, endType);
            if (disallowJoiningWallEnds)
            {
                foreach (var pair in joined)
                    WallUtilities.DisallowWallJoinAtEnd(pair.Key, pair.Value);
            }
            XYZ newPoint = fixedPoint + outwards * length;
            LocationUtils.GetLocationCurve(wall).Curve = endType == WallEndType.Start ? LineUtils.NewLineBound(newPoint, fixedPoint) : LineUtils.NewLineBound(fixedPoint, newPoint);

            if (!saveInformation)
                return;
            WallEnds we = WallJoinsPersistance.GetWallJoinInformation(wall) ?? new WallEnds(wall);
            var wei = new WallEndInformation(endPoint, endType, shorten, !shorten, gapDistanceInFeet);
            foreach (var pair in joined)
                wei.AddJoiningWall(new IdWallEndType(pair.Key.Id, pair.Value));
            we.AddWallEndInformation(wei);
            we.SetLocationCurve(LocationUtils.GetLocationCurveCurve(wall));
            WallJoinsPersistance.SetWallJoinInformation(wall, we);

            // A wall that this end stops at in its middle keeps it, so that a change of its gap reaches this end.
            foreach (var pair in joined)
            {
                if (pair.Value != WallEndType.Midlle)
                    continue;
                WallEnds otherEnds = WallJoinsPersistance.GetWallJoinInformation(pair.Key) ?? new WallEnds(pair.Key);
                if (otherEnds.wallEnds == null || !otherEnds.wallEnds.ContainsKey(WallEndType.Midlle))
                    otherEnds.AddWallEndInformation(new WallEndInformation(null, WallEndType.Midlle, false, false));
                WallEndInformation middle = otherEnds.wallEnds[WallEndType.Midlle];
                if (middle.JoinsTo == null || !middle.JoinsTo.Exists(j => j.IdInt == wall.Id.IntegerValue && j.EndType == endType))
                    middle.AddJoiningWall(new IdWallEndType(wall.Id, endType));
                WallJoinsPersistance.SetWallJoinInformation(pair.Key, otherEnds);
            }
        }
    }
}
