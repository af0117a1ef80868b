/*
 * Builds the list of elements to check per spatial element and maps each element id to the space
 * it was first found in. For every space and category, a supplied list of more than one element is
 * taken as it is; otherwise the space itself is queried for all elements of that category. Spaces
 * whose category map is null are skipped.
 */
using System.Collections.Generic;
using NordeMex.ElementExtentions;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.InterferenceCheck.WithTable
{
    public class StandartInterferenceElementFillManager : I_InterferenceElementFillManager
    {
        public StandartInterferenceElementFillManager() { }

        public void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
            Dictionary<int, SpatialElement> spatialElementsDictionary, ref List<Element> selectedElements,
            ref Dictionary<int, int> elementSpaceDictionary, Document doc = null)
        {
            // Replacing a null map through ref lets the caller read the filled dictionary back.
            if (elementSpaceDictionary == null)
            {
                elementSpaceDictionary = new Dictionary<int, int>();
            }
            foreach (var spaceElements in spatialCategoryElements)
            {
                if (spaceElements.Value != null)
                {
                    foreach (var categoryElements in spaceElements.Value)
                    {
                        // Example: a category with three supplied elements is used directly. One
                        // with a single element, none, or a null list triggers a query of the
                        // space for that category id.
                        if (categoryElements.Value != null && categoryElements.Value.Count > 1)
                        {
                            foreach (var element in categoryElements.Value)
                            {
                                try
                                {
                                    // Add throws on an id already mapped to another space, so
                                    // the catch skips the element before it reaches the list.
                                    elementSpaceDictionary.Add(element.Id.IntegerValue, spaceElements.Key);
                                    selectedElements.Add(element);
                                }
                                catch { }
                            }
                            
                        }
                        else
                        {
                            List<int>  catId = new List<int>() { categoryElements.Key };
                            // This lookup sits outside the try, so a space id absent from
                            // spatialElementsDictionary throws out of the method.
                            List<Element>  allElementsInSpatialElements  = spatialElementsDictionary[spaceElements.Key].GetAllElementsInSpatialElements(catId, true);
                                
                            if (allElementsInSpatialElements != null && allElementsInSpatialElements.Count > 0)
                            {
                                foreach (var element in allElementsInSpatialElements)
                                {
                                    try
                                    {
                                        // Same duplicate rule as above: an id already mapped to a
                                        // space throws in Add and is skipped by the catch.
                                        elementSpaceDictionary.Add(element.Id.IntegerValue, spaceElements.Key);
                                        selectedElements.Add(element);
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
