/*
 * Walks family-instance nesting and curtain-grid membership in Revit, turning collections of
 * element ids into lists of resolved elements. Downward walks start from GetSubComponents, and the
 * recursive collectors call it repeatedly while filling one result list passed by ref, checked by
 * element Id to skip repeats. Upward walks follow SuperComponent links to count depth or to find
 * an outer instance. The curtain-grid helpers read a CurtainGrid's panel, mullion, grid-line and
 * cell collections and resolve each id in the document. Several lookups return null rather than an
 * empty list, and many swallow exceptions and return what they have gathered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
namespace NordeMex.ElementUtils
{
    /// <summary>
    /// Static helpers, several written as extension methods on FamilyInstance, Element or Document.
    /// </summary>
    public static class SubComponentsUtils
    {
        /// <summary>
        /// Resolves each sub-component id through CollectorUtils.GetElement and keeps only the
        /// elements it returns. The list is created on the first resolved element, so the result is
        /// null, not empty, for a null instance, for an instance without a document, or when no id
        /// resolves.
        /// </summary>
        public static List<Element> GetSubComponents(this FamilyInstance fi)
        {
            List<Element> returnedSubComponents = null;

            if (fi != null && fi.Document != null)
            {
                ICollection<ElementId> subComponentIds = fi.GetSubComponentIds();

                if (subComponentIds != null)
                {
                    foreach (ElementId elementId in subComponentIds)
                    {
                        if (elementId != null)
                        {
                            Element actualElement = CollectorUtils.GetElement(fi.Document, elementId);
                            if (actualElement != null)
                            {
                                if (returnedSubComponents == null)
                                {
                                    returnedSubComponents = new List<Element>();
                                }
                                returnedSubComponents.Add(actualElement);
                            }
                        }

                    }
                }
            }
            return returnedSubComponents;
        }


        /// <summary>
        /// Depth-first collection of every nested sub-component below superComponent;
        /// superComponent itself is not added. Each element is appended before its own children and
        /// skipped if an element with the same Id is already in result, so repeated calls into one
        /// list gather each element once. Example: A holds B and C, and B holds D; starting from A
        /// with an empty list, and with ids in that order, gives B, D, C. result must be non-null;
        /// any exception is swallowed and leaves the list as filled so far.
        /// </summary>
        public static void GetAllSubcomonents(FamilyInstance superComponent, ref List<Element> result)
        {
            try

            {
                if (superComponent != null)
                {

                    List<Element> sub = SubComponentsUtils.GetSubComponents(superComponent);
                    if (sub != null)
                    {
                        if (sub.Count > 0)
                        {
                            foreach (var item in sub)
                            {

                                if (item != null)
                                {

                                    if (!result.Any(x => x.Id == item.Id))
                                    {
                                        result.Add(item);
                                        if (item is FamilyInstance)
                                        {
                                            FamilyInstance finstanceLv2 = item as FamilyInstance;
                                            List<Element> elementsLv2 = GetSubComponents(finstanceLv2);
                                            if (finstanceLv2 != null & elementsLv2 != null)
                                            {
                                                if (elementsLv2.Count > 0)
                                                {
                                                    SubComponentsUtils.GetAllSubcomonents(finstanceLv2, ref result);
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
            catch { }
        }

        /// <summary>
        /// Counts the SuperComponent links above familyInstance, adding one per link to levelNest.
        /// The value travels by ref, so the return value of the recursive call is not needed.
        /// Example: D nested in B nested in A, starting from 0, gives 2. Counting stops at a
        /// super-component that is not a FamilyInstance, after that link has been counted.
        /// familyInstance must be non-null.
        /// </summary>
        public static int GetNestLevelNext(FamilyInstance familyInstance, ref int levelNest)
        {
            if (familyInstance.SuperComponent != null)
            {
                levelNest = levelNest + 1;
                FamilyInstance sup = familyInstance.SuperComponent as FamilyInstance;
                if (sup != null)
                {
                    GetNestLevelNext(sup, ref levelNest);
                }
            }
            return levelNest;
        }

        /// <summary>
        /// Climbs and counts the same way as GetNestLevelNext, but returns the last FamilyInstance
        /// reached. That is the outermost instance, or the instance whose super-component is not a
        /// FamilyInstance. For D in B in A it returns A and adds 2 to levelNest.
        /// </summary>
        public static FamilyInstance GetNestLevelNextInstance(FamilyInstance familyInstance, ref int levelNest)
        {
            if (familyInstance.SuperComponent != null)
            {
                levelNest = levelNest + 1;
                FamilyInstance sup = familyInstance.SuperComponent as FamilyInstance;
                if (sup != null)
                {
                    return GetNestLevelNextInstance(sup, ref levelNest);
                }
            }
            return familyInstance;
        }

        /// <summary>
        /// Nesting depth of an element. Gives 0 for a top-level instance, for anything that is not
        /// a FamilyInstance, and when the climb throws.
        /// </summary>
        public static int GetNestLevel(this Element element)
        {
            try
            {
                int levelNest = 0;
                FamilyInstance fi = element as FamilyInstance;
                if (fi != null)
                {
                    return GetNestLevelNext(fi, ref levelNest);
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Appends the element and then each super-component above it, from innermost to outermost;
        /// for D in B in A the list grows by D, B, A. A null list is replaced by a new one, which
        /// the caller receives through ref. Existing items are not checked, so reusing a list can
        /// add repeats.
        /// </summary>
        public static void GetAllSuperComponents(this Element element, ref List<Element> foundElements)
        {
            //IN ORDER
            try
            {
                if (foundElements == null)
                {
                    foundElements = new List<Element>();
                }
                foundElements.Add(element);
                FamilyInstance fi = element as FamilyInstance;
                if (fi != null)
                {
                    if (fi.SuperComponent != null)
                    {
                        GetAllSuperComponents(fi.SuperComponent, ref foundElements);
                    }
                }
            }
            catch(Exception e) {
                // The exception is logged, and the list keeps what was added before the failure.
                DebugUtils.WriteLine(" aaaa  ", e);
            
            }

        }

        /// <summary>
        /// Maps each input element to its outermost family instance and passes other elements
        /// through unchanged, so the output keeps the input's count and order. Several inputs with
        /// a common root yield that root more than once. An entry is null wherever
        /// GetSuperComponentFromElement returns null.
        /// </summary>
        public static List<Element> GetSuperComponents(List<Element> elements)
        {
            List<Element> supers = new List<Element>();
            foreach (var item in elements)
            {
                if (item is FamilyInstance)
                {
                    supers.Add((Element)GetSuperComponentFromElement(item as FamilyInstance));

                }
                else
                {
                    supers.Add(item);
                }
            }
            return supers;
        }

        /// <summary>
        /// Climbs SuperComponent links and returns the instance that has no super-component; an
        /// instance without one returns itself. Returns null when a super-component exists but is
        /// not a FamilyInstance, or when an exception occurs, for example on a null input.
        /// </summary>
        public static FamilyInstance GetSuperComponentFromElement(this FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance.SuperComponent != null)
                {
                    FamilyInstance sup = familyInstance.SuperComponent as FamilyInstance;
                    if (sup != null)
                    {
                        return GetSuperComponentFromElement(sup);
                    }
                }
                else
                {
                    return familyInstance;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Collects the lowest-level elements below superComponentElement, then appends
        /// superComponentElement itself at the end. Each nested instance that has sub-components is
        /// expanded by recursion. The recursive call also appends that instance last, and the
        /// Remove that follows takes it out, so only leaves and the outermost element stay.
        /// Example: A holds B and C, and B holds D and E; with an empty list the result is D, E, C,
        /// A. Sub-components whose Id is already in result are skipped. An argument that is not a
        /// FamilyInstance is added as it is, and exceptions are swallowed.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(this Element superComponentElement, ref List<Element> result, bool addMain = false)
        {
            try
            {
                FamilyInstance superComponent = superComponentElement as FamilyInstance;
                if (superComponent != null)
                {

                    List<Element> sub = SubComponentsUtils.GetSubComponents(superComponent);
                    if (sub != null)
                    {
                        if (sub.Count > 0)
                        {
                            foreach (var item in sub)
                            {

                                if (item != null)
                                {

                                    if (!result.Any(x => x.Id == item.Id))
                                    {
                                        if (item is FamilyInstance)
                                        {
                                            FamilyInstance fiOfItem = item as FamilyInstance;
                                            if (fiOfItem != null)
                                            {
                                                List<Element> fiOfItemSubComponents = GetSubComponents(fiOfItem);
                                                if (fiOfItemSubComponents != null && fiOfItemSubComponents.Count > 0)
                                                {
                                                    GetAllLowestLevelSubcomonents(fiOfItem, ref result, false);
                                                    // Takes out the nested instance that the recursive
                                                    // call appended after its leaves.
                                                    result.Remove(fiOfItem);
                                                }
                                                else
                                                {
                                                    result.Add(item);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            result.Add(item);
                                        }

                                    }

                                }
                            }
                            // The root is appended after its leaves on every path, including the
                            // paths where it has no sub-components.
                            result.Add(superComponent);
                        }
                        else
                        {
                            result.Add(superComponent);


                        }
                    }
                    else
                    {
                        result.Add(superComponent);
                    }
                }
                else if (superComponentElement != null)
                {
                    result.Add(superComponentElement);
                }
            }
            catch { }

        }

        /// <summary>
        /// proverka dali fi ima subcomponents ili nije
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        public static bool HasSubComponents(FamilyInstance fi)
        {
            try
            {
                if (fi != null)
                {
                    // True only when at least one sub-component id resolves to an element; a null
                    // instance or an exception gives false.
                    List<Element> subComponents = GetSubComponents(fi);
                    if (subComponents != null && subComponents.Count > 0)
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Any element that is not a FamilyInstance, including null, gives false.
        /// </summary>
        public static bool HasSubComponents(Element el)
        {
            try
            {
                if (el is FamilyInstance)
                {
                    return HasSubComponents(el as FamilyInstance);
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Each root is already added by the call above; an instance without sub-components is
        /// added here only where that call did not add it.
        /// </summary>
        public static List<Element> GetAllLowestLevelSubcomonents(List<FamilyInstance> superComponents)
        {
            // One result list is shared by all roots, so a sub-component already gathered under an
            // earlier root is skipped under later ones. An exception stops the loop and returns
            // what has been gathered.
            List<Element> result = new List<Element>();
            try
            {
                foreach (var item in superComponents)
                {
                    SubComponentsUtils.GetAllLowestLevelSubcomonents(item, ref result, false);
                    if (HasSubComponents(item) == false && !result.Any(x => x.Id == item.Id))
                    {
                        result.Add(item);
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Works like the FamilyInstance overload, but elements that are not family instances are
        /// copied straight into the result. The output therefore mixes leaves, roots and
        /// non-instance elements left untouched.
        /// </summary>
        public static List<Element> GetAllLowestLevelSubcomonents(List<Element> superComponents)
        {
            List<Element> result = new List<Element>();
            try
            {
                foreach (var item in superComponents)
                {
                    if (item is FamilyInstance)
                    {
                        SubComponentsUtils.GetAllLowestLevelSubcomonents(item, ref result, false);

                    }
                    else
                    {
                        result.Add(item);

                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Panels come first, then mullions, each resolved through GetPanels and GetMullions. The
        /// result is never null and may be empty.
        /// </summary>
        public static List<Element> GetAllCurtainGridPanelsAndMullions(this Document document, CurtainGrid curtainGrid)
        {
            List<Element> cgList = new List<Element>();
            try
            {
                List<Element> panelsList = GetPanels(document, curtainGrid);
                if (panelsList != null && panelsList.Count > 0)
                {
                    foreach (var item in panelsList)
                    {
                        if (item != null)
                        {
                            cgList.Add(item);
                        }
                    }
                }
                List<Element> mullionsList = GetMullions(document, curtainGrid);
                if (mullionsList != null && mullionsList.Count > 0)
                {
                    foreach (var item in mullionsList)
                    {
                        if (item != null)
                        {
                            cgList.Add(item);
                        }
                    }
                }
            }
            catch { }
            return cgList;
        }

        /// <summary>
        /// Passes the result of GetSubComponents straight to the conversion, including null when no
        /// sub-component resolves.
        /// </summary>
        public static ElementSet GetSubComponentsAsElementSet(FamilyInstance fi)
        {
            List<Element> elements = GetSubComponents(fi);
            return GeneralUtils.ConvertToElementSet(elements);
        }

        /// <summary>
        /// Returns null, not an empty list, when the grid or document is null or when no panel id
        /// resolves. GetCurtainGridPanels reads the same ids but skips InvalidElementId and keeps
        /// only FamilyInstance results.
        /// </summary>
        public static List<Element> GetPanels(Document document, CurtainGrid curtainGrid)
        {
            List<Element> returnedPanels = null;

            if (curtainGrid != null && document != null)
            {
                ICollection<ElementId> panelIds = curtainGrid.GetPanelIds();

                if (panelIds != null)
                {
                    foreach (ElementId elementId in panelIds)
                    {
                        if (elementId != null)
                        {
                            Element actualPanel = CollectorUtils.GetElement(document, elementId);
                            if (actualPanel != null)
                            {
                                if (returnedPanels == null)
                                {
                                    returnedPanels = new List<Element>();
                                }
                                returnedPanels.Add(actualPanel);
                            }
                        }
                    }
                }
            }

            return returnedPanels;
        }

        /// <summary>
        /// Follows the same pattern as GetPanels over the grid's mullion ids;
        /// GetCurtainGridMullions returns the same ids typed as Mullion.
        /// </summary>
        public static List<Element> GetMullions(Document document, CurtainGrid curtainGrid)
        {
            List<Element> returnedMullions = null;

            if (curtainGrid != null && document != null)
            {
                ICollection<ElementId> mullionIds = curtainGrid.GetMullionIds();

                if (mullionIds != null)
                {
                    foreach (ElementId elementId in mullionIds)
                    {
                        if (elementId != null)
                        {
                            Element actualPanel = CollectorUtils.GetElement(document, elementId);
                            if (actualPanel != null)
                            {
                                if (returnedMullions == null)
                                {
                                    returnedMullions = new List<Element>();
                                }
                                returnedMullions.Add(actualPanel);
                            }
                        }
                    }
                }
            }
            return returnedMullions;
        }

        /// <summary>
        /// Returns null when the grid is null or the cell query throws; otherwise returns a list
        /// copied from the cell collection.
        /// </summary>
        public static List<CurtainCell> GetCurtainGridCell(CurtainGrid curtainGrid)
        {
            List<CurtainCell> returned = null;
            try
            {
                returned = curtainGrid.GetCurtainCells().ToList();



            }
            catch { }
            return returned;
        }

        /// <summary>
        /// Resolves the grid's U grid-line ids through doc.GetElement, skipping null and invalid
        /// ids. Returns null when none resolve or when an exception occurs.
        /// </summary>
        public static List<Element> GetCurtainGridUGridLines(Document doc, CurtainGrid curtainGrid)
        {
            List<Element> returned = null;
            try
            {
                ICollection<ElementId> elementIds = curtainGrid.GetUGridLineIds();
                if (elementIds != null && elementIds.Count > 0)
                {
                    foreach (var item in elementIds)
                    {
                        if (item != null && item != ElementId.InvalidElementId)
                        {

                            Element element = doc.GetElement(item);
                            if (element != null)
                            {
                                if (returned == null)
                                {
                                    returned = new List<Element>();
                                }
                                returned.Add(element);
                            }
                        }
                    }
                }

            }
            catch { }

            return returned;
        }

        /// <summary>
        /// Does the same as the U version, for the V grid-line ids.
        /// </summary>
        public static List<Element> GetCurtainGridVGridLines(Document doc, CurtainGrid curtainGrid)
        {
            List<Element> returned = null;
            try
            {
                ICollection<ElementId> elementIds = curtainGrid.GetVGridLineIds();
                if (elementIds != null && elementIds.Count > 0)
                {
                    foreach (var item in elementIds)
                    {
                        if (item != null && item != ElementId.InvalidElementId)
                        {

                            Element element = doc.GetElement(item);
                            if (element != null)
                            {
                                if (returned == null)
                                {
                                    returned = new List<Element>();
                                }
                                returned.Add(element);
                            }
                        }
                    }
                }

            }
            catch { }

            return returned;
        }

        /// <summary>
        /// Keeps only ids that resolve to a Mullion; returns null when none do.
        /// </summary>
        public static List<Mullion> GetCurtainGridMullions(Document document, CurtainGrid curtainGrid)
        {
            List<Mullion> mullions = null;
            try
            {
                ICollection<ElementId> elementsId = curtainGrid.GetMullionIds();
                if (elementsId != null && elementsId.Count > 0)
                {
                    foreach (var item in elementsId)
                    {
                        if (item != null && item != ElementId.InvalidElementId)
                        {

                            Mullion element = document.GetElement(item) as Mullion;
                            if (element != null)
                            {
                                if (mullions == null)
                                {
                                    mullions = new List<Mullion>();
                                }
                                mullions.Add(element);
                            }
                        }
                    }
                }

            }
            catch { }

            return mullions;
        }


        /// <summary>
        /// Keeps only ids that resolve to a FamilyInstance, so panels of other element types are
        /// left out; returns null when none do.
        /// </summary>
        public static List<FamilyInstance> GetCurtainGridPanels(Document document, CurtainGrid curtainGrid)
        {
            List<FamilyInstance> panels = null;
            try
            {
                ICollection<ElementId> elementsId = curtainGrid.GetPanelIds();
                if (elementsId != null && elementsId.Count > 0)
                {
                    foreach (var item in elementsId)
                    {
                        if (item != null && item != ElementId.InvalidElementId)
                        {

                            FamilyInstance element = document.GetElement(item) as FamilyInstance;
                            if (element != null)
                            {
                                if (panels == null)
                                {
                                    panels = new List<FamilyInstance>();
                                }
                                panels.Add(element);
                            }
                        }
                    }
                }

            }
            catch { }

            return panels;
        }

        /// <summary>
        /// Resolves a curve element's line-style ids in the curve's own document. Returns null when
        /// none resolve, and also for a null curveElement, because the exception is swallowed.
        /// </summary>
        public static List<Element> GetLineStyles(CurveElement curveElement)
        {
            List<Element> lineStyles = null;
            try
            {
                ICollection<ElementId> elementsId = curveElement.GetLineStyleIds();
                if (elementsId != null && elementsId.Count > 0)
                {
                    foreach (var item in elementsId)
                    {
                        if (item != null && item != ElementId.InvalidElementId)
                        {

                            Element element = curveElement.Document.GetElement(item);
                            if (element != null)
                            {
                                if (lineStyles == null)
                                {
                                    lineStyles = new List<Element>();
                                }
                                lineStyles.Add(element);
                            }
                        }
                    }
                }

            }
            catch { }

            return lineStyles;
        }

        /// <summary>
        /// Climbs like GetSuperComponentFromElement but stops one level below stopAt, returning the
        /// instance whose direct super-component has stopAt's Id. Example: D in B in A gives B for
        /// stopAt A and D for stopAt B; if stopAt is never met, the outermost instance is returned.
        /// Returns null for a null familyInstance, for a super-component that is not a
        /// FamilyInstance, and for a null stopAt once a super-component is reached.
        /// </summary>
        public static FamilyInstance GetSuperComponentFromElementStopAtPassedElement(FamilyInstance familyInstance, Element stopAt)
        {
            try
            {
                if (familyInstance != null && familyInstance.SuperComponent != null)
                {
                    FamilyInstance sup = familyInstance.SuperComponent as FamilyInstance;
                    if (sup != null)
                    {
                        if (sup.Id == stopAt.Id)
                        {
                            return familyInstance;
                        }
                        return GetSuperComponentFromElementStopAtPassedElement(sup, stopAt);
                    }
                }
                else
                {
                    return familyInstance;
                }
            }
            catch { }
            return null;
        }
    }
}
