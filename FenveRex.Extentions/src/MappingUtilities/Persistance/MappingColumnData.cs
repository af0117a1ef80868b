/*
 * Pairs an extra data column with the mapping records listed under it; MappingManager passes a
 * list of these to the mapping dialog.
 */
using System.Collections.Generic;
using System.Data;

namespace FenveRex.Extentions.MappingUtilities.Persistance
{
    public class MappingColumnData
    {
        public DataColumn AdditionalColumn { get; set; }
        public List<MappingElementInfo> ElementsForColumn { get; set; }
        public MappingColumnData(DataColumn additionalColumn, List<MappingElementInfo> elementsForColumn)
        {
            this.AdditionalColumn = additionalColumn;
            this.ElementsForColumn = elementsForColumn;
        }
    }
}
