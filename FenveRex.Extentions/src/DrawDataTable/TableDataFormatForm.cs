/*
 * Builds a small dialog over a DataGridView and, on OK, turns the grid into the arguments of
 * InitializeTable.DrawDataTable. Column widths are converted from pixels to feet, alignments are
 * mapped from the grid's cell styles, cell texts are taken as displayed, and sizes come from the
 * chosen TextNoteType. All values are read from the controls before the form closes and are
 * captured in a closure, so the drawing can run later through the task executor without touching
 * the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;
using Tallenex.Mui;

namespace FenveRex.Extentions.DrawDataTable
{
    /// <summary>
    /// Asks how a grid is drawn as a table in the active view (its name, text type, rows per part,
    /// row height and whether it replaces the table already drawn there) and on OK hands the
    /// drawing to the task executor (the modeless one, or at once when none is given).
    /// The grid's visible columns in display order are the table's columns, its header texts the
    /// first row and its rows the others; the last row is drawn as the footer.
    /// </summary>
    public class TableDataFormatForm : Form
    {
        /// <summary>Pixels of the grid per foot on paper (96 pixels an inch).</summary>
        private const double PixelsPerFoot = 96.0 * 12.0;
        /// <summary>The text height when the text type gives none: 2.5 mm.</summary>
        private const double DefaultTextSize = 2.5 / 304.8;

        /// <summary>
        /// Read when OK is clicked and passed to the drawing unchanged, so it must be set before
        /// then.
        /// </summary>
        public bool initTransaction4Modless;

        private readonly DataGridView _dgData;
        private readonly UIApplication _uiApp;
        /// <summary>
        /// Runs the drawing action; when null, the action runs directly after the form closes.
        /// </summary>
        private readonly Action<Action> _taskExecutor;
        /// <summary>
        /// Sorted by name; the combo box lists the names in the same order, so a selected index is
        /// also an index into this list.
        /// </summary>
        private readonly List<TextNoteType> _textNoteTypes;

        public TextBox textBoxName;
        public ComboBox comboBoxTextType;
        public NumericUpDown numericUpDownRowsPerTable;
        public NumericUpDown numericUpDownRowHeightFactor;
        public CheckBox checkBoxUpdate;
        public CheckBox checkBoxWrap;
        public Button buttonOK;
        public Button buttonCancel;

        public TableDataFormatForm(DataGridView dgData, UIApplication uiApp, Action<Action> taskExecutor)
            : this(dgData, uiApp, string.Empty, taskExecutor)
        {
        }

        public TableDataFormatForm(DataGridView dgData, UIApplication uiApp, string caption, Action<Action> taskExecutor)
        {
            _dgData = dgData;
            _uiApp = uiApp;
            _taskExecutor = taskExecutor;
            _textNoteTypes = new FilteredElementCollector(uiApp.ActiveUIDocument.Document).OfClass(typeof(TextNoteType))
                .Cast<TextNoteType>().OrderBy(t => t.Name).ToList();
            // Grid rows without the grid's new row, at least 1, e.g. 25 data rows give 25; this is
            // both the default and the largest rows-per-part value.
            int rows = Math.Max(1, dgData.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));

            Text = Localization.GetString("TableDataFormatForm");
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 7, Padding = new Padding(8) };
            textBoxName = new TextBox { Name = "textBoxName", Text = caption ?? string.Empty, Width = 200 };
            comboBoxTextType = new ComboBox { Name = "comboBoxTextType", DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            comboBoxTextType.Items.AddRange(_textNoteTypes.Select(t => (object)t.Name).ToArray());
            if (comboBoxTextType.Items.Count > 0)
                comboBoxTextType.SelectedIndex = 0;
            // Maximum is assigned before Value in the initializer, so Value never exceeds the
            // allowed range.
            numericUpDownRowsPerTable = new NumericUpDown { Name = "numericUpDownRowsPerTable", Minimum = 1, Maximum = Math.Max(rows, 1), Value = rows };
            numericUpDownRowHeightFactor = new NumericUpDown { Name = "numericUpDownRowHeightFactor", Minimum = 1, Maximum = 5, DecimalPlaces = 1, Increment = 0.1m, Value = 1.5m };
            checkBoxUpdate = new CheckBox { Name = "checkBoxUpdate", Text = "checkBoxUpdate", AutoSize = true };
            checkBoxWrap = new CheckBox { Name = "checkBoxWrap", Text = "checkBoxWrap", AutoSize = true };
            buttonOK = new Button { Name = "buttonOK", Text = "OK" };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttonOK.Click += ButtonOK_Click;
            layout.Controls.Add(new Label { Text = "labelName", AutoSize = true }, 0, 0);
            layout.Controls.Add(textBoxName, 1, 0);
            layout.Controls.Add(new Label { Text = "labelTextType", AutoSize = true }, 0, 1);
            layout.Controls.Add(comboBoxTextType, 1, 1);
            layout.Controls.Add(new Label { Text = "labelRowsPerTable", AutoSize = true }, 0, 2);
            layout.Controls.Add(numericUpDownRowsPerTable, 1, 2);
            layout.Controls.Add(new Label { Text = "labelRowHeightFactor", AutoSize = true }, 0, 3);
            layout.Controls.Add(numericUpDownRowHeightFactor, 1, 3);
            layout.Controls.Add(checkBoxUpdate, 1, 4);
            layout.Controls.Add(checkBoxWrap, 1, 5);
            layout.Controls.Add(buttonOK, 0, 6);
            layout.Controls.Add(buttonCancel, 1, 6);
            Controls.Add(layout);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(360, 230);
            StartPosition = FormStartPosition.CenterScreen;
            Localization.SetControlsText(this);
        }

        /// <summary>The columns that are drawn: the visible ones, in display order.</summary>
        public List<DataFormattingSettings> GetFormattingSettings()
        {
            var settings = new List<DataFormattingSettings>();
            foreach (DataGridViewColumn column in _dgData.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex))
            {
                // The alignment's name is tested by suffix, e.g. MiddleRight gives right,
                // TopCenter gives centre, and anything else, NotSet included, gives left.
                string alignment = column.DefaultCellStyle.Alignment.ToString();
                // Width is pixels divided by 1152, e.g. a 192-pixel column gives 0.1667 ft (2 in).
                settings.Add(new DataFormattingSettings
                {
                    ColumnName = column.Name,
                    HeaderText = column.HeaderText,
                    Width = column.Width / PixelsPerFoot,
                    Alignment = (int)(alignment.EndsWith("Right") ? TextAlignFlags.TEF_ALIGN_RIGHT
                        : alignment.EndsWith("Center") ? TextAlignFlags.TEF_ALIGN_CENTER : TextAlignFlags.TEF_ALIGN_LEFT)
                });
            }
            return settings;
        }

        /// <summary>The header texts, then the texts of the grid's rows as the grid shows them.</summary>
        public List<List<string>> GetData(List<DataFormattingSettings> settings)
        {
            var data = new List<List<string>> { settings.Select(s => s.HeaderText).ToList() };
            // The grid's new row is skipped, so only real rows become table rows.
            foreach (DataGridViewRow row in _dgData.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow))
            {
                data.Add(settings.Select(s =>
                {
                    // Cells are found by column name, and FormattedValue gives the text the grid
                    // displays, formatting included; null becomes an empty string.
                    object value = row.Cells[s.ColumnName].FormattedValue;
                    return value == null ? string.Empty : value.ToString();
                }).ToList());
            }
            return data;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            List<DataFormattingSettings> settings = GetFormattingSettings();
            // With no visible column nothing is drawn and the form stays open.
            if (settings.Count == 0)
                return;
            List<List<string>> data = GetData(settings);
            // With no selected type, as when the document has no text types, textType is null for
            // header, body and footer.
            TextNoteType textType = comboBoxTextType.SelectedIndex >= 0 ? _textNoteTypes[comboBoxTextType.SelectedIndex] : null;
            double textSize = DefaultTextSize;
            Parameter size = textType == null ? null : ParameterUtils.GetParameter(textType, BuiltInParameter.TEXT_SIZE);
            // TEXT_SIZE is used only when it is a positive double; otherwise the height is 2.5 mm
            // in feet (about 0.0082).
            if (size != null && size.StorageType == StorageType.Double && size.AsDouble() > 0)
                textSize = size.AsDouble();
            double rowHeightFactor = (double)numericUpDownRowHeightFactor.Value;
            int rowsPerTable = (int)numericUpDownRowsPerTable.Value;

            var textTypes = new TableTextTypes { headerType = textType, textType = textType, footerType = textType };
            var dimensions = new TableDimensions();
            dimensions.fontParameters.headerSize = textSize;
            dimensions.fontParameters.textSize = textSize;
            dimensions.fontParameters.footerSize = textSize;
            // Padding is a quarter of the text height, e.g. 2.5 mm text gives 0.625 mm.
            dimensions.fontParameters.headerPadding = textSize / 4;
            dimensions.fontParameters.textPadding = textSize / 4;
            dimensions.fontParameters.footerPadding = textSize / 4;
            dimensions.cellsWidthArray = settings.Select(s => s.Width).ToList();
            dimensions.dimensionsWidthArray = settings.Select(s => s.Width).ToList();
            // A height for every row drawn, the header repeated at the top of each part included.
            int parts = (int)Math.Ceiling((double)(data.Count - 1) / rowsPerTable);
            // Each row is the text height times the factor plus half a text height, e.g. 2.5 mm at
            // 1.5 gives 3.75 + 1.25 = 5 mm. With 25 data rows and 10 per part, parts = ceil(25 /
            // 10) = 3, and the list holds 26 + 3 = 29 heights.
            dimensions.tableHeightArray = Enumerable.Repeat(textSize * rowHeightFactor + textSize / 2, data.Count + parts).ToList();
            // Headers are always centred; body cells follow their column's alignment.
            List<int> headerAlignment = settings.Select(s => (int)TextAlignFlags.TEF_ALIGN_CENTER).ToList();
            List<int> textAlignment = settings.Select(s => s.Alignment).ToList();

            // Control values are copied into locals here, so the closure below does not read the
            // form after it has closed.
            bool update = checkBoxUpdate.Checked;
            bool wrap = checkBoxWrap.Checked;
            string name = textBoxName.Text.Trim();
            bool initTransaction = initTransaction4Modless;
            // The view is taken now, so the table goes to the view active at OK even if the
            // executor runs later.
            Autodesk.Revit.DB.View view = _uiApp.ActiveUIDocument.Document.ActiveView;
            UIApplication uiApp = _uiApp;
            Action draw = () => InitializeTable.DrawDataTable(uiApp, update, view, name, data, headerAlignment, textAlignment,
                textTypes, wrap, rowHeightFactor, rowsPerTable, dimensions, settings, initTransaction);

            // The dialog closes before drawing starts; with no executor, the drawing runs
            // synchronously inside this click handler after Close.
            DialogResult = DialogResult.OK;
            Close();
            if (_taskExecutor != null)
                _taskExecutor(draw);
            else
                draw();
        }
    }
}
