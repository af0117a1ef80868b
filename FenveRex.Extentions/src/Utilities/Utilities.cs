using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.EventHandlers;

namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Small helpers for texts shown to the user.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The name of a built-in category as the document shows it; the category's enum name when
        /// the document does not have it.
        /// </summary>
        public static string GetLabelFor(Document doc, BuiltInCategory category)
        {
            Category cat = doc != null ? doc.Settings.Categories.get_Item(category) : null;
            return cat != null ? cat.Name : category.ToString();
        }

        /// <summary>
        /// The grid rows of the browser filtered to the tree node picked (its path of group values);
        /// with clearSelect the sort is cleared too.
        /// </summary>
        public static void SetRowFilter(ElementBrowserModify2 elementBrowser, TreeNode node, bool clearSelect)
        {
            new SortFilterController2("SFS").SetRowFilter(elementBrowser.bidBrowser, node, clearSelect);
        }

        /// <summary>
        /// The source rows copied into the temporary table ordered by the sort fields, numbers as
        /// numbers (2 before 10) and other values as text; each new row is mapped to its source row.
        /// </summary>
        public static void SortDataNumeric(ElementBrowserModify2 elementBrowser, BidBrowserSortDataEventArgs e)
        {
            Comparer<object> numericFirst = Comparer<object>.Create((a, b) => a is double x && b is double y
                ? x.CompareTo(y) : string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.CurrentCulture));
            IEnumerable<DataRow> rows = e.Source.Rows.Cast<DataRow>();
            IOrderedEnumerable<DataRow> sorted = null;
            foreach (string field in e.Fields.Where(f => e.Source.Columns.Contains(f)))
            {
                Func<DataRow, object> key = r => double.TryParse(Convert.ToString(r[field]), out double d) ? (object)d : Convert.ToString(r[field]);
                sorted = sorted == null ? rows.OrderBy(key, numericFirst) : sorted.ThenBy(key, numericFirst);
            }
            foreach (DataRow row in sorted ?? rows)
            {
                DataRow newRow = e.Temporary.NewRow();
                newRow.ItemArray = row.ItemArray;
                e.Temporary.Rows.Add(newRow);
                e.NewOldRows[newRow] = row;
            }
        }
    }
}
