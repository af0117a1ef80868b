/*
 * Finds the structural hubs and analytical nodes near a truss or element by searching its bounding
 * box, and groups the physical elements that meet at each hub. GetHubsFromBoundingBox and
 * GetNodesFromBoundingBox find the candidates. GetElementIdsInHub walks each hub's connectors to
 * the analytical models attached to it. GetHubs and GetReferencePointNodes keep only hubs whose
 * attached elements all belong to the truss, and wrap each one in a ZaltezaHub.
 * AddMissingBeamsToApropriateHubs then adds members whose location curve runs through a hub point.
 * Each method catches and discards exceptions, so a failure shows up as an empty or partial result
 * rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


using Autodesk.Revit;
using Autodesk.Revit.Creation;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using NordeMex.Utilities;
using NordeMex.ElementUtils.StorageClasses;

namespace NordeMex.ElementUtils
{
    public static class AnalyticalModelUtilities
    {
        /// <summary>
        /// Returns the Hub elements from a collector built around the element's bounding box; any
        /// exception leaves the list empty.
        /// </summary>
        public static List<Hub> GetHubsFromBoundingBox(Autodesk.Revit.DB.Element element)
        {
            List<Hub> output = new List<Hub>();
            try
            {
                FilteredElementCollector col = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(element, false);
                col.OfClass(typeof(Hub));
                output = col.ToElements().Cast<Hub>().ToList();

            }
            catch
            {

            }
            return output;
        }

        /// <summary>
        /// Returns analytical nodes (ReferencePoints in the analytical-node category) whose boxes
        /// intersect the element's box after Expand3 adjusts it by 0.01. It returns null when no
        /// outline can be built, and an empty list when an exception is thrown.
        /// </summary>
        public static List<ReferencePoint> GetNodesFromBoundingBox(Autodesk.Revit.DB.Element element)
        {
            List<ReferencePoint> output = new List<ReferencePoint>();
            try
            {
                // Passing null asks for the model-space box rather than one tied to a view.
                BoundingBoxXYZ bb = element.get_BoundingBox(null);

                BoundingBoxUtils.Expand3(bb, 0.01);

                Outline outL = BoundingBoxUtils.GetOutline(bb);

                // Here the caller gets null, not an empty list: in GetReferencePointNodes the
                // foreach then throws, that method's handler catches it, and it returns an empty
                // list.
                if (outL == null)
                    return null;

                BoundingBoxIntersectsFilter bbintSect = new BoundingBoxIntersectsFilter(outL);

                FilteredElementCollector myElemCol = new FilteredElementCollector(element.Document);
                // The bounding-box, category and class filters combine, so an element must pass
                // all three.
                myElemCol
                    .WherePasses(bbintSect)
                    .OfCategory(BuiltInCategory.OST_AnalyticalNodes)
                    .OfClass(typeof(ReferencePoint));


                output = myElemCol.ToElements().Cast<ReferencePoint>().ToList();

            }
            catch
            {

            }
            return output;
        }

        /// <summary>
        /// Collects the physical element behind every analytical model referenced by any of the
        /// hub's connectors. Duplicates are not removed, so an element reached through several
        /// connectors appears several times.
        /// </summary>
        public static List<Element> GetElementsInHub(Hub hub)
        {
            List<Autodesk.Revit.DB.Element> elementsInHub = new List<Autodesk.Revit.DB.Element>();
            try
            {
                if (hub != null)
                {
                    ConnectorManager cm = hub.GetHubConnectorManager();
                    if (cm != null)
                    {
                        foreach (Connector connector in cm.Connectors)
                        {
                            foreach (Connector refConnector in connector.AllRefs)
                            {
                                // If an owner is not an AnalyticalModel, the cast throws and only
                                // that reference is skipped; the loops go on.
                                try
                                {
                                    // AnalyticalModel.GetElementId gives the id of the physical
                                    // element the analytical model belongs to.
                                    Autodesk.Revit.DB.Element Ele = CollectorUtils.GetElement(hub.Document, ((AnalyticalModel)refConnector.Owner).GetElementId());
                                    if (Ele != null)
                                        elementsInHub.Add(Ele);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return elementsInHub;
        }

        /// <summary>
        /// Follows the same connector walk as GetElementsInHub but returns ids without resolving
        /// them; the truss methods use these ids to test membership.
        /// </summary>
        public static List<ElementId> GetElementIdsInHub(Hub hub)
        {
            List<ElementId> elementIdsInHub = new List<ElementId>();
            try
            {
                if (hub != null)
                {
                    ConnectorManager cm = hub.GetHubConnectorManager();
                    if (cm != null)
                    {
                        foreach (Connector connector in cm.Connectors)
                        {
                            foreach (Connector refConnector in connector.AllRefs)
                            {
                                try
                                {
                                    ElementId id = ((AnalyticalModel)refConnector.Owner).GetElementId();
                                    if (id != null)
                                        elementIdsInHub.Add(id);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return elementIdsInHub;
        }

        /// <summary>
        /// Keeps a bounding-box hub only when it has attached ids and every one is in
        /// truss.Members. For example, a hub joining truss members A and B and a column C outside
        /// the truss fails the All test and is dropped.
        /// </summary>
        public static List<ZaltezaHub> GetHubs(Autodesk.Revit.DB.Structure.Truss truss)
        {
            List<ZaltezaHub> output = new List<ZaltezaHub>();
            try
            {
                List<Autodesk.Revit.DB.Structure.Hub> trussHubs = GetHubsFromBoundingBox(truss);

                foreach (Autodesk.Revit.DB.Structure.Hub hub in trussHubs)
                {
                    List<ElementId> elementIdsInHub = GetElementIdsInHub(hub);

                    if (elementIdsInHub != null && elementIdsInHub.Count > 0)
                    {
                        if (elementIdsInHub.All(x => truss.Members.Contains(x)))
                        {
                            List<Autodesk.Revit.DB.Element> elementsInHub = new List<Element>();

                            elementIdsInHub.ForEach(x => elementsInHub.Add(CollectorUtils.GetElement(truss.Document, x)));

                            // Elements whose volume equals zero within DoubleUtilities' tolerance
                            // are removed, so a ZaltezaHub can hold fewer elements than the hub
                            // has ids. GetReferencePointNodes does not do this.
                            elementsInHub.RemoveAll(x=>DoubleUtilities.IsDoublesEqual(0,VolumeUtils.GetElementVolume(x)));

                            ZaltezaHub zaltezaHub = new ZaltezaHub(hub, elementsInHub);
                            output.Add(zaltezaHub);
                        }
                    }
                }
            }
            catch
            {

            }
            return output;
        }

        /// <summary>
        /// Starts from the analytical nodes instead of the hubs, follows each node's hub id, and
        /// applies the same truss-membership test. The node is recorded on the result, and
        /// zero-volume elements are kept.
        /// </summary>
        public static List<ZaltezaHub> GetReferencePointNodes(Autodesk.Revit.DB.Structure.Truss truss)
        {
            List<ZaltezaHub> output = new List<ZaltezaHub>();
            try
            {
                List<ReferencePoint> nodes = GetNodesFromBoundingBox(truss);

                foreach (ReferencePoint node in nodes)
                {
                    if (node != null)
                    {
                        // The as cast yields null when the id does not resolve to a Hub, so that
                        // node is skipped.
                        Hub hub = CollectorUtils.GetElement(truss.Document, node.GetHubId()) as Hub;
                        if (hub != null)
                        {
                            List<ElementId> elementIdsInHub = GetElementIdsInHub(hub);

                            if (elementIdsInHub != null && elementIdsInHub.Count > 0)
                            {
                                if (elementIdsInHub.All(x => truss.Members.Contains(x)))
                                {
                                    List<Autodesk.Revit.DB.Element> elementsInHub = new List<Element>();

                                    elementIdsInHub.ForEach(x => elementsInHub.Add(CollectorUtils.GetElement(truss.Document, x)));

                                    ZaltezaHub zaltezaHub = new ZaltezaHub(hub, elementsInHub);
                                    zaltezaHub.NodeReferencePoint = node;
                                    output.Add(zaltezaHub);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return output;
        }

        /// <summary>
        /// First fills the caller's map (created if null) with each member's location curve. Then,
        /// for each hub that has a Point, it adds every nonzero-volume entry of the map whose curve
        /// passes through that point. Because the whole map is scanned, entries left in it from
        /// earlier calls are also tested against the hubs.
        /// </summary>
        public static void AddMissingBeamsToApropriateHubs(ref List<ZaltezaHub> hubs, List<FamilyInstance> allTrussMembers, ref Dictionary<FamilyInstance, Curve> memebersLocationCurves)
        {
            try
            {
                if (memebersLocationCurves == null)
                    memebersLocationCurves = new Dictionary<FamilyInstance, Curve>();

                foreach (FamilyInstance beam in allTrussMembers)
                {
                    if (beam != null)
                    {
                        Curve c = LocationUtils.GetLocationCurveCurve(beam);
                        if (c != null)
                            memebersLocationCurves[beam] = c;
                    }
                }

                foreach (ZaltezaHub aHub in hubs)
                {
                    if (aHub.Point != null)
                    {
                        foreach (KeyValuePair<FamilyInstance, Curve> pair in memebersLocationCurves)
                        {
                            // Because each pair has its own handler, a failing volume or distance
                            // check skips only that member.
                            try
                            {
                                if (!DoubleUtilities.IsDoublesEqual(0, VolumeUtils.GetElementVolume(pair.Key)))
                                {
                                    if (CurveUtils.IsOnCurveByDistance(pair.Value, aHub.Point))
                                    {
                                        aHub.AddElement(pair.Key);
                                    }
                                }
                            }
                            catch
                            {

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
}
