/*
 * Collects, for each spatial element, the sprinklers inside it and the pipes, pipe fittings and
 * pipe accessories whose system classification matches one used by a sprinkler in that same space.
 * It maps each collected element id to its space id. A first pass,
 * GetSpaceSprinklerSystemClassifications, builds a per-space set of sprinkler classifications, and
 * the second pass walks the same spaces and filters piping against that set. Only the keys of
 * spatialCategoryElements are read, and every key must be present in spatialElementsDictionary.
 * When doc is null the method only makes sure elementSpaceDictionary exists and adds nothing.
 */
using System.Collections.Generic;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.InterferenceCheck.WithTable
{
    public class SprinklerSystemInterferenceElementFillManager : I_InterferenceElementFillManager
    {
        public SprinklerSystemInterferenceElementFillManager() { }

        public void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
            Dictionary<int, SpatialElement> spatialElementsDictionary, ref List<Element> selectedElements,
            ref Dictionary<int, int> elementSpaceDictionary, Document doc = null)
        {
            // A null dictionary is replaced so the caller's ref variable receives a usable map
            // even when doc is null.
            if (elementSpaceDictionary == null)
            {
                elementSpaceDictionary = new Dictionary<int, int>();
            }
            if (doc != null)
            {
                Dictionary<int, HashSet<string>> spaceSprinklerSystemClasificationDictionary = new Dictionary<int, HashSet<string>>();

                List<int> categoryIdSprinkler = new List<int>() {(int)BuiltInCategory.OST_Sprinklers};

                GetSpaceSprinklerSystemClassifications(spatialCategoryElements, spatialElementsDictionary,
                    spaceSprinklerSystemClasificationDictionary, categoryIdSprinkler);


                List<int> categoryIdFilter = new List<int>()
                {
                    (int) BuiltInCategory.OST_Sprinklers,
                    (int) BuiltInCategory.OST_PipeCurves,
                    (int) BuiltInCategory.OST_PipeAccessory,
                    (int) BuiltInCategory.OST_PipeFitting

                };

                // Each space is queried again for all four categories. The lookup is outside the
                // try, so a space id missing from spatialElementsDictionary throws to the caller.
                foreach (var spaceElements in spatialCategoryElements)
                {
                    List<Element> allElementsInSpatialElements =
                        spatialElementsDictionary[spaceElements.Key].GetAllElementsInSpatialElements(categoryIdFilter, false);

                    if (allElementsInSpatialElements != null && allElementsInSpatialElements.Count > 0)
                    {
                        foreach (var element in allElementsInSpatialElements)
                        {
                            try
                            {
                                // Sprinklers keep asAdd true and are always collected; only the
                                // three piping categories are filtered.
                                bool asAdd = true;
                                // An element whose Category is null throws here and is skipped by
                                // the empty catch.
                                if (element.Category.Id.IntegerValue == (int) BuiltInCategory.OST_PipeCurves ||
                                    element.Category.Id.IntegerValue == (int) BuiltInCategory.OST_PipeFitting ||
                                    element.Category.Id.IntegerValue == (int) BuiltInCategory.OST_PipeAccessory)
                                {
                                    Parameter param = ParameterUtils.GetParameter(element,
                                        BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);

                                    if (param != null)
                                    {
                                        // Example: a pipe classified Wet in space 12 is kept only
                                        // if a sprinkler in space 12 reported Wet. A space with no
                                        // sprinklers has no entry, so all its piping is dropped.
                                        if (spaceSprinklerSystemClasificationDictionary.ContainsKey(spaceElements.Key))
                                        {
                                            string spr = param.AsString();
                                            // An empty or missing classification string also drops
                                            // the element.
                                            if (string.IsNullOrEmpty(spr) ||
                                                (!string.IsNullOrEmpty(spr) &&
                                                 !spaceSprinklerSystemClasificationDictionary[spaceElements.Key].Contains
                                                     (spr)))
                                                asAdd = false;
                                        }
                                        else
                                        {
                                            asAdd = false;
                                        }
                                    }
                                    else
                                    {
                                        asAdd = false;
                                    }
                                }

                                if (asAdd)
                                {
                                    // Dictionary.Add throws on an element id already seen in an
                                    // earlier space, so the catch skips it before it reaches
                                    // selectedElements.
                                    elementSpaceDictionary.Add(element.Id.IntegerValue, spaceElements.Key);
                                    selectedElements.Add(element);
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

        /// <summary>
        /// Fills the passed dictionary in place with, per space id, the distinct non-empty system
        /// classifications read from that space's sprinklers.
        /// </summary>
        private static void GetSpaceSprinklerSystemClassifications(
            Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
            Dictionary<int, SpatialElement> spatialElementsDictionary,
            Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary, List<int> categoryIdSprinkler)
        {
            foreach (var spatialCategoryElementList in spatialCategoryElements)
            {
                List<Element> allElementsInSpatialElements =
                    spatialElementsDictionary[spatialCategoryElementList.Key].GetAllElementsInSpatialElements(categoryIdSprinkler, false);

                if (allElementsInSpatialElements != null && allElementsInSpatialElements.Count > 0)
                {
                    // The entry is created as soon as the space has any sprinkler. A space whose
                    // sprinklers carry no classification therefore ends up with an empty set,
                    // which rejects all its piping in the second pass.
                    if (!sprinklerSystemClasificationDictionary.ContainsKey(spatialCategoryElementList.Key))
                    {
                        sprinklerSystemClasificationDictionary.Add(spatialCategoryElementList.Key,
                            new HashSet<string>());
                    }
                    foreach (var element in allElementsInSpatialElements)
                    {
                        // Only FamilyInstance elements contribute a classification; other results
                        // from the query are ignored.
                        if (element != null && element is FamilyInstance)
                        {
                            Parameter param = ParameterUtils.GetParameter(element,
                                BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);

                            if (param != null)
                            {
                                string par = param.AsString();
                                if (!string.IsNullOrEmpty(par) &&
                                    !sprinklerSystemClasificationDictionary[spatialCategoryElementList.Key].Contains(par))
                                    sprinklerSystemClasificationDictionary[spatialCategoryElementList.Key].Add(par);
                            }
                        }
                    }
                }
            }
        }
    }
}
