using System.Collections.Generic;
using System.Data;
using System.Linq;
using FenveRex.Extentions.Common.Controls;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;

namespace FenveRex.Extentions.BID.Forms
{
    /// <summary>
    /// The parameter chooser of the quantity analysis (ElementBrowserAQ1): SelectElementsForm whose
    /// chosen parameters carry a Total flag (summed over each group, or shown as the group's common
    /// value), read from and written to each ParameterInfo's "Total" key.
    /// </summary>
    public class SelectElementsForm4Agregation : SelectElementsForm
    {
        public SelectElementsForm4Agregation(Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters,
            List<ParameterInfo> selectedParameters, ref DataTable allElementsTable)
            : base(allParameters, commonParameters, selectedParameters)
        {
            DataTable selected = dgSelected.DataSource as DataTable;
            if (selected != null && !selected.Columns.Contains("Total"))
            {
                selected.Columns.Add("Total", typeof(bool));
                foreach (DataRow row in selected.Rows)
                {
                    ParameterInfo parameter = row["ParameterInfo"] as ParameterInfo;
                    KeyValue total = parameter?.KeyValueList?.FirstOrDefault(kv => kv.Key == "Total");
                    row["Total"] = total != null && total.Value == true.ToString();
                }
            }
        }
    }
}
