/*
 * Turns a WinForms grid's visible columns and formatted cell values into a DataTable of strings,
 * then asks for a path and writes the table to a one-sheet .xlsx workbook with EPPlus. The grid
 * overload only converts the grid; the DataTable overload shows the dialog and writes the file.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using OfficeOpenXml;

namespace FenveRex.Extentions.Export
{
    /// <summary>
    /// Exports a grid or a table to an Excel workbook (.xlsx, written with EPPlus) at a path the
    /// user chooses; the grid's visible columns under their headers, with the values as shown.
    /// </summary>
    public static class Excel
    {
        public static void ExportToExcel(DataGridView dataGridView)
        {
            DataTable table = new DataTable("Export");
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.Visible)
                    table.Columns.Add(column.HeaderText, typeof(string));
            }
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                DataRow dataRow = table.NewRow();
                // i counts only visible columns, so with columns A (visible), B (hidden) and C
                // (visible), A and C fill table columns 0 and 1.
                int i = 0;
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    if (column.Visible)
                        dataRow[i++] = row.Cells[column.Index].FormattedValue;
                }
                table.Rows.Add(dataRow);
            }
            ExportToExcel(table);
        }

        public static void ExportToExcel(DataTable table)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Excel (*.xlsx)|*.xlsx";
                dialog.DefaultExt = "xlsx";
                // Cancelling returns before any package is created, so no file is written.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                using (ExcelPackage package = new ExcelPackage())
                {
                    ExcelWorksheet sheet = package.Workbook.Worksheets.Add(string.IsNullOrEmpty(table.TableName) ? "Export" : table.TableName);
                    // true puts the column names in row 1 as headers, with the data from row 2.
                    sheet.Cells["A1"].LoadFromDataTable(table, true);
                    package.SaveAs(new FileInfo(dialog.FileName));
                }
            }
        }
    }
}
