/*
 * Builds Revit element filters from category ids and narrows family symbols by hosting behaviour,
 * material type and name prefixes. Category inputs come as ints, BuiltInCategory values or
 * Category objects, and each becomes one ElementCategoryFilter, returned as a list or combined
 * into a single OR filter. The hosting-behaviour methods take category ids, gather the element
 * types in each category from the document, keep only FamilySymbols, and return the ids whose
 * hosting behaviour passes the test. No state is shared between calls.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.Utilities;

namespace NordeMex.ElementUtils
{
    public static class ElementFilterUtils
    {
        #region others
        #region HashSet
        /// <summary>
        /// Keeps every FamilySymbol id in the given categories whose hosting behaviour is anything
        /// but Wall. Element types that are not FamilySymbols are skipped. There is no try/catch
        /// here, so any exception reaches the caller.
        /// </summary>
        public static HashSet<ElementId> FilterOutByFamilyHostingBehaviour(this HashSet<ElementId> categoryHash, Document doc)
        {
            HashSet<ElementId> hostingBehaviourFilteredFamilySymbolIds = new HashSet<ElementId>();

            foreach (var item in categoryHash)
            {
                // A new collector is made for each category because filter calls narrow the
                // collector they are called on, so a reused one would stack the category filters.
                FilteredElementCollector fec = new FilteredElementCollector(doc);
                IList<Element> symbols = fec.OfCategoryId(item)
                    .WhereElementIsElementType()
                    .ToElements();

                foreach (var itemElement in symbols)
                {
                    if (itemElement is FamilySymbol)
                    {
                        FamilySymbol fs = (FamilySymbol)itemElement;
                        FamilyHostingBehavior fhb = HostUtils.GetFamilyHostingBehavior(fs);

                        if (fhb != FamilyHostingBehavior.Wall)
                            hostingBehaviourFilteredFamilySymbolIds.Add(fs.Id);
                    }
                }
            }
            return hostingBehaviourFilteredFamilySymbolIds;
        }

        #region HashSet of includeHostingBehaviour
        /// <summary>
        /// Inverse of the overload above: a symbol is kept only when its hosting behaviour is in
        /// includeHostingBehaviour. For example, passing {Wall, Floor} keeps wall-hosted and
        /// floor-hosted symbols and drops the rest.
        /// </summary>
        public static HashSet<ElementId> FilterOutByFamilyHostingBehaviour(this HashSet<ElementId> categoryHash, Document doc, List<FamilyHostingBehavior> includeHostingBehaviour)
        {
            HashSet<ElementId> hostingBehaviourFilteredFamilySymbolIds = new HashSet<ElementId>();

            try
            {

                foreach (var item in categoryHash)
                {
                    FilteredElementCollector fec = new FilteredElementCollector(doc);
                    IList<Element> symbols = fec.OfCategoryId(item)
                        .WhereElementIsElementType()
                        .ToElements();

                    foreach (var itemElement in symbols)
                    {
                        // A symbol whose check throws is skipped silently, so one bad symbol does
                        // not stop the rest. If includeHostingBehaviour is null, every Contains
                        // call throws here, and the result is empty.
                        try
                        {
                            if (itemElement is FamilySymbol)
                            {
                                FamilySymbol fs = (FamilySymbol)itemElement;
                                FamilyHostingBehavior fhb = HostUtils.GetFamilyHostingBehavior(fs);

                                if (includeHostingBehaviour.Contains(fhb))
                                    hostingBehaviourFilteredFamilySymbolIds.Add(fs.Id);
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception e) { NordeMex.DebugUtilities.DebugUtils.WriteLine("   FilterOutByFamilyHostingBehaviour(HashSet<ElementId> categoryHash, Document doc, List<FamilyHostingBehavior> excludeHostingBehaviour)  ", e); }

            // If the outer catch fired, this returns only the ids gathered before the failure.
            return hostingBehaviourFilteredFamilySymbolIds;
        }

        #endregion // HashSet of includeHostingBehaviour
        #endregion // HashSet




        /// <summary>
        /// materialType : 材料類型
        /// 只保留家族材料類型符合的族群項
        /// </summary>
        /// <param name="familySymbols"></param>
        /// <param name="familyNamePartList"></param>
        /// <param name="familySymbolPartList"></param>
        /// <param name="materialType"></param>
        /// <returns></returns>
        public static List<FamilySymbol> FilterOutFamilySymbols(List<FamilySymbol> familySymbols, List<string> familyNamePartList, List<string> familySymbolPartList, Autodesk.Revit.DB.Structure.StructuralMaterialType materialType)
        {
            // Filtering runs in order: drop symbols with no Family, then match material type, then
            // family-name prefix, then type-name prefix. Note that RemoveAll changes the caller's
            // familySymbols list in place.
            List<FamilySymbol> filteredSymbols = new List<FamilySymbol>();

            try
            {
                if (CollectionUtils.IsNullOrEmpty<FamilySymbol>(familySymbols) == false)
                {
                    // 移除家族為空的族群項
                    familySymbols.RemoveAll(x => x.Family == null);

                    if (CollectionUtils.IsNullOrEmpty<FamilySymbol>(familySymbols) == false)
                    {
                        // 保留指定材料類型的族群項
                        filteredSymbols = familySymbols.FindAll(x => x.Family.StructuralMaterialType == materialType);

                        // An empty or null prefix list skips its stage, so nothing is filtered out
                        // by that stage. For example, familyNamePartList ["RC"] keeps a symbol of
                        // family "RC-Beam" and drops one of family "Steel". StartsWith is
                        // case-sensitive.
                        if (CollectionUtils.IsNullOrEmpty<FamilySymbol>(filteredSymbols) == false &&
                            CollectionUtils.IsNullOrEmpty<string>(familyNamePartList) == false)
                        {
                            // 保留家族名稱以指定字串開頭的族群項
                            filteredSymbols = filteredSymbols.FindAll(x => familyNamePartList.Any(f => x.Family.Name.StartsWith(f)));
                        }

                        if (CollectionUtils.IsNullOrEmpty<FamilySymbol>(filteredSymbols) == false &&
                            CollectionUtils.IsNullOrEmpty<string>(familySymbolPartList) == false)
                        {
                            // 保留類型名稱以指定字串開頭的族群項
                            filteredSymbols = filteredSymbols.FindAll(x => familySymbolPartList.Any(f => x.Name.StartsWith(f)));
                        }
                    }
                }
            }
            catch { }

            // On an exception, this holds the result of the last stage that finished, which may be
            // empty.
            return filteredSymbols;
        }
        #endregion // others


        #region element category filter section

        /// <summary>
        /// Each int is cast straight to BuiltInCategory without validation. The filters are
        /// returned separately, one per id, not combined.
        /// </summary>
        public static List<ElementFilter> GetCategoryFilter(ICollection<int> categorysIdInt)
        {
            List<ElementFilter> filters = new List<ElementFilter>();

            foreach (var item in categorysIdInt)
            {
                filters.Add(new ElementCategoryFilter((BuiltInCategory)item));
            }

            return filters;
        }

        public static List<ElementFilter> GetCategoryFilter(ICollection<Category> categorys)
        {
            List<ElementFilter> filters = new List<ElementFilter>();

            foreach (var item in categorys)
            {
                // Null categories are skipped, so the list can be shorter than the input.
                if (item != null)
                {
                    filters.Add(new ElementCategoryFilter(item.Id));
                }
            }

            return filters;
        }

        #region 多個範圍選取 add filter
        /// <summary>
        /// 多個範圍選取 add filter
        /// </summary>
        /// <param name="categoryIds"></param>
        /// <returns></returns>
        public static List<ElementFilter> GetCategoriesFilters(BuiltInCategory[] categoryIds)
        {
            List<ElementFilter> filters = new List<ElementFilter>();

            foreach (var item in categoryIds)
            {
                // One filter per array entry; duplicate entries give duplicate filters.
                filters.Add(new ElementCategoryFilter(item));
            }

            return filters;
        }


        /// <summary>
        /// 多個範圍選取 add filter
        /// </summary>
        /// <param name="categoryIds"></param>
        /// <returns></returns>
        public static ElementFilter GetCategoriesFilter(ICollection<int> categoryIds)
        {
            // The LogicalOrFilter passes an element that is in any of the listed categories.
            List<ElementFilter> filters = GetCategoriesFilters(categoryIds);

            return new LogicalOrFilter(filters);
        }
        #endregion // 多個範圍選取 add filter

        /// <summary>
        /// 多個範圍選取 add filter
        /// </summary>
        /// <param name="categoryIds"></param>
        /// <returns></returns>
        public static List<ElementFilter> GetCategoriesFilters(ICollection<int> categoryIds)
        {
            // Does the same as GetCategoryFilter(ICollection<int>): one filter per id, in the
            // collection's enumeration order.
            List<ElementFilter> filters = new List<ElementFilter>();

            foreach (var item in categoryIds)
            {
                filters.Add(new ElementCategoryFilter((BuiltInCategory)item));
            }

            return filters;
        }

        #endregion // element category filter section
    }
}
