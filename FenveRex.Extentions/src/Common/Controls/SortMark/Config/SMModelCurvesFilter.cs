/*
 * Selection filter that admits model curves in the lines category, set by the base constructor,
 * unless the sort-mark configuration already holds a data item for them. AllowElement rejects null
 * input, anything that is not a ModelCurve and element types. It then compares the element's
 * category id with each allowed category and asks the configuration for an existing item. An
 * exception from that lookup is swallowed, so the curve is then allowed.
 */
using ElementCategoryFilter = NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.SortMark.Config
{
    public class SMModelCurvesFilter : ElementCategoryFilter
    {
        private SMConfig _smConfig;

        public SMModelCurvesFilter(SMConfig smConfig) : base(new[] { BuiltInCategory.OST_Lines })
        {
            _smConfig = smConfig;
        }

        public override bool AllowElement(Element element)
        {
            if (element != null)
            {
                if (!(element is ModelCurve))
                    return false;

                ElementType elementType = element as ElementType;
                if (elementType != null)
                    return false;

                if (element.Category != null)
                {
                    BuiltInCategory[] builtInCategoryArray = this._allowedCategories;
                    for (int index = 0; index < builtInCategoryArray.Length; ++index)
                    {
                        BuiltInCategory builtInCategory = builtInCategoryArray[index];
                        // The enum's integer value is compared with the category's element id, so
                        // a match needs the element's category to be the built-in one itself.
                        if ((int)builtInCategory == element.Category.Id.IntegerValue)
                        {
                            if (!this._checkIfElementIsInstance)
                            {
                                try
                                {
                                    if (_smConfig != null)
                                    {
                                        // A non-null item means this curve is already recorded in
                                        // the configuration, so it is refused; null, or a null
                                        // configuration, lets it through.
                                        SortCurvesData curveData = _smConfig.GetPickSortCurvesDataItem(element);
                                        if (curveData != null)
                                            return false;
                                    }
                                }
                                catch
                                {
                                }

                                return true;
                            }
                            else if (this._checkIfElementIsInstance && element is FamilyInstance)
                                return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
