/*
 * Finds the elements that clash with, or fall within a clearance zone around, a given Revit
 * element, checking only the candidate ids listed for that element's space. Callers pass two
 * dictionaries: one maps an element's integer id to a space id, and the other maps that space id
 * to the candidate element ids. Each check builds one or more solids, runs an
 * ElementIntersectsSolidFilter over the candidates with the element and its host excluded, and
 * appends the hits to a shared ref list, skipping ids already added in the same call. The
 * controller-driven overload of RunInterferenceCheckForSelectedSprinkler1 picks a cylinder, a
 * sphere, a half sphere or a tube around a straight location line from a rule. It falls back to
 * RunInterferenceCheckForElement, which uses the element's own solids, when no rule or no zone
 * applies. Every public method swallows exceptions, so a failure part way through leaves whatever
 * was already appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;
using NordeMex.Geometry;
using NordeMex.ElementUtils;
using Tallenex.Products;
using Tallenex.Products.Licence;
using NordeMex.DebugUtilities;
using NordeMex.MepUtils;
using FenveRex.NetworkLicense;
using FenveRex.UnitUtilities;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.IFC;
using NordeMex.GlobalConstants;
using FenveRex.Extentions.Utilities.InterferenceCheck;
using FenveRex.Extentions.Utilities.InterferenceCheck.Controllers;

namespace FenveRex.Extentions.Utilities.InterferenceCheck
{
    /// <summary>
    /// Holds no per-call state; apart from DefaultRadius, every result comes from the arguments and
    /// the document the element belongs to.
    /// </summary>
    public class InterferenceRun: InterferenceCheckInterferenceRun.I_InterferenceRun
    {
        /// <summary>
        /// A minimum zone radius of 500 mm, passed through MyUnit.CovertToAPI so it is in the
        /// document's internal length units. The methods below take their radius as a parameter or
        /// from a rule, not from this field.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI( 500, DisplayUnitType.DUT_MILLIMETERS);
        

        public InterferenceRun()
        {
            #region Constructor
            #endregion
        }


        /// <summary>
        /// Builds a cylinder at the instance's location point and collects candidates from the
        /// element's space that intersect it. The radius is half the bounding box's horizontal
        /// diagonal, raised to defaultRadius if smaller. The height is the box's vertical extent.
        /// The element id must be a key in elementSpaceDictionary, and its space must be a key in
        /// spaceElementsDictionary. Otherwise the lookup throws, the outer catch swallows it, and
        /// nothing is added.
        /// </summary>
        public  void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements,  double defaultRadius, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // Created fresh on each call, so duplicates are only filtered within this call. An
            // element already in intersectingElements from an earlier call can be appended again.
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                // Only point-based family instances get a zone; any other element returns with the
                // list untouched.
                if (element != null &&
                        (element is FamilyInstance) &&
                        (element.Location != null) &&
                        (element.Location is LocationPoint)
                   )
                {
                    // Passing null asks for the model bounding box rather than one for a
                    // particular view.
                    BoundingBoxXYZ bbox = element.get_BoundingBox( null);
                    if (bbox != null)
                    {
                        FamilyInstance familyInstance = (element as FamilyInstance);
                        if (familyInstance != null )
                        {
                            

                            // The transform's BasisZ is used below as the extrusion direction of
                            // the zone.
                            Transform transform = familyInstance.GetTransform();
                            if (transform != null && transform.BasisZ != null)
                            {
                                // Neither dictionary lookup is guarded by ContainsKey; a missing
                                // key ends the method through the outer catch.
                                int spatialElementId = elementSpaceDictionary[element.Id.IntegerValue] ;
                                List<ElementId> roomConcerns =  spaceElementsDictionary[spatialElementId] ;
                                if (roomConcerns != null && roomConcerns.Count > 0)
                                {
                                    

                                    // The zone is centred on the placement point, not on the
                                    // centre of the bounding box.
                                    XYZ origin =  (familyInstance.Location as LocationPoint).Point;
                                    XYZ min = bbox.Min;
                                    XYZ max = bbox.Max;
                                    // Drops Max to the Min elevation, so the distance to Min is
                                    // the box's horizontal diagonal. For Min (0,0,0) and Max
                                    // (2,2,1) it is about 2.83, giving a radius of about 1.41.
                                    XYZ projectedPoint = new XYZ(max.X, max.Y, min.Z);
                                    double consideringRadiusDefault1 =  projectedPoint.DistanceTo(min) ;
                                    consideringRadiusDefault1 = consideringRadiusDefault1 / 2;

                                    // The computed radius only ever grows to the minimum. In the
                                    // example above, with defaultRadius 1.64, the radius becomes
                                    // 1.64.
                                    if (consideringRadiusDefault1  < defaultRadius)
                                    {
                                       consideringRadiusDefault1  = defaultRadius;
                                    }


                                    // Keeps Min's X and Y and takes Max's Z, so this distance is
                                    // simply Max.Z minus Min.Z (1 in the example).
                                    XYZ maxProjected = new XYZ(min.X, min.Y, max.Z);
                                    double height =  maxProjected.DistanceTo(min) ;

                                    CurveLoop curveLoop = new CurveLoop();

                                    
                                    XYZ newPoint = origin;

                                    Autodesk.Revit.ApplicationServices.Application app = familyInstance.Document.Application;

                                    

                                    // The two arcs span 0 to π and π to 2π with the same centre
                                    // and radius, so together they close into one full circle for
                                    // the profile loop.
                                    Arc arc1 = CurveUtils.NewArc(newPoint, consideringRadiusDefault1, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    Arc arc2 = CurveUtils.NewArc(newPoint, consideringRadiusDefault1, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

                                    curveLoop.Append(arc1);
                                    curveLoop.Append(arc2);
                                    List<CurveLoop> curveLoopList = new List<CurveLoop>();
                                    curveLoopList.Add(curveLoop);


                                    // The circle is extruded from the placement point along the
                                    // instance's BasisZ by the box height, giving a cylinder that
                                    // starts at the point rather than straddling it.
                                    Solid proximitySolid  =  GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, transform.BasisZ, height);


                                    // Restricting the collector to the space's candidate ids keeps
                                    // the solid test to that list instead of the whole document.
                                    FilteredElementCollector filteredElementCollector = new FilteredElementCollector(familyInstance.Document, roomConcerns);
                                    
                                    List<ElementId> ignoredElementIds = new List<ElementId>();
                                    

                                    try
                                    {
                                        // The host lookup is wrapped separately so a failure there
                                        // still lets the check run, with only the instance itself
                                        // excluded.
                                        ElementInfoCS elementInfoCS = ElementInfoCS.GetHostData(familyInstance);
                                        if (elementInfoCS != null && elementInfoCS.HostElement != null && elementInfoCS.HostElement.Id != null)
                                             ignoredElementIds.Add( elementInfoCS.HostElement.Id);
                                    }
                                    catch
                                    {
                                    }

                                    ignoredElementIds.Add(familyInstance.Id);

                                    // The list always holds at least the instance's own id, so
                                    // Excluding is never given an empty set.
                                    filteredElementCollector.Excluding(ignoredElementIds);

                                     
                                    IList<Element> intersecting = filteredElementCollector.WherePasses(  new ElementIntersectsSolidFilter(proximitySolid)).ToElements();

                                   
                                    if (intersecting != null && intersecting.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();
                                        }
                                        foreach (Element ele in intersecting)
                                        {
                                            try
                                            {
                                                // Skips the element itself and any id already taken
                                                // in this call; a null or failing entry is skipped
                                                // by the inner catch without stopping the loop.
                                                if (ele != null && ele.Id != null && ele.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(ele.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(ele);
                                                    insertedElements.Add(ele.Id.IntegerValue);
                                                }
                                            }
                                            catch
                                            {
                                            }

                                        }

                                        // The filtered list is emptied once its elements have been
                                        // copied into intersectingElements.
                                        intersecting.Clear();
                                    }
                                    // Dispose is reached only when nothing above threw; an
                                    // exception skips it.
                                    filteredElementCollector.Dispose();
                                    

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


        /// <summary>
        /// Clash check using the element's own geometry rather than a clearance zone. Each solid
        /// from SolidUtilities.GetSolids is tested against the space's candidate ids, and the hits
        /// are merged into intersectingElements. Nothing happens unless the element's id is in
        /// elementSpaceDictionary and the mapped id resolves to a SpatialElement. This is the
        /// fallback used by the controller-driven overload whenever it cannot build a zone.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            try
            {
                // A null element throws here on element.Id and is absorbed by the outer catch.
                if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(element.Id.IntegerValue))
                {
                    HashSet<int> insertedElements = new HashSet<int>();
                    // The spatial element is only checked for existence; its geometry plays no
                    // part in the test.
                    SpatialElement spatialElement = CollectorUtils.GetElement(element.Document, elementSpaceDictionary[element.Id.IntegerValue]) as SpatialElement;
                    if (spatialElement != null)
                    {

                        int spatialElementId = elementSpaceDictionary[element.Id.IntegerValue];
                        // Unlike the key above, the space id is not checked against
                        // spaceElementsDictionary; a missing entry ends the method silently.
                        List<ElementId> roomConcerns = spaceElementsDictionary[spatialElementId];
                        if (roomConcerns != null && roomConcerns.Count > 0)
                        {



                            List<Solid> primarySolids = SolidUtilities.GetSolids(element);
                            
                            if (primarySolids != null && primarySolids.Count > 0)
                            {
                                ElementInfoCS elementInfoCS = null;
                                // A failed host lookup leaves elementInfoCS null, so only the
                                // element itself is excluded.
                                try
                                {
                                    elementInfoCS = ElementInfoCS.GetHostData(element);
                                }
                                catch
                                {
                                }

                                List<ElementId> ignoredElementIds = new List<ElementId>();

                                if (elementInfoCS != null && elementInfoCS.HostElement != null && elementInfoCS.HostElement.Id != null)
                                {
                                    ignoredElementIds.Add(elementInfoCS.HostElement.Id);
                                }
                                ignoredElementIds.Add(element.Id);


                                // A new collector is built for each solid because filters applied
                                // to a FilteredElementCollector accumulate. Reusing one would
                                // intersect the solids' results instead of uniting them.
                                foreach (Solid primarySolid in primarySolids)
                                {
                                    if (primarySolid != null)
                                    {

                                        FilteredElementCollector filteredElementCollector = new FilteredElementCollector(element.Document, roomConcerns);

                                        filteredElementCollector.Excluding(ignoredElementIds);

                                        ElementIntersectsSolidFilter elementIntersectsSolidFilter = new ElementIntersectsSolidFilter(primarySolid);

                                        IList<Element> intersecting = filteredElementCollector.WherePasses(elementIntersectsSolidFilter).ToElements();


                                        if (intersecting != null && intersecting.Count > 0)
                                        {
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }
                                            foreach (Element ele in intersecting)
                                            {
                                                try
                                                {
                                                    // No self-id test is needed here because the element
                                                    // is already excluded from the collector. The set
                                                    // merges results across solids, so a candidate
                                                    // touching two solids is added once.
                                                    if (ele != null && ele.Id != null && !insertedElements.Contains(ele.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(ele);
                                                        insertedElements.Add(ele.Id.IntegerValue);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }



                                        }
                                        // The filter and collector are disposed per solid, but
                                        // only when that solid's query did not throw.
                                        elementIntersectsSolidFilter.Dispose();



                                        if (intersecting != null)
                                        {
                                            intersecting.Clear();
                                        }
                                        filteredElementCollector.Dispose();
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


        /// <summary>
        /// Rule-driven variant that takes the shape and parameters directly. Only
        /// Enums.SolidProfileShape.Cilinder builds a zone; for any other shape proximitySolid is
        /// still null when it reaches the filter below. The same point-based and dictionary
        /// preconditions apply as in RunInterferenceCheckForSelectedSprinkler.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler1(Element element, ref List<Element> intersectingElements, Enums.SolidProfileShape shape, FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                if (element != null &&
                        (element is FamilyInstance) &&
                        (element.Location != null) &&
                        (element.Location is LocationPoint)
                   )
                {
                    BoundingBoxXYZ bbox = element.get_BoundingBox(null);
                    if (bbox != null)
                    {
                        FamilyInstance familyInstance = (element as FamilyInstance);
                        if (familyInstance != null)
                        {




                            Transform transform = familyInstance.GetTransform();
                            if (transform != null && transform.BasisZ != null)
                            {
                                Solid proximitySolid = null;
                                int spatialElementId = elementSpaceDictionary[element.Id.IntegerValue];
                                List<ElementId> roomConcerns = spaceElementsDictionary[spatialElementId];

                                if (roomConcerns != null && roomConcerns.Count > 0)
                                {



                                    if (shape == Enums.SolidProfileShape.Cilinder)
                                    {
                                        // Both rule values default to 0.0 when the parameter is
                                        // absent. Each one then acts as a lower bound on the size
                                        // derived from the bounding box.
                                        double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0.0);
                                        double height = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName, 0.0);


                                        XYZ origin = (familyInstance.Location as LocationPoint).Point;
                                        XYZ min = bbox.Min;
                                        XYZ max = bbox.Max;
                                        XYZ projectedPoint = new XYZ(max.X, max.Y, min.Z);
                                        double consideringRadiusDefault  = projectedPoint.DistanceTo(min);
                                        consideringRadiusDefault = consideringRadiusDefault/2;

                                        // Takes the larger of the box-derived radius and the rule
                                        // radius. For a half diagonal of 1.41 and a rule radius of
                                        // 2, the zone radius is 2; with rule radius 1 it stays
                                        // 1.41.
                                        if (consideringRadiusDefault < radius)
                                        {
                                            consideringRadiusDefault = radius;
                                        }



                                        XYZ maxProjected = new XYZ(min.X, min.Y, max.Z);
                                        double heightDefault = maxProjected.DistanceTo(min);
                                        // The same max rule applies to height: a box height of 1
                                        // with a rule height of 3 gives an extrusion of 3.
                                        if (heightDefault < height)
                                        {
                                            heightDefault = height;
                                        }





                                        // Unlike the first method, the circle is laid in the
                                        // instance's own BasisX/BasisY plane, so the profile
                                        // follows the instance's orientation.
                                        List<CurveLoop> curveLoopList = CurveArrayUtils.GetCircle(familyInstance.Document.Application, origin, consideringRadiusDefault, transform.BasisX, transform.BasisY);

                                        proximitySolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, transform.BasisZ, heightDefault);

                                    }

                                    FilteredElementCollector filteredElementCollector = new FilteredElementCollector(familyInstance.Document, roomConcerns);

                                    List<ElementId> ignoredElementIds = new List<ElementId>();


                                    try
                                    {
                                        ElementInfoCS elementInfoCS = ElementInfoCS.GetHostData(familyInstance);
                                        if (elementInfoCS != null && elementInfoCS.HostElement != null && elementInfoCS.HostElement.Id != null)
                                            ignoredElementIds.Add(elementInfoCS.HostElement.Id);
                                    }
                                    catch
                                    {
                                    }

                                    ignoredElementIds.Add(familyInstance.Id);

                                    filteredElementCollector.Excluding(ignoredElementIds);


                                    // The ElementIntersectsSolidFilter is created inline and never
                                    // disposed here, unlike in RunInterferenceCheckForElement.
                                    IList<Element> intersecting = filteredElementCollector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();


                                    if (intersecting != null && intersecting.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();
                                        }
                                        foreach (Element ele in intersecting)
                                        {
                                            try
                                            {
                                                if (ele != null && ele.Id != null && ele.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(ele.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(ele);
                                                    insertedElements.Add(ele.Id.IntegerValue);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        intersecting.Clear();
                                    }
                                    filteredElementCollector.Dispose();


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
        /// Chooses the zone from the rule matched to the element's category. A point-based family
        /// instance gets a cylinder, a full sphere or a half sphere at its first connector. A
        /// straight line-based element with a Cilinder rule gets a tube around its location line.
        /// When there is no rule, CheckLocation rejects the element, or no solid could be built,
        /// the element's own geometry is checked instead through RunInterferenceCheckForElement.
        /// The solid search itself is delegated to GetIntersectElements.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler1(Element element, ref List<Element> intersectingElements, InterferenceCheckController interferenceController, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                // An element without a category throws here. The outer catch then ends the call
                // with no fallback check.
                String ruleKey = interferenceController.GetKeyByRelatedCategory4AllCategories(element.Category.Id.IntegerValue);



                if (ruleKey == null)
                {
                    RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                    return;
                }

                // A rule can exist for the category yet not apply to this element; CheckLocation
                // decides, and a false result uses the geometry check.
                if (!interferenceController.CheckLocation(ruleKey, element))
                {
                    RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                    return;
                }

                Enums.SolidProfileShape shape = interferenceController.GetShape(ruleKey);


                FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterList = interferenceController.GetRuleParameterSet(ruleKey);


                Solid proximitySolid = null;
                // These lookups run before any shape work. A missing key ends the call in the
                // catch without reaching the fallback.
                int spatialElementId = elementSpaceDictionary[element.Id.IntegerValue];
                List<ElementId> roomConcerns = spaceElementsDictionary[spatialElementId];




                if (element != null &&
                        (element is FamilyInstance) &&
                        (element.Location != null) &&
                        (element.Location is LocationPoint)
                   )
                {

                    FamilyInstance familyInstance = (element as FamilyInstance);
                    if ( familyInstance != null &&  roomConcerns != null && roomConcerns.Count > 0 )
                    {
                         // Any shape value other than the three listed leaves proximitySolid null,
                         // which sends the element to the fallback below.
                         switch (shape)

                        {
                            case Enums.SolidProfileShape.Cilinder:
                                proximitySolid= GetProximilitySolidCilinder(ruleParameterList, familyInstance);
                                break;
                            case Enums.SolidProfileShape.Sphere1:
                                proximitySolid = GetProximilitySolidSphere(ruleParameterList, familyInstance,false);
                                break;
                            case Enums.SolidProfileShape.Sphere2:
                                proximitySolid = GetProximilitySolidSphere(ruleParameterList, familyInstance, true);
                                break;

                        }
                    }
                }
                else
                {
                    // Only the Cilinder shape is supported for curve-based elements; sphere rules
                    // on such elements fall back to their own geometry.
                    if (element != null &&
                       element.Location != null &&
                       (element.Location is LocationCurve) && shape == Enums.SolidProfileShape.Cilinder)
                    {
                        proximitySolid = GetProximilitySolidRound(ruleParameterList, element);
                    }
                }

                // Any builder that returns null (missing connector, non-straight curve, caught
                // exception) lands here, so every element still gets some check.
                if (proximitySolid == null)
                {
                    RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                    return;
                }

                GetIntersectElements(element, ref intersectingElements, insertedElements, proximitySolid, roomConcerns);





            }
            catch
            {
            }

        }


        /// <summary>
        /// Builds a tube around a straight location line, starting at its first end point and
        /// extruded along the line's direction for its full length. The tube radius is the rule
        /// radius plus half the element's outer diameter, so the clearance is measured from the
        /// outer surface. For a rule radius of 0.5 and an outer diameter of 0.2, the tube radius is
        /// 0.6. Curved location curves fail the cast to Line and return null.
        /// </summary>
        private Solid GetProximilitySolidRound(FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet, Element element)
        {
            try
            {

                double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0.0);

              
                Line locationCurve = LocationUtils.GetLocationCurveCurve(element) as Autodesk.Revit.DB.Line;

                if (locationCurve == null)
                {
                    return null;
                }

                XYZ origin = CurveUtils.GetEndPoint(locationCurve,0);

                XYZ axis = VectorUtils.GetVectorOfCurve(locationCurve);

                // Crossing the axis with global Z gives a direction perpendicular to the line. A
                // vertical line makes that product zero, so global X is used instead.
                XYZ supportingAxis1 = axis.CrossProduct(XYZ.BasisZ);
                if (supportingAxis1.IsZeroLength())
                {
                    supportingAxis1 = axis.CrossProduct(XYZ.BasisX);
                }

                // Crossing the axis with the first support direction gives a second one
                // perpendicular to both. This fixes the plane of the circular profile at right
                // angles to the line.
                XYZ supportingAxis2 = axis.CrossProduct(supportingAxis1);


                double actualRadius = ParameterUtils.GetParameterValueAsDoubleNotNullable( element, BuiltInParameter.RBS_PIPE_OUTER_DIAMETER);

                radius = radius + actualRadius / 2;


                List<CurveLoop> curveLoopList = CurveArrayUtils.GetCircle(element.Document.Application, origin, radius, supportingAxis1, supportingAxis2);


                return GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, axis, locationCurve.Length);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            return null;
        }



        /// <summary>
        /// Builds a cylinder anchored at the instance's first connector rather than at its
        /// placement point. The circle uses the rule radius, lies in the plane of FacingOrientation
        /// and HandOrientation, and is extruded opposite to the connector's BasisZ by the rule
        /// height. The method returns null when orientations, location point or bounding box are
        /// missing, and when an exception is caught. Both sizes come straight from the rule, with
        /// 0.0 when a parameter is absent.
        /// </summary>
        private static Solid GetProximilitySolidCilinder(FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet, FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance == null || familyInstance.FacingOrientation == null || familyInstance.HandOrientation == null)
                {
                    return null;
                }
                Document document = familyInstance.Document;

                XYZ origin = LocationUtils.GetLocationPointPoint(familyInstance);



                if (origin == null)
                {
                    return null;
                }

                BoundingBoxXYZ min_maxPoints = familyInstance.get_BoundingBox(null);
                if (min_maxPoints == null)
                {
                    return null;
                }



                List<Connector> connectors = ConnectorUtils.GetConnectors(familyInstance);
                if (connectors == null && connectors.Count != 1)
                {
                    return null;
                }


                // The first connector supplies both the centre of the profile and the reference
                // axis; the instance's own transform is not used.
                XYZ newOrigin = connectors[0].Origin;
                XYZ newAxis = connectors[0].CoordinateSystem.BasisZ;
                // Projects the bounding box corners onto an unbounded line through the placement
                // point along the connector axis. The projections are ordered by distance from the
                // connector origin, and the farther one is kept in higherPoint.
                Line lowestLine = LineUtils.NewLineUnbound(origin, newAxis);
                List<XYZ> projectedMinAndMax = new List<XYZ>();
                projectedMinAndMax.Add( ProjectionUtils.GetPointProjected(lowestLine, min_maxPoints.Min));
                projectedMinAndMax.Add(ProjectionUtils.GetPointProjected(lowestLine, min_maxPoints.Max));

                var transformedHeights = projectedMinAndMax.Select(item => new { item, dist = newOrigin.DistanceTo(item) });
                var topPointByHeight = transformedHeights.OrderByDescending(a => a.dist);
                var topPoint = from a in topPointByHeight select a.item;
                var higherPoint = topPoint.FirstOrDefault();



                double radiusEarlier = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0.0);

                double height = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName, 0.0);

                double radius = radiusEarlier;





                List<CurveLoop> curveLoopList = CurveArrayUtils.GetCircle(familyInstance.Document.Application, newOrigin, radius, familyInstance.FacingOrientation, familyInstance.HandOrientation);

                // Negating the connector's BasisZ makes the cylinder extend from the connector in
                // the direction opposite to that basis vector.
                return GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, newAxis * -1, height);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            return null;
        }




        /// <summary>
        /// Builds a sphere, or half of one when half is true, centred on the first connector's
        /// origin with the rule radius. A half disc is drawn in the
        /// FacingOrientation/HandOrientation plane and revolved about its own diameter. A full turn
        /// gives a sphere and a half turn gives a hemisphere. The same null returns apply as for
        /// the cylinder builder.
        /// </summary>
        private static Solid GetProximilitySolidSphere(FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet, FamilyInstance familyInstance, bool half)
        {
            try
            {
                if (familyInstance == null || familyInstance.FacingOrientation == null || familyInstance.HandOrientation == null)
                {
                    return null;
                }
                
                Document document = familyInstance.Document;

                XYZ origin = LocationUtils.GetLocationPointPoint(familyInstance);



                if (origin == null)
                {
                    return null;
                }

                BoundingBoxXYZ  min_maxPoints = familyInstance.get_BoundingBox(null);
                if ( min_maxPoints == null)
                {
                    return null;
                }




                List<Connector> connectors = ConnectorUtils.GetConnectors(familyInstance);
                if (connectors == null && connectors.Count != 1)
                {
                    return null;
                }


                


                XYZ newOrigin =  connectors[0].Origin;
                XYZ newAxis = connectors[0].CoordinateSystem.BasisZ;
                // Same projection of the box corners onto the connector axis as in the cylinder
                // builder, keeping the corner farther from the connector origin.
                Line lowestLine = LineUtils.NewLineUnbound(origin, newAxis);
                List<XYZ> projectedMinAndMax = new List<XYZ>();
                projectedMinAndMax.Add(ProjectionUtils.GetPointProjected(lowestLine, min_maxPoints.Min));
                projectedMinAndMax.Add(ProjectionUtils.GetPointProjected(lowestLine, min_maxPoints.Max));

                var transformedHeights = projectedMinAndMax.Select(item => new { item, dist = newOrigin.DistanceTo(item) });
                var topPointByHeight = transformedHeights.OrderByDescending(a => a.dist);
                var topPoint = from a in topPointByHeight select a.item;
                var higherPoint = topPoint.FirstOrDefault();



            

                double radiusEarlier =   ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0.0);



                double radius = radiusEarlier ;
                

               

                CurveLoop curveLoop = new CurveLoop();
                

                // An arc from 0 to π is a semicircle; its two end points are the ends of a
                // diameter through newOrigin.
                Arc arc = CurveUtils.NewArc(newOrigin, radius, 0, Math.PI, familyInstance.FacingOrientation, familyInstance.HandOrientation);


                curveLoop.Append(arc);


                // The line runs from the arc's end back to its start, closing the semicircle into
                // a half disc that CreateRevolvedGeometry can revolve.
                Line line = LineUtils.NewLineBound(CurveUtils.GetEndPoint(arc, 1), CurveUtils.GetEndPoint(arc, 0));

                curveLoop.Append(line);

                // Negating the closing line's direction makes axis1 point from the arc's start to
                // its end along the diameter; this becomes the axis of revolution.
                XYZ axis1 = VectorUtils.GetVectorOfCurve(line).Negate();

                // With normalized parameters, 0.5 is the arc's midpoint, so centre-to-midpoint is
                // the in-plane direction perpendicular to the diameter.
                XYZ arcMidPoint = arc.Evaluate(0.5,true);
                XYZ axis22 = VectorUtils.GetVector( arc.Center,arcMidPoint);
                

                // Taking axis1 × axis22 for the second basis direction makes (axis22, axis2,
                // axis1) a right-handed set, which the Frame below is built from.
                XYZ axis2 = axis1.CrossProduct(axis22);




                List<CurveLoop> curveLoopList = new List<CurveLoop>();
                curveLoopList.Add(curveLoop);

                // The revolution turns about the frame's Z direction, so putting axis1 there makes
                // the half disc spin about its own diameter.
                Frame frame = new Frame(newOrigin, axis22, axis2, axis1);

                double angle = 2* Math.PI;
                if( half )
                {
                    angle = Math.PI;

                }
                return GeometryCreationUtilities.CreateRevolvedGeometry(frame,curveLoopList, 0, angle);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }

            return null;
        }


        /// <summary>
        /// Collects the candidates from elementIds that intersect proximitySolid and appends them
        /// to intersectingElements, creating the list if it is null. The element and its host, when
        /// found, are excluded. The insertedElements set comes from the caller, which keeps
        /// duplicates out of one call's results. Unlike the public methods, this one has no outer
        /// catch, so a collector failure propagates to the caller's catch.
        /// </summary>
        private void GetIntersectElements(Element element, ref List<Element> intersectingElements, HashSet<int> insertedElements, Solid proximitySolid, List<ElementId> elementIds)
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(element.Document, elementIds);

            List<ElementId> ignoredElementIds = new List<ElementId>();


            try
            {
                ElementInfoCS elementInfoCS = ElementInfoCS.GetHostData(element);
                if (elementInfoCS != null && elementInfoCS.HostElement != null && elementInfoCS.HostElement.Id != null)
                    ignoredElementIds.Add(elementInfoCS.HostElement.Id);
            }
            catch
            {
            }

            // The element's own id is always added, so the exclusion set is never empty even when
            // no host is found.
            ignoredElementIds.Add(element.Id);

            filteredElementCollector.Excluding(ignoredElementIds);


            IList<Element> intersecting = filteredElementCollector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();


            if (intersecting != null && intersecting.Count > 0)
            {
                if (intersectingElements == null)
                {
                    intersectingElements = new List<Element>();
                }
                foreach (Element ele in intersecting)
                {
                    try
                    {
                        // Also rejects the element's own id and ids already recorded by the
                        // caller; a failing entry is skipped by the inner catch without stopping
                        // the loop.
                        if (ele != null && ele.Id != null && ele.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(ele.Id.IntegerValue))
                        {
                            intersectingElements.Add(ele);
                            insertedElements.Add(ele.Id.IntegerValue);
                        }
                    }
                    catch
                    {
                    }
                }
                intersecting.Clear();
            }
            // Disposal is reached only when the query above did not throw.
            filteredElementCollector.Dispose();
        }


    }


}
