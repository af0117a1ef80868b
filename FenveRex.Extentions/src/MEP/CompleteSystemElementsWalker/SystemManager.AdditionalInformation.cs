/*
 * Builds and classifies a tree of connected pipe and duct elements for a system. BuildLine walks
 * connectors depth-first from a start element and links each reachable element as a child, sharing
 * one visited list so that each element enters the tree at most once. CollectAdditionalInformation
 * and CollectAdditionalInformationForSystemWithInvisiblePoints then walk the finished tree in
 * pre-order and tag nodes as range, distribution, sprinkler or on-range. They also record range
 * pipe ids in the shared SystemTreeSpecificElements and skip subtrees under ids listed in its
 * sprinklerLeaves. Junctions are judged by JunctionCheck, which counts range and distribution
 * pipes around a node through the small helpers below, so Parent and Childs must already be filled
 * in before either collection pass runs.
 */
using FenveRex.Extentions.MEP.CompleteSystemElementsWalker;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Collections.Generic;
using System.Linq;
using FenveRex.Extentions.MEP.SystemElementsWalker;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {

        /// <summary>
        /// Adds e and everything reachable downstream of it (in the sense given by direction) to
        /// the tree, returning false when e is rejected so the caller does not attach it. The same
        /// visited list is passed through the whole recursion.
        /// </summary>
        private bool BuildLine(SystemTreeElement e, List<ElementId> visited, TreeWalkDirection direction)
        {
            // Returning false here keeps a second path to an already placed element from linking
            // it again, which also stops loops in the network.
            if (visited.Contains(e.Id))
                return false;

            // Elements without a system classification parameter are never part of the walk.
            var parameter = ParameterUtils.GetParameter(e.Element, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
            if (parameter == null)
                return false;

            var parameterClassification = parameter.AsString();
            // An empty or null classification passes, while a non-empty one must contain the
            // direction's text, for example to keep the walk inside one kind of system.
            if (!string.IsNullOrEmpty(parameterClassification) && parameterClassification.IndexOf(direction.GetDirection()) < 0)
                return false;

            ConnectorManager connectorManager = null;

            // Marked before the connector manager is looked up, so an element that later returns
            // false for lack of connectors is still visited and will not be tried again from
            // another path.
            visited.Add(e.Id);

            // Pipes and ducts carry their own connector manager, while fittings and equipment
            // reach it through MEPModel. Any other element leaves it null and is rejected below.
            if (e.Element is MEPCurve)
            {
                var mepCurve = (MEPCurve)e.Element;
                connectorManager = mepCurve.ConnectorManager;
            }

            if (e.Element is FamilyInstance)
            {
                var fi = (FamilyInstance)e.Element;
                connectorManager = fi.MEPModel.ConnectorManager;
            }

            if (connectorManager == null)
                return false;

            // Runs before the children are built, so it sees only this element and its connectors.
            GetElementsPreasureDrop(direction, e, connectorManager);

            // The duct velocity parameter is tried first and the pipe velocity parameter is the
            // fallback. If neither exists, Velocity keeps its previous value.
            var parameterVelocity = ParameterUtils.GetParameter(e.Element, BuiltInParameter.RBS_VELOCITY);
            if (parameterVelocity == null)
                parameterVelocity = ParameterUtils.GetParameter(e.Element, BuiltInParameter.RBS_PIPE_VELOCITY_PARAM);

            if (parameterVelocity != null)
                e.Velocity = parameterVelocity.AsDouble();

            foreach (Connector connector in connectorManager.Connectors)
            {
                // Reference connectors do not carry flow and would link unrelated elements.
                if (connector.ConnectorType == ConnectorType.Reference)
                    continue;

                if (connector.Domain != Domain.DomainPiping && connector.Domain != Domain.DomainHvac)
                    continue;

                // Only connectors whose flow direction matches the walk's inlet side are followed
                // further.
                if (connector.Direction != direction.GetFlowIn())
                    continue;

                // When several connectors match, the last one in the enumeration ends up stored on
                // e.
                if (direction.WalkDirection.Equals(TreeWalkDirection.ConnectorIn))
                    e.ConnectorIn = connector;
                else
                    e.ConnectorOut = connector;

                // AllRefs yields the connectors joined to this one, so each passing refConnector
                // belongs to a neighbouring element.
                foreach (Connector refConnector in connector.AllRefs)
                {
                    if (refConnector.ConnectorType == ConnectorType.Reference)
                        continue;

                    if (refConnector.Domain != Domain.DomainPiping && refConnector.Domain != Domain.DomainHvac)
                        continue;

                    if (refConnector.Direction != direction.GetFlowOut())
                        continue;

                    // The neighbour becomes a fresh node. It is only attached if its own recursive
                    // build succeeds.
                    var teNew = new SystemTreeElement(refConnector.Owner);

                    // The neighbour's connector is the opposite end from the one stored on e, so
                    // each link records the connector on both sides.
                    if (direction.WalkDirection.Equals(TreeWalkDirection.ConnectorIn))
                        teNew.ConnectorOut = refConnector;
                    else
                        teNew.ConnectorIn = refConnector;


                    // Depth-first: the whole branch under teNew is finished before the next
                    // neighbour is tried, so the first path to reach an element claims it.
                    if (BuildLine(teNew, visited, direction))
                        e.AddChild(teNew);
                }
            }

            // True even when no children were found, so a dead end is still kept as a leaf.
            return true;
        }

        /// <summary>
        /// Pre-order pass that sets FittingType, PipeAssignedType and range counts on each node,
        /// treating nodes without an element (invisible points) as junctions. Because a parent is
        /// handled before its children, sprinkler marks that JunctionCheck pushes down onto
        /// descendants are already present when those descendants are visited.
        /// </summary>
        public static void CollectAdditionalInformationForSystemWithInvisiblePoints(ref SystemTreeElement systemTreeElement,
          Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation, ref SystemTreeSpecificElements systemTreeSpecificElements)
        {
            // Listed sprinkler leaves and their whole subtree are skipped, since the return comes
            // before the recursion over the children.
            if (systemTreeElement.Element != null && systemTreeSpecificElements.sprinklerLeaves.Contains(systemTreeElement.Id.IntegerValue))
                return;

            // From here on every visited node has an additional-info object, which the later
            // assignments rely on.
            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();

            if (systemTreeElement.Element != null)
            {
                // Sprinkler heads are tagged as sprinkler both as a fitting and as a pipe
                // assignment.
                if (systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                {
                    if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                        systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                    systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;
                    systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                }
                else if (systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                {
                    if (systemTreeElement.Element is FamilyInstance)
                    {
                        var familyInstance = (FamilyInstance)systemTreeElement.Element;
                        var mechanicalFitting = familyInstance.MEPModel as MechanicalFitting;

                        // Crosses, tees and elbows are the junction kinds whose role is decided by
                        // counting the pipes around them.
                        if (mechanicalFitting.PartType == PartType.Cross || mechanicalFitting.PartType == PartType.Tee || mechanicalFitting.PartType == PartType.Elbow)
                        {
                            JunctionCheck(ref systemTreeElement, elementsPipeFixtureInformation);
                        }
                        else if (mechanicalFitting.PartType == PartType.Transition && systemTreeElement.Parent != null &&
                            systemTreeElement.Parent.Element != null && systemTreeElement.Parent.Element is MEPCurve && !IsRangePipe(systemTreeElement.Parent.Element) &&
                            systemTreeElement.Childs != null && systemTreeElement.Childs.Count == 1 && systemTreeElement.Childs[0].Element != null &&
                            systemTreeElement.Childs[0].Element is MEPCurve && IsRangePipe(systemTreeElement.Childs[0].Element))
                        {
                            // A transition fed by a non-range pipe whose single child is a range
                            // pipe marks the entry into a range, so it is judged like a junction.
                            JunctionCheck(ref systemTreeElement, elementsPipeFixtureInformation);
                        }
                        else if (mechanicalFitting.PartType == PartType.Transition && systemTreeElement.Parent != null &&
                                   systemTreeElement.Parent.Element != null && systemTreeElement.Parent.Element is MEPCurve && IsRangePipe(systemTreeElement.Parent.Element) &&
                                   systemTreeElement.Childs != null && systemTreeElement.Childs.Count == 1 && systemTreeElement.Childs[0].Element != null &&
                                   systemTreeElement.Childs[0].Element is MEPCurve && IsRangePipe(systemTreeElement.Childs[0].Element))
                        {
                            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                            // A transition between two range pipes lies inside a range and becomes
                            // OnRange.
                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.OnRange;
                        }
                        else if (mechanicalFitting.PartType == PartType.Cap && systemTreeElement.Parent != null &&
                            systemTreeElement.Parent.Element != null && systemTreeElement.Parent.Element is MEPCurve && IsRangePipe(systemTreeElement.Parent.Element))
                        {
                            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                            // A cap closing a range pipe also counts as OnRange.
                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.OnRange;
                        }
                    }
                }
                else if (systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                {
                    // Range pipes are tagged Range every time, even if an ancestor junction marked
                    // them Sprinkler earlier.
                    if (IsRangePipe(systemTreeElement.Element))
                    {
                        systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Range;
                        // Checked first so that the id list holds each range pipe once.
                        if (!systemTreeSpecificElements.rangePipes.Contains(systemTreeElement.Id.IntegerValue))
                            systemTreeSpecificElements.rangePipes.Add(systemTreeElement.Id.IntegerValue);
                    }
                    else if (systemTreeElement.SystemTreeElementAdditionalInfo == null ||
                            (systemTreeElement.SystemTreeElementAdditionalInfo != null && systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType != PipeAssignedType.Sprinkler))
                    {
                        // Non-range pipes become Distribution unless an ancestor junction already
                        // marked them Sprinkler, which this guard preserves.
                        systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Distribution;
                    }
                }
            }
            else if (systemTreeElement.InvisiblePoint)
            {
                // Invisible points have no element to inspect, so the pipe-counting check alone
                // decides their role.
                JunctionCheck(ref systemTreeElement, elementsPipeFixtureInformation);
            }

            if (systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    // A copy is needed because a foreach variable cannot be passed by ref. Changes
                    // to the child object itself still reach the tree.
                    var child1 = child;
                    CollectAdditionalInformationForSystemWithInvisiblePoints(ref child1, elementsPipeFixtureInformation,
                        ref systemTreeSpecificElements);
                }
            }
        }

        /// <summary>
        /// Decides whether a junction node is a range connection, a sprinkler branch or neither, by
        /// counting range and distribution pipes at its nearest upstream pipe and through its
        /// children. It writes FittingType, RangeConnectionType and RangeSprinklerCount on the node
        /// and may mark descendants as sprinkler.
        /// </summary>
        private static void JunctionCheck(ref SystemTreeElement systemTreeElement, Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation)
        {
            // Every exception inside is swallowed, so a failure leaves the node with whatever was
            // assigned before it.
            try
            {
                // Leaves have nothing to count and are left unchanged.
                if (systemTreeElement != null && systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
                {
                    if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                        systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();

                    // The general counters collect one count for the nearest upstream pipe plus
                    // one per pipe reached through the children, and the fixed patterns below are
                    // matched against them.
                    int rangeCountGeneral = 0;
                    int distributionCountGeneral = 0;
                    bool parentOnlyRange = false;
                    bool parentIsRange = false;

                    // Adds exactly one count for the nearest pipe found upward, or nothing if no
                    // ancestor is a pipe.
                    if (systemTreeElement.Parent != null)
                        CheckIfParentIsRangePipe(systemTreeElement.Parent, ref parentIsRange, ref rangeCountGeneral, ref distributionCountGeneral);

                    bool allFittingsAreRange = false;
                    bool checkChidls = true;

                    int childsAreRange = 0;
                    if (systemTreeElement.Childs != null)
                    {
                        bool stop = false;
                        // Counts pipe children and pipes reached through single-child chains.
                        // childsAreRange rises together with rangeCountGeneral.
                        CheckChildsForRange(systemTreeElement, ref stop, ref childsAreRange, ref rangeCountGeneral, ref distributionCountGeneral);

                        if (childsAreRange > 0)
                            allFittingsAreRange = true;

                        // When the upstream pipe and every counted child are range pipes, the node
                        // sits inside a range, so it is not a range connection and the check below
                        // is skipped.
                        if (allFittingsAreRange && parentIsRange && childsAreRange == systemTreeElement.Childs.Count)
                        {
                            parentOnlyRange = false;
                            checkChidls = false;
                        }
                    }

                    if (checkChidls)
                    {
                        // Provisionally a range connection whenever a range pipe touches the node
                        // on either side.
                        if (allFittingsAreRange || parentIsRange)
                            parentOnlyRange = true;
                    }

                    bool childContainsDistributionFitting = false;
                    // With a range pipe upstream and at least one range child, the node stays a
                    // range connection only if a deeper junction among its non-range children is
                    // itself judged Range. If the counts match none of the patterns, no search is
                    // made and the flag is cleared.
                    if (parentIsRange && systemTreeElement.Childs != null && childsAreRange >= 1)
                    {
                        // For example, a range pipe upstream, one range child and one distribution
                        // child gives range 2 and distribution 1, which is one of the accepted
                        // patterns.
                        if ((rangeCountGeneral == 1 && distributionCountGeneral == 2) ||
                            (rangeCountGeneral == 1 && distributionCountGeneral == 1) ||
                            (rangeCountGeneral == 2 && distributionCountGeneral == 1) ||
                            (rangeCountGeneral > 1 && rangeCountGeneral == distributionCountGeneral))
                            CheckChildsForDistributionFittings(systemTreeElement, ref childContainsDistributionFitting);

                        if (!childContainsDistributionFitting)
                            parentOnlyRange = false;
                    }
                    else if (parentIsRange && systemTreeElement.Childs != null && childsAreRange == 0)
                    {
                        // Same count patterns as above, applied when a range pipe feeds the node
                        // but no child is a range pipe.
                        if ((rangeCountGeneral == 1 && distributionCountGeneral == 2) ||
                            (rangeCountGeneral == 1 && distributionCountGeneral == 1) ||
                            (rangeCountGeneral == 2 && distributionCountGeneral == 1) ||
                            (rangeCountGeneral > 1 && rangeCountGeneral == distributionCountGeneral))
                            CheckChildsForDistributionFittings(systemTreeElement, ref childContainsDistributionFitting);

                        // No range junction downstream means the node only feeds branches off the
                        // range, so it becomes a sprinkler fitting and branches that reach a
                        // sprinkler head are marked too.
                        if (!childContainsDistributionFitting)
                        {
                            parentOnlyRange = false;

                            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;

                            SetChildsForSprinklerPipes(systemTreeElement);
                        }
                    }

                    // Reached with the flag set either when a range pipe touches a node fed from
                    // distribution, or when the downstream search found a Range junction.
                    if (parentOnlyRange)
                    {
                        try
                        {
                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.Range;
                            // Example: a distribution pipe upstream with one range child and one
                            // distribution child gives range 1 and distribution 2, a side
                            // connection.
                            if ((rangeCountGeneral == 1 && distributionCountGeneral == 2) ||
                                (rangeCountGeneral == 1 && distributionCountGeneral == 1))
                            {
                                systemTreeElement.SystemTreeElementAdditionalInfo.RangeConnectionType = RangeConnectionType.Sided;
                            }
                            else if ((rangeCountGeneral == 2 && distributionCountGeneral == 1) ||
                                    (rangeCountGeneral > 1 && rangeCountGeneral == distributionCountGeneral))
                            {
                                // Example: a distribution pipe upstream with two range children
                                // gives range 2 and distribution 1, a centred connection.
                                systemTreeElement.SystemTreeElementAdditionalInfo.RangeConnectionType = RangeConnectionType.Centerd;
                            }
                            else
                            {
                                // Any other pair, such as range 3 and distribution 1, is left as
                                // Unknown.
                                systemTreeElement.SystemTreeElementAdditionalInfo.RangeConnectionType = RangeConnectionType.Unknown;
                            }

                            try
                            {
                                if (parentIsRange)
                                {
                                    // Taken from the direct parent's fixture information, which
                                    // may be a fitting rather than the pipe counted upward. A
                                    // failure here is caught just below.
                                    systemTreeElement.SystemTreeElementAdditionalInfo.RangeSprinklerCount = systemTreeElement.Parent.PipeFixtureInformation.SK;
                                }
                                else
                                {
                                    // Only count feeds the result. The two other counters are
                                    // filled by the helpers but not read after this loop.
                                    int rangeCount = 0;
                                    int distributionCount = 0;
                                    int count = 0;
                                    if (systemTreeElement.Childs != null)
                                    {
                                        foreach (var child in systemTreeElement.Childs)
                                        {
                                            if (child.Element != null)
                                            {

                                                if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                                {
                                                    bool stop1 = false;
                                                    // For a fitting child, only the first pipe found
                                                    // below it is counted.
                                                    CountDistributionRange(ref stop1, child, ref distributionCount, ref rangeCount, ref count, ref elementsPipeFixtureInformation);
                                                }
                                                else if (!IsRangePipe(child.Element))
                                                    distributionCount = distributionCount + 1;
                                                else
                                                {
                                                    // Fixture information is keyed by the element id
                                                    // written as a decimal string. A range pipe missing
                                                    // from the dictionary adds nothing to count but is
                                                    // still counted as range.
                                                    if (elementsPipeFixtureInformation != null && elementsPipeFixtureInformation.ContainsKey(child.Element.Id.IntegerValue.ToString()))
                                                        count = count + elementsPipeFixtureInformation[child.Element.Id.IntegerValue.ToString()].SK;
                                                    rangeCount = rangeCount + 1;
                                                }

                                            }

                                            if (child.Element != null && child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting &&
                                                child.Childs != null && child.Childs.Count == 1)
                                            {
                                                // A fitting with a single child is tagged OnRange if
                                                // its one-child chain reaches a range pipe.
                                                CheckFittingIfIsOfTypeOnRange(child, child);
                                            }
                                        }
                                    }
                                    // Example: two range pipe children with SK 3 and 4 in the
                                    // dictionary give a RangeSprinklerCount of 7.
                                    systemTreeElement.SystemTreeElementAdditionalInfo.RangeSprinklerCount = count;
                                }
                            }
                            catch { }
                        }
                        catch { }

                    }
                    try
                    {
                        // A node that is not a range connection but sits between range pipes, with
                        // a range pipe upstream and range children, is a sprinkler fitting, and
                        // its non-range branches feed sprinklers.
                        if (systemTreeElement.SystemTreeElementAdditionalInfo.FittingType != FittingType.Range &&
                        allFittingsAreRange && childsAreRange > 0 && parentIsRange)
                        {
                            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();

                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;

                            // Range pipe children are skipped here, so they keep their Range
                            // tagging.
                            foreach (var child in systemTreeElement.Childs)
                            {
                                if (child.Element != null)
                                {
                                    if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting ||
                                        (child.Element is MEPCurve && !IsRangePipe(child.Element)))
                                    {
                                        // Both branches assign the same values: the child and all
                                        // of its descendants become Sprinkler.
                                        if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting &&
                                            child.Childs.Count == 1 && child.Childs[0].Element != null && child.Childs[0].Element is MEPCurve &&
                                            !IsRangePipe(child.Childs[0].Element))
                                        {
                                            if (child.SystemTreeElementAdditionalInfo == null)
                                                child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                                            child.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                                            SetAsSprinklerTypeAllLeaveas(child);
                                        }
                                        else
                                        {
                                            if (child.SystemTreeElementAdditionalInfo == null)
                                                child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                                            child.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                                            SetAsSprinklerTypeAllLeaveas(child);
                                        }

                                        // Fitting children are additionally tagged as sprinkler
                                        // fittings.
                                        if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                        {
                                            if (child.SystemTreeElementAdditionalInfo == null)
                                                child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                                            child.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Follows a chain of single-child nodes from child and tags parent OnRange as soon as the
        /// chain reaches a range pipe, either as a fitting's only child or as the node itself. The
        /// chain ends at any node with zero or several children.
        /// </summary>
        private static void CheckFittingIfIsOfTypeOnRange(SystemTreeElement parent, SystemTreeElement child)
        {
            if (child.Element != null)
            {
                // && binds tighter than ||, so the test reads as (fitting with a single range pipe
                // child) or (node is itself a range pipe).
                if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting &&
                                            child.Childs != null && child.Childs.Count == 1 && child.Childs[0].Element != null &&
                                             child.Childs[0].Element is MEPCurve && IsRangePipe(child.Childs[0].Element) ||
                                             (child.Element is MEPCurve && IsRangePipe(child.Element)))
                {
                    if (parent.SystemTreeElementAdditionalInfo == null)
                        parent.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                    parent.SystemTreeElementAdditionalInfo.FittingType = FittingType.OnRange;

                    return;
                }
            }

            // Recursion only continues while each node has exactly one child, so a branch point
            // ends the search with no tag.
            if (child.Childs != null && child.Childs.Count == 1)
                CheckFittingIfIsOfTypeOnRange(parent, child.Childs[0]);
        }

        /// <summary>
        /// Marks each direct child whose subtree holds a sprinkler head, together with all of that
        /// child's descendants, as Sprinkler. Returns true if at least one child was marked, and an
        /// exception ends the loop with the result so far.
        /// </summary>
        private static bool SetChildsForSprinklerPipes(SystemTreeElement systemTreeElement)
        {
            bool res = false;
            try
            {
                foreach (var child in systemTreeElement.Childs)
                {
                    bool sprinklerFound = false;
                    // The flag is reset for every child, so each branch is searched on its own.
                    CheckIfSystemtTreeElemetnGoesToSprinkler(child, ref sprinklerFound);

                    if (sprinklerFound)
                    {
                        if (child.SystemTreeElementAdditionalInfo == null)
                            child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                        child.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                        // The whole branch is tagged, including pipes and fittings on the way to
                        // the head.
                        SetAsSprinklerTypeAllLeaveas(child);
                        res = true;
                    }
                }
            }
            catch
            {

            }
            return res;
        }

        /// <summary>
        /// Depth-first search that sets sprinklerFound if this node or any descendant is a
        /// sprinkler category element. Once set, the remaining siblings are not visited.
        /// </summary>
        private static void CheckIfSystemtTreeElemetnGoesToSprinkler(SystemTreeElement systemTreeElement, ref bool sprinklerFound)
        {
            if (!sprinklerFound)
            {
                // The node itself is tested first, so passing a sprinkler head directly finds it.
                if (systemTreeElement.Element != null && systemTreeElement.Element.Category != null && systemTreeElement.Element.Category.Id != null &&
                    systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                {
                    sprinklerFound = true;
                }

                if (!sprinklerFound && systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
                {
                    foreach (var child in systemTreeElement.Childs)
                    {
                        CheckIfSystemtTreeElemetnGoesToSprinkler(child, ref sprinklerFound);

                        if (sprinklerFound)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Searches the subtree for a junction that JunctionCheck would classify as Range. It skips
        /// range pipes and everything below them, and stops as soon as one is found.
        /// </summary>
        private static void CheckChildsForDistributionFittings(SystemTreeElement systemTreeElement, ref bool childContainsDistributionFitting)
        {
            try
            {
                // The flag is shared through the recursion, so a result found deeper ends every
                // pending level.
                if (childContainsDistributionFitting)
                    return;

                if (systemTreeElement.Childs != null)
                {
                    foreach (var child in systemTreeElement.Childs)
                    {
                        // Range pipes and their subtrees are not searched, because the question is
                        // whether a non-range branch reaches a range junction.
                        if (child.Element != null && child.Element is MEPCurve && IsRangePipe(child.Element))
                            continue;

                        if (child.InvisiblePoint || (child.Element != null && child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting))
                        {
                            var child1 = child;
                            if (child.Element is FamilyInstance)
                            {
                                var familyInstance = (FamilyInstance)child.Element;
                                var mechanicalFitting = familyInstance.MEPModel as MechanicalFitting;

                                if (mechanicalFitting.PartType == PartType.Cross || mechanicalFitting.PartType == PartType.Tee || mechanicalFitting.PartType == PartType.Elbow)
                                {
                                    // An empty dictionary keeps this trial run from reading
                                    // fixture counts, and the call can recurse back into this
                                    // method for deeper junctions.
                                    JunctionCheck(ref child1, new Dictionary<string, PipeFixtureInformation>());
                                }
                            }
                            else if (child.InvisiblePoint)
                            {
                                JunctionCheck(ref child1, new Dictionary<string, PipeFixtureInformation>());
                            }

                            // A fitting of any other part type is not re-checked here, so only
                            // earlier FittingType values can count for it.
                            if (child1.SystemTreeElementAdditionalInfo != null && child1.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                            {
                                childContainsDistributionFitting = true;
                            }
                            // The child's own info is replaced with a fresh object after the test,
                            // so this probe leaves the child with default values. Marks the probe
                            // wrote onto deeper nodes stay in place.
                            child1.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();

                            if (childContainsDistributionFitting)
                                break;
                        }

                        // Fittings that were probed are still descended into when nothing was
                        // found.
                        if (!childContainsDistributionFitting && child.Childs != null && child.Childs.Count > 0)
                            CheckChildsForDistributionFittings(child, ref childContainsDistributionFitting);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Tags every descendant of child, not child itself, as a sprinkler pipe, and fittings and
        /// invisible points among them as sprinkler fittings. A null Childs list throws inside the
        /// loop and is absorbed by the catch, ending that branch.
        /// </summary>
        private static void SetAsSprinklerTypeAllLeaveas(SystemTreeElement child)
        {
            try
            {
                foreach (var v in child.Childs)
                {
                    if (v.SystemTreeElementAdditionalInfo == null)
                        v.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                    v.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                    if (v.InvisiblePoint || (v.Element != null && v.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting))
                    {
                        v.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;
                    }
                    if (v.Childs != null && v.Childs.Count > 0)
                    {
                        SetAsSprinklerTypeAllLeaveas(v);
                    }

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Counts pipe children of the node as range or distribution. A non-pipe child is followed
        /// only while it has exactly one child, so a transition leading to a pipe still counts that
        /// pipe. Nodes with several children, and leaves, add nothing.
        /// </summary>
        private static void CheckChildsForRange(SystemTreeElement systemTreeElement, ref bool stop, ref int childsAreRange, ref int rangeCountGeneral, ref int distributionCountGeneral)
        {
            try
            {
                foreach (var val in systemTreeElement.Childs)
                {
                    if (val.Element != null && val.Element is MEPCurve)
                    {
                        if (IsRangePipe(val.Element))
                        {
                            childsAreRange = childsAreRange + 1;
                            rangeCountGeneral = rangeCountGeneral + 1;
                        }
                        else
                            distributionCountGeneral = distributionCountGeneral + 1;
                    }
                    else
                    {
                        // A single-child chain is passed through. For example, a fitting whose
                        // only child is a range pipe adds one to both childsAreRange and
                        // rangeCountGeneral.
                        if (val.Childs != null && val.Childs.Count == 1)
                            CheckChildsForRange(val, ref stop, ref childsAreRange, ref rangeCountGeneral, ref distributionCountGeneral);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Walks up from the given node to the first ancestor that is a pipe or duct, including the
        /// node itself, and adds one to the range or distribution counter depending on that
        /// element. A walk that reaches the root without finding one counts nothing.
        /// </summary>
        private static void CheckIfParentIsRangePipe(SystemTreeElement systemTreeElement, ref bool parentIsRange, ref int rangeCountGeneral, ref int distributionCountGeneral)
        {
            try
            {
                if (systemTreeElement.Element != null && systemTreeElement.Element is MEPCurve)
                {
                    if (IsRangePipe(systemTreeElement.Element))
                    {
                        parentIsRange = true;
                        rangeCountGeneral = rangeCountGeneral + 1;
                        return;
                    }
                    else
                    {
                        distributionCountGeneral = distributionCountGeneral + 1;
                        return;
                    }
                }
                else
                {
                    // Fittings and invisible points are passed through on the way up.
                    if (systemTreeElement.Parent != null)
                    {
                        CheckIfParentIsRangePipe(systemTreeElement.Parent, ref parentIsRange, ref rangeCountGeneral, ref distributionCountGeneral);
                        return;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sets parentOnlyRange when the node is a range pipe, or when it is a fitting or invisible
        /// point all of whose children satisfy the same test recursively. Other elements, leaves
        /// among fittings and non-range pipes leave it false, and an already true flag is kept
        /// without further checks.
        /// </summary>
        private static void CheckParentForRange(SystemTreeElement parent, ref bool parentOnlyRange)
        {
            if (!parentOnlyRange)
            {
                if (parent.Element != null && parent.Element is MEPCurve)
                {
                    if (!IsRangePipe(parent.Element))
                        return;
                    else
                    {
                        parentOnlyRange = true;
                        return;
                    }
                }
                else if ((parent.Element != null && parent.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting) || parent.InvisiblePoint)
                {
                    if (parent.Childs != null && parent.Childs.Count > 0)
                    {
                        int parentChildsAreRange = 0;

                        foreach (var val in parent.Childs)
                        {
                            bool parentOnlyRange1 = false;
                            CheckParentForRange(val, ref parentOnlyRange1);
                            if (parentOnlyRange1)
                                parentChildsAreRange = parentChildsAreRange + 1;
                        }

                        // Every child must pass, so one non-range branch leaves the flag false.
                        if (parentChildsAreRange == parent.Childs.Count)
                            parentOnlyRange = true;
                    }
                }
            }
        }

        /// <summary>
        /// Counts the first pipe reached depth-first below te as range or distribution and, for a
        /// range pipe, adds its SK from the dictionary to count. The shared stop flag then ends the
        /// whole walk, so each call with a fresh flag counts at most one pipe.
        /// </summary>
        private static void CountDistributionRange(ref bool stop, SystemTreeElement te, 
            ref int distributionCount, ref int rangeCount, ref int count, ref Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation)
        {
            if (te != null && te.Childs != null)
            {
                foreach (var val in te.Childs)
                {
                    if (val.Element != null)
                    {
                        if (val.Element is MEPCurve)
                        {
                            if (!IsRangePipe(val.Element))
                                distributionCount = distributionCount + 1;
                            else
                            {
                                if (elementsPipeFixtureInformation.ContainsKey(val.Element.Id.IntegerValue.ToString()))
                                    count = count + elementsPipeFixtureInformation[val.Element.Id.IntegerValue.ToString()].SK;
                                rangeCount = rangeCount + 1;
                            }
                            // Set right after counting, so the loop breaks after this pipe and
                            // every pending level unwinds.
                            stop = true;
                        }
                        else
                        {
                            // Non-pipe elements with an element attached are searched first
                            // through this call.
                            CountDistributionRange(ref stop, val, ref distributionCount, ref rangeCount, ref count, ref elementsPipeFixtureInformation);
                        }
                    }

                    if (stop)
                        break;

                    // Repeats the descent for every child that did not stop the walk. For nodes
                    // without an element this is their only search, and for others it searches
                    // again a branch in which no pipe was counted.
                    CountDistributionRange(ref stop, val, ref distributionCount, ref rangeCount, ref count, ref elementsPipeFixtureInformation);
                }
            }
        }

        /// <summary>
        /// Simpler pre-order pass that hands crosses, tees and elbows to FittingCheck and records
        /// range pipes. It prunes listed sprinkler leaves the same way as the invisible-point
        /// variant.
        /// </summary>
        public static void CollectAdditionalInformation(ref SystemTreeElement systemTreeElement,
            Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation, ref SystemTreeSpecificElements systemTreeSpecificElements)
        {
            // Listed sprinkler leaves and everything under them are skipped.
            if (systemTreeElement.Element != null && systemTreeSpecificElements.sprinklerLeaves.Contains(systemTreeElement.Id.IntegerValue))
                return;

            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();

            if (systemTreeElement.Element != null)
            {
                if (systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                {
                    if (systemTreeElement.Element is FamilyInstance)
                    {
                        var familyInstance = (FamilyInstance)systemTreeElement.Element;
                        var mechanicalFitting = familyInstance.MEPModel as MechanicalFitting;

                        if (mechanicalFitting.PartType == PartType.Cross || mechanicalFitting.PartType == PartType.Tee || mechanicalFitting.PartType == PartType.Elbow)
                        {
                            // Junction fittings without a connector manager are skipped, so
                            // FittingCheck always receives one.
                            var connectionManager = familyInstance.MEPModel.ConnectorManager;
                            if (connectionManager != null)
                                FittingCheck(ref systemTreeElement, familyInstance, connectionManager, elementsPipeFixtureInformation, ref systemTreeSpecificElements);

                        }
                    }
                }
                else if (systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                {
                    // Only range pipes are tagged in this pass, and non-range pipes keep whatever
                    // PipeAssignedType they already had.
                    if (IsRangePipe(systemTreeElement.Element))
                    {
                        systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Range;
                        if (!systemTreeSpecificElements.rangePipes.Contains(systemTreeElement.Id.IntegerValue))
                            systemTreeSpecificElements.rangePipes.Add(systemTreeElement.Id.IntegerValue);
                    }
                }
            }

            if (systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    // Copied because the foreach variable cannot be passed by ref, while changes
                    // to the child object still land in the tree.
                    var child1 = child;
                    CollectAdditionalInformation(ref child1, elementsPipeFixtureInformation, ref systemTreeSpecificElements);
                }
            }
        }
    }
}
