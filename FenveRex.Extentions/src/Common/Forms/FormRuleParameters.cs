/*
 * Shows a rule parameter set as a two-column grid, captions read-only and values editable unless
 * the caller or the parameter says otherwise. Edited values go back to the parameters either when
 * the form closes with OK or when an owner calls RefreshParameterSet directly. Each row keeps its
 * RuleParameter in Tag, which is how the write-back finds the parameter again.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.UnitUtilities;

namespace FenveRex.Extentions.Common.Forms
{
    /// <summary>
    /// Edits a rule parameter set: one row per parameter, its caption and its value (in the
    /// document's display units where the parameter has a unit type). OK writes the values back
    /// into ParameterSet; separators are shown as caption rows without a value.
    /// </summary>
    public class FormRuleParameters : Form
    {
        private readonly Document _document;
        private readonly DataGridView _grid = new DataGridView();

        public RuleParameterSet ParameterSet;

        public FormRuleParameters(RuleParameterSet parameterSet, string title, bool readOnlyValues, Document document)
        {
            ParameterSet = parameterSet;
            _document = document;
            Text = title;
            // The width is the two column widths plus a margin of 60, e.g. 200 + 90 + 60 = 350;
            // without a set it is 300 + 60 = 360.
            Width = (parameterSet != null ? parameterSet.CaptionWidth + parameterSet.ValueWidth : 300) + 60;
            Height = 300;
            StartPosition = FormStartPosition.CenterParent;

            _grid.Dock = DockStyle.Fill;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.RowHeadersVisible = false;
            _grid.Columns.Add("Caption", Tallenex.Mui.Localization.GetString("globalCaptionParameter"));
            _grid.Columns.Add("Value", Tallenex.Mui.Localization.GetString("globalCaptionValue"));
            _grid.Columns[0].ReadOnly = true;
            _grid.Columns[0].Width = parameterSet != null ? parameterSet.CaptionWidth : 200;
            _grid.Columns[1].Width = parameterSet != null ? parameterSet.ValueWidth : 90;
            _grid.Columns[1].ReadOnly = readOnlyValues;
            if (parameterSet != null && parameterSet.RuleParameters != null)
            {
                foreach (RuleParameter rp in parameterSet.RuleParameters)
                {
                    // Hidden parameters get no row, so RefreshParameterSet never touches them.
                    if (rp.Hidden) continue;
                    // Separator rows show their caption with an empty value and are read-only, and
                    // the write-back skips them.
                    int row = _grid.Rows.Add(rp.Caption, rp.Separtator ? null : rp.ValueString);
                    _grid.Rows[row].Tag = rp;
                    _grid.Rows[row].ReadOnly = rp.ReadOnly || rp.Separtator;
                }
            }

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = Tallenex.Mui.Localization.GetString("globalCaptionCancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            System.Windows.Forms.Panel buttons = new System.Windows.Forms.Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(_grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            // Cancel or closing the window leaves the set as it was; only a close with OK writes
            // the values.
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) RefreshParameterSet(); };
        }

        /// <summary>
        /// Writes the grid's values into the parameters; a value with a unit type is read in
        /// display units and kept in internal units as well.
        /// </summary>
        public void RefreshParameterSet()
        {
            // Commits the cell still being edited; otherwise the last typed value would not yet be
            // in the cell's Value.
            _grid.EndEdit();
            foreach (DataGridViewRow row in _grid.Rows)
            {
                RuleParameter rp = row.Tag as RuleParameter;
                if (rp == null || rp.Separtator) continue;
                // An empty cell reads as an empty string.
                string text = Convert.ToString(row.Cells[1].Value);
                rp.ValueString = text;
                double value;
                // The current culture is tried first, then the invariant one, so both 2,5 under a
                // comma culture and 2.5 parse; text that parses in neither leaves ValueDouble as
                // it was while ValueString still takes the new text.
                if (rp.UnitType != null && _document != null &&
                    (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ||
                     double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    rp.ValueDouble = MyUnit.CovertToAPI(value, _document, rp.UnitType.Value);
                }
            }
        }
    }
}
