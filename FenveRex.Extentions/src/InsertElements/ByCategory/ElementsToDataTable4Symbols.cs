using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.Common.Controls;

namespace FenveRex.Extentions.InsertElements.ByCategory
{
    /// <summary>
    /// Builds the insertion browser's table of family types, as the element browser builds its
    /// tables, with the columns of the type's rule and hosting kind (FamilySymbolController) that
    /// the browser fills in (SetRowData).
    /// </summary>
    public class ElementsToDataTable4Symbols : ElementsToDataTable
    {
        public ElementsToDataTable4Symbols(bool showProgressBar) : base(showProgressBar)
        {
        }

        public override DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns,
             ref Dictionary<string, ParameterInfo> allParameters,
             ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool temp, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            DataTable table = base.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, addBidGouping, temp, ref groupingFields);
            if (table != null)
                foreach (string column in new[] { FamilySymbolController.InsertRule_ParameterName, FamilySymbolController.HostType_ParameterName })
                    if (!table.Columns.Contains(column))
                        table.Columns.Add(column, typeof(string));
            return table;
        }
    }
}
