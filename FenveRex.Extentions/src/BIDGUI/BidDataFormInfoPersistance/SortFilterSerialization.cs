using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using System;
using System.Collections.Generic;
namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
    /// <summary>
    /// Encapsulates Sorting and Filtering properties Used in Serialization/Deserialization.
    /// RowFilter and Sort type configuration properties
    /// Also called
    /// Bid Sorting Filter Data Set
    /// 
    /// </summary>
    public class SortFilterSerialization
    {
        /// <summary>
        /// Ordered list of column names. Names separated by commas
        /// Determines the sorting for a ubidata sorting filtering process
        /// </summary>
        public List<string> Sort;

        /// <summary>
        /// The key value list specifies the ubidata control filtering combobox filtering
        /// strings. Will slect only those rows and columns specified. If null then there
        /// is no selection performed unless the select relevent option is checked. But
        /// in either case there may be filtering specified.
        /// </summary>
        public List<KeyValue> RowFilter;

        /// <summary>
        /// Key value pairs of Grid names and a list of column widths in the order that they appear in the grid
        /// </summary>
        public List<KeyValue> RowFilterGrid;

        public SortFilterSerialization() { }

        /// <summary>
        /// The FilterAndSort object encapsulates Sort and RowFilter properties.(or should)
        /// Check Element using properties of it's own object
        /// 
        /// 2017-11-01 Fix null Element exception 
        ///   when there are no elements in the Revit File.
        /// </summary>
        /// <returns></returns>
        public bool CheckElement(ElementInfoCS elementInfoA)
        {
            KeyValue keyValue;
            try
            {
                // Every key must match exactly, so an empty RowFilter matches any element. A null
                // RowFilter throws and is caught, giving false.
                foreach (var item in RowFilter)
                {
                    keyValue = item;
                    // The element's value for the key is compared by exact, case-sensitive string
                    // equality against the stored value.
                    string value = ElementInfoCS.GetValueString(elementInfoA, keyValue.Key, null);
                    if (value != keyValue.Value)
                    {
                        // One of the conditions does not match.
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Probably null element
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            // Reached only after an exception, for example a null element or a null RowFilter, so
            // failure counts as no match.
            return false;
        }
    }
}
