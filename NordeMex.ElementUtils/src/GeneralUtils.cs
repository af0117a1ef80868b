/*
 * Converts between Revit's collection classes (ElementSet, ElementArray, CurveArray, CategorySet)
 * and generic Lists, extracts element ids, and tests list membership by UniqueId. Most methods
 * swallow exceptions, but they differ in what null or empty input returns: some give null, others
 * an empty collection, so each caller must know which it is using. The List-to-int id helpers and
 * MergeElementArrays have no try/catch, so a null list or array throws from them.
 */
using System.Collections.Generic;
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Linq;

using NordeMex.DebugUtilities;

namespace NordeMex.ElementUtils
{
    public static class GeneralUtils
    {
        /// <summary>
        /// Matches by the UniqueId string rather than by reference, with a linear scan; a null list
        /// or element is caught, logged and reported as false.
        /// </summary>
        public static bool ContainsElementByUniqueId(this List<Element> elements,
            Element element)
        {
            try
            {
                string uniqueId = element.UniqueId;

                foreach (Element oElement in elements)
                {
                    if (oElement.UniqueId == uniqueId)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ContainsElementByUniqueId(List<Element> elements, Element element)  ", ex);
            }

            return false;
        }

        public static List<ElementId> GetElementIds(ElementSet elementSet)
        {
            List<ElementId> ids = null;

            try
            {
                // The list is created only when the first element with an Id is found, so null
                // comes back for a null or empty set, or for one with no usable elements.
                if (elementSet != null && elementSet.Size > 0)
                {
                    foreach (Element element in elementSet)
                    {
                        if (element != null && element.Id != null)
                        {
                            if (ids == null)
                            {
                                ids = new List<ElementId>();
                            }

                            ids.Add(element.Id);
                        }
                    }
                }
            }
            catch
            {
            }

            return ids;
        }

        public static List<int> GetElementIds(this List<Element> selectedElements)
        {
            List<int> collectedIds = new List<int>(); ;

            foreach (Element selectedElement in selectedElements)
            {
                // Reads IntegerValue from each id with no null check, so a null entry in the list
                // throws to the caller.
                collectedIds.Add(selectedElement.Id.IntegerValue);
            }

            return collectedIds;
        }

        public static List<int> GetElementIds(this List<FamilyInstance> selectedElements)
        {
            List<int> collectedIds = new List<int>(); ;

            foreach (Element selectedElement in selectedElements)
            {
                // Performs the same conversion as the Element overload, also without null checks.
                collectedIds.Add(selectedElement.Id.IntegerValue);
            }

            return collectedIds;
        }

        public static List<ElementId> GetIds(List<Element> createdElements)
        {
            List<ElementId> Ids = new List<ElementId>();

            try
            {
                foreach (Element el in createdElements)
                {
                    if (el != null)
                    {
                        // Keeps the first occurrence of each id and preserves order; ids 5, 7, 5
                        // give [5, 7]. The check scans the list for every element, so cost grows
                        // quadratically.
                        if (!Ids.Any(x => x == el.Id))
                        {
                            Ids.Add(el.Id);
                        }
                    }

                }
            }
            catch
            {
            }

            return Ids;
        }

        public static ElementSet ConvertToElementSet(List<Element> elements)
        {
            try
            {
                // Null or empty input gives an empty set, not null; null is returned only when an
                // exception is caught, and null entries are skipped.
                ElementSet oElementSet = new ElementSet();

                if (elements != null && elements.Count > 0)
                {
                    foreach (Element element in elements)
                    {
                        if (element != null)
                        {
                            oElementSet.Insert(element);
                        }
                    }
                }

                return oElementSet;
            }
            catch
            {
            }

            return null;
        }

        public static List<Curve> ConvertToList(CurveArray curveArray)
        {
            List<Curve> curves = null;

            try
            {
                // Returns null, not an empty list, for a null or empty array; null curves are
                // dropped.
                if (curveArray != null && curveArray.Size > 0)
                {
                    curves = new List<Curve>();

                    foreach (Curve curve in curveArray)
                    {
                        if (curve != null)
                        {
                            curves.Add(curve);
                        }
                    }
                }
            }
            catch
            {
            }

            return curves;
        }

        public static List<Category> ConvertToList(CategorySet categorySet)
        {
            List<Category> catogories = null;

            try
            {
                // Follows the same null-for-empty rule as the CurveArray overload.
                if (categorySet != null && categorySet.Size > 0)
                {
                    catogories = new List<Category>();

                    foreach (Category category in categorySet)
                    {
                        if (category != null)
                        {
                            catogories.Add(category);
                        }
                    }
                }
            }
            catch
            {
            }

            return catogories;
        }

        public static CategorySet ConvertToSet( List<Category> categories )
        {
            CategorySet categorySet = new CategorySet();

            try
            {
                foreach (Category category in categories)
                {
                    // Contains prevents inserting a category twice; a null list throws inside the
                    // try and yields an empty set.
                    if (!categorySet.Contains(category))
                    {
                        categorySet.Insert(category);
                    }
                }
            }
            catch
            {
            }

            return categorySet ; 
        }

        public static List<Element> ConvertToList(ElementSet elementSet)
        {
            List<Element> elements = new List<Element>();

            try
            {
                // Unlike the CurveArray and CategorySet overloads, this one returns an empty list
                // for null or empty input.
                if (elementSet != null && elementSet.Size > 0)
                {
                    foreach (Element element in elementSet)
                    {
                        if (element != null)
                        {
                            elements.Add(element);
                        }
                    }
                }
            }
            catch
            {
            }

            return elements;
        }

        public static List<FamilyInstance> ConvertToList(List<Element> elements)
        {
            List<FamilyInstance> familyInstances = new List<FamilyInstance>();

            try
            {
                if (elements != null && elements.Count > 0)
                {
                    foreach (Element element in elements)
                    {
                        // Keeps only FamilyInstance elements, dropping nulls and everything else,
                        // so an empty list comes back when none match.
                        if (element != null && element is FamilyInstance)
                        {
                            familyInstances.Add(element as FamilyInstance);
                        }
                    }
                }
            }
            catch
            {
            }

            return familyInstances;
        }

        public static List<ElementId> ConvertToListOfIds(ElementSet elementSet)
        {
            List<ElementId> elementIds = new List<ElementId>();

            try
            {
                if (elementSet != null && elementSet.Size > 0)
                {
                    foreach (Element element in elementSet)
                    {
                        // The inner try lets one failing element be skipped while the rest are
                        // still collected.
                        try
                        {
                            if (element != null)
                            {
                                elementIds.Add(element.Id);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }

            return elementIds;
        }

        public static ElementArray MergeElementArrays(ElementArray oElementArray1,
            ElementArray oElementArray2
            )
        {
            ElementArray oMergeElementArray = new ElementArray();

            // Elements are appended in order, first array then second, with duplicates kept; a
            // null array throws to the caller.
            foreach (Element element in oElementArray1)
            {
                oMergeElementArray.Append(element);
            }

            foreach (Element element in oElementArray2)
            {
                oMergeElementArray.Append(element);
            }

            return oMergeElementArray;
        }

        public static ElementArray MergeElementArrays(ElementArray oElementArray1,
            ElementArray oElementArray2,
            ElementArray oElementArray3
            )
        {
            // Merges right to left through an intermediate array, but the final order is still
            // first, second, third.
            return MergeElementArrays(oElementArray1, MergeElementArrays(oElementArray2, oElementArray3));
        }

        public static ElementArray MergeElementArrays(ElementArray oElementArray1,
            ElementArray oElementArray2,
            ElementArray oElementArray3,
            ElementArray oElementArray4
            )
        {
            // Uses the same nesting with four arrays; each level builds a new ElementArray and
            // re-appends everything from the inner merge.
            return MergeElementArrays(oElementArray1, MergeElementArrays(oElementArray2, MergeElementArrays(oElementArray3, oElementArray4)));
        }

    }
}
