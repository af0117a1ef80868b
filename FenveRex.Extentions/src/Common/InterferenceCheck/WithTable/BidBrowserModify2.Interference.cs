using System.Collections.Generic;
using System.Data;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The interference table mode's look-ups in the browser's relations (ElementRelations: ElementID meets
    /// JoinsToElementID): the grid rows of the elements that an element meets, and of those that meet it.
    /// </summary>
    public partial class BidBrowserModify2
    {
        public List<DataRow> GetRelatedRowsInterference(string elementUid, ref DataTable table)
        {
            return GetRelatedRows(table, GlobalConstantsBid.ColumnName_ElementID, GlobalConstantsBid.ColumnName_JoinsToElementID, elementUid);
        }

        public List<DataRow> GetRelatedRowsInterferenceReverse(string elementUid, ref DataTable table)
        {
            return GetRelatedRows(table, GlobalConstantsBid.ColumnName_JoinsToElementID, GlobalConstantsBid.ColumnName_ElementID, elementUid);
        }

        private List<DataRow> GetRelatedRows(DataTable table, string fromColumn, string toColumn, string elementUid)
        {
            var rows = new List<DataRow>();
            string filterUid = (elementUid ?? string.Empty).Replace("'", "''");
            foreach (DataRow relation in ElementRelations.Select("[" + fromColumn + "] = '" + filterUid + "'"))
            {
                DataRow row = GetDataRowUniqueID(table, relation[toColumn].ToString());
                if (row != null && !rows.Contains(row))
                    rows.Add(row);
            }
            return rows;
        }
    }
}
