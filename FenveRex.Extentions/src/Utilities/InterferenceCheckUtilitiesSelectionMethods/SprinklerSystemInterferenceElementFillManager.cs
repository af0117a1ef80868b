/*
 * Selects elements from each space in two passes. The first pass collects, per space key, the
 * non-empty system classification strings of family instances in the category listed in
 * categoryIdSprinkler. The second pass scans four categories in each space. It keeps an element
 * unless the element is in one of three of those categories and lacks a classification gathered
 * for the same space. Kept elements are appended to selectedElements and mapped to their space key
 * in elementSpaceDictionary. Only the keys of spatialCategoryElements are used, and each must
 * exist in spatialElementsDictionary.
 */
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;
using NordeMex.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveRex.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
    public class SprinklerSystemInterferenceElementFillManager : I_InterferenceElementFillManager
    {

        public void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, Dictionary<int, SpatialElement> spatialElementsDictionary, ref List<Element> selectedElements, ref Dictionary<int, int> elementSpaceDictionary, Document doc = null, bool searchOnlyForElementsWithSameType = false)
        {
            // The ref parameter may arrive null; a new dictionary is created here and handed back
            // to the caller through the ref.
            if (elementSpaceDictionary == null)
            {
                elementSpaceDictionary = new Dictionary<int, int>();
            }
            // doc is used only as a switch: with a null doc, selectedElements is left unchanged.
            if (doc != null)
            {
                Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary = new Dictionary<int, HashSet<string>>();

                List<int> categoryIdSprinkler = new List<int> { -2008099 };
                // This must run before the loop below so that each space's classification set is
                // complete before any element of that space is filtered against it.
                GetSpaceSprinklerSystemClassifications(spatialCategoryElements, spatialElementsDictionary, sprinklerSystemClasificationDictionary, categoryIdSprinkler);

                // The first id is the one used in the classification pass. Its elements skip the
                // check below because the check only covers the other three ids, so they are kept
                // as long as their id is not already mapped.
                List<int> spatialCategoryIdsToGetWholeElements = new List<int> { -2008099, -2008044, -2008055, -2008049 };
                foreach (var spatialCategoryElement in spatialCategoryElements)
                {
                    // The dictionary indexer throws for a space key that is missing. This lookup
                    // sits outside the try, so the exception leaves the method.
                    List<Element> allElementsInSpace = spatialElementsDictionary[spatialCategoryElement.Key].GetAllElementsInSpatialElements(spatialCategoryIdsToGetWholeElements, false);
                    if (allElementsInSpace != null && allElementsInSpace.Count > 0)
                    {
                        foreach (Element itemElement in allElementsInSpace)
                        {
                            try
                            {
                                bool addElement = true;
                                // Example: an element in space 7 whose classification is "X" is
                                // kept only if the first pass found "X" on an instance in space 7.
                                // A missing parameter, an empty value, or any other value drops
                                // it.
                                if (itemElement.Category.Id.IntegerValue == -2008044 || itemElement.Category.Id.IntegerValue == -2008049 || itemElement.Category.Id.IntegerValue == -2008055)
                                {
                                    Parameter prmt = itemElement.GetParameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                                    if (prmt != null)
                                    {
                                        // A space whose first-pass query returned no elements has
                                        // no entry here. All three-category elements in that space
                                        // are dropped, while elements of the first category are
                                        // still added.
                                        if (sprinklerSystemClasificationDictionary.ContainsKey(spatialCategoryElement.Key))
                                        {
                                            string value = prmt.AsString();

                                            if (string.IsNullOrEmpty(value) || (!string.IsNullOrEmpty(value) && !sprinklerSystemClasificationDictionary[spatialCategoryElement.Key].Contains(value)))
                                            {
                                                addElement = false;
                                            }

                                        }
                                        else
                                        {
                                            addElement = false;
                                        }


                                    }
                                    else
                                    {
                                        addElement = false;
                                    }
                                }

                                if (addElement)
                                {
                                    // Add throws on an element already mapped, for example one
                                    // reached from two spaces; the catch swallows it before the
                                    // element reaches selectedElements.
                                    elementSpaceDictionary.Add(itemElement.Id.IntegerValue, spatialCategoryElement.Key);
                                    selectedElements.Add(itemElement);
                                }
                            }
                            catch { }
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Builds, for each space key, the set of classification strings found on family instances
        /// of the given categories in that space. An entry is created for every space whose query
        /// returns any element, even if no value is found. That leaves an empty set, which rejects
        /// every checked element just as a missing entry would.
        /// </summary>
        private static void GetSpaceSprinklerSystemClassifications(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, Dictionary<int, SpatialElement> spatialElementsDictionary, Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary, List<int> categoryIdSprinkler)
        {
            foreach (var spatialCategoryElement in spatialCategoryElements)
            {
                List<Element> allElementsInSpace = spatialElementsDictionary[spatialCategoryElement.Key].GetAllElementsInSpatialElements(categoryIdSprinkler, false);
                if (allElementsInSpace != null && allElementsInSpace.Count > 0)
                {
                    if (!sprinklerSystemClasificationDictionary.ContainsKey(spatialCategoryElement.Key))
                    {
                        sprinklerSystemClasificationDictionary.Add(spatialCategoryElement.Key, new HashSet<string>());
                    }
                    foreach (Element spatialItemElement in allElementsInSpace)
                    {
                        if (spatialItemElement != null && spatialItemElement is FamilyInstance)
                        {
                            Parameter prmt = spatialItemElement.GetParameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                            if (prmt != null)
                            {
                                string value = prmt.AsString();
                                if (!string.IsNullOrEmpty(value) && !sprinklerSystemClasificationDictionary[spatialCategoryElement.Key].Contains(value))
                                {
                                    sprinklerSystemClasificationDictionary[spatialCategoryElement.Key].Add(value);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
