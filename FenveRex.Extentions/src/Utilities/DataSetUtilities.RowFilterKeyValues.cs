using System;
using System.Collections.Generic;
using System.Linq;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify3.Classes;
using NordeMex.ElementExtentions.StorageClasses;

namespace FenveRex.Extentions.Utilities
{
    public partial class DataSetUtilities
    {
        /// <summary>
        /// The tree path of a selected node as the browsers keep it in RowFilter. The tags come
        /// deepest level first, as SetRowFilter collects them; the list runs from the first level
        /// below the root down, each as the field name and the text of its value (empty for no
        /// value), which CheckRowFilter compares with the row's cell text and ExpandNodes with the
        /// node texts.
        /// </summary>
        public static List<KeyValue> GetKeyValueList4RowFilter(List<BidBrowserTreeViewTag> tags)
        {
            return tags.AsEnumerable().Reverse().Select(t => new KeyValue(t.FieldName, GetValueText(t.FieldValue))).ToList();
        }

        public static List<KeyValue> GetKeyValueList4RowFilter(List<TreeViewTag> tags)
        {
            return tags.AsEnumerable().Reverse().Select(t => new KeyValue(t.FieldName, GetValueText(t.FieldValue))).ToList();
        }

        private static string GetValueText(object value)
        {
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }
    }
}
