using System.Collections.Generic;
using System.Data;
using System.Linq;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// What a browser asks of its controller: the fields it may group by (the filter) and those the
    /// user chose (the selected filter), in order.
    /// </summary>
    public abstract class BidBrowserControler
    {
        public abstract void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected);

        /// <summary>
        /// The chosen grouping fields, in order, and the sort expression over them ("" when none is
        /// chosen). The fields name the table's columns; a field the table lacks makes the sort fail
        /// where it is applied.
        /// </summary>
        public string[] GetFilterSelectedFields(out string orderBy, DataTable dataTable)
        {
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            GetFilter(out filter, out filterSelected);
            List<string> fields = filterSelected == null || filterSelected.Fields == null ? new List<string>() : filterSelected.Fields;
            orderBy = DataSetUtilities.GetSortString4DataView(fields);
            return fields.ToArray();
        }

        /// <summary>
        /// The chosen grouping fields that are no longer among the browser's selected parameters.
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<string> selectedParameters)
        {
            string orderBy;
            return GetFilterSelectedFields(out orderBy, null).Where(field => !selectedParameters.Contains(field)).ToList();
        }
    }
}
