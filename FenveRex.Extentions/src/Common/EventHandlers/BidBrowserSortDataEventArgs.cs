using System;
using System.Collections.Generic;
using System.Data;

namespace FenveRex.Extentions.Common.EventHandlers
{
    /// <summary>
    /// A browser's request to sort its rows by the subscriber's own order: the subscriber adds the
    /// rows of Source to Temporary in its order, by the Fields given, and maps each new row to its
    /// row of Source in NewOldRows; the browser then shows Temporary.
    /// </summary>
    public class BidBrowserSortDataEventArgs : EventArgs
    {
        public BidBrowserSortDataEventArgs(DataTable source, DataTable temporary, List<string> fields, Dictionary<DataRow, DataRow> newOldRows)
        {
            Source = source;
            Temporary = temporary;
            Fields = fields;
            NewOldRows = newOldRows;
        }

        public DataTable Source { get; private set; }
        public DataTable Temporary { get; private set; }
        public List<string> Fields { get; private set; }
        public Dictionary<DataRow, DataRow> NewOldRows { get; private set; }
    }
}
