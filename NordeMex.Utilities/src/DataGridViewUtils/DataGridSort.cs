/*
 * Sorts the rows shown in a Windows Forms DataGridView or a WPF DataGrid by one column, comparing
 * that column's values as strings with AlphanumComparatorFast. Each handler finds the grid's bound
 * DataView or DataTable, builds a newly ordered copy of the table with LINQ to DataSet, and
 * rebinds the grid to that copy. The glyph handler reads and stores its direction on the clicked
 * column's sort glyph. SortHandlerForms and SortHandler instead flip one shared direction field on
 * every call, so all grids and columns wired to one instance alternate together, and both hand the
 * sorting step to GetSorted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data.Common;
using System.Windows.Data;
using NordeMex.Utilities.Comparers;

namespace NordeMex.Utilities.DataGridViewUtils
{
    public class DataGridSort
    {
        /// <summary>
        /// Starts at Descending, so the first toggle sorts ascending. It flips on every call
        /// whichever column was clicked: clicking column A and then column B sorts A ascending and
        /// B descending.
        /// </summary>
        private ListSortDirection direction = ListSortDirection.Descending;

        public event EventHandler DataSortChanged;

        public void SortHandlerFormsWithSortGlyphDirection(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                // This default applies to a header with no glyph, so the first click on a column
                // sorts ascending; after that, a Descending glyph gives Ascending and an Ascending
                // glyph gives Descending.
                SortOrder sortingOrder = SortOrder.Ascending;
                DataGridView dataGridView = sender as DataGridView;
                if (dataGridView != null)
                {
                    if (dataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection != SortOrder.None)
                    {
                        if (dataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection == SortOrder.Descending)
                        {
                            sortingOrder = SortOrder.Ascending;
                        }
                        else
                        {
                            sortingOrder = SortOrder.Descending;
                        }
                    }

                    int columnIndex = e.ColumnIndex;
                    bool isDataTable = false;
                    // A DataView source keeps its view object and only gets a new Table, while a
                    // DataTable source is replaced by the sorted copy. A source of any other type
                    // fails on the next line, and the catch below ends the handler with nothing
                    // changed.
                    DataView dataView = dataGridView.DataSource as DataView;
                    if (dataView == null)
                    {
                        isDataTable = true;
                        dataView = (dataGridView.DataSource as DataTable).DefaultView;
                    }

                    if (dataView != null)
                    {
                        // Field<string> needs a string column, and CopyToDataTable throws on a
                        // table with no rows. Either exception lands in the empty catch, which
                        // leaves both the rows and the glyph unchanged.
                        IComparer<string> comparer = new AlphanumComparatorFast<string>();
                        // The grid's column index is used directly as the table's column index, so
                        // the grid columns must be in the same order as the table columns.
                        string columnName = dataView.Table.Columns[columnIndex].ColumnName;
                        if (sortingOrder == SortOrder.Descending)
                        {
                            if (!isDataTable)
                            {
                                dataView.Table =
                                    dataView.Table.AsEnumerable().OrderByDescending(x => x.Field<string>(columnName), comparer)
                                        .CopyToDataTable();
                            }
                            else
                            {
                                dataGridView.DataSource =
                                    dataView.Table.AsEnumerable().OrderByDescending(x => x.Field<string>(columnName), comparer)
                                        .CopyToDataTable();
                            }
                        }
                        else
                        {
                            if (!isDataTable)
                            {
                                dataView.Table =
                                    dataView.Table.AsEnumerable().OrderBy(x => x.Field<string>(columnName), comparer).CopyToDataTable();
                            }
                            else
                            {
                                dataGridView.DataSource =
                                    dataView.Table.AsEnumerable().OrderBy(x => x.Field<string>(columnName), comparer).CopyToDataTable();
                            }
                        }

                        // The glyph is set only after rebinding, so the next click on this header
                        // reads the direction that was just applied.
                        dataGridView.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = sortingOrder;
                        if (DataSortChanged != null)
                        {
                            DataSortChanged(sender, e);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The direction comes from the shared field rather than a glyph, and the grid is rebound
        /// to the new DataView that GetSorted returns. Any failure is swallowed and leaves the grid
        /// as it was.
        /// </summary>
        public void SortHandlerForms(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                int columnIndex = e.ColumnIndex;
                DataView dataView = (sender as DataGridView).DataSource as DataView;

                if (dataView == null)
                {
                    dataView = ((sender as DataGridView).DataSource as DataTable).DefaultView;
                }

                if (dataView != null)
                {
                    if (direction == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    string column = dataView.Table.Columns[columnIndex].ColumnName;
                    dataView = GetSorted(dataView, this.direction, column);
                    (sender as DataGridView).DataSource = dataView;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Setting Handled suppresses the WPF grid's built-in sort. The direction flips before the
        /// binding check, so clicking a column without a Binding still changes the direction used
        /// by the next click.
        /// </summary>
        public void SortHandler(object sender, DataGridSortingEventArgs e)
        {
            DataGridColumn column = e.Column;
            e.Handled = true;
            if (direction == ListSortDirection.Ascending)
            {
                direction = ListSortDirection.Descending;
            }
            else
            {
                direction = ListSortDirection.Ascending;
            }

            DataView dataView = (sender as System.Windows.Controls.DataGrid).ItemsSource as DataView;

            var boundColumn = column as DataGridBoundColumn;
            var binding = boundColumn == null ? null : boundColumn.Binding as System.Windows.Data.Binding;
            if (binding == null)
            {
                return;
            }
            // The binding path is used as the DataTable column name; for example, a path of Price
            // sorts by the Price column.
            string columnName = binding.Path.Path;
            
            try
            {
                dataView = GetSorted(dataView, this.direction, columnName);
            }
            catch (InvalidOperationException)
            {
                // An empty table: CopyToDataTable has no rows to copy.
                return;
            }
            catch (InvalidCastException)
            {
                // A column that does not hold strings.
                return;
            }
            (sender as System.Windows.Controls.DataGrid).ItemsSource = dataView;
        }

        /// <summary>
        /// Rows are read from dv.Table rather than through the view, so the view's own filter and
        /// sort order do not carry into the result. A direction outside the two enum values returns
        /// a view over an empty DataTable.
        /// </summary>
        public DataView GetSorted(DataView dv, System.ComponentModel.ListSortDirection direction, string column)
        {
            IComparer<string> comparer = new AlphanumComparatorFast<string>();

            DataView result = new DataView();
            DataTable dataTable = new DataTable();
            switch (direction)
            {
                case System.ComponentModel.ListSortDirection.Ascending:
                    dataTable = dv.Table.AsEnumerable().OrderBy(x => x.Field<string>(column), comparer).CopyToDataTable();
                    dataTable.TableName = "Sort1";
                    break;

                case System.ComponentModel.ListSortDirection.Descending:
                    dataTable = dv.Table.AsEnumerable().OrderByDescending(x => x.Field<string>(column), comparer).CopyToDataTable();
                    dataTable.TableName = "Sort2";
                    break;
                default:
                    break;
            }
            result.Table = dataTable;
            return result;
        }
    }
}
