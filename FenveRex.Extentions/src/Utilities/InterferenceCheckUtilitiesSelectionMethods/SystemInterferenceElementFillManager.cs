/*
 * Selects, space by space, elements of the configured categories and records which space each
 * selected element came from. FillSpatialElementCategoriesList first calls
 * GetSpaceSprinklerSystemClassifications to gather, per space id, the system classification
 * strings carried by elements of the categoryIdSprinkler categories in that space. It then walks
 * the categoryId elements found in each space. Elements whose category is listed in
 * categoryIdConnected are kept only when their own classification appears in that space's set;
 * every other element passes straight through. Results accumulate in the caller's selectedElements
 * list and elementSpaceDictionary, so repeated calls add to the same collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using AcSpatialElement = NordeMex.ElementExtentions.SpatialElementExt;
using AcParamUtils = NordeMex.ElementUtils.ParameterUtils;
using AcDebuger = NordeMex.DebugUtilities.DebugUtils;



namespace FenveRex.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods
{
   /// <summary>
   /// The constructor sets none of the three public category id lists, so the caller must assign
   /// them before FillSpatialElementCategoriesList runs.
   /// </summary>
   public class SystemInterferenceElementFillManager : I_InterferenceElementFillManager
    {
       /// <summary>
       /// Categories whose elements supply the allowed classification values of each space.
       /// </summary>
       public List<int> categoryIdSprinkler;
       public List<int> categoryId;
        public List<int> categoryIdConnected;
        public SystemInterferenceElementFillManager() { }

        /// <summary>
        /// Only the keys of spatialCategoryElements are read: each key is a space id that is looked
        /// up in spatialElementsDictionary. The two ref collections are appended to rather than
        /// replaced. An element already present in elementSpaceDictionary is skipped, so its first
        /// space wins.
        /// </summary>
        public void FillSpatialElementCategoriesList(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements, Dictionary<int, SpatialElement> spatialElementsDictionary, ref List<Element> selectedElements, ref Dictionary<int, int> elementSpaceDictionary, Autodesk.Revit.DB.Document doc = null, bool searchOnlyForElementsWithSameType=false)
        {
            if(elementSpaceDictionary==null)
            {
                // A null map is replaced so that Add below has a target, and the caller receives
                // the new instance through ref.
                elementSpaceDictionary = new Dictionary<int, int>();
            }
            // Nothing is selected when doc is null; doc is not used in any other way.
            if (doc != null)
            {
                Dictionary<int, HashSet<string>> specesSpriklerTypeDictionary = new Dictionary<int, HashSet<string>>();
                // The classification map must be complete before the loop below, because each
                // space's filter reads its own entry.
                GetSpaceSprinklerSystemClassifications(spatialCategoryElements, spatialElementsDictionary, specesSpriklerTypeDictionary, categoryIdSprinkler);
                foreach (var kvp in spatialCategoryElements)
                {
                    int spaceId = kvp.Key;
                    // Every key of spatialCategoryElements must also be a key of
                    // spatialElementsDictionary. This lookup sits outside the try, so a missing
                    // key ends the whole call.
                    List<Autodesk.Revit.DB.Element> categoryElements = AcSpatialElement.GetAllElementsInSpatialElements(spatialElementsDictionary[spaceId], categoryId, false);
                    if(categoryElements != null && categoryElements.Count>0)
                    {
                        foreach(Autodesk.Revit.DB.Element element in categoryElements)
                        {
                            try
                            {
                                bool nextStep = true;
                                // Elements outside the connected categories keep nextStep true and
                                // are selected without any classification check.
                                if (IsConnectedCategory(element))
                                {
                                    Autodesk.Revit.DB.Parameter spKlasterParam = AcParamUtils.GetParameter(element, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                                    if (spKlasterParam != null)
                                    {
                                        if (specesSpriklerTypeDictionary.ContainsKey(spaceId))
                                        {
                                            string value = spKlasterParam.AsString();
                                            // Example: if space 12's set is {"A"}, a connected
                                            // element classified "A" is kept, while one classified
                                            // "B" or with an empty value is dropped. A space with
                                            // no entry at all rejects every connected element (the
                                            // else branch below).
                                            if (string.IsNullOrEmpty(value) || (!string.IsNullOrEmpty(value) && !specesSpriklerTypeDictionary[spaceId].Contains(value)))
                                            {
                                                nextStep = false;
                                            }
                                        }
                                        else
                                        {
                                            nextStep = false;
                                        }
                                    }
                                    else
                                    {
                                        nextStep = false;
                                    }
                                }
                                if (nextStep)
                                {
                                    // Add throws if the same element is found in a second space,
                                    // so the catch below skips it before it reaches selectedElements.
                                    elementSpaceDictionary.Add(element.Id.IntegerValue, spaceId);
                                    selectedElements.Add(element);
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reports whether the element's category id is one of categoryIdConnected. A null Category
        /// or a null list throws, and the exception is logged and treated as false.
        /// </summary>
        private bool IsConnectedCategory(Autodesk.Revit.DB.Element elementInSpace)
        {
            try
            {
                int categoryId = elementInSpace.Category.Id.IntegerValue;
                foreach (int catId in categoryIdConnected)
                {
                    if(catId==categoryId)
                    {
                        return true;
                    }
                }
            }
            catch(Exception ex)
            {
                AcDebuger.WriteLine(" aaaa  ", ex);
            }
            return false;
        }
        /// <summary>
        /// Adds a key only for spaces that contain at least one element of the given categories.
        /// Such an entry can stay empty when none of those elements is a FamilyInstance with a
        /// non-empty classification. That empty set still causes every connected element in the
        /// space to be rejected.
        /// </summary>
        private static void GetSpaceSprinklerSystemClassifications(Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements,
            Dictionary<int, SpatialElement> spatialElementsDictionary, Dictionary<int, HashSet<string>> sprinklerSystemClasificationDictionary, List<int> categoryIdSprinkler)
        {
            foreach (var kvp in spatialCategoryElements)
            {
                int spaceId = kvp.Key;
                List<Autodesk.Revit.DB.Element> spinklersInSpace = AcSpatialElement.GetAllElementsInSpatialElements(spatialElementsDictionary[spaceId], categoryIdSprinkler, false);
                if (spinklersInSpace != null && spinklersInSpace.Count > 0)
                {
                    if (!sprinklerSystemClasificationDictionary.ContainsKey(spaceId))
                    {
                        sprinklerSystemClasificationDictionary.Add(spaceId, new HashSet<string>());
                    }
                    foreach (Element sprinkler in spinklersInSpace)
                    {
                        // Only FamilyInstance elements contribute; any other element is ignored.
                        if (sprinkler != null && sprinkler is FamilyInstance)
                        {
                            Autodesk.Revit.DB.Parameter spKlasterParam = AcParamUtils.GetParameter(sprinkler, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                            if (spKlasterParam != null)
                            {
                                string spKlasterValue = spKlasterParam.AsString();
                                if (!string.IsNullOrEmpty(spKlasterValue) && !sprinklerSystemClasificationDictionary[spaceId].Contains(spKlasterValue))
                                {
                                    sprinklerSystemClasificationDictionary[spaceId].Add(spKlasterValue);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
