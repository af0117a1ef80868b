/*
 * Collects the name, type, group and instance flag of a new shared parameter and hands them back
 * as a ParameterInfo once the dialog closes with OK. The parameterless constructor builds the
 * controls and loads the settings. The document constructor then stores its inputs and calls
 * InitForParameterAdd. That method fills the group list and either a discipline list, whose
 * selection refills the type list, or a single flat type list. Typing a name that is already a key
 * in ExitingParameters fills in that parameter's group, type and instance flag. OK validates the
 * inputs, builds ParameterForCreation and saves the settings.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using NordeMex.ElementExtentions;

using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls.DataReader;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Utilities;
using MyGUI = Tallenex.Gui.MyGUI;
#endregion

namespace FenveRex.Extentions.Forms
{
    public partial class FormAddSharedParameter : Form, F1Help
    {
        #region Fields

        /// <summary>
        /// Loaded in the constructor and replaced when the settings dialog returns OK. Its changes
        /// are saved only when this dialog also closes through OK.
        /// </summary>
        private SharedParametersSettings _settings;

        /// <summary>
        /// Maps each group display name shown in comboBoxParameterGroup to its built-in group.
        /// buttonOk_Click and CreateParameteDataForSelection look the selected text up here.
        /// </summary>
        Dictionary<string, Autodesk.Revit.DB.BuiltInParameterGroup> _standartGroupeNames;
        /// <summary>
        /// Full list of type names and types. It is used to check the chosen type name and to
        /// resolve it to a ParameterType, even when the combo was filled from a discipline.
        /// </summary>
        List<NameParameterType> _parameterTypes;
        /// <summary>
        /// When null or empty, the form hides the discipline controls and lists every type in one
        /// flat list.
        /// </summary>
        Dictionary<Autodesk.Revit.DB.UnitGroup, Dictionary<string, Autodesk.Revit.DB.ParameterType>> _groupedParameters;
        /// <summary>
        /// Maps discipline display text back to its UnitGroup key. It must be filled before a
        /// discipline is selected, because selecting one reads it.
        /// </summary>
        Dictionary<string, UnitGroup> unitGroupDic;

        /// <summary>
        /// Keyed by parameter name. textBoxName_TextChanged looks up the trimmed text here to
        /// prefill the other fields.
        /// </summary>
        Dictionary<string, SharedParameterInfo> _exitingParameters;

        /// <summary>
        /// Stays null unless OK passes every check.
        /// </summary>
        private ParameterInfo _parameterForCreation;

        Autodesk.Revit.DB.Document _document;
        #endregion

        #region Properties

        public ParameterInfo ParameterForCreation
        {
            get { return _parameterForCreation; }
        }

        public SharedParametersSettings Settings
        {
            get { return _settings; }
        }

        public Dictionary<string, SharedParameterInfo> ExitingParameters
        {
            // Creates and keeps an empty dictionary on first read, so callers never get null.
            get { return _exitingParameters ?? (_exitingParameters = new Dictionary<string, SharedParameterInfo>()); }
            set { _exitingParameters = value; }
        }
        #endregion

        #region Constructors
        public FormAddSharedParameter()
        {
            InitializeComponent();
            checkBoxInstanse.Text = Mui.Localization.GetString("globalCaptionIsInstance");            

            Mui.Localization.SetControlsText(this);

            _settings = SharedParametersSettings.OpenSettings();
        }

        bool _isLoaded = true;

        /// <summary>
        /// Runs this() first, so the controls and settings exist before the fields are stored and
        /// the lists are filled.
        /// </summary>
        public FormAddSharedParameter(Autodesk.Revit.DB.Document document, Dictionary<string, SharedParameterInfo> existingParameters, 
            Dictionary<Autodesk.Revit.DB.UnitGroup, Dictionary<string, Autodesk.Revit.DB.ParameterType>> groupedParameters)
            : this()
        {
            _document = document;
            _exitingParameters = existingParameters;
            _groupedParameters = groupedParameters;
            InitForParameterAdd();
        }        

        #endregion        
        
        #region EventHelpers
        internal void InitForParameterAdd()
        {
            FillComboBoxParameterGroup();

            // Both branches load _parameterTypes. Only the discipline branch defers filling the
            // type combo to the discipline selection.
            if (_groupedParameters != null && _groupedParameters.Count > 0)
            {
                _parameterTypes = UnitTypeEnumerator.GetParameterTypesAndNames();
                FillComboBoxDiscipline();
            }
            else if (_groupedParameters == null || (_groupedParameters != null && _groupedParameters.Count == 0))
            {
                _parameterTypes = UnitTypeEnumerator.GetParameterTypesAndNames();
                comboBoxDiscipline.Visible = false;
                labelDiscipline.Visible = false;
                FillComboBoxParameterType(_parameterTypes);
            }
        }

        private void comboBoxDiscipline_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any failed lookup or null selection is swallowed. Because the list is cleared only
            // inside FillComboBoxParameterType, the type combo then keeps its previous items.
            try { FillComboBoxParameterType(_groupedParameters[this.unitGroupDic[this.comboBoxDiscipline.SelectedItem.ToString()]]); }
            catch { }
        }

        private delegate void SetAutoSourceCallBack(AutoCompleteStringCollection autosource);
        /// <summary>
        /// Marshals the assignment to the UI thread through Invoke when called from another thread.
        /// </summary>
        void AssignAutoCompleteCustomSourceForSearchTextBox(AutoCompleteStringCollection autosource)
        {
            if (this.textBoxName.InvokeRequired)
            {
                SetAutoSourceCallBack d = new SetAutoSourceCallBack(AssignAutoCompleteCustomSourceForSearchTextBox);
                this.Invoke(d, autosource);
            }
            else
            {
                this.textBoxName.AutoCompleteCustomSource = autosource;
            }
        }

        private void FormAddParameter_Load(object sender, EventArgs e)
        {
            // Skips the localization and positioning while the form is hosted in the designer.
            if (!this.DesignMode)
            {
                Text = Mui.Localization.GetString("globalCaptionCreateNewSharedParameter");
                MyGUI.SetFormLocationByMouse(this);
            }
        }
        
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The checks run in order: name present, name valid, group chosen, type chosen. The
            // first one that fails shows its message and leaves the dialog open.
            if (!string.IsNullOrWhiteSpace(textBoxName.Text.Trim()))
            {
                if (FamilySymbolUtilities.CheckForValidName(textBoxName.Text.Trim(), false))
                    {
                        if (comboBoxParameterGroup.SelectedItem != null)
                        {
                            if (comboBoxParameterType.SelectedItem != null)
                            {
                                // Shows no message when it fails, so the dialog simply stays open.
                                // In discipline mode the combo text must also appear among the
                                // _parameterTypes names for OK to proceed.
                                if (_parameterTypes != null && _parameterTypes.Any(x => x.Name == comboBoxParameterType.Text) && _standartGroupeNames !=null && _standartGroupeNames.ContainsKey(comboBoxParameterGroup.Text))
                                {
                                    CreateParameteDataForSelection();
                                    _settings.Save();
                                    DialogResult = DialogResult.OK;
                                }
                            }
                            else MessageBox.Show(Mui.Localization.GetString("messagePleaseSelectParameterType"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                            MessageBox.Show(Mui.Localization.GetString("messagePleaseSelectParameterGroup"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                else
                    MessageBox.Show(Mui.Localization.GetString("messageValidSymbols1"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
                MessageBox.Show(Mui.Localization.GetString("messagePleaseEnterName"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            // Passes the current settings in and adopts the edited copy only if that dialog
            // returns OK.
            FormSharedParameterCreationSettings f2 = new FormSharedParameterCreationSettings(_settings, _document);
            if (f2.ShowDialog() == DialogResult.OK)
            {
                _settings = f2.Settings;
            }
        }
        #endregion

        #region Methods
        private void CreateParameteDataForSelection()
        {
            _parameterForCreation = new ParameterInfo();
            _parameterForCreation.Name = textBoxName.Text.Trim();
            _parameterForCreation.IsShared = true;
            _parameterForCreation.Instance = checkBoxInstanse.Checked;
            // Resolves the type by display name. If no name matches, this method leaves
            // ParameterType unassigned.
            NameParameterType NPT = _parameterTypes.Where(pT => pT.Name == comboBoxParameterType.SelectedItem.ToString()).FirstOrDefault();
            if (NPT != null)
                _parameterForCreation.ParameterType = NPT.Type;
            // The indexer cannot throw here because buttonOk_Click already checked that the group
            // text is a key. The text of a DropDownList equals its selected item.
            _parameterForCreation.ParameterGroup = _standartGroupeNames[comboBoxParameterGroup.SelectedItem.ToString()];
            _parameterForCreation.Group = comboBoxParameterGroup.SelectedItem.ToString();
        }


        private void FillComboBoxDiscipline()
        {
            unitGroupDic = new Dictionary<string, UnitGroup>();
            if (_groupedParameters != null)
            {
                foreach (var group in _groupedParameters)
                {
                    // For example, a key whose name contains "UG_" is listed without that prefix.
                    // unitGroupDic maps the shorter text back to the key.
                    string displayGroupName = group.Key.ToString().Replace("UG_", "");
                    unitGroupDic.Add(displayGroupName, group.Key);
                    this.comboBoxDiscipline.Items.Add(displayGroupName);
                }
                // Prefers the Common discipline, otherwise takes the first entry. The selection
                // fires comboBoxDiscipline_SelectedIndexChanged, which fills the type list. The
                // Count > 0 guard in InitForParameterAdd keeps index 0 valid.
                if (_groupedParameters.ContainsKey(Autodesk.Revit.DB.UnitGroup.Common))
                {
                    if (this.comboBoxDiscipline.Items.Contains(Autodesk.Revit.DB.UnitGroup.Common.ToString().Replace("UG_", "")))
                    {
                        this.comboBoxDiscipline.SelectedItem = Autodesk.Revit.DB.UnitGroup.Common.ToString().Replace("UG_", "");
                    }
                    else
                        this.comboBoxDiscipline.SelectedIndex = 0;
                }
                else
                    this.comboBoxDiscipline.SelectedIndex = 0;
            }
        }

        private void FillComboBoxParameterType(List<NameParameterType> parameterTypes)
        {
            comboBoxParameterType.Items.Clear();
            if (parameterTypes != null)
            {
                // Sorted by name so the combo lists types alphabetically.
                parameterTypes = parameterTypes.OrderBy(x => x.Name).ToList();
                foreach (NameParameterType np in parameterTypes)
                {
                    comboBoxParameterType.Items.Add(np.Name);
                }
                if (comboBoxParameterType.Items != null)
                    try
                    {
                        // Defaults to the Text type's label when it is present, otherwise to the
                        // first item. The catch absorbs the out-of-range error from an empty list.
                        if (comboBoxParameterType.Items.Contains(LabelUtils.GetLabelFor(Autodesk.Revit.DB.ParameterType.Text)))
                            comboBoxParameterType.SelectedItem = LabelUtils.GetLabelFor(Autodesk.Revit.DB.ParameterType.Text);
                        else
                            comboBoxParameterType.SelectedIndex = 0;
                    }
                    catch { }
            }
        }

        private void FillComboBoxParameterType(Dictionary<string, Autodesk.Revit.DB.ParameterType> parameterTypes)
        {
            comboBoxParameterType.Items.Clear();
            if (parameterTypes != null)
            {
                // Rebuilt in key order before the names are added to the combo.
                parameterTypes = parameterTypes.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value);
                foreach (KeyValuePair<string, Autodesk.Revit.DB.ParameterType> np in parameterTypes)
                {
                    comboBoxParameterType.Items.Add(np.Key);
                }
                if (comboBoxParameterType.Items != null)
                    try
                    {
                        if (comboBoxParameterType.Items.Contains(LabelUtils.GetLabelFor(Autodesk.Revit.DB.ParameterType.Text)))
                            comboBoxParameterType.SelectedItem = LabelUtils.GetLabelFor(Autodesk.Revit.DB.ParameterType.Text);
                        else
                            comboBoxParameterType.SelectedIndex = 0;
                    }
                    catch { }
            }
        }

        private void FillComboBoxParameterGroup()
        {
            _standartGroupeNames = ParameterUtils.GetStandartGroupes();
            if (_standartGroupeNames != null)
            {
                foreach (KeyValuePair<string, Autodesk.Revit.DB.BuiltInParameterGroup> item in _standartGroupeNames)
                {
                    comboBoxParameterGroup.Items.Add(item.Key);
                }
                if (comboBoxParameterGroup.Items != null)
                    try { 
                    // Preselects the label of the model properties group. If it is not selected,
                    // buttonOk_Click asks the user to choose a group.
                    comboBoxParameterGroup.SelectedItem = LabelUtils.GetLabelFor(Autodesk.Revit.DB.BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES);
                    }
                    catch { }
            }
        }
        #endregion

        /// <summary>
        /// Implements F1Help by opening the application help.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        private void FormAddSharedParameter_Shown(object sender, EventArgs e)
        {
            try
            {
                // Focusing in Shown rather than in the constructor works because the control is
                // visible by then.
                textBoxName.Focus();
            }
            catch { }
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            // Matching uses the trimmed text as an exact dictionary key, so partial names never
            // prefill anything.
            if (_exitingParameters != null && _exitingParameters.Count > 0 && !string.IsNullOrWhiteSpace(textBoxName.Text.Trim()))
            {
                if (_exitingParameters.ContainsKey(textBoxName.Text.Trim()))
                {
                    // Each lookup has its own try block, so a failure reading the group still lets
                    // the type and instance flag be filled.
                    try
                    {
                        string groupStr = LabelUtils.GetLabelFor(_exitingParameters[textBoxName.Text.Trim()].ParameterDefinition.ParameterGroup);
                        if (this.comboBoxParameterGroup.Items.Contains(groupStr))
                            this.comboBoxParameterGroup.SelectedItem = groupStr;
                    }
                    catch { }
                    try
                    {
                        string typeStr = string.Empty;
                        // A FamilyType parameter is matched by a localized caption instead of its
                        // LabelUtils label.
                        if (_exitingParameters[textBoxName.Text.Trim()].ParameterDefinition.ParameterType != ParameterType.FamilyType)
                            typeStr = LabelUtils.GetLabelFor(_exitingParameters[textBoxName.Text.Trim()].ParameterDefinition.ParameterType);
                        else
                            typeStr = Mui.Localization.GetString("globalCaptionParameterTypeFamilyType");

                        // Selects the type only if its label is in the current list. In discipline
                        // mode the label may belong to another discipline and is then left as it
                        // was.
                        if (this.comboBoxParameterType.Items.Contains(typeStr))
                            this.comboBoxParameterType.SelectedItem = typeStr;
                    }
                    catch { }
                    // Runs on every match, outside both try blocks.
                    checkBoxInstanse.Checked = _exitingParameters[textBoxName.Text.Trim()].isInstance;
                }
            }
        }
    }
}
