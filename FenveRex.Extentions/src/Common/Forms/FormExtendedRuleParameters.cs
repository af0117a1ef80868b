using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using FenveRex.UnitUtilities;
using NordeMex.Global;

namespace FenveRex.Extentions.Common.Forms
{
    /// <summary>
    /// Edits a rule parameter set in a grid (dgData: one row per parameter, its caption, its value
    /// and the parameter itself in the hidden RuleParameter column), as the areas calculator's
    /// settings and the virtual grid's dialog show it. Values are checkboxes for booleans, buttons for
    /// button parameters, a list of its table's rows for a data source (the chosen row read back into
    /// it) and the chosen rows' names for a data set; a button click closes the dialog with an exit code (the wall picker
    /// Grow, the others SwitchPoints) for the caller to act on. OK checks the numeric values against
    /// checkRule and lets ExternalFormValidator refuse the set; Apply (buttonApply) is for the caller.
    /// </summary>
    public class FormExtendedRuleParameters : Form
    {
        private readonly Document _document;
        private readonly Func<string, double, bool> _checkRule;
        private readonly bool _readOnlyValues;

        public DataGridView dgData = new DataGridView();
        public Button buttonApply = new Button();
        public Button buttonOk = new Button();
        public Button buttonCancel = new Button();
        public bool applyPerformed;
        public bool LocateOnMousePoint;
        public FormExitCodes ExitCode = FormExitCodes.NonSaved;
        public RuleParameterSet ParameterSet;
        public VirtualGridType GridType;
        public IVirtualGridManager VirtualGridManager;

        /// <summary>
        /// Clicks on the grid's cells, after the form's own handling.
        /// </summary>
        public event DataGridViewCellEventHandler ExternalCellClickEventHandler;

        /// <summary>
        /// Called on OK with the set (sender) as the grid leaves it; setting Cancel keeps the dialog open.
        /// </summary>
        public event CancelEventHandler ExternalFormValidator;

        public FormExtendedRuleParameters(RuleParameterSet parameterSet, string title, bool readOnlyValues, Document document,
            Func<string, double, bool> checkRule, VirtualGridType gridType = VirtualGridType.Return, IVirtualGridManager vgManager = null)
        {
            _document = document;
            _checkRule = checkRule;
            _readOnlyValues = readOnlyValues;
            GridType = gridType;
            VirtualGridManager = vgManager;
            Text = title;
            Height = 500;
            StartPosition = FormStartPosition.CenterParent;

            dgData.Dock = DockStyle.Fill;
            dgData.AllowUserToAddRows = false;
            dgData.AllowUserToDeleteRows = false;
            dgData.RowHeadersVisible = false;
            dgData.Columns.Add("Caption", Tallenex.Mui.Localization.GetString("globalCaptionParameter"));
            dgData.Columns.Add("Value", Tallenex.Mui.Localization.GetString("globalCaptionValue"));
            dgData.Columns.Add("RuleParameter", "RuleParameter");
            dgData.Columns["RuleParameter"].Visible = false;
            dgData.Columns["Caption"].ReadOnly = true;
            dgData.CellClick += dgData_CellClick;
            // A value edited after an Apply is not applied yet, so OK reads the grid again.
            dgData.CellValueChanged += (s, e) => applyPerformed = false;

            buttonOk.Text = "OK";
            buttonOk.Dock = DockStyle.Right;
            buttonOk.Click += buttonOk_Click;
            buttonCancel.Text = Tallenex.Mui.Localization.GetString("globalCaptionCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Dock = DockStyle.Right;
            buttonApply.Text = Tallenex.Mui.Localization.GetString("buttonApply");
            buttonApply.Dock = DockStyle.Right;
            System.Windows.Forms.Panel buttons = new System.Windows.Forms.Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(buttonApply);
            buttons.Controls.Add(buttonOk);
            buttons.Controls.Add(buttonCancel);
            Controls.Add(dgData);
            Controls.Add(buttons);
            CancelButton = buttonCancel;
            Load += (s, e) =>
            {
                if (LocateOnMousePoint)
                {
                    StartPosition = FormStartPosition.Manual;
                    Location = Cursor.Position;
                }
            };

            BindData(parameterSet);
            InitalizeGridLook();
        }

        /// <summary>
        /// Shows the set's parameters (hidden ones left out) in the grid.
        /// </summary>
        public void BindData(RuleParameterSet parameterSet)
        {
            ParameterSet = parameterSet;
            dgData.Rows.Clear();
            if (parameterSet == null || parameterSet.RuleParameters == null)
                return;
            foreach (RuleParameter rp in parameterSet.RuleParameters)
            {
                if (rp.Hidden)
                    continue;
                // The row's cells are made before it joins the grid (Mono inserts a cell set into a row that the
                // grid holds instead of replacing it, which moves the RuleParameter out of its column).
                DataGridViewCell value = new DataGridViewTextBoxCell();
                if (rp.DataType == typeof(bool))
                {
                    bool b;
                    value = new DataGridViewCheckBoxCell { Value = bool.TryParse(rp.ValueString, out b) && b };
                }
                else if (rp.DataType == typeof(DataGridViewButtonCell))
                {
                    value = new DataGridViewButtonCell { Value = rp.ValueString };
                }
                else if (rp.DataType == typeof(DataSourceData) && rp.DataSource != null && rp.DataSource.DataTable != null)
                {
                    // A list to choose from: the table's rows by their display names (Mono's list cells show no
                    // display member of a bound table), the chosen one shown, else the first.
                    DataGridViewComboBoxCell list = new DataGridViewComboBoxCell();
                    foreach (System.Data.DataRowView item in new System.Data.DataView(rp.DataSource.DataTable, "", rp.DataSource.SortName, System.Data.DataViewRowState.CurrentRows))
                        list.Items.Add(Convert.ToString(item[rp.DataSource.DisplayName]));
                    list.Value = list.Items.Contains(rp.DataSource.SelectedDisplayName ?? "") ? rp.DataSource.SelectedDisplayName
                        : list.Items.Count > 0 ? list.Items[0] : null;
                    value = list;
                }
                else if (rp.DataType == typeof(System.Data.DataSet) && rp.DataSource != null)
                {
                    rp.SetDataSource2(ref value);
                }
                else if (!rp.Separtator)
                {
                    value.Value = rp.ValueString;
                }
                DataGridViewRow row = new DataGridViewRow();
                row.Cells.Add(new DataGridViewTextBoxCell { Value = rp.Caption });
                row.Cells.Add(value);
                row.Cells.Add(new DataGridViewTextBoxCell { Value = rp });
                dgData.Rows.Add(row);
                row.ReadOnly = _readOnlyValues || rp.ReadOnly || rp.Separtator;
            }
        }

        /// <summary>
        /// Column widths from the set; separators in bold.
        /// </summary>
        public void InitalizeGridLook()
        {
            if (ParameterSet != null)
            {
                dgData.Columns["Caption"].Width = ParameterSet.CaptionWidth;
                dgData.Columns["Value"].Width = ParameterSet.ValueWidth;
                Width = ParameterSet.CaptionWidth + ParameterSet.ValueWidth + 60;
            }
            foreach (DataGridViewRow row in dgData.Rows)
            {
                RuleParameter rp = row.Cells["RuleParameter"].Value as RuleParameter;
                if (rp != null && rp.Separtator)
                    row.DefaultCellStyle.Font = new System.Drawing.Font(dgData.Font, System.Drawing.FontStyle.Bold);
            }
        }

        public void HideButtons()
        {
            buttonApply.Visible = false;
        }

        /// <summary>
        /// Writes the grid's values into the parameters; numbers with a unit type are read in
        /// display units and kept in internal units as well.
        /// </summary>
        public void RefreshParameterSet()
        {
            dgData.EndEdit();
            foreach (DataGridViewRow row in dgData.Rows)
            {
                RuleParameter rp = row.Cells["RuleParameter"].Value as RuleParameter;
                if (rp == null || rp.Separtator || rp.DataType == typeof(DataGridViewButtonCell))
                    continue;
                string text = Convert.ToString(row.Cells["Value"].Value, CultureInfo.CurrentCulture);
                if (rp.DataType == typeof(DataSourceData) && rp.DataSource != null)
                {
                    rp.DataSource.SelectedDisplayName = text;
                    rp.UpdateDataSource(rp.Caption);
                    continue;
                }
                rp.ValueString = text;
                double value;
                if (rp.UnitType != null && _document != null && TryParse(text, out value))
                    rp.ValueDouble = MyUnit.CovertToAPI(value, _document, rp.UnitType.Value);
            }
        }

        private static bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// The name of the first numeric value that checkRule refuses; null where all may stand.
        /// </summary>
        public string GetRefusedParameter()
        {
            if (_checkRule == null)
                return null;
            foreach (DataGridViewRow row in dgData.Rows)
            {
                RuleParameter rp = row.Cells["RuleParameter"].Value as RuleParameter;
                double value;
                if (rp != null && !rp.ReadOnly && !rp.Separtator && TryParse(Convert.ToString(row.Cells["Value"].Value), out value)
                    && !_checkRule(rp.Name, value))
                    return rp.Name;
            }
            return null;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            dgData.EndEdit();
            string refused = GetRefusedParameter();
            if (refused != null)
            {
                MessageBox.Show(this, Tallenex.Mui.Localization.GetString("messageValueNotAllowed") + ": " + refused);
                return;
            }
            RefreshParameterSet();
            if (ExternalFormValidator != null)
            {
                CancelEventArgs args = new CancelEventArgs();
                ExternalFormValidator(ParameterSet, args);
                if (args.Cancel)
                    return;
            }
            ExitCode = FormExitCodes.OK_Exit;
            DialogResult = DialogResult.OK;
        }

        private void dgData_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && dgData.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewButtonCell
                && !dgData.Rows[e.RowIndex].ReadOnly)
            {
                RuleParameter rp = dgData.Rows[e.RowIndex].Cells["RuleParameter"].Value as RuleParameter;
                ExitCode = rp != null && rp.Name == "boundingWallPicker" ? FormExitCodes.Grow : FormExitCodes.SwitchPoints;
                DialogResult = DialogResult.Retry;
                return;
            }
            if (ExternalCellClickEventHandler != null)
                ExternalCellClickEventHandler(sender, e);
        }
    }
}
