/*
 * Walks a Revit MEP network recursively from one connector, adding each element it reaches to a
 * flat list and building a tree of SystemTreeElement nodes. A visited list of element ids is
 * shared by every call, so no element is entered twice. A rangeFound flag passed by ref lets the
 * whole walk unwind once a range pipe is met. A pipe or duct with more than two connectors that is
 * entered away from its ends gets an invisible-point node, and the walk goes on from there toward
 * both curve ends; the taps on each half are grouped and ordered by
 * CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection and built by
 * BuildTreeWithInvisible. Any other element fans out through the references of its connectors, and
 * a non-null direction object filters those connectors by flow direction and system
 * classification.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using FenveRex.Extentions.MEP.SystemElementsWalker;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// Returns true when e is accepted and expanded, and false when it is rejected: a range was
        /// found, e was already visited, the classification parameter is missing or does not match,
        /// reading it threw, or e has no connector manager. Callers attach a child node only on
        /// true. invisiblePointT works as an out value: it is non-null only when a curve with taps
        /// is entered away from both of its ends.
        /// </summary>
        private bool BuildSystemTreeWithInvisiblePoints(bool stopOnFirstRange, ref bool rangeFound, Autodesk.Revit.DB.Connector connectorToGoFrom, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, bool firstConnector, ref SystemTreeElement invisiblePointT, bool checkSystemClasification, TreeWalkDirection d = null)
        {
            // Cleared first, so a caller that reads it after a rejected call sees null and
            // attaches the plain child node.
            invisiblePointT = null;

            // The range test runs before the visited test, so a range pipe sets the flag even when
            // it has been visited before.
            if (stopOnFirstRange)
            {
                if (e.Element != null)
                {
                    if (e.Element is MEPCurve && IsRangePipe(e.Element))
                    {
                        rangeFound = true;
                    }
                }
            }

            // rangeFound is shared by ref through the whole recursion, so once it is set every
            // later call, sibling branches included, stops here and returns false.
            if (rangeFound) { return false; }

            // Nodes without an Element skip this test and the classification test, but they are
            // still rejected below because no connector manager is found for them.
            if (e.Element != null)
                if (visited.Contains(e.Id)) { return false; }

            if (e.Element != null)
            {
                try
                {
                    // The element must carry the system classification parameter even when
                    // checkSystemClasification is false; a missing parameter or an exception while
                    // reading it rejects the element.
                    var p = NordeMex.ElementUtils.ParameterUtils.GetParameter(e.Element, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                    if (p == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (checkSystemClasification)
                        {
                            string value = p.AsString();
                            // The classification passes when it contains the direction text
                            // anywhere; a null or empty classification fails. If
                            // checkSystemClasification is set while d is null, GetDirection throws
                            // here and the catch rejects the element.
                            if (string.IsNullOrEmpty(value) || (!string.IsNullOrEmpty(value) && value.IndexOf(d.GetDirection()) < 0))
                            {
                                return false;
                            }
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }

            ConnectorManager m = null;

            if (e.Element != null)
            {
                // The id is recorded before any recursion, so cycles in the connected network end.
                // It is recorded even when the element is rejected a few lines later for having no
                // connector manager.
                visited.Add(e.Id);
                // Only MEP curves and family instances provide a connector manager here; any other
                // element kind leaves m null.
                if (e.Element is MEPCurve)
                {
                    var mc = e.Element as MEPCurve;
                    m = mc.ConnectorManager;
                }
                if (e.Element is FamilyInstance)
                {
                    var mc = e.Element as FamilyInstance;
                    m = mc.MEPModel.ConnectorManager;
                }
            }

            if (m == null)
            {
                return false;
            }


            if (d == null) //this is in order to avoid chnaging the elementConnectors on system flow direction change
            {

                // Connector directions are recorded only the first time an owner is seen, keyed by
                // the owner's integer id and then by the connector origin.
                if (!elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue))
                    if (m != null)
                    {
                        elementConnectors.Add(connectorToGoFrom.Owner.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());
                        // The entry connector is marked OUT, and every other connector of the same
                        // element farther than 0.001 from it is marked IN.
                        elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(connectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);

                        foreach (Connector c in m.Connectors)
                        {
                            // A distance of 0.001 in Revit internal length units treats connectors
                            // that share the entry point as the entry itself.
                            if (c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)
                            {
                                if (elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue))
                                {
                                    if (!elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].ContainsKey(c.Origin))
                                    {
                                        elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(c.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);
                                    }
                                }
                            }
                        }
                    }
            }

            if (e.Element != null)
            {
                try
                {
                    // The pressure drop is copied only when the parameter exists. Read failures
                    // are ignored and leave PressureDrop at its previous value.
                    var p = NordeMex.ElementUtils.ParameterUtils.GetParameter(e.Element, SystemGlobalParameters.PressureDrop_ParameterName);

                    if (p != null)
                    {
                        e.PressureDrop = p.AsDouble();
                    }
                }
                catch { }
            }

            // The element is added before its children are walked, so the flat list follows
            // pre-order visiting order.
            elements.Add(e);


            // Stays true unless the tapped-curve handling below takes over. While true, the
            // generic fan-out at the end follows the connectors.
            bool isbranchPipe = true;

            // Only curves with taps, meaning more than two connectors, get split handling, and
            // only when this is not the starting call. On the first call even a tapped pipe uses
            // the generic fan-out.
            if (!firstConnector && e.Element != null && e.Element is MEPCurve && m.Connectors.Size > 2)
            {
                //find connector projected onto curve
                MEPCurve mepCurve = (e.Element as MEPCurve);
                Curve originalCurve = null;

                if (mepCurve.Location != null && mepCurve.Location is LocationCurve)
                {
                    originalCurve = (mepCurve.Location as LocationCurve).Curve;
                }

                if (originalCurve != null)
                {
                    // The entry connector is projected onto the curve line. If the projection
                    // returns null, the raw connector origin is used instead.
                    XYZ connectorPoint = NordeMex.Geometry.ProjectionUtils.GetPointProjectedPerpendicular(originalCurve as Line, connectorToGoFrom.Origin);
                    if (connectorPoint == null) connectorPoint = connectorToGoFrom.Origin;
                    // The entry counts as mid-curve when its projection is more than 0.0001 from
                    // both ends. For a pipe from (0,0,0) to (10,0,0) entered by a tap at x=4, the
                    // projection (4,0,0) lies 4 and 6 from the ends, so the split branch runs; a
                    // projection at x=0 goes to the end-entry branch instead.
                    if (connectorPoint.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 0)) > 0.0001 && connectorPoint.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 1)) > 0.0001)
                    {
                        isbranchPipe = false;
                        //first reset the connector (because we are going left side)!
                        invisiblePointT = new SystemTreeElement();
                        invisiblePointT.invisiblePointId = Guid.NewGuid();
                        invisiblePointT.directConnectionToPipe = true;
                        invisiblePointT.InvisiblePoint = true;

                        //find cross connector
                        Connector crossConnector = null;
                        // A cross connector is another connector whose projection falls on the
                        // same point as the entry, within 0.0001. A candidate is skipped if any of
                        // its references belong to a visited element, which excludes the entry
                        // connector itself because it leads back to the element the walk came
                        // from. The first candidate that remains is used.
                        foreach (Connector c in m.Connectors)
                        {
                            if (d == null || (c.ConnectorType != ConnectorType.Reference && (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping) && c.Direction == d.GetFlowOut()))
                            {
                                XYZ originalCurveProjectedPoint = NordeMex.Geometry.ProjectionUtils.GetPointProjectedPerpendicular(originalCurve as Line, c.Origin);
                                if (originalCurveProjectedPoint != null && connectorPoint.DistanceTo(originalCurveProjectedPoint) < 0.0001)
                                {

                                    try
                                    {
                                        if (c.AllRefs != null && c.AllRefs.Size > 0)
                                        {
                                            bool crossConnectorFoundGoodForitter = false;
                                            foreach (Connector cc in c.AllRefs)
                                            {
                                                if (d == null || (cc.ConnectorType != ConnectorType.Reference && cc.Direction == d.GetFlowIn()))
                                                {
                                                    if (cc.Owner != null && cc.Owner.Id != null)
                                                        if (visited.Contains(cc.Owner.Id))
                                                        {
                                                            crossConnectorFoundGoodForitter = true;
                                                        }
                                                }
                                            }
                                            if (!crossConnectorFoundGoodForitter)
                                            {
                                                crossConnector = c;
                                                break;
                                            }

                                        }
                                    }
                                    catch (Exception ex) { }


                                }
                            }
                        }

                        // Branches through the cross connector hang directly under the invisible
                        // point, beside the two half segments built next.
                        if (crossConnector != null)
                        {
                            try
                            {
                                // Each reference is walked as a new child with firstConnector
                                // false. It is attached only when the recursive call accepts it.
                                foreach (Connector cc in crossConnector.AllRefs)
                                {
                                    if (d == null || (cc.ConnectorType != ConnectorType.Reference && cc.Direction == d.GetFlowIn()))
                                    {
                                        if (cc.ConnectorType != ConnectorType.Reference)
                                        {
                                            SystemTreeElement child = new SystemTreeElement(cc.Owner);
                                            SystemTreeElement invisiblePoint = null;
                                            if (BuildSystemTreeWithInvisiblePoints(stopOnFirstRange, ref rangeFound, cc, child, visited, elements, false, ref invisiblePoint, checkSystemClasification, d))
                                            {
                                                invisiblePointT.AddChild(child);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex) { }
                        }

                        //first part
                        var line1 = NordeMex.Geometry.LineUtils.NewLineBound(connectorPoint, NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 0));
                        // The first half runs from connectorPoint toward end 0. The helper fills
                        // PotentialConnectorsDictionary1 by ref and returns the tap connectors on
                        // that half, grouped and ordered along the given unit direction.
                        Dictionary<XYZ, Connector> PotentialConnectorsDictionary1 = new Dictionary<XYZ, Connector>();
                        var connectorOrderAndPointDictionaryPart1 = CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(connectorPoint, m, line1, originalCurve, (NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 0) - connectorPoint).Normalize(), ref PotentialConnectorsDictionary1, d);

                        // A group made only of the connector at the entry origin is dropped, so
                        // the walk does not turn back into the branch it came from.
                        connectorOrderAndPointDictionaryPart1 = RemoveOrderItemIfItIsJustOneConnectorSameAsStartPoint(connectorToGoFrom.Origin, connectorOrderAndPointDictionaryPart1);
                        if (connectorOrderAndPointDictionaryPart1 != null && connectorOrderAndPointDictionaryPart1.Count > 0)
                        {
                            // A segment node for the same curve element is placed under the
                            // invisible point. It is passed by ref, so the builder may reassign it
                            // before connectorElement is attached. newInvisible receives an
                            // invisible point from the builder when one is produced.
                            SystemTreeElement miniInvisiblePoint = new SystemTreeElement(e.Element);
                            invisiblePointT.AddChild(miniInvisiblePoint);
                            SystemTreeElement newInvisible = null;
                            SystemTreeElement connectorElement = BuildTreeWithInvisible(stopOnFirstRange, ref rangeFound, connectorOrderAndPointDictionaryPart1, m, ref miniInvisiblePoint, visited, elements, PotentialConnectorsDictionary1.Keys.ToList(), ref newInvisible, checkSystemClasification, d);
                            miniInvisiblePoint.AddChild(connectorElement);

                            // The connector at end 0, within 0.0001 and matching the outgoing flow
                            // filter, leads to whatever is connected beyond this half.
                            Connector coonnectorAtTheMiddleMiddle = null;
                            foreach (Connector c in m.Connectors)
                            {
                                if (d == null || (c.ConnectorType != ConnectorType.Reference && (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping) && c.Direction == d.GetFlowOut()))
                                {
                                    if (c.Origin.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 0)) < 0.0001)
                                    {
                                        coonnectorAtTheMiddleMiddle = c;
                                        break;
                                    }
                                }
                            }

                            // Elements beyond end 0 are wrapped in another node for this curve.
                            // That node goes under newInvisible when the builder produced one, and
                            // otherwise under connectorElement, so what lies downstream of the end
                            // hangs after the last tap of the half.
                            if (coonnectorAtTheMiddleMiddle != null)
                            {
                                if (coonnectorAtTheMiddleMiddle.ConnectorType != ConnectorType.Reference)
                                {
                                    if (coonnectorAtTheMiddleMiddle.Domain == Domain.DomainHvac || coonnectorAtTheMiddleMiddle.Domain == Domain.DomainPiping)
                                    {
                                        try
                                        {
                                            foreach (Connector cc in coonnectorAtTheMiddleMiddle.AllRefs)
                                            {
                                                if (d == null || (cc.ConnectorType != ConnectorType.Reference && cc.Direction == d.GetFlowIn()))
                                                {
                                                    if (cc.ConnectorType != ConnectorType.Reference)
                                                    {
                                                        SystemTreeElement child = new SystemTreeElement(cc.Owner);
                                                        SystemTreeElement invisiblePoint = null;
                                                        if (BuildSystemTreeWithInvisiblePoints(stopOnFirstRange, ref rangeFound, cc, child, visited, elements, false, ref invisiblePoint, checkSystemClasification, d))
                                                        {
                                                            if (newInvisible == null)
                                                            {
                                                                SystemTreeElement branchPipe1 = new SystemTreeElement(e.Element);
                                                                connectorElement.AddChild(branchPipe1);
                                                                branchPipe1.AddChild(child);
                                                            }
                                                            else
                                                            {
                                                                SystemTreeElement branchPipe1 = new SystemTreeElement(e.Element);
                                                                newInvisible.AddChild(branchPipe1);
                                                                branchPipe1.AddChild(child);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex) { }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //part one no fitting skip - continue only with connector 0
                            SystemTreeElement miniInvisiblePoint = new SystemTreeElement(e.Element);
                            // With no taps on this half, the segment node holds the elements
                            // beyond end 0 directly.
                            invisiblePointT.AddChild(miniInvisiblePoint);
                            Connector coonnectorAtTheMiddleMiddle = null;
                            foreach (Connector c in m.Connectors)
                            {
                                if (d == null || (c.ConnectorType != ConnectorType.Reference && (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping) && c.Direction == d.GetFlowOut()))
                                {
                                    if (c.Origin.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 0)) < 0.0001)
                                    {
                                        coonnectorAtTheMiddleMiddle = c;
                                        break;
                                    }
                                }
                            }

                            if (coonnectorAtTheMiddleMiddle != null)
                            {
                                if (coonnectorAtTheMiddleMiddle.ConnectorType != ConnectorType.Reference)
                                {
                                    if (coonnectorAtTheMiddleMiddle.Domain == Domain.DomainHvac || coonnectorAtTheMiddleMiddle.Domain == Domain.DomainPiping)
                                    {
                                        try
                                        {
                                            foreach (Connector cc in coonnectorAtTheMiddleMiddle.AllRefs)
                                            {
                                                if (d == null || (cc.ConnectorType != ConnectorType.Reference && cc.Direction == d.GetFlowIn()))
                                                {
                                                    if (cc.ConnectorType != ConnectorType.Reference)
                                                    {
                                                        SystemTreeElement child = new SystemTreeElement(cc.Owner);
                                                        SystemTreeElement invisiblePoint = null;
                                                        if (BuildSystemTreeWithInvisiblePoints(stopOnFirstRange, ref rangeFound, cc, child, visited, elements, false, ref invisiblePoint, checkSystemClasification, d))
                                                        {
                                                            miniInvisiblePoint.AddChild(child);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }

                        //second part
                        var line2 = NordeMex.Geometry.LineUtils.NewLineBound(connectorPoint, NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 1));

                        // The second half mirrors the first, running from connectorPoint toward
                        // end 1 with its own dictionary of potential connectors.
                        Dictionary<XYZ, Connector> PotentialConnectorsDictionary2 = new Dictionary<XYZ, Connector>();
                        var connectorOrderAndPointDictionaryPart2 = CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(connectorPoint, m, line2, originalCurve, (NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 1) - connectorPoint).Normalize(), ref PotentialConnectorsDictionary2, d);

                        //remove order if element connector element == connectorToGoFromElement
                        connectorOrderAndPointDictionaryPart2 = RemoveOrderItemIfItIsJustOneConnectorSameAsStartPoint(connectorToGoFrom.Origin, connectorOrderAndPointDictionaryPart2);
                        //second part
                        if (connectorOrderAndPointDictionaryPart2 != null && connectorOrderAndPointDictionaryPart2.Count > 0)
                        {
                            // The segment node and builder call follow the same rules as the first
                            // half, including the by-ref reassignment and the newInvisible output.
                            SystemTreeElement miniInvisiblePoint = new SystemTreeElement(e.Element);
                            invisiblePointT.AddChild(miniInvisiblePoint);
                            SystemTreeElement newInvisible = null;
                            SystemTreeElement connectorElement = BuildTreeWithInvisible(stopOnFirstRange, ref rangeFound, connectorOrderAndPointDictionaryPart2, m, ref miniInvisiblePoint, visited, elements, PotentialConnectorsDictionary2.Keys.ToList(), ref newInvisible, checkSystemClasification, d);
                            miniInvisiblePoint.AddChild(connectorElement);

                            // The connector at end 1 links this half to the elements beyond it.
                            Connector coonnectorAtTheMiddleMiddle = null;
                            foreach (Connector c in m.Connectors)
                            {
                                if (d == null || (c.ConnectorType != ConnectorType.Reference && (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping) && c.Direction == d.GetFlowOut()))
                                {
                                    if (c.Origin.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 1)) < 0.0001)
                                    {
                                        coonnectorAtTheMiddleMiddle = c;
                                        break;
                                    }
                                }
                            }

                            // Nodes beyond end 1 are placed by the same rule as for end 0: under
                            // newInvisible if it exists, else under connectorElement.
                            if (coonnectorAtTheMiddleMiddle != null)
                            {
                                if (coonnectorAtTheMiddleMiddle.ConnectorType != ConnectorType.Reference)
                                {
                                    if (coonnectorAtTheMiddleMiddle.Domain == Domain.DomainHvac || coonnectorAtTheMiddleMiddle.Domain == Domain.DomainPiping)
                                    {
                                        try
                                        {
                                            foreach (Connector cc in coonnectorAtTheMiddleMiddle.AllRefs)
                                            {
                                                if (d == null || (cc.ConnectorType != ConnectorType.Reference && cc.Direction == d.GetFlowIn()))
                                                {
                                                    if (cc.ConnectorType != ConnectorType.Reference)
                                                    {
                                                        SystemTreeElement child = new SystemTreeElement(cc.Owner);
                                                        SystemTreeElement invisiblePoint = null;
                                                        if (BuildSystemTreeWithInvisiblePoints(stopOnFirstRange, ref rangeFound, cc, child, visited, elements, false, ref invisiblePoint, checkSystemClasification, d))
                                                        {
                                                            if (newInvisible == null)
                                                            {
                                                                SystemTreeElement branchPipe1 = new SystemTreeElement(e.Element);
                                                                connectorElement.AddChild(branchPipe1);
                                                                branchPipe1.AddChild(child);
                                                            }
                                                            else
                                                            {
                                                                SystemTreeElement branchPipe1 = new SystemTreeElement(e.Element);
                                                                newInvisible.AddChild(branchPipe1);
                                                                branchPipe1.AddChild(child);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //part two no fitting skip - continue only with connector 1
                            SystemTreeElement miniInvisiblePoint = new SystemTreeElement(e.Element);
                            // With no taps on the second half, the elements beyond end 1 hang
                            // directly under this segment node.
                            invisiblePointT.AddChild(miniInvisiblePoint);
                            Connector coonnectorAtTheMiddleMiddle = null;
                            foreach (Connector c in m.Connectors)
                            {
                                if (d == null || (c.ConnectorType != ConnectorType.Reference && (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping) && c.Direction == d.GetFlowOut()))
                                {
                                    if (c.Origin.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 1)) < 0.0001)
                                    {
                                        coonnectorAtTheMiddleMiddle = c;
                                        break;
                                    }
                                }
                            }

                            if (coonnectorAtTheMiddleMiddle != null)
                            {
                                if (coonnectorAtTheMiddleMiddle.ConnectorType != ConnectorType.Reference)
                                {
                                    if (coonnectorAtTheMiddleMiddle.Domain == Domain.DomainHvac || coonnectorAtTheMiddleMiddle.Domain == Domain.DomainPiping)
                                    {
                                        try
                                        {
                                            foreach (Connector cc in coonnectorAtTheMiddleMiddle.AllRefs)
                                            {
                                                if (d == null || (cc.ConnectorType != ConnectorType.Reference && cc.Direction == d.GetFlowIn()))
                                                {
                                                    if (cc.ConnectorType != ConnectorType.Reference)
                                                    {
                                                        SystemTreeElement child = new SystemTreeElement(cc.Owner);
                                                        SystemTreeElement invisiblePoint = null;
                                                        if (BuildSystemTreeWithInvisiblePoints(stopOnFirstRange, ref rangeFound, cc, child, visited, elements, false, ref invisiblePoint, checkSystemClasification, d))
                                                        {
                                                            miniInvisiblePoint.AddChild(child);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                    //else branch pipe dont waste anytime --> continue with normal flow
                    else
                    {


                        // The direction points from the entry toward the far end of the pipe.
                        var middleLine = NordeMex.Geometry.LineUtils.NewLineBound(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 0), NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 1));
                        // The far end is whichever endpoint lies farther from the entry
                        // projection. Entered at (0,0,0) on a pipe from (0,0,0) to (10,0,0), the
                        // distances are 0 and 10; the comparison 0 > 10 is false, so end 1 is
                        // chosen.
                        XYZ farEndPoint = connectorPoint.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 0)) > connectorPoint.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 1)) ? NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 0) : NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 1);

                        Dictionary<XYZ, Connector> PotentialConnectorsDictionary = new Dictionary<XYZ, Connector>();
                        // Taps along the whole curve are collected and ordered in the direction
                        // from the entry toward the far end.
                        var connectorOrderAndPointDictionary = CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(connectorPoint, m, middleLine, originalCurve, (farEndPoint - connectorPoint).Normalize(), ref PotentialConnectorsDictionary, d);
                        //goto and build all elements direction based on order!
                        if (connectorOrderAndPointDictionary != null && connectorOrderAndPointDictionary.Count > 0)
                        {
                            // The generic fan-out is suppressed only when taps were found. Without
                            // taps, isbranchPipe stays true and the curve is treated as a plain
                            // element below.
                            isbranchPipe = false;
                            SystemTreeElement invisiblePoint = null;
                            // Here e itself is passed by ref, so the ordered taps hang directly
                            // under this element's node. invisiblePoint receives the builder's
                            // last invisible point, if any.
                            SystemTreeElement connectorElement = BuildTreeWithInvisible(stopOnFirstRange, ref rangeFound, connectorOrderAndPointDictionary, m, ref e, visited, elements, PotentialConnectorsDictionary.Keys.ToList(), ref invisiblePoint, checkSystemClasification, d);
                            if (connectorElement != null)
                            {
                                e.AddChild(connectorElement);

                                Connector coonnectorAtTheMiddleMiddle = null;
                                foreach (Connector c in m.Connectors)
                                {
                                    if (d == null || (c.ConnectorType != ConnectorType.Reference && (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping) && c.Direction == d.GetFlowOut()))
                                    {
                                        // The exit connector sits at either curve end but is not
                                        // the entry: it must be more than 0.001 from the entry
                                        // origin.
                                        if (c.Origin.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 0)) < 0.0001 || c.Origin.DistanceTo(NordeMex.Geometry.CurveUtils.GetEndPoint(originalCurve, 1)) < 0.0001)
                                        {
                                            if (c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)
                                            {
                                                coonnectorAtTheMiddleMiddle = c;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (coonnectorAtTheMiddleMiddle != null)
                                {
                                    if (coonnectorAtTheMiddleMiddle.ConnectorType != ConnectorType.Reference)
                                    {
                                        if (coonnectorAtTheMiddleMiddle.Domain == Domain.DomainHvac || coonnectorAtTheMiddleMiddle.Domain == Domain.DomainPiping)
                                        {
                                            try
                                            {
                                                bool childAdded = false;
                                                foreach (Connector cc in coonnectorAtTheMiddleMiddle.AllRefs)
                                                {
                                                    if (d == null || (cc.ConnectorType != ConnectorType.Reference && cc.Direction == d.GetFlowIn()))
                                                    {
                                                        if (cc.ConnectorType != ConnectorType.Reference)
                                                            if (cc.Owner.Id.IntegerValue != e.Id.IntegerValue)
                                                            {
                                                                // The flag is set before the recursive call, so it
                                                                // is true even when that call rejects the child.
                                                                childAdded = true;
                                                                SystemTreeElement child = new SystemTreeElement(cc.Owner);
                                                                SystemTreeElement childInvisiblePoint = null;
                                                                if (BuildSystemTreeWithInvisiblePoints(stopOnFirstRange, ref rangeFound, cc, child, visited, elements, false, ref childInvisiblePoint, checkSystemClasification, d))
                                                                {
                                                                    // Downstream nodes go under the builder's invisible
                                                                    // point when one exists, and otherwise under
                                                                    // connectorElement, mirroring the split halves.
                                                                    if (invisiblePoint == null)
                                                                    {
                                                                        SystemTreeElement branchPipe1 = new SystemTreeElement(e.Element);
                                                                        connectorElement.AddChild(branchPipe1);
                                                                        branchPipe1.AddChild(child);
                                                                    }
                                                                    else
                                                                    {
                                                                        SystemTreeElement branchPipe1 = new SystemTreeElement(e.Element);
                                                                        invisiblePoint.AddChild(branchPipe1);
                                                                        branchPipe1.AddChild(child);
                                                                    }
                                                                }
                                                            }
                                                    }
                                                }

                                                // When the exit connector has no eligible reference,
                                                // a bare node for the curve still closes the segment
                                                // after its taps.
                                                if (!childAdded)
                                                {
                                                    SystemTreeElement branchPipe1 = new SystemTreeElement(e.Element);
                                                    connectorElement.AddChild(branchPipe1);
                                                }
                                            }
                                            catch (Exception ex)
                                            {

                                            }
                                        }
                                    }
                                }

                            }

                        }
                    }
                }
            }




            // Generic fan-out, used for non-curve elements, for curves without taps, for the first
            // call, and for curves entered at an end where no taps were found.
            if (isbranchPipe)
            {
                foreach (Connector c in m.Connectors)
                {
                    if (d == null || (c.ConnectorType != ConnectorType.Reference && (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping) && c.Direction == d.GetFlowOut()))
                    {
                        // On the first call, connectors away from the starting origin are skipped,
                        // so only the starting connector is followed.
                        if (firstConnector && c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)
                        {

                        }
                        else
                        {
                            if (c.ConnectorType != ConnectorType.Reference)
                            {
                                if (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping)
                                {
                                    try
                                    {

                                        foreach (Connector cc in c.AllRefs)
                                        {
                                            if (d == null || (cc.ConnectorType != ConnectorType.Reference && cc.Direction == d.GetFlowIn()))
                                            {

                                                if (cc.ConnectorType != ConnectorType.Reference)
                                                {
                                                    // References owned by firstPipeWithTapsId, or whose
                                                    // owner id appears in
                                                    // elementsToOmmitForRangePipeLeave, are not
                                                    // followed.
                                                    if (firstPipeWithTapsId != null && cc.Owner != null && cc.Owner.Id != null && cc.Owner.Id.IntegerValue == firstPipeWithTapsId.IntegerValue)
                                                    {

                                                    }
                                                    else
                                                    {
                                                        if (elementsToOmmitForRangePipeLeave != null && elementsToOmmitForRangePipeLeave.Count > 0 && cc.Owner != null && cc.Owner.Id != null && elementsToOmmitForRangePipeLeave.Contains(cc.Owner.Id.IntegerValue))
                                                        {

                                                        }
                                                        else
                                                        {
                                                            SystemTreeElement child = new SystemTreeElement(cc.Owner);
                                                            SystemTreeElement childInvisiblePoint = null;
                                                            if (BuildSystemTreeWithInvisiblePoints(stopOnFirstRange, ref rangeFound, cc, child, visited, elements, false, ref childInvisiblePoint, checkSystemClasification, d))
                                                            {
                                                                // When the child produced an invisible point, that
                                                                // node is attached in place of the child, because
                                                                // the child's branches were built under the
                                                                // invisible point.
                                                                if (childInvisiblePoint != null)
                                                                {
                                                                    e.AddChild(childInvisiblePoint);
                                                                }
                                                                else
                                                                {
                                                                    e.AddChild(child);
                                                                }
                                                            }

                                                            // When the child's category id equals this fixed
                                                            // value and the child has children,
                                                            // ReorderChildForFittingsFirst rearranges them. This
                                                            // runs whether or not the child was accepted.
                                                            if (child.Element != null && child.Element.Category.Id.IntegerValue == -2008049)
                                                            {
                                                                if (child.Childs != null && child.Childs.Count > 0)
                                                                {
                                                                    ReorderChildForFittingsFirst(ref child);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex) { }

                                    // On the first call the loop stops after the first connector
                                    // that passes the filters, so a start yields at most one
                                    // branch.
                                    if (firstConnector) break;
                                }
                            }
                        }
                    }
                }
            }

            // Reaching this point means e was accepted, and the caller may attach its node.
            return true;
        }
    }
}
