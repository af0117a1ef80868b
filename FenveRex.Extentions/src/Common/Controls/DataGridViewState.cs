/*
 * Saves a grid's view and puts it back on the same grid or a refilled one. The constructor reads
 * everything at once into read-only fields and never touches the grid again. RestoreState applies
 * the columns first, then the sort, then the current cell, the selection and the scroll position,
 * because those last three depend on which rows and visible columns exist after sorting. One state
 * object can be restored any number of times.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// What the user made of a grid's view: the columns' order, widths and visibility, the sorted
    /// column, the current and selected cells and the first row shown. Taken before the browser
    /// refills its grid and put back on the refilled grid afterwards; columns are found again by
    /// name, rows by index, and what no longer exists is left out.
    /// </summary>
    public class DataGridViewState
    {
        /// <summary>
        /// The layout of one column as it was taken, stored in _columns under the column's name.
        /// </summary>
        private class ColumnState
        {
            public int DisplayIndex;
            public int Width;
            public bool Visible;
        }

        private readonly Dictionary<string, ColumnState> _columns = new Dictionary<string, ColumnState>();
        /// <summary>
        /// Each selected cell as a pair of row index and column name, so the cell is found again
        /// even if its column has moved or been re-created.
        /// </summary>
        private readonly List<KeyValuePair<int, string>> _selectedCells = new List<KeyValuePair<int, string>>();
        private readonly string _sortedColumn;
        private readonly ListSortDirection _sortDirection;
        /// <summary>
        /// -1 means there was no current cell; _currentColumn is then null.
        /// </summary>
        private readonly int _currentRow = -1;
        private readonly string _currentColumn;
        /// <summary>
        /// Taken from FirstDisplayedScrollingRowIndex, which is -1 when the grid shows no rows.
        /// </summary>
        private readonly int _firstDisplayedRow = -1;

        public DataGridViewState(DataGridView dataGridView)
        {
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // If two columns share a name, the later one's entry overwrites the earlier one's.
                _columns[column.Name] = new ColumnState { DisplayIndex = column.DisplayIndex, Width = column.Width, Visible = column.Visible };
            }
            if (dataGridView.SortedColumn != null)
            {
                _sortedColumn = dataGridView.SortedColumn.Name;
                // Any order other than Descending is kept as Ascending.
                _sortDirection = dataGridView.SortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }
            if (dataGridView.CurrentCell != null)
            {
                _currentRow = dataGridView.CurrentCell.RowIndex;
                _currentColumn = dataGridView.Columns[dataGridView.CurrentCell.ColumnIndex].Name;
            }
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                _selectedCells.Add(new KeyValuePair<int, string>(cell.RowIndex, dataGridView.Columns[cell.ColumnIndex].Name));
            }
            _firstDisplayedRow = dataGridView.FirstDisplayedScrollingRowIndex;
        }

        public void RestoreState(DataGridView dataGridView)
        {
            // Columns are placed in ascending saved DisplayIndex so each assignment shifts only
            // columns placed later. For example, saved A=2, B=0, C=1 sets B to 0, then C to 1,
            // then A to 2, giving B, C, A.
            foreach (var pair in _columns.OrderBy(p => p.Value.DisplayIndex))
            {
                DataGridViewColumn column = dataGridView.Columns[pair.Key];
                if (column == null)
                    continue;
                column.Width = pair.Value.Width;
                column.Visible = pair.Value.Visible;
                // A saved index at or beyond the refilled grid's column count is not applied, and
                // that column stays where it is.
                if (pair.Value.DisplayIndex < dataGridView.Columns.Count)
                    column.DisplayIndex = pair.Value.DisplayIndex;
            }
            DataGridViewColumn sorted = _sortedColumn == null ? null : dataGridView.Columns[_sortedColumn];
            // The sort is applied only to a data-bound grid and only to a sortable column.
            if (sorted != null && sorted.SortMode != DataGridViewColumnSortMode.NotSortable && dataGridView.DataSource != null)
                dataGridView.Sort(sorted, _sortDirection);

            // Rows are matched by index alone, so every restored row index must be below the new
            // row count.
            int rows = dataGridView.Rows.Count;
            // The current cell is set only in a column that still exists and is visible, because a
            // hidden column's cell cannot become current.
            if (_currentRow >= 0 && _currentRow < rows && _currentColumn != null && dataGridView.Columns[_currentColumn] != null
                && dataGridView.Columns[_currentColumn].Visible)
            {
                dataGridView.CurrentCell = dataGridView.Rows[_currentRow].Cells[_currentColumn];
            }
            // Clearing first drops any selection made by setting CurrentCell, so only the saved
            // cells end up selected.
            dataGridView.ClearSelection();
            foreach (var cell in _selectedCells)
            {
                if (cell.Key >= 0 && cell.Key < rows && dataGridView.Columns[cell.Value] != null)
                    dataGridView.Rows[cell.Key].Cells[cell.Value].Selected = true;
            }
            if (_firstDisplayedRow >= 0 && _firstDisplayedRow < rows)
                dataGridView.FirstDisplayedScrollingRowIndex = _firstDisplayedRow;
        }
    }
}
