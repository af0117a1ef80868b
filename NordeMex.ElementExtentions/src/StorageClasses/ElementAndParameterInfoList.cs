using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordeMex.ElementExtentions.StorageClasses
{
    /// <summary>
    /// Pairs one Revit element with the parameter details gathered for it, so lists of these can be
    /// searched by parameter name and kind.
    /// </summary>
    public class ElementAndParameterInfoList
    {
        public Element Element;

        /// <summary>
        /// Starts as an empty list, but the two-argument constructor stores whatever list is
        /// passed, including null, so readers check for null before use.
        /// </summary>
        public List<ParameterInfo> ParameterInfoList = new List<ParameterInfo>();

        public ElementAndParameterInfoList() { }

        public ElementAndParameterInfoList(Element e, List<ParameterInfo> parameterInfoList)
        {
            Element = e;
            ParameterInfoList = parameterInfoList;
        }

        /// <summary>
        /// Check if the list of ElementAndParameterInfoList contains parameter parameterName with storage type "ElementId"
        /// </summary>
        /// <param name="selectedElements"></param>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        public static bool CheckIfListContainsElementIdParameterStorageType(List<ElementAndParameterInfoList> selectedElements, string parameterName)
        {
            // The whole search is wrapped in a catch-all, so a null list or any exception yields
            // false rather than an error.
            bool result = false;
            try
            {
                // Items with no element or no parameter details are skipped; only the first detail
                // with the given name is looked at, so a later duplicate name with an ElementId
                // storage type is not found.
                foreach (ElementAndParameterInfoList item in selectedElements)
                {
                    // if item has ParameterInfoList
                    if (item.Element != null && item.ParameterInfoList != null && item.ParameterInfoList.Count > 0)
                    {
                        // if ParameterInfoList contains parameter "parameterName"
                        if (item.ParameterInfoList.Any(x => x.Name == parameterName))
                        {
                            // Find the Parameter from ParameterInfoList with name is parameterName and parameter is a not null type
                            var parameterInfo = item.ParameterInfoList.Where(pIQ => pIQ.Name == parameterName).FirstOrDefault();

                            // check if found parameter has "ElementId" storage type
                            if (parameterInfo != null && parameterInfo.StorageType == StorageType.ElementId)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Get ParameterInfo from selectedElements
        /// 
        /// Can define storage type, default is StorageType.None, will take first approprite if StorageType.None
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="parameterName"></param>
        /// <param name="storageType"></param>
        /// <returns></returns>
        public static ParameterInfo GetParameterFromList(List<ElementAndParameterInfoList> elements, string parameterName, StorageType storageType = StorageType.None)
        {
            // Returns the first match across the list in list order, or null for a null or empty
            // list or when no item matches.
            if (elements != null && elements.Count > 0)
            {
                foreach (var item in elements)
                {
                    // This calls the instance overload, which swallows its own errors, so an item
                    // with a null list simply gives null and the search moves on.
                    var parameter = item.GetParameterFromList(parameterName, storageType);

                    if (parameter != null)
                    {
                        return parameter;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get parameter from this item
        /// 
        /// Can define storage type, default is StorageType.None, will take first approprite if StorageType.None
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="storageType"></param>
        /// <returns></returns>
        public ParameterInfo GetParameterFromList(string parameterName, StorageType storageType = StorageType.None)
        {
            ParameterInfo result = null;
            try
            {
                // StorageType.None means any storage type; otherwise both the name and the storage
                // type must match.
                if (storageType == StorageType.None)
                {
                    result = ParameterInfoList.Where(pIQ => pIQ.Name == parameterName).FirstOrDefault();
                }
                else
                {
                    result = ParameterInfoList.Where(pIQ => pIQ.Name == parameterName && pIQ.StorageType == storageType).FirstOrDefault();
                }
            }
            catch
            {
            }
            // Null when nothing matches or when ParameterInfoList is null, since the exception is
            // swallowed.
            return result;
        }

        /// <summary>
        /// True only when the first detail with this name is an ElementId parameter of type
        /// Material; a null list or any exception gives false.
        /// </summary>
        public static bool CheckIfListContainsMaterialTypeParameter(List<ElementAndParameterInfoList> elementsAndParameters, string parameterName)
        {
            bool result = false;

            try
            {
                foreach (ElementAndParameterInfoList item in elementsAndParameters)
                {
                    // if item has ParameterInfoList
                    if (item.Element != null && item.ParameterInfoList != null && item.ParameterInfoList.Count > 0)
                    {
                        if (item.ParameterInfoList.Any(x => x.Name == parameterName))
                        {
                            var parameterInfo = item.ParameterInfoList.Where(pIQ => pIQ.Name == parameterName).FirstOrDefault();
                            if (parameterInfo != null && parameterInfo.StorageType == StorageType.ElementId && parameterInfo.ParameterType == ParameterType.Material)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            return result;
        }

        #region FamilyTypeParameter

        /// <summary>
        /// Check whether type of parameter is Family Type, and Parameter is in elementsAndParameters
        /// </summary>
        /// <param name="elementsAndParameters"></param>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        public static bool CheckIfListContainsFamilyTypeParameterType(List<ElementAndParameterInfoList> elementsAndParameters, string parameterName)
        {
            bool result = false;

            try
            {
                // A null list or a blank name returns false before any search.
                if (elementsAndParameters != null && !String.IsNullOrWhiteSpace(parameterName))
                {
                    foreach (ElementAndParameterInfoList item in elementsAndParameters)
                    {
                        // if item has ParameterInfoList
                        if (item.Element != null && item.ParameterInfoList != null && item.ParameterInfoList.Count > 0)
                        {
                            if (item.ParameterInfoList.Any(x => x.Name == parameterName))
                            {
                                var parameterInfo = item.ParameterInfoList.Where(pIQ => pIQ.Name == parameterName).FirstOrDefault();
                                // Only the parameter type is checked here, with no storage type
                                // condition, unlike the material check.
                                if (parameterInfo != null && parameterInfo.ParameterType == ParameterType.FamilyType)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }


            return result;
        }
        #endregion FamilyTypeParameter
    }
}
