using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Row filters, sort strings and row moves for the DataTables that the browsers show.
    /// </summary>
    public partial class DataSetUtilities
    {
        /// <summary>
        /// A DataView row-filter clause that keeps the rows whose column equals the value, e.g.
        /// [Type Name]='Wall 1'. Texts are quoted and encoded, numbers written with '.' as the
        /// decimal mark, dates between '#'; null and DBNull give [column] IS NULL.
        /// </summary>
        public static string GetString4RowFilter(string columnName, object value)
        {
            string column = "[" + columnName.Replace("\\", "\\\\").Replace("]", "\\]") + "]";
            if (value == null || value == DBNull.Value)
                return column + " IS NULL";
            if (value is bool)
                return column + "=" + ((bool)value ? "true" : "false");
            if (value is DateTime)
                return column + "=#" + ((DateTime)value).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            if (value is string || !(value is IConvertible) || value is char || value is Enum)
                return column + "='" + SqlEncode(value.ToString()) + "'";
            return column + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Text for a quoted literal of a filter expression: each quote is doubled.
        /// </summary>
        public static string SqlEncode(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// The current rows of the table whose column equals the value.
        /// </summary>
        public static DataView GetDataView(DataTable dataTable, string columnName, object value)
        {
            return new DataView(dataTable, GetString4RowFilter(columnName, value), "", DataViewRowState.CurrentRows);
        }

        /// <summary>
        /// The first current row of the table whose column equals the value, or null when none does.
        /// </summary>
        public static DataRow GetDataRow(DataTable dataTable, string columnName, object value)
        {
            DataView dataView = GetDataView(dataTable, columnName, value);
            return dataView.Count > 0 ? dataView[0].Row : null;
        }

        /// <summary>
        /// The column's value as a bool; an empty (DBNull) cell is false.
        /// </summary>
        public static bool GetValueBool(DataRow dataRow, string columnName)
        {
            object value = dataRow[columnName];
            if (value == null || value == DBNull.Value)
                return false;
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Moves the row out of its table into the target table (same columns); dataRow becomes
        /// the row in the target.
        /// </summary>
        public static void MoveDataRow(ref DataRow dataRow, ref DataTable target)
        {
            target.ImportRow(dataRow);
            dataRow.Table.Rows.Remove(dataRow);
            dataRow = target.Rows[target.Rows.Count - 1];
        }

        /// <summary>
        /// A DataView sort string that sorts ascending by the fields in their order, e.g.
        /// [Level], [Type Name].
        /// </summary>
        public static string GetSortString4DataView(List<string> fields)
        {
            return string.Join(", ", fields.Select(f => "[" + f + "]"));
        }
    }

    /// <summary>
    /// What the browsers ask of a table's columns beyond DataColumnCollection's own members.
    /// </summary>
    public static class DataColumnCollectionExtentions
    {
        /// <summary>
        /// Whether the table has a column of the name, its case counted or not.
        /// </summary>
        public static bool Contains(this DataColumnCollection columns, string name, bool ignoreCase)
        {
            if (!ignoreCase)
                return columns.Cast<DataColumn>().Any(c => c.ColumnName == name);
            return columns.Contains(name);
        }
    }
}
