/*
 * Shows tabular data in a modal dialog built around one DataGridView, so the user can pick rows
 * and confirm with OK or Cancel. The data is either one DataView or a dictionary of named tables;
 * for the dictionary, the single grid is moved onto whichever tab is selected and rebound to that
 * tab's table. Constructors chain to set the caption, selection mode and per-column visibility,
 * width and header arrays, which InitalizeDataGrid applies by column position after binding. OK
 * first runs an optional validator event, then, when a maximum count is set, demands exactly that
 * many selected rows before closing. A status label shows the selected count, or the rows still to
 * pick. It is refreshed when the form is shown and, after that, on each selection change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Mui;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;

namespace FenveRex.Extentions.Common.Forms
{
    /// <summary>
    /// The F1Help part is met by OpenHelp, which every non-design constructor hooks to
    /// HelpRequested.
    /// </summary>
    public class FormShowData : Form, F1Help, FormulaCalculator.FormulaCalculator.IFormFormulaCalculator
    {
        /// <summary>
        /// These four flags are read only in FormShowData_Load, so a caller must set them before
        /// showing the form; later changes have no effect.
        /// </summary>
        public bool HideCancelButton;
        public bool Multiselect = true;
        public bool HideMessage;
        public bool SetFormLocationByMouse = true;
        /// <summary>
        /// Set by a ShowDataOkValidator handler. btOK_Click reads it only when that event has
        /// handlers, and never resets it, so a true value stays true for later clicks.
        /// </summary>
        public bool OkValidated;
        public string OkValidationMessage;
        /// <summary>
        /// Localized captions filled in the constructors; SetStatistics puts them in front of the
        /// count, as "caption - 3".
        /// </summary>
        public string _rowsLeft = "";
        public string _rowsSelected = "";
        /// <summary>
        /// Becomes true only at the end of FormShowData_Shown, so selection changes raised while
        /// the grid is being filled and set up leave the status label alone.
        /// </summary>
        public bool _isLoded;
        public ContextMenuStrip GridContextMenuStrip;

        /// <summary>
        /// -1 turns the count rule off. Any value of zero or less also skips the exact-count check
        /// in btOK_Click, and the status label then shows the selected count instead of rows left.
        /// </summary>
        private int _maxCount = -1;
        /// <summary>
        /// Localization key; when set, it outranks both FormatedMessage and the default message for
        /// a wrong selection count.
        /// </summary>
        private string _mlCodeRowsLeft;
        /// <summary>
        /// Format text that takes the maximum and the selected count; it is used instead of
        /// message050 when it is not empty.
        /// </summary>
        public string FormatedMessage = null;

        /// <summary>
        /// Raised in FormShowData_Shown before the first status update.
        /// </summary>
        public event EventHandler ShowDataAfterShown;
        public event EventHandler ShowDataOkValidator;
        /// <summary>
        /// Raised from the grid's CellDoubleClick; EnableDoubleClick assigns it, which replaces any
        /// handlers added earlier.
        /// </summary>
        public event DataGridViewCellEventHandler ShowDataCellDoubleClick;

        /// <summary>
        /// When it has a handler, that handler replaces the built-in count text completely.
        /// </summary>
        public event EventHandler SetStatisticsEvent;
        /// <summary>
        /// Keys double as tab captions, and the selected tab's text is looked up here, so each key
        /// must match its tab's text exactly.
        /// </summary>
        public Dictionary<string, DataTable> _groupedTabels;

        /// <summary>
        /// Set only by the grouped constructor; it makes boolean columns with a blank header 50
        /// pixels wide.
        /// </summary>
        private bool _setSelectionColumnWidth;

        /// <summary>
        /// Kept for grouped mode so each tab switch can reapply visibility and headers; tab
        /// switches pass null for widths.
        /// </summary>
        private bool[] _columnsVisibilityMatrix;
        private int[] _columnsWidthsMatrix;
        private string[] _columnsHeaderTextsMatrix;

        private IContainer components;
        public DataGridView dataGrid;
        public TableLayoutPanel tableLayoutPanelContainer;
        public Button buttonOK;
        public Button buttonCancel;
        public Label _msg;
        public TableLayoutPanel TableLayoutPanel1;
        private TabControl tabControlGroupes;

        /// <summary>
        /// Localization and help hookup run only outside the designer.
        /// </summary>
        public FormShowData()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
                HelpRequested += new HelpEventHandler(OpenHelp);
                _rowsSelected = Localization.GetString("globalCaptionItemsSelected");
                _rowsLeft = Localization.GetString("globalCaptionItemsLeft");
            }
        }

        public FormShowData(DataView dataView, string capture, DataGridViewSelectionMode selectionMode, bool[] columnsVisibilityMatrix, int[] columnsWidthsMatrix, string[] columnsHeaderTextsMatrix, bool columnHeadersVisible)
            : this()
        {
            Text = capture;
            // Mono only: its grid binds again when its handle is made (as the form shows), building its columns anew and
            // losing the visibility, widths and headers set below; made first, it keeps them, as in .NET.
            IntPtr gridHandle = dataGrid.Handle;
            // Binding comes before InitalizeDataGrid because the columns are generated on binding,
            // and the arrays index them by position.
            dataGrid.DataSource = dataView;
            dataGrid.SelectionMode = selectionMode;
            InitalizeDataGrid(columnsVisibilityMatrix, columnsWidthsMatrix, columnsHeaderTextsMatrix, columnHeadersVisible);
        }

        public FormShowData(DataView dataView, string capture, DataGridViewSelectionMode selectionMode,
           bool[] columnsVisibilityMatrix, int[] columnsWidthsMatrix, string[] columnsHeaderTextsMatrix)
           : this(dataView, capture, selectionMode, columnsVisibilityMatrix, columnsWidthsMatrix, columnsHeaderTextsMatrix, true)
        {
        }

        /// <summary>
        /// Repeats the default constructor's setup instead of chaining to it. A blank caption keeps
        /// the designer title. The arrays are stored before the tabs are built, because
        /// FillTabWithDataGridBySelectedIndex reads them. SelectionMode is set before the grid is
        /// filled, so the FullRowSelect check in InitalizeDataGrid sees the final mode.
        /// </summary>
        public FormShowData(Dictionary<string, DataTable> groupedTables, string capture, DataGridViewSelectionMode selectionMode,
                     bool[] columnsVisibilityMatrix, int[] columnsWidthsMatrix, string[] columnsHeaderTextsMatrix)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
                HelpRequested += new HelpEventHandler(OpenHelp);
                _rowsSelected = Localization.GetString("globalCaptionItemsSelected");
                _rowsLeft = Localization.GetString("globalCaptionItemsLeft");
            }
            if (!string.IsNullOrWhiteSpace(capture))
            {
                Text = capture;
            }
            _setSelectionColumnWidth = true;
            _groupedTabels = groupedTables;
            _columnsVisibilityMatrix = columnsVisibilityMatrix;
            _columnsWidthsMatrix = columnsWidthsMatrix;
            _columnsHeaderTextsMatrix = columnsHeaderTextsMatrix;
            CreateTabsForGroups();
            dataGrid.SelectionMode = selectionMode;
            FillTabWithDataGridBySelectedIndex(true);
        }

        /// <summary>
        /// Takes the grid off the form so it lives only inside a tab page, docked to fill it. Tabs
        /// are added in the dictionary's enumeration order.
        /// </summary>
        private void CreateTabsForGroups()
        {
            Controls.Remove(dataGrid);
            dataGrid.Dock = DockStyle.Fill;
            tabControlGroupes.Visible = true;
            foreach (KeyValuePair<string, DataTable> kvp in _groupedTabels)
            {
                tabControlGroupes.TabPages.Add(kvp.Key);
            }
        }

        private void tabControlGroupes_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillTabWithDataGridBySelectedIndex(false);
        }

        /// <summary>
        /// Expects at least one group: with no tabs, SelectedIndex is -1 and the TabPages indexer
        /// throws.
        /// </summary>
        private void FillTabWithDataGridBySelectedIndex(bool initializeDataGrid)
        {
            foreach (TabPage page in tabControlGroupes.TabPages)
            {
                if (page.Controls.Contains(dataGrid))
                {
                    page.Controls.Remove(dataGrid);
                }
            }
            // Clearing the source first drops the previous table's generated columns before the
            // next table binds.
            dataGrid.DataSource = null;
            if (!tabControlGroupes.TabPages[tabControlGroupes.SelectedIndex].Controls.Contains(dataGrid))
            {
                tabControlGroupes.TabPages[tabControlGroupes.SelectedIndex].Controls.Add(dataGrid);
            }
            // For tabs "A" and "B", selecting the second binds _groupedTabels["B"] and then
            // reapplies visibility and headers to its columns.
            dataGrid.DataSource = _groupedTabels[tabControlGroupes.TabPages[tabControlGroupes.SelectedIndex].Text];
            InitalizeDataGrid(_columnsVisibilityMatrix, null, _columnsHeaderTextsMatrix, true);
        }

        /// <summary>
        /// Like the six-array overload, but fixes the form width at 290 pixels once the chain has
        /// run.
        /// </summary>
        public FormShowData(DataView dataView, string capture, DataGridViewSelectionMode selectionMode,
          bool[] columnsVisibilityMatrix, int[] columnsWidthsMatrix, string[] columnsHeaderTextsMatrix, double x)
           : this(dataView, capture, selectionMode, columnsVisibilityMatrix, columnsWidthsMatrix, columnsHeaderTextsMatrix, true)
        {
            Width = 290;
        }

        public FormShowData(DataView dataView, string capture, DataGridViewSelectionMode selectionMode)
            : this(dataView, capture, selectionMode, null, null, null)
        {
        }

        public FormShowData(DataView dataView, string capture, DataGridViewSelectionMode selectionMode, bool[] columnsVisibilityMatrix)
            : this(dataView, capture, selectionMode, columnsVisibilityMatrix, null, null)
        {
        }

        /// <summary>
        /// Setting Visible here acts at once; HideCancelButton can still hide the button later, in
        /// Load.
        /// </summary>
        public FormShowData(DataView dataView, string capture, DataGridViewSelectionMode selectionMode, bool hideCancelButton, bool[] columnsVisibilityMatrix)
            : this(dataView, capture, selectionMode, columnsVisibilityMatrix, null, null)
        {
            buttonCancel.Visible = !hideCancelButton;
        }

        public FormShowData(DataView dataView, string capture, DataGridViewSelectionMode selectionMode, bool hideCancelButton)
            : this(dataView, capture, selectionMode)
        {
            buttonCancel.Visible = !hideCancelButton;
        }

        /// <summary>
        /// A positive maxCount makes OK demand exactly that many selected rows and turns the status
        /// into rows left.
        /// </summary>
        public FormShowData(DataView dataView, string capture, DataGridViewSelectionMode selectionMode,
           bool[] columnsVisibilityMatrix, int[] columnsWidthsMatrix, string[] columnsHeaderTextsMatrix, int maxCount)
           : this(dataView, capture, selectionMode, columnsVisibilityMatrix, columnsWidthsMatrix, columnsHeaderTextsMatrix)
        {
            _maxCount = maxCount;
        }

        /// <summary>
        /// formSize is applied after the chained constructors; a null key leaves the default
        /// message choice in place.
        /// </summary>
        public FormShowData(DataView dataView, string capture, DataGridViewSelectionMode selectionMode,
          bool[] columnsVisibilityMatrix, int[] columnsWidthsMatrix, string[] columnsHeaderTextsMatrix, int maxCount, Size formSize, string mlCodeRowsLeft = null)
        : this(dataView, capture, selectionMode, columnsVisibilityMatrix, columnsWidthsMatrix, columnsHeaderTextsMatrix, maxCount)
        {
            Size = formSize;

            if (mlCodeRowsLeft != null)
                _mlCodeRowsLeft = mlCodeRowsLeft;
        }

        /// <summary>
        /// Each array sets columns 0, 1, 2 and so on in order. Each runs in its own try, so an
        /// array longer than the column count stops only that array: with 5 flags and 3 columns,
        /// columns 0 to 2 are set, index 3 throws and is logged, and widths and headers are still
        /// applied.
        /// </summary>
        protected virtual void InitalizeDataGrid(bool[] columnsVisibilityMatrix,
            int[] columnsWidthsMatrix, string[] columnsHeaderTextsMatrix, bool columnHeadersVisible)
        {
            try
            {
                if (columnsVisibilityMatrix != null)
                {
                    for (int i = 0; i < columnsVisibilityMatrix.Length; i++)
                    {
                        dataGrid.Columns[i].Visible = columnsVisibilityMatrix[i];
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" FormShowData == columnsVisibilityMatrix ", ex);
            };

            try
            {
                if (columnsWidthsMatrix != null)
                {
                    for (int i = 0; i < columnsWidthsMatrix.Length; i++)
                    {
                        dataGrid.Columns[i].Width = columnsWidthsMatrix[i];
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" FormShowData == columnsWidthsMatrix ", ex);
            };

            try
            {
                if (columnsHeaderTextsMatrix != null)
                {
                    for (int i = 0; i < columnsHeaderTextsMatrix.Length; i++)
                    {
                        dataGrid.Columns[i].HeaderText = columnsHeaderTextsMatrix[i];
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" FormShowData == columnsHeaderTextsMatrix ", ex);
            };

            if (_setSelectionColumnWidth)
            {
                try
                {
                    foreach (DataGridViewColumn column in dataGrid.Columns)
                    {
                        // A blank header on a bool column marks a check-box selection column in
                        // grouped mode.
                        if (string.IsNullOrWhiteSpace(column.HeaderText) && column.ValueType == typeof(bool))
                        {
                            column.Width = 50;
                        }
                    }
                }
                catch { };
            }
            // With whole-row selection the row header column is hidden.
            if (dataGrid.SelectionMode == DataGridViewSelectionMode.FullRowSelect)
            {
                dataGrid.RowHeadersVisible = false;
            }
            List<DataGridViewColumn> visibeColumns = GetVisibleColumns();
            // A lone visible column is stretched to the grid's width.
            if (visibeColumns.Count == 1)
            {
                dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            }
            dataGrid.ColumnHeadersVisible = columnHeadersVisible;
        }

        /// <summary>
        /// Returns visible columns in the order of the Columns collection.
        /// </summary>
        private List<DataGridViewColumn> GetVisibleColumns()
        {
            List<DataGridViewColumn> list = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in dataGrid.Columns)
            {
                if (column.Visible)
                {
                    list.Add(column);
                }
            }
            return list;
        }

        /// <summary>
        /// The validator runs first; a rejected click shows its message once and clears it, so
        /// stale text is not shown on a later click, and the form stays open.
        /// </summary>
        protected virtual void btOK_Click(object sender, EventArgs e)
        {
            if (ShowDataOkValidator != null)
            {
                ShowDataOkValidator(this, e);
                if (!OkValidated)
                {
                    if (OkValidationMessage != null)
                    {
                        MessageBoxUtilities.ShowText(OkValidationMessage, MessageBoxIcon.Exclamation);
                        OkValidationMessage = null;
                    }
                    return;
                }
            }

            // Both fewer and more rows fail. With a maximum of 3 and 2 rows selected, the message
            // gets "3" and "2" and the form stays open.
            if (_maxCount > 0 && _maxCount - dataGrid.SelectedRows.Count != 0)
            {
                string message = Localization.GetString("message050", _maxCount.ToString(), dataGrid.SelectedRows.Count.ToString());
                if (String.IsNullOrEmpty(FormatedMessage))
                {
                    message = Localization.GetString("message050", _maxCount.ToString(), dataGrid.SelectedRows.Count.ToString());
                }
                else
                {
                    message = StringUtils.FormatText(FormatedMessage, _maxCount.ToString(), dataGrid.SelectedRows.Count.ToString());
                }
                // The key takes precedence over the two messages built above.
                if (_mlCodeRowsLeft != null)
                    message = Localization.GetString(_mlCodeRowsLeft, _maxCount.ToString(), dataGrid.SelectedRows.Count.ToString());
                MessageBoxUtilities.ShowText(message, MessageBoxIcon.Exclamation);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Counts use SelectedRows, which holds rows only when whole rows are selected, so other
        /// modes are not tracked.
        /// </summary>
        private void dgData_SelectionChanged(object sender, EventArgs e)
        {
            if (_isLoded && dataGrid.SelectionMode == DataGridViewSelectionMode.FullRowSelect)
            {
                SetStatistics();
            }
        }

        private void SetStatistics()
        {
            if (SetStatisticsEvent != null)
            {
                SetStatisticsEvent(this, null);
                return;
            }
            int selectedCount = 0;
            // Only visible selected rows count.
            foreach (DataGridViewRow row in dataGrid.SelectedRows)
            {
                if (row != null && row.Visible)
                    selectedCount++;
            }
            if (_maxCount > 0)
            {
                // Rows left can go negative: with a maximum of 2 and 3 selected, the label reads
                // "caption - -1".
                _msg.Text = _rowsLeft + " - " + (_maxCount - selectedCount).ToString();
            }
            else
            {
                _msg.Text = _rowsSelected + " - " + selectedCount.ToString();
            }
        }

        /// <summary>
        /// Applies the public flags once, before the form is first displayed.
        /// </summary>
        private void FormShowData_Load(object sender, EventArgs e)
        {
            if (HideMessage)
            {
                _msg.Visible = false;
            }
            if (!Multiselect)
            {
                dataGrid.MultiSelect = false;
            }
            if (HideCancelButton)
            {
                buttonCancel.Visible = false;
            }

            if (!DesignMode)
            {
                if (SetFormLocationByMouse)
                {
                    Tallenex.Gui.MyGUI.SetFormLocationByMouse(this);
                }
            }
        }

        /// <summary>
        /// The external handler runs before the first count, so rows it selects are included.
        /// Setting _isLoded last lets later selection changes update the label.
        /// </summary>
        private void FormShowData_Shown(object sender, EventArgs e)
        {
            if (ShowDataAfterShown != null)
            {
                ShowDataAfterShown(sender, e);
            }
            SetStatistics();
            _isLoded = true;
        }

        public void EnableDoubleClick()
        {
            // Makes a double-click close the dialog with OK.
            ShowDataCellDoubleClick = new DataGridViewCellEventHandler(FormShowData_CellDoubleClick);
        }

        public void FormShowData_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void dataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (ShowDataCellDoubleClick != null) ShowDataCellDoubleClick(sender, e);
        }

        /// <summary>
        /// Type-ahead: with exactly one visible, read-only column, a typed character moves to the
        /// next visible row whose text starts with it, ignoring case. The search runs from the row
        /// after the first selected cell to the end, then wraps from row 0. For rows "Apple",
        /// "Beam" and "Bolt", with "Beam" current, typing b moves to "Bolt"; typing a finds nothing
        /// below and wraps to "Apple".
        /// </summary>
        public void dataGrid_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Keys below '0', such as control keys and space, are ignored.
                if (e.KeyChar >= '0')
                {
                    List<DataGridViewColumn> visibleColumns = GetVisibleColumns();
                    if (visibleColumns.Count == 1)
                    {
                        DataGridViewColumn column = visibleColumns[0];
                        String columnName = column.Name;
                        if (column.ReadOnly)
                        {
                            char c = e.KeyChar.ToString().ToUpper()[0];
                            int currentRow = dataGrid.SelectedCells[0].RowIndex;
                            int rowsCount = dataGrid.RowCount;
                            for (int i = currentRow + 1; i < rowsCount; i++)
                            {
                                if (dataGrid.Rows[i].Visible)
                                {
                                    // A null value or empty text throws here; the catch logs it
                                    // and ends the search.
                                    String cellValue = dataGrid.Rows[i].Cells[columnName].Value.ToString().ToUpper();
                                    char fc = cellValue[0];
                                    if (fc == c)
                                    {
                                        dataGrid.CurrentCell = dataGrid.Rows[i].Cells[columnName];
                                        return;
                                    }
                                }
                            }
                            for (int i = 0; i < rowsCount; i++)
                            {
                                if (dataGrid.Rows[i].Visible)
                                {
                                    String cellValue = dataGrid.Rows[i].Cells[columnName].Value.ToString().ToUpper();
                                    char fc = cellValue[0];
                                    if (fc == c)
                                    {
                                        dataGrid.CurrentCell = dataGrid.Rows[i].Cells[columnName];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" dataGrid_KeyPress(object sender, KeyPressEventArgs e) ", ex);
            }
        }

        #region F1Help Members

        /// <summary>
        /// Both arguments are ignored; the application's help opens whatever the context.
        /// </summary>
        public void OpenHelp(Object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        #endregion

        /// <summary>
        /// Each call builds a new strip and replaces the grid's menu and the field, so items must
        /// be added to the returned strip.
        /// </summary>
        public ContextMenuStrip InitGridContextMenuStrip(object tagValue = null)
        {
            GridContextMenuStrip = new ContextMenuStrip();
            GridContextMenuStrip.SuspendLayout();
            GridContextMenuStrip.Name = "GridContextMenuStrip";
            GridContextMenuStrip.Size = new System.Drawing.Size(119, 26);
            GridContextMenuStrip.Tag = tagValue;
            dataGrid.ContextMenuStrip = GridContextMenuStrip;
            GridContextMenuStrip.ResumeLayout(false);
            return GridContextMenuStrip;
        }

        /// <summary>
        /// The formula calculator's call after it wrote the elements of the selected rows: each row of the grid's table
        /// takes again its element's (column ElementObject) values of the number parameters that its columns name.
        /// </summary>
        public void RefreshFormulaCalculatorForm()
        {
            // Only a DataView source is refreshed; grouped mode binds DataTable objects, so the
            // method returns at once.
            DataView view = dataGrid.DataSource as DataView;
            if (view == null || !view.Table.Columns.Contains("ElementObject"))
                return;
            foreach (DataRow row in view.Table.Rows)
            {
                Autodesk.Revit.DB.Element element = row["ElementObject"] as Autodesk.Revit.DB.Element;
                foreach (DataColumn column in view.Table.Columns)
                {
                    // Every column name is tried as a parameter name. Rows without an element, and
                    // parameters not stored as double, keep their values.
                    Autodesk.Revit.DB.Parameter parameter = element == null ? null : element.LookupParameter(column.ColumnName);
                    if (parameter != null && parameter.StorageType == Autodesk.Revit.DB.StorageType.Double)
                        row[column] = parameter.AsDouble();
                }
            }
        }

        /// <summary>
        /// Returns null both when no row is selected or the field is missing (logged) and when the
        /// cell itself holds null, so callers cannot tell these cases apart.
        /// </summary>
        public object GetSelectedValue(string fieldName)
        {
            try
            {
                return dataGrid.SelectedRows[0].Cells[fieldName].Value;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout: a read-only grid without row adding or deleting, a tab control that
        /// stays hidden until the grouped constructor shows it, and the wiring of every event
        /// handler used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this._msg = new System.Windows.Forms.Label();
            this.tableLayoutPanelContainer = new System.Windows.Forms.TableLayoutPanel();
            this.tabControlGroupes = new System.Windows.Forms.TabControl();
            this.TableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.tableLayoutPanelContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // TableLayoutPanel1
            // 
            this.TableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.TableLayoutPanel1.AutoSize = true;
            this.TableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TableLayoutPanel1.ColumnCount = 2;
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 0);
            this.TableLayoutPanel1.Controls.Add(this.buttonOK, 0, 0);
            this.TableLayoutPanel1.Location = new System.Drawing.Point(341, 309);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 1;
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel1.Size = new System.Drawing.Size(132, 29);
            this.TableLayoutPanel1.TabIndex = 4;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(69, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(60, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(60, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(60, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(60, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid.Location = new System.Drawing.Point(12, 12);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.Size = new System.Drawing.Size(461, 291);
            this.dataGrid.TabIndex = 3;
            this.dataGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellDoubleClick);
            this.dataGrid.SelectionChanged += new System.EventHandler(this.dgData_SelectionChanged);
            this.dataGrid.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dataGrid_KeyPress);
            // 
            // _msg
            // 
            this._msg.AutoSize = true;
            this._msg.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._msg.Location = new System.Drawing.Point(3, 0);
            this._msg.Name = "_msg";
            this._msg.Size = new System.Drawing.Size(35, 13);
            this._msg.TabIndex = 5;
            this._msg.Text = "label1";
            // 
            // tableLayoutPanelContainer
            // 
            this.tableLayoutPanelContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tableLayoutPanelContainer.AutoSize = true;
            this.tableLayoutPanelContainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelContainer.ColumnCount = 3;
            this.tableLayoutPanelContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelContainer.Controls.Add(this._msg, 0, 0);
            this.tableLayoutPanelContainer.Location = new System.Drawing.Point(12, 322);
            this.tableLayoutPanelContainer.Name = "tableLayoutPanelContainer";
            this.tableLayoutPanelContainer.RowCount = 1;
            this.tableLayoutPanelContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelContainer.Size = new System.Drawing.Size(41, 13);
            this.tableLayoutPanelContainer.TabIndex = 6;
            // 
            // tabControlGroupes
            // 
            this.tabControlGroupes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlGroupes.Location = new System.Drawing.Point(2, 1);
            this.tabControlGroupes.Name = "tabControlGroupes";
            this.tabControlGroupes.SelectedIndex = 0;
            this.tabControlGroupes.Size = new System.Drawing.Size(483, 305);
            this.tabControlGroupes.TabIndex = 7;
            this.tabControlGroupes.Visible = false;
            this.tabControlGroupes.SelectedIndexChanged += new System.EventHandler(this.tabControlGroupes_SelectedIndexChanged);
            // 
            // FormShowData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(485, 350);
            this.Controls.Add(this.TableLayoutPanel1);
            this.Controls.Add(this.tableLayoutPanelContainer);
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this.tabControlGroupes);
            this.Name = "FormShowData";
            this.ShowIcon = false;
            this.Text = "ShowData";
            this.Load += new System.EventHandler(this.FormShowData_Load);
            this.Shown += new System.EventHandler(this.FormShowData_Shown);
            this.TableLayoutPanel1.ResumeLayout(false);
            this.TableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.tableLayoutPanelContainer.ResumeLayout(false);
            this.tableLayoutPanelContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
