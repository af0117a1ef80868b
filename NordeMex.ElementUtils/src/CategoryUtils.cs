using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NordeMex.ElementUtils
{
    public class CategoryUtils
    {
        public static Dictionary<int, Category> FormCategoryDic(List<Category> categories)
        {
            Dictionary<int, Category> dict = new Dictionary<int, Category>();
            if (categories != null && categories.Count > 0)
            {
                foreach (Category c in categories)
                {
                    // Duplicate ids keep the first Category object. Null entries and invalid ids
                    // are skipped.
                    if (c != null && c.Id != ElementId.InvalidElementId)
                    {
                        if (!dict.ContainsKey(c.Id.IntegerValue))
                        {
                            dict.Add(c.Id.IntegerValue, c);
                        }
                    }
                }
            }
            return dict;
        }

        public static BuiltInCategory GetBuiltInCategory(Category category)
        {
            // -1 is used as the result when no category could be read.
            BuiltInCategory r = (BuiltInCategory)(-1);

            try
            {
                // The cast never fails, so the catch only guards a null category or a null id. In
                // that case -1 is returned.
                r = (BuiltInCategory)category.Id.IntegerValue;
            }
            catch
            {

            }

            return r;
        }

        #region ExtractAvailableCategoriesFromElements

        public static List<Category> ExtractAvailableCategoriesFromElements(List<Element> elements)
        {
            List<Category> r = new List<Category>();

            try
            {
                HashSet<int> ids = new HashSet<int>();
                // A null list throws inside the try and gives an empty result. Order follows the
                // first appearance of each category.
                foreach (Element element in elements)
                {
                    if (element != null && element.Category != null && element.Category.Id != ElementId.InvalidElementId)
                    {
                        if (!ids.Contains(element.Category.Id.IntegerValue))
                        {
                            r.Add(element.Category);
                            ids.Add(element.Category.Id.IntegerValue);
                        }
                    }
                }
            }
            catch
            {

            }

            return r;
        }
        #endregion

        public static Category GetCategory(Document document, BuiltInCategory category)
        {
            try
            {
                return document.Settings.Categories.get_Item(category);
            }
            catch (Exception e)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetCategory(Document document, BuiltInCategory category)  ", e);
            }
            return null;
        }

        public static string GetStringCategories(UIApplication uiApp, List<int> categoryIdFilter)
        {
            string categoriesString = string.Empty;
            Categories categories = uiApp.ActiveUIDocument.Document.Settings.Categories;
            Category category = null;
            bool firstTime = true;
            foreach (int id in categoryIdFilter)
            {
                // Each id is cast to BuiltInCategory and looked up in the active document only.
                // Ids with no category there give a null here.
                category = categories.get_Item((BuiltInCategory)id);
                if (category == null)
                {
                    continue;
                }
                // Names are joined with ", " and no trailing separator. For example, two ids give
                // "Walls, Floors", and an empty filter gives an empty string.
                if (firstTime)
                {
                    categoriesString += category.Name;
                    firstTime = false;
                }
                else
                {
                    categoriesString += ", " + category.Name;
                }
            }

            return categoriesString;
        }

        public static Dictionary<string, Category> ChooseCategory(UIApplication uiApp, HashSet<int> predefinedCategoriesIds = null)
        {
            // Only a restriction to specific ids is passed on. No exclusions or element callbacks
            // are used.
            return ChooseCategory(uiApp.ActiveUIDocument.Document, null, null, predefinedCategoriesIds);
        }

        public static HashSet<int> ChooseCategoryIds(UIApplication uiApp)
        {
            Dictionary<string, Category> categories = ChooseCategory(uiApp.ActiveUIDocument.Document);
            HashSet<int> returnCategories = new HashSet<int>();
            foreach (var item in categories)
            {
                try
                {
                    // A null Category value throws and is skipped, so the result can hold fewer
                    // ids than the dictionary has entries.
                    returnCategories.Add(item.Value.Id.IntegerValue);
                }
                catch
                {

                }
            }

            return returnCategories;

        }

        /// <summary>
        /// This function is to get the categories from the model and check which categories allow parameter binding and categories that do not allows parameter binding.
        /// </summary>
        /// <param name="document">The document from which the call is being made.</param>
        /// <param name="excludedCategoryIds">Category IDs that are to be excluded.</param>
        /// <param name="modelCategories">A map for categories that contain elements in any doc in the model and allow parameter bindings.</param>
        /// <param name="annotationCategories">A map for categories that contain elements in any doc in the model and do not allow parameter bindings.</param>
        public static void GetGroupedAvailableCategories(
            Document document, 
            List<int> excludedCategoryIds, 
            ref Dictionary<string, Category> modelCategories, 
            ref Dictionary<string, Category> annotationCategories, 
            ref Dictionary<string, Category> analyticalCategories,
            bool retrieveCategoriesWichOnlyAllowParameterBinding,
            bool DoNotCheckForElementsInModel)
        {
            // All three maps are replaced, so entries the caller passed in are discarded.
            modelCategories = new Dictionary<string, Category>();
            annotationCategories = new Dictionary<string, Category>();
            analyticalCategories = new Dictionary<string, Category>();
            List<Document> docs = DocumentUtils.GetAllDocuments(document);

            // Keyed by integer id, so the same built-in category seen in the host and in a linked
            // document is kept once, from whichever document comes first in docs.
            Dictionary<int, Category> retrievedCategories = GetCategoriesFromDocuments(docs, retrieveCategoriesWichOnlyAllowParameterBinding, excludedCategoryIds);
            if (retrievedCategories != null && retrievedCategories.Count > 0)
            {
                foreach (Category c in retrievedCategories.Values)
                {
                    if (DoNotCheckForElementsInModel == false)
                    {
                        #region Not DoNotCheckForElementsInModel
                        foreach (Document doc in docs)
                        {
                            if (doc != null)
                            {
                                FilteredElementCollector collector = new FilteredElementCollector(doc);
                                // Every element of the category in this document is loaded into a
                                // list before the loop, so the cost grows with the element count
                                // even though the loop usually stops at the first usable element.
                                List<Element> elements = collector.WherePasses(new ElementCategoryFilter(c.Id)).ToList();
                                if (elements != null)
                                {
                                    collector.Dispose();

                                    bool breakOut = false;
                                    foreach (Element element in elements)
                                    {
                                        if (element != null)
                                        {
                                            if (element != null && !(element is ElementType))
                                            {
                                                if (element.Category != null)
                                                {
                                                    // Only elements whose category id is a defined
                                                    // BuiltInCategory value can classify c. User-created
                                                    // categories with other ids never qualify through
                                                    // this check.
                                                    if (element != null && Enum.IsDefined(typeof(BuiltInCategory), (BuiltInCategory)element.Category.Id.IntegerValue))
                                                    {
                                                        if (!modelCategories.ContainsKey(c.Name) && !annotationCategories.ContainsKey(c.Name) && !analyticalCategories.ContainsKey(c.Name))
                                                        {
                                                            // Tested before AllowsBoundParameters, so an id in
                                                            // analyticalCategoryIds is filed as analytical even
                                                            // when the category also allows bound parameters.
                                                            // Each category name lands in at most one of the
                                                            // three maps.
                                                            if (analyticalCategoryIds.Contains(c.Id.IntegerValue))
                                                            {
                                                                analyticalCategories.Add(c.Name, c);
                                                                breakOut = true;
                                                            }
                                                            else if (c.AllowsBoundParameters)
                                                            {
                                                                modelCategories.Add(c.Name, c);
                                                                breakOut = true;
                                                            }
                                                            else if (!c.AllowsBoundParameters)
                                                            {
                                                                annotationCategories.Add(c.Name, c);
                                                                breakOut = true;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Reached when c's name is already in one of the
                                                            // maps. The same name can come from another document
                                                            // or from a subcategory.
                                                            breakOut = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    elements = null;
                                    // One document holding a usable element is enough, so the
                                    // remaining documents are not searched for this category.
                                    if (breakOut)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region DoNotCheckForElementsInModel
                        try
                        {
                            // Here categories are classified from the settings alone, without any
                            // element lookup.
                            if (c != null && Enum.IsDefined(typeof(BuiltInCategory), (BuiltInCategory)c.Id.IntegerValue))
                            {
                                if (!modelCategories.ContainsKey(c.Name) && !annotationCategories.ContainsKey(c.Name) && !analyticalCategories.ContainsKey(c.Name))
                                {
                                    if (excludedCategoryIds == null || (excludedCategoryIds != null && excludedCategoryIds.Contains(c.Id.IntegerValue) == false))
                                    {
                                        if (analyticalCategoryIds.Contains(c.Id.IntegerValue))
                                        {
                                            analyticalCategories.Add(c.Name, c);
                                            continue;
                                        }
                                        else if (c.AllowsBoundParameters)
                                        {
                                            modelCategories.Add(c.Name, c);
                                            continue;
                                        }
                                        else
                                        {
                                            annotationCategories.Add(c.Name, c);
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // This break leaves the loop over all categories, not just
                                        // the current one, so every category after an excluded id
                                        // is skipped. GetCategoriesFromDocuments has already
                                        // removed excluded ids, though.
                                        break;
                                    }
                                }
                                else
                                {
                                    // A name already held in a map skips only this category.
                                    continue;
                                }
                            }
                        }
                        catch
                        {

                        }
                        #endregion
                    }
                }
            }
        }

        #region Helper Functions
        private static Dictionary<int, Category> GetCategoriesFromDocuments(List<Document> docs, bool retrieveCategoriesWichOnlyAllowParameterBinding, List<int> excludedCategoryIds = null)
        {
            Dictionary<int, Category> dict = new Dictionary<int, Category>();
            if (docs != null && docs.Count > 0)
            {
                Categories cats = null;
                foreach (Document doc in docs)
                {
                    if (doc != null)
                    {
                        cats = doc.Settings.Categories;
                        foreach (Category c in cats)
                        {
                            try
                            {
                                // A category already taken from an earlier document is skipped, so
                                // the first document in docs supplies the Category object.
                                if (c != null && c.Id != ElementId.InvalidElementId && !dict.ContainsKey(c.Id.IntegerValue))
                                {
                                    // Exclusion is checked only for top-level categories.
                                    // Subcategories are added below without checking
                                    // excludedCategoryIds.
                                    if (excludedCategoryIds != null && excludedCategoryIds.Count > 0)
                                    {
                                        if (excludedCategoryIds.Contains(c.Id.IntegerValue))
                                        {
                                            continue;
                                        }
                                    }
                                    if (retrieveCategoriesWichOnlyAllowParameterBinding)
                                    {
                                        if (c.AllowsBoundParameters == false)
                                        {
                                            continue;
                                        }
                                    }

                                    dict.Add(c.Id.IntegerValue, c);
                                    // Subcategories go into the same id-keyed map as their
                                    // parents. The parameter-binding filter is applied to them
                                    // separately.
                                    if (c.SubCategories != null && c.SubCategories.Size > 0)
                                    {
                                        try
                                        {
                                            foreach (Category subCategory in c.SubCategories)
                                            {
                                                if (subCategory != null && subCategory.Id != ElementId.InvalidElementId)
                                                {
                                                    if (!dict.ContainsKey(subCategory.Id.IntegerValue))
                                                    {
                                                        if (retrieveCategoriesWichOnlyAllowParameterBinding)
                                                        {
                                                            if (subCategory.AllowsBoundParameters == false)
                                                            {
                                                                continue;
                                                            }
                                                        }
                                                        dict.Add(subCategory.Id.IntegerValue, subCategory);
                                                    }
                                                }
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
                        }
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// This function will return a dictionary of model categories that have at least one element in the document or in any of its linked documents.
        /// </summary>
        /// <param name="document">The active document or document of the element beig created.</param>
        /// <param name="excludedCategoryIds">Predefined Cateogry Ids to be excluded.</param>
        /// <param name="categoryIds">Category ids that need to be returned examples, -2000011, is a walls category, making this the only category to return for the walls category.</param>
        /// <returns></returns>
        public static Dictionary<string, Category> ChooseCategory(Document document, List<int> excludedCategoryIds = null, CancelEventHandler CheckElementCategory = null, HashSet<int> categoryIds = null, Func<Element, bool> CheckIfElementIsValidForCategory = null)
        {
            List<Document> docs = DocumentUtils.GetAllDocuments(document);
            Dictionary<string, Category> dict = new Dictionary<string, Category>();
            Dictionary<int, object> firstElementByCategoryId = new Dictionary<int, object>();
            Dictionary<string, Category> retrievedCategories = new Dictionary<string, Category>();

            #region Get Categories if Any Specified
            if (categoryIds != null && categoryIds.Count > 0)
            {
                try
                {
                    List<int> allTheCategoryIds = categoryIds.ToList();
                    // -1 is dropped from the requested ids before counting, so
                    // allTheCategoryIds.Count is the number of real ids to look for.
                    allTheCategoryIds.RemoveAll(x => x == -1);
                    if (allTheCategoryIds != null && allTheCategoryIds.Count > 0)
                    {
                        foreach (Document doc in docs)
                        {
                            #region foreach Document

                            if (doc != null)
                            {
                                // This iterates the original set, so -1 has to be skipped again
                                // here.
                                foreach (int categoryId in categoryIds)
                                {
                                    if (categoryId != -1)
                                    {
                                        Category category = NordeMex.ElementUtils.CollectorUtils.GetCategory(doc, categoryId);
                                        if (category != null && !retrievedCategories.ContainsKey(category.Name))
                                        {
                                            // Keyed by name, so a category that is also found in a
                                            // later document keeps the one found first.
                                            retrievedCategories.Add(category.Name, category);
                                        }
                                    }
                                }
                                // Stops going through documents once every requested id has been
                                // resolved. For example, 3 requested ids plus -1 gives a target of
                                // 3.
                                if (retrievedCategories.Count == allTheCategoryIds.Count)
                                {
                                    break;
                                }
                            }
                            #endregion
                        }
                    }
                }
                catch
                {

                }
            }
            #endregion

            // When no specific ids were given or none could be resolved, every category in every
            // document is considered, minus excluded ids.
            if (retrievedCategories == null || (retrievedCategories != null && retrievedCategories.Count == 0))
            {
                if (retrievedCategories == null)
                {
                    retrievedCategories = new Dictionary<string, Category>();
                }
                //Get all categories from the docs and treat all of them as model categories.
                foreach (Document doc in docs)
                {
                    #region Get Categories in docs
                    if (doc != null)
                    {
                        Categories cats = doc.Settings.Categories;
                        foreach (Category c in cats)
                        {
                            try
                            {
                                if (c != null && c.Id != ElementId.InvalidElementId)
                                {
                                    if (excludedCategoryIds != null)
                                    {
                                        if (excludedCategoryIds.Contains(c.Id.IntegerValue))
                                        {
                                            continue;
                                        }
                                    }
                                    // Keyed by name, so the first document's category wins when
                                    // two documents share a name.
                                    if (!retrievedCategories.ContainsKey(c.Name))
                                    {
                                        retrievedCategories.Add(c.Name, c);
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                    #endregion
                }
            }

            //Get those categories that have elements in any doc.
            if (retrievedCategories != null && retrievedCategories.Count > 0)
            {
                foreach (Document doc in docs)
                {
                    #region if Retrieved Categories found
                    if (doc != null)
                    {
                        foreach (Category c in retrievedCategories.Values)
                        {

                            #region foreach Retrieved Category
                            // A category already found through an earlier document is not searched
                            // for again.
                            if (c != null && !dict.ContainsKey(c.Name))
                            {

                                FilteredElementCollector collector = new FilteredElementCollector(doc);
                                List<Element> elements = collector.WherePasses(new ElementCategoryFilter(c.Id)).ToList();
                                //Find elements for that category.

                                if (elements != null)
                                {
                                    foreach (Element element in elements)
                                    {
                                        if (element != null)
                                        {
                                            #region foreach Element

                                            bool shouldBreakOut = false;
                                            // The category filter can match elements whose own
                                            // Category differs from c. The key used below is the
                                            // element's category, not c.
                                            if (element.Category != null && element != null && IsElementOfModelCategory(element, element.Document.Settings.Categories))
                                            {
                                                if (dict.ContainsKey(element.Category.Name) == false)
                                                {
                                                    //If it should be excluded it is not added.
                                                    if (excludedCategoryIds == null || !excludedCategoryIds.Contains(element.Category.Id.IntegerValue))
                                                    {
                                                        if (CheckElementCategory != null)
                                                        {
                                                            #region Check the Element Category
                                                            CancelEventArgs args = new CancelEventArgs(false);
                                                            CheckElementCategory(element, args);
                                                            //This lets the subscriber of the event be the judge of wether to add it or not add it.
                                                            if (args.Cancel)
                                                            {
                                                                // Cancelling stops looking through c's elements in
                                                                // this document only. Other documents and categories
                                                                // are still checked.
                                                                break;
                                                            }
                                                            #endregion
                                                        }
                                                        if (CheckIfElementIsValidForCategory != null)
                                                        {
                                                            if (!CheckIfElementIsValidForCategory(element))
                                                            {
                                                                // A rejected element lets the next element of the
                                                                // same category be tried. A rejection therefore does
                                                                // not drop the category outright.
                                                                continue;
                                                            }
                                                        }
                                                        dict.Add(element.Category.Name, element.Category);
                                                        // Keyed by category id, so two categories that share
                                                        // an id but have different names throw here.
                                                        firstElementByCategoryId.Add(element.Category.Id.IntegerValue, element);
                                                    }
                                                }
                                                // Any element of a model category ends the scan of c
                                                // in this document, whether or not something was
                                                // added.
                                                shouldBreakOut = true;
                                            }

                                            if (shouldBreakOut)
                                            {
                                                break;
                                            }
                                            #endregion
                                        }
                                    }
                                }
                            }
                            #endregion

                        }
                    }
                    #endregion
                }
            }

            return dict;
        }

        public static Dictionary<string, Category> ChooseCategory(UIApplication uiApp, ref List<Element> allElements)
        {
            return ChooseCategory(uiApp.ActiveUIDocument.Document, ref allElements);
        }
        /// <summary>
        /// This function will return a dictionary of model categories that have at least one element in the document or in any of its linked documents.
        /// </summary>
        /// <param name="document">The active document or document of the element beig created.</param>
        /// <param name="allElements">Receives the first element found for each returned category.</param>
        /// <returns></returns>
        public static Dictionary<string, Category> ChooseCategory(Document document, ref List<Element> allElements)
        {
            List<Document> docs = DocumentUtils.GetAllDocuments(document);
            Dictionary<string, Category> dict = new Dictionary<string, Category>();
            Dictionary<int, object> firstElementByCategoryId = new Dictionary<int, object>();

            //Get those categories that have elements in any doc.
            foreach (Document doc in docs)
            {
                //Get all categories from the docs and treat all of them as model categories.
                #region Get Categories in docs
                if (doc != null)
                {
                    Categories cats = doc.Settings.Categories;
                    if (cats != null)
                    {
                        foreach (Category c in cats)
                        {
                            //Get those categories that have elements in any doc.
                            #region foreach Category

                            if (c != null)
                            {
                                FilteredElementCollector collector = new FilteredElementCollector(doc);
                                // Every category in every document is probed by a collector, and
                                // this cost grows with the number of categories times the number
                                // of documents.
                                List<Element> elements = collector.WherePasses(new ElementCategoryFilter(c.Id)).ToList();
                                //Find elements for that category.

                                if (elements != null)
                                {
                                    foreach (Element element in elements)
                                    {

                                        bool shouldBreakOut = false;

                                        if (element != null)
                                        {
                                            if (element.Category != null && element != null && IsElementOfModelCategory(element, element.Document.Settings.Categories))
                                            {
                                                if (dict.ContainsKey(element.Category.Name) == false)
                                                {
                                                    dict.Add(element.Category.Name, element.Category);
                                                    firstElementByCategoryId.Add(element.Category.Id.IntegerValue, element);
                                                    // allElements must already be a list, since this
                                                    // only appends to it. It receives one element per
                                                    // newly found category name.
                                                    allElements.Add(element);
                                                }
                                                shouldBreakOut = true;
                                            }

                                            if (shouldBreakOut)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }
                #endregion
            }

            return dict;
        }

        public static bool IsElementOfModelCategory(Element element, Categories categories)
        {
            if (element.Category != null)
            {
                //You can have Element belonging to Model Category that are element types. 
                //For instance some view could be categorized as a model category.
                if (element is ElementType)
                {
                    return false;
                }
                // Rests on the cached set from GetModelCategories, so the answer depends on
                // whichever document first filled that cache.
                return GetModelCategories(categories).Keys.Contains(element.Category.Id.IntegerValue);
            }
            return false;
        }

        /// <summary>
        /// Cached once for the whole process from the first Categories collection passed in. Later
        /// calls return the same dictionary even when a different document's categories are passed.
        /// </summary>
        static Dictionary<int, string> _modelCategoryIds = null;
        public static Dictionary<int, string> GetModelCategories(Categories cats)
        {
            if (_modelCategoryIds == null)
            {
                _modelCategoryIds = new Dictionary<int, string>();
                // foreach visible category
                foreach (Category c in cats)
                {
                    // A category counts as a model category when it both allows bound parameters
                    // and can take subcategories, or when its id is listed in
                    // additionalCategoryIds.
                    if ((c.AllowsBoundParameters && c.CanAddSubcategory) || additionalCategoryIds.Contains(c.Id.IntegerValue))
                    {
                        //Model Categories are both categories that allow bound parameters and are not annotations.
                        //Certain categories are model categories and we are adding them manually. They are not annotation categories like annotation symbols, views, etc. They are model categories.
                        _modelCategoryIds.Add(c.Id.IntegerValue, c.Name);
                    }
                }
            }
            return _modelCategoryIds;
        }

        public static List<Category> FilterOutCategoriesWHichDoNotAllowBounding(List<Category> categoriesList)
        {
            List<Category> r = new List<Category>();

            try
            {
                if (categoriesList != null && categoriesList.Count > 0)
                {
                    // Distinct compares by reference, so it removes only repeated instances of the
                    // same Category object. A null entry throws inside the try, and then an empty
                    // list is returned.
                    r = categoriesList.Where(c => c.AllowsBoundParameters).Distinct().ToList();
                }
            }
            catch
            {

            }

            return r;
        }

        /// <summary>
        /// Model Categories also include AdittionalCategoryIds that are defined in code as model categories. I.E. Cases when the categories do not 
        /// allow bound parameters in the API but are needed to report on. Categories like structural framing are allowed as they are a lot more of a model 
        /// category than an annotation category.
        ///  </summary>
        public static readonly int[] additionalCategoryIds = new int[] {
            /*"Category -2003200 is not allowed to add parameter bindings."*/            -2003200,        //StructuralFraming
            /*"Category -2005301 is not allowed to add parameter bindings."*/            -2005301,        //Dimensions
            /*"Category -2000340 is not allowed to add parameter bindings."*/            -2000340,        //Floors
            /*"Category -2001370 is not allowed to add parameter bindings."*/            -2001370,        //Ceilings
            /*"Category -2000051 is not allowed to add parameter bindings."*/            -2000051,        //Rooms
            /*"Category -2000560 is not allowed to add parameter bindings."*/            -2000560,        //Stairs
            /*"Category -2000160 is not allowed to add parameter bindings."*/            -2000160,        //Ramps
            /*"Category -2003600 is not allowed to add parameter bindings."*/            -2003600,        //StructuralFramingSystem
            /*"Category -2005204 is not allowed to add parameter bindings."*/            -2005204,        //IsolatedFoundations
            /*"Category -2005210 is not allowed to add parameter bindings."*/            -2005210,        //StructuralFoundations
            /*"Category -2005200 is not allowed to add parameter bindings"*/             -2005200,        //Structural Columns
            /*"Category -2003100 is not allowed to add parameter bindings."*/            -2003100,        //Structural Framing
            /*"Category -2000267 is not allowed to add parameter bindings."*/            -2000267,        //Curtain Wall Panels
            /*"Category -2008043 is not allowed to add parameter bindings."*/            -2008043,        //Analytical Member
            /*"Category -2000220 is not allowed to add parameter bindings.*/             -2000220,        //Areas
        };

        /// <summary>
        ///         #region Analytical Built in Category Ids
        /// Analytical Members include columns framing, bracing, beams.  https://forums.autodesk.com/t5/revit-api-forum/analytical-model-declared-api-getters/td-p/7360537 - contains examples of how to populate these elements.
        /// Analytical Panel https://forums.autodesk.com/t5/revit-api-forum/how-to-find-my-curtain-wall-s-analytical-panel/td-p/6311092
        /// Analytical Spaces https://forums.autodesk.com/t5/revit-api-forum/accessing-analytical-spaces-and-analytical-space-boundaries/td-p/5936605
        /// Analytical Nodes https://forums.autodesk.com/t5/revit-api-forum/analytical-nodes/m-p/4774380#M12257
        /// Analytical Link and other types of analytical link built in categories are not included: https://forums.autodesk.com/t5/revit-api-forum/how-to-get-analyticalnodestype-of-an-analyticalnode/td-p/6333974
        /// "ObjectType: AnalyticalMember \tBuiltInCategory: OST_AnalyticalMember\tName: Analytical Member",
        ///  "ObjectType: Floor \tBuiltInCategory: OST_Floors\tName: Floors",
        ///  "ObjectType: Floor \tBuiltInCategory: OST_AnalyticalElement\tName: Element",
        ///  "ObjectType: AnalyticSlabEdge \tBuiltInCategory: OST_AnalyticEdgesSlab\tName: Analytic Edges (Slab)",
        ///  "ObjectType: FamilyInstance \tBuiltInCategory: OST_AnalyticFloorOpening_IFC2x3_GUID\tName: IfcBuildingElementProxy",
        ///  "ObjectType: FamilyInstance \tBuiltInCategory: OST_AnalyticalSurface\tName: Surface",
        ///  "ObjectType: Wall \tBuiltInCategory: OST_Walls\tName: Walls",
        ///  "ObjectType: Wall \tBuiltInCategory: OST_AnalyticalElement\tName: Element",
        ///  "ObjectType: AnalyticSlabEdge \tBuiltInCategory: OST_AnalyticEdgesWall\tName: Analytic Edges (Wall)",
        ///  "ObjectType: AnalyticSlabEdge \tBuiltInCategory: OST_AnalyticFloorOpening_IFC2x3_GUID\tName: Analytic Edges (Wall)",
        ///  "ObjectType: AnalyticSlabEdge \tBuiltInCategory: OST_AnalyticFloorOpening\tName: Analytic Floor Opening",
        ///  "ObjectType: FamilyInstance \tBuiltInCategory: OST_AnalyticSpace_IFC2x3_GUID\tName: IfcSpace",
        ///  "ObjectType: FamilyInstance \tBuiltInCategory: OST_AnalyticSpace\tName: Spaces",
        ///  "ObjectType: Opening \tBuiltInCategory: OST_AnalyticSpaceDelimiter_IFC2x3_GUID\tName: IfcOpeningElement",
        ///  "ObjectType: FamilyInstance \tBuiltInCategory: OST_FabricationContainment\tName: Rebar in Paths",
        ///  "ObjectType: Harness \tBuiltInCategory: OST_Harness\tName: Harness",
        ///  "ObjectType: FamilyInstance \tBuiltInCategory: OST_AnalyticalNode\tName: Node",
        /// 
        ///  #endregion
        /// </summary>
        public static readonly int[] analyticalCategoryIds = new int[] {
            /*Analytical Element*/                                                        -2009630,        //OST_AnalyticalElement
            /*Analytic Beams*/                                                            -2009632,        //OST_AnalyticalStickElements
            /*Line-Bsed Beams*/                                                           -2009644,        //OST_AnalyticBeam
            /*Analytic Brace*/                                                            -2009631,        //OST_AnalyticBrace
            /*Analytic Column*/                                                           -2009633,        //OST_AnalyticColumn
            /*Analytic Column (Top Level Offset)*/                                        -2009635,        //OST_AnalyticElement
            /*Analytic Column (Base Level Offset)*/                                       -2009634,        //OST_AnalyticColumn
            /*Analytic Beam*/                                                             -2009636,        //OST_AnalyticFramingElements
            /*Structural Framing*/                                                        -2009637,        //OST_AnalyticBeam
            /*Analytical Nodes*/                                                          -2009635,        //OST_AnalyticElement
            /*Analytic Link*/                                                             -2009639,        //OST_AnalyticLink
            /*Fixed Analytical Link For Columns End-To-End*/                              -2009643,        //OST_AnalyticLink
            /*Fixed Analytical Links For Supports*/                                       -2009641,        //OST_AnalyticLink
            /*Flexible Analytical Link Dependents*/                                       -2009642,        //OST_AnalyticLink
            /*Radial Pin Link*/                                                           -2009640,        //OST_AnalyticLink
            /*Analytical Panel*/                                                          -2005301,        //OST_AnalyticalPanel
            /*Analytical Spaces*/                                                         -2005204,        //OST_AnalyticSpaces
            /*Analytic Floor*/                                                            -2005207,        //OST_AnalyticFloor
            /*Analytic Slab Edge*/                                                        -2005206,        //OST_AnalyticSlabEdge
            /*AnalyticalSpaceAnnotations*/                                                -2005205,        //OST_AnalyticalSpaceAnnotations
            /*Analytic Foundation Slab*/                                                  -2005210,        //OST_StructuralFoundation
            /*Analytic Grid Elements*/                                                    -2005216,        //OST_AnalyticalGridElements
            /*Analytic Structural Panel*/                                                 -2005211,        //OST_AnalyticalPanel
            /*Analytic Structural Slab*/                                                  -2005212,        //OST_StructuralFoundation
            /*AnalyticWallRelationship_Annotation*/                                       -2005215,        //OST_AnalyticWallRelationship_Annotation
            /*Orthogonal Analytical Link TO Roof For Supports*/                           -2005218,        //OST_OrthogonalAnalyticalLinkToRoofForSupports
            /*Minimum Analytic Edge (Wall)*/                                              -2005214,        //OST_AnalyticEdgesMinimum
            /*Orthogonal Analytical Link To Columns*/                                     -2005217,        //OST_OrthogonalAnalyticalLinkToColumns
            /*Minimum Analytic Edge (Slab)*/                                              -2005213,        //OST_AnalyticEdgesMinimum
            /*Structural Column*/                                                         -2005200,        //OST_StructuralColumns
            /*Structural Column (Top Level Offset)*/                                      -2005203,        //OST_StructuralColumns
            /*Structural Column (Base Level Offset)*/                                     -2005202,        //OST_StructuralColumns
            /*Structural Column*/                                                         -2005201,        //OST_StructuralColumns
        };
        #endregion
    }
}
