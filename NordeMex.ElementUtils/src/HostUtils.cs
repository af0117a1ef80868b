/*
 * Resolves host relationships between Revit elements in both directions: upward from a hosted
 * element to the element carrying it, and downward from a host to the elements it carries. Upward
 * lookups read the Host or HostFace of family instances and openings. Downward lookups either ask
 * a HostObject for its inserts, or collect every element whose bounding box intersects the host's
 * and test each candidate with IsElementHostedByOtherElement or a caller-supplied host resolver.
 * Most methods catch exceptions, logging some through DebugUtils, and return null, false, a
 * default or the list built so far. The class holds no fields, so calls share no state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordeMex.ElementUtils
{
    public static class HostUtils
    {
        /// <summary>
        /// Returns the instance's Host, or null for a null instance; a Host read that throws is
        /// logged and also yields null.
        /// </summary>
        public static Element GetHost(this FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null)
                {
                    return familyInstance.Host;
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetHost(FamilyInstance familyInstance)  ",ex);
            }
            return null;
        }
        /// <summary>
        /// Dispatches on the runtime type: an Opening reads its own Host, a FamilyInstance goes to
        /// the overload above, and any other element, including null, yields null.
        /// </summary>
        public static Element GetHost(this Element openingOrInstance)
        {
            try
            {
                if (openingOrInstance is Opening)
                {
                    return ((Opening)openingOrInstance).Host;
                }
                else if (openingOrInstance is FamilyInstance)
                {
                    // The cast makes the call bind to the FamilyInstance overload instead of
                    // recursing into this one.
                    return GetHost((FamilyInstance)openingOrInstance);
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetHost(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }




        /// <summary>
        /// Reads FAMILY_HOSTING_BEHAVIOR from the symbol's owning Family with -1 as the fallback,
        /// so a missing or unreadable parameter keeps NotHosting. A value such as 1 is cast
        /// straight to the enum member whose underlying value is 1. A null symbol throws on the
        /// Family access, which is logged, and NotHosting is returned.
        /// </summary>
        public static FamilyHostingBehavior GetFamilyHostingBehavior(this FamilySymbol familySymbol)
        {
            FamilyHostingBehavior familyHostingBehavior = FamilyHostingBehavior.NotHosting;
            try
            {

                int valueOfFamilyHostingBhavior = ParameterUtils.GetParameterValueAsInteger(familySymbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, -1);
                if (valueOfFamilyHostingBhavior >= 0)
                {
                    familyHostingBehavior = (FamilyHostingBehavior)valueOfFamilyHostingBhavior;
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetFamilyHostingBehavior(Autodesk.Revit.DB.FamilySymbol familySymbol)  ",ex);
            }
            return familyHostingBehavior;
        }
        /// <summary>
        /// Same lookup as the symbol overload, but it takes the Family directly and is not an
        /// extension method.
        /// </summary>
        public static FamilyHostingBehavior GetFamilyHostingBehavior(Family family)
        {
            FamilyHostingBehavior familyHostingBehavior = FamilyHostingBehavior.NotHosting;
            try
            {
                int valueOfFamilyHostingBhavior = ParameterUtils.GetParameterValueAsInteger(family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, -1);
                if (valueOfFamilyHostingBhavior >= 0)
                {
                    familyHostingBehavior = (FamilyHostingBehavior)valueOfFamilyHostingBhavior;
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetFamilyHostingBehavior(Autodesk.Revit.DB.Family family)  ", ex);
            }
            return familyHostingBehavior;
        }
        /// <summary>
        /// Only HostObject elements have inserts; anything else gives an empty list, never null.
        /// FindInserts is called with all four flags true: rectangular openings, shadows, embedded
        /// walls and shared embedded inserts. Ids that no longer resolve to an element are skipped.
        /// </summary>
        public static List<Element> GetInserts(Element hostElement)
        {
            List<Element> inserts = new List<Element>();
            if (hostElement is HostObject )
            {
                HostObject host = (HostObject)hostElement;
                IList<ElementId> openingsFamilyInstances = new List<ElementId>();
                openingsFamilyInstances = host.FindInserts(true, true, true, true);
                foreach (ElementId id in openingsFamilyInstances)
                {
                    var ins = CollectorUtils.GetElement(host.Document, id);
                    if (ins != null)
                    {
                        inserts.Add(ins);
                    }
                }
                
            }
            return inserts;
        }
        /// <summary>
        /// Same as the overload above, except that the shadow flag is taken from the caller. By C#
        /// overload rules, a one-argument call binds to the overload above, so this one is reached
        /// when includeShadows is passed explicitly.
        /// </summary>
        public static List<Element> GetInserts(Element hostElement, bool includeShadows = true)
        {
            List<Element> inserts = new List<Element>();
            if (hostElement is HostObject)
            {
                HostObject host = (HostObject)hostElement;
                IList<ElementId> openingsFamilyInstances = new List<ElementId>();
                openingsFamilyInstances = host.FindInserts(true, includeShadows, true, true);
                foreach (ElementId id in openingsFamilyInstances)
                {
                    var ins = CollectorUtils.GetElement(host.Document, id);
                    if (ins != null)
                    {
                        inserts.Add(ins);
                    }
                }

            }
            return inserts;
        }




        /// <summary>
        /// Prefers the element that owns the instance's host face, as face-based instances report
        /// it. Falls back to Host when there is no face reference or its id is invalid. A null
        /// instance throws here; the exception is logged and null is returned.
        /// </summary>
        public static Element GetHostFromHostFace(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance.HostFace != null && familyInstance.HostFace.ElementId != ElementId.InvalidElementId)
                {

                    return CollectorUtils.GetElement(familyInstance.Document, familyInstance.HostFace.ElementId);
                }
                return familyInstance.Host;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetHost(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Collects the categories of elements hosted by this element into a caller-owned
        /// dictionary keyed by category name. Candidates are all elements whose model bounding box
        /// intersects the element's box. Each candidate is kept only if
        /// IsElementHostedByOtherElement matches it to this element's id. An element with no
        /// bounding box leaves the dictionary unchanged.
        /// </summary>
        public static void FindWhatCategoriesElementHosts(Element element, ref  Dictionary<string, Category> hostedCategories)
        {
            //Get Element BoundingBox
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb != null)
            {
                // Forces the box to be enabled before its Min and Max are turned into an outline.
                if (!bb.Enabled)
                {
                    bb.Enabled = true;
                }
                if (bb.Enabled)
                {
                    //Create Outline by BoundingBox
                    Outline myOutLine = null;
                    try
                    {
                        myOutLine = new Outline(bb.Min, bb.Max);
                    }
                    catch
                    {

                    }
                    BoundingBoxIntersectsFilter bbintersectsFilter
                        = new BoundingBoxIntersectsFilter(myOutLine);
                    //find All inserts of a element with BoundingBox
                    FilteredElementCollector filteredElementCollector
                        = new FilteredElementCollector(element.Document);
                    // Collector is not restricted to instances or categories, so every
                    // intersecting element becomes a candidate.
                    IList<Element> elemetnsInBoundingBox = filteredElementCollector.WherePasses(bbintersectsFilter).ToElements();
                    ElementId hostElementId = element.Id;
                    foreach (Element elementInElementBb in elemetnsInBoundingBox)
                    {
                        if (IsElementHostedByOtherElement(elementInElementBb, hostElementId))
                        {
                            if (elementInElementBb.Category != null)
                            {
                                try
                                {
                                    // Dictionary.Add throws on a repeated name and the exception
                                    // is swallowed, so the first category seen under each name is
                                    // kept.
                                    hostedCategories.Add(elementInElementBb.Category.Name, elementInElementBb.Category);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// List variant of the method above with the same bounding-box search; it appends to a
        /// caller-owned list instead of a dictionary.
        /// </summary>
        public static void FindWhatCategoriesElementHosts(Element element, ref List<Category> hostedCategories)
        {
            //Get Element BoundingBox
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb != null)
            {
                if (!bb.Enabled)
                {
                    bb.Enabled = true;
                }
                if (bb.Enabled)
                {
                    //Create Outline by BoundingBox
                    Outline myOutLine = null;
                    try
                    {
                        myOutLine = new Outline(bb.Min, bb.Max);
                    }
                    catch
                    {

                    }
                    BoundingBoxIntersectsFilter bbintersectsFilter
                        = new BoundingBoxIntersectsFilter(myOutLine);
                    //find All inserts of a element with BoundingBox
                    FilteredElementCollector filteredElementCollector
                        = new FilteredElementCollector(element.Document);
                    IList<Element> elemetnsInBoundingBox = filteredElementCollector.WherePasses(bbintersectsFilter).ToElements();
                    ElementId hostElementId = element.Id;
                    foreach (Element elementInElementBb in elemetnsInBoundingBox)
                    {
                        if (IsElementHostedByOtherElement(elementInElementBb, hostElementId))
                        {
                            if (elementInElementBb.Category != null)
                            {
                                try
                                {
                                    // Deduplicates by category Id, not by name, so two distinct
                                    // categories sharing a name are both kept, unlike the
                                    // dictionary variant.
                                    if(!hostedCategories.Any(x => x.Id== elementInElementBb.Category.Id))
                                    {
                                        hostedCategories.Add(elementInElementBb.Category);
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Returns the elements the given element hosts, found with the same bounding-box candidate
        /// search and host test as the category methods. The result is empty, not null, when the
        /// element has no bounding box.
        /// </summary>
        public static List<Element> FindElementsHostetByElement(Element element, UIApplication uiApp)
        {//Find Elements inside BoundingBox Element and Checking elements, is it hosted under Element, 
         //if yes add it to collection and than return collection
            List<Element> elementsHostedByOtherElelement = new List<Element>();

            //Get Element BoundingBox
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb != null)
            {
                if (!bb.Enabled)
                {
                    bb.Enabled = true;
                }
                if (bb.Enabled)
                {
                    //Create Outline by BoundingBox
                    Outline myOutLine = null;
                    try
                    {
                        myOutLine = new Outline(bb.Min, bb.Max);
                    }
                    catch
                    {

                    }
                    // Candidates come from the active UI document, not element.Document, so host
                    // ids only match when the element belongs to that document.
                    BoundingBoxIntersectsFilter bbintersectsFilter
                        = new BoundingBoxIntersectsFilter(myOutLine);
                    //find All inserts of a element with BoundingBox
                    FilteredElementCollector filteredElementCollector
                        = new FilteredElementCollector(uiApp.ActiveUIDocument.Document);
                    IList<Element> elemetnsInBoundingBox = filteredElementCollector.WherePasses(bbintersectsFilter).ToElements();
                    ElementId hostElementId = element.Id;
                    foreach (Element elementInElementBb in elemetnsInBoundingBox)
                    {
                        if (IsElementHostedByOtherElement(elementInElementBb, hostElementId))
                        {
                            elementsHostedByOtherElelement.Add(elementInElementBb);
                        }
                    }
                    return elementsHostedByOtherElelement;
                }
            }
            return elementsHostedByOtherElelement;
        }
        /// <summary>
        /// Check is Element Hosted by other Element by checking Host parameter value
        /// </summary>
        private static bool IsElementHostedByOtherElement(Element element, ElementId neededHostId)
        {
            // Tests HOST_ID_PARAM first, then falls back to type-specific host properties:
            // FamilyInstance Host or SuperComponent, Opening, DividedSurface and Rebar. The first
            // match returns true. Any exception, or no match, returns false.
            try
            {
                Parameter hostIdParameter = null;
                // The parameter's id is resolved to an element, so an id with no element in the
                // document does not count as a match.
                hostIdParameter = ParameterUtils.GetParameter(element, BuiltInParameter.HOST_ID_PARAM);
                if (hostIdParameter != null)
                {
                    Element host = CollectorUtils.GetElement(element.Document, hostIdParameter.AsElementId());
                    if (host != null && host.Id == neededHostId)
                    {
                        return true;
                    }
                }
                // Inner catch means a failure in the type-specific checks still falls through to
                // false at the end.
                try
                {
                    if (element is FamilyInstance)
                    {
                        FamilyInstance familyInstance = element as FamilyInstance;
                        if (familyInstance.Host != null && familyInstance.Host.Id == neededHostId)
                        {
                            return true;
                        }
                        else if (familyInstance.SuperComponent != null)
                        {
                            // Reached only when Host is null or differs. A nested instance then
                            // counts as hosted by its parent family instance.
                            var superComponent = familyInstance.SuperComponent;
                            if (superComponent is FamilyInstance)
                            {
                                if (superComponent.Id == neededHostId)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (element is Opening)
                    {
                        var opening = element as Opening;
                        if (opening.Host != null && opening.Host.Id == neededHostId)
                        {
                            return true;
                        }
                    }
                    else if (element is DividedSurface)
                    {
                        var dividedSurface = element as DividedSurface;
                        if (dividedSurface.Host != null && dividedSurface.Host.Id == neededHostId)
                        {
                            return true;
                        }

                    }
                    else if (element is Autodesk.Revit.DB.Structure.Rebar)
                    {
                        var rebar = element as Autodesk.Revit.DB.Structure.Rebar;
                        Element host = RebarUtils.GetHost(rebar);
                        if (host != null && host.Id == neededHostId)
                        {
                            return true;
                        }
                    }
                }
                catch
                {

                }
            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// Recursively gathers elements hosted by hostElement. Candidates come from its bounding
        /// box, with windows and doors excluded. Hosted rebars and family instances are flattened
        /// to their lowest-level subcomponents. Any other element counts when getHostElementCS maps
        /// it to hostElement. Each subcomponent found through the family-instance or resolver paths
        /// is searched again as a host, so nested hosting is followed. Rebar results are not
        /// searched further.
        /// </summary>
        public static List<Element> GetHostedElements(Element hostElement, Func<Element,Element> getHostElementCS)
        {
            List<Element> rebars = new List<Element>();
            try
            {
                // Returns null rather than an empty list when the host has no usable bounding-box
                // outline, so recursive callers and external callers can receive null.
                Outline outline = NordeMex.Geometry.BoundingBoxUtils.GetOutline(hostElement.get_BoundingBox(null));
                if (outline == null) { return null; }
                BoundingBoxIntersectsFilter filterOutilne = new BoundingBoxIntersectsFilter(outline);
                FilteredElementCollector coll = new FilteredElementCollector(hostElement.Document)
                    .WhereElementIsNotElementType();
                coll.WherePasses(filterOutilne);
                foreach (Element e in coll)
                {
                    try
                    {
                        // Windows and doors are skipped even when hosted by this element.
                        if ((e.Category != null)
                            && (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows
                                || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors))
                            continue;

                        if (e is Autodesk.Revit.DB.Structure.Rebar)
                        {
                            Autodesk.Revit.DB.Structure.Rebar r = e as Autodesk.Revit.DB.Structure.Rebar;
                            // Rebar hosting is checked through GetHostId directly, without the
                            // resolver.
                            if (r.GetHostId() == hostElement.Id)
                            {
                                SubComponentsUtils.GetAllLowestLevelSubcomonents(r, ref rebars, true);
                            }
                        }
                        else if (e is FamilyInstance)
                        {
                            FamilyInstance fi = e as FamilyInstance;
                            if (fi.Host != null && fi.Host.Id == hostElement.Id)
                            {
                                // A separate list holds just this instance's subcomponents.
                                // Recursion then runs only on the new items, and the loop can
                                // append to rebars without altering the list being walked.
                                List<Element> rebarsCopy = new List<Element>();
                                SubComponentsUtils.GetAllLowestLevelSubcomonents(fi, ref rebarsCopy, true);
                                rebars.AddRange(rebarsCopy);
                                rebarsCopy.ForEach(x =>
                                {
                                    rebars.AddRange(GetHostedElements(x, getHostElementCS));
                                });
                            }
                        }
                        else if (e != null)
                        {
                            // Caller-supplied rule for the host of elements that are neither rebar
                            // nor family instance; it may return null.
                            var elementToCompareIds = getHostElementCS(e);
                            // A slab edge on a floor counts as hosted when any of its edges
                            // coincides with a floor edge, overriding whatever the resolver
                            // returned.
                            if (e is SlabEdge
                                &&hostElement is Floor
                                &&IsSlabEdgeHostebByElement(e, hostElement))
                            {
                                elementToCompareIds = hostElement;
                            }
                            // Openings are never collected on this path, even when their resolved
                            // host matches.
                            if (elementToCompareIds!=null 
                                &&elementToCompareIds.Id == hostElement.Id 
                                && !(e is Opening))
                            {
                                List<Element> rebarsCopy = new List<Element>();
                                SubComponentsUtils.GetAllLowestLevelSubcomonents(e, ref rebarsCopy, true);
                                rebars.AddRange(rebarsCopy);
                                rebarsCopy.ForEach(x =>
                                {
                                    rebars.AddRange(GetHostedElements(x, getHostElementCS));
                                });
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
            return rebars;
        }
        /// <summary>
        /// Returns the slab edges in el's bounding box whose edge curves coincide with el's, or
        /// null when el has no usable outline. Any exception ends the scan and returns what was
        /// found so far.
        /// </summary>
        private static List<Element> GetSlabEdgesFromElement(Element el)
        {
            List<Element> slabEdges = new List<Element>();
            try
            {

                Outline outline = NordeMex.Geometry.BoundingBoxUtils.GetOutline(el.get_BoundingBox(null));
                if (outline == null) { return null; }
                BoundingBoxIntersectsFilter filterOutilne = new BoundingBoxIntersectsFilter(outline);
                FilteredElementCollector coll = new FilteredElementCollector(el.Document)
                    .WhereElementIsNotElementType()
                    .OfClass(typeof(SlabEdge));
                coll.WherePasses(filterOutilne);
                foreach (Element e in coll)
                {
                    if (IsSlabEdgeHostebByElement(e, el))
                    {
                        slabEdges.Add(e);
                    }
                }
            }
            catch
            {

            }
            return slabEdges;
        }
        /// <summary>
        /// True when the two elements are distinct and at least one edge curve of slabEdge equals
        /// one of el's per CurveUtils.IsCurvesEqual. The comparison tries every pair, so 12 and 20
        /// edges mean up to 240 checks. Nulls, identical ids and exceptions give false.
        /// </summary>
        private static bool IsSlabEdgeHostebByElement(Element slabEdge, Element el)
        {
            try
            {
                if (slabEdge != null
                    && el != null
                    && slabEdge.Id != el.Id)
                {
                    var slabEdgeCurves = NordeMex.ElementUtils.GeometryUtils.EdgeExtensionUtils.GetEdgesAsCurves(slabEdge);
                    var elCurves = NordeMex.ElementUtils.GeometryUtils.EdgeExtensionUtils.GetEdgesAsCurves(el);
                    return slabEdgeCurves.Any(x => elCurves.Any(y => NordeMex.Geometry.CurveUtils.IsCurvesEqual(x, y)));
                }
            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// Returns the symbols of wall-sweep (OST_Cornices) geometry instances found in the host's
        /// geometry as seen in view v. The result holds the instances' symbols, so sweeps sharing a
        /// symbol add it once each. Any exception ends the scan and returns what was gathered so
        /// far.
        /// </summary>
        public static List<Element> GetSweeps(HostObject host, View v)
        {
            List<Element> result = new List<Element>();
            try
            {
                Options opt = new Options();
                // Setting the view makes Revit return the geometry as displayed in that view
                // rather than the view-independent geometry.
                opt.View = v;
                var geo = host.get_Geometry(opt);
                var geoInstances = geo.Where(x => x is GeometryInstance);
                foreach (GeometryInstance geoInstance in geoInstances)
                {
                    if (geoInstance.Symbol != null)
                    {
                        if (geoInstance.Symbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Cornices)
                        {
                            result.Add(geoInstance.Symbol);
                        }
                    }
                }
            }
            catch
            {

            }
            return result;
        }
    }
}
