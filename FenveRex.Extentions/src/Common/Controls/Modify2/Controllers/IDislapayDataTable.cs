/*
 * The contract for turning a DataTable into a grouped copy and showing it in a grid.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    public interface IDislapayDataTable
    {
        /// <summary>
        /// Display DataTable with grouping from DT-initial
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="groupFields"></param>
        /// <param name="visibleColumns"></param>
        /// <returns></returns>
        DataTable GetTmpTable(
            DataTable dataTable,
            List<string> groupFields,
            List<string> visibleColumns);

        /// <summary>
        /// Shows table t in dataGridView. It receives the grouping fields, the source table, the
        /// parameter data, a DataSourceChanged handler to attach and saved column widths keyed by
        /// column name, and a flag that says whether data must be refreshed.
        /// </summary>
        void ShowTmpTable(
            DataTable t,
            bool RefreshDataNeeded,
            DataGridView dataGridView,
            List<string> _groupFields,
            DataTable _dataTable,
            ParameterDataManager ParameterData,
            System.EventHandler DataSourceChanged,
            Dictionary<string, int> _columnsWidths);
    }
}
