/*
 * Gathers per-category rules that decide which family symbols are allowed, along with a list of
 * insert rule types. Each item combines an optional whitelist of part types with a predicate
 * filter. The whitelist is applied only to symbols of the item's own category, and the filter
 * defaults to accepting everything. Both lists are created on the first add.
 */
using Autodesk.Revit.DB;
using FenveRex.Extentions.InsertElements.InsertElements;
using System;
using System.Collections.Generic;
using System.Linq;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.StorageClasses
{
    public class FamilySymbolsData
    {
        public List<FamilySymbolsDataItem> Items;
        public List<ElementInserRulesType> RuleTypes;

        /// <summary>
        /// Duplicate rule types are not checked for, so the same one can be added more than once.
        /// </summary>
        public void AddRuleType(ElementInserRulesType ruleType)
        {
            try
            {
                if (this.RuleTypes == null)
                {
                    this.RuleTypes = new List<ElementInserRulesType>();
                }
                this.RuleTypes.Add(ruleType);

            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);

            }
        }

        /// <summary>
        /// Passing no filter keeps the constructor's accept-all predicate, and passing one replaces
        /// it.
        /// </summary>
        public void AddItem(BuiltInCategory category,
            System.Predicate<FamilySymbol> allowFamilySymbolFilter = null)
        {
            try
            {
                if (Items == null)
                {
                    this.Items = new List<FamilySymbolsDataItem>();
                }
                if (allowFamilySymbolFilter == null)
                {
                    this.Items.Add(new FamilySymbolsDataItem()
                    {
                        Category = category
                    });
                }
                else
                {
                    this.Items.Add(new FamilySymbolsDataItem()
                    {
                        Category = category,
                        AllowFamilySymbolFilter = allowFamilySymbolFilter
                    });
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" AddItem()  ", ex);
            }
        }
    }

    public class FamilySymbolsDataItem
    {
        public BuiltInCategory Category;
        public List<PartType> PartTypes;
        public System.Predicate<FamilySymbol> AllowFamilySymbolFilter;

        /// <summary>
        /// A symbol of this item's category whose part type is not in a non-empty PartTypes is
        /// rejected. Every other symbol is decided by the filter. Any exception, such as one from a
        /// filter field set to null, returns true, so a failing check admits the symbol.
        /// </summary>
        public bool AllowFamilySymbol(FamilySymbol fs)
        {
            try
            {
                if (PartTypes != null && PartTypes.Count > 0 && fs != null && fs.Category != null && fs.Category.Id.IntegerValue == (int)this.Category)
                {
                    if (!PartTypes.Any(x => x == PartTypeUtils.GetPartType(fs))) return false;
                }
                return AllowFamilySymbolFilter(fs);
            }
            catch
            { }
            return true;
        }

        /// <summary>
        /// PartTypes starts empty, so there is no part-type restriction until a caller fills it.
        /// </summary>
        public FamilySymbolsDataItem()
        {
            this.PartTypes = new List<PartType>();

            AllowFamilySymbolFilter = (x) =>
            {
                return true;
            };
        }

    }
}
