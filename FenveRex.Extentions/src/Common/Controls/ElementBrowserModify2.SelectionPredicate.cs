using System.Data;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2
    {
        /// <summary>
        /// Whether a row of the grid's table shows the element: the rows that were shown before a
        /// configuration change are filtered back in by it.
        /// </summary>
        protected bool CurrentBidBrowserSelectionPredicate(ElementInfoCS element, DataRow row, DataTable table)
        {
            return table.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid)
                && element != null && element.Equals(row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS);
        }
    }
}
