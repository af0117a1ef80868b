/*
 * Walks Revit pipe connectors to classify how a run of range pipes ends, and computes balancing
 * pressure drops for a paired supply tree and return tree. The walk recurses through each
 * connector's AllRefs and shares a list of visited element ids. CheckConnector,
 * CheckFittingForConnection and CheckIfGoesOnlyToRange call one another and sort each pipe fitting
 * by how many connectors it has: one, two, or more. When a non-range pipe branches off, a
 * temporary subtree is built from it with the shared omit-list field set only around that call,
 * and the subtree is then searched for sprinklers. BuildBalancingTrees must run before any
 * balancing method, because it fills teSupply, teReturn, the leaf dictionaries and the element
 * lists that BalanceSystem and BalanceSystem2 read before writing the PressureDropB parameter
 * through Parameter.Set, which Revit only allows inside an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

using NordeMex.Geometry;
using NordeMex.MepUtils;
using NordeMex.ElementUtils;
using FenveRex.Extentions.MEP.SystemElementsWalker;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{

    public partial class SystemManager
    {
        #region Range Pipe Checks
        /// <summary>
        /// Moves to last domestic pipe and resolve if pipe is last domestic pipe.
        /// </summary>
        /// <param name="stop">Stop walking through System</param>
        /// <param name="first">First iteration</param>
        /// <param name="visited">Connectors ID's that are visited alredy</param>
        /// <param name="parentConnector">Current walking connectors</param>
        /// <param name="lastPipesConnectionStatus">How last domestic pipe ends </param>
        /// <param name="lastFitting">If last domestic pipe ends with fitting last fitting</param>
        /// <param name="lastConnector">Last domestic pipe connector</param>
        /// <param name="startPipe">Start of last domestic pipe</param>
        private void MoveToLastRangePipeInLeave(ref bool stop, bool first,
            List<ElementId> visited, Connector parentConnector,
            ref ConnectionStatus lastPipesConnectionStatus,
            ref Element lastFitting,
            ref Connector lastConnector, ref Element startPipe)
        {
            // When stop is already true the call does nothing, so once one branch has found the
            // end, later recursive calls return at once.
            if (stop == false)
            {
                // visited holds owner element ids, so each element is entered only once. This
                // keeps the recursion from cycling through pipe networks that loop back on
                // themselves.
                if (visited.Contains(parentConnector.Owner.Id))
                    return;

                Curve curve = null;
                ConnectorManager cm = null;

                // The element is marked before its connectors are examined, so a neighbor whose
                // AllRefs point back to this element will not re-enter it.
                visited.Add(parentConnector.Owner.Id);

                // Only a pipe or duct gets a curve, which turns on the endpoint filter below. For
                // a family instance the curve stays null. Any other owner type leaves cm null, so
                // the call ends after the element is marked visited.
                if ((parentConnector.Owner) is MEPCurve)
                {
                    MEPCurve pipeDuct = (MEPCurve)parentConnector.Owner;

                    cm = pipeDuct.ConnectorManager;

                    if (pipeDuct.Location != null && pipeDuct.Location is LocationCurve)
                    {
                        curve = ((pipeDuct.Location as LocationCurve).Curve);
                    }
                }
                else if ((parentConnector.Owner) is FamilyInstance)
                {
                    FamilyInstance familyInstance = (FamilyInstance)parentConnector.Owner;
                    cm = familyInstance.MEPModel.ConnectorManager;
                }

                if (cm != null)
                {

                    foreach (Connector c in cm.Connectors)
                    {
                        // On the first call only the connector that coincides with parentConnector
                        // (within 0.0001 feet, Revit's internal length unit) is followed, which
                        // fixes the direction in which the walk starts. Deeper calls follow every
                        // connector.
                        if (first && c.Origin.DistanceTo(parentConnector.Origin) > 0.0001)
                            continue;

                        if (curve != null)
                        {
                            // On a pipe or duct only the connectors at the curve's two endpoints
                            // (within 0.001) are followed. Connectors lying along the body of the
                            // curve are skipped.
                            if (c.Origin.DistanceTo(CurveUtils.GetEndPoint(curve, 0)) > 0.001
                                && c.Origin.DistanceTo(CurveUtils.GetEndPoint(curve, 1)) > 0.001)
                            {
                                continue;
                            }
                        }

                        try
                        {
                            // Only neighbors owned by a pipe or duct, or by a family instance, are
                            // considered. Other owners joined to c are ignored.
                            foreach (Connector cConnection in c.AllRefs)
                            {
                                if (((cConnection.Owner) != null && (cConnection.Owner) is MEPCurve)
                                    || ((cConnection.Owner) is FamilyInstance))
                                {

                                    // A neighbor that has already been walked, or a connector of
                                    // this same element, is never re-entered.
                                    if ((cConnection.Owner) == null || visited.Contains(cConnection.Owner.Id))
                                        continue;

                                    if ((cConnection.Owner) != null && cConnection.Owner.Id == parentConnector.Owner.Id)
                                        continue;

                                    // A non-range pipe ends this branch, so the walk continues
                                    // only along range pipes and family instances. Each range pipe
                                    // reached is stored in startPipe, so it ends up holding the
                                    // last range pipe entered.
                                    if ((cConnection.Owner) is MEPCurve && !IsRangePipe(cConnection.Owner))
                                        continue;
                                    if ((cConnection.Owner) is MEPCurve && IsRangePipe(cConnection.Owner))
                                    {
                                        startPipe = cConnection.Owner;
                                    }

                                    // When the neighbor is a pipe fitting, CheckConnector
                                    // classifies what lies beyond c. Four outcomes end the whole
                                    // walk. ConnectedToFittingWithRange falls through instead, and
                                    // the walk goes on through the fitting.
                                    if ((cConnection.Owner).Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                    {
                                        ConnectionStatus cc = ConnectionStatus.Empty;
                                        Element fi = null;
                                        // The check starts from Empty with a fresh fitting slot
                                        // and shares the same visited list, so elements it
                                        // inspects are also skipped by the walk.
                                        CheckConnector(c, ref cc, ref fi, visited);
                                        if (cc == ConnectionStatus.ConnectedToFittingWithDistribution ||
                                            cc == ConnectionStatus.Empty ||
                                            cc == ConnectionStatus.ConnectedToClosingFitting ||
                                            cc == ConnectionStatus.EndingFitting)
                                        {
                                            stop = true;

                                            // For distribution, the reported fitting is the one
                                            // CheckConnector found, and the reported connector is
                                            // this element's own connector c.
                                            if (cc == ConnectionStatus.ConnectedToFittingWithDistribution)
                                            {
                                                lastPipesConnectionStatus = cc;
                                                lastFitting = fi;
                                                lastConnector = c;
                                            }
                                            else if (cc == ConnectionStatus.Empty || cc
                                                    == ConnectionStatus.EndingFitting)
                                            {
                                                // For an open end or an ending fitting, the
                                                // neighbor's connector is reported. When the current
                                                // element is a pipe, it replaces the startPipe value
                                                // that may have been set from the neighbor above.
                                                lastPipesConnectionStatus = cc;
                                                if ((cConnection.Owner) != null && (cConnection.Owner) is FamilyInstance)
                                                    lastFitting = cConnection.Owner;

                                                if (curve != null)
                                                    startPipe = parentConnector.Owner;

                                                lastConnector = cConnection;

                                            }
                                            else if (cc == ConnectionStatus.ConnectedToClosingFitting)
                                            {
                                                // For a closing fitting only the status is recorded.
                                                // lastFitting and lastConnector keep whatever
                                                // earlier steps set.
                                                lastPipesConnectionStatus = cc;
                                            }

                                            return;
                                        }
                                    }
                                    // lastConnector is set before descending, so a walk that never
                                    // reaches a stopping fitting reports the last connector it
                                    // left from.
                                    lastConnector = c;
                                    MoveToLastRangePipeInLeave(ref stop, false, visited, cConnection, ref lastPipesConnectionStatus, ref lastFitting, ref lastConnector, ref startPipe);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Picks, among the connectors lying on either end of locCurve (within 0.0001), the one
        /// nearest to startPoint. For example, with ends (0,0,0) and (10,0,0) and a startPoint of
        /// (9,0,0), the connector at (10,0,0) wins at distance 1 against 9. The result is null when
        /// the set is empty or no connector lies on an end.
        /// </summary>
        Connector GetNearestEndConnectorToPoint(
            XYZ startPoint, Curve locCurve, ConnectorSet connectorSet)
        {
            double nearestDist = double.MaxValue;
            Connector result = null;
            foreach (Connector c in connectorSet)
            {
                if (!(c.Origin.DistanceTo(CurveUtils.GetEndPoint(locCurve, 0)) < 0.0001
                    || c.Origin.DistanceTo(CurveUtils.GetEndPoint(locCurve, 1)) < 0.0001))
                {
                    continue;
                }
                double dist = c.Origin.DistanceTo(startPoint);
                if (dist < nearestDist)
                {
                    nearestDist = dist;
                    result = c;
                }
            }
            return result;
        }

        /// <summary>
        ///     Check pipe connection status.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="connectionStatus"></param>
        /// <param name="startFitting"></param>
        /// <param name="visited"></param>
        /// <returns></returns>
        private void CheckConnector(Connector c, ref ConnectionStatus connectionStatus, ref Element startFitting, List<ElementId> visited)
        {
            // A null connector leaves connectionStatus and startFitting unchanged.
            if (c != null)
            {
                try
                {
                    // Only the first joined element, with a different owner, that is a pipe
                    // fitting is classified, and the loop breaks after it. One connector gives a
                    // closing fitting, two connectors mean looking through the fitting to its far
                    // side, and more than two means counting its branches. Neighbors that are not
                    // fittings leave the status as it came in.
                    if (c.IsConnected && (c.AllRefs) != null && (c.AllRefs).Size > 0)
                    {
                        foreach (Connector conn in c.AllRefs)
                        {
                            if ((conn.Owner) != null && conn.Owner.Id.IntegerValue != c.Owner.Id.IntegerValue)
                            {
                                if ((conn.Owner).Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                {
                                    FamilyInstance fi = (conn.Owner) as FamilyInstance;
                                    ConnectorManager CM = fi.MEPModel.ConnectorManager;

                                    if (CM.Connectors != null && CM.Connectors.Size == 1)
                                    {
                                        connectionStatus = ConnectionStatus.ConnectedToClosingFitting;
                                        break;
                                    }
                                    else if (CM.Connectors != null && CM.Connectors.Size == 2)
                                    {
                                        Element e = null;
                                        // c is passed as the parent, so CheckFittingForConnection
                                        // skips the fitting connector that coincides with c and
                                        // inspects the other one.
                                        CheckFittingForConnection(c, CM.Connectors, ref connectionStatus, ref e, visited);
                                        // The two-port fitting itself is reported when
                                        // distribution lies beyond it. Otherwise the element found
                                        // by the nested check is reported, which may still be
                                        // null.
                                        if (connectionStatus == ConnectionStatus.ConnectedToFittingWithDistribution)
                                        {
                                            startFitting = fi;
                                        }
                                        else
                                        {
                                            startFitting = e;
                                        }
                                        break;
                                    }
                                    else if (CM.Connectors != null && CM.Connectors.Size > 2)
                                    {
                                        CheckIfGoesOnlyToRange(c, CM.Connectors, ref connectionStatus, visited);
                                        startFitting = fi;
                                        break;
                                    }

                                }
                            }
                        }
                    }
                    // This runs after the loop. An unconnected connector, or a connected one with
                    // no refs, is reported as Empty whatever the loop did.
                    if (!c.IsConnected || c.AllRefs == null || (c.IsConnected && c.AllRefs.Size == 0))
                    {
                        connectionStatus = ConnectionStatus.Empty;
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Classifies what is attached to the fitting's connectors other than the one at
        /// parentConnector's origin. A sprinkler gives EndingFitting, a range pipe gives
        /// ConnectedToFittingWithRange, and a non-range pipe is resolved by building its subtree. A
        /// further pipe fitting is handled by connector count, recursing through chains of two-port
        /// fittings. Every outcome except the sprinkler returns at once.
        /// </summary>
        private void CheckFittingForConnection(
            Connector parentConnector, ConnectorSet connectorSet,
            ref ConnectionStatus connectionStatus, ref Element startFitting, List<ElementId> visited)
        {
            try
            {
                foreach (Connector c in connectorSet)
                {
                    // The connector at the same origin as parentConnector is the side joined to
                    // the element being checked from, so it is skipped.
                    if (c.Origin.DistanceTo(parentConnector.Origin) > 0.0001)
                    {
                        try
                        {
                            if (((c.AllRefs) != null && (c.AllRefs).Size > 0))
                            {
                                foreach (Connector c2 in c.AllRefs)
                                {
                                    // Refs back to the element being checked from are ignored.
                                    if ((c2.Owner) != null && parentConnector.Owner.Id != (c2.Owner).Id)
                                    {
                                        #region Fitting closing
                                        // A sprinkler does not return, so a later connector or ref
                                        // can still overwrite EndingFitting with another status.
                                        if ((c2.Owner).Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                                        {
                                            connectionStatus = ConnectionStatus.EndingFitting;
                                        }
                                        #endregion


                                        #region Range pipe
                                        else if (((c2.Owner) is MEPCurve) && IsRangePipe(c2.Owner))
                                        {
                                            connectionStatus = ConnectionStatus.ConnectedToFittingWithRange;
                                            return;
                                        }
                                        #endregion

                                        #region Domestic pipe
                                        else if (((c2.Owner) is MEPCurve) && !IsRangePipe(c2.Owner))
                                        {
                                            // The subtree is built outward from the non-range pipe
                                            // into fresh lists, and its branches hang under
                                            // firstElement's children.
                                            List<ElementId> visitedConnectorsIds = new List<ElementId>();
                                            List<SystemTreeElement> newElements = new List<SystemTreeElement>();
                                            SystemTreeElement firstElement = new SystemTreeElement(c2.Owner);
                                            SystemTreeElement firstFittingToAdd = null;

                                            //Ignore elements
                                            elementsToOmmitForRangePipeLeave = new List<int>
                                            {
                                                parentConnector.Owner.Id.IntegerValue,
                                                c2.Owner.Id.IntegerValue,
                                                c.Owner.Id.IntegerValue
                                            };

                                            // The omit list set just above holds the integer ids
                                            // of the element checked from, the pipe and this
                                            // fitting. It is a shared field, set only around the
                                            // build call. lastInUpDirection is passed by ref, and
                                            // when it comes back true the sprinkler search is
                                            // skipped and the branch counts as distribution.
                                            bool lastInUpDirection = false;

                                            //Get next fitting in this leave
                                            BuildSystemTreeWithInvisiblePoints(
                                                true, ref lastInUpDirection, c2, firstElement,
                                                visitedConnectorsIds, newElements, false,
                                                ref firstFittingToAdd, false, null);

                                            // Both shared fields are reset right after the build,
                                            // so later walks start without leftover ids.
                                            firstPipeWithTapsId = null;
                                            elementsToOmmitForRangePipeLeave = null;

                                            #region Sprinkler
                                            bool isSprinkler = false;

                                            if (!lastInUpDirection)
                                            {
                                                CheckForSprinkler(firstElement, ref isSprinkler);
                                            }

                                            // A sprinkler anywhere in the subtree makes this an
                                            // ending fitting. Otherwise the branch is further
                                            // distribution.
                                            if (!isSprinkler)
                                                connectionStatus = ConnectionStatus.ConnectedToFittingWithDistribution;
                                            else if (isSprinkler)
                                                connectionStatus = ConnectionStatus.EndingFitting;
                                            #endregion

                                            firstElement = null;
                                            return;

                                        }
                                        #endregion

                                        #region Range pipe with unequal properties
                                        else if ((c2.Owner).Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                        {
                                            // A fitting joined to a fitting is sorted by its
                                            // connector count again: one connector is closing, two
                                            // connectors recurse, and more than two are counted by
                                            // CheckIfGoesOnlyToRange.
                                            FamilyInstance fi = (c2.Owner) as FamilyInstance;
                                            ConnectorManager CM = fi.MEPModel.ConnectorManager;

                                            if (CM.Connectors != null && CM.Connectors.Size == 1)
                                            {
                                                connectionStatus = ConnectionStatus.ConnectedToClosingFitting;
                                                return;
                                            }
                                            else if (CM.Connectors != null && CM.Connectors.Size == 2)
                                            {
                                                Element e = null;
                                                // Recursing with c, whose origin matches the joined
                                                // side of the next fitting, makes the next call look
                                                // only past that fitting. For example, reducer to
                                                // reducer to range pipe ends as
                                                // ConnectedToFittingWithRange, and the innermost
                                                // element found is reported.
                                                CheckFittingForConnection(c, CM.Connectors, ref connectionStatus, ref e, visited);
                                                startFitting = e;
                                                return;
                                            }
                                            else if (CM.Connectors != null && CM.Connectors.Size > 2)
                                            {
                                                CheckIfGoesOnlyToRange(c, CM.Connectors, ref connectionStatus, visited);
                                                startFitting = fi;
                                                return;
                                            }

                                        }
                                        #endregion
                                    }
                                }
                            }
                        }

                        catch (Exception e)
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Depth-first search over Childs that sets sprinklerFound at the first element in the
        /// sprinkler category. The node passed in is not itself tested. Once the flag is true, no
        /// further recursion happens, and a flag that is already true on entry makes the call
        /// return at once.
        /// </summary>
        private void CheckForSprinkler(SystemTreeElement te, ref bool sprinklerFound)
        {
            try
            {

                if (sprinklerFound == false)
                {
                    if (te.Childs != null && te.Childs.Count > 0)
                    {
                        foreach (SystemTreeElement ste in te.Childs)
                        {
                            if (ste.Element != null && ste.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                            {
                                sprinklerFound = true;
                                break;
                            }
                            else
                            {
                                if (sprinklerFound == false)
                                {
                                    if (ste.Childs != null && ste.Childs.Count > 0)
                                    {
                                        CheckForSprinkler(ste, ref sprinklerFound);
                                    }
                                    else
                                    {
                                        continue;
                                    }

                                }
                                else
                                {
                                    continue;
                                }


                            }

                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch
            {

            }


        }

        /// <summary>
        /// Classifies a fitting with more than two connectors by counting what hangs off each
        /// connector other than the one at parentConnector. It counts range pipes, sprinkler ends
        /// and unconnected connectors, and notes whether any branch leads on to distribution. The
        /// result overwrites connectionStatus.
        /// </summary>
        private void CheckIfGoesOnlyToRange(
            Connector parentConnector, ConnectorSet connectorSet,
            ref ConnectionStatus connectionStatus, List<ElementId> visited)
        {
            try
            {
                bool nextDistribution = false;
                int emptyConnectors = 0;
                int closingFittings = 0;
                // Starts at 1 to count the range side that the check arrived from.
                int rangeCount = 1;

                foreach (Connector c in connectorSet)
                {
                    // Unconnected connectors are counted on every side, including the one at
                    // parentConnector.
                    if (!c.IsConnected)
                        emptyConnectors++;

                    if (c.Origin.DistanceTo(parentConnector.Origin) > 0.0001)
                    {
                        try
                        {
                            if ((c.AllRefs) != null && (c.AllRefs).Size > 0)
                            {
                                foreach (Connector c2 in c.AllRefs)
                                {
                                    if ((c2.Owner) != null)
                                    {
                                        #region Domestic pipe
                                        // For a non-range pipe branch, a subtree is built the same
                                        // way as in CheckFittingForConnection. nextDistribution is
                                        // passed by ref, and when it comes back true the branch is
                                        // distribution and scanning stops. Otherwise a sprinkler
                                        // in the subtree counts as a closing end, and a branch
                                        // without one adds to no count.
                                        if (parentConnector.Owner.Id != (c2.Owner).Id &&
                                            ((c2.Owner) is MEPCurve) && !IsRangePipe(c2.Owner))
                                        {

                                            List<ElementId> visitedConnectorsIds = new List<ElementId>();
                                            List<SystemTreeElement> newElements = new List<SystemTreeElement>();
                                            SystemTreeElement firstElement = new SystemTreeElement(c2.Owner);
                                            SystemTreeElement firstFittingToAdd = null;

                                            //Ignore elements
                                            elementsToOmmitForRangePipeLeave = new List<int>
                                            {
                                                parentConnector.Owner.Id.IntegerValue,
                                                c2.Owner.Id.IntegerValue,
                                                c.Owner.Id.IntegerValue
                                            };

                                            BuildSystemTreeWithInvisiblePoints(
                                                true, ref nextDistribution, c2, firstElement,
                                                visitedConnectorsIds, newElements, false,
                                                ref firstFittingToAdd, false, null);

                                            firstPipeWithTapsId = null;
                                            elementsToOmmitForRangePipeLeave = null;

                                            if (nextDistribution == true)
                                                break;

                                            #region Sprinkler
                                            bool sprinkler = false;
                                            CheckForSprinkler(firstElement, ref sprinkler);

                                            if (sprinkler)
                                                closingFittings++;

                                            firstElement = null;
                                            #endregion

                                        }
                                        #endregion

                                        #region Range pipe
                                        else if (parentConnector.Owner.Id != (c2.Owner).Id &&
                                            ((c2.Owner) is MEPCurve) && IsRangePipe(c2.Owner))
                                        {
                                            rangeCount++;
                                        }
                                        #endregion

                                        #region Sprinkler
                                        else if ((c2.Owner) != null && parentConnector.Owner.Id !=
                                            (c2.Owner).Id && (c2.Owner).Category.Id.IntegerValue ==
                                            (int)BuiltInCategory.OST_Sprinklers)
                                        {
                                            closingFittings++;
                                        }

                                        #endregion

                                        #region Range pipe with unequal properties
                                        else if ((c2.Owner) != null &&
                                            (c2.Owner).Category.Id.IntegerValue ==
                                            (int)BuiltInCategory.OST_PipeFitting)
                                        {

                                            // The neighbor fitting is added to visited once, then
                                            // looked through with c2 as the parent, so its side
                                            // joined to this fitting is skipped.
                                            if (visited != null && !visited.Contains((c2.Owner).Id))
                                                visited.Add((c2.Owner).Id);


                                            FamilyInstance fi = (c2.Owner) as FamilyInstance;
                                            ConnectorManager CM = fi.MEPModel.ConnectorManager;
                                            ConnectionStatus cs = ConnectionStatus.Empty;
                                            Element fittingOnEnd = null;
                                            CheckFittingForConnection(c2, CM.Connectors, ref cs, ref fittingOnEnd, visited);

                                            // The nested outcome is mapped onto the counters. A
                                            // closing fitting or an empty result adds nothing.
                                            if (cs == ConnectionStatus.EndingFitting)
                                                closingFittings++;
                                            else if (cs == ConnectionStatus.ConnectedToFittingWithRange)
                                                rangeCount++;
                                            else if (cs == ConnectionStatus.ConnectedToFittingWithDistribution)
                                                nextDistribution = true;

                                        }
                                        #endregion
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }

                    // Stops scanning the remaining connectors once any branch leads to
                    // distribution.
                    if (nextDistribution == true)
                        break;

                }

                // Distribution takes priority. Next, when all connectors but one are unconnected,
                // the result is Empty: for example, a tee with 3 connectors and 2 unconnected.
                // Next, when no range pipe beyond the incoming one was found and at least one
                // sprinkler end was, the result is EndingFitting. For example, a tee with an
                // incoming range pipe, a sprinkler and one open connector gives rangeCount 1 and
                // closingFittings 1. Everything else, such as a second range pipe raising
                // rangeCount to 2, is ConnectedToFittingWithRange.
                if (nextDistribution == true)
                    connectionStatus = ConnectionStatus.ConnectedToFittingWithDistribution;
                else if (emptyConnectors == connectorSet.Size - 1)
                    connectionStatus = ConnectionStatus.Empty;
                else if (emptyConnectors >= 0 && rangeCount == 1 && closingFittings > 0)
                {
                    connectionStatus = ConnectionStatus.EndingFitting;
                }
                else
                    connectionStatus = ConnectionStatus.ConnectedToFittingWithRange;
            }
            catch
            {
            }
        }
        #endregion


        /// <summary>
        /// Get balance tree for return direction
        /// </summary>
        /// <returns>Tree of SystemTreeElement</returns>
        public SystemTreeElement GetBalanceTreeReturn()
        {
            // Returns the return-direction root that BuildBalancingTrees assigns.
            return teReturn;
        }

        /// <summary>
        /// Get blance tree for supply direction
        /// </summary>
        /// <returns>Tree of SystemTreeElement</returns>
        public SystemTreeElement GetBalanceTreeSuply()
        {
            // Returns the supply-direction root that BuildBalancingTrees assigns.
            return teSupply;
        }

        /// <summary>
        /// Second version of BalanceSystem(). It uses only leaves to calculate pressure drop
        /// </summary>
        public void BalanceSystem2()
        {
            // Balancing works on supply and return leaf pairs that share an Id, then moves the
            // common part of each sibling group's extra drop up to the group's parent.
            List<SystemTreeElement> leavesSupplyList = new List<SystemTreeElement>();
            List<SystemTreeElement> leavesReturnList = new List<SystemTreeElement>();

            leavesSupplyList.AddRange(leavesSupply.Values);
            // Line drops are computed for each leaf list before the sums below read TotalLineDrop.
            SetLineDrop(leavesSupplyList, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));

            leavesReturnList.AddRange(leavesReturn.Values);
            SetLineDrop(leavesReturnList, new TreeWalkDirection(TreeWalkDirection.Direction.Return));

            double maxPressureDrop = 0;

            //Set max pressure drop
            foreach (SystemTreeElement ste in leavesSupply.Values)
            {
                SystemTreeElement supplyLeaf = ste;
                // Every supply leaf needs a return leaf with the same Id. The dictionary indexer
                // throws KeyNotFoundException when one is missing.
                SystemTreeElement returnLeaf = leavesReturn[supplyLeaf.Id];

                // A circuit's drop is the leaf's own drop plus its supply-line and return-line
                // drops. The largest of these, never less than 0, becomes the target for every
                // circuit.
                double pdSum = supplyLeaf.PressureDrop + supplyLeaf.TotalLineDrop + returnLeaf.TotalLineDrop;

                if (pdSum > maxPressureDrop)
                    maxPressureDrop = pdSum;
            }

            //Set pressure drop revit parameters
            foreach (SystemTreeElement ste in leavesSupply.Values)
            {
                SystemTreeElement supplyLeaf = ste;
                SystemTreeElement returnLeaf = leavesReturn[supplyLeaf.Id];

                Autodesk.Revit.DB.Parameter p1 = ParameterUtils.GetParameter(supplyLeaf.Element, SystemGlobalParameters.PressureDropB_ParameterName);
                Autodesk.Revit.DB.Parameter p2 = ParameterUtils.GetParameter(returnLeaf.Element, SystemGlobalParameters.PressureDropB_ParameterName);

                double pdSum = supplyLeaf.PressureDrop + supplyLeaf.TotalLineDrop + returnLeaf.TotalLineDrop;

                // Each circuit gets the extra drop that lifts it to the target, and both leaves of
                // the pair get the same value. For example, circuit sums of 12, 15 and 9 give a
                // maximum of 15 and extra drops of 3, 0 and 6.
                supplyLeaf.PressureDropB = maxPressureDrop - pdSum;
                returnLeaf.PressureDropB = maxPressureDrop - pdSum;

                supplyLeaf.Balanced = true;
                returnLeaf.Balanced = true;

                // Optimized is cleared here so that the sibling pass below can handle every pair.
                supplyLeaf.Optimized = false;
                returnLeaf.Optimized = false;

                // The parameters are written only when the supply leaf has the PressureDropB
                // parameter.
                if (p1 != null)
                {
                    p1.Set(maxPressureDrop - pdSum);
                    p2.Set(maxPressureDrop - pdSum);


                }
            }


            // Leaves are grouped by their parent's Id to form sibling sets. Each leaf needs a
            // non-null Parent.
            Dictionary<ElementId, List<SystemTreeElement>> supplyLeavesByParent = new Dictionary<ElementId, List<SystemTreeElement>>();

            foreach (SystemTreeElement ste in leavesSupply.Values)
            {
                SystemTreeElement parent = ste.Parent;

                if (!supplyLeavesByParent.ContainsKey(parent.Id))
                    supplyLeavesByParent.Add(parent.Id, new List<SystemTreeElement>());

                supplyLeavesByParent[parent.Id].Add(ste);
            }

            Dictionary<ElementId, List<SystemTreeElement>> returnLeavesByParent = new Dictionary<ElementId, List<SystemTreeElement>>();

            foreach (SystemTreeElement ste in leavesReturn.Values)
            {
                SystemTreeElement parent = ste.Parent;

                if (!returnLeavesByParent.ContainsKey(parent.Id))
                    returnLeavesByParent.Add(parent.Id, new List<SystemTreeElement>());

                returnLeavesByParent[parent.Id].Add(ste);
            }


            // For each pair not yet handled, the smaller sibling group is rebalanced, and ties go
            // to the return group. BalanceSet marks its members Optimized, so a pair with either
            // leaf already handled through its group is skipped.
            foreach (SystemTreeElement ste in leavesSupply.Values)
            {
                var supplySiblings = supplyLeavesByParent[ste.Parent.Id];
                SystemTreeElement returnLeaf = leavesReturn[ste.Id];
                var returnSiblings = returnLeavesByParent[returnLeaf.Parent.Id];

                if (!ste.Optimized && !returnLeaf.Optimized)
                {

                    if (supplySiblings.Count < returnSiblings.Count)
                    {
                        BalanceSet(supplySiblings);
                    }
                    else
                    {
                        BalanceSet(returnSiblings);
                    }
                }
            }
        }

        /// <summary>
        /// Subtracts the group's smallest PressureDropB from every member and gives that amount to
        /// the common parent of the first member. For example, values 4, 2 and 7 become 2, 0 and 5,
        /// and the parent gets 2. The set must be non-empty, and the new values are written to the
        /// Revit parameters.
        /// </summary>
        private void BalanceSet(List<SystemTreeElement> set)
        {
            double minPD = double.MaxValue;
            SystemTreeElement parent = set[0].Parent;

            foreach(var member in set)
            {
                if (member.PressureDropB < minPD)
                    minPD = member.PressureDropB;
            }

            foreach (var member in set)
            {
                Autodesk.Revit.DB.Parameter p1 = ParameterUtils.GetParameter(member.Element, SystemGlobalParameters.PressureDropB_ParameterName);

                member.PressureDropB = member.PressureDropB - minPD;
                p1.Set(member.PressureDropB);
                member.Optimized = true;
            }

            Autodesk.Revit.DB.Parameter p = ParameterUtils.GetParameter(parent.Element, SystemGlobalParameters.PressureDropB_ParameterName);

            parent.Balanced = true;
            parent.PressureDropB = minPD;
            p.Set(minPD);
        }

        /// <summary>
        /// Build balancing trees. It uses older version of BalanceSystem().
        /// </summary>
        /// <param name="eSupply">Supply Element</param>
        /// <param name="eReturn">Return Element</param>
        public void BuildBalancingTrees(Element eSupply, Element eReturn)
        {
            // All lists and leaf dictionaries are recreated, so each build replaces the results of
            // the previous one.
            elementsSupply = new List<SystemTreeElement>();
            elementsReturn = new List<SystemTreeElement>();

            leavesSupply = new Dictionary<ElementId, SystemTreeElement>();
            leavesReturn = new Dictionary<ElementId, SystemTreeElement>();

            // One visited list serves both walks. It is cleared between them so that the return
            // walk can pass through elements the supply walk already saw.
            List<ElementId> eids = new List<ElementId>();

            teSupply = new SystemTreeElement(eSupply);
            teReturn = new SystemTreeElement(eReturn);
            BuildTree(new TreeWalkDirection(TreeWalkDirection.Direction.Supply), teSupply, eids, elementsSupply, leavesSupply);
            eids.Clear();
            BuildTree(new TreeWalkDirection(TreeWalkDirection.Direction.Return), teReturn, eids, elementsReturn, leavesReturn);


            BuildBalancingTree(elementsSupply);
            BuildBalancingTree(elementsReturn);

            // Line drops are set only after both balancing trees are built.
            SetLineDropBalanced(elementsSupply, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));
            SetLineDropBalanced(elementsReturn, new TreeWalkDirection(TreeWalkDirection.Direction.Return));
        }

        /// <summary>
        /// Set line drop balance
        /// </summary>
        /// <param name="elements">SistemTreeElement list</param>
        /// <param name="direction">Direction of system</param>
        public void SetLineDropBalanced(List<SystemTreeElement> elements, TreeWalkDirection direction)
        {
            // Only elements carrying the PressureDropB parameter get a line drop. For each one, a
            // line is built from the element in the given direction, calculated, and its
            // TotalLineDrop is copied back onto the element.
            foreach(SystemTreeElement e in elements)
            {
                if(ParameterUtils.GetParameter(e.Element, SystemGlobalParameters.PressureDropB_ParameterName) != null)
                {
                    SystemTreeElement line = BuildLine(e.Element, direction);
                    if (direction.WalkDirection == TreeWalkDirection.Direction.Supply)
                    {
                        CalculateSupplyLine(line, true);
                    }
                    else
                    {
                        CalculateReturnLine(line, true);
                    }
                    e.TotalLineDrop = line.TotalLineDrop;
                }
            }
        }

        /// <summary>
        /// Complete balancing of two systems
        /// </summary>
        public void BalanceSystem()
        {
            // Passes over both trees repeat until one pass reports both balanced, stopping after
            // at most 10 passes. The non-short-circuit & makes the return tree get processed even
            // when the supply tree is not finished.
            bool balanceFinished = false;
            int wrongIterations = 0;

            while (!balanceFinished && wrongIterations < 10)
            {
                balanceFinished = BalanceSystem(teSupply, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));
                balanceFinished = balanceFinished & BalanceSystem(teReturn, new TreeWalkDirection(TreeWalkDirection.Direction.Return));

                wrongIterations += 1;
            }
        }

        /// <summary>
        /// Balance system of one tree
        /// </summary>
        /// <param name="tree">SystemTree Element</param>
        /// <param name="direction">Direction of system</param>
        /// <returns>True if system is balanced</returns>
        private bool BalanceSystem(SystemTreeElement tree, TreeWalkDirection direction)
        {
            // Children are handled before their parent. A child already marked Balanced ends the
            // call with true without looking at later children, and any child that is not finished
            // makes this call return false so the next pass retries it.
            bool finished = true;

            foreach (SystemTreeElement te in tree.Childs)
            {
                if (te.Balanced)
                    return true;
                else
                    finished = finished & BalanceSystem(te, direction);
            }

            if (!finished)
                return finished;

            // With zero or one child there is nothing to balance against, so the child is only
            // marked balanced, together with its matching leaves.
            if (tree.Childs.Count < 2)
            {
                foreach (SystemTreeElement te in tree.Childs)
                {
                    te.Balanced = true;
                    SetLeavesBalanced(te);
                }
                return true;
            }

            double maxPressureDrop = 0;
            ElementId lastId = null;


            // Each child's branch sum is its own drop, its line drop and the section drop from
            // GetSectionPressureDrop. All children's sections must report the same lastId, or the
            // call returns false and the node waits for a later pass.
            foreach (SystemTreeElement te in tree.Childs)
            {
                GetSectionResult gsr = GetSectionPressureDrop(te, direction);
                double sum = te.PressureDrop + te.TotalLineDrop + gsr.sectionDrop;

                if (lastId == null)
                    lastId = gsr.lastId;
                else if (lastId != gsr.lastId)
                    return false;

                if (sum > maxPressureDrop)
                    maxPressureDrop = sum;
            }

            // Each child gets the amount that brings its branch up to the largest sum. For
            // example, sums of 5 and 8 give 3 and 0. The value is written to the parameter and
            // stored on the child.
            foreach (SystemTreeElement te in tree.Childs)
            {
                GetSectionResult gsr = GetSectionPressureDrop(te, direction);
                double sum = te.PressureDrop + te.TotalLineDrop + gsr.sectionDrop;
                Autodesk.Revit.DB.Parameter p1 = ParameterUtils.GetParameter(te.Element, SystemGlobalParameters.PressureDropB_ParameterName);
                p1.Set(maxPressureDrop - sum);
                te.PressureDropB = maxPressureDrop - sum;
                te.Balanced = true;
                SetLeavesBalanced(te);

            }

            return true;
        }

        /// <summary>
        /// Set leaves that are balanced
        /// </summary>
        /// <param name="e">SystemTree Element</param>
        private void SetLeavesBalanced(SystemTreeElement e)
        {
            // Both dictionaries are checked because the same Id can be a leaf in the supply tree,
            // the return tree, or both.
            if (leavesSupply.ContainsKey(e.Id))
                leavesSupply[e.Id].Balanced = true;

            if (leavesReturn.ContainsKey(e.Id))
                leavesReturn[e.Id].Balanced = true;
        }
    }
}
