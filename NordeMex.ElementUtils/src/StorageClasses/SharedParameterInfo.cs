/*
 * Gathers parameter definitions from a Revit document into SharedParameterInfo records, each
 * holding the definition, an instance-or-type flag and, if requested, the categories it applies
 * to. GetSharedParameterInfoDefinitions does the reading, with one path for family documents and
 * another for project documents. GetExistingSharedParameters indexes its result by definition
 * name. GetExistingSharedParametersWithActualParameters adds to each record a matching Parameter
 * found on an element in the document. Both wrappers take their records from the reader, so any
 * change to what becomes a record belongs there. Most failures are swallowed and end in a null
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DebugUtils = NordeMex.DebugUtilities.DebugUtils;
using NordeMex.ElementUtils;
namespace NordeMex.ElementUtils.StorageClasses
{
    /// <summary>
    /// Plain record with public fields and no validation; the static methods below create and fill
    /// it.
    /// </summary>
    public class SharedParameterInfo
    {
        #region *******************PROPERTIES***********************

        /// <summary>
        /// tretirani za shared parameters
        /// </summary>
        public Definition ParameterDefinition;

        /// <summary>
        /// isntance or type parameter
        /// </summary>
        public bool isInstance;

        /// <summary>
        /// Dodeleni discipline
        /// </summary>
        public List<Category> Categories;

        /// <summary>
        /// Actual Revit Parameter if search is performed
        /// </summary>
        public Parameter actualParameter;

        #endregion

        #region ******************CTOR**************************

        /// <summary>
        /// Leaves every field at its default: definition, categories and actual parameter null,
        /// isInstance false.
        /// </summary>
        public SharedParameterInfo() { }

        /// <summary>
        /// Categories and actualParameter stay null here; the static readers fill them later when
        /// asked.
        /// </summary>
        public SharedParameterInfo(Definition parameterDefinition, bool isInstance)
        {
            this.ParameterDefinition = parameterDefinition;
            this.isInstance = isInstance;
        }
        #endregion
        #region **************METHODS*****************

        #region *************GETTERS AND SETTERS********************

        #endregion 


        /// <summary>
        /// Returns null for a null document, for a family document with no family parameters, and
        /// when the reading throws; otherwise it returns a list that may be empty. In a family
        /// document only parameters flagged as shared become records. In a project document every
        /// entry of the binding map becomes a record, with the instance flag taken from the
        /// binding's type. includeCategoryList decides whether Categories is filled.
        /// </summary>
        public static List<SharedParameterInfo> GetSharedParameterInfoDefinitions(Document document, bool includeCategoryList = false)
        {
            if (document != null)
            {
                if (document.IsFamilyDocument)
                {
                    try
                    {
                        // An empty parameter set skips list creation and falls through to the
                        // final return null, not to an empty list.
                        if (document.FamilyManager.Parameters.Size > 0)
                        {
                            List<SharedParameterInfo> info = new List<SharedParameterInfo>();
                            foreach (FamilyParameter parameter in document.FamilyManager.Parameters)
                            {
                                if (parameter.IsShared)
                                {
                                    SharedParameterInfo itemToAdd = new SharedParameterInfo(parameter.Definition, parameter.IsInstance);
                                    if (includeCategoryList)
                                    {
                                        try
                                        {
                                            // A family has a single category, so every record gets
                                            // the same one-entry list; if reading it fails,
                                            // Categories stays null but the record is still added.
                                            itemToAdd.Categories = new List<Category>() { document.OwnerFamily.FamilyCategory };
                                        }
                                        catch { }
                                    }
                                    info.Add(itemToAdd);
                                }
                            }
                            return info;
                        }
                    }
                    catch { }
                }
                else
                {

                    // Project path: the binding map pairs each definition with the binding that
                    // attaches it to categories.
                    var parameterBindings = document.ParameterBindings;
                    try
                    {
                        List<SharedParameterInfo> returnedList = new List<SharedParameterInfo>();
                        DefinitionBindingMapIterator iterator = null;
                        iterator = parameterBindings.ForwardIterator();

                        while (iterator.MoveNext())
                        {
                            // Anything other than an InstanceBinding, including a TypeBinding, is
                            // recorded as a type parameter.
                            bool isInstance = false;
                            InstanceBinding instanceBinding = iterator.Current as InstanceBinding;
                            if (instanceBinding != null)
                            {
                                isInstance = true;
                            }

                            SharedParameterInfo itemToAdd = new SharedParameterInfo(iterator.Key, isInstance);


                            if (includeCategoryList)
                            {
                                try
                                {
                                    // Categories are copied only when the binding's category set
                                    // is non-empty, so an empty set leaves Categories null, as if
                                    // the list had not been requested.
                                    if (instanceBinding == null)
                                    {
                                        TypeBinding typeBinding = iterator.Current as TypeBinding;
                                        if (typeBinding != null)
                                        {
                                            if (typeBinding.Categories != null)
                                            {
                                                if (typeBinding.Categories.Size > 0)
                                                {
                                                    itemToAdd.Categories = (GeneralUtils.ConvertToList(typeBinding.Categories));
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (instanceBinding.Categories != null)
                                        {
                                            if (instanceBinding.Categories.Size > 0)
                                            {
                                                itemToAdd.Categories = (GeneralUtils.ConvertToList(instanceBinding.Categories));
                                            }
                                        }

                                    }
                                }
                                catch { }
                            }
                            returnedList.Add(itemToAdd);
                        }
                        return returnedList;
                    }
                    catch (Exception exception)
                    {
                        // The exception is logged and control falls through to return null, which
                        // discards any records read before the failure.
                        DebugUtils.WriteLine(" GetParametersDefinitions(Autodesk.Revit.DB.Document document)  ", exception);
                    }
                }
            }

            return null;

        }


        /// <summary>
        /// Builds a lookup keyed by definition name from the reader's records. Returns null when
        /// the reader returns null or an empty list. Records with a blank name are dropped, and for
        /// a repeated name the first record wins. An exception partway through returns the
        /// dictionary with the entries added so far.
        /// </summary>
        public static Dictionary<string, NordeMex.ElementUtils.StorageClasses.SharedParameterInfo> GetExistingSharedParameters(Document doc, bool includeCategoriesExtract)
        {
            Dictionary<string, NordeMex.ElementUtils.StorageClasses.SharedParameterInfo> returned = null;
            try
            {

                List<NordeMex.ElementUtils.StorageClasses.SharedParameterInfo> info = GetSharedParameterInfoDefinitions(doc, includeCategoriesExtract);

                if (info != null)
                {
                    if (info.Count > 0)
                    {
                        returned = new Dictionary<string, NordeMex.ElementUtils.StorageClasses.SharedParameterInfo>();
                        foreach (var item in info)
                        {
                            if (item != null)
                            {
                                if (!string.IsNullOrWhiteSpace(item.ParameterDefinition.Name))
                                {
                                    if (!returned.ContainsKey(item.ParameterDefinition.Name))
                                    {
                                        returned.Add(item.ParameterDefinition.Name, item);

                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return returned;
        }


        /// <summary>
        /// Reads records with their categories. For each record it searches the elements of those
        /// categories for a parameter of the same name that is shared, and stores the first hit in
        /// actualParameter. Returns the whole list, including records where nothing was found and
        /// actualParameter stays null. Returns null when the reader gives null or an empty list, or
        /// when an outer exception occurs.
        /// </summary>
        public static List<NordeMex.ElementUtils.StorageClasses.SharedParameterInfo> GetExistingSharedParametersWithActualParameters(Document doc)
        {

            try
            {
 
                List<SharedParameterInfo> info = GetSharedParameterInfoDefinitions(doc, true);
                if (info != null)
                {
                    if (info.Count > 0)
                    {
                       
                        foreach (var item in info)
                        {
                            if (item != null)
                            {
                                if (!string.IsNullOrWhiteSpace(item.ParameterDefinition.Name))
                                {
                                    if (item.Categories != null && item.Categories.Count > 0)
                                    {

                                        foreach (var category in item.Categories)
                                        {
                                            // Categories that do not allow bound parameters are
                                            // skipped.
                                            if (category.AllowsBoundParameters)
                                            {
                                                // A failure while collecting or reading one category
                                                // is swallowed, and the search goes on with the next
                                                // category.
                                                try
                                                {
                                                    FilteredElementCollector collectorAll = new FilteredElementCollector(doc);
                                                    // The collector has no element-type filter, so both
                                                    // instances and types of the category are searched,
                                                    // in collector order.
                                                    List<Element> elementsFromCategory = collectorAll.OfCategoryId(category.Id).ToList();
                                                    foreach (var element in elementsFromCategory)
                                                    {
                                                        Parameter actualParameter = ParameterUtils.GetParameter(element, item.ParameterDefinition.Name);
                                                        if (actualParameter != null)
                                                        {
                                                            if (actualParameter.IsShared)
                                                            {
                                                                item.actualParameter = actualParameter;
                                                                break;
                                                            }

                                                        }

                                                    }

                                                    // Once a match is stored the category loop stops as
                                                    // well, so a record keeps at most one parameter,
                                                    // taken from the first category that yields one.
                                                    if (item.actualParameter != null)
                                                    {
                                                        break;
                                                    }
                                                }
                                                catch { }
                                            }
                                        }
                                    }


                                }
                            }
                        }
                        return info;
                    }
                }
            }
            catch { }
            return null;
        }





        #endregion
    }
}
