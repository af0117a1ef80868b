/*
 * Static helpers for WinForms DataGridView and DataTable work: sizing columns from measured text,
 * checking and collecting the selected cells, rows and columns, moving the current cell, handlers
 * for combo box cells, and reading typed values from grid rows and data rows. SetAutoColumnWidths
 * relies on GetColumnWidthsForDataGridView for its measurements, and GetSelectedColumnsNames
 * relies on GetSelectedColumns. Many methods catch every exception and then return a fallback such
 * as null, an empty list, "" or default(T), sometimes logging through DebugUtils.WriteLine first.
 * The one instance member, DataGridView_SetCurrentCell, reads the KeyFieldName field, so that
 * field has to be set on the same instance whose method is attached to a grid's KeyPress event.
 */
using NordeMex.DebugUtilities;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace NordeMex.Utilities
{
    /// <summary>
    /// Apart from KeyFieldName and the key-press handler that reads it, every member is static, so
    /// an instance is needed only for the type-to-jump search.
    /// </summary>
    public class DgvUtils
    {
        /// <summary>
        /// Name of the column that DataGridView_SetCurrentCell searches; it must be set before that
        /// handler runs.
        /// </summary>
        public string KeyFieldName;
        /// <summary>
        /// 自适应各列宽度
        /// </summary>
        public static void SetAutoColumnWidths(DataGridView dataGridView, List<string> excludingColumnNames = null)
        {
            // An exception in the middle of the loop, such as an unknown column key, ends the loop
            // and is swallowed, so columns resized before the failure keep their new width.
            try
            {
                if (dataGridView != null)
                {
                    // A null result, from a grid with no rows or from a failed measurement, fails
                    // the check below and leaves every width as it was.
                    Dictionary<string, double> widths = GetColumnWidthsForDataGridView(dataGridView, excludingColumnNames);
                    if (widths != null && widths.Count > 0)
                    {
                        foreach (KeyValuePair<string, double> width in widths)
                        {
                            if (width.Key != null)
                            {
                                // Only columns measured wider than 99 pixels are resized, with 25
                                // pixels of padding; for example 140.3 becomes 165. Narrower
                                // columns keep their width.
                                if(width.Value>99D)
                                    dataGridView.Columns[width.Key].Width = (int)width.Value + 25;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every column gets the same width, hidden or not; the inner try skips a column whose
        /// Width setter throws, so the remaining columns are still set.
        /// </summary>
        public static void SetColumnWidths(DataGridView dataGridView, int width)
        {
            try
            {
                if (dataGridView != null)
                {
                    foreach (DataGridViewColumn dataGridViewColumn in dataGridView.Columns)
                    {
                        try
                        {
                            dataGridViewColumn.Width = width;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null, not an empty map, when the grid has no rows or columns or when measuring
        /// fails. Excluded and hidden columns are left out.
        /// </summary>
        public static Dictionary<string, double> GetColumnWidthsForDataGridView(DataGridView dataGridView, List<string> excludingColumnNames = null)
        {
            // Entries are added in column order; each one starts at the header's measured width
            // and grows to the widest cell text found in that column.
            Dictionary<string, double> columnWidths = new Dictionary<string, double>();
            // A grid that has column headers but no rows returns null, so its header widths are
            // never measured.
            if (dataGridView != null && dataGridView.Rows.Count > 0 && dataGridView.Columns.Count > 0)
            {
                try
                {
                    // This Graphics object is never disposed.
                    Graphics g = dataGridView.CreateGraphics();
                    foreach (DataGridViewColumn column in dataGridView.Columns)
                    {
                        // Exclusion compares against the column Name, exactly and
                        // case-sensitively, not against the HeaderText.
                        if (excludingColumnNames != null && excludingColumnNames.Count > 0)
                        {
                            if (excludingColumnNames.Any(exC => exC == column.Name))
                                continue;
                        }
                        if (column.Visible == true)
                        {
                            // Text is measured with the grid's own Font, not with any font set on
                            // a column or cell style.
                            SizeF measureSizeHeader =
                                new SizeF(g.MeasureString(column.HeaderText, dataGridView.Font));

                            double maxWidthCell = Convert.ToDouble(measureSizeHeader.Width);
                            // Add throws if the name is already a key, and the catch then returns
                            // null for the whole grid rather than a partial map.
                            columnWidths.Add(column.Name, maxWidthCell);

                            // Every row is measured, hidden rows included, and each cell is found
                            // by the column's name.
                            foreach (DataGridViewRow row in dataGridView.Rows)
                            {
                                // Null and DBNull cell values are skipped.
                                if (row.Cells[column.Name].Value != null && row.Cells[column.Name].Value != DBNull.Value)
                                {
                                    // The measured text is the raw value's ToString, not the
                                    // formatted display text of the cell.
                                    Double currentCell = Convert.ToDouble(g.MeasureString(row.Cells[column.Name].Value.ToString(),
                                        dataGridView.Font).Width);
                                    if (maxWidthCell < currentCell)
                                    {
                                        maxWidthCell = currentCell;
                                        columnWidths[column.Name] = maxWidthCell;
                                    }
                                 }
                            }
                        }
                    }
                    // Example: header "Name" measures 40.2 and the cells measure 35.0 and 140.3,
                    // so the entry for that column ends up as 140.3.
                    return columnWidths;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 检查单元格所在列是否相同
        /// </summary>
        public static bool IsSelectedCellsOnSameColumn(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            int cellIndex = -1;
            // The first cell sets the reference column index; the -1 sentinel works because cell
            // indexes are never negative.
            foreach (DataGridViewCell dataGridViewSelectedCell in dataGridViewSelectedCellCollection)
            {
                if (cellIndex != -1)
                {
                    if (dataGridViewSelectedCell.ColumnIndex != cellIndex)
                        return false;
                }
                else
                    cellIndex = dataGridViewSelectedCell.ColumnIndex;
            }
            // An empty selection, or one with a single cell, also returns true.
            return true;
        }

        /// <summary>
        /// 检查单元格所在行是否相同
        /// </summary>
        public static bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            // Same pattern as IsSelectedCellsOnSameColumn but on RowIndex; the first cell sets the
            // reference row and any later cell on another row returns false.
            int rowIndex = -1;
            foreach (DataGridViewCell dataGridViewSelectedCell in dataGridViewSelectedCellCollection)
            {
                if (rowIndex != -1)
                {
                    if (dataGridViewSelectedCell.RowIndex != rowIndex)
                        return false;
                }
                else
                    rowIndex = dataGridViewSelectedCell.RowIndex;
            }
            // An empty selection, or one with a single cell, returns true.
            return true;
        }

        /// <summary>
        /// A null grid throws inside the try, so the call then does nothing.
        /// </summary>
        public static void DisableSort(DataGridView dataGridView)
        {
            try
            {
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 获取ComboBox选中的字符串值
        /// </summary>
        public static string GetDataGridViewComboBoxCellValueAsString(DataGridViewRow row, string columnName)
        {
            // A missing column or a null Value throws here; the catch logs it and the method falls
            // through to return "".
            try
            {
                DataGridViewComboBoxCell comboBoxCell = row.Cells[columnName] as DataGridViewComboBoxCell;
                // A cell of any other type, such as a text box cell, gives "" rather than its
                // value.
                if (comboBoxCell == null)
                    return "";
                else
                    return comboBoxCell.Value.ToString();
            }          
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return "";
        }


        /// <summary>
        /// Key-press handler that jumps to the next visible row whose KeyFieldName value starts
        /// with the typed character, ignoring case.
        /// </summary>
        public void DataGridView_SetCurrentCell(object sender, KeyPressEventArgs e)
        {
          try
            {
                // The handler can be attached to several grids, since it reads the grid from
                // sender rather than from a field.
                DataGridView dataGridViewCurrent = sender as DataGridView;
                if (dataGridViewCurrent == null)
                {
                    return;
                }

                // e.KeyChar > 47 for numbers
                if (e.KeyChar >= 48) // L'0'
                {
                    // A KeyFieldName that is null or names no column makes this line or the next
                    // throw, and the catch only logs it.
                    DataGridViewColumn dataGridViewColumnKeyField = dataGridViewCurrent.Columns[KeyFieldName];
                    string strKeyFieldName = dataGridViewColumnKeyField.Name;
                    // The jump happens only when the key column is read-only; otherwise the key
                    // press goes into the cell.
                    if (dataGridViewColumnKeyField.ReadOnly)
                    {
                        // Both the typed key and each row's value are upper-cased, so typing 'a'
                        // matches a value such as "Apple".
                        char keyChar = (e.KeyChar.ToString().ToUpper())[0];
                        // The search starts after the first selected cell's row, which is not
                        // always the current cell's row.
                        int indexRowCurrent = dataGridViewCurrent.SelectedCells[0].RowIndex;
                        int indexRowCount = dataGridViewCurrent.RowCount;
                        // Example: with the selection on row 3 of 10, rows 4 to 9 are tried first
                        // and then rows 0 to 9 in the second loop.
                        for (int indexRow = indexRowCurrent + 1; indexRow < indexRowCount; indexRow++)
                        {
                            // Hidden rows and null values are skipped; a DBNull value is not null
                            // and its ToString is empty, so it reaches the index below and ends
                            // the search through the catch.
                            if (dataGridViewCurrent.Rows[indexRow].Visible && dataGridViewCurrent.Rows[indexRow].Cells[strKeyFieldName].Value != null)
                            {
                                string keyFieldValue =
                                    (dataGridViewCurrent.Rows[indexRow].Cells[strKeyFieldName].Value.ToString()).ToUpper();
                                // An empty key value throws at this index, and the catch ends the
                                // search.
                                char firstChar = keyFieldValue[0];
                                if (firstChar == keyChar)
                                {
                                    dataGridViewCurrent.CurrentCell =
                                        dataGridViewCurrent.Rows[indexRow].Cells[strKeyFieldName];
                                    return;
                                }
                            }
                        }
                        // Wrap-around pass from the top of the grid, which rechecks the rows
                        // already searched.
                        for (int indexRow = 0; indexRow < indexRowCount; indexRow++)
                        {
                            // The second pass includes the starting row, so when it is the only
                            // match the current cell moves back to it.
                            if (dataGridViewCurrent.Rows[indexRow].Visible && dataGridViewCurrent.Rows[indexRow].Cells[strKeyFieldName].Value != null)
                            {
                                string keyFieldValue =
                                    (dataGridViewCurrent.Rows[indexRow].Cells[strKeyFieldName].Value.ToString()).ToUpper();
                                char firstChar = keyFieldValue[0];
                                if (firstChar == keyChar)
                                {
                                    dataGridViewCurrent.CurrentCell =
                                        dataGridViewCurrent.Rows[indexRow].Cells[strKeyFieldName];
                                    return;
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DataGridView_SetCurrentCell(object sender, KeyPressEventArgs e) " , ex);
            }
        }

        /// <summary>
        /// 获得选择的单元格。
        /// </summary>
        public static List<DataGridViewCell> GetDataGridViewCells(DataGridViewSelectedCellCollection cells)
        {
            try
            {
                // The result is a new List, so later changes to the grid's selection do not alter
                // it.
                List<DataGridViewCell> CellsCopy = new List<DataGridViewCell>();
                foreach (DataGridViewCell cell in cells)
                {
                    CellsCopy.Add(cell);
                }
                return CellsCopy;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetDataGridViewCells(DataGridViewSelectedCellCollection cells)  ", ex);
            }
            // Null comes back only after an exception was logged.
            return null;
        }

        /// <summary>
        /// 获得全部行。
        /// </summary>
        public static List<DataGridViewRow> GetDataGridViewRows(DataGridView dataGridView)
        {
            try
            {
                List<DataGridViewRow> Rows = new List<DataGridViewRow>();
                // When the grid shows its new-row line, that row is included as well.
                foreach (DataGridViewRow r in dataGridView.Rows)
                {
                    Rows.Add(r);
                }
                return Rows;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetDataGridViewRows(DataGridView dataGridView)  ", ex);
            }
            return null;
        }

        public static void DataGridViewComboBox_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // A header click gives e.RowIndex of -1, so the Rows lookup below throws and the
                // catch logs it.
                var dataGridView = sender as DataGridView;
                if (dataGridView != null)
                {
                    // Editing has to begin before EditingControl is set, so that the combo box can
                    // be dropped down.
                    dataGridView.BeginEdit(true);
                    DataGridViewComboBoxCell comboBox = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewComboBoxCell;
                    // The list opens only when the clicked cell is a combo box cell that is also
                    // selected.
                    if (comboBox != null && comboBox.Selected)
                    {
                        DataGridViewComboBoxEditingControl ctl = dataGridView.EditingControl as DataGridViewComboBoxEditingControl;
                        if (ctl != null)
                        {
                            // Opening the list here lets one click both start editing and show the
                            // choices.
                            ctl.DroppedDown = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DataGridViewComboBox_CellClick(object sender, DataGridViewCellEventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Commits the edit as soon as a combo value changes, so the value takes effect without the
        /// user leaving the cell.
        /// </summary>
        public static void DataGridViewComboBox_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a grid leaves this null, and the resulting exception is
                // swallowed.
                var dataGridView = sender as DataGridView;
                if (dataGridView.IsCurrentCellDirty)
                {
                    // Committing pushes the edited value into the cell while the user is still on
                    // it.
                    dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// No try here: a null row throws to the caller.
        /// </summary>
        public static void SetDataGridViewRowCellsSelected(DataGridViewRow dataGridViewRow, bool selected)
        {
            foreach (DataGridViewCell cell in dataGridViewRow.Cells)
            {
                cell.Selected = selected;
            }
        }

        /// <summary>
        /// The rowIndex parameter is unused. The new current cell is the nearest visible row above
        /// the current one, and otherwise the nearest one below it.
        /// </summary>
        public static void SetDataGridViewCurrentCell(DataGridView dataGridView, int rowIndex)
        {
            try
            {
                //已经删除了行。
                int indexRowCurrent = dataGridView.CurrentCell.RowIndex;
                int indexColCurrent = dataGridView.CurrentCell.ColumnIndex;
                int indexRowCount = dataGridView.Rows.Count;
                // Example: current row 5, rows 4 and 3 hidden, row 2 visible, so the current cell
                // moves to row 2 in the same column; with no other visible row it stays where it
                // is.
                for (int indexRow = indexRowCurrent - 1; indexRow >= 0; indexRow--)
                {
                    if (dataGridView.Rows[indexRow].Visible)
                    {
                        dataGridView.CurrentCell = dataGridView.Rows[indexRow].Cells[indexColCurrent];
                        return;
                    }
                }
                for (int indexRow = indexRowCurrent + 1; indexRow < indexRowCount; indexRow++)
                {
                    if (dataGridView.Rows[indexRow].Visible)
                    {
                        dataGridView.CurrentCell = dataGridView.Rows[indexRow].Cells[indexColCurrent];
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetDataGridViewCurrentCell(DataGridView dataGridView, int rowIndex)  ",ex);
            }
        }

        public static void SetDataGridViewRowCount(DataGridView dataGridView, Label label)
        {
            try
            {
                // RowCount includes the new-row line when the grid shows one.
                label.Text = dataGridView.RowCount.ToString();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetDataGridViewRowCount(DataGridView dataGridView, Label label ) ", ex);
            }
        }

        /// <summary>
        /// Columns come back in collection order, not in their DisplayIndex order on screen.
        /// </summary>
        public static List<DataGridViewColumn> GetVisibleColumns(DataGridView dataGridView)
        {
            List<DataGridViewColumn> listColumns = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn dataGridViewColumn in dataGridView.Columns)
            {
                if (dataGridViewColumn.Visible)
                {
                    listColumns.Add(dataGridViewColumn);
                }
            }
            return listColumns;
        }

        /// <summary>
        /// A row that is unbound or bound to any other type of object returns null.
        /// </summary>
        public static DataRow GetBoundRow(DataGridViewRow row)
        {
            if (row.DataBoundItem is DataRow)
            {
                return row.DataBoundItem as DataRow;
            }
            else if (row.DataBoundItem is DataRowView)
            {
                DataRowView drv = row.DataBoundItem as DataRowView;
                if (drv != null)
                    return drv.Row;
            }

            return null;
        }

        public static List<DataGridViewRow> GetAllRows(DataGridView dataGridView)
        {
            // Rows of a DataGridView are already distinct, so Distinct does not change the result.
            return dataGridView.Rows.Cast<DataGridViewRow>().Select(row =>row).Distinct().ToList();
        }

        /// <summary>
        /// Gives the same result as GetSelectedRowsByCells.
        /// </summary>
        public static List<DataGridViewRow> GetSelectedRows(DataGridView dataGridView)
        {
            // One row per row that has any selected cell, in order of first appearance in
            // SelectedCells.
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct().ToList();
        }

        /// <summary>
        /// Returns false when nothing is selected or on any error, so true means at least one cell
        /// is selected and none of them is read-only.
        /// </summary>
        public static bool AllCellsNotReadOnly(DataGridView dgv)
        {
            bool allCellsNotReadOnly = false;
            try
            {
                if (dgv.SelectedCells != null && dgv.SelectedCells.Count > 0)
                {
                    bool containsReadOnlyCell = false;
                    foreach (DataGridViewCell dgvCell in dgv.SelectedCells)
                    {
                        // A cell also reports ReadOnly when its row, its column or the whole grid
                        // is read-only.
                        if (dgvCell.ReadOnly)
                        {
                            containsReadOnlyCell = true;
                            break;
                        }
                    }
                    if (containsReadOnlyCell == false)
                        allCellsNotReadOnly = true;
                }
            }
            catch
            {

            }
            return allCellsNotReadOnly;
        }

        /// <summary>
        /// Columns are in order of first appearance in SelectedCells, which need not match their
        /// order in the grid.
        /// </summary>
        public static List<DataGridViewColumn> GetSelectedColumns(DataGridView dataGridView)
        {
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
        }

        public static List<DataGridViewRow> GetSelectedRowsByCells(DataGridView dataGridView)
        {
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct().ToList();
        }

        /// <summary>
        /// Setting a sortable mode throws while the grid's SelectionMode is FullColumnSelect; the
        /// catch ends the loop, so earlier columns keep the new mode.
        /// </summary>
        public static void SetSortModeForColumns(ref DataGridView dataGridView, DataGridViewColumnSortMode sortMode)
        {
            try
            {
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    column.SortMode = sortMode;
                }
            }
            catch
            {

            }
        }

        public static List<string> GetSelectedColumnsNames(DataGridView datagridView)
        {
            List<string> lstSelectedColumnsNames = new List<string>();

            try
            {
                // Each column is listed once, since GetSelectedColumns has already removed
                // duplicates.
                List<DataGridViewColumn> lstSelectedColumns = GetSelectedColumns(datagridView);
                if (lstSelectedColumns != null && lstSelectedColumns.Count > 0)
                {
                    foreach (DataGridViewColumn dataGridViewColumn in lstSelectedColumns)
                    {
                        lstSelectedColumnsNames.Add(dataGridViewColumn.Name);
                    }
                }
            }
            catch
            {
            }

            return lstSelectedColumnsNames;
        }

        public static List<DataGridViewRow> FindRowsByColumnsAndValue(DataGridView dgv, string columnName, string columnValue)
        {
            // This empty list is returned as it is when the query throws.
            List<DataGridViewRow> lstFoundRows = new List<DataGridViewRow>();
            try
            {
                // Rows with a null or DBNull cell value are skipped; any other error returns an
                // empty list, not a partial one.
                lstFoundRows = dgv.Rows.Cast<DataGridViewRow>().Where(
                    r =>
                    r.Cells[columnName].Value != null &&
                    !(r.Cells[columnName].Value is DBNull) &&
                    r.Cells[columnName].Value.ToString() == columnValue).Select(r => r).ToList();
            }
            catch
            {
            }
            return lstFoundRows;
        }

        public static T GetRowValue<T>(DataGridViewRow row, string columnName)
        {
            try
            {
                // A missing column throws, and the catch turns that into default(T).
                if (row != null && !string.IsNullOrWhiteSpace(columnName) && !(row.Cells[columnName].Value is System.DBNull))
                {
                    // This is an unboxing cast, so T must match the stored type exactly; for
                    // example an int value read as long gives default(T).
                    return (T)row.Cells[columnName].Value;
                }
            }
            catch
            {
            }
            return default(T);
        }
    }

    public static class DtUtilities
    {
        /// <summary>
        /// The match is exact and case-sensitive; a DBNull value reads as null through
        /// Field&lt;string&gt;, so such rows match only a null columnValue.
        /// </summary>
        public static List<DataRow> FindRowsByColumnsAndValue(System.Data.DataTable dt, string columnName, string columnValue)
        {
            List<DataRow> lstFoundRows = new List<DataRow>();
            try
            {
                // Field<string> throws on a non-string column, and the catch then returns an empty
                // list.
                lstFoundRows = dt.AsEnumerable().Where(
                    row =>
                    row.Field<string>(columnName) == columnValue).ToList();
            }
            catch
            {
            }
            return lstFoundRows;
        }

        /// <summary>
        /// Example: GetRowValue&lt;int&gt; on an int column returns its value, while
        /// GetRowValue&lt;long&gt; on the same column returns 0.
        /// </summary>
        public static T GetRowValue<T>(DataRow row, string columnName)
        {
            try
            {
                // The type must match exactly, as with the grid version; a missing column, a
                // DBNull value or a wrong type gives default(T).
                if (row != null && !string.IsNullOrWhiteSpace(columnName) && row.Table.Columns.Contains(columnName) && !(row[columnName] is System.DBNull))
                {
                    return (T)row[columnName];
                }
            }
            catch
            {

            }
            return default(T);
        }
    }
}
