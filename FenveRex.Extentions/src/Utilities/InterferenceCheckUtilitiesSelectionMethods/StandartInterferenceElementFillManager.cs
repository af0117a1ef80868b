/*
 * For each space key and each category id beneath it, adds elements to selectedElements and maps
 * each element id to its space key in elementSpaceDictionary. When a category's list holds more
 * than one element, those listed elements are taken as given. Otherwise the space is queried for
 * every element of that category, and the result can be limited to the type of the first listed
 * element. An element id already in the dictionary makes Add throw inside a try, so each element
 * is selected once, for the first space that reaches it.
 */
using NordeMex.ElementExtentions;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace FenveRex.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
    public class StandartInterferenceElementFillManager : I_InterferenceElementFillManager
    {
        public void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, Dictionary<int, SpatialElement> spatialElementsDictionary, ref List<Element> selectedElements, ref Dictionary<int, int> elementSpaceDictionary, Document doc = null, bool searchOnlyForElementsWithSameType = false)
        {
            // A null ref dictionary is replaced here, and the caller receives the new instance
            // through the ref.
            if(elementSpaceDictionary == null)
            {
                elementSpaceDictionary = new Dictionary<int, int>();
            }
            foreach (var spatialCategoryElement in spatialCategoryElements)
            {

                if (spatialCategoryElement.Value != null)
                {
                    foreach (var categoryElement in spatialCategoryElement.Value)
                    {
                        // Example: a category listing [a, b] adds a and b directly and skips the
                        // space query. A category listing [a], an empty list or a null list falls
                        // through to the query below.
                        if(categoryElement.Value != null && categoryElement.Value.Count > 1)
                        {
                            foreach (Element itemElement in categoryElement.Value)
                            {
                                try
                                {
                                    // A duplicate id throws before the list Add, so an element
                                    // already mapped to another space is not selected twice.
                                    elementSpaceDictionary.Add(itemElement.Id.IntegerValue, spatialCategoryElement.Key);
                                    selectedElements.Add(itemElement);
                                }
                                catch { }
                            }
                            continue;
                        }

                        List<int> spatialCategoryIdsToGetWholeElements = new List<int> { categoryElement.Key };

                        // The indexer throws for a space key absent from
                        // spatialElementsDictionary. This call is outside any try, so the
                        // exception leaves the method.
                        List<Element> allElementsInSpace = spatialElementsDictionary[spatialCategoryElement.Key].GetAllElementsInSpatialElements(spatialCategoryIdsToGetWholeElements, true);
                        ElementId typeId = null;
                        if (searchOnlyForElementsWithSameType)
                        {
                            try
                            {
                                // An empty or null list makes this throw. The catch then leaves
                                // typeId null, which turns off the type filter below, so every
                                // queried element is taken.
                                typeId = categoryElement.Value[0].GetTypeId();
                            }
                            catch { }
                        }
                        
                        if (allElementsInSpace != null && allElementsInSpace.Count > 0)
                        {
                            foreach (Element itemElement in allElementsInSpace)
                            {
                                try
                                {
                                    if (searchOnlyForElementsWithSameType && typeId != null)
                                    {
                                        try
                                        {
                                            ElementId iTypeId = itemElement.GetTypeId();
                                            // Type ids are compared by integer value. An element
                                            // whose type cannot be read is skipped by the catch
                                            // rather than added.
                                            if (iTypeId.IntegerValue != typeId.IntegerValue)
                                            {
                                                continue;
                                            }
                                        }
                                        catch
                                        {
                                            continue;
                                        }
                                    }


                                    elementSpaceDictionary.Add(itemElement.Id.IntegerValue, spatialCategoryElement.Key);
                                    selectedElements.Add(itemElement);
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
