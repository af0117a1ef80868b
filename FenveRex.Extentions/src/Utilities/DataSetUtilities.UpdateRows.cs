using System;
using System.Data;

namespace FenveRex.Extentions.Utilities
{
    public partial class DataSetUtilities
    {
        /// <summary>
        /// Copies sourceColumn of each source row into targetColumn of the target rows with the same
        /// key; doubles are rounded to decimals places when decimals is not negative. Source rows
        /// with no value leave the target as it is.
        /// </summary>
        public static void UpdateAllDoubleRows(ref DataTable source, ref DataTable target, string keyColumn, string sourceColumn, string targetColumn, int decimals)
        {
            foreach (DataRow row in source.Rows)
            {
                object value = row[sourceColumn];
                if (value is DBNull || row[keyColumn] is DBNull)
                {
                    continue;
                }
                if (value is double && decimals >= 0)
                {
                    value = Math.Round((double)value, decimals);
                }
                foreach (DataRow targetRow in target.Select(keyColumn + "=" + row[keyColumn]))
                {
                    targetRow[targetColumn] = value;
                }
            }
        }
    }
}
