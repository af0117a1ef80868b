/*
 * Finds the elements that clash with a sprinkler family instance and appends new hits to the
 * caller's ref list, looking only at the candidates that share the instance's space. The
 * selected-sprinkler check builds a cylinder from the instance's first connector. Its radius is
 * half the bounding-box footprint with defaultRadius as a floor, and its length comes from the
 * first face found along the connector axis, falling back to the box height. The cylinder is
 * extruded against the connector's Z axis. The element check first confirms that the space id
 * loads as a SpatialElement and then tests the instance's own solids. Private helpers build
 * rule-sized round solids and run the exclude-filter-merge step with a set supplied by the caller.
 * The public methods swallow every exception.
 */
using System;
using System.Collections.Generic;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.Utilities.InterferenceCheck;
using FenveRex.UnitUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun
{
    public class SprinklerSystemInterferenceRun : I_InterferenceRun
    {
        //500 mm
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        public SprinklerSystemInterferenceRun() { }

        /// <summary>
        /// Appends hits to intersectingElements, creating the list only on the first hit; any
        /// exception ends the call and leaves the list as it stands. The instance also needs an MEP
        /// model with at least one connector: when MEPModel is null the access throws, and nothing
        /// is added.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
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
                            ConnectorManager eManager = fi.MEPModel.ConnectorManager;
                            if (eManager != null && eManager.Connectors != null &&
                                eManager.Connectors.Size > 0)
                            {
                                // Only the first non-null connector is used; its origin and
                                // coordinate system place the whole cylinder.
                                Connector cnr = null;
                                foreach (Connector evConnector in eManager.Connectors)
                                {
                                    if (evConnector != null)
                                    {
                                        cnr = evConnector;
                                        break;
                                    }
                                }
                                if (cnr != null)
                                {
                                    #region spaces
                                    // An instance or space missing from either dictionary throws
                                    // here, and the catch ends the call.
                                    int spaceId = elementSpaceDictionary[element.Id.IntegerValue];
                                    List<ElementId> checkElements = spaceElementsDictionary[spaceId];
                                    if (checkElements != null && checkElements.Count > 0)
                                    {
                                        XYZ eLocationPnt = (fi.Location as LocationPoint).Point;

                                        XYZ p0bb = eBBox.Min;
                                        XYZ p1bb = eBBox.Max;
                                        XYZ p2 = new XYZ(p1bb.X, p1bb.Y, p0bb.Z);
                                        // The radius is half the footprint diagonal, never less
                                        // than defaultRadius. The height starts as the box's
                                        // vertical extent and is replaced below only when a face
                                        // qualifies.
                                        double radius = p2.DistanceTo(p0bb);
                                        radius = radius / 2;
                                        if (radius < defaultRadius)
                                        {
                                            radius = defaultRadius;
                                        }
                                        XYZ p3 = new XYZ(p0bb.X, p0bb.Y, p1bb.Z);
                                        double height = p3.DistanceTo(p0bb);

                                        // The first face in GetFacesAll order qualifies when its
                                        // projected point lies more than 0.004 from the connector
                                        // origin and straight along the connector's Z axis, in
                                        // either direction. That face sets the height, and the
                                        // remaining faces are not checked.
                                        List<Face> faces = FaceUtils.GetFacesAll(fi);
                                        if (faces != null && faces.Count > 0)
                                        {
                                            foreach (Face face in faces)
                                            {
                                                XYZ projectionPoint = ProjectionUtils.GetPointProjected(face, cnr.Origin);
                                                if (projectionPoint != null)
                                                {
                                                    double distance = projectionPoint.DistanceTo(cnr.Origin);

                                                    // The distance test also keeps the vector non-zero
                                                    // before Normalize, since a face through the
                                                    // connector origin projects onto the origin itself.
                                                    if (projectionPoint != null && distance > 0.004)
                                                    {
                                                        // Example: origin (0,0,10), BasisZ (0,0,1) and
                                                        // projection (0,0,9.5) give the unit vector
                                                        // (0,0,-1), which matches -BasisZ, so height becomes
                                                        // 0.5. A projection off the axis, such as
                                                        // (0.2,0,9.5), matches neither direction and the
                                                        // face is skipped.
                                                        if ((projectionPoint - cnr.Origin).Normalize().IsAlmostEqualTo(cnr.CoordinateSystem.BasisZ) || (projectionPoint - cnr.Origin).Normalize().IsAlmostEqualTo(-cnr.CoordinateSystem.BasisZ))
                                                        {
                                                            height = distance;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        CurveLoop curveLoop = new CurveLoop();

                                        // The plane's normal is -BasisZ through the connector
                                        // origin, so the circle lies across the connector axis and
                                        // the cylinder starts at the connector.
                                        Plane plane =
                                             PlaneUtils.NewPlane(fi.Document.Application.Create, -cnr.CoordinateSystem.BasisZ, cnr.Origin);
                                        Application application = fi.Document.Application;

                                        Arc arc1;
                                        Arc arc2;
                                        arc1 = CurveUtils.NewArc(plane, radius, 0, Math.PI);
                                        arc2 = CurveUtils.NewArc(plane, radius, Math.PI, 2 * Math.PI);

                                        curveLoop.Append(arc1);
                                        curveLoop.Append(arc2);

                                        List<CurveLoop> curveLoops = new List<CurveLoop>();
                                        curveLoops.Add(curveLoop);

                                        // The extrusion runs along -BasisZ whichever side the
                                        // height face was found on; in the example above the
                                        // cylinder spans z 10 down to 9.5.
                                        Solid proximitySolid =
                                            GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, -cnr.CoordinateSystem.BasisZ, height);

                                        // Candidates are limited to the space's ids, the instance
                                        // and any host found are excluded, and hits are
                                        // de-duplicated within this call only.
                                        FilteredElementCollector proCollector = new FilteredElementCollector(fi.Document, checkElements);
                                        List<ElementId> excludeIds = new List<ElementId>();
                                        #region hosted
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
                                        excludeIds.Add(fi.Id);
                                        proCollector.Excluding(excludeIds);
                                        IList<Element> intersectingElements2 = proCollector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();
                                        if (intersectingElements2 != null && intersectingElements2.Count > 0)
                                        {
                                            if (intersectingElements == null)
                                                intersectingElements = new List<Element>();
                                            foreach (Element intersectingElement in intersectingElements2)
                                            {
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
                                            intersectingElements2.Clear();
                                        }
                                        proCollector.Dispose();
                                    }
                                    #endregion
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

        /// <summary>
        /// Tests the instance's own solids and checks the space entry first. A null or empty
        /// dictionary, a missing key, or an id that does not load as a SpatialElement ends the call
        /// with nothing added. A null element throws at the first Id access, and the catch swallows
        /// it.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            try
            {
                if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(element.Id.IntegerValue))
                {
                    HashSet<int> insertedElements = new HashSet<int>();

                    // The space is loaded only to confirm that its id refers to a SpatialElement;
                    // the same id, read again below, selects the candidate list.
                    Element spaceElement = CollectorUtils.GetElement(element.Document, elementSpaceDictionary[element.Id.IntegerValue]);
                    Autodesk.Revit.DB.SpatialElement space =
                                        spaceElement as SpatialElement;
                    if (space != null)
                    {
                        int spaceId = elementSpaceDictionary[element.Id.IntegerValue];

                        // This lookup has no guard, so a space absent from spaceElementsDictionary
                        // throws and the catch ends the call.
                        List<ElementId> checkElements = spaceElementsDictionary[spaceId];
                        if (checkElements != null && checkElements.Count > 0)
                        {
                            List<Solid> solids = SolidUtilities.GetSolids(element);
                            if (solids != null && solids.Count > 0)
                            {
                                // A failed host lookup leaves the host null, so only the element
                                // itself is excluded.
                                ElementInfoCS hostElementInfo = null;
                                try
                                {
                                    hostElementInfo = ElementInfoCS.GetHostData(element);
                                }
                                catch
                                {
                                }

                                FilteredElementCollector proCollector =
                                    new FilteredElementCollector(element.Document, checkElements);
                                List<ElementId> excludeIds = new List<ElementId>();
                                #region hosted
                                if (hostElementInfo != null && hostElementInfo.HostElement != null && hostElementInfo.HostElement.Id != null)
                                    excludeIds.Add(hostElementInfo.HostElement.Id);
                                #endregion
                                excludeIds.Add(element.Id);
                                // The same exclusions apply to every solid filter that
                                // follows.
                                proCollector.Excluding(excludeIds);
                                // Hits from all the solids are merged through insertedElements, so
                                // an element meeting several solids is listed once. There is no
                                // self-id check here because the collector already excludes the
                                // element.
                                foreach (Solid proximitySolid in solids)
                                {
                                    if (proximitySolid != null)
                                    {
                                        ElementIntersectsSolidFilter elementIntersectsSolidFilter = new ElementIntersectsSolidFilter(proximitySolid);
                                        // Each solid filters a fresh collector with the same
                                        // exclusions, so earlier filters do not carry over.
                                        IList<Element> intersectingElements2 = new FilteredElementCollector(element.Document, checkElements).Excluding(excludeIds).WherePasses(elementIntersectsSolidFilter).ToElements();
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
                                        // The filter and the per-solid list are released on every
                                        // pass, before the next solid is tested.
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
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a cylinder around a line-based element's centreline. The profile circle sits at
        /// the line's start point, across the line direction, and is extruded along the line for
        /// its full length. Returns null when the location curve is not a Line. The radius comes
        /// only from the rule's Radius parameter, not from the element's size.
        /// </summary>
        private Solid GetProximilitySolidRound(RuleParameterSet ruleParameterSet, Element element)
        {
            double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0);
            Line pipeCenterLine = LocationUtils.GetLocationCurveCurve(element) as Line;
            if (pipeCenterLine == null)
                return null;
            XYZ startPoint =
                CurveUtils.GetEndPoint(pipeCenterLine, 0);
            XYZ direction =
                VectorUtils.GetVectorOfCurve(pipeCenterLine);

            // The profile axes are cross products with world Z, so they are non-zero only when the
            // line is not vertical. Example: direction (1,0,0) gives xBasisY (0,-1,0) and xBasisX
            // (0,0,-1), a circle in the YZ plane, perpendicular to the line.
            XYZ xBasisY = direction.CrossProduct(XYZ.BasisZ);
            XYZ xBasisX = direction.CrossProduct(xBasisY);

            List<CurveLoop> ruleProfile =
                 CurveArrayUtils.GetCircle(element.Document.Application, startPoint, radius, xBasisY, xBasisX);
            return GeometryCreationUtilities.CreateExtrusionGeometry(ruleProfile, direction, pipeCenterLine.Length);
        }

        /// <summary>
        /// Builds a cylinder for a point-located instance, taking each dimension as the larger of
        /// the bounding-box value and the rule value. The circle follows the instance's own BasisX
        /// and BasisY and is extruded along BasisZ. Nothing is caught here, so an instance whose
        /// Location is not a LocationPoint throws a NullReferenceException to the caller.
        /// </summary>
        private static Solid GetProximilitySolidRound(RuleParameterSet ruleParameterSet, BoundingBoxXYZ eBBox, Element familyInstance, Transform instanceTransform)
        {
            double ruleRadius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0);
            double ruleHeight = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName, 0);
            XYZ eLocationPnt = (familyInstance.Location as LocationPoint).Point;

            #region getradius
            XYZ p0bb = eBBox.Min;
            XYZ p1bb = eBBox.Max;
            // Example: Min (0,0,0) and Max (3,4,1) with rule radius 2 and rule height 1.5. Half
            // the footprint diagonal is 2.5, which beats 2, and the box height of 1 is raised to
            // 1.5.
            XYZ p2 = new XYZ(p1bb.X, p1bb.Y, p0bb.Z);
            double radius = p2.DistanceTo(p0bb);
            radius = radius / 2;
            if (radius < ruleRadius)
            {
                radius = ruleRadius;
            }
            XYZ p3 = new XYZ(p0bb.X, p0bb.Y, p1bb.Z);
            double height = p3.DistanceTo(p0bb);
            if (height < ruleHeight)
            {
                height = ruleHeight;
            }
            #endregion
            List<CurveLoop> ruleProfile =
            CurveArrayUtils.GetCircle(familyInstance.Document.Application, eLocationPnt, radius, instanceTransform.BasisX, instanceTransform.BasisY);
            return GeometryCreationUtilities.CreateExtrusionGeometry(ruleProfile, instanceTransform.BasisZ, height);
        }

        /// <summary>
        /// gets all elements intersecting with proximity solid
        /// </summary>
        private void GetIntersectElements(Element element, ref List<Element> intersectingElements, HashSet<int> insertedElements, Solid proximitySolid, List<ElementId> elementIds)
        {
            // Runs the exclude-filter-merge step that the public checks also perform, but takes
            // insertedElements from the caller, so a set reused across calls de-duplicates across
            // all of them. Candidates are limited to elementIds, and the element is excluded along
            // with its host when the host data loads.
            FilteredElementCollector proCollector = new FilteredElementCollector(element.Document, elementIds);
            List<ElementId> excludeIds = new List<ElementId>();
            #region hosted
            try
            {
                ElementInfoCS hostElementInfo = ElementInfoCS.GetHostData(element);
                if (hostElementInfo != null && hostElementInfo.HostElement != null && hostElementInfo.HostElement.Id != null)
                    excludeIds.Add(hostElementInfo.HostElement.Id);
            }
            catch
            {
            }
            #endregion
            excludeIds.Add(element.Id);
            proCollector.Excluding(excludeIds);
            IList<Element> intersectingElements2 = proCollector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();
            if (intersectingElements2 != null && intersectingElements2.Count > 0)
            {
                // The ref list is created only when the solid filter returns at least one element,
                // so a null list passed in stays null when nothing intersects.
                if (intersectingElements == null)
                    intersectingElements = new List<Element>();
                foreach (Element intersectingElement in intersectingElements2)
                {
                    try
                    {
                        // The self-id comparison and the shared set both apply, so the element and
                        // anything already recorded in insertedElements are skipped.
                        if (intersectingElement != null && intersectingElement.Id != null && intersectingElement.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(intersectingElement.Id.IntegerValue))
                        {
                            intersectingElements.Add(intersectingElement);
                            insertedElements.Add(intersectingElement.Id.IntegerValue);
                        }
                    }
                    catch
                    { }
                }
                intersectingElements2.Clear();
            }
            proCollector.Dispose();
        }
    }
}
