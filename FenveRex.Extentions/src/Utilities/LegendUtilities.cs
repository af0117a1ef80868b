/*
 * Supplies legend component data. GetLegenComponentViews builds a two-column table that pairs each
 * integer code with a localized label, suitable as a list of choices.
 * GetLegendComponentCategoryData reads, from the first element in a selection that points to a
 * legend component, the category id of that component and the element's legend view value.
 */
using System.Text;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AcParamUtils = NordeMex.ElementUtils.ParameterUtils;
using AcColectorUtils = NordeMex.ElementUtils.CollectorUtils;


namespace FenveRex.Extentions.Utilities
{
    public  class LegendUtilities
    {
        /// <summary>
        /// The table has seven rows, added in the order shown. Value holds the integer code and
        /// Name holds the text returned by the localization lookup for that row's key.
        /// </summary>
        public static DataTable GetLegenComponentViews()
        {
            DataTable legendComponentViewDataTable = new DataTable("LegenComponentViews");
            legendComponentViewDataTable.Columns.Add("Value", typeof(int));
            legendComponentViewDataTable.Columns.Add("Name");
            legendComponentViewDataTable.Rows.Add(-8, Tallenex.Mui.Localization.GetString("comboBoxItemLegenComponentViews_FloorPlan"));
            legendComponentViewDataTable.Rows.Add(-7, Tallenex.Mui.Localization.GetString("comboBoxItemLegenComponentViews_ElevationFront"));
            legendComponentViewDataTable.Rows.Add(-6, Tallenex.Mui.Localization.GetString("comboBoxItemLegenComponentViews_ElevationBack"));
            legendComponentViewDataTable.Rows.Add(-10, Tallenex.Mui.Localization.GetString("comboBoxItemLegenComponentViews_ElevationLeft"));
            legendComponentViewDataTable.Rows.Add(-9, Tallenex.Mui.Localization.GetString("comboBoxItemLegenComponentViews_ElevationRight"));
            legendComponentViewDataTable.Rows.Add(-5, Tallenex.Mui.Localization.GetString("comboBoxItemLegenComponentViews_Section"));
            legendComponentViewDataTable.Rows.Add(-4, Tallenex.Mui.Localization.GetString("comboBoxItemLegenComponentViews_CeilingPlan"));
            return legendComponentViewDataTable;
        }
        /// <summary>
        /// Both ref outputs are reset first, so any values the caller passed in are discarded. If
        /// no element qualifies, the caller gets CategoryIdValue -1 and ViewId -8, which is the
        /// Value of the first row in GetLegenComponentViews.
        /// </summary>
        public static void GetLegendComponentCategoryData(Autodesk.Revit.DB.Document oDocument, ElementSet esElements, ref int CategoryIdValue, ref int ViewId)
        {
            CategoryIdValue = -1;
            ViewId = -8;
            foreach (var element in esElements)
            {
                Autodesk.Revit.DB.Element oElement = element as Autodesk.Revit.DB.Element;
                if (oElement != null)
                {
                    Parameter legendParam = AcParamUtils.GetParameter(oElement, BuiltInParameter.LEGEND_COMPONENT);
                    if (legendParam != null)
                    {
                        Autodesk.Revit.DB.Element oLegend = AcColectorUtils.GetElement(oDocument, legendParam.AsElementId());
                        // The first element whose referenced component resolves to an element with
                        // a category decides both outputs. Elements after it are not examined.
                        if (oLegend != null && oLegend.Category != null)
                        {
                            CategoryIdValue = oLegend.Category.Id.IntegerValue;
                            Parameter viewIdParam = AcParamUtils.GetParameter(oElement, BuiltInParameter.LEGEND_COMPONENT_VIEW);
                            // When the view parameter is missing, ViewId keeps its default of -8
                            // while CategoryIdValue is still set.
                            if (viewIdParam != null)
                            {
                                ViewId = viewIdParam.AsInteger();
                            }
                            return;
                        }
                    }
                }
            }

        }
    }
}
