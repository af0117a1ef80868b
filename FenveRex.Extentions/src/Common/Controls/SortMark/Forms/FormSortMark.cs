/*
 * Shows and edits one sort mark preset at a time as a dialog view: the preset list, the sort
 * levels moved from the offered parameters into the chosen list, and the numbering fields. Preset
 * commands are raised as events for a handler outside the form, some only after the shown fields
 * have been written into the selected preset. Changing the selection raises ConfigurationChanged
 * rather than loading the preset here. LoadConfigurations must fill the list before
 * SetConfiguration can find a preset. OK writes the fields and the form's own settings into the
 * selected preset and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.ConfigurationFiles;
using FenveRex.Extentions.Common.Controls.SortMark.Config;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.SortMark.Forms
{
    /// <summary>
    /// The sort mark dialog: a preset (with new, save, delete, rename and set default, which its
    /// presenter carries out), the sort levels chosen from the offered parameters, and how the
    /// numbers are formed. OK writes the settings to the selected preset, SelectedConfiguration.
    /// </summary>
    public class FormSortMark : Form, IConfigurationView<DeserializedObjectFromFile<SMConfig>>
    {
        public event EventHandler ConfigurationChanged;
        public event EventHandler NewConfiguration;
        public event EventHandler SaveConfiguration;
        public event EventHandler DeleteConfiguration;
        public event EventHandler RenameConfiguration;
        public event EventHandler SetDefaultConfiguration;

        /// <summary>
        /// When set, the dialog opens with its top-left corner at the mouse pointer instead of
        /// centred.
        /// </summary>
        public bool SetFormLocationByMouse { get; set; }
        public UIApplication _uiApp;
        /// <summary>
        /// Copied into the selected preset on OK.
        /// </summary>
        public bool EnableEnums { get; set; }
        public SMPredefinedParameters PredefinedParameters { get; set; }
        /// <summary>
        /// Passed to the preset's SetSortByLines on OK; true unless a caller changes it.
        /// </summary>
        public bool setSortByLines = true;

        private readonly SMParameters _parameters;
        /// <summary>
        /// True while the preset list is rebuilt, so the selection changes this causes raise no
        /// events.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Backs EnableSubNumbering; it is also copied into the preset on OK.
        /// </summary>
        private bool _enableSubNumbering;

        public ComboBox comboBoxConfigurations;
        public Button buttonNew, buttonSave, buttonDelete, buttonRename, buttonSetDefault;
        public ListBox listBoxParameters, listBoxSortParameters;
        public Button buttonAdd, buttonRemove, buttonUp, buttonDown, buttonDirection;
        public TextBox textBoxPrefix, textBoxSuffix;
        public NumericUpDown numericStart, numericStep, numericDigits;
        public CheckBox checkBoxSubNumbering;
        public Label labelElements;
        public Button buttonOK, buttonCancel;

        /// <summary>
        /// parameters: the parameters offered for sorting; allElements: the whole category is
        /// numbered; elementsCount: how many elements are numbered.
        /// </summary>
        public FormSortMark(SMParameters parameters, ref SMConfig config, bool allElements, int elementsCount)
        {
            _parameters = parameters;
            // Taken from the config passed in and written onto whichever preset is selected on OK.
            PredefinedParameters = config.PredefinedParameters;
            Text = Localization.GetString("SortMark_FormCaption", "Sort mark") + " - " + config.ParameterName;

            comboBoxConfigurations = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true, Location = new Point(12, 12), Width = 250 };
            buttonNew = NewButton("globalCaptionNew", "New", 270, 11, 60);
            buttonSave = NewButton("globalCaptionSave", "Save", 332, 11, 60);
            buttonDelete = NewButton("globalCaptionDelete", "Delete", 394, 11, 60);
            buttonRename = NewButton("globalCaptionRename", "Rename", 456, 11, 60);
            buttonSetDefault = NewButton("globalCaptionSetDefault", "Default", 518, 11, 60);

            listBoxParameters = new ListBox { Location = new Point(12, 44), Size = new Size(250, 260) };
            listBoxSortParameters = new ListBox { Location = new Point(328, 44), Size = new Size(250, 260) };
            buttonAdd = NewButton(null, ">", 270, 80, 50);
            buttonRemove = NewButton(null, "<", 270, 110, 50);
            buttonUp = NewButton(null, "\u2191", 270, 160, 50);
            buttonDown = NewButton(null, "\u2193", 270, 190, 50);
            buttonDirection = NewButton(null, "\u2191\u2193", 270, 240, 50);

            textBoxPrefix = new TextBox { Location = new Point(100, 314), Width = 80 };
            // These ranges bound what a preset can hold after OK, and LoadConfiguration clamps
            // stored values into them.
            numericStart = new NumericUpDown { Location = new Point(280, 314), Width = 70, Minimum = 0, Maximum = 1000000 };
            numericStep = new NumericUpDown { Location = new Point(420, 314), Width = 60, Minimum = 1, Maximum = 1000 };
            numericDigits = new NumericUpDown { Location = new Point(100, 344), Width = 80, Minimum = 1, Maximum = 10 };
            textBoxSuffix = new TextBox { Location = new Point(280, 344), Width = 70 };
            // Hidden until EnableSubNumbering is set to true.
            checkBoxSubNumbering = new CheckBox { Location = new Point(420, 344), Width = 160, Text = Localization.GetString("SortMark_SubNumbering", "Sub-numbering"), Visible = false };
            labelElements = new Label { Location = new Point(12, 380), AutoSize = true };
            labelElements.Text = (allElements ? Localization.GetString("SortMark_AllElements", "All elements of the category") : Localization.GetString("SortMark_SelectedElements", "Selected elements"))
                + ": " + elementsCount;
            buttonOK = NewButton("globalCaptionOK", "OK", 422, 400, 75);
            buttonCancel = NewButton("globalCaptionCancel", "Cancel", 503, 400, 75);
            // Cancel closes without touching the preset. OK has no DialogResult of its own, so its
            // handler decides whether the dialog closes.
            buttonCancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[]
            {
                comboBoxConfigurations, buttonNew, buttonSave, buttonDelete, buttonRename, buttonSetDefault,
                listBoxParameters, listBoxSortParameters, buttonAdd, buttonRemove, buttonUp, buttonDown, buttonDirection,
                NewLabel("SortMark_Prefix", "Prefix", 12, 317), textBoxPrefix, NewLabel("SortMark_Start", "Start", 200, 317), numericStart,
                NewLabel("SortMark_Step", "Step", 360, 317), numericStep, NewLabel("SortMark_Digits", "Digits", 12, 347), numericDigits,
                NewLabel("SortMark_Suffix", "Suffix", 200, 347), textBoxSuffix, checkBoxSubNumbering, labelElements, buttonOK, buttonCancel
            });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(590, 435);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            // The offered parameters are the objects themselves, ordered by display name;
            // ButtonAdd_Click takes them from here.
            listBoxParameters.Items.AddRange(parameters.OrderBy(p => p.DisplayName).Cast<object>().ToArray());

            // Shows each preset by its ConfigurationName instead of the list item's own text.
            comboBoxConfigurations.Format += (s, e) => e.Value = ((DeserializedObjectFromFile<SMConfig>)e.ListItem).Item.ConfigurationName;
            // Not applied first: by the time this fires, the new preset is already selected, and
            // applying would overwrite it with the previous preset's fields.
            comboBoxConfigurations.SelectedIndexChanged += (s, e) => Raise(ConfigurationChanged, false);
            // New, Save and Rename first write the shown fields into the current preset; Delete
            // and SetDefault do not.
            buttonNew.Click += (s, e) => Raise(NewConfiguration, true);
            buttonSave.Click += (s, e) => Raise(SaveConfiguration, true);
            buttonDelete.Click += (s, e) => Raise(DeleteConfiguration, false);
            buttonRename.Click += (s, e) => Raise(RenameConfiguration, true);
            buttonSetDefault.Click += (s, e) => Raise(SetDefaultConfiguration, false);
            buttonAdd.Click += ButtonAdd_Click;
            buttonRemove.Click += (s, e) => RemoveAt(listBoxSortParameters.SelectedIndex);
            buttonUp.Click += (s, e) => MoveSelected(-1);
            buttonDown.Click += (s, e) => MoveSelected(1);
            buttonDirection.Click += ButtonDirection_Click;
            buttonOK.Click += ButtonOK_Click;
        }

        /// <summary>
        /// Only categories that number sub-elements show the sub-numbering choice.
        /// </summary>
        public bool EnableSubNumbering
        {
            get { return _enableSubNumbering; }
            // One chained assignment sets the field and shows or hides the check box together.
            set { _enableSubNumbering = checkBoxSubNumbering.Visible = value; }
        }

        public DeserializedObjectFromFile<SMConfig> SelectedConfiguration
        {
            // Null when nothing is selected.
            get { return comboBoxConfigurations.SelectedItem as DeserializedObjectFromFile<SMConfig>; }
            set { SetConfiguration(value); }
        }

        public void LoadConfigurations(IEnumerable<DeserializedObjectFromFile<SMConfig>> configurations)
        {
            _loading = true;
            // Clearing and refilling can change the selection; _loading keeps that from raising
            // ConfigurationChanged.
            comboBoxConfigurations.Items.Clear();
            foreach (var configuration in configurations)
            {
                comboBoxConfigurations.Items.Add(configuration);
            }
            _loading = false;
        }

        /// <summary>
        /// Shows the preset's settings; sort levels on parameters not offered here are dropped.
        /// </summary>
        public void LoadConfiguration(DeserializedObjectFromFile<SMConfig> configuration)
        {
            if (configuration == null)
            {
                return;
            }
            SMConfig config = configuration.Item;
            // This changes the preset object itself, not only what is shown.
            config.FixAndRemoveNonAvailableParams(_parameters);
            listBoxSortParameters.Items.Clear();
            foreach (SMSortParameter sortParameter in config.SortParameters)
            {
                // The levels are copies, so toggling direction before any apply leaves the
                // preset's own levels as they were. After ApplyToSelected, the list's objects
                // become the preset's levels.
                listBoxSortParameters.Items.Add(new SMSortParameter { Parameter = sortParameter.Parameter, Descending = sortParameter.Descending });
            }
            textBoxPrefix.Text = config.Prefix;
            textBoxSuffix.Text = config.Suffix;
            // Clamped because NumericUpDown throws when Value is set outside Minimum and Maximum.
            // For example, a stored Step of 0 shows as 1, and Digits 15 shows as 10.
            numericStart.Value = Math.Max(numericStart.Minimum, Math.Min(numericStart.Maximum, config.StartNumber));
            numericStep.Value = Math.Max(numericStep.Minimum, Math.Min(numericStep.Maximum, config.Step));
            numericDigits.Value = Math.Max(numericDigits.Minimum, Math.Min(numericDigits.Maximum, config.Digits));
            checkBoxSubNumbering.Checked = config.UseSubNumbering;
        }

        /// <summary>
        /// Selects the preset of the same name (the list holds fresh copies after each reload).
        /// </summary>
        public void SetConfiguration(DeserializedObjectFromFile<SMConfig> item)
        {
            if (item == null)
            {
                return;
            }
            var match = comboBoxConfigurations.Items.Cast<DeserializedObjectFromFile<SMConfig>>()
                .FirstOrDefault(c => c == item || c.Item.ConfigurationName == item.Item.ConfigurationName);
            if (match == null)
            {
                return;
            }
            // Re-selecting the current item fires no SelectedIndexChanged, so it is reloaded here.
            // A different item is left to the ConfigurationChanged raised by the selection change.
            if (comboBoxConfigurations.SelectedItem == match)
            {
                LoadConfiguration(match);
            }
            else
            {
                comboBoxConfigurations.SelectedItem = match;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (SetFormLocationByMouse)
            {
                StartPosition = FormStartPosition.Manual;
                // The top-left corner goes to the pointer, in screen coordinates.
                Location = Cursor.Position;
            }
        }

        /// <summary>
        /// Writes the shown settings to the selected preset.
        /// </summary>
        private void ApplyToSelected()
        {
            if (SelectedConfiguration == null)
            {
                return;
            }
            SMConfig config = SelectedConfiguration.Item;
            // The shown levels, including their Descending flags, replace the preset's list.
            config.SortParameters = listBoxSortParameters.Items.Cast<SMSortParameter>().ToList();
            config.Prefix = textBoxPrefix.Text;
            config.Suffix = textBoxSuffix.Text;
            // The casts from decimal are exact, since these controls show no decimal places and
            // their ranges fit in an int.
            config.StartNumber = (int)numericStart.Value;
            config.Step = (int)numericStep.Value;
            config.Digits = (int)numericDigits.Value;
            config.UseSubNumbering = checkBoxSubNumbering.Checked;
        }

        private void Raise(EventHandler handler, bool applyFirst)
        {
            // Nothing is raised while loading or when no handler is attached, and then nothing is
            // applied either.
            if (_loading || handler == null)
            {
                return;
            }
            if (applyFirst)
            {
                ApplyToSelected();
            }
            handler(this, EventArgs.Empty);
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            var parameter = listBoxParameters.SelectedItem as SMParameter;
            // A parameter already in the sort list (the same object) is not added twice, and
            // nothing happens without a selection.
            if (parameter != null && !listBoxSortParameters.Items.Cast<SMSortParameter>().Any(s => s.Parameter == parameter))
            {
                listBoxSortParameters.Items.Add(new SMSortParameter { Parameter = parameter });
            }
        }

        private void RemoveAt(int index)
        {
            // SelectedIndex is -1 when nothing is selected, and that case is ignored.
            if (index >= 0)
            {
                listBoxSortParameters.Items.RemoveAt(index);
            }
        }

        private void MoveSelected(int offset)
        {
            int index = listBoxSortParameters.SelectedIndex;
            int target = index + offset;
            // Moves stay inside the list: Up on the first level or Down on the last does nothing.
            // Otherwise the item moves one place and stays selected.
            if (index < 0 || target < 0 || target >= listBoxSortParameters.Items.Count)
            {
                return;
            }
            object item = listBoxSortParameters.Items[index];
            listBoxSortParameters.Items.RemoveAt(index);
            listBoxSortParameters.Items.Insert(target, item);
            listBoxSortParameters.SelectedIndex = target;
        }

        private void ButtonDirection_Click(object sender, EventArgs e)
        {
            int index = listBoxSortParameters.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            var sortParameter = (SMSortParameter)listBoxSortParameters.Items[index];
            sortParameter.Descending = !sortParameter.Descending;
            // Writing the item back makes the list box redraw its text for the changed object.
            listBoxSortParameters.Items[index] = sortParameter;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Without a selected preset, the click does nothing and the dialog stays open.
            if (SelectedConfiguration == null)
            {
                return;
            }
            ApplyToSelected();
            SMConfig config = SelectedConfiguration.Item;
            config.PredefinedParameters = PredefinedParameters;
            config.EnableSubNumbering = EnableSubNumbering;
            config.EnableEnums = EnableEnums;
            config.SetSortByLines(setSortByLines);
            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        private Button NewButton(string key, string text, int x, int y, int width)
        {
            // A null key uses the text as it is, as the arrow buttons do.
            return new Button { Text = key == null ? text : Localization.GetString(key, text), Location = new Point(x, y), Width = width };
        }

        private static Label NewLabel(string key, string text, int x, int y)
        {
            return new Label { Text = Localization.GetString(key, text), Location = new Point(x, y), AutoSize = true };
        }
    }
}
