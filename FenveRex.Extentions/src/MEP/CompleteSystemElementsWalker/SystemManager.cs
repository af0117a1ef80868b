/*
 * Picks the connector from which to walk a piping system, starting at a selected range pipe, and
 * builds the resulting tree. The public builder projects the picked point onto the pipe's
 * centerline. It then asks GetConnectorToGoFromForRangePipe for a start connector, which may move
 * along connected range pipes to a fitting. The tree's root is either that fitting or an invisible
 * point on the connector, and BuildSystemTreeWithInvisiblePoints does the walk. When a start
 * fitting exists, trial walks count its other connections as range or distribution branches, and
 * those counts decide a sided or centered junction. The fields firstPipeWithTapsId and
 * elementsToOmmitForRangePipeLeave carry state into the walks and are set and cleared around each
 * one, so these calls must not run concurrently on one instance.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.Creation;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Plumbing;
using System.ComponentModel;
using FenveRex.Extentions.MEP;
using FenveRex.Extentions.Utilities;
using FenveRex.NetworkLicense;
using FenveRex.Extentions.MEP.SystemElementsWalker;
using FenveRex.Extentions.MEP.CompleteSystemElementsWalker;

using NordeMex.Geometry;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager

    {

        #region private fields
        
        
        private System.ComponentModel.CancelEventHandler cancelEventHandler;

        private SystemTreeElement teSupply;

        private SystemTreeElement teReturn;

        private List<SystemTreeElement> elementsSupply;

        private List<SystemTreeElement> elementsReturn;

        private Autodesk.Revit.UI.UIApplication _uiApp;

        private Autodesk.Revit.Creation.Application _appCreation;

        private Autodesk.Revit.ApplicationServices.Application _applicationServices;

        private Autodesk.Revit.UI.UIDocument _uidoc;
        
        /// <summary>
        /// Separate lookups of tree elements keyed by ElementId for the supply side and the return
        /// side.
        /// </summary>
        private Dictionary<ElementId, SystemTreeElement> leavesSupply;
        private Dictionary<ElementId, SystemTreeElement> leavesReturn;

        /// <summary>
        /// Holds the start fitting's id once one is found; it is set to null again after the main
        /// walk and after every trial walk in CountRangesAndDistributions.
        /// </summary>
        private ElementId firstPipeWithTapsId;

        /// <summary>
        /// Integer ids given to the trial walks in CountRangesAndDistributions: the starting range
        /// pipe, the branch pipe and the fitting. It is null during the main walk and after each
        /// trial walk.
        /// </summary>
        private List<int> elementsToOmmitForRangePipeLeave = null;
        #endregion

        /// <summary>
        /// Method returns system tree for range for order number connector
        /// </summary>
        /// <param name="eSystem">instance of range pipe</param>
        /// <param name="r">Instance of selected connector</param>
        /// <param name="junctionConnetion">centered/ per side junction</param>
        /// <param name="junctionWasSet">flag for junction type manually chosen</param>
        /// <param name="startPointP">start point</param>
        /// <returns></returns>
        public SystemTreeElement BuildLineTreeWithInvisiblePointsForRange(Element eSystem, Reference r, ref RangeConnectionType junctionConnetion,
                                                                          ref bool junctionWasSet, XYZ startPointP = null, TreeWalkDirection.Direction direction = TreeWalkDirection.Direction.Bidirectional)
        {
            SystemTreeElement baseElement = null;

            // This is a direct cast, and nothing in this method catches it, so an element that is
            // not an MEPCurve throws here.
            MEPCurve curve = (MEPCurve)eSystem;

            Curve line = null;

            ConnectorManager cMngr = curve.ConnectorManager;

            // Only a curve-based location gives a centerline; otherwise line stays null and the
            // method returns null without walking.
            if (curve.Location != null && curve.Location is LocationCurve)
            {
                line = (curve.Location as LocationCurve).Curve;
            }

            if (line != null && cMngr != null)
            {
                XYZ rPoint = null;

                // With no Reference, the optional startPointP has to supply the picked point
                // instead.
                if (r == null)
                {
                    rPoint = startPointP;
                }
                else
                {
                    rPoint = r.GlobalPoint;
                }

                // The picked point is moved onto the pipe axis so that the nearest-end search
                // measures from a point on the centerline.
                XYZ point = ProjectionUtils.GetPointProjectedPerpendicular(line as Line, rPoint);

                Element startFitting = null; // if is not null then this fitting should be used for going through the system

                Element startPipe = null; // if is not null then this pipe should be used for going through the system

                // This call may fill startFitting, startPipe or both. A null result, whether the
                // pipe was not recognized or the search failed, leaves baseElement null.
                Connector nearestConnector = GetConnectorToGoFromForRangePipe(line, point, cMngr.Connectors, ref startFitting, ref startPipe);

                if (nearestConnector != null)
                {
                    // This value is always replaced below, so the root ends up as either the start
                    // fitting or an invisible point.
                    baseElement = new SystemTreeElement(eSystem);

                    List<ElementId> connectedElementsIds = new List<ElementId>();

                    List<SystemTreeElement> leaves = new List<SystemTreeElement>();

                    SetSystemTypeEnumeration(eSystem);

                    if (startFitting != null)
                    {
                        baseElement = new SystemTreeElement(startFitting);
                    }
                    else
                    {
                        // With no fitting at the start, the root is a placeholder node with a
                        // fresh Guid, placed at the start connector's origin.
                        baseElement = new SystemTreeElement();
                        baseElement.InvisiblePoint = true;
                        baseElement.invisiblePointId = Guid.NewGuid();
                        baseElement.InvisiblePointLocation = nearestConnector.Origin;
                        baseElement.InvisiblePointPoints = new List<XYZ>() { nearestConnector.Origin };
                    }

                    SystemTreeElement secondElement = null;

                    // The walk's first real element is startPipe when the connector search moved
                    // to another range pipe, and otherwise the picked pipe itself.
                    if (startPipe == null)
                    {
                        secondElement = new SystemTreeElement(eSystem);
                    }
                    else
                    {
                        secondElement = new SystemTreeElement(startPipe);
                    }

                    SystemTreeElement firstFittingToAdd = null; // this is wrong in one circle case

                    bool routineTerminated = false;

                    if (startFitting != null)
                    {
                        firstPipeWithTapsId = startFitting.Id;
                    }

                    // set junction connection
                    if (startFitting != null)
                    {
                        connectedElementsIds.Add(startFitting.Id);

                        // rCount starts at 1 because CountRangesAndDistributions skips the fitting
                        // connector at the start connector's position, so the range pipe being
                        // walked from is never counted there.
                        int rCount = 1;
                        int dCount = 0;

                        DefineJunctionTypeForFitting(startFitting, nearestConnector, ref rCount, ref dCount);

                        // Example: a tee with one range side and two distribution branches gives
                        // rCount=1 and dCount=2, which is Sided. A range pipe ending in an elbow
                        // to one branch gives rCount=1 and dCount=1, which is also Sided.
                        if (rCount == 1 && (dCount == 0 || dCount == 1 || dCount == 2))
                        {
                            junctionConnetion = RangeConnectionType.Sided;
                        }
                        else
                        {
                            // && binds tighter than ||. A tee with range pipes on both sides and
                            // one branch gives rCount=2 and dCount=1, which is Centerd. A cross
                            // with two range pipes and two branches gives 2 and 2, also Centerd. A
                            // pair such as rCount=3 and dCount=1 matches neither test, so
                            // junctionConnetion keeps the caller's value while junctionWasSet
                            // still becomes true.
                            if (rCount == 2 && dCount == 1 || rCount > 1 && rCount == dCount)
                            {
                                junctionConnetion = RangeConnectionType.Centerd;
                            }
                        }

                        junctionWasSet = true; // rcount and dcount works perfect also for situation when connected more than two elements,  example, with two taps
                        // The chosen junction type is also stored on the root so that later code
                        // reading the tree can find it.
                        if (baseElement.SystemTreeElementAdditionalInfo == null)
                        {
                            baseElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                        }
                        baseElement.SystemTreeElementAdditionalInfo.RangeConnectionType = junctionConnetion;
                    }

                    // This is cleared so that the main walk runs without the exclusions that the
                    // trial walks used.
                    elementsToOmmitForRangePipeLeave = null;
                    // The main walk passes false as its first argument, where the trial walks pass
                    // true. If the walk returns false, the root gets no child but is still
                    // returned.
                    if (this.BuildSystemTreeWithInvisiblePoints(false, ref routineTerminated, nearestConnector, secondElement, connectedElementsIds,
                                                                leaves, false, ref firstFittingToAdd, false, null))
                    {
                        // A fitting reported by the walk becomes the root's child in place of the
                        // second element.
                        if (firstFittingToAdd != null)
                        {
                            baseElement.AddChild(firstFittingToAdd);
                        }
                        else
                        {
                            baseElement.AddChild(secondElement);
                        }
                    }
                    firstPipeWithTapsId = null;
                }
            }

            // Returns null when there is no centerline, no connector manager, or no start
            // connector.
            return baseElement;
        }

        /// <summary>
        /// Feeds the fitting's connectors to CountRangesAndDistributions. Any exception, for
        /// example a start element that is not a FamilyInstance or has no MEPModel, is swallowed
        /// and leaves the counts as passed in.
        /// </summary>
        private void DefineJunctionTypeForFitting(Element startFitting, Connector connectorToGoFrom, ref int rangeCount, ref int distributionCount)
        {
            try
            {
                FamilyInstance fitting = startFitting as FamilyInstance;
                ConnectorManager fCManager = fitting.MEPModel.ConnectorManager;

                if (fCManager != null)
                {
                    CountRangesAndDistributions(connectorToGoFrom, fCManager.Connectors, ref rangeCount, ref distributionCount);
                }
            }
            catch { }
        }

        /// <summary>
        /// Looks at every fitting connector that is not at the start connector's position and
        /// classifies each element connected to it. A range pipe other than the parent adds to
        /// rangeCount. Any other MEPCurve is explored with a trial walk and adds to
        /// distributionCount only if that walk reports termination.
        /// </summary>
        private void CountRangesAndDistributions(Connector parentConnector, ConnectorSet connectorSet, ref int rangeCount, ref int distributionCount)
        {
            try
            {
                int freeConnectorsCount = 0;

                foreach (Connector connector in connectorSet)
                {
                    if (!connector.IsConnected)
                    {
                        freeConnectorsCount++;
                    }

                    // The tolerance of 0.0001 treats a connector at the parent's origin as the one
                    // already being walked from, so it is skipped.
                    if (connector.Origin.DistanceTo(parentConnector.Origin) > 0.0001)
                    {
                        try
                        {
                            if (connector.AllRefs != null && connector.AllRefs.Size > 0)
                            {
                                foreach (Connector connectedTo in connector.AllRefs)
                                {
                                    // Candidate distribution branch: a pipe or duct that is not a
                                    // range pipe and is not the element being walked from.
                                    if(connectedTo.Owner != null && connectedTo.Owner.Id != parentConnector.Owner.Id && connectedTo.Owner is MEPCurve && !IsRangePipe(connectedTo.Owner))
                                    {
                                        List<ElementId> connectedElementsIds = new List<ElementId>();

                                        List<SystemTreeElement> leaves = new List<SystemTreeElement>();

                                        SystemTreeElement firstElement = new SystemTreeElement(connectedTo.Owner);

                                        SystemTreeElement firstFittingToAdd = null; // this is wrong in one circle case

                                        // The trial walk excludes the start range pipe, the branch
                                        // pipe itself and the fitting.
                                        elementsToOmmitForRangePipeLeave = new List<int>() { parentConnector.Owner.Id.IntegerValue, connectedTo.Owner.Id.IntegerValue, connector.Owner.Id.IntegerValue };   

                                        bool routineTerminated = false;

                                        // Only routineTerminated is used from this trial walk; the
                                        // tree and leaves it builds are discarded.
                                        this.BuildSystemTreeWithInvisiblePoints(true, ref routineTerminated, connectedTo, firstElement, connectedElementsIds,
                                                                                    leaves, false, ref firstFittingToAdd, false, null);
                                        // Both shared fields are reset straight after each trial
                                        // walk, so firstPipeWithTapsId is null for every later
                                        // walk, including the main walk in
                                        // BuildLineTreeWithInvisiblePointsForRange.
                                        firstPipeWithTapsId = null;
                                        elementsToOmmitForRangePipeLeave = null;
                                        // A branch counts as a distribution only when its trial
                                        // walk reports termination; otherwise it adds to neither
                                        // count.
                                        if (routineTerminated)
                                        {
                                            distributionCount++;
                                        }
                                    }
                                    else
                                    {
                                        // Another range pipe on the fitting, other than the one
                                        // being walked from, adds to rangeCount.
                                        if (connectedTo.Owner != null && connectedTo.Owner.Id != parentConnector.Owner.Id && connectedTo.Owner is MEPCurve && IsRangePipe(connectedTo.Owner))
                                        {
                                            rangeCount++;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Works out which end of the range pipe to start from. It checks the two end connectors
        /// directly, nearest end first. If that is inconclusive, it follows range pipes from each
        /// end with MoveToLastRangePipeInLeave and compares the statuses found. It returns null
        /// after a message for combinations it cannot use, and also returns null for unmatched
        /// combinations and on any exception.
        /// </summary>
        private Connector GetConnectorToGoFromForRangePipe(Curve locCurve, XYZ startPoint, ConnectorSet connectorSet, ref Element startFitting, ref Element startPipe)
        {
            Connector baseElement = null;

            try
            {
                List<Tuple<Connector, ConnectionStatus, Element>> statuses = new List<Tuple<Connector, ConnectionStatus, Element>>();

                // The nearest end goes first in the list, so it wins wherever both ends would
                // qualify.
                Connector nearestConnector = GetNearestEndConnectorToPoint(startPoint, locCurve, connectorSet);

                List<Connector> endConnectors = new List<Connector>();

                endConnectors.Add(nearestConnector); // add nearest connector as first in list

                foreach (Connector ce in connectorSet)
                {
                    // This keeps connectors away from the nearest one that sit on either curve
                    // end; taps along the pipe body are excluded. Example: on a pipe from 0 to 10
                    // with a tap at 4 and a click near 9, endConnectors holds the end at 10 and
                    // then the end at 0.
                    if (ce != null && ce.Origin.DistanceTo(nearestConnector.Origin) > 0.001)
                    {
                        if (ce.Origin.DistanceTo(CurveUtils.GetEndPoint(locCurve, 0)) < 0.0001 || ce.Origin.DistanceTo(CurveUtils.GetEndPoint(locCurve, 1)) < 0.0001)
                        {
                            endConnectors.Add(ce);
                        }
                    }
                }

                foreach (Connector c in endConnectors)
                {
                    ConnectionStatus status = ConnectionStatus.Empty;


                    Element connectedElement = null;

                    CheckConnector(c, ref status, ref connectedElement, new List<ElementId>());

                    // An end touching a fitting with distribution is used at once, checking the
                    // nearest end first.
                    if (status == ConnectionStatus.ConnectedToFittingWithDistribution)
                    {
                        startFitting = connectedElement;

                        return c;
                    }
                    else
                    {
                        statuses.Add(new Tuple<Connector, ConnectionStatus, Element>(c, status, connectedElement));
                    }
                }


                // check combination solely empty if any of connector is partly connected we should add this connector and element connected to it

                if ((statuses[0].Item2 == ConnectionStatus.Empty && statuses[1].Item2 == ConnectionStatus.Empty) ||
                    (statuses[0].Item2 == ConnectionStatus.EndingFitting && statuses[1].Item2 == ConnectionStatus.EndingFitting))
                {
                    // When both ends are empty, or both ends are ending fittings, no start can be
                    // chosen. The statuses[1] access also assumes two end connectors; with fewer,
                    // it throws and the outer catch returns null.
                    MessageBoxUtilities.ShowMessage("messageRangePipeNotRecognized", System.Windows.Forms.MessageBoxIcon.Information);

                    return null;
                }

                // With the far end empty and the near end on an ending fitting, the walk starts
                // from the empty end. startPipe is that connector's owner, and startFitting is
                // whatever CheckConnector reported.
                if (statuses[1].Item2 == ConnectionStatus.Empty && statuses[0].Item2 == ConnectionStatus.EndingFitting)
                {
                    startPipe = statuses[1].Item1.Owner;
                    startFitting = statuses[1].Item3;

                    // we should go for start fitting
                    if (startFitting == null && startPipe != null)
                    {
                        // With no fitting, this returns the first unconnected end connector of
                        // startPipe. If there is none, or the lookup throws, the recorded
                        // connector is returned below.
                        try
                        {
                            MEPCurve mEPCurve = (MEPCurve)startPipe;
                            ConnectorManager cMngr = mEPCurve.ConnectorManager;
                            var line = (mEPCurve.Location as LocationCurve).Curve;
                            foreach (Connector cs in cMngr.Connectors)
                            {
                                if (cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 0)) < 0.0001 || cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 1)) < 0.0001)
                                {
                                    if (!cs.IsConnected)
                                    {
                                        return cs;
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    return statuses[1].Item1;
                }

                // Mirror of the case above with the ends swapped: the near end is empty and the
                // far end has the ending fitting.
                if (statuses[0].Item2 == ConnectionStatus.Empty && statuses[1].Item2 == ConnectionStatus.EndingFitting)
                {
                    startPipe = statuses[0].Item1.Owner;
                    startFitting = statuses[0].Item3;

                    // we should go for start fitting
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve mEPCurve = (MEPCurve)startPipe;
                            ConnectorManager cMngr = mEPCurve.ConnectorManager;
                            var line = (mEPCurve.Location as LocationCurve).Curve;
                            foreach (Connector cs in cMngr.Connectors)
                            {
                                if (cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 0)) < 0.0001 || cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 1)) < 0.0001)
                                {
                                    if (!cs.IsConnected)
                                    {
                                        return cs;
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    return statuses[0].Item1;
                }

                // Second phase: each entry holds the status, connector, last range pipe and
                // fitting found by following range pipes from one end.
                List<Tuple<ConnectionStatus, Connector, Element, Element>> statusesForGoingThroughLeaves = new List<Tuple<ConnectionStatus, Connector, Element, Element>>();

                int endIndex = 0;

                // if it is other configuration we should go
                foreach (Tuple<Connector, ConnectionStatus, Element> t in statuses)
                {
                    ConnectionStatus newStatus = ConnectionStatus.Empty;

                    Element pParentElement = null;
                    Element lastRangePipeInLeave = null;

                    bool moved = false;

                    Connector connectorInformation = null;

                    List<ElementId> connectedElementsIds = new List<ElementId>();

                    // This follows connected range pipes from the end connector and reports
                    // whether it moved, the new status, the fitting reached, the connector there
                    // and the last range pipe.
                    MoveToLastRangePipeInLeave(ref moved, true, connectedElementsIds, t.Item1, ref newStatus, ref pParentElement,ref connectorInformation, ref lastRangePipeInLeave);

                    if (moved)
                    {
                        // If following the run reaches a fitting with distribution, that fitting
                        // becomes the start, and the nearest end is tried first.
                        if (newStatus == ConnectionStatus.ConnectedToFittingWithDistribution)
                        {
                            startPipe = lastRangePipeInLeave;
                            startFitting = pParentElement;

                            return connectorInformation; // ************ connector information *****
                        }
                    }

                    // If the walk did not move past the picked pipe, that pipe is taken as the
                    // last range pipe.
                    if (lastRangePipeInLeave == null)
                    {
                        lastRangePipeInLeave = t.Item1.Owner; // take starting range pipe
                    }

                    // An empty result with no connector falls back to the original end connector,
                    // so the Empty branches below always have a connector to return.
                    if (newStatus == ConnectionStatus.Empty && connectorInformation == null) // we should connect only independently on original connector status or new status
                    {
                        connectorInformation = t.Item1;
                    }

                    statusesForGoingThroughLeaves.Add(new Tuple<ConnectionStatus, Connector, Element, Element>(newStatus, connectorInformation, lastRangePipeInLeave, pParentElement));

                    endIndex++;
                }

                // One run ends free and the other at a closing fitting, so the walk starts from
                // the free end. The lookup below for a free end connector works the same way as in
                // the first phase.
                if (statusesForGoingThroughLeaves[0].Item1 == ConnectionStatus.Empty && statusesForGoingThroughLeaves[1].Item1 == ConnectionStatus.ConnectedToClosingFitting)
                {
                    startPipe = statusesForGoingThroughLeaves[0].Item3;
                    startFitting = statusesForGoingThroughLeaves[0].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve mEPCurve = (MEPCurve)startPipe;
                            ConnectorManager cMngr = mEPCurve.ConnectorManager;
                            var line = (mEPCurve.Location as LocationCurve).Curve;
                            foreach (Connector cs in cMngr.Connectors)
                            {
                                if (cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 0)) < 0.0001 || cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 1)) < 0.0001)
                                {
                                    if (!cs.IsConnected)
                                    {
                                        return cs;
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    return statusesForGoingThroughLeaves[0].Item2;
                }

                // Mirror of the previous case with the ends swapped.
                if (statusesForGoingThroughLeaves[1].Item1 == ConnectionStatus.Empty && statusesForGoingThroughLeaves[0].Item1 == ConnectionStatus.ConnectedToClosingFitting)
                {
                    startPipe = statusesForGoingThroughLeaves[1].Item3;
                    startFitting = statusesForGoingThroughLeaves[1].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve mEPCurve = (MEPCurve)startPipe;
                            ConnectorManager cMngr = mEPCurve.ConnectorManager;
                            var line = (mEPCurve.Location as LocationCurve).Curve;
                            foreach (Connector cs in cMngr.Connectors)
                            {
                                if (cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 0)) < 0.0001 || cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 1)) < 0.0001)
                                {
                                    if (!cs.IsConnected)
                                    {
                                        return cs;
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    return statusesForGoingThroughLeaves[1].Item2;
                }

                // ***************************** check for cases - empty and fitting with range or fitting with range and empty *****************************

                if (statusesForGoingThroughLeaves[0].Item1 == ConnectionStatus.Empty && statusesForGoingThroughLeaves[1].Item1 == ConnectionStatus.ConnectedToFittingWithRange)
                {
                    // One run ends free and the other reaches a fitting with range, so the walk
                    // starts from the free end.
                    startPipe = statusesForGoingThroughLeaves[0].Item3;
                    startFitting = statusesForGoingThroughLeaves[0].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve mEPCurve = (MEPCurve)startPipe;
                            ConnectorManager cMngr = mEPCurve.ConnectorManager;
                            var line = (mEPCurve.Location as LocationCurve).Curve;
                            foreach (Connector cs in cMngr.Connectors)
                            {
                                if (cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 0)) < 0.0001 || cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 1)) < 0.0001)
                                {
                                    if (!cs.IsConnected)
                                    {
                                        return cs;
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    return statusesForGoingThroughLeaves[0].Item2;
                }

                // Mirror of the previous case with the ends swapped.
                if (statusesForGoingThroughLeaves[1].Item1 == ConnectionStatus.Empty && statusesForGoingThroughLeaves[0].Item1 == ConnectionStatus.ConnectedToFittingWithRange)
                {
                    startPipe = statusesForGoingThroughLeaves[1].Item3;
                    startFitting = statusesForGoingThroughLeaves[1].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve mEPCurve = (MEPCurve)startPipe;
                            ConnectorManager cMngr = mEPCurve.ConnectorManager;
                            var line = (mEPCurve.Location as LocationCurve).Curve;
                            foreach (Connector cs in cMngr.Connectors)
                            {
                                if (cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 0)) < 0.0001 || cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 1)) < 0.0001)
                                {
                                    if (!cs.IsConnected)
                                    {
                                        return cs;
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    return statusesForGoingThroughLeaves[1].Item2;
                }

                // ********************** check for cases - empty and ending fitting ****************

                if (statusesForGoingThroughLeaves[0].Item1 == ConnectionStatus.Empty && statusesForGoingThroughLeaves[1].Item1 == ConnectionStatus.EndingFitting)
                {
                    // One run ends free and the other ends at an ending fitting, so the walk
                    // starts from the free end.
                    startPipe = statusesForGoingThroughLeaves[0].Item3;
                    startFitting = statusesForGoingThroughLeaves[0].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve mEPCurve = (MEPCurve)startPipe;
                            ConnectorManager cMngr = mEPCurve.ConnectorManager;
                            var line = (mEPCurve.Location as LocationCurve).Curve;
                            foreach (Connector cs in cMngr.Connectors)
                            {
                                if (cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 0)) < 0.0001 || cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 1)) < 0.0001)
                                {
                                    if (!cs.IsConnected)
                                    {
                                        return cs;
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    return statusesForGoingThroughLeaves[0].Item2;
                }

                // Mirror of the previous case with the ends swapped.
                if (statusesForGoingThroughLeaves[1].Item1 == ConnectionStatus.Empty && statusesForGoingThroughLeaves[0].Item1 == ConnectionStatus.EndingFitting)
                {
                    startPipe = statusesForGoingThroughLeaves[1].Item3;
                    startFitting = statusesForGoingThroughLeaves[1].Item4;
                    if (startFitting == null && startPipe != null)
                    {
                        try
                        {
                            MEPCurve mEPCurve = (MEPCurve)startPipe;
                            ConnectorManager cMngr = mEPCurve.ConnectorManager;
                            var line = (mEPCurve.Location as LocationCurve).Curve;
                            foreach (Connector cs in cMngr.Connectors)
                            {
                                if (cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 0)) < 0.0001 || cs.Origin.DistanceTo(CurveUtils.GetEndPoint(line, 1)) < 0.0001)
                                {
                                    if (!cs.IsConnected)
                                    {
                                        return cs;
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    return statusesForGoingThroughLeaves[1].Item2;
                }

                // check for some cases to say cant find
                if ((statusesForGoingThroughLeaves[0].Item1 == ConnectionStatus.Empty && statusesForGoingThroughLeaves[1].Item1 == ConnectionStatus.Empty)
                    || ((statusesForGoingThroughLeaves[0].Item1 == ConnectionStatus.ConnectedToClosingFitting && statusesForGoingThroughLeaves[1].Item1 == ConnectionStatus.ConnectedToClosingFitting)
                    || (statusesForGoingThroughLeaves[0].Item1 == ConnectionStatus.EndingFitting && statusesForGoingThroughLeaves[1].Item1 == ConnectionStatus.EndingFitting)))
                {
                    // Matching pairs of empty, closing or ending statuses cannot be resolved.
                    // Mixed pairs not handled above, such as a fitting with range at both ends,
                    // skip the message and fall through to return null.
                    MessageBoxUtilities.ShowMessage("messageRangePipeNotRecognized", System.Windows.Forms.MessageBoxIcon.Information);

                    return null;
                }
            }
            catch { }

            // baseElement is never assigned, so any path reaching this point, including a caught
            // exception, returns null.
            return baseElement;
        }
    }
}
