/*
 * Finds elements that clash with a family instance's own solids, or with a cylinder hung below a
 * sprinkler's first connector. Both methods look up the element's space in elementSpaceDictionary,
 * then take that space's element ids from spaceElementsDictionary as the only candidates. The
 * instance and its host are left out, and each hit is appended once per call to the list passed by
 * ref. Any failure ends the call silently, leaving whatever was already added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Electrical;
using AcPlandeUtils = NordeMex.Geometry.PlaneUtils;
using AcCurveUtils = NordeMex.Geometry.CurveUtils;
using AcUnitUtils = FenveRex.UnitUtilities.MyUnit;

namespace FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun
{
   /// <summary>
   /// Finds elements in the same space that intersect a family instance's geometry or a sprinkler's
   /// spray zone.
   /// </summary>
   public class FamilyInstnaceInterferenceRun : I_InterferenceRun
    {
        /// <summary>
        /// 500 mm converted to internal units, the minimum zone radius.
        /// </summary>
        public double DefaultRadius = AcUnitUtils.CovertToAPI(500.0, DisplayUnitType.DUT_MILLIMETERS);
        public FamilyInstnaceInterferenceRun() { }

        /// <summary>
        /// Adds each clashing element once, across all solids of the instance. The instance must be
        /// in elementSpaceDictionary and its space in spaceElementsDictionary; a missing key is
        /// swallowed by the outer catch and nothing is added.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // Holds the integer ids added during this call only; elements already in the incoming
            // list are not checked, so calling twice with the same list can add an element again.
            HashSet<int> intersectedElementIds=new HashSet<int>();
            // Errors such as a KeyNotFoundException from the two dictionary lookups land in the
            // empty catch at the end, so the caller sees no error, only fewer or no results.
            try
            {
                if (element != null && element is FamilyInstance)
                {
                    FamilyInstance familyInstance = element as FamilyInstance;
                    if (familyInstance != null)
                    {
                        // Throws when the instance has no space entry, ending the method before
                        // any solid is tested.
                        int spaceId = elementSpaceDictionary[familyInstance.Id.IntegerValue];
                        List<ElementId> roomElementIds = spaceElementsDictionary[spaceId];
                        if (roomElementIds != null && roomElementIds.Count > 0)
                        {
                            // An instance with no solids gets no check at all, even if it has
                            // other geometry.
                            List<Solid> solids = NordeMex.Geometry.SolidUtilities.GetSolids(familyInstance);
                            if(solids!=null && solids.Count>0)
                            {
                                // Stays null if host lookup fails, so the instance is then the
                                // only id excluded.
                                NordeMex.ElementExtentions.ElementInfoCS hostInfo = null;
                                try
                                {
                                    hostInfo = NordeMex.ElementExtentions.ElementInfoCS.GetHostData(familyInstance);
                                }
                                catch { }
                                // Each solid is queried on its own; an element touching several
                                // solids is still added once, thanks to intersectedElementIds.
                                foreach (Solid solid in solids)
                                {
                                    if (solid != null)
                                    {
                                        // A new collector per solid, because Excluding and
                                        // WherePasses narrow the collector in place.
                                        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(familyInstance.Document, roomElementIds);
                                        // Rebuilt for every solid, because each collector is new
                                        // and unfiltered.
                                        List<ElementId> excludingElementIds = new List<ElementId>();
                                        // The host is excluded so a face-hosted fixture does not
                                        // report its own ceiling or wall.
                                        if (hostInfo != null && hostInfo.HostElement != null && hostInfo.HostElement.Id != null)
                                        {
                                            excludingElementIds.Add(hostInfo.HostElement.Id);
                                        }
                                        excludingElementIds.Add(familyInstance.Id);

                                        filteredElementCollector.Excluding(excludingElementIds);
                                        // Passes elements whose geometry intersects the solid, so
                                        // elements that only touch the instance's bounding box are
                                        // not reported.
                                        ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(solid);
                                        // ToElements runs the query; the collector is already
                                        // limited to the space's ids minus the excluded ones.
                                        IList<Element> intersectedElements = filteredElementCollector.WherePasses(filter).ToElements();
                                        if (intersectedElements != null && intersectedElements.Count > 0)
                                        {
                                            // The caller's list is created only on a first hit, so
                                            // a null list passed in stays null when nothing
                                            // clashes.
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }
                                            foreach (Element interElement in intersectedElements)
                                            {
                                                try
                                                {
                                                    // Ids are compared as integers, the same key used
                                                    // for intersectedElementIds and the two
                                                    // dictionaries.
                                                    if (interElement != null && interElement.Id != null && !intersectedElementIds.Contains(interElement.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(interElement);
                                                        intersectedElementIds.Add(interElement.Id.IntegerValue);
                                                    }
                                                }
                                                catch { }
                                            }
                                        }
                                        // Releases the collector and filter for this solid before
                                        // the next one is processed.
                                        filteredElementCollector.Dispose();
                                        filter.Dispose();
                                        if (intersectedElements != null)
                                        {
                                            // Clears only the query result; the elements already
                                            // copied into intersectingElements stay there.
                                            intersectedElements.Clear();
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch { }


        }
        /// <summary>
        /// Builds a cylinder below the sprinkler's first connector and reports space elements that
        /// intersect it. Only point-based family instances with at least one connector are checked.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // Per-call id set, as in the instance check; it keeps the reported list free of
            // repeats within this one zone query.
            HashSet<int> intersectedElementIds = new HashSet<int>();
            try
            {
                // Line-based or unplaced instances are skipped, since the zone is built from a
                // point-placed fixture.
                if (element != null && element is FamilyInstance &&  element.Location!=null && element.Location is LocationPoint)
                {
                    // A view-independent, axis-aligned box in model coordinates, so its sizes feed
                    // both the radius and the fallback height.
                    BoundingBoxXYZ bbXYZ = element.get_BoundingBox(null);
                    if (bbXYZ != null)
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance != null)
                        {
                            // For a family with no MEP model this throws, and the outer catch ends
                            // the method with nothing added.
                            ConnectorManager connectionMan = familyInstance.MEPModel.ConnectorManager;
                            if (connectionMan != null && connectionMan.Connectors != null && connectionMan.Connectors.Size > 0)
                            {
                                Connector connector = null;
                                // Takes the first non-null connector in enumeration order; its
                                // origin and BasisZ define the zone's centre and axis.
                                foreach (Connector conn in connectionMan.Connectors)
                                {
                                    if (conn != null)
                                    {
                                        connector = conn;
                                        break;
                                    }
                                }
                                if (connector != null)
                                {

                                    // Both lookups throw on a missing key, like in the instance
                                    // check.
                                    int spaceId = elementSpaceDictionary[familyInstance.Id.IntegerValue];
                                    List<ElementId> roomElementIds = spaceElementsDictionary[spaceId];
                                    if (roomElementIds != null && roomElementIds.Count > 0)
                                    {
                                        XYZ pointMin = bbXYZ.Min;
                                        XYZ pointMax = bbXYZ.Max;
                                        // Max corner dropped to the min Z, so its distance to the
                                        // min corner is the plan diagonal of the box.
                                        XYZ projectedPoint = new XYZ(pointMax.X, pointMax.Y, pointMin.Z);
                                        // Half the plan diagonal of the bounding box; e.g. a 0.4
                                        // by 0.3 box gives diagonal 0.5 and radius 0.25, then
                                        // raised to defaultRadius if smaller.
                                        double radius = projectedPoint.DistanceTo(pointMin);
                                        // Halving the diagonal gives the radius of a circle that
                                        // encloses the box in plan.
                                        radius = radius / 2;
                                        if (radius < defaultRadius)
                                        {
                                            radius = defaultRadius;
                                        }
                                        // Min corner raised to the max Z, so the distance below is
                                        // the box height; for example, Z from 0 to 0.6 gives 0.6.
                                        XYZ maxProjected = new XYZ(pointMin.X, pointMin.Y, pointMax.Z);

                                        // Starts as the box height, used when no face qualifies
                                        // below.
                                        double sprinklerMountHeight = maxProjected.DistanceTo(pointMin);
                                        // Every face of the instance is tested, in the order the
                                        // helper returns them.
                                        List<Face> faces = NordeMex.Geometry.FaceUtils.GetFacesAll(familyInstance);
                                        if (faces != null && faces.Count > 0)
                                        {
                                            foreach (Face face in faces)
                                            {
                                                // A null projection means the connector origin does
                                                // not project onto that face, so the face is
                                                // skipped.
                                                XYZ facePointProjection = NordeMex.Geometry.ProjectionUtils.GetPointProjected(face, connector.Origin);
                                                if (facePointProjection != null)
                                                {
                                                    // The distance from the connector to the face
                                                    // becomes the zone height when the direction test
                                                    // below passes.
                                                    double distance = facePointProjection.DistanceTo(connector.Origin);
                                                    // Ignores faces within 0.004 internal units of the
                                                    // connector, which would give a near-zero extrusion
                                                    // height.
                                                    if (facePointProjection != null && distance > 0.004)
                                                    {
                                                        // Only a face straight along the connector axis,
                                                        // either direction, sets the height; the first such
                                                        // face wins.
                                                        if ((facePointProjection - connector.Origin).Normalize().IsAlmostEqualTo(connector.CoordinateSystem.BasisZ) ||
                                                            (facePointProjection - connector.Origin).Normalize().IsAlmostEqualTo(-connector.CoordinateSystem.BasisZ))
                                                        {
                                                            sprinklerMountHeight = distance;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // One loop holding the full circle, as the extrusion needs
                                        // a closed profile.
                                        CurveLoop curveLoop = new CurveLoop();

                                        // The plane sits at the connector origin with normal
                                        // opposite to the connector's BasisZ, so the circle is
                                        // centred on the connector.
                                        Plane plane = AcPlandeUtils.NewPlane(familyInstance.Document.Application.Create, -connector.CoordinateSystem.BasisZ, connector.Origin);
                                        // Two half arcs form the full circle, since one closed arc
                                        // cannot be made by the API.
                                        Arc circle1 = AcCurveUtils.NewArc(plane, radius, 0, 1 * Math.PI);
                                        // Angles are in radians; the second arc starts where the
                                        // first ends, which closes the loop.
                                        Arc circle2 = AcCurveUtils.NewArc(plane, radius, 1 * Math.PI, 2 * Math.PI);

                                        // Arcs are appended in angle order, so each curve starts
                                        // where the previous one ends.
                                        curveLoop.Append(circle1);
                                        curveLoop.Append(circle2);

                                        // The extrusion takes a list of loops; a single outer loop
                                        // gives a solid cylinder with no holes.
                                        List<CurveLoop> curveLoops = new List<CurveLoop>();
                                        curveLoops.Add(curveLoop);

                                        // Extruded away from the connector direction by the mount
                                        // height, giving the zone cylinder.
                                        Solid proximitySolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops,-connector.CoordinateSystem.BasisZ, sprinklerMountHeight);
                                        // Candidates are only the space's element ids, so elements
                                        // in other spaces never appear even if the cylinder
                                        // reaches them.
                                        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(familyInstance.Document, roomElementIds);
                                        List<ElementId> excludingElementIds = new List<ElementId>();
                                        // A host lookup failure is swallowed here so the zone is
                                        // still tested with only the sprinkler excluded.
                                        try
                                        {
                                            NordeMex.ElementExtentions.ElementInfoCS hostInfo = NordeMex.ElementExtentions.ElementInfoCS.GetHostData(familyInstance);
                                            if (hostInfo != null && hostInfo.HostElement != null && hostInfo.HostElement.Id != null)
                                            {
                                                excludingElementIds.Add(hostInfo.HostElement.Id);
                                            }
                                        }
                                        catch { }
                                        // The sprinkler is always excluded, even when no host was
                                        // found.
                                        excludingElementIds.Add(familyInstance.Id);

                                        filteredElementCollector.Excluding(excludingElementIds);
                                        // Tests real element geometry against the cylinder, not
                                        // bounding boxes.
                                        ElementIntersectsSolidFilter filter = new ElementIntersectsSolidFilter(proximitySolid);
                                        // Runs the query over the filtered collector and returns
                                        // the clashing elements.
                                        IList<Element> intersectedElements = filteredElementCollector.WherePasses(filter).ToElements();
                                        if (intersectedElements != null && intersectedElements.Count > 0)
                                        {
                                            // A null list passed in is created only on a first
                                            // hit, as in the instance check.
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }
                                            foreach (Element interElement in intersectedElements)
                                            {
                                                try
                                                {
                                                    // Also skips the sprinkler itself, besides the
                                                    // collector exclusion.
                                                    if (interElement != null && interElement.Id != null && interElement.Id.IntegerValue != element.Id.IntegerValue && !intersectedElementIds.Contains(interElement.Id.IntegerValue))
                                                    {
                                                        // Added in query order; the id goes into the set at
                                                        // once so a repeat in the same result is skipped.
                                                        intersectingElements.Add(interElement);
                                                        intersectedElementIds.Add(interElement.Id.IntegerValue);
                                                    }
                                                }
                                                catch { }
                                            }
                                        }
                                    }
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
