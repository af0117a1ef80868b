using System.Data;
using System.Linq;

namespace FenveRex.Extentions.BIDGUI.Utils
{
    /// <summary>
    /// Contains with the case of the name respected or not (DataColumnCollection.Contains ignores it).
    /// </summary>
    public static class DataColumnCollectionExtentions
    {
        public static bool Contains(this DataColumnCollection columns, string name, bool caseSensitive)
        {
            if (!caseSensitive)
                return columns.Contains(name);
            return columns.Cast<DataColumn>().Any(column => column.ColumnName == name);
        }
    }
}
