/*
 * Builds trees of connected Revit pipe and duct elements and computes pressure drops along them.
 * BuildLineTree starts at a connector and calls BuildSystemTree, which recurses through connector
 * references. For each element it reaches, BuildSystemTree records in the shared elementConnectors
 * map which connector points are OUT (the point the walk entered by) and IN (all the others).
 * SetLineDrop then rebuilds a chain from each element with BuildLine, which only follows
 * connectors present in that map, and sums pressure drops along first-child chains into
 * TotalLineDrop. BuildTree is a separate direction-filtered piping walk that collects leaves,
 * BuildBalancingTree marks elements without the PressureDropB parameter as balanced, and
 * GetSectionPressureDrop walks a tree to the nearest unbalanced element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.MepUtils;
using NordeMex.Utilities;
using FenveRex.Extentions.MEP.SystemElementsWalker;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        private SystemManager.GetSectionResult GetSectionPressureDrop(SystemTreeElement e, TreeWalkDirection direction)
        {
            SystemTreeElement systemTreeElement = e;
            double sectionDrop = 0.0;
            SystemManager.GetSectionResult result;
            // Only Childs[0] is followed, so siblings of any branching element are never examined
            // by the downward walk.
            while (systemTreeElement.Childs.Count > 0)
            {
                systemTreeElement = systemTreeElement.Childs[0];
                sectionDrop += systemTreeElement.TotalLineDrop;
                // An unbalanced element contributes its line drop but not its own
                // TotalPressureDrop to the returned sum.
                if (!systemTreeElement.Balanced)
                {
                    result = new SystemManager.GetSectionResult(systemTreeElement.Id, sectionDrop);
                    return result;
                }
                sectionDrop += systemTreeElement.TotalPressureDrop;
            }
            // The leaf is looked up by id in leavesReturn or leavesSupply, so the upward walk runs
            // on that dictionary's element object and its Parent links. The dictionary indexer
            // throws KeyNotFoundException if the id is absent.
            if (direction.WalkDirection == TreeWalkDirection.Direction.Return)
            {
                systemTreeElement = this.leavesReturn[systemTreeElement.Id];
            }
            else
            {
                systemTreeElement = this.leavesSupply[systemTreeElement.Id];
            }
            // The drop accumulated on the downward walk is discarded, and the upward sum starts
            // from the leaf's own line drop.
            sectionDrop = 0.0;
            sectionDrop += systemTreeElement.TotalLineDrop;
            systemTreeElement = systemTreeElement.Parent;
            SystemTreeElement lastElement = systemTreeElement;
            // Climbs parents, adding each one's TotalLineDrop and, for balanced parents, its
            // TotalPressureDrop. It stops at the first unbalanced parent, or ends after the
            // topmost one.
            while (systemTreeElement != null)
            {
                sectionDrop += systemTreeElement.TotalLineDrop;
                if (!systemTreeElement.Balanced)
                {
                    result = new SystemManager.GetSectionResult(systemTreeElement.Id, sectionDrop);
                    return result;
                }
                sectionDrop += systemTreeElement.TotalPressureDrop;
                lastElement = systemTreeElement;
                systemTreeElement = systemTreeElement.Parent;
            }
            // lastElement is the last non-null element reached, the root of the upward
            // chain. If the leaf has no parent, it is the leaf itself.
            return new SystemManager.GetSectionResult(lastElement.Id, sectionDrop);
        }

        /// <summary>
        /// Any element whose Revit element lacks the PressureDropB parameter is marked Balanced, so
        /// GetSectionPressureDrop passes through it. If the element sits in the middle of the tree,
        /// it is also unlinked from its parent and its children are attached directly to that
        /// parent.
        /// </summary>
        private void BuildBalancingTree(List<SystemTreeElement> elements)
        {
            foreach (SystemTreeElement current in elements)
            {
                if (current.Element.GetParameter(SystemGlobalParameters.PressureDropB_ParameterName) == null)
                {
                    // Root elements (no parent) and leaf elements (no children) are not unlinked,
                    // only marked balanced.
                    if (current.Parent != null && current.Childs.Count != 0)
                    {
                        current.Parent.RemoveChild(current);
                        foreach (SystemTreeElement child in current.Childs)
                        {
                            current.Parent.AddChild(child);
                        }
                    }
                    current.Balanced = true;
                }
            }
        }

        /// <summary>
        /// Depth-first piping walk in direction d that builds the child tree under e. It returns
        /// false when e was already visited, when its flow direction does not match, or when it has
        /// no connector manager. Every accepted element is appended to elements. Each element that
        /// ends with no accepted child stays in leaves.
        /// </summary>
        private bool BuildTree(TreeWalkDirection d, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves)
        {
            if (visited.Contains(e.Id))
            {
                return false;
            }
            Parameter parameter = e.Element.GetParameter(BuiltInParameter.RBS_DUCT_FLOW_DIRECTION_PARAM);
            if (parameter != null)
            {
                string flowDirection = parameter.AsString();
                // A missing parameter or an empty value passes. Otherwise the parameter text must
                // contain d.GetDirection() for the element to be accepted.
                if (!string.IsNullOrEmpty(flowDirection) && flowDirection.IndexOf(d.GetDirection()) < 0)
                {
                    return false;
                }
            }
            ConnectorManager connectorManager = null;
            // The id is marked visited before the connector manager check, so an element rejected
            // for lacking one is not tried again in this walk.
            visited.Add(e.Id);
            if (e.Element is MEPCurve)
            {
                MEPCurve mEPCurve = (MEPCurve)e.Element;
                connectorManager = mEPCurve.ConnectorManager;
            }
            if (e.Element is FamilyInstance)
            {
                FamilyInstance familyInstance = (FamilyInstance)e.Element;
                connectorManager = familyInstance.MEPModel.ConnectorManager;
            }
            if (connectorManager == null)
            {
                return false;
            }
            // The element's pressure drop is computed while the tree is built, before any children
            // are visited.
            GetElementsPreasureDrop(d, e, connectorManager);
            elements.Add(e);
            // Every element starts as a leaf and is removed once at least one child is attached.
            // Because visited is checked first, Add never sees the same id twice in one walk.
            leaves.Add(e.Id, e);
            foreach (Connector c in connectorManager.Connectors)
            {
                // Follows only non-reference piping connectors whose direction equals d's flow-out
                // direction, then only references whose direction equals d's flow-in direction.
                if (c.ConnectorType != ConnectorType.Reference && c.Domain == Domain.DomainPiping && c.Direction == d.GetFlowOut())
                {
                    foreach (Connector refConnector in c.AllRefs)
                    {
                        if (refConnector.ConnectorType != ConnectorType.Reference && refConnector.Direction == d.GetFlowIn())
                        {
                            SystemTreeElement systemTreeElement = new SystemTreeElement(refConnector.Owner);
                            if (this.BuildTree(d, systemTreeElement, visited, elements, leaves))
                            {
                                e.AddChild(systemTreeElement);
                                leaves.Remove(e.Id);
                            }
                        }
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Starts the tree at the connector's own owner, with DesingPointMode off.
        /// </summary>
        public SystemTreeElement BuildLineTree(Connector conectorToGoFrom, bool SelectOnlyInModel = false)
        {
            Element element = conectorToGoFrom.Owner;
            return BuildLineTree(element, conectorToGoFrom, SelectOnlyInModel, false);
        }

        /// <summary>
        /// Builds the system tree rooted at eSystem, starting from conectorToGoFrom, and returns
        /// that root. Line drops are then computed unless SelectOnlyInModel or DesingPointMode is
        /// set.
        /// </summary>
        public SystemTreeElement BuildLineTree(Element eSystem, Connector conectorToGoFrom, bool SelectOnlyInModel = false, bool DesingPointMode = false)
        {
            this.SetSystemTypeEnumeration(eSystem);
            List<ElementId> visited = new List<ElementId>();
            Dictionary<ElementId, SystemTreeElement> leaves = new Dictionary<ElementId, SystemTreeElement>();
            SystemTreeElement systemTreeElement = new SystemTreeElement(eSystem);
            List<SystemTreeElement> elements = new List<SystemTreeElement>();
            // elementConnectors must not already hold eSystem's id, because Dictionary.Add throws
            // on a duplicate key. The start connector's origin is recorded as OUT.
            this.elementConnectors.Add(eSystem.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());
            this.elementConnectors[eSystem.Id.IntegerValue].Add(conectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);
            // For a curve root, every other connector point more than 0.001 from the start is
            // recorded as IN. A family instance root keeps only its OUT entry, so BuildLine finds
            // no IN connector on it.
            if (eSystem is MEPCurve)
            {
                MEPCurve mEPCurve = eSystem as MEPCurve;
                if (mEPCurve != null)
                {
                    ConnectorManager connectorManager = mEPCurve.ConnectorManager;
                    if (connectorManager != null)
                    {
                        foreach (Connector connector in connectorManager.Connectors)
                        {
                            if (connector.Origin.DistanceTo(conectorToGoFrom.Origin) > 0.001 && this.elementConnectors.ContainsKey(eSystem.Id.IntegerValue) && !this.elementConnectors[eSystem.Id.IntegerValue].ContainsKey(connector.Origin))
                            {
                                this.elementConnectors[eSystem.Id.IntegerValue].Add(connector.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);
                            }
                        }
                    }
                }
            }
            // Passing true marks this call as the root, which changes which connectors
            // BuildSystemTree follows.
            this.BuildSystemTree(conectorToGoFrom, systemTreeElement, visited, elements, leaves, true);
            // SetLineDrop relies on elementConnectors filled by the walk above, so it has to run
            // after BuildSystemTree.
            if (SelectOnlyInModel == false)
            {
                if (DesingPointMode == false)
                    this.SetLineDrop(elements);
            }
            return systemTreeElement;
        }

        /// <summary>
        /// Recursive walk across both piping and HVAC domains. For each element it records which
        /// connector carries flow in and which carries it out, and builds the child tree. The elementValidation
        /// callback can cancel the walk at any element before it is processed.
        /// </summary>
        private bool BuildSystemTree(Connector connectorToGoFrom, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves, bool firstConnector)
        {
            // The callback runs before the visited check, so it can be invoked again for an
            // element reached a second time through another connector.
            if (this.elementValidation != null)
            {
                CancelEventArgs cancelEventArgs = new CancelEventArgs();
                this.elementValidation(e, cancelEventArgs);
                if (cancelEventArgs.Cancel)
                {
                    return false;
                }
            }
            if (visited.Contains(e.Id))
            {
                return false;
            }
            // Unlike BuildTree, the flow direction parameter must exist, but its value is not
            // checked.
            Parameter parameter = e.Element.GetParameter(BuiltInParameter.RBS_DUCT_FLOW_DIRECTION_PARAM);
            if (parameter == null)
            {
                return false;
            }
            ConnectorManager connectorManager = null;
            visited.Add(e.Id);
            if (e.Element is MEPCurve)
            {
                MEPCurve mEPCurve = (MEPCurve)e.Element;
                connectorManager = mEPCurve.ConnectorManager;
            }
            if (e.Element is FamilyInstance)
            {
                FamilyInstance familyInstance = (FamilyInstance)e.Element;
                connectorManager = familyInstance.MEPModel.ConnectorManager;
            }
            if (connectorManager == null)
            {
                return false;
            }
            // The first time an element is reached, the connector the walk arrived by is recorded
            // as OUT and every other connector more than 0.001 away as IN. BuildLine later follows
            // these labels in the same direction as this walk. The root was already registered by
            // BuildLineTree, so this is skipped for it.
            if (!this.elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue) && connectorManager != null)
            {
                this.elementConnectors.Add(connectorToGoFrom.Owner.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());
                this.elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(connectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);
                foreach (Connector connector in connectorManager.Connectors)
                {
                    if (connector.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001 && this.elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue) && !this.elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].ContainsKey(connector.Origin))
                    {
                        this.elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(connector.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);
                    }
                }
            }
            // A stored pressure drop parameter seeds PressureDrop. CalculateSupplyLine computes it
            // only when it is still 0.
            Parameter pressureDropParameter = e.Element.GetParameter(SystemGlobalParameters.PressureDrop_ParameterName);
            if (pressureDropParameter != null)
            {
                e.PressureDrop = pressureDropParameter.AsDouble();

            }
            elements.Add(e);
            // Every element starts as a leaf and is removed once a child attaches.
            leaves.Add(e.Id, e);

            // orderedOrigins groups connector points along a curve with more than two connectors
            // by their distance along the curve, for numbering branch connections. Any exception
            // here is swallowed, leaving orderedOrigins null or only partly filled.
            Dictionary<int, List<XYZ>> orderedOrigins = null;
            if (e.Element is MEPCurve)
            {
                if (connectorManager != null && connectorManager.Connectors.Size > 2)
                {
                    try
                    {
                        MEPCurve mEPCurve = (MEPCurve)e.Element;
                        Curve curve = (mEPCurve.Location as LocationCurve).Curve;
                        double length = curve.Length;
                        Dictionary<XYZ, double> connectorsCurveProjections = new Dictionary<XYZ, double>();
                        XYZ basePointToMeasure = connectorToGoFrom.Origin;
                        // For the root, any connector at least length - 0.0001 from the start
                        // point, i.e. at the far end, becomes the point distances are measured
                        // from.
                        if (firstConnector)
                        {
                            foreach (Connector connector in connectorManager.Connectors)
                            {
                                if (length - connector.Origin.DistanceTo(connectorToGoFrom.Origin) < 0.0001)
                                {
                                    basePointToMeasure = connector.Origin;
                                }
                            }
                        }
                        foreach (Connector connector in connectorManager.Connectors)
                        {
                            // Each connector is projected onto the curve taken as a Line. Only
                            // projections further than 0.001 and nearer than the curve length from
                            // the base point are kept, so the base end itself is excluded.
                            XYZ pointProjectedPerpendicular = ProjectionUtils.GetPointProjectedPerpendicular(curve as Line, connector.Origin);
                            if (pointProjectedPerpendicular.DistanceTo(basePointToMeasure) > 0.001 && pointProjectedPerpendicular.DistanceTo(basePointToMeasure) < length)
                            {
                                connectorsCurveProjections.Add(connector.Origin, pointProjectedPerpendicular.DistanceTo(basePointToMeasure));
                            }
                        }
                        if (connectorsCurveProjections != null && connectorsCurveProjections.Count > 0)
                        {
                            // Sorted by distance so that group numbers below rise with distance
                            // from the base point.
                            connectorsCurveProjections = (from x in connectorsCurveProjections
                                           orderby x.Value
                                           select x).ToDictionary((KeyValuePair<XYZ, double> x) => x.Key, (KeyValuePair<XYZ, double> x) => x.Value);
                            orderedOrigins = new Dictionary<int, List<XYZ>>();
                            List<XYZ> originsAlreadyInserted = new List<XYZ>();
                            // Points whose distances differ by less than 0.0001 share a group. For
                            // example, distances 1.0, 1.00005 and 2.5 give group 1 = [first two
                            // points] and group 2 = [third point]. Numbering starts at 1.
                            int groupNumber = 1;
                            foreach (KeyValuePair<XYZ, double> originA in connectorsCurveProjections)
                            {
                                if (!this.CheckIfIsInserted(originA.Key, originsAlreadyInserted))
                                {
                                    List<XYZ> sameDistanceOrigins = new List<XYZ>();
                                    sameDistanceOrigins.Add(originA.Key);
                                    originsAlreadyInserted.Add(originA.Key);
                                    foreach (KeyValuePair<XYZ, double> originB in connectorsCurveProjections)
                                    {
                                        if (!this.CheckIfIsInserted(originB.Key, sameDistanceOrigins) && !this.CheckIfIsInserted(originB.Key, originsAlreadyInserted) && Math.Abs(originA.Value - originB.Value) < 0.0001)
                                        {
                                            sameDistanceOrigins.Add(originB.Key);
                                            originsAlreadyInserted.Add(originB.Key);
                                        }
                                    }
                                    orderedOrigins.Add(groupNumber, sameDistanceOrigins);
                                    groupNumber++;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Root only: follows connectors strictly between 0.001 and the curve length from the
            // start point, i.e. side branches of a curve root. For a non-curve root, mepLength
            // stays 0, so nothing passes here.
            if (firstConnector)
            {
                double mepLength = 0.0;
                if (e.Element is MEPCurve)
                {
                    MEPCurve mEPCurve = (MEPCurve)e.Element;
                    LocationCurve locationCurve = mEPCurve.Location as LocationCurve;
                    mepLength = locationCurve.Curve.Length;
                }
                foreach (Connector c in connectorManager.Connectors)
                {
                    if (firstConnector && c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001 && c.Origin.DistanceTo(connectorToGoFrom.Origin) < mepLength && c.ConnectorType != ConnectorType.Reference && (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac))
                    {
                        foreach (Connector refConnector in c.AllRefs)
                        {
                            if (refConnector.ConnectorType != ConnectorType.Reference)
                            {
                                SystemTreeElement systemTreeElement = new SystemTreeElement(refConnector.Owner);
                                if (this.BuildSystemTree(refConnector, systemTreeElement, visited, elements, leaves, false))
                                {
                                    if (orderedOrigins != null)
                                        this.SetAdditionalInfoForTreeElement(c, ref systemTreeElement, orderedOrigins);
                                    e.AddChild(systemTreeElement);
                                    leaves.Remove(e.Id);
                                }
                            }
                        }
                    }
                }
            }
            // For non-root elements, every connector is followed. The one the walk came in by
            // leads back to a visited element and is rejected there. For the root, only connectors
            // within 0.001 of the start point qualify.
            foreach (Connector c in connectorManager.Connectors)
            {
                if (!firstConnector || c.Origin.DistanceTo(connectorToGoFrom.Origin) <= 0.001)
                {
                    if (c.ConnectorType != ConnectorType.Reference)
                    {
                        if (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac)
                        {
                            foreach (Connector refConnector in c.AllRefs)
                            {
                                if (refConnector.ConnectorType != ConnectorType.Reference)
                                {
                                    SystemTreeElement systemTreeElement = new SystemTreeElement(refConnector.Owner);
                                    if (this.BuildSystemTree(refConnector, systemTreeElement, visited, elements, leaves, false))
                                    {
                                        if (orderedOrigins != null)
                                            this.SetAdditionalInfoForTreeElement(c, ref systemTreeElement, orderedOrigins);
                                        e.AddChild(systemTreeElement);
                                        leaves.Remove(e.Id);
                                    }
                                }
                            }
                            // For the root, the walk stops after the first qualifying piping or
                            // HVAC connector at the start point has been followed.
                            if (firstConnector)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Marks the child as connected directly to the pipe when c's origin lies within 0.001 of
        /// any point in a group. It stores that group's number as orderNumber. If several groups
        /// match, the last one scanned wins. Exceptions are swallowed.
        /// </summary>
        public void SetAdditionalInfoForTreeElement(Connector c, ref SystemTreeElement child, Dictionary<int, List<XYZ>> orderedOrigins)
        {
            try
            {
                foreach (KeyValuePair<int, List<XYZ>> item in orderedOrigins)
                {
                    if (item.Value != null)
                    {
                        foreach (XYZ origin in item.Value)
                        {
                            if (origin.DistanceTo(c.Origin) < 0.001)
                            {
                                child.directConnectionToPipe = true;
                                child.orderNumber = item.Key;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Treats two points as the same when their GetHashCode values are equal. It scans the
        /// whole list even after a match.
        /// </summary>
        private bool CheckIfIsInserted(XYZ origin, List<XYZ> alreadyInserted)
        {
            bool result = false;
            foreach (XYZ originAlreadyInserted in alreadyInserted)
            {
                if (originAlreadyInserted.GetHashCode() == origin.GetHashCode())
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// For each element, builds a separate line tree from it with BuildLine and calculates
        /// drops on that tree without stopping. Only the resulting TotalLineDrop is copied back to
        /// the element.
        /// </summary>
        public void SetLineDrop(List<SystemTreeElement> elements)
        {
            foreach (SystemTreeElement element in elements)
            {                
                SystemTreeElement systemTreeElement = this.BuildLine(element.Element);
                // When the line root has neither connector set, the element's existing
                // TotalLineDrop is left unchanged.
                if (systemTreeElement.ConnectorIn != null || systemTreeElement.ConnectorOut != null)
                {
                    this.CalculateSupplyLine(systemTreeElement, false);
                    element.TotalLineDrop = systemTreeElement.TotalLineDrop;
                }
            }
        }
        
        /// <summary>
        /// Uses a fresh visited list, so each call is independent of earlier walks. It still reads
        /// the connector labels in elementConnectors.
        /// </summary>
        public SystemTreeElement BuildLine(Element eSystem)
        {
            List<ElementId> visited = new List<ElementId>();
            SystemTreeElement systemTreeElement = new SystemTreeElement(eSystem);
            this.BuildLine(systemTreeElement, visited);
            return systemTreeElement;
        }
        /// <summary>
        /// Follows the IN/OUT labels recorded by BuildSystemTree. Only elements registered in
        /// elementConnectors take part. From each IN connector it moves to neighbours whose
        /// touching connector is recorded as OUT. It returns true once the element is accepted,
        /// whether or not it gains children.
        /// </summary>
        private bool BuildLine(SystemTreeElement e, List<ElementId> visited)
        {
            if (visited.Contains(e.Id))
            {
                return false;
            }
            // An element never reached by BuildSystemTree has no entry in elementConnectors, so
            // the line ends before it.
            if (!this.elementConnectors.ContainsKey(e.Id.IntegerValue))
            {
                return false;
            }
            Parameter parameter = e.Element.GetParameter(BuiltInParameter.RBS_DUCT_FLOW_DIRECTION_PARAM);
            string flowDirection = parameter.AsString();
            // A null flow direction value ends the line at this element.
            if (flowDirection == null)
            {
                return false;
            }
            ConnectorManager connectorManager = null;
            visited.Add(e.Id);
            if (e.Element is MEPCurve)
            {
                MEPCurve mEPCurve = (MEPCurve)e.Element;
                connectorManager = mEPCurve.ConnectorManager;
            }
            if (e.Element is FamilyInstance)
            {
                FamilyInstance familyInstance = (FamilyInstance)e.Element;
                connectorManager = familyInstance.MEPModel.ConnectorManager;
            }
            if (connectorManager == null)
            {
                return false;
            }
            Parameter valueParameter = e.Element.GetParameter(SystemGlobalParameters.PressureDrop_ParameterName);
            if (valueParameter != null)
            {
                e.PressureDrop = valueParameter.AsDouble();
            }
            // Pipe velocity is tried first, then the general velocity parameter. Velocity stays as
            // it was if neither exists.
            valueParameter = e.Element.GetParameter(BuiltInParameter.RBS_PIPE_VELOCITY_PARAM);
            if (valueParameter == null)
            {
                valueParameter = e.Element.GetParameter(BuiltInParameter.RBS_VELOCITY);
            }
            if (valueParameter != null)
            {
                e.Velocity = valueParameter.AsDouble();

            }
            // Connectors are matched to recorded points by position, using
            // GetConnectorsDirection's 0.0001 tolerance.
            foreach (Connector c in connectorManager.Connectors)
            {
                if (c.ConnectorType != ConnectorType.Reference && this.ContainsOrigin(c, this.elementConnectors[c.Owner.Id.IntegerValue]))
                {
                    if (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac)
                    {
                        // Every IN connector is assigned to ConnectorIn in turn, so the last one
                        // enumerated remains.
                        if (this.GetConnectorsDirection(c, this.elementConnectors[c.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.IN)
                        {
                            if (this.GetConnectorsDirection(c, this.elementConnectors[c.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.IN)
                            {
                                e.ConnectorIn = c;
                            }
                            else
                            {
                                e.ConnectorOut = c;
                            }
                            // Each neighbour node gets its touching connector as ConnectorOut
                            // before recursing, and is attached only if the recursive BuildLine
                            // accepts it.
                            foreach (Connector refConnector in c.AllRefs)
                            {
                                if (refConnector.ConnectorType != ConnectorType.Reference && this.elementConnectors.ContainsKey(refConnector.Owner.Id.IntegerValue) && this.ContainsOrigin(refConnector, this.elementConnectors[refConnector.Owner.Id.IntegerValue]))
                                {
                                    if (refConnector.Domain == Domain.DomainPiping || refConnector.Domain == Domain.DomainHvac)
                                    {
                                        if (this.GetConnectorsDirection(refConnector, this.elementConnectors[refConnector.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.OUT)
                                        {
                                            SystemTreeElement systemTreeElement = new SystemTreeElement(refConnector.Owner);
                                            if (this.GetConnectorsDirection(refConnector, this.elementConnectors[refConnector.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.OUT)
                                            {
                                                systemTreeElement.ConnectorOut = refConnector;
                                            }
                                            else
                                            {
                                                systemTreeElement.ConnectorIn = refConnector;
                                            }
                                            if (systemTreeElement.ConnectorOut != null)
                                            {
                                                if (this.BuildLine(systemTreeElement, visited))
                                                {
                                                    e.AddChild(systemTreeElement);
                                                }
                                            }
                                            else if (systemTreeElement.ConnectorIn != null && this.BuildLine(systemTreeElement, visited))
                                            {
                                                e.AddChild(systemTreeElement);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// True when c's origin matches a recorded point, whatever its direction.
        /// </summary>
        private bool ContainsOrigin(Connector c, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> cElementConnectors)
        {
            SystemTypeEnumeration.ConnectorFlowDirection connectorsDirection = this.GetConnectorsDirection(c, cElementConnectors);
            if (connectorsDirection == SystemTypeEnumeration.ConnectorFlowDirection.NONE)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the direction of the first recorded point within 0.0001 of c's origin, or NONE
        /// when none is that close.
        /// </summary>
        private SystemTypeEnumeration.ConnectorFlowDirection GetConnectorsDirection(Connector c, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> cElementConnectors)
        {
            foreach (KeyValuePair<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> current in cElementConnectors)
            {
                if (current.Key.DistanceTo(c.Origin) < 0.0001)
                {
                    return current.Value;
                }
            }
            return SystemTypeEnumeration.ConnectorFlowDirection.NONE;
        }
        
        /// <summary>
        /// Processes te and then its first child recursively, so only the Childs[0] chain is
        /// calculated. Totals are updated on the way back up, once the drops below are known.
        /// </summary>
        public void CalculateSupplyLine(SystemTreeElement te, bool stop)
        {
            // A parent is processed before its child, so a child with zero velocity inherits the
            // value already settled on its parent.
            if (te.Velocity == 0.0 && te.Parent != null)
            {
                te.Velocity = te.Parent.Velocity;
            }
            // A drop of exactly 0 means it has not been set yet, so it is calculated with the pipe
            // method or the duct fitting method. Other system types keep 0.
            if (te.PressureDrop == 0.0)
            {
                if (this._systemTypeEnum == SystemTypeEnumeration.SystemType.Pipes)
                {
                    this.UpdatePressureDrop(te);
                }
                else if (this._systemTypeEnum == SystemTypeEnumeration.SystemType.Ducts)
                {
                    this.UpdatePressureDropForDuctFitting(te);
                }
            }
            if (te.Childs.Count > 0)
            {
                this.CalculateSupplyLine(te.Childs[0], stop);
            }
            // Called after the recursion so the children's PressureDrop values are final when
            // summed.
            this.UpdateTotalLineDrop(te, stop);
        }

        /// <summary>
        /// Same as CalculateSupplyLine, except that a zero velocity is taken from below rather than
        /// from the parent.
        /// </summary>
        public void CalculateReturnLine(SystemTreeElement te, bool stop)
        {
            if (te.Velocity == 0.0)
            {
                SystemTreeElement systemTreeElement = te;
                // Descends the first-child chain to the first non-zero velocity. If none is found,
                // the last element's value, possibly 0, is used.
                while (systemTreeElement.Velocity == 0.0 && systemTreeElement.Childs.Count > 0)
                {
                    systemTreeElement = systemTreeElement.Childs[0];
                }
                te.Velocity = systemTreeElement.Velocity;
            }
            if (te.PressureDrop == 0.0)
            {
                if (this._systemTypeEnum == SystemTypeEnumeration.SystemType.Pipes)
                {
                    this.UpdatePressureDrop(te);
                }
                else if (this._systemTypeEnum == SystemTypeEnumeration.SystemType.Ducts)
                {
                    this.UpdatePressureDropForDuctFitting(te);
                }
            }
            if (te.Childs.Count > 0)
            {
                this.CalculateReturnLine(te.Childs[0], stop);
            }
            this.UpdateTotalLineDrop(te, stop);
        }

        /// <summary>
        /// Sets TotalLineDrop to the sum of PressureDrop over te's first-child chain, excluding te
        /// itself. With stop set, the sum ends before the first element carrying the PressureDropB
        /// parameter. For example, for te -&gt; A(2) -&gt; B(3, has PressureDropB) -&gt; C(4), stop
        /// gives 2 and no stop gives 9.
        /// </summary>
        public void UpdateTotalLineDrop(SystemTreeElement te, bool stop)
        {
            SystemTreeElement systemTreeElement = te;
            double lineDrop = 0.0;
            while (systemTreeElement.Childs.Count > 0)
            {
                systemTreeElement = systemTreeElement.Childs[0];
                if (stop)
                {
                    // Elements with no Revit element never stop the sum and are always added.
                    if (systemTreeElement.Element != null)
                    {
                        if (systemTreeElement.Element.GetParameter(SystemGlobalParameters.PressureDropB_ParameterName) != null)
                        {
                            break;
                        }
                    }
                }
                lineDrop += systemTreeElement.PressureDrop;
            }
            te.TotalLineDrop = lineDrop;
        }
    }
}
