/*
 * Finds the elements that clash with a sprinkler family instance, looking only at the candidates
 * filed under the same space as the instance. Both checks follow the same steps. They map the
 * instance id to a space id through elementSpaceDictionary and take that space's candidate ids
 * from spaceElementsDictionary. They exclude the instance and its host, run an
 * ElementIntersectsSolidFilter, and append new hits to the caller's ref list. The
 * selected-sprinkler check tests one cylinder built around the instance's location point, while
 * the element check tests each of the instance's own solids. Every exception is swallowed, so a
 * failure leaves the list holding whatever had already been added.
 */
using System;
using System.Collections.Generic;
using FenveRex.Extentions.Utilities.InterferenceCheck;
using FenveRex.UnitUtilities;
using NordeMex.ElementExtentions;
using NordeMex.Geometry;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun
{
    /// <summary>
    /// Keeps no state between calls apart from DefaultRadius; each collector, filter and id set is
    /// local to a call.
    /// </summary>
    public class SprinklerInterferenceRun : I_InterferenceRun
    {
        //500 mm
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        public SprinklerInterferenceRun() { }

        /// <summary>
        /// Appends to intersectingElements every candidate in the instance's space whose geometry
        /// meets a cylinder around the instance. The list is created only when there is at least
        /// one hit, so a null list stays null when nothing is found. The element must be a
        /// FamilyInstance with a LocationPoint, a bounding box and a transform; otherwise nothing
        /// happens.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // Local to this call: it stops an element being added twice here, but it is not seeded
            // from intersectingElements, so an element added by an earlier call can be added
            // again.
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                if (element != null && element is FamilyInstance && element.Location != null && element.Location is LocationPoint)
                {
                    BoundingBoxXYZ eBBox = element.get_BoundingBox(null);
                    if (eBBox != null)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        if (fi != null)
                        {
                            Transform instanceTransform = fi.GetTransform();
                            if (instanceTransform != null && instanceTransform.BasisZ != null)
                            {
                                #region spaces
                                // Both indexer lookups throw KeyNotFoundException when the
                                // instance or its space has no entry; the outer catch then ends
                                // the call with nothing added.
                                int spaceId = elementSpaceDictionary[fi.Id.IntegerValue];
                                List<ElementId> checkElements = spaceElementsDictionary[spaceId];
                                if (checkElements != null && checkElements.Count > 0)
                                {
                                    // x y plane
                                    XYZ eLocationPnt = (fi.Location as LocationPoint).Point;
                                    XYZ p0bb = eBBox.Min;
                                    XYZ p1bb = eBBox.Max;
                                    // p2 is Max moved down to Min's elevation, so its distance
                                    // from Min is the diagonal of the box's footprint. Example:
                                    // Min (0,0,0) and Max (3,4,1) give a diagonal of 5 and a
                                    // radius of 2.5, which is kept unless defaultRadius is larger.
                                    XYZ p2 = new XYZ(p1bb.X, p1bb.Y, p0bb.Z);
                                    double radius = p2.DistanceTo(p0bb);
                                    radius = radius / 2;
                                    if (radius < defaultRadius)
                                    {
                                        radius = defaultRadius;
                                    }
                                    // p3 is Min raised to Max's elevation, so height is the box's
                                    // vertical extent: 1 in the example above.
                                    XYZ p3 = new XYZ(p0bb.X, p0bb.Y, p1bb.Z);
                                    double height = p3.DistanceTo(p0bb);
                                    CurveLoop curveLoop = new CurveLoop();
                                    XYZ ptCenter = eLocationPnt;
                                    Application application = fi.Document.Application;

                                    Arc arc1;
                                    Arc arc2;
                                    // The half arcs from 0 to π and from π to 2π meet end to end,
                                    // closing a full circle in the world XY plane around the
                                    // location point, which CurveLoop requires to be contiguous.
                                    arc1 = CurveUtils.NewArc(ptCenter, radius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    arc2 = CurveUtils.NewArc(ptCenter, radius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

                                    curveLoop.Append(arc1);
                                    curveLoop.Append(arc2);

                                    List<CurveLoop> curveLoops = new List<CurveLoop>();
                                    curveLoops.Add(curveLoop);

                                    // Extruded along the instance's Z axis by the box height, so
                                    // the cylinder starts at the location point's elevation rather
                                    // than at the bottom of the box.
                                    Solid proximitySolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, instanceTransform.BasisZ, height);

                                    FilteredElementCollector proCollector = new FilteredElementCollector(fi.Document, checkElements);
                                    List<ElementId> excludeIds = new List<ElementId>();
                                    #region hosted
                                    // A failed host lookup is ignored; the host is then simply not
                                    // excluded.
                                    try
                                    {
                                        ElementInfoCS hostElementInfo = ElementInfoCS.GetHostData(fi);
                                        if (hostElementInfo != null && hostElementInfo.HostElement != null && hostElementInfo.HostElement.Id != null)
                                            excludeIds.Add(hostElementInfo.HostElement.Id);
                                    }
                                    catch
                                    {
                                    }
                                    #endregion
                                    // Excluding the instance stops it matching its own cylinder.
                                    excludeIds.Add(fi.Id);
                                    proCollector.Excluding(excludeIds);
                                    IList<Element> intersectingElements2 = proCollector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();
                                    if (intersectingElements2 != null && intersectingElements2.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                            intersectingElements = new List<Element>();
                                        foreach (Element intersectingElement in intersectingElements2)
                                        {
                                            // The per-element try keeps one bad element from
                                            // discarding the hits already collected.
                                            try
                                            {
                                                if (intersectingElement != null && intersectingElement.Id != null && intersectingElement.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(intersectingElement.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(intersectingElement);
                                                    insertedElements.Add(intersectingElement.Id.IntegerValue);
                                                }
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                }
                                #endregion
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
        /// Tests the instance's own solids instead of a proximity cylinder, so only direct overlaps
        /// with candidates in the same space are reported. There is no LocationPoint or
        /// bounding-box requirement. The loop also has no self-id check, because the collector
        /// already excludes the instance.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                if (element != null && element is FamilyInstance)
                {
                    FamilyInstance fi = element as FamilyInstance;
                    if (fi != null)
                    {
                        #region spaces
                        // As in the selected-sprinkler check, a missing dictionary entry throws
                        // here and the call ends silently.
                        int spaceId = elementSpaceDictionary[fi.Id.IntegerValue];
                        List<ElementId> checkElements = spaceElementsDictionary[spaceId];
                        if (checkElements != null && checkElements.Count > 0)
                        {
                            List<Solid> solids = SolidUtilities.GetSolids(fi);
                            if (solids != null && solids.Count > 0)
                            {
                                // Host data is fetched before the collector is built; if it fails,
                                // the host stays null and only the instance is excluded.
                                ElementInfoCS hostElementInfo = null;
                                try
                                {
                                    hostElementInfo = ElementInfoCS.GetHostData(fi);
                                }
                                catch
                                {
                                }

                                FilteredElementCollector proCollector =
                                    new FilteredElementCollector(fi.Document, checkElements);
                                List<ElementId> excludeIds = new List<ElementId>();
                                #region hosted
                                if (hostElementInfo != null && hostElementInfo.HostElement != null && hostElementInfo.HostElement.Id != null)
                                    excludeIds.Add(hostElementInfo.HostElement.Id);
                                #endregion
                                excludeIds.Add(fi.Id);
                                // Each solid is tested with its own collector, since WherePasses
                                // adds to a collector's filters and would otherwise combine the
                                // solid filters.
                                proCollector.Excluding(excludeIds);
                                // Hits from all the solids are merged through insertedElements, so
                                // an element touching several solids is listed once.
                                foreach (Solid proximitySolid in solids)
                                {
                                    if (proximitySolid != null)
                                    {
                                        ElementIntersectsSolidFilter elementIntersectsSolidFilter = new ElementIntersectsSolidFilter(proximitySolid);
                                        IList<Element> intersectingElements2 = new FilteredElementCollector(fi.Document, checkElements).Excluding(excludeIds).WherePasses(elementIntersectsSolidFilter).ToElements();
                                        if (intersectingElements2 != null && intersectingElements2.Count > 0)
                                        {
                                            if (intersectingElements == null)
                                                intersectingElements = new List<Element>();
                                            foreach (Element intersectingElement in intersectingElements2)
                                            {
                                                try
                                                {
                                                    if (intersectingElement != null && intersectingElement.Id != null && !insertedElements.Contains(intersectingElement.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(intersectingElement);
                                                        insertedElements.Add(intersectingElement.Id.IntegerValue);
                                                    }
                                                }
                                                catch
                                                { }
                                            }
                                        }
                                        // The filter is released on each pass, before the next
                                        // solid's filter is built.
                                        elementIntersectsSolidFilter.Dispose();
                                        if (intersectingElements2 != null)
                                        {
                                            intersectingElements2.Clear();
                                        }
                                    }
                                }
                                proCollector.Dispose();
                            }
                        }
                        #endregion
                    }
                }
            }
            catch
            {
            }
        }
    }
}
