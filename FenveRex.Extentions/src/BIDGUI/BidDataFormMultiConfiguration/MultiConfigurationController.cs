/*
 * Adds a row of saved-configuration controls above a UcBidData panel. The row holds a drop-down
 * and Save As, Save, Rename and Delete buttons, plus an optional formula check box and schedule
 * controls. Named configurations are kept on disk as pairs of "sp_" and "sg_" XML files in one
 * folder per category name. Opening a configuration copies its pair over the working parameters
 * and grouping files, and saving copies the working files back into the folder. InitController
 * must run first, because every later method reads the _bidData, file names and category it sets.
 * The IsLoaded flag is cleared while code refills or reselects the drop-down, so only user picks
 * load files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
using FenveRex.Extentions.BIDGUI.UserControls;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using Autodesk.Revit.DB;
using Tallenex.Mui;

namespace FenveRex.Extentions.BIDGUI.BidDataFormMultiConfiguration
{
    /// <summary>
    /// Holds the drop-down and its buttons, the working file names and the optional sort/filter and
    /// formula helpers that follow each configuration through save, open, rename and delete.
    /// </summary>
    public class MultiConfigurationController
    {
        /// <summary>
        /// Gate for comboBoxSavedConfiguration_SelectedIndexChanged: while false, a change of the
        /// drop-down index loads nothing. RefreshControls sets it true at the end, and
        /// SetSavedConfiguration restores whatever value it had on entry.
        /// </summary>
        public bool IsLoaded;
        /// <summary>
        /// Optional. When set, its sort and filter state is serialized under the category and
        /// configuration name on each save. Its FromSelection flag, when true, makes InitController
        /// select the placeholder row and makes SetSortFilter do nothing.
        /// </summary>
        public SortFilterController SortFilterController;
        protected string _selectedParametersFileName;

        /// <summary>
        /// Working parameters file name, copied from the content controller in InitController. It
        /// is the target when a configuration is opened and the source when one is saved.
        /// </summary>
        public string SelectedParametersFileName
        {
            get
            {
                return _selectedParametersFileName;
            }

            set
            {
                _selectedParametersFileName = value;
            }
        }

        /// <summary>
        /// Working grouping file name; it is deserialized into _elementFilterSelected and is the
        /// source or target of each "sg_" copy.
        /// </summary>
        protected string _groupingFileName;
        /// <summary>
        /// Folder name used in place of a category name when the bid data holds more than one
        /// category.
        /// </summary>
        public string _multiCategoryName = "_MultiCategoryConfig";
        /// <summary>
        /// Last read contents of the working grouping file. SetSavedConfigurationItem matches its
        /// ConfigurationName against row text, and it is re-read after Save As and Rename because
        /// both write a new name into that file.
        /// </summary>
        public ElementFilterSelected _elementFilterSelected;
        protected UcBidData _bidData;
        /// <summary>
        /// Read only by miDeleteSelectedConfigurations_Click, which does nothing while this is
        /// null.
        /// </summary>
        private FormShowData formShowData;
        public TableLayoutPanel _tableLayoutPanelTopControls;
        public TableLayoutPanel _tableLayoutPanelConfigurationControls;
        /// <summary>
        /// Root folder under which one sub-folder per category name, or _multiCategoryName, holds
        /// the saved files; the constructor replaces this default.
        /// </summary>
        protected string _multiConfigurationFolder = "MC";
        /// <summary>
        /// Name given to the inner panel that holds the drop-down and the four buttons.
        /// </summary>
        protected string panelTableLayoutControlName = "tlpPanel";


        protected ComboBox _comboBoxSavedConfiguration;
        protected Button _buttonSaveAs;
        protected Button _buttonSave;
        protected Button _buttonRename;
        protected Button _buttonDelete;
        public CheckBox _checkBoxUpdateParametersByFormulas;


        /// <summary>
        /// When true and a FormulasController exists, RefreshControls adds the recalculate check
        /// box in an extra column of the top panel.
        /// </summary>
        public bool InitFormulaRecalculateCheckBox = true;
        /// <summary>
        /// Category folder path, set as a side effect of GetSavedConfigurations.
        /// CopyConfigurationFiles(string) and the UID methods build paths from it, so the drop-down
        /// must have been filled at least once before they run.
        /// </summary>
        protected string _folder;
        /// <summary>
        /// The single category name, or _multiCategoryName when there are several. It stays null
        /// when there are none, and sort/filter rename and delete are then skipped.
        /// </summary>
        protected string singleCategory;
        /// <summary>
        /// Optional callback that puts extra controls into the top panel; it receives the panel,
        /// the column index to use and row 0.
        /// </summary>
        public Action<TableLayoutPanel, int, int> _addSheduleControls;
        public FormulasController _formulasController;


        /// <summary>
        /// Only sets the root folder; nothing else is ready until InitController runs.
        /// </summary>
        public MultiConfigurationController(string ConfigurationFolder)
        {
            _multiConfigurationFolder = ConfigurationFolder;
        }


        /// <summary>
        /// Stores the form and, only when the form has a content controller, reads the working file
        /// names and category from it. With full true it builds the control row; with full false it
        /// only refills and re-enables existing controls. The full false path therefore needs an
        /// earlier full call, since _comboBoxSavedConfiguration is otherwise null.
        /// </summary>
        public virtual void InitController(UcBidData ucBidData, bool full = true, bool initFormulaRecalculateCheckBox = true)
        {
            _bidData = ucBidData;
            ElementInfoBidDataController fc = ucBidData.FormContentController;
            if (fc != null)
            {
                // Stored before RefreshControls runs, because RefreshControls reads this flag to
                // decide whether to add the check box.
                InitFormulaRecalculateCheckBox = initFormulaRecalculateCheckBox;
                _formulasController = new FormulasController();
                _groupingFileName = fc.groupingFileName;
                _selectedParametersFileName = fc.selectedParametersFileName;
                // Loaded here so that RefreshControls can select the row whose name equals its
                // ConfigurationName.
                _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as ElementFilterSelected;

                // Category rule shared with GetSavedConfigurations and GetFiles. For example,
                // ["Walls"] gives "Walls", ["Walls","Doors"] gives "_MultiCategoryConfig", and an
                // empty list leaves singleCategory unchanged.
                List<string> categoryNames = _bidData.BidDataHolder.GetBidDataCategoryNames();
                if (categoryNames.Count == 1)
                {
                    singleCategory = categoryNames[0];
                }
                else if (categoryNames.Count > 1)
                {
                    singleCategory = _multiCategoryName;
                }

                if (full)
                {
                    RefreshControls();

                    if (SortFilterController != null)
                    {
                        // Lets the filter and sort control pass row filters to the sort/filter
                        // controller.
                        _bidData.FilterAndSortControl.SetRowFilterEvent += SortFilterController.SetRowFilter;

                        // When the current sort and filter came from a selection, index 0 (the
                        // placeholder row) is chosen so that no saved configuration shows as
                        // active. The empty catch covers a drop-down with no rows.
                        if (SortFilterController.FromSelection)
                        {
                            try
                            {
                                _comboBoxSavedConfiguration.SelectedIndex = 0;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    // Refresh-only path: rebinding the rows and updating the button states keeps
                    // the existing controls.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                }
            }
        }


        /// <summary>
        /// Finds the host panel by name and does nothing if it is absent. Otherwise it creates a
        /// fresh set of controls, places them at row 0, column 0 of the host panel, fills the
        /// drop-down and then sets IsLoaded. Any exception is logged rather than thrown, so
        /// IsLoaded keeps its earlier value after a failure.
        /// </summary>
        public virtual void RefreshControls()
        {
            try
            {
                TableLayoutPanel tableLayoutPanelMainControl = GuiControlUtils.GetControlByName(_bidData, "tableLayoutPanelMainControl") as TableLayoutPanel;

                if (tableLayoutPanelMainControl != null)
                {
                    _tableLayoutPanelTopControls = new TableLayoutPanel();
                    _tableLayoutPanelConfigurationControls = new TableLayoutPanel();
                    _tableLayoutPanelConfigurationControls.Name = panelTableLayoutControlName;


                    // Layout is suspended so the many property changes below are laid out once, at
                    // the ResumeLayout and PerformLayout calls near the end.
                    _tableLayoutPanelTopControls.SuspendLayout();
                    _tableLayoutPanelConfigurationControls.SuspendLayout();
                    //
                    // comboBoxSavedConfiguration
                    //
                    _comboBoxSavedConfiguration = new ComboBox();
                    _comboBoxSavedConfiguration.Dock = DockStyle.Fill;
                    _comboBoxSavedConfiguration.FormattingEnabled = true;
                    _comboBoxSavedConfiguration.Location = new System.Drawing.Point(0, 0);
                    _comboBoxSavedConfiguration.Name = "comboBoxSavedConfiguration";
                    _comboBoxSavedConfiguration.Size = new System.Drawing.Size(300, 23);
                    _comboBoxSavedConfiguration.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
                    _comboBoxSavedConfiguration.TabIndex = 0;
                    _comboBoxSavedConfiguration.Anchor = AnchorStyles.Left;
                    // DropDownList lets users pick only existing rows, so SelectedValue comes from
                    // the bound table's "Value" column.
                    _comboBoxSavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
                    // The handler is wired before any data is bound. IsLoaded, still false on the
                    // first build, is what keeps the binding in SetSavedConfiguration from loading
                    // a configuration.
                    _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;

                    //
                    // _buttonSaveAs
                    //

                    _buttonSaveAs = new Button();
                    _buttonSaveAs.Anchor = AnchorStyles.Left;
                    _buttonSaveAs.Location = new System.Drawing.Point(0, 0);
                    _buttonSaveAs.Name = "_buttonSaveAs";
                    _buttonSaveAs.Size = new System.Drawing.Size(64, 23);
                    _buttonSaveAs.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonSaveAs.TabIndex = 0;
                    _buttonSaveAs.Text = Localization.GetString("globalCaptionSaveAs");
                    _buttonSaveAs.UseVisualStyleBackColor = true;
                    _buttonSaveAs.AutoSize = true;
                    _buttonSaveAs.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonSaveAs.Click += buttonSaveAs_Click;

                    //
                    // _buttonSave
                    //

                    _buttonSave = new Button();
                    _buttonSave.Anchor = AnchorStyles.Left;
                    _buttonSave.Location = new System.Drawing.Point(0, 0);
                    _buttonSave.Name = "_buttonSave";
                    _buttonSave.Size = new System.Drawing.Size(64, 23);
                    _buttonSave.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonSave.TabIndex = 0;
                    _buttonSave.Text = Localization.GetString("globalCaptionSave");
                    _buttonSave.UseVisualStyleBackColor = true;
                    _buttonSave.AutoSize = true;
                    _buttonSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonSave.Click += buttonSave_Click;

                    //
                    // _buttonRename
                    //

                    _buttonRename = new Button();
                    _buttonRename.Anchor = AnchorStyles.Left;
                    _buttonRename.Location = new System.Drawing.Point(0, 0);
                    _buttonRename.Name = "_buttonRename";
                    _buttonRename.Size = new System.Drawing.Size(64, 23);
                    _buttonRename.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonRename.TabIndex = 0;
                    _buttonRename.Text = Localization.GetString("globalCaptionRename");
                    _buttonRename.UseVisualStyleBackColor = true;
                    _buttonRename.AutoSize = true;
                    _buttonRename.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonRename.Click += buttonRename_Click;

                    //
                    // _buttonDelete
                    //

                    _buttonDelete = new Button();
                    _buttonDelete.Anchor = AnchorStyles.Left;
                    _buttonDelete.Location = new System.Drawing.Point(0, 0);
                    _buttonDelete.Name = "_buttonDelete";
                    _buttonDelete.Size = new System.Drawing.Size(64, 23);
                    _buttonDelete.MinimumSize = new System.Drawing.Size(64, 23);
                    _buttonDelete.TabIndex = 0;
                    _buttonDelete.Text = Localization.GetString("globalCaptionDelete");
                    _buttonDelete.UseVisualStyleBackColor = true;
                    _buttonDelete.AutoSize = true;
                    _buttonDelete.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _buttonDelete.Click += buttonDelete_Click;

                    //
                    // _tableLayoutPanelConfigurationControls
                    //

                    _tableLayoutPanelConfigurationControls.AutoSize = true;
                    _tableLayoutPanelConfigurationControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    // Five auto-sized columns in one row: drop-down in column 0, then Save As,
                    // Save, Rename and Delete in columns 1 to 4.
                    _tableLayoutPanelConfigurationControls.ColumnCount = 5;
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());
                    _tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle());

                    _tableLayoutPanelConfigurationControls.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
                    _tableLayoutPanelConfigurationControls.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(_comboBoxSavedConfiguration, 0, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(_buttonSaveAs, 1, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(_buttonSave, 2, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(_buttonRename, 3, 0);
                    _tableLayoutPanelConfigurationControls.Controls.Add(_buttonDelete, 4, 0);

                    //
                    // tableLayoutPanelTopControls
                    //
                    _tableLayoutPanelTopControls.Location = new System.Drawing.Point(0, 0);
                    _tableLayoutPanelTopControls.Name = "tableLayoutPanelTopControls";
                    _tableLayoutPanelTopControls.RowCount = 1;
                    _tableLayoutPanelTopControls.RowStyles.Add(new RowStyle());
                    _tableLayoutPanelTopControls.Size = new System.Drawing.Size(608, 29);
                    _tableLayoutPanelTopControls.TabIndex = 0;
                    _tableLayoutPanelTopControls.AutoSize = true;
                    _tableLayoutPanelTopControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                    _tableLayoutPanelTopControls.Dock = DockStyle.Fill;

                    // Column 0 is the auto-sized configuration row, and column 1 takes the
                    // remaining width as a filler.
                    _tableLayoutPanelTopControls.ColumnCount = 2;
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle()); 
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100)); 

                    // With the check box the count becomes 3, and it goes in column ColumnCount -
                    // 1 = 2, right of the filler.
                    if (InitFormulaRecalculateCheckBox && _formulasController != null)
                    {
                        _tableLayoutPanelTopControls.ColumnCount = 3;
                        _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle()); 


                        //
                        // _checkBoxUpdateParametersByFormulas
                        //
                        this._checkBoxUpdateParametersByFormulas = new System.Windows.Forms.CheckBox();

                        _checkBoxUpdateParametersByFormulas.Anchor = AnchorStyles.Left;
                        this._checkBoxUpdateParametersByFormulas.AutoSize = true;
                        this._checkBoxUpdateParametersByFormulas.Location = new System.Drawing.Point(12, 279);
                        this._checkBoxUpdateParametersByFormulas.Name = "checkBoxUpdateParametersByFormulas";
                        this._checkBoxUpdateParametersByFormulas.Size = new System.Drawing.Size(134, 17);
                        this._checkBoxUpdateParametersByFormulas.TabIndex = 13;
                        this._checkBoxUpdateParametersByFormulas.Text = Localization.GetString("checkBoxUpdateParametersByFormulas");
                        this._checkBoxUpdateParametersByFormulas.UseVisualStyleBackColor = true;
                        this._checkBoxUpdateParametersByFormulas.CheckedChanged += _checkBoxUpdateParametersByFormulas_CheckedChanged;
                        _tableLayoutPanelTopControls.Controls.Add(_checkBoxUpdateParametersByFormulas, _tableLayoutPanelTopControls.ColumnCount - 1, 0);



                    }

                    if (_addSheduleControls != null)
                    {
                        // Schedule column: with no formulas controller the count is 3 and the
                        // callback gets column 2. With one, the count is 4 and it gets column 3,
                        // after the check box.
                        _tableLayoutPanelTopControls.ColumnCount = (_formulasController == null) ? 3 : 4;
                        _tableLayoutPanelTopControls.ColumnStyles.Add(new ColumnStyle());
                        _addSheduleControls(_tableLayoutPanelTopControls, _tableLayoutPanelTopControls.ColumnCount- 1 , 0);
                    }

                    // Placed last so it sits in column 0 regardless of how many optional columns
                    // were added.
                    _tableLayoutPanelTopControls.Controls.Add(_tableLayoutPanelConfigurationControls, 0, 0);

                    tableLayoutPanelMainControl.Controls.Add(_tableLayoutPanelTopControls, 0, 0);



                    _tableLayoutPanelConfigurationControls.ResumeLayout(false);
                    _tableLayoutPanelConfigurationControls.PerformLayout();
                    _tableLayoutPanelTopControls.ResumeLayout(false);
                    _tableLayoutPanelTopControls.PerformLayout();
                    // Rows are bound and the matching row selected only after layout. On the first
                    // build IsLoaded is still false here, so that selection opens nothing.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                    IsLoaded = true;
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" RefreshControls()  ", e);
            }
        }

        /// <summary>
        /// Writes the box's state into the loaded formulas as their recalculate-on-load flag, then
        /// saves the formulas to the working file and to the active configuration's folder.
        /// </summary>
        private void _checkBoxUpdateParametersByFormulas_CheckedChanged(object sender, EventArgs e)
        {
            if (this._formulasController != null && this._formulasController.AvailableFormulasForParameters != null)
            {
                this._formulasController.AvailableFormulasForParameters.automaticRecalculateOnLoad = this._checkBoxUpdateParametersByFormulas.Checked;
                SaveFormulasByCurrentSelectedParametersFile();
            }
        }

        /// <summary>
        /// Rebinds a drop-down to the "sp_" rows of GetSavedConfigurations for the given category.
        /// It uses the controller's own drop-down when comboBox is null, otherwise the supplied
        /// one. Only for its own drop-down does it reselect the row named in the working grouping
        /// file. IsLoaded is cleared for the whole call and restored in finally, so binding and
        /// reselection load nothing.
        /// </summary>
        public void SetSavedConfiguration(ComboBox comboBox = null, Category category = null)
        {
            bool wasLoaded = IsLoaded;
            IsLoaded = false;
            try
            {
                ComboBox source = _comboBoxSavedConfiguration;
                if (comboBox != null)
                {
                    source = comboBox;
                }
                // The data source is cleared before Items.Clear because WinForms refuses to change
                // Items while a data source is bound.
                source.DataSource = null;
                source.Items.Clear();
                DataTable dataTable = GetSavedConfigurations("sp_", category);
                // When no category name exists, the table is null and the drop-down is left empty.
                if (dataTable != null)
                {
                    source.DataSource = dataTable.DefaultView;
                    // Rows show their "Files" text and report "Value" as SelectedValue.
                    // Placeholder rows have DBNull there, which other methods use to tell them
                    // apart from saved files.
                    source.DisplayMember = "Files";
                    source.ValueMember = "Value";
                }


                if (comboBox == null)
                {
                    SetSavedConfigurationItem();
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetSavedConfiguration()  ", e);

            }
            finally
            {
                IsLoaded = wasLoaded;
            }

        }


        /// <summary>
        /// Selects the first row whose display text equals the grouping file's ConfigurationName
        /// and leaves the selection unchanged when none matches. The lockEvent flag is false at
        /// every call shown, where the callers keep IsLoaded false themselves.
        /// </summary>
        private void SetSavedConfigurationItem(bool lockEvent = false)
        {
            if(lockEvent)
            {
                IsLoaded = false;
            }
            for (int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++)
            {
                DataRowView dataRowView = _comboBoxSavedConfiguration.Items[i] as DataRowView;

                if (dataRowView[_comboBoxSavedConfiguration.DisplayMember].ToString() == _elementFilterSelected.ConfigurationName)
                {
                    _comboBoxSavedConfiguration.SelectedIndex = i;
                    break;
                }
            }
            if(lockEvent)
            {
                IsLoaded = true;
            }
        }




        /// <summary>
        /// Builds the drop-down table. Row 0 is always a placeholder with a localized caption. Any
        /// default configurations the content controller adds come next, then one row per file in
        /// the category folder whose name starts with filePrefix. Returns null when there is no
        /// category name or when an error is logged.
        /// </summary>
        public DataTable GetSavedConfigurations(string filePrefix, Category category = null)
        {
            try
            {
                string catName = null;
                List<string> catnames = null;
                if (category != null)
                {
                    catName = category.Name;
                }
                else
                {
                    catnames = _bidData.BidDataHolder.GetBidDataCategoryNames();
                    if (catnames.Count == 1)
                    {
                        catName = catnames[0];
                    }
                    else if (catnames.Count > 1)
                    {
                        catName = _multiCategoryName;
                    }
                }
                if (catName == null)
                {
                    return null;
                }

                // Side effect: stores the category folder for the later path builders that read
                // _folder.
                _folder = Path.Combine(_multiConfigurationFolder, catName);



                String filefolder = ApplicationData.GetFileName(_folder, ApplicationData.FileExistsAction.None);
                String[] MyFiles = null;
                // A missing folder or a listing error leaves MyFiles null; the table still gets
                // its placeholder and default rows.
                try
                {
                    if (!string.IsNullOrWhiteSpace(filefolder) && Directory.Exists(filefolder))
                    {
                        MyFiles = Directory.GetFiles(filefolder);
                    }
                }
                catch
                {
                }

                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("FullPath");
                dataTable.Columns.Add("Files");
                dataTable.Columns.Add("Value");
                dataTable.Columns.Add("IsDefault", typeof(bool));

                string DefaultCaption = Localization.GetString("globalCaptionPleaseSelectConfiguration");
                // Placeholder row: FullPath null and the caption as "Files"; "Value" and
                // "IsDefault" stay DBNull. That DBNull value disables Save, Rename and Delete, and
                // sends Save to Save As.
                dataTable.Rows.Add(null, DefaultCaption);

                if (_bidData != null)
                {
                    ElementInfoBidDataController fc = _bidData.FormContentController;
                    if (fc != null && fc.DefaultConfiguration != null)
                    {
                        fc.DefaultConfiguration.AddDefaultConfigurations(ref dataTable);
                    }
                }


                // Because the placeholder row was already added, the table has at least one row
                // here, so an empty folder still yields a table.
                if (MyFiles == null || MyFiles.Length == 0)
                {
                    if (dataTable.Rows.Count < 1)
                    {
                        return null;
                    }
                }

                if (MyFiles != null)
                {
                    foreach (String file in MyFiles)
                    {
                        try
                        {
                            //Get the file name without its path
                            String fileName = Path.GetFileName(file);
                            //Take the configuration name after removing the prefix and the file extension

                            if (fileName.Substring(0, filePrefix.Length) == filePrefix)
                            {
                                // Example: with prefix "sp_", "sp_Phase1.xml" becomes "Phase1",
                                // stored as both display text and value beside the full path.
                                String sheetName = Path.GetFileNameWithoutExtension(fileName).Substring(filePrefix.Length);
                                dataTable.Rows.Add(file, sheetName, sheetName);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                System.GC.Collect();
                return dataTable;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetSavedConfigurations(string filePrefix)  ", e);
            }
            return null;
        }




        /// <summary>
        /// Enables the configuration row when exactly one category exists; it does not disable it
        /// otherwise. Save, Rename and Delete are enabled only when the selected row has a
        /// non-DBNull "Value". Save As is never touched here, so it stays usable on the
        /// placeholder.
        /// </summary>
        public void SetConfigurationControls()
        {
            try
            {
                List<string> catnames = _bidData.BidDataHolder.GetBidDataCategoryNames();
                if (catnames.Count == 1)
                {
                    _tableLayoutPanelConfigurationControls.Enabled = true;
                }


                DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (dataRowView != null)
                {
                    if (dataRowView["Value"] is DBNull)
                    {
                        _buttonDelete.Enabled = false;
                        _buttonRename.Enabled = false;
                        _buttonSave.Enabled = false;
                    }
                    else
                    {
                        _buttonDelete.Enabled = true;
                        _buttonRename.Enabled = true;
                        _buttonSave.Enabled = true;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetConfigurationControls()  ", e);

            }
        }

        private void miSave_Click(object sender, EventArgs e)
        {
            SaveFileAs();
        }



        /// <summary>
        /// Asks for a name, prefilled with the current selection, and stops silently on cancel or
        /// empty input. If an "sp_" file of that name already exists it warns and writes nothing.
        /// Otherwise it stores the name and a new UID in the working grouping file and copies both
        /// working files into the category folder. It then copies the formulas and sort/filter
        /// state, adds the row and selects it. Example: "Phase2" with category "Walls" gives
        /// &lt;root&gt;/Walls/sp_Phase2.xml and sg_Phase2.xml.
        /// </summary>
        public virtual void SaveFileAs()
        {
            string fileName = null;

            FormGetValue fn = new FormGetValue(_buttonSaveAs.Text, typeof(string),
                Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref fn);

            
            if (fn.ShowDialog() == DialogResult.OK)
            {
                fileName = fn.ReturnValue;
            }


            if (!string.IsNullOrEmpty(fileName))
            {
                string dspFFN = null;
                string dsgFFN = null;
                GetFiles(fileName, out dspFFN, out dsgFFN);

                // Only the "sp_" file is checked for a clash; the "sg_" file is assumed to follow
                // it.
                if (File.Exists(dspFFN))
                {
                    MessageBoxUtilities.ShowText(Localization.GetString("messageConfiguration001", fileName),
                        MessageBoxIcon.Warning);
                    return;
                }

                string spffn = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string sgffn = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                // Name and UID are written into the working grouping file before copying, so the
                // saved "sg_" copy carries them. The working file also keeps the name, so the row
                // lookup below finds the new entry.
                ElementFilterSelected.SetConfigurationName(sgffn, fileName);
                ElementFilterSelected.SetConfigurationUID(sgffn, Guid.NewGuid().ToString());
                InputOutputUtilities.CopyFile(spffn, dspFFN);
                InputOutputUtilities.CopyFile(sgffn, dsgFFN);
                if(_formulasController!=null)
                {
                    _formulasController.CopyFormulasToApropriateConfigurationBySelectedParametersFile(spffn, dspFFN);
                }
                SerializeSortFilterController(fileName);
                if (SortFilterController != null)
                {
                    // The displayed sort and filter now belong to a saved configuration rather
                    // than a selection.
                    SortFilterController.FromSelection = false;
                }

                // Adding and selecting the new row must not reopen the configuration, which would
                // copy files back over the working ones.
                IsLoaded = false;
                AddRow(dspFFN, fileName);
                _elementFilterSelected =
                    ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as
                        ElementFilterSelected;
                SetSavedConfigurationItem();
                SetConfigurationControls();
                IsLoaded = true;
            }
        }


        /// <summary>
        /// Passes the drop-down's current value to the input form as its default text; null or
        /// empty values leave the form without one.
        /// </summary>
        protected void SetSelectedValue(ref FormGetValue form)
        {
            string sValue = GetSelectedValue();
            if (!string.IsNullOrEmpty(sValue))
            {
                form.SetDefaultValueString(sValue);
            }
        }

        /// <summary>
        /// On the placeholder SelectedValue is DBNull, whose string form is empty. With nothing
        /// selected the null value throws, and the exception is logged before null is returned.
        /// </summary>
        protected string GetSelectedValue()
        {
            try
            {
                return _comboBoxSavedConfiguration.SelectedValue.ToString();

            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);

            }
            return null;

        }


        /// <summary>
        /// Appends to the table behind the bound view, so the drop-down shows the new row without
        /// rebinding; "IsDefault" is left DBNull.
        /// </summary>
        private void AddRow(string FullPath, string name)
        {
            try
            {
                DataTable dataTable = (_comboBoxSavedConfiguration.DataSource as DataView).Table;
                DataRow row = dataTable.NewRow();
                row["FullPath"] = FullPath;
                row["Files"] = name;
                row["Value"] = name;


                dataTable.Rows.Add(row);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);

            }
        }
        
       /// <summary>
       /// Resolves the stored "sp_" and "sg_" paths for a configuration name using the same
       /// category rule as InitController. Both out values stay null when there are no categories
       /// or an error is logged. Example: "Phase1" with categories ["Walls","Doors"] gives
       /// &lt;root&gt;/_MultiCategoryConfig/sp_Phase1.xml and sg_Phase1.xml.
       /// </summary>
       protected void GetFiles(string configurationName, out string dspFFN, out string dsgFFN)
        {
            dspFFN = null;
            dsgFFN = null;
            try
            {
                List<string> catnames = _bidData.BidDataHolder.GetBidDataCategoryNames();
                string catName = null;
                if (catnames.Count == 1)
                {
                    catName = catnames[0];
                }
                else if (catnames.Count > 1)
                {
                    catName = _multiCategoryName;
                }

                if (catName == null)
                {
                    return;
                }

                // A local copy, so unlike GetSavedConfigurations this does not change the _folder
                // field.
                string _folder = Path.Combine(_multiConfigurationFolder, catName);
                string spp = Path.Combine(_folder, "sp_" + configurationName + ".xml");
                string sgp = Path.Combine(_folder, "sg_" + configurationName + ".xml");
                dspFFN = ApplicationData.GetFileName(spp, ApplicationData.FileExistsAction.None);
                dsgFFN = ApplicationData.GetFileName(sgp, ApplicationData.FileExistsAction.None);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetFiles(string configurationName, out string dspFFN, out string dsgFFN)  ", e);
            }
        }

        /// <summary>
        /// Deletes the file behind each selected cell's row in the grid, then removes those rows. A
        /// failed delete skips that row.
        /// </summary>
        private void miDeleteSelectedConfigurations_Click(object sender, EventArgs e)
        {
            try
            {
                if (formShowData != null)
                {
                    // A set, because several selected cells in one row must remove that row only
                    // once.
                    HashSet<int> itemsToDelete = new HashSet<int>();
                    DataGridView dataGridView = formShowData.dataGrid;
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        try
                        {
                            string fileName = cell.OwningRow.Cells["FullPath"].Value.ToString();
                            File.Delete(fileName);
                            itemsToDelete.Add(cell.OwningRow.Index);
                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                        // Rows are removed from the highest index down, so each removal leaves the
                        // lower indices still valid.
                        foreach (int rowToRemove in itemsToDelete.OrderByDescending(i => i))
                        {
                            dataGridView.Rows.RemoveAt(rowToRemove);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" miDeleteSelectedConfigurations_Click(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Acts only for user picks: it ignores changes while IsLoaded is false or when there is no
        /// value. A non-empty value opens the named saved pair. An empty value opens a default
        /// configuration only when the row's IsDefault is true, and the placeholder loads nothing.
        /// Button states are refreshed after any handled pick.
        /// </summary>
        public virtual void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (IsLoaded && (_comboBoxSavedConfiguration.SelectedValue != null))
                {
                    // While a data source is bound before ValueMember is set, WinForms reports the
                    // whole row as SelectedValue; that state is skipped.
                    if (_comboBoxSavedConfiguration.SelectedValue is DataRowView)
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    }
                    else
                    {
                        DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;

                        if (dataRowView != null && DataSetUtilities.GetValueBool(dataRowView.Row, "IsDefault"))
                        {
                            OpenConfigurationDefault(dataRowView["FullPath"].ToString());
                        }
                    }

                    SetConfigurationControls();
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }
        }




        /// <summary>
        /// Copies the saved pair over the working files, marks the sort and filter as no longer
        /// from a selection, then lets a derived class refresh its data.
        /// </summary>
        protected void OpenConfiguration1(string configurationName)
        {
            CopyConfigurationFiles(configurationName);
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }



            CloseDataRefresh();
        }

        /// <summary>
        /// Copies the stored pair from the folder last set by GetSavedConfigurations over the
        /// working files, which are resolved with the Delete action first. This is the reverse
        /// direction of a save. The formulas are then reopened so the check box matches the loaded
        /// configuration.
        /// </summary>
        public void CopyConfigurationFiles(string configurationName)
        {

            string spp = Path.Combine(_folder, "sp_" + configurationName + ".xml");
            string sgp = Path.Combine(_folder, "sg_" + configurationName + ".xml");
            string dspFFN = ApplicationData.GetFileName(spp, ApplicationData.FileExistsAction.None);
            string dsgFFN = ApplicationData.GetFileName(sgp, ApplicationData.FileExistsAction.None);

            var spffn = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            var sgffn = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dspFFN, spffn);
            InputOutputUtilities.CopyFile(dsgFFN, sgffn);
            if (_formulasController != null)
            {
                _formulasController.CopyFormulasFilesBySelectedParametersFile(dspFFN, spffn);
                OpenFormulasByCurrentSelectedParametersFile();
            }
        }

        /// <summary>
        /// Loads a configuration of a given category into that category's own working files rather
        /// than the controller's. Example: category "Walls" and "Phase1" copy
        /// &lt;root&gt;/Walls/sp_Phase1.xml to sp_Walls.xml and sg_Phase1.xml to
        /// grouping_sp_Walls.xml. It does not reopen formulas or touch the drop-down.
        /// </summary>
        public void CopyConfigurationFiles(string categoryName, string configurationName)
        {
            string _folder = Path.Combine(_multiConfigurationFolder, categoryName);
            string spp = Path.Combine(_folder, "sp_" + configurationName + ".xml");
            string sgp = Path.Combine(_folder, "sg_" + configurationName + ".xml");
            string dspFFN = ApplicationData.GetFileName(spp, ApplicationData.FileExistsAction.None);
            string dsgFFN = ApplicationData.GetFileName(sgp, ApplicationData.FileExistsAction.None);

            string SingleCategoryConfig = "sp_" + categoryName + ".xml";
            var spffn = ApplicationData.GetFileName(
                SingleCategoryConfig, ApplicationData.FileExistsAction.Delete);
            var sgffn = ApplicationData.GetFileName(
                "grouping_" + SingleCategoryConfig, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dspFFN, spffn);
            InputOutputUtilities.CopyFile(dsgFFN, sgffn);

            if (_formulasController != null)
            {
                _formulasController.CopyFormulasFilesBySelectedParametersFile(dspFFN, spffn);
            }
        }

        /// <summary>
        /// The grouping file of a default configuration sits beside its parameters file with
        /// "grouping_" in front of the name. For example, C:\d\sp_Walls.xml pairs with
        /// C:\d\grouping_sp_Walls.xml. Formulas and the sort/filter flag are not touched here.
        /// </summary>
        protected void OpenConfigurationDefault(string fileName)
        {
            string dspFFN = fileName;
            var folder = Path.GetDirectoryName(fileName);
            var fileDefaultGF = "grouping_" + Path.GetFileName(fileName);
            string dsgFFN = Path.Combine(folder, fileDefaultGF);


            var spffn = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            var sgffn = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.Delete);
            InputOutputUtilities.CopyFile(dspFFN, spffn);
            InputOutputUtilities.CopyFile(dsgFFN, sgffn);

            CloseDataRefresh();
        }


        /// <summary>
        /// Exceptions from the dialog or file copies are logged, not shown.
        /// </summary>
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileAs();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" buttonSaveAs_Click(object sender, EventArgs e)  ", ex);
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            DeleteClick();
        }

        /// <summary>
        /// Returns at once on the placeholder. Otherwise it moves the selection to index 0 before
        /// deleting the pair, the sort/filter entry and the row. The row is removed by its saved
        /// index, because selecting index 0 has already changed SelectedIndex. With no selected row
        /// it carries on using the drop-down's text and index.
        /// </summary>
        public virtual void DeleteClick()
        {
            try
            {
                DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (dataRowView != null)
                {
                    if (dataRowView["Value"] is DBNull)
                    {
                        return;
                    }
                }
                var selectedFileIndex = _comboBoxSavedConfiguration.SelectedIndex;
                // The display text equals the stored name for file rows, so it can be used to
                // rebuild the file paths.
                var selectedJobName = _comboBoxSavedConfiguration.Text;

                string dspFFN = null;
                string dsgFFN = null;
                GetFiles(selectedJobName, out dspFFN, out dsgFFN);

                _comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(dspFFN);
                InputOutputUtilities.DeleteFile(dsgFFN);

                if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                {
                    SortFilterController.Delete(singleCategory, selectedJobName);
                }

                (_comboBoxSavedConfiguration.DataSource as DataView).Delete(selectedFileIndex);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex);
            }
        }

        private void buttonRename_Click(object sender, EventArgs e)
        {
            RenameClick();
        }

        /// <summary>
        /// Does nothing while only the placeholder exists or when the placeholder is selected. A
        /// new name may differ from the old one only in letter case; any other name that already
        /// has an "sp_" file is refused with a warning. The new pair is copied from the working
        /// files, not from the old pair, so the renamed configuration holds whatever is currently
        /// loaded. With nothing selected, reading the row throws, and the exception is logged.
        /// </summary>
        public virtual void RenameClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                }
                else
                {
                    string fileName = null;
                    string oldConfigurationName = null;
                    DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;

                    if (dataRowView["Value"] is DBNull)
                    {
                        return;
                    }

                    oldConfigurationName = dataRowView["Value"].ToString();

                    FormGetValue fn = new FormGetValue(_buttonRename.Text, typeof(string),
                        Localization.GetString("messageEnterConfigurationName"));
                    SetSelectedValue(ref fn);

                    if (fn.ShowDialog() == DialogResult.OK)
                    {
                        fileName = fn.ReturnValue;
                    } 

                    
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        string dspFFN = null;
                        string dsgFFN = null;
                        GetFiles(fileName, out dspFFN, out dsgFFN);
                        if (!string.Equals(fileName, oldConfigurationName, StringComparison.OrdinalIgnoreCase) && File.Exists(dspFFN))
                        {
                            MessageBoxUtilities.ShowText(Localization.GetString("messageConfiguration001", fileName),
                                MessageBoxIcon.Warning);
                            return;
                        }
                        // The old pair is removed first so a case-only rename leaves a single pair
                        // on disk.
                        GetFiles(oldConfigurationName, out dspFFN, out dsgFFN);
                        InputOutputUtilities.DeleteFile(dspFFN);
                        InputOutputUtilities.DeleteFile(dsgFFN);

                        string spffn = ApplicationData.GetFileName(_selectedParametersFileName,
                            ApplicationData.FileExistsAction.None);

                        string sgffn = ApplicationData.GetFileName(_groupingFileName,
                            ApplicationData.FileExistsAction.None);
                        // The new name goes into the working grouping file before copying, so the
                        // saved "sg_" file and the reread filter both carry it.
                        ElementFilterSelected.SetConfigurationName(sgffn, fileName);
                        GetFiles(fileName, out dspFFN, out dsgFFN);
                        InputOutputUtilities.CopyFile(spffn, dspFFN);
                        InputOutputUtilities.CopyFile(sgffn, dsgFFN);
                        if (_formulasController != null)
                        {
                            // Formula files are moved rather than copied, so none stay under the
                            // old name.
                            _formulasController.MoveFileBySelectedParametersFile(spffn, dspFFN);
                        }

                        if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                        {
                            SortFilterController.Rename(singleCategory, oldConfigurationName, fileName);
                        }

                        _elementFilterSelected =
                            ApplicationData.DeserializeXml(typeof(ElementFilterSelected), _groupingFileName) as
                                ElementFilterSelected;


                        // The row is updated from the reread grouping file, so the shown name is
                        // the one stored on disk.
                        dataRowView["Files"] = _elementFilterSelected.ConfigurationName;
                        dataRowView["Value"] = _elementFilterSelected.ConfigurationName;
                        dataRowView["FullPath"] = dspFFN;

                        // Index 0 then the renamed row are selected with loading blocked, so the
                        // rename does not copy files back over the working ones.
                        IsLoaded = false;
                        _comboBoxSavedConfiguration.SelectedIndex = 0;
                        SetSavedConfigurationItem();
                        IsLoaded = true;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", e);
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveClick();
        }

        /// <summary>
        /// Overwrites the selected saved configuration with the working files. When only the
        /// placeholder exists or it is selected, Save As runs instead. The existing UID in the
        /// working grouping file is kept, and only the name is rewritten. Sort/filter state and
        /// formulas are stored under the same name.
        /// </summary>
        public virtual void SaveClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs();
                }
                else
                {
                    DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                    if (dataRowView != null)
                    {
                        if (dataRowView["Value"] is DBNull)
                        {
                            SaveFileAs();
                            return;
                        }

                        var oldConfigurationName = dataRowView["Value"].ToString();

                        string dspFFN = null;
                        string dsgFFN = null;
                        GetFiles(oldConfigurationName, out dspFFN, out dsgFFN);
                        // The old pair is deleted before copying, so the folder ends with exactly
                        // the fresh copies.
                        InputOutputUtilities.DeleteFile(dspFFN);
                        InputOutputUtilities.DeleteFile(dsgFFN);

                        var spffn = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);

                        var sgffn = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                        ElementFilterSelected.SetConfigurationName(sgffn, oldConfigurationName);
                        InputOutputUtilities.CopyFile(spffn, dspFFN);
                        InputOutputUtilities.CopyFile(sgffn, dsgFFN);


                        SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
                        if (_formulasController != null)
                        {
                            _formulasController.CopyFormulasFilesBySelectedParametersFile(spffn, dspFFN);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }
        }


        /// <summary>
        /// Applies the stored sort and filter of the selected configuration, read from
        /// "&lt;name&gt;.xml" under the category. It does nothing when they came from a selection
        /// or there is no category. Failures, such as a null selected value, are swallowed.
        /// </summary>
        public void SetSortFilter()
        {
            if (SortFilterController != null)
            {
                if (SortFilterController.FromSelection)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(singleCategory))
                {
                    try
                    {
                        SortFilterController.SetSortAndFilter(
                            ref _bidData, singleCategory,
                            _comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same "&lt;name&gt;.xml" naming that SetSortFilter reads back; it does nothing
        /// without a sort/filter controller.
        /// </summary>
        protected void SerializeSortFilterController(string serializationName)
        {
            if (SortFilterController != null)
            {
                SortFilterController.Serialize(singleCategory, serializationName + ".xml", _bidData);
            }
        }

        /// <summary>
        /// Empty here. OpenConfiguration1 and OpenConfigurationDefault call it after copying files,
        /// and a derived class can override it.
        /// </summary>
        public virtual void CloseDataRefresh()
        {

        }

        /// <summary>
        /// Returns the selected configuration name, or "" when loading is blocked or the
        /// placeholder is selected. With nothing selected the null value throws, and the exception
        /// is logged before "" is returned.
        /// </summary>
        public string GetActiveConfigurationName()
        {
            try
            {
                if (IsLoaded && !string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                {
                    return _comboBoxSavedConfiguration.SelectedValue.ToString();
                }
                return "";
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" string GetActiveConfigurationName()  ", e);
            }
            return "";
        }

        /// <summary>
        /// Writes the UID into the stored "sg_" file of the active configuration under _folder, not
        /// into the working grouping file. It does nothing when no configuration is active.
        /// </summary>
        public void SetConfigurationUID(string UID)
        {
            try
            {
                string cn = GetActiveConfigurationName();
                if (!string.IsNullOrWhiteSpace(cn))
                {
                    var fullFilename = Path.Combine(_folder, "sg_" + cn + ".xml");
                    var ffn = ApplicationData.GetFileName(fullFilename, ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationUID(ffn, UID);
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetConfigurationUID(string UID)  ", e);
            }
        }
        /// <summary>
        /// Reads the UID back from the active configuration's stored "sg_" file. It returns "" when
        /// loading is blocked, nothing is active, or reading fails.
        /// </summary>
        public string GetActiveConfigurationUID()
        {
            try
            {
                if (IsLoaded)
                {
                    string cn = GetActiveConfigurationName();
                    if (!string.IsNullOrWhiteSpace(cn))
                    {

                        var fullFilename = Path.Combine(_folder, "sg_" + cn + ".xml");
                        var ffn = ApplicationData.GetFileName(fullFilename, ApplicationData.FileExistsAction.None);
                        return ElementFilterSelected.DeserializeXml(ffn)
                            .UID;
                    }
                }
                return "";
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" string GetActiveConfigurationScheduleUID()  ", e);
            }
            return "";
        }

        /// <summary>
        /// Loads the formulas belonging to the working parameters file and mirrors their
        /// recalculate flag in the check box. A change of Checked raises CheckedChanged, which
        /// saves the formulas back.
        /// </summary>
        internal void OpenFormulasByCurrentSelectedParametersFile()
        {
            if (this._formulasController != null)
            {
                this._formulasController.OpenFormulasByCurrentSelectedParametersFile(this._selectedParametersFileName);
                if (this._checkBoxUpdateParametersByFormulas != null
                    && this._formulasController.AvailableFormulasForParameters != null)
                {
                    this._checkBoxUpdateParametersByFormulas.Checked = this._formulasController.AvailableFormulasForParameters.automaticRecalculateOnLoad;
                }
            }
        }


        /// <summary>
        /// Saves the formulas to the working file, then copies them beside the active
        /// configuration's "sp_" file.
        /// </summary>
        internal void SaveFormulasByCurrentSelectedParametersFile()
        {
            if (this._formulasController != null)
            {
                this._formulasController.SaveFormulas(this._selectedParametersFileName);
                CopyFormulasFileToApropriateConfigurationPlace();
            }
        }

        /// <summary>
        /// Runs only for a selected saved row, one whose "Value" is not DBNull. It copies the
        /// working formulas next to that row's stored "sp_" file, and failures are logged.
        /// </summary>
        private  void CopyFormulasFileToApropriateConfigurationPlace()
        {
            try
            {
                DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;

                if (dataRowView != null && !(dataRowView["Value"] is DBNull))
                {
                    string oldConfigurationName = null;
                    oldConfigurationName = dataRowView["Value"].ToString();


                    string dspFFN = null;
                    string dsgFFN = null;
                    GetFiles(oldConfigurationName, out dspFFN, out dsgFFN);

                    var spffn = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    this._formulasController.CopyFormulasToApropriateConfigurationBySelectedParametersFile(spffn, dspFFN);
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" Copy files with formulas to apropriate config failed :  ", e);
            }
        }
    }
}
