/*
 * Finds the family instances or other elements that belong to Revit rooms or spaces, and adds thin
 * extension wrappers that forward to ElementInfoCS. Each search asks FilteredElementCollectorUtils
 * for a collector for one spatial element and narrows it with class, element-type and category
 * filters. For family instances, it then resolves each candidate's own spatial element through
 * ElementInfoCS.GetSpatialElement with roomFirst false. It keeps the candidate only when that
 * element's UniqueId equals the UniqueId of the spatial element being searched. Matches from all
 * searched spatial elements go into one result list.
 */
namespace NordeMex.ElementExtentions
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using ElementUtils;

    public static class SpatialElementExt
    {
        /// <summary>The space of the element, called on it (ElementInfoCS.GetSpace).</summary>
        public static Autodesk.Revit.DB.Mechanical.Space GetSpace(this Element element, List<DocumentInfo> linkedDocuments = null)
        {
            return ElementInfoCS.GetSpace(element, linkedDocuments);
        }

        /// <summary>The room or space of the element, called on it (ElementInfoCS.GetSpatialElement).</summary>
        public static SpatialElement GetSpatialElement(this Element element, bool roomFirst)
        {
            return ElementInfoCS.GetSpatialElement(element, roomFirst);
        }

        /// <summary>The number of the room or space.</summary>
        public static string GetRoomNumber(this SpatialElement spatialElement)
        {
            return spatialElement.Number;
        }

        /// <summary>The element's host data, called on it (ElementInfoCS.GetHostData).</summary>
        public static ElementInfoCS GetHostData(this Element element)
        {
            return ElementInfoCS.GetHostData(element);
        }

        /// <summary>
        /// Searches each spatial element in turn, building the category filter once and reusing it
        /// for every collector. A spatial element whose collector is null adds nothing.
        /// </summary>
        public static List<FamilyInstance> GetAllFamilyInstancesInSpatialElements(List<SpatialElement> foundSpatialElements, ICollection<int> categoryIds)
        {
            ElementFilter catFilter = ElementFilterUtils.GetCategoriesFilter(categoryIds);
            List<FamilyInstance> results = new List<FamilyInstance>();

            string currentID;
            FilteredElementCollector elementcollector;
            FamilyInstance fi;
            SpatialElement sp;

            foreach (SpatialElement spatialElement in foundSpatialElements)
            {
                // Kept so candidates can be compared by UniqueId with the spatial element each one
                // resolves to.
                currentID = spatialElement.UniqueId;

                elementcollector = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement);
                if (elementcollector != null)
                {
                    // OfClass, WhereElementIsNotElementType and WherePasses narrow the collector
                    // in place and return it, so the filters apply even though the returned value
                    // is discarded.
                    elementcollector
                        .OfClass(typeof(FamilyInstance))
                        .WhereElementIsNotElementType()
                        .WherePasses(catFilter);

                    foreach (Element element in elementcollector)
                    {
                        fi = element as FamilyInstance;

                        if (fi != null)
                        {
                            // Each candidate is confirmed here. If an instance returned for room A
                            // resolves to room B, it fails the UniqueId test and is not added.
                            sp = ElementInfoCS.GetSpatialElement(fi, false);
                            if (sp != null && sp.UniqueId == currentID)
                            {
                                results.Add(fi);
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// For each inserted item, searches the item's related spatial element for family instances
        /// in the inserted element's category. Items whose related element is not a SpatialElement
        /// are skipped. With both flags false every confirmed instance is added; familyFilter adds
        /// those in the inserted element's family, and typeFilter adds those of its exact type.
        /// </summary>
        public static List<FamilyInstance> GetAllFamilyInstancesInSpatialElements(StorageClasses.InsertedElementData elementData, bool familyFilter, bool typeFilter)
        {
            List<FamilyInstance> results = new List<FamilyInstance>();
            ElementFilter catFilter;
            SpatialElement spatialElement;
            FamilyInstance mainInsertedElement;
            string currentID;
            FilteredElementCollector elementcollector;
            SpatialElement sp;

            foreach (StorageClasses.InsertedElementDataItem itm in elementData.Items)
            {
                // The category filter is rebuilt for each item from its inserted element, so items
                // of different categories each search only their own category.
                catFilter = ElementFilterUtils.GetCategoriesFilter(new List<int>() { itm.InsertedElement.Category.Id.IntegerValue });
                spatialElement = itm.RelatedElement as SpatialElement;
                mainInsertedElement = itm.InsertedElement as FamilyInstance;

                if (spatialElement != null)
                {
                    currentID = spatialElement.UniqueId;

                    elementcollector = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement);
                    if (elementcollector != null)
                    {
                        elementcollector
                            .OfClass(typeof(FamilyInstance))
                            .WhereElementIsNotElementType()
                            .WherePasses(catFilter);

                        foreach (Element element in elementcollector)
                        {
                            FamilyInstance fi = element as FamilyInstance;

                            if (fi != null)
                            {
                                sp = ElementInfoCS.GetSpatialElement(fi, false);
                                if (sp != null && sp.UniqueId == currentID)
                                {
                                    if (!familyFilter && !typeFilter)
                                    {
                                        results.Add(fi);
                                    }

                                    // Families and types are compared by UniqueId. For example,
                                    // two instances of different types of one family both pass the
                                    // family test, but only the one sharing the inserted element's
                                    // symbol passes the type test.
                                    if (familyFilter && fi.Symbol.Family.UniqueId == mainInsertedElement.Symbol.Family.UniqueId)
                                    {
                                        results.Add(fi);
                                    }

                                    if (typeFilter && fi.Symbol.UniqueId == mainInsertedElement.Symbol.UniqueId)
                                    {
                                        results.Add(fi);
                                    }
                                }
                            }
                        }   
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// With searchOnlyForInstance true, returns family instances whose resolved spatial element
        /// is this one. With false, returns every non-type element in the given categories that the
        /// collector yields and that has a category, without checking its resolved spatial element.
        /// </summary>
        public static List<Element> GetAllElementsInSpatialElements(this SpatialElement spatialElement, ICollection<int> categoryIds, bool searchOnlyForInstance = false)
        {
            ElementFilter catFilter = ElementFilterUtils.GetCategoriesFilter(categoryIds);

            List<Element> results = new List<Element>();
            string currentID = spatialElement.UniqueId;

            FilteredElementCollector elementcollector = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement);

            if (searchOnlyForInstance)
            {
                elementcollector
                    .OfClass(typeof(FamilyInstance))
                    .WhereElementIsNotElementType()
                    .WherePasses(catFilter);
            }
            else
            {
                elementcollector
                    .WhereElementIsNotElementType()
                    .WherePasses(catFilter);
            }

            SpatialElement sp;

            foreach (Element element in elementcollector)
            {
                if (element != null)
                {
                    if (searchOnlyForInstance == false || ((element as FamilyInstance) != null))
                    {
                        if (searchOnlyForInstance)
                        {
                            // An error while resolving one element's spatial element skips only
                            // that element.
                            try
                            {
                                sp = ElementInfoCS.GetSpatialElement(element, false);
                                // A resolved spatial element without an id or UniqueId is left out
                                // rather than compared.
                                if (sp != null && sp.Id != null && !string.IsNullOrEmpty(sp.UniqueId) && sp.UniqueId.Equals(currentID))
                                {
                                    results.Add(element);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                if (element != null && element.Category != null && element.Category.Id != null)
                                {
                                    results.Add(element);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Unlike the other searches, this one uses no category filter: any family instance whose
        /// resolved spatial element is this one qualifies. It returns null when the collector
        /// yields no family instance, an empty list when instances were seen but none resolved
        /// here, and, after an exception, whatever was collected before it.
        /// </summary>
        public static List<FamilyInstance> GetAllFamilyInstanceElementsInSpatialElement(SpatialElement spatialElement)
        {
            List<FamilyInstance> results = null;
            try
            {
                string currentID = spatialElement.UniqueId;

                FilteredElementCollector elementcollector = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(spatialElement);
                elementcollector
                    .OfClass(typeof (FamilyInstance))
                    .WhereElementIsNotElementType();
                SpatialElement sp;

                foreach (Element element in elementcollector)
                {
                    if (element != null && element is FamilyInstance)
                    {
                        // Creating the list only on the first family instance seen is what lets
                        // null mean that none were seen.
                        if (results == null)
                        {
                            results = new List<FamilyInstance>();
                        }

                        sp = ElementInfoCS.GetSpatialElement(element, false);
                        if (sp != null && sp.Id != null && !string.IsNullOrEmpty(sp.UniqueId) && sp.UniqueId.Equals(currentID))
                        {
                            results.Add(element as FamilyInstance);
                        }
                    }
                }
            }
            catch
            {
            }

            return results;
        }
    }
}
