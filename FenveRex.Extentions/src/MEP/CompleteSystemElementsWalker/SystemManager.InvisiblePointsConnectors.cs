/*
 * Builds branches of an MEP system tree in which the connectors along a straight pipe or duct are
 * represented by invisible-point nodes, and chooses which end connector of such a curve a walk
 * should start from. CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection finds
 * connectors lying between a start point and an end connector, sorts them by distance from the
 * start and groups coincident ones under order numbers 1, 2, 3.
 * RemoveOrderItemIfItIsJustOneConnectorSameAsStartPoint can drop a leading group.
 * BuildTreeWithInvisible turns the first group into an invisible point whose children come from
 * the recursive BuildSystemTreeWithInvisiblePoints, and AddFictionalChilds chains the remaining
 * groups below it. The visited and elements lists are passed unchanged into every recursive call,
 * so all branches share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using FenveRex.UnitUtilities;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.MEP.SystemElementsWalker;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// remove pair in dictionary when is not direct connection but for example T duct fitting
        /// </summary>
        private Dictionary<int, List<XYZ>> RemoveOrderItemIfItIsJustOneConnectorSameAsStartPoint(XYZ originToOmmit, Dictionary<int, List<XYZ>> orderedConnectors)
        {
            // Every branch assigns a value, so the result is either the same dictionary instance
            // that was passed in (null included) or a new re-keyed copy.
            Dictionary<int, List<XYZ>> validOrderedConnectors = null;

            if (orderedConnectors != null)
            {
                // With zero or one group nothing is removed, even if that single group is just the
                // start point.
                if (orderedConnectors.Count > 1)
                {
                    var firstConnectorOrigin = orderedConnectors.ElementAt(0);
                    if (firstConnectorOrigin.Value != null)
                    {
                        // Only a group holding exactly one origin can be dropped; a group of
                        // several coincident origins is kept even if one of them is the start
                        // point.
                        if (firstConnectorOrigin.Value.Count == 1)
                        {
                            // 0.0001 is the coincidence tolerance used for every position
                            // comparison in this file.
                            if (firstConnectorOrigin.Value[0].DistanceTo(originToOmmit) < 0.0001)
                            {
                                //vynechanie aktualneho ktora by isla z pociatku ak by bol T napr. duct fitting
                                validOrderedConnectors = new Dictionary<int, List<XYZ>>();
                                // Example: {1:[start], 2:[a,b], 3:[c]} becomes {1:[a,b], 2:[c]}.
                                // Decrementing keys keeps them consecutive only if the input keys
                                // were 1..n in enumeration order, as
                                // CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection
                                // produces them.
                                for (int i = 1; i < orderedConnectors.Count; i++)
                                {
                                    validOrderedConnectors.Add(orderedConnectors.ElementAt(i).Key - 1, orderedConnectors.ElementAt(i).Value);
                                }
                            }
                            else
                            {
                                validOrderedConnectors = orderedConnectors; //iba pokracovanie v stromovej strukture a kruzeni systemom
                            }
                        }
                        else
                        {
                            validOrderedConnectors = orderedConnectors; //iba pokracovanie v stromovej strukture a kruzeni systemom
                        }
                    }
                    else
                    {
                        validOrderedConnectors = orderedConnectors; //iba pokracovanie v stromovej strukture a kruzeni systemom
                    }
                }
                else
                {
                    validOrderedConnectors = orderedConnectors;
                }
            }
            else
            {
                validOrderedConnectors = orderedConnectors;
            }

            return validOrderedConnectors;
        }

        /// <summary>
        /// Precondition: orderedConnectors must be non-null and non-empty, because ElementAt(0)
        /// below throws otherwise and nothing here catches it. te is only read for its element's
        /// location curve. Returns the invisible point for the first group, or null when that
        /// group's origin list is null.
        /// </summary>
        private SystemTreeElement BuildTreeWithInvisible(bool stopOnFirstRange, ref bool rangeFound, Dictionary<int,List<XYZ>> orderedConnectors,ConnectorManager cm, ref SystemTreeElement te, List<ElementId> visited, List<SystemTreeElement> elements, List<XYZ> originsToOmit, ref SystemTreeElement lastInvisiblePoint, bool checkSystemClasification, TreeWalkDirection d = null)
        {
            SystemTreeElement invisiblePoint = null;

            

                KeyValuePair<int, List<XYZ>> firstConnector = orderedConnectors.ElementAt(0);
                // Reset so the caller sees null when there is only one group; only
                // AddFictionalChilds sets it, to the last invisible point in the chain.
                lastInvisiblePoint = null;

                if (firstConnector.Value != null)
                {
                    invisiblePoint = new SystemTreeElement();
                    invisiblePoint.InvisiblePoint = true;
                    invisiblePoint.invisiblePointId = Guid.NewGuid();
                    invisiblePoint.directConnectionToPipe = true;
                    // The order number comes from the dictionary key here, while
                    // AddFictionalChilds uses index + 1; the two agree when keys run 1..n.
                    invisiblePoint.orderNumber = firstConnector.Key;

                    foreach (XYZ origin in firstConnector.Value)
                    {
                        // The range check is repeated at each loop level because rangeFound is
                        // passed by ref and can be set inside the recursive call, which must stop
                        // further children from being built.
                        if (stopOnFirstRange == false || (stopOnFirstRange == true && rangeFound == false))
                        {
                            foreach (Connector c in cm.Connectors)
                            {
                                if (stopOnFirstRange == false || (stopOnFirstRange == true && rangeFound == false))
                                {
                                    // Connectors are matched back to stored origins by position,
                                    // since the grouping dictionary keeps only XYZ points.
                                    if (origin.DistanceTo(c.Origin) < 0.0001)
                                    {
                                        // A connector sitting at any origin in originsToOmit is
                                        // skipped; continue moves to the next connector.
                                        if (originsToOmit != null)
                                        {
                                            bool pass = false;
                                            foreach (XYZ originToOmmit in originsToOmit)
                                            {
                                                if (c.Origin.DistanceTo(originToOmmit) < 0.0001)
                                                {
                                                    pass = true;
                                                    break;
                                                }
                                            }

                                            if (pass == true) // preskakovat casti ..
                                            {
                                                continue;
                                            }
                                        }

                                        // Exceptions from reading AllRefs or from the recursion
                                        // are swallowed per connector, so one failure loses only
                                        // that connector's remaining branches.
                                        try
                                        {
                                            if (c.AllRefs != null)
                                            {
                                                foreach (Connector cRef in c.AllRefs)
                                                {
                                                    // With a walk direction, only physical references
                                                    // whose Direction equals d.GetFlowIn() are followed;
                                                    // without one, every non-logical reference is
                                                    // followed.
                                                    if ((d == null) || (d != null && (cRef.ConnectorType != ConnectorType.Logical && cRef.Direction == d.GetFlowIn())))
                                                    {

                                                        if (cRef.ConnectorType != ConnectorType.Logical)
                                                        {
                                                            if (stopOnFirstRange == false || (stopOnFirstRange == true && rangeFound == false))
                                                            {
                                                                // Each reference gets a fresh node for its owner
                                                                // element, which is attached only if the recursive
                                                                // build returns true.
                                                                SystemTreeElement newChild = new SystemTreeElement(cRef.Owner);
                                                                SystemTreeElement lastInvPoint = null;

                                                                try
                                                                {
                                                                    // Recomputed for every reference, so the last
                                                                    // successful computation wins. If te's element has
                                                                    // no LocationCurve or its curve is not a Line, the
                                                                    // exception is swallowed and the location stays
                                                                    // unset.
                                                                    invisiblePoint.InvisiblePointLocation = ((te.Element.Location as LocationCurve).Curve as Line).GetPointProjectedPerpendicular(cRef.Origin);
                                                                }
                                                                catch
                                                                {

                                                                }

                                                                // The recursion gets its own lastInvPoint, which is
                                                                // discarded afterwards, and shares visited and
                                                                // elements with this call.
                                                                if (BuildSystemTreeWithInvisiblePoints(
                                                                    stopOnFirstRange
                                                                    , ref rangeFound
                                                                    , cRef
                                                                    , newChild
                                                                    , visited
                                                                    , elements
                                                                    , false
                                                                    , ref lastInvPoint
                                                                    , checkSystemClasification
                                                                    ,d
                                                                    ))
                                                                {
                                                                    invisiblePoint.AddChild(newChild);
                                                                }
                                                            }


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
                        }
                    }

                    // The node always exists at this point; the real guard is the children check,
                    // so reordering runs only when something was attached.
                    if (invisiblePoint != null)
                    {
                        if (invisiblePoint.Childs != null)
                        {
                            if (invisiblePoint.Childs.Count > 0)
                            {
                                ReorderChildForFittingsFirst(ref invisiblePoint);
                            }
                        }
                    }

                    // Groups after the first are chained starting at index 1 and recurse once per
                    // group. With one group the chain is skipped and lastInvisiblePoint stays
                    // null.
                    if (orderedConnectors.Count > 1)
                    {
                        AddFictionalChilds(te, ref invisiblePoint, 1, orderedConnectors, cm, visited, elements, ref lastInvisiblePoint, checkSystemClasification,d);
                    }

                }
          

            return invisiblePoint;
        }

        /// <summary>
        /// Recursive, one level per group from startIndex on. Each level adds a copy of te's
        /// element under the current invisible point, hangs a new invisible point for group
        /// startIndex under that copy, and recurses. Example with three groups: IP1 → te → IP2 → te
        /// → IP3, leaving lastInvisiblePoint = IP3. Any exception ends the chain at the level where
        /// it occurred.
        /// </summary>
        private void AddFictionalChilds(SystemTreeElement te, ref SystemTreeElement invisiblePoint, int startIndex, Dictionary<int,List<XYZ>> orderedOrigins, ConnectorManager cm
            , List<ElementId> visited, List<SystemTreeElement> elements, ref SystemTreeElement lastInvisiblePoint, bool checkSystemClasification, TreeWalkDirection d = null)
        {
            try
            {
                
                if (startIndex < orderedOrigins.Count)
                {
                    // The repeated curve element separates consecutive tap positions along the
                    // same curve in the tree.
                    SystemTreeElement newSTE = new SystemTreeElement(te.Element);
                    invisiblePoint.AddChild(newSTE);

                    SystemTreeElement newInvisiblePoint = new SystemTreeElement();
                    newInvisiblePoint.directConnectionToPipe = true;
                    newInvisiblePoint.invisiblePointId = Guid.NewGuid();
                    // Order number is index-based: group at index 1 becomes order 2, matching the
                    // keys only when they are consecutive from 1.
                    newInvisiblePoint.orderNumber = startIndex + 1;
                    newInvisiblePoint.InvisiblePoint = true;
                    KeyValuePair<int, List<XYZ>> origin = orderedOrigins.ElementAt(startIndex);
                    if (origin.Value != null)
                    {
                        foreach (XYZ point in origin.Value)
                        {
                            foreach (Connector c in cm.Connectors)
                            {
                                if (point.DistanceTo(c.Origin) < 0.0001)
                                {
                                    try
                                    {
                                        if (c.AllRefs != null)
                                        {
                                            foreach (Connector cRef in c.AllRefs)
                                            {
                                                // Unlike BuildTreeWithInvisible, this loop applies
                                                // no flow-direction filter, no originsToOmit check
                                                // and no stop-on-first-range check.
                                                if (cRef.ConnectorType != ConnectorType.Logical)
                                                {
                                                    SystemTreeElement newChild = new SystemTreeElement(cRef.Owner);
                                                    SystemTreeElement lastInvPoint = null;

                                                    try
                                                    {
                                                        // Same projection as in BuildTreeWithInvisible;
                                                        // failures leave the location unset.
                                                        newInvisiblePoint.InvisiblePointLocation = ((te.Element.Location as LocationCurve).Curve as Line).GetPointProjectedPerpendicular(cRef.Origin);
                                                    }
                                                    catch
                                                    {

                                                    }

                                                    // A fresh rangeFound per reference means range
                                                    // stopping is off for these branches and nothing is
                                                    // reported back to the caller's flag.
                                                    bool rangeFound = false;

                                                    // false disables stopping on the first range, so
                                                    // each reference is walked fully.
                                                    if (BuildSystemTreeWithInvisiblePoints(false, ref rangeFound, cRef, newChild, visited, elements, false, ref lastInvPoint, checkSystemClasification,d))
                                                    {
                                                        newInvisiblePoint.AddChild(newChild);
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
                    }

                    if (newInvisiblePoint != null)
                    {
                        if (newInvisiblePoint.Childs != null)
                        {
                            if (newInvisiblePoint.Childs.Count > 0)
                            {
                                // Reordering happens before the next curve copy is attached at the
                                // next recursion level, so the continuation of the chain always
                                // ends up after the fittings and other children.
                                ReorderChildForFittingsFirst(ref newInvisiblePoint);
                            }
                        }
                    }

                    startIndex = startIndex + 1;
                    // Overwritten at each level, so after the recursion unwinds it holds the
                    // deepest invisible point.
                    lastInvisiblePoint = newInvisiblePoint;
                    newSTE.AddChild(newInvisiblePoint);

                    // newInvisiblePoint becomes the parent for the next level; the recursion stops
                    // once startIndex reaches the group count.
                    AddFictionalChilds(te, ref newInvisiblePoint, startIndex, orderedOrigins, cm, visited, elements, ref lastInvisiblePoint, checkSystemClasification,d);
                }
            }
            catch
            {
            }
        }







        /// <summary>
        /// Pairs an element id with a section drop value.
        /// </summary>
        class GetSectionResult
        {
            public ElementId lastId;
            public double sectionDrop;
            public GetSectionResult(ElementId lastId, double sectionDrop)
            {
                this.lastId = lastId;
                this.sectionDrop = sectionDrop;
            }
        }





        /// <summary>
        /// reorder childs so fittings will go to first if there are fittings and invisible points together below invisible point
        /// </summary>
        private void ReorderChildForFittingsFirst(ref SystemTreeElement invisiblePoint)
        {
            // Stable partition: children whose category is OST_PipeFitting come first, all others
            // after, each keeping its original relative order. Example [pipe, fittingA, point,
            // fittingB] becomes [fittingA, fittingB, pipe, point]. Only the pipe-fitting category
            // is moved forward.
            try
            {
                List<SystemTreeElement> sTEFittings = new List<SystemTreeElement>();
                List<SystemTreeElement> others = new List<SystemTreeElement>();
                List<int> ommited = new List<int>();

                // The inner for loop classifies every index in one pass, so the while loop ends
                // after a single iteration; the ommited list prevents an index from being added
                // twice.
                while (sTEFittings.Count + others.Count != invisiblePoint.Childs.Count)
                {
                    for (int a = 0; a < invisiblePoint.Childs.Count; a++)
                    {
                        if (!ommited.Contains(a))
                        {
                            // If a child's Element or Category is null, or Childs is null, the
                            // exception is caught and Childs is left unchanged, because the
                            // reassignment below is never reached.
                            if (invisiblePoint.Childs[a].Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                            {
                                sTEFittings.Add(invisiblePoint.Childs[a]);
                            }
                            else
                            {
                                others.Add(invisiblePoint.Childs[a]);
                            }
                            ommited.Add(a);
                        }
                    }
                }

                // Childs is replaced with a new list instead of being cleared, so any other
                // reference to the old list keeps the old order.
                invisiblePoint.Childs = new List<SystemTreeElement>();
                invisiblePoint.Childs.AddRange(sTEFittings);
                invisiblePoint.Childs.AddRange(others);
            }
            catch
            {
            }
        }

        /// <summary>
        /// building giagonal
        /// </summary>
        private Dictionary<int, List<XYZ>> CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(XYZ startPoint, ConnectorManager cm, Line lineFromStartToEndConnector, Curve locMepCurve, XYZ direction, ref Dictionary<XYZ, Connector> connectorsToOmmitInFirst, TreeWalkDirection d = null)
        {
            // Stays null when no connector qualifies, which callers test for.
            Dictionary<int, List<XYZ>> connectorOriginGorup = null;

            List<Connector> firstConnectors = new List<Connector>();
            foreach (Connector conn in cm.Connectors)
            {
                // With a walk direction, only non-logical HVAC or piping connectors whose
                // Direction equals d.GetFlowOut() are considered; without one, every connector is.
                if ((d == null) || (d != null && (conn.ConnectorType != ConnectorType.Logical && (conn.Domain == Domain.DomainHvac || conn.Domain == Domain.DomainPiping) && conn.Direction == d.GetFlowOut())))
                {

                    XYZ connLocation = (locMepCurve as Line).GetPointProjectedPerpendicular(conn.Origin);
                    // A connector qualifies when its projection is not at the start point, not at
                    // either end of the curve, and lies on the segment from the start to the
                    // chosen end connector.
                    if (connLocation != null
                        && startPoint.DistanceTo(connLocation) > 0.0001
                        && (connLocation.DistanceTo(locMepCurve.GetEndPoint(0)) > 0.0001 && connLocation.DistanceTo(locMepCurve.GetEndPoint(1)) > 0.0001)
                        && lineFromStartToEndConnector.IsOnCurve(connLocation))
                    {
                        firstConnectors.Add(conn);
                    }
                    else
                    {
                        // Non-qualifying connectors are recorded by origin; a duplicate key makes
                        // Add throw, which is ignored so the earlier entry is kept.
                        if (connectorsToOmmitInFirst != null)
                        {
                            try
                            {
                                connectorsToOmmitInFirst.Add(conn.Origin, conn);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }

            if (firstConnectors != null)
            {
                if (firstConnectors.Count > 0)
                {
                    connectorOriginGorup = new Dictionary<int, List<XYZ>>();

                    // Distances are measured from the start to each projected position, keyed by
                    // the connector's own origin; a duplicate origin here would throw uncaught.
                    Dictionary<XYZ, double> distances = new Dictionary<XYZ, double>();
                    foreach (Connector c in firstConnectors)
                    {
                        XYZ location = (locMepCurve as Line).GetPointProjectedPerpendicular(c.Origin);
                        distances.Add(c.Origin, location.DistanceTo(startPoint));
                    }

                    if (distances != null)
                    {
                        if (distances.Count > 0)
                        {
                            // OrderBy is stable, and the rebuilt dictionary is enumerated in
                            // ascending distance, which the grouping and the order numbers depend
                            // on.
                            distances = distances.OrderBy(p => p.Value).ToDictionary(p => p.Key, pp => pp.Value);

                            connectorOriginGorup = new Dictionary<int, List<XYZ>>();
                            List<XYZ> ommited = new List<XYZ>();
                            // Order numbers start at 1, which
                            // RemoveOrderItemIfItIsJustOneConnectorSameAsStartPoint and
                            // AddFictionalChilds rely on.
                            int orderNumber = 1;

                            // Each origin not yet grouped opens a group and pulls in every other
                            // ungrouped origin whose distance is within 0.0001 of the opener's
                            // distance (compared to the opener, not chained). Example: a=1.0,
                            // b=1.0, c=2.5 gives {1:[a,b], 2:[c]}.
                            foreach (KeyValuePair<XYZ, double> kv in distances)
                            {
                                if (CheckIfIsInserted(kv.Key, ommited) == false)
                                {
                                    List<XYZ> origins = new List<XYZ>();
                                    origins.Add(kv.Key);
                                    ommited.Add(kv.Key);

                                    foreach (KeyValuePair<XYZ, double> kv2 in distances)
                                    {
                                        if (CheckIfIsInserted(kv2.Key, origins) == false && CheckIfIsInserted(kv2.Key, ommited) == false)
                                        {
                                            if (Math.Abs(kv.Value - kv2.Value) < 0.0001)
                                            {
                                                origins.Add(kv2.Key);
                                                ommited.Add(kv2.Key);
                                            }
                                        }
                                    }

                                    connectorOriginGorup.Add(orderNumber, origins);

                                    orderNumber = orderNumber + 1;
                                }
                            }
                        }
                    }
                }
            }

            return connectorOriginGorup;
        }

        /// <summary>
        /// Picks the end connector of a straight curve to walk from. If an end projects onto
        /// startPoint, the choice is delegated to GetNearestConnectorToReferenceGlobalPoint.
        /// Otherwise the end lying in the same direction as the nearest connector is taken, and it
        /// is swapped for the opposite end when it is unconnected and no connected connector lies
        /// between it and the start.
        /// </summary>
        private void GetEndConnectorToGoFromByPointAndNearestTapConnector(Curve locCurve, ConnectorManager cm, ref Connector connectorToGoFrom, XYZ startPoint, Document document)
        {
            double nearest = double.MaxValue;
            Dictionary<XYZ, Connector> distanceTapPoints = new Dictionary<XYZ, Connector>();
            XYZ direction = null;

            bool foundEndPoint = false;

            foreach (Connector conn in cm.Connectors)
            {
                if (conn != null)
                {
                    // locCurve must be a Line for the projection.
                    XYZ connLocation = (locCurve as Line).GetPointProjectedPerpendicular(conn.Origin);
                    // Only connectors projecting onto a curve endpoint are end candidates; any
                    // connector can still update the nearest direction below.
                    if (connLocation.DistanceTo(locCurve.GetEndPoint(0)) < 0.0001 || connLocation.DistanceTo(locCurve.GetEndPoint(1)) < 0.0001)
                    {
                        if (connLocation.DistanceTo(startPoint) < 0.0001) //je to nenapojene, nema v systeme napojenie
                        {
                            foundEndPoint = true;
                            // null is passed as the initial nearest connector, so the helper
                            // chooses purely from the curve's end connectors.
                            connectorToGoFrom = GetNearestConnectorToReferenceGlobalPoint(conn.Owner, startPoint, null, _uiApp.ActiveUIDocument);
                            break;
                        }
                        else
                        {
                            // End candidates are keyed by the unit direction from the start; for a
                            // start strictly inside the curve the two ends give opposite keys.
                            distanceTapPoints.Add((connLocation - startPoint).Normalize(), conn);
                        }
                    }
                    // The nearest projected position over all connectors, taps included, fixes
                    // which side of the start the walk prefers.
                    if (startPoint.DistanceTo(connLocation) < nearest)
                    {
                        direction = (connLocation - startPoint).Normalize();
                        nearest = startPoint.DistanceTo(connLocation);
                    }
                }
            }

            if (foundEndPoint == false)
            {
                foreach (KeyValuePair<XYZ, Connector> xyzc in distanceTapPoints)
                {
                    // Picks the end whose direction from the start matches the side of the nearest
                    // connector.
                    if (xyzc.Key.IsAlmostEqualTo(direction))
                    {
                        connectorToGoFrom = xyzc.Value;

                        bool foundForsedEndPoint = true;

                        try
                        {
                            // Only when that end is more than 0.04 from the start are the
                            // connectors between them examined; otherwise foundForsedEndPoint
                            // stays true.
                            if (startPoint.DistanceTo(connectorToGoFrom.Origin) > 0.04)
                            {
                                Line lineFromStartToEndConnector = LineUtils.NewLineBound(startPoint, connectorToGoFrom.Origin);
                                Dictionary<XYZ, Connector> connectorsToOmmitInFirst = new Dictionary<XYZ, Connector>();
                                // Groups the connectors lying strictly between the start and the
                                // chosen end, in order of distance.
                                Dictionary<int, List<XYZ>> orderedConnectors = CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(startPoint, cm, lineFromStartToEndConnector, locCurve, (connectorToGoFrom.Origin - startPoint).Normalize(), ref connectorsToOmmitInFirst);

                                if (orderedConnectors != null)
                                {
                                    if (orderedConnectors.Count > 0)
                                    {
                                        foreach(KeyValuePair<int,List<XYZ>> kv in orderedConnectors)
                                        {
                                            if (kv.Value != null)
                                            {
                                                foreach (XYZ origin in kv.Value)
                                                {
                                                    foreach (Connector c in cm.Connectors)
                                                    {
                                                        if (origin.DistanceTo(c.Origin) < 0.0001)
                                                        {
                                                            // Any connected connector found between them sets
                                                            // the flag false, so the chosen end is kept.
                                                            if (c.IsConnected) //zakladne nenapajene systemy break;
                                                            {
                                                                foundForsedEndPoint = false; //zakladne nenapajene systemy walking out
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                        // The chosen end is kept if it is itself connected or a connected
                        // connector lies before it; errors in the check above leave the flag true.
                        if (connectorToGoFrom.IsConnected || foundForsedEndPoint == false) //zakladne nenapajene systemy break;
                        {
                            break;
                        }
                        // Example: the nearest connector lies toward an unconnected end A with
                        // nothing connected in between, so the direction is reversed and end B is
                        // taken.
                        direction = -direction;

                        foreach (KeyValuePair<XYZ, Connector> xyzcc in distanceTapPoints)
                        {
                            if (xyzcc.Key.IsAlmostEqualTo(direction))
                            {
                                connectorToGoFrom = xyzcc.Value;
                            }
                        }
                        // Only the first end matching the direction is processed, whatever the
                        // outcome.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses among an MEPCurve's end connectors, starting from the one nearest
        /// referencePoint. For any other element the passed nearestConnector is returned unchanged,
        /// and any exception returns null.
        /// </summary>
        public static Connector GetNearestConnectorToReferenceGlobalPoint(Element eSystem, XYZ referencePoint, Connector nearestConnector, UIDocument uiDocument)
        {
            if (eSystem is MEPCurve)
            {
                try
                {
                    MEPCurve mepEle = eSystem as MEPCurve;
                    Curve locCurve = null;
                    if (mepEle.Location != null)
                        locCurve = (mepEle.Location as LocationCurve).Curve as Curve;
                    ConnectorManager cm = mepEle.ConnectorManager;
                    double nearest = double.MaxValue;
                    if (cm != null)
                    {
                        Connector nearestConn = null;
                        foreach (Connector conn in cm.Connectors)
                        {
                            // End connectors are identified by their origin lying within 0.0001 of
                            // a curve endpoint.
                            if (conn.Origin.DistanceTo(locCurve.GetEndPoint(0)) < 0.0001 || conn.Origin.DistanceTo(locCurve.GetEndPoint(1)) < 0.0001)
                            {
                                double tdist = conn.Origin.DistanceTo(referencePoint);
                                if (tdist < nearest)
                                {
                                    // Strict less-than keeps the first of two equally distant
                                    // ends.
                                    nearest = tdist;
                                    nearestConn = conn;
                                }
                            }
                        }

                        if (nearestConn != null)
                        {
                            //ked konektor tapu je posledny alebo nema AllRefs, je to koniec
                            if (nearestConn.AllRefs == null
                                || (nearestConn.AllRefs != null && nearestConn.AllRefs.Size == 0)
                                || (nearestConn.AllRefs != null && nearestConn.AllRefs.Size == 1))
                            {
                                foreach (Connector conn in cm.Connectors)
                                {
                                    if (conn.Origin.DistanceTo(locCurve.GetEndPoint(0)) < 0.0001 || conn.Origin.DistanceTo(locCurve.GetEndPoint(1)) < 0.0001)
                                    {
                                        try
                                        {
                                            if (conn.AllRefs != null)
                                            {
                                                if (conn.AllRefs.Size > 1)
                                                {
                                                    nearestConnector = conn;
                                                    break;
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }

                                    }
                                }

                                // Also true when a non-null connector was passed in and no end has
                                // more than one reference; that passed connector is then returned.
                                if (nearestConnector != null)
                                {
                                    return nearestConnector;
                                }

                                // No end has more than one reference, so the nearest end is
                                // returned.
                                nearestConnector = nearestConn;
                                return nearestConnector;
                            }

                        }
                        if (nearestConn != null)
                        {
                            // With two or more references but not connected, the first connected
                            // end is preferred.
                            if (!nearestConn.IsConnected)
                            {
                                foreach (Connector conn in cm.Connectors)
                                {
                                    if (conn.Origin.DistanceTo(locCurve.GetEndPoint(0)) < 0.0001 || conn.Origin.DistanceTo(locCurve.GetEndPoint(1)) < 0.0001)
                                    {
                                        if (conn.IsConnected)
                                        {
                                            nearestConnector = conn;
                                            break;
                                        }
                                    }
                                }
                                // Falls back to the nearest end only when nothing was found and
                                // nothing was passed in; a non-null passed connector survives
                                // here.
                                if (nearestConnector == null)
                                {
                                    nearestConnector = nearestConn;
                                }
                            }
                            else
                            {
                                nearestConnector = nearestConn;
                            }
                        }
                        else
                        {
                            // No end connector matched, so null is returned even if a connector
                            // was passed in.
                            nearestConnector = nearestConn;
                        }
                    }
                }
                catch
                {
                    // Any failure, such as a missing location curve, returns null.
                    return null;
                }
            }
            // Reached for non-MEPCurve elements, a null ConnectorManager, or after the selection
            // above.
            return nearestConnector;
        }
    }
}
