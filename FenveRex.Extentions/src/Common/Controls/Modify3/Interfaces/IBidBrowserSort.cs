/*
 * The contract for browser state: an ordered list of sort field names and two lists of KeyValue
 * row filters.
 */
using System.Collections.Generic;
using NordeMex.ElementExtentions.StorageClasses;

namespace FenveRex.Extentions.Common.Controls.Modify3.Interfaces
{
    public interface IBidBrowserSort
    {
        List<string> Sort { get; set; }

        List<KeyValue> RowFilter { get; set; }

        List<KeyValue> RowFilterGrid { get; set; }
    }
}
