/*
 * Lets the user mark rows of one table of a shared data set and writes the marked rows into a
 * second table of the same set. The grid is filled on Load from the source table, and each grid
 * row is tagged with its DataRow. Rows whose visible values equal a row already in the selected
 * table start marked. OK, or a double-click, replaces the selected table's rows with the marked
 * source rows in grid order. The selected table is made from the source table's columns on first
 * use, and VisibleColumns and VisibleColumnsHeaders must be set before the form loads.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Picks rows of a table of a data set: the rows of the source table are listed (the visible columns only,
    /// under their headers) with the rows already in the selected table marked; OK writes the marked rows into
    /// the selected table (a copy of the source table's columns, made where missing); a double-clicked row is
    /// chosen alone and the form closed as by OK. The move panel (select all / none) can be hidden.
    /// </summary>
    public class SelectForm : Form
    {
        /// <summary>
        /// Holds the caller's DataSet object itself, so tables and rows written here are seen by
        /// the caller after the form closes.
        /// </summary>
        private readonly DataSet _dataSet;
        private readonly string _tableName;
        private readonly string _selectedTableName;
        private readonly DataGridView _grid = new DataGridView();
        private readonly FlowLayoutPanel _panelMove = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 90, FlowDirection = FlowDirection.TopDown };

        /// <summary>
        /// Null means every column of the source table. Each name must exist in the source table
        /// and, for the marking step, in the selected table too.
        /// </summary>
        public string[] VisibleColumns;
        /// <summary>
        /// Matched to VisibleColumns by index; a column without an entry here shows its own name.
        /// </summary>
        public string[] VisibleColumnsHeaders;

        public DataGridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            get { return _grid.AutoSizeColumnsMode; }
            set { _grid.AutoSizeColumnsMode = value; }
        }

        public SelectForm(ref DataSet dataSet, string tableName, string selectedTableName)
        {
            _dataSet = dataSet;
            _tableName = tableName;
            _selectedTableName = selectedTableName;
            Width = 400;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;

            _grid.Dock = DockStyle.Fill;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.RowHeadersVisible = false;
            _grid.ReadOnly = true;
            _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _grid.MultiSelect = true;

            Button all = new Button { Text = Tallenex.Mui.Localization.GetString("buttonSelectAll") };
            all.Click += (s, e) => _grid.SelectAll();
            Button none = new Button { Text = Tallenex.Mui.Localization.GetString("buttonSelectNone") };
            none.Click += (s, e) => _grid.ClearSelection();
            _panelMove.Controls.Add(all);
            _panelMove.Controls.Add(none);

            Button ok = new Button { Text = "OK", Dock = DockStyle.Right };
            // Writes the rows before setting DialogResult, which closes the modal form.
            ok.Click += (s, e) => { WriteSelected(); DialogResult = DialogResult.OK; };
            // A double-clicked row is chosen alone, as OK would take it.
            _grid.CellDoubleClick += (s, e) =>
            {
                // A negative row index is the column header row, which has no data row.
                if (e.RowIndex < 0)
                    return;
                _grid.ClearSelection();
                _grid.Rows[e.RowIndex].Selected = true;
                ok.PerformClick();
            };
            Button cancel = new Button { Text = Tallenex.Mui.Localization.GetString("globalCaptionCancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(_grid);
            Controls.Add(_panelMove);
            Controls.Add(buttons);
            CancelButton = cancel;
            // Filling waits for Load so that column settings assigned after construction are used.
            Load += (s, e) => FillGrid();
        }

        public void HidePanelMove()
        {
            _panelMove.Visible = false;
        }

        private DataTable SelectedTable
        {
            get
            {
                // On first use the selected table is a structure-only clone of the source table
                // (no rows), added to the data set under the selected name.
                if (!_dataSet.Tables.Contains(_selectedTableName))
                {
                    DataTable selected = _dataSet.Tables[_tableName].Clone();
                    selected.TableName = _selectedTableName;
                    _dataSet.Tables.Add(selected);
                }
                return _dataSet.Tables[_selectedTableName];
            }
        }

        private void FillGrid()
        {
            DataTable source = _dataSet.Tables[_tableName];
            string[] columns = VisibleColumns ?? source.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            for (int i = 0; i < columns.Length; i++)
                _grid.Columns.Add(columns[i], VisibleColumnsHeaders != null && i < VisibleColumnsHeaders.Length ? VisibleColumnsHeaders[i] : columns[i]);
            // Each already-selected row becomes one text key of its visible values joined by tabs:
            // for columns Name and Code, a row ("A", 1) gives "A\t1". Source rows are marked by
            // matching this key, so two source rows with equal visible values are both marked.
            var chosen = SelectedTable.Rows.Cast<DataRow>().Select(r => string.Join("\t", columns.Select(c => r[c]))).ToList();
            foreach (DataRow row in source.Rows)
            {
                int index = _grid.Rows.Add(columns.Select(c => row[c]).ToArray());
                // The tag keeps the whole DataRow, so WriteSelected copies hidden columns as well.
                _grid.Rows[index].Tag = row;
            }
            // Starts from no selection so that only the matched rows end up marked.
            _grid.ClearSelection();
            foreach (DataGridViewRow gridRow in _grid.Rows)
                gridRow.Selected = chosen.Contains(string.Join("\t", columns.Select(c => ((DataRow)gridRow.Tag)[c])));
        }

        private void WriteSelected()
        {
            DataTable selected = SelectedTable;
            // The selected table is emptied first, so after OK it holds exactly the marked rows.
            selected.Rows.Clear();
            // Rows are imported in grid order, not in the order they were clicked.
            foreach (DataGridViewRow gridRow in _grid.Rows.Cast<DataGridViewRow>().OrderBy(r => r.Index))
                if (gridRow.Selected)
                    selected.ImportRow((DataRow)gridRow.Tag);
        }
    }
}
