/*
 * Adds a saved-configuration bar to an ElementBrowserModify2 and stores named configurations on
 * disk as pairs of XML files. One file carries the FilePrefix and holds selected parameters, the
 * other carries FilePrefixGroup and holds grouping; both sit in a folder per category under the
 * configuration folder, or under _multiCategoryName when the browser holds several categories.
 * InitController must run first: it links the browser, takes the working file names from its
 * controller, works out the category key and, when asked, builds the combo, the Save As, Save,
 * Rename and Delete buttons and the optional formulas checkbox. Opening a configuration copies its
 * pair over the working files and asks the hosting form to close and refresh. Saving copies the
 * working files back into the pair, along with the sort/filter state and formula files when those
 * controllers exist. The IsLoaded flag gates the combo's selection handler, so filling or
 * reselecting the list in code does not open a configuration.
 */
using Tallenex.Mui;
using FenveRex.ExcelReader;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Common.Interfaces;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ComboBox = System.Windows.Forms.ComboBox;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// Holds the controls it creates, the category key and the working file names as instance
    /// state; many methods read _elementBrowser and _comboBoxSavedConfiguration, so they assume
    /// InitController and RefreshControls have already run.
    /// </summary>
    public class MultiConfigurationController2
    {
        /// <summary>
        /// Gates the combo's selection handler and GetActiveConfigurationName: while false,
        /// selection changes open nothing and the active name reads as empty. RefreshControls sets
        /// it once the bar is built, and other methods clear it around selections they make
        /// themselves.
        /// </summary>
        public bool IsLoaded;
        public SortFilterController2 SortFilterController;
        /// <summary>
        /// Working selected-parameters file name, taken from the browser's controller in
        /// InitController. Each open copies a saved sp_ file over it and each save copies it back
        /// out. It is passed through ApplicationData.GetFileName rather than used as a full path.
        /// </summary>
        protected string _selectedParametersFileName;
        public string SelectedParametersFileName { get => _selectedParametersFileName; set => _selectedParametersFileName = value; }
        /// <summary>
        /// Working grouping file name from the same controller. Its content is deserialized into
        /// _elementFilterSelected, and saves write the configuration name and UID into it.
        /// </summary>
        protected string _groupingFileName;
        /// <summary>
        /// Prefix of saved selected-parameters files, also used by GetSavedConfigurations to pick
        /// which files become list rows. For a configuration "Plan" in category "Doors" the file is
        /// sp_Plan.xml in the folder &lt;configuration folder&gt;/Doors.
        /// </summary>
        public string FilePrefix = "sp_";
        /// <summary>
        /// Prefix of the matching saved grouping file, so "Plan" pairs sp_Plan.xml with sg_Plan.xml
        /// in the same folder.
        /// </summary>
        public string FilePrefixGroup = "sg_";
        /// <summary>
        /// Folder name and category key used instead of a real category whenever the browser
        /// reports more than one category.
        /// </summary>
        public string _multiCategoryName = "_MultiCategoryConfig";
        /// <summary>
        /// Root relative folder for saved configurations; the constructor replaces this default
        /// with its argument.
        /// </summary>
        protected string _multiConfigurationFolder = "MC";
        protected string panelTableLayoutControlName = "tlpPanel";
        /// <summary>
        /// Deserialized copy of the working grouping file; only its ConfigurationName is read here,
        /// to find and select the matching combo row.
        /// </summary>
        public DataSerializations.ElementFilterSelected _elementFilterSelected;
        protected ElementBrowserModify2 _elementBrowser;
        private UIApplication _uiApp;
        private Document _document;
        private FenveRex.Extentions.Common.Forms.FormShowData formShowData;
        public TableLayoutPanel _tableLayoutPanelTopControls; //master panel
        public TableLayoutPanel _tableLayoutPanelConfigurationControls; //configuration controls panel
        protected ComboBox _comboBoxSavedConfiguration;
        protected Button _buttonSaveAs;
        protected Button _buttonSave;
        protected Button _buttonRename;
        protected Button _buttonDelete;

        public CheckBox _checkBoxUpdateParametersByFormulas; //used for parameters, bit can be used for elements filters also.

        /// <summary>
        /// Static, so one setting covers every instance. Together with
        /// ForceDisableCalculateFormulasRefreshCheckBox it decides whether InitController creates a
        /// FormulasController and whether RefreshControls adds the formulas checkbox.
        /// </summary>
        public static bool includeFormulasForCalculatingValue = true;
        /// <summary>
        /// Category folder of the last listed configurations, set by GetSavedConfigurations.
        /// CopyConfigurationFiles(string) and the UID methods build paths from it, so the list has
        /// to be filled before they run.
        /// </summary>
        protected string _folder;

        /// <summary>
        /// Category key: the single category name, _multiCategoryName when there are several, or
        /// left unchanged when the browser reports none. It names the sort/filter store and decides
        /// in CloseDataRefresh which elements get selected in Revit.
        /// </summary>
        protected string singleCategory;

        /// <summary>
        /// Source list copied into SelectedElements by InitSelectedElements; it must be assigned
        /// before that call.
        /// </summary>
        public List<ElementInfoCS> AllElements;
        public HashSet<ElementInfoCS> SelectedElements;
        /// <summary>
        /// Optional callback that receives the top panel after each RefreshControls so a caller can
        /// add its own controls; any exception it throws is swallowed.
        /// </summary>
        public Action<TableLayoutPanel> _refreshControls;
        /// <summary>
        /// When true, no FormulasController is created, and the formulas checkbox and its column
        /// style are left out, whatever the static flag says.
        /// </summary>
        public bool ForceDisableCalculateFormulasRefreshCheckBox = false;
        /// <summary>
        /// Stays null unless formulas are enabled; every formula step in this class checks it,
        /// either directly or through its caller.
        /// </summary>
        public FormulasController _formulasController;

        /// <summary>
        /// Only stores the root folder; nothing else works until InitController links a browser.
        /// </summary>
        public MultiConfigurationController2(string ConfigurationFolder)
        {
            _multiConfigurationFolder = ConfigurationFolder;
        }

        /// <summary>
        /// Wires the controller to the browser and reads its state. With full set it builds the
        /// whole bar, hooks the sort/filter row filter and, for browsers opened from a selection,
        /// moves the combo to the placeholder row. With full cleared it only refills the list and
        /// button states on controls that already exist. If the browser's controller is not an
        /// ElementInfoControlerModify2, only the formulas controller and the back-link are set.
        /// </summary>
        public virtual void InitController(ref ElementBrowserModify2 elementBrowser, bool full = true)
        {
            // A FormulasController is created only when both the per-instance override and the
            // static flag allow formulas.
            if (!ForceDisableCalculateFormulasRefreshCheckBox)
            {
                if (includeFormulasForCalculatingValue)
                { _formulasController = new FormulasController(); }
            }

            _elementBrowser = elementBrowser;
            // Back-link so the browser can reach this controller.
            _elementBrowser.FormMultiConfigurationController = this;

            ElementInfoControlerModify2 controler = _elementBrowser.controler as ElementInfoControlerModify2;
            if (controler != null)
            {
                _groupingFileName = controler.groupingFileName;
                _selectedParametersFileName = controler.selectedParametersFileName;

                _uiApp = _elementBrowser.uiApp;
                _document = _elementBrowser.uiApp.ActiveUIDocument.Document;

                // Read now so SetSavedConfiguration can select the row whose name matches the
                // configuration the working files came from.
                _elementFilterSelected = ApplicationData.DeserializeXml(typeof(DataSerializations.ElementFilterSelected), _groupingFileName) as DataSerializations.ElementFilterSelected;

                // Same category rule as GetSavedConfigurations and GetFiles: one category gives
                // its own name, two or more give _multiCategoryName, and none leaves
                // singleCategory as it was.
                List<string> categoriesNames = _elementBrowser.GetAllElementsCategoriesNames();
                if (categoriesNames.Count == 1)
                {
                    singleCategory = categoriesNames[0];
                }
                else if (categoriesNames.Count > 1)
                {
                    singleCategory = _multiCategoryName;
                }

                if (full)
                {
                    RefreshControls();
                    if (SortFilterController != null)
                    {
                        // Lets the grid's row filter event reach the sort/filter controller.
                        _elementBrowser.bidBrowser.SetRowFilterEvent += SortFilterController.SetRowFilter;
                        // Index 0 is the placeholder row, so a browser opened from a selection
                        // shows no saved configuration. The exception raised by an empty list is
                        // ignored.
                        if (SortFilterController.FromSelection)
                            try { _comboBoxSavedConfiguration.SelectedIndex = 0; } catch { }
                    }
                }
                else
                {
                    // Refreshes the list and button states only, reusing the controls from an
                    // earlier RefreshControls.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                }
            }
        }

        /// <summary>
        /// Builds the bar inside the browser's "tableLayoutPanel1" and then fills it. New panels,
        /// combo, buttons and checkbox are created on every call. If that panel is missing, nothing
        /// is built. Errors are logged, and the custom-controls callback runs in every case.
        /// </summary>
        public virtual void RefreshControls()
        {
            try
            {
                TableLayoutPanel browserLayoutPanel = GuiControlUtils.GetControlByName(_elementBrowser, "tableLayoutPanel1") as TableLayoutPanel;
                if (browserLayoutPanel != null)
                {
                    // Zero margin and padding on the browser's layout keep the bar flush with its
                    // edges.
                    browserLayoutPanel.Margin = new Padding(0);
                    browserLayoutPanel.Padding = new Padding(0);
                    _elementBrowser.pnDynamicSection123.Visible = false; // dodao da se sakrije sekcija ovog panela, jer sadrzi nepravilne mogucnosti za koje nisam siguran dal se koriste.

                    _tableLayoutPanelConfigurationControls = new TableLayoutPanel();
                    _tableLayoutPanelConfigurationControls.Name = panelTableLayoutControlName;

                    _tableLayoutPanelTopControls = new TableLayoutPanel();

                    // 
                    // comboBoxSavedConfiguration
                    // 
                    _comboBoxSavedConfiguration = new ComboBox();
                    // Layout of both panels is held until all children are added, then resumed
                    // together further down.
                    _tableLayoutPanelTopControls.SuspendLayout();
                    _tableLayoutPanelConfigurationControls.SuspendLayout();
                    this._comboBoxSavedConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
                    this._comboBoxSavedConfiguration.FormattingEnabled = true;
                    this._comboBoxSavedConfiguration.Location = new System.Drawing.Point(0, 0);
                    this._comboBoxSavedConfiguration.Name = "comboBoxSavedConfiguration";
                    this._comboBoxSavedConfiguration.Size = new System.Drawing.Size(300, 23);
                    this._comboBoxSavedConfiguration.TabIndex = 0;
                    this._comboBoxSavedConfiguration.Anchor = AnchorStyles.Left;
                    // DropDownList lets the user only pick a listed configuration, never type a
                    // name.
                    this._comboBoxSavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
                    // Selection changes open configurations, but only while IsLoaded is true.
                    this._comboBoxSavedConfiguration.SelectedIndexChanged += new System.EventHandler(this.comboBoxSavedConfiguration_SelectedIndexChanged);

                    // 
                    // buttonSaveAs
                    // 
                    _buttonSaveAs = new Button();
                    this._buttonSaveAs.Anchor = AnchorStyles.Left;
                    this._buttonSaveAs.Location = new System.Drawing.Point(0, 0);
                    this._buttonSaveAs.Name = "_buttonSaveAs";
                    this._buttonSaveAs.Size = new System.Drawing.Size(64, 23);
                    this._buttonSaveAs.MinimumSize = new System.Drawing.Size(64, 23);
                    this._buttonSaveAs.TabIndex = 0;
                    this._buttonSaveAs.Text = Mui.Localization.GetString("globalCaptionSaveAs"); //SaveAs Save Rename Delete
                    this._buttonSaveAs.UseVisualStyleBackColor = true;
                    this._buttonSaveAs.AutoSize = true;
                    this._buttonSaveAs.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    this._buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);

                    // 
                    // buttonSave
                    // 
                    _buttonSave = new Button();
                    this._buttonSave.Anchor = AnchorStyles.Left;
                    this._buttonSave.Location = new System.Drawing.Point(0, 0);
                    this._buttonSave.Name = "_buttonSave";
                    this._buttonSave.Size = new System.Drawing.Size(64, 23);
                    this._buttonSave.MinimumSize = new System.Drawing.Size(64, 23);
                    this._buttonSave.TabIndex = 0;
                    this._buttonSave.Text = Mui.Localization.GetString("globalCaptionSave");
                    this._buttonSave.UseVisualStyleBackColor = true;
                    this._buttonSave.AutoSize = true;
                    this._buttonSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    this._buttonSave.Click += new System.EventHandler(this.buttonSave_Click);

                    // 
                    // buttonRename
                    // 
                    _buttonRename = new Button();
                    this._buttonRename.Anchor = AnchorStyles.Left;
                    this._buttonRename.Location = new System.Drawing.Point(0, 0);
                    this._buttonRename.Name = "_buttonRename";
                    this._buttonRename.Size = new System.Drawing.Size(64, 23);
                    this._buttonRename.MinimumSize = new System.Drawing.Size(64, 23);
                    this._buttonRename.TabIndex = 0;
                    this._buttonRename.Text = Mui.Localization.GetString("globalCaptionRename");
                    this._buttonRename.UseVisualStyleBackColor = true;
                    this._buttonRename.AutoSize = true;
                    this._buttonRename.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    this._buttonRename.Click += new System.EventHandler(this.buttonRename_Click);

                    // 
                    // buttonDelete
                    // 
                    _buttonDelete = new Button();
                    this._buttonDelete.Anchor = AnchorStyles.Left;
                    this._buttonDelete.Location = new System.Drawing.Point(0, 0);
                    this._buttonDelete.Name = "_buttonDelete";
                    this._buttonDelete.Size = new System.Drawing.Size(64, 23);
                    this._buttonDelete.MinimumSize = new System.Drawing.Size(64, 23);
                    this._buttonDelete.TabIndex = 0;
                    this._buttonDelete.Text = Mui.Localization.GetString("globalCaptionDelete");
                    this._buttonDelete.UseVisualStyleBackColor = true;
                    this._buttonDelete.AutoSize = true;
                    this._buttonDelete.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    this._buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);

                    // The checkbox is created only when formulas are enabled; later code checks it
                    // for null before use.
                    if (!ForceDisableCalculateFormulasRefreshCheckBox)
                    {
                        if (includeFormulasForCalculatingValue)
                        {
                            _checkBoxUpdateParametersByFormulas = new CheckBox();
                            this._checkBoxUpdateParametersByFormulas.Anchor = System.Windows.Forms.AnchorStyles.Left;
                            this._checkBoxUpdateParametersByFormulas.AutoSize = true;
                            this._checkBoxUpdateParametersByFormulas.Location = new System.Drawing.Point(12, 279);
                            this._checkBoxUpdateParametersByFormulas.Name = "checkBoxUpdateParametersByFormulas";
                            this._checkBoxUpdateParametersByFormulas.Size = new System.Drawing.Size(134, 17);
                            this._checkBoxUpdateParametersByFormulas.TabIndex = 13;
                            this._checkBoxUpdateParametersByFormulas.Text = Mui.Localization.GetString("checkBoxUpdateParametersByFormulas");
                            this._checkBoxUpdateParametersByFormulas.UseVisualStyleBackColor = true;
                            // Its handler writes the flag into the formula settings and saves them
                            // at once.
                            this._checkBoxUpdateParametersByFormulas.CheckedChanged += _checkBoxUpdateParametersByFormulas_CheckedChanged;
                        }
                    }

                    // Auto-sizing lets the bar grow and shrink to fit its controls.
                    _tableLayoutPanelConfigurationControls.AutoSize = true;
                    _tableLayoutPanelConfigurationControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    // A sixth column is kept only for the formula checkbox. Five buttons and the
                    // combo use columns 0 to 4. Each column fits its control: in this auto-sized table
                    // percent columns (23.33% each, 2.24% for the checkbox) grow the table until each holds
                    // its control at its share, in .NET as in Mono, which made the bar some 14,000 px wide.
                    _tableLayoutPanelConfigurationControls.ColumnCount = includeFormulasForCalculatingValue ? 6 : 5;
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
                    this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
                    if (!ForceDisableCalculateFormulasRefreshCheckBox)
                        if (includeFormulasForCalculatingValue)
                            this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
                    this._tableLayoutPanelConfigurationControls.Margin = new Padding(0);
                    this._tableLayoutPanelConfigurationControls.Padding = new Padding(0);
                    // Row 0 holds everything: the combo in column 0, Save As, Save, Rename and
                    // Delete in columns 1 to 4, and the checkbox, when present, in column 5.
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._comboBoxSavedConfiguration, 0, 0);
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSaveAs, 1, 0);
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSave, 2, 0);
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonRename, 3, 0);
                    this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonDelete, 4, 0);
                    if (!ForceDisableCalculateFormulasRefreshCheckBox)
                        if (includeFormulasForCalculatingValue)
                            if (_checkBoxUpdateParametersByFormulas != null)
                                this._tableLayoutPanelConfigurationControls.Controls.Add(this._checkBoxUpdateParametersByFormulas, 5, 0);

                    // 
                    // Top Panel
                    // 
                    _tableLayoutPanelTopControls.AutoSize = true;
                    _tableLayoutPanelTopControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                    _tableLayoutPanelTopControls.Dock = System.Windows.Forms.DockStyle.Fill;
                    // Column 0 takes the configuration bar, column 1 is a 100 percent column that
                    // absorbs spare width, column 2 takes the add/remove column checkbox, and
                    // columns 3 and 4 take the row-count labels. Column 5 gets a style, but
                    // nothing here is placed in it.
                    _tableLayoutPanelTopControls.ColumnCount = 6;
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                    _tableLayoutPanelTopControls.Controls.Add(_tableLayoutPanelConfigurationControls, 0, 0);

                    //Settings for Add remove column
                    System.Windows.Forms.Control yourDynamicControl = GuiControlUtils.GetControlByName(_elementBrowser, "checkBoxDynamicSectionBox");
                    // The control is moved into the bar only if the browser has one by that name.
                    if (yourDynamicControl != null)
                    {
                        yourDynamicControl.Dock = System.Windows.Forms.DockStyle.Fill;
                        _tableLayoutPanelTopControls.Controls.Add(yourDynamicControl, 2, 0);
                    }

                    // row and rowsCount
                    _elementBrowser.labelNumberOfRows.Dock = System.Windows.Forms.DockStyle.Fill;
                    // The browser's row-count label and its value are moved into the bar and fill
                    // their cells.
                    _elementBrowser.labelNumberOfRowsValue.Dock = System.Windows.Forms.DockStyle.Fill;
                    _tableLayoutPanelTopControls.Controls.Add(_elementBrowser.labelNumberOfRows, 3, 0);
                    _tableLayoutPanelTopControls.Controls.Add(_elementBrowser.labelNumberOfRowsValue, 4, 0);

                    _tableLayoutPanelTopControls.Location = new System.Drawing.Point(0, 0);
                    _tableLayoutPanelTopControls.Name = "tableLayoutPanelTopControls";
                    _tableLayoutPanelTopControls.RowCount = 1;
                    _tableLayoutPanelTopControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
                    _tableLayoutPanelTopControls.Size = new System.Drawing.Size(608, 29);
                    _tableLayoutPanelTopControls.TabIndex = 0;
                    // Puts the finished bar in the first cell of the browser's own layout.
                    browserLayoutPanel.Controls.Add(_tableLayoutPanelTopControls, 0, 0);
                    // Mono only: its table gives a cell to the first control set there, hidden or not (.NET skips hidden
                    // ones), so the section hidden above, set first, would hold cell 0, 0 and push this bar below the browser.
                    browserLayoutPanel.Controls.SetChildIndex(_elementBrowser.pnDynamicSection123, browserLayoutPanel.Controls.Count - 1);

                    // Resumes layout without an immediate pass, then lays out each panel
                    // explicitly, inner panel first.
                    _tableLayoutPanelConfigurationControls.ResumeLayout(false);
                    _tableLayoutPanelConfigurationControls.PerformLayout();
                    _tableLayoutPanelTopControls.ResumeLayout(false);
                    _tableLayoutPanelTopControls.PerformLayout();

                    // The list and button states are set before IsLoaded becomes true, so
                    // selecting the current configuration here does not reopen it.
                    SetSavedConfiguration();
                    SetConfigurationControls();
                    IsLoaded = true;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RefreshControls()  ", ex);
            }
            // Runs even after a failure above, and passes a null panel if none was built.
            RefreshCustomControls();
        }

        /// <summary>
        /// Passes the top panel to the caller's callback, if one is set; any exception it throws is
        /// ignored.
        /// </summary>
        public void RefreshCustomControls()
        {
            try
            {
                if (_refreshControls != null)
                    _refreshControls.Invoke(_tableLayoutPanelTopControls);
            }
            catch { }
        }

        /// <summary>
        /// Stores the checkbox state as the formulas' recalculate-on-load flag and saves the
        /// formulas right away, which also copies them into the selected saved configuration.
        /// Setting Checked in code to a different value raises this handler too, so reloading
        /// formulas can trigger a save.
        /// </summary>
        private void _checkBoxUpdateParametersByFormulas_CheckedChanged(object sender, EventArgs e)
        {
            if (_formulasController != null)
                if (_formulasController.AvailableFormulasForParameters != null)
                {
                    _formulasController.AvailableFormulasForParameters.automaticRecalculateOnLoad = _checkBoxUpdateParametersByFormulas.Checked;
                    SaveFormulasByCurrentSelectedParametersFile();
                }
        }

        /// <summary>
        /// Fills a combo with the configurations for a category. The combo argument lets another
        /// list be filled from the same table, and the category argument replaces the browser's
        /// categories when choosing the folder. Only the controller's own combo is then moved to
        /// the row that matches _elementFilterSelected.
        /// </summary>
        public void SetSavedConfiguration(ComboBox comboBox = null, Category category = null)
        {
            try
            {
                ComboBox _comboBox = _comboBoxSavedConfiguration;
                if (comboBox != null)
                    _comboBox = comboBox;

                // DataSource is cleared first because WinForms refuses Items.Clear on a bound
                // combo.
                _comboBox.DataSource = null;
                _comboBox.Items.Clear();

                DataTable dt = GetSavedConfigurations(FilePrefix, category);
                if (dt != null)
                {
                    // Rows show the "Files" text and carry the "Value" text; placeholder and
                    // default rows have no Value. When the table is null, the combo stays empty.
                    _comboBox.DataSource = dt.DefaultView;
                    _comboBox.DisplayMember = "Files";
                    _comboBox.ValueMember = "Value";
                }

                if (comboBox == null)
                {
                    // IsLoaded is cleared only for the reselection and then restored to its
                    // previous value, so the selection handler does not open the configuration.
                    bool wasLoaded = IsLoaded;
                    IsLoaded = false;
                    SetSavedConfigurationItem();
                    IsLoaded = wasLoaded;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetSavedConfiguration()  ", ex);
            }
        }

        /// <summary>
        /// Selects the first row whose displayed name equals
        /// _elementFilterSelected.ConfigurationName, using a case-sensitive comparison; with no
        /// match, the selection stays as it is. With lockEvent set, it clears IsLoaded during the
        /// search and sets it to true afterwards, whatever it was before.
        /// </summary>
        private void SetSavedConfigurationItem(bool lockEvent = false)
        {
            if (lockEvent)
                IsLoaded = false;

            for (int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++)
            {
                DataRowView item = _comboBoxSavedConfiguration.Items[i] as DataRowView;
                if (item[_comboBoxSavedConfiguration.DisplayMember].ToString() == _elementFilterSelected.ConfigurationName)
                {
                    _comboBoxSavedConfiguration.SelectedIndex = i;
                    break;
                }
            }

            if (lockEvent)
                IsLoaded = true;
        }

        /// <summary>
        /// Returni all saved configuration for relevant category/element
        /// </summary>
        /// <param name="filePrefix"></param>
        /// <returns></returns>
        public DataTable GetSavedConfigurations(string filePrefix, Category category = null)
        {
            // Builds the list table and, as a side effect, sets _folder to <configuration
            // folder>/<category>. Row order is the placeholder with no path or value, then any
            // defaults the controller adds, then one row per file whose name starts with the
            // prefix. Returns null when there is no category or on an error.
            try
            {
                string categoryName = null;
                List<string> categories = null;
                // A given category wins; otherwise the browser's categories decide, and no
                // categories means no list.
                if (category != null)
                {
                    categoryName = category.Name;
                }
                else
                {
                    categories = _elementBrowser.GetAllElementsCategoriesNames();
                    if (categories.Count == 1)
                    {
                        categoryName = categories[0];
                    }
                    else if (categories.Count > 1)
                    {
                        categoryName = _multiCategoryName;
                    }
                }
                if (categoryName == null)
                    return null;

                _folder = Path.Combine(_multiConfigurationFolder, categoryName);
                // The relative folder is resolved through ApplicationData. If the result is blank,
                // missing or unreadable, files stays null and the table holds only the placeholder
                // and the defaults.
                string dataConfigurationFolder = ApplicationData.GetFileName(_folder, ApplicationData.FileExistsAction.None);
                string[] files = null;
                try
                {
                    if (!string.IsNullOrWhiteSpace(dataConfigurationFolder))
                        if (Directory.Exists(dataConfigurationFolder))
                            files = Directory.GetFiles(dataConfigurationFolder);
                }
                catch { }

                DataTable configurationsTable = new System.Data.DataTable();
                configurationsTable.Columns.Add("FullPath");
                configurationsTable.Columns.Add("Files");
                configurationsTable.Columns.Add("Value");
                configurationsTable.Columns.Add("IsDefault", typeof(bool));
                string selectConfigurationMessage = Localization.GetString("globalCaptionPleaseSelectConfiguration"); // "Please select configuration...";
                // Placeholder at index 0; its Value and IsDefault end up DBNull, which other
                // methods use to tell it apart from saved files.
                configurationsTable.Rows.Add(new object[] { null, selectConfigurationMessage, null });

                if (this._elementBrowser != null)
                {
                    ElementInfoControlerModify2 controler = this._elementBrowser.controler as ElementInfoControlerModify2;
                    if (controler != null)
                    {
                        // Default configurations come from the browser's controller and are added
                        // before the saved files.
                        if (controler.DefaultConfiguration != null)
                            controler.DefaultConfiguration.AddDefaultConfigurations(ref configurationsTable);
                    }
                }

                if ((files == null || files.Length == 0) && configurationsTable.Rows.Count < 1)
                    return null;

                if (files != null)
                {
                    foreach (string fullPathFfileName in files)
                    {
                        try
                        {
                            string fileName = Path.GetFileName(fullPathFfileName);
                            // Prefix test, then name extraction. With prefix "sp_", "sp_Plan.xml"
                            // becomes a row named "Plan" with that full path, and "sg_Plan.xml" is
                            // skipped. A name shorter than the prefix, such as "a", makes
                            // Substring throw and is skipped by the catch.
                            if (fileName.Substring(0, filePrefix.Length) == filePrefix)
                            {
                                string itemName = Path.GetFileNameWithoutExtension(fileName).Substring(filePrefix.Length);
                                configurationsTable.Rows.Add(new object[] { fullPathFfileName, itemName, itemName });
                            }
                        }
                        catch { }
                    }
                }

                GC.Collect(); //Clean GC for issue when refresh configuration...

                return configurationsTable;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetSavedConfigurations(string filePrefix)  ", ex);
            }
            // An error gives null, which leaves the combo empty in SetSavedConfiguration.
            return null;
        }

        /// <summary>
        /// Updates the bar's enabled state. The panel is enabled when the browser reports exactly
        /// one category and is not disabled here otherwise. When the selected row has no Value (the
        /// placeholder or a default), Delete, Rename and Save are disabled while Save As stays on;
        /// a saved file enables all three. With nothing selected, the buttons keep their state.
        /// </summary>
        public void SetConfigurationControls()
        {
            try
            {
                List<string> categories = _elementBrowser.GetAllElementsCategoriesNames();
                if (categories.Count == 1)
                {
                    _tableLayoutPanelConfigurationControls.Enabled = true;
                }

                DataRowView selected = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (selected != null)
                {
                    if (selected["Value"] is DBNull)
                    {
                        _buttonDelete.Enabled = false;
                        _buttonRename.Enabled = false;
                        _buttonSave.Enabled = false;
                    }
                    else
                    {
                        this._buttonDelete.Enabled = true;
                        this._buttonRename.Enabled = true;
                        this._buttonSave.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetConfigurationControls()  ", ex);
            }
        }

        /// <summary>
        /// Menu handler that runs SaveFileAs.
        /// </summary>
        private void miSave_Click(object sender, EventArgs e)
        {
            SaveFileAs();
        }

        /// <summary>
        /// Saves the current working files as a new named configuration. The prompt is prefilled
        /// with the selected name; a cancelled or empty entry does nothing, and an existing sp_
        /// file with that name stops it with a warning. The working grouping file is stamped with
        /// the new name and a fresh GUID before both working files are copied, so the new pair
        /// carries them. Formulas and sort/filter state are then stored, a row is appended and
        /// selected by name with IsLoaded cleared, and the buttons are updated.
        /// </summary>
        public virtual void SaveFileAs()
        {
            string newName = null;
            FormGetValue form = new FormGetValue(_buttonSaveAs.Text, typeof(String), Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref form);
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                newName = form.ReturnValue;
            }

            if (!string.IsNullOrEmpty(newName))
            {
                // Get filenames from configuration name :
                string dspFFN, dsgFFN;
                // Example: "Plan" with the single category "Doors" gives sp_Plan.xml and
                // sg_Plan.xml in the Doors folder.
                GetFiles(newName, out dspFFN, out dsgFFN);
                if (File.Exists(dspFFN))
                {
                    //selectedParameters file exists
                    MessageBoxUtilities.ShowText(Localization.GetString("messageConfiguration001", newName), MessageBoxIcon.Warning);
                    return;
                }


                // The resolved working files are the source of the copy.
                string copyFrom = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string copyGroupFrom = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);

                // The stamp is written to the working grouping file itself, so the open state
                // keeps the new name and UID as well.
                ElementFilterSelected.SetConfigurationName(copyGroupFrom, newName);
                ElementFilterSelected.SetConfigurationUID(copyGroupFrom, Guid.NewGuid().ToString());

                InputOutputUtilities.CopyFile(copyFrom, dspFFN);
                InputOutputUtilities.CopyFile(copyGroupFrom, dsgFFN);

                //Save formulas file :
                if (_formulasController != null)
                {
                    _formulasController.CopyFormulasToApropriateConfigurationBySelectedParametersFile(copyFrom, dspFFN);
                }
                // Sort/filter state is stored under "<name>.xml" for singleCategory.
                SerializeSortFilterController(newName);
                if (SortFilterController != null)
                    SortFilterController.FromSelection = false;
                // Kept false while the row is added and selected, so the selection handler does
                // not reopen the files just saved.
                IsLoaded = false;
                AddRow(dspFFN, newName);
                // Re-read so its ConfigurationName is the new name and SetSavedConfigurationItem
                // picks the new row.
                _elementFilterSelected = ApplicationData.DeserializeXml(typeof(DataSerializations.ElementFilterSelected), _groupingFileName) as DataSerializations.ElementFilterSelected;
                SetSavedConfigurationItem();
                SetConfigurationControls();
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Prefills the prompt with the selected row's Value; an empty or missing value leaves the
        /// prompt without a default.
        /// </summary>
        protected void SetSelectedValue(ref FormGetValue form)
        {
            string selectedItemValue = GetSelectedValue();
            if (!string.IsNullOrEmpty(selectedItemValue))
                form.SetDefaultValueString(selectedItemValue);
        }

        /// <summary>
        /// Returns the selected Value as text. The placeholder's DBNull yields an empty string.
        /// With no selection, SelectedValue is null, the call throws, the error is logged and null
        /// is returned.
        /// </summary>
        protected string GetSelectedValue()
        {
            try
            {
                return _comboBoxSavedConfiguration.SelectedValue.ToString();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Appends a row to the table behind the combo's DataView, with Value equal to the name so
        /// the selection handler can open it later; IsDefault is left unset. Errors, such as a
        /// combo with no DataView, are only logged.
        /// </summary>
        private void AddRow(string FullPath, string name)
        {
            try
            {
                DataView dv = _comboBoxSavedConfiguration.DataSource as DataView;
                DataTable dt = dv.Table;
                DataRow row = dt.NewRow();
                row["FullPath"] = FullPath;
                row["Files"] = name;
                row["Value"] = name;
                dt.Rows.Add(row);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Builds the full paths of the saved pair for a name from the browser's categories, not
        /// from _folder. Both outputs stay null when there is no category or on an error. Example:
        /// "Plan" with categories "Doors" and "Windows" gives sp_Plan.xml and sg_Plan.xml under the
        /// _multiCategoryName folder.
        /// </summary>
        protected void GetFiles(string configurationName, out string dspFFN, out string dsgFFN)
        {
            dspFFN = null;
            dsgFFN = null;
            try
            {
                List<string> categories = _elementBrowser.GetAllElementsCategoriesNames();
                string categoryName = null;
                if (categories.Count == 1)
                {
                    categoryName = categories[0];
                }
                else if (categories.Count > 1)
                {
                    categoryName = _multiCategoryName;
                }

                if (categoryName == null)
                    return;
                string folder = Path.Combine(_multiConfigurationFolder, categoryName);

                string dsp = Path.Combine(folder, FilePrefix + configurationName + ".xml");
                string dsg = Path.Combine(folder, FilePrefixGroup + configurationName + ".xml");

                dspFFN = ApplicationData.GetFileName(dsp, ApplicationData.FileExistsAction.None);
                dsgFFN = ApplicationData.GetFileName(dsg, ApplicationData.FileExistsAction.None);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFiles(string configurationName, out string dspFFN, out string dsgFFN)  ", ex);
            }
        }

        /// <summary>
        /// Deletes the files behind the rows selected in formShowData's grid, if that form is set.
        /// Row indexes go into a set, so a row with several selected cells is handled once, and a
        /// row whose delete fails stays. Rows are removed from the highest index down so each
        /// removal leaves the remaining indexes valid: with rows 2 and 5 selected, 5 goes first,
        /// then 2.
        /// </summary>
        private void miDeleteSelectedConfigurations_Click(object sender, EventArgs e)
        {
            try
            {
                if (formShowData != null)
                {
                    HashSet<int> toDelete = new HashSet<int>();
                    System.Windows.Forms.DataGridView grid = formShowData.dataGrid;

                    foreach (System.Windows.Forms.DataGridViewCell cell in grid.SelectedCells)
                    {
                        try
                        {
                            string filePath = cell.OwningRow.Cells["FullPath"].Value.ToString();
                            File.Delete(filePath);
                            toDelete.Add(cell.OwningRow.Index);
                        }
                        catch
                        { }
                    }

                    try
                    {
                        IOrderedEnumerable<int> order = from i in toDelete orderby i descending select i;
                        foreach (int tde in order)
                        {
                            grid.Rows.RemoveAt(tde);
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" miDeleteSelectedConfigurations_Click(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Opens the chosen configuration when IsLoaded is true. A non-empty Value opens the saved
        /// pair by that name. An empty Value opens a default row's file when its IsDefault is true
        /// and does nothing for the placeholder. Button states are refreshed after either path, and
        /// errors are logged.
        /// </summary>
        public virtual void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (IsLoaded)
                {
                    if (_comboBoxSavedConfiguration.SelectedValue != null)
                    {
                        if (!(_comboBoxSavedConfiguration.SelectedValue is DataRowView)) //ignore default IsDefault columns
                        {
                            if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                            {
                                OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                            }
                            else
                            {
                                DataRowView dr = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                                if (dr != null)//restore default
                                    if (DataSetUtilities.GetValueBool(dr.Row, "IsDefault"))
                                        OpenConfigurationDefault(dr["FullPath"].ToString());
                            }
                            SetConfigurationControls();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Files are copied before the host form refreshes, so the refresh reads the new working
        /// state.
        /// </summary>
        protected void OpenConfiguration1(string configurationName)
        {
            CopyConfigurationFiles(configurationName);
            if (SortFilterController != null)
                SortFilterController.FromSelection = false;
            CloseDataRefresh();
        }

        /// <summary>
        /// Copies the saved pair for a name from _folder over the working files, both resolved with
        /// the Delete action. When formulas are enabled, their files follow and are reloaded, which
        /// also updates the checkbox.
        /// </summary>
        public void CopyConfigurationFiles(string configurationName)
        {
            string folder = _folder;
            string dspf = Path.Combine(folder, FilePrefix + configurationName + ".xml");
            string dsgf = Path.Combine(folder, FilePrefixGroup + configurationName + ".xml");

            string dspFFN = ApplicationData.GetFileName(dspf, ApplicationData.FileExistsAction.None);
            string dsgFFN = ApplicationData.GetFileName(dsgf, ApplicationData.FileExistsAction.None);

            string selectedParametersFile = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            string groupingFile = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.Delete);

            InputOutputUtilities.CopyFile(dspFFN, selectedParametersFile);
            InputOutputUtilities.CopyFile(dsgFFN, groupingFile);
            if (_formulasController != null)
            {
                _formulasController.CopyFormulasFilesBySelectedParametersFile(dspFFN, selectedParametersFile);
                OpenFormulasByCurrentSelectedParametersFile();
            }
        }

        /// <summary>
        /// Category overload: reads the pair from &lt;configuration folder&gt;/&lt;category&gt; and
        /// writes to working names derived from the category rather than from the controller.
        /// Example: category "Walls" writes sp_Walls.xml and grouping_sp_Walls.xml. Formula files
        /// are copied but not reloaded, and no refresh follows.
        /// </summary>
        public void CopyConfigurationFiles(string categoryName, string configurationName)
        {
            string folder = Path.Combine(_multiConfigurationFolder, categoryName);
            string dspf = Path.Combine(folder, FilePrefix + configurationName + ".xml");
            string dsgf = Path.Combine(folder, FilePrefixGroup + configurationName + ".xml");

            string dspFFN = ApplicationData.GetFileName(dspf, ApplicationData.FileExistsAction.None);
            string dsgFFN = ApplicationData.GetFileName(dsgf, ApplicationData.FileExistsAction.None);

            //Restore XXX_Naziv grupe.xml to temp /ProjectData/... file
            string selectedParametersFile = FilePrefix + categoryName + ".xml";
            string selectedParametersFileName = ApplicationData.GetFileName(selectedParametersFile, ApplicationData.FileExistsAction.Delete);
            string groupingFile = ApplicationData.GetFileName("grouping_" + selectedParametersFile, ApplicationData.FileExistsAction.Delete);

            InputOutputUtilities.CopyFile(dspFFN, selectedParametersFileName);
            InputOutputUtilities.CopyFile(dsgFFN, groupingFile);



            if (_formulasController != null)
            {
                _formulasController.CopyFormulasFilesBySelectedParametersFile(dspFFN, selectedParametersFileName);
            }
        }

        /// <summary>
        /// Opens a default configuration from its full path. Its grouping file lies beside it with
        /// a "grouping_" prefix, so defs/walls.xml pairs with defs/grouping_walls.xml. Both are
        /// copied over the working files and the host refreshes; formulas are not touched.
        /// </summary>
        protected void OpenConfigurationDefault(string fileName)
        {
            string dsp = fileName;
            string path = Path.GetDirectoryName(fileName);
            string fName = "grouping_" + Path.GetFileName(fileName);
            string dsg = Path.Combine(path, fName);

            string dspFFN = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            string dsgFFN = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.Delete);

            InputOutputUtilities.CopyFile(dsp, dspFFN);
            InputOutputUtilities.CopyFile(dsg, dsgFFN);

            CloseDataRefresh();
        }
        /// <summary>
        /// SaveFileAs catches nothing itself, so errors are caught and logged here.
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
        /// Deletes the selected saved configuration and ignores rows without a Value. The name
        /// comes from the combo text, which equals Value for file rows. The combo moves to the
        /// placeholder before the files are deleted, so with IsLoaded true the change handler sees
        /// the placeholder rather than the row being removed. The sort/filter entry for
        /// singleCategory is removed next, and finally the row at the index captured first.
        /// </summary>
        public virtual void DeleteClick()
        {
            try
            {
                DataRowView selectedItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (selectedItem != null && (selectedItem["Value"] is DBNull))
                {
                    return; //default configs...
                }
                else
                {
                    // Captured before the reset to 0; because the combo is bound to the DataView,
                    // this index is the row's position in that view.
                    int itemIndex = _comboBoxSavedConfiguration.SelectedIndex;
                    string forDelete = _comboBoxSavedConfiguration.Text;
                    string dspFFN = null;
                    string dsgFFN = null;
                    GetFiles(forDelete, out dspFFN, out dsgFFN);

                    _comboBoxSavedConfiguration.SelectedIndex = 0;

                    InputOutputUtilities.DeleteFile(dspFFN);
                    InputOutputUtilities.DeleteFile(dsgFFN);

                    if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                        SortFilterController.Delete(singleCategory, forDelete);


                    DataView dv = _comboBoxSavedConfiguration.DataSource as DataView;
                    dv.Delete(itemIndex);
                }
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
        /// Renames the selected saved configuration. It needs at least the placeholder and one
        /// other row, and stops for rows without a Value. The old pair is deleted and the current
        /// working files are written under the new name, so the renamed entry holds the open state
        /// rather than the old files. Formula files move with it, and the sort/filter entry is
        /// renamed.
        /// </summary>
        public virtual void RenameClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count >= 2)
                {
                    string selected = null;
                    DataRowView selectedItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                    if (!(selectedItem["Value"] is DBNull))
                        selected = selectedItem["Value"].ToString();
                    else
                        return; /*Default configs selected*/

                    string newName = null;
                    FormGetValue form = new FormGetValue(_buttonRename.Text, typeof(String), Localization.GetString("messageEnterConfigurationName"));
                    SetSelectedValue(ref form);
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        newName = form.ReturnValue;
                    }

                    if (!string.IsNullOrEmpty(newName))
                    {
                        string dspExisting = null;
                        string dsgExisting = null;
                        GetFiles(newName, out dspExisting, out dsgExisting);
                        // The clash check is skipped when the names match ignoring case, so
                        // changing only the case of a name, such as "plan" to "Plan", is accepted.
                        if (!string.Equals(newName, selected, StringComparison.OrdinalIgnoreCase) && File.Exists(dspExisting))
                        {
                            //selectedParameters file exists
                            MessageBoxUtilities.ShowText(Localization.GetString("messageConfiguration001", newName), MessageBoxIcon.Warning);
                            return;
                        }

                        string dspOld = null;
                        string dsgOld = null;
                        GetFiles(selected, out dspOld, out dsgOld);

                        InputOutputUtilities.DeleteFile(dspOld);
                        InputOutputUtilities.DeleteFile(dsgOld);

                        string dspFFNnew = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                        string dsgFFNnew = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);

                        // The new name is written into the working grouping file before it is
                        // copied, so the saved sg_ file carries it.
                        ElementFilterSelected.SetConfigurationName(dsgFFNnew, newName);

                        string dspNewFFN = null;
                        string dsgNewFFN = null;
                        GetFiles(newName, out dspNewFFN, out dsgNewFFN);

                        InputOutputUtilities.CopyFile(dspFFNnew, dspNewFFN);
                        InputOutputUtilities.CopyFile(dsgFFNnew, dsgNewFFN);
                        if (_formulasController != null)
                        {
                            _formulasController.MoveFileBySelectedParametersFile(dspFFNnew, dspNewFFN);
                        }
                        if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                            SortFilterController.Rename(singleCategory, selected, newName);

                        // The row is updated in place from the re-read name; then, with IsLoaded
                        // false, the combo moves to the placeholder and back to the row by name,
                        // so nothing is reopened.
                        _elementFilterSelected = ApplicationData.DeserializeXml(typeof(DataSerializations.ElementFilterSelected), _groupingFileName) as DataSerializations.ElementFilterSelected;
                        DataRowView item = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                        item["Files"] = _elementFilterSelected.ConfigurationName;
                        item["Value"] = _elementFilterSelected.ConfigurationName;
                        item["FullPath"] = dspNewFFN;
                        IsLoaded = false;
                        _comboBoxSavedConfiguration.SelectedIndex = 0;
                        SetSavedConfigurationItem();
                        IsLoaded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveClick();
        }

        /// <summary>
        /// Overwrites the selected saved configuration with the working files. If only the
        /// placeholder is listed, or the selected row has no Value, it falls back to SaveFileAs.
        /// Otherwise the old pair is deleted, the working grouping file is stamped with the name,
        /// both working files are copied in, and the sort/filter state and formulas are stored
        /// under the same name. Unlike SaveFileAs, the UID is not changed.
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
                    DataRowView selectedItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                    if (selectedItem != null)
                    {
                        if ((selectedItem["Value"] is DBNull))
                        {
                            SaveFileAs();
                        }
                        else
                        {
                            string selected = selectedItem["Value"].ToString();

                            string dspfFrom = null;
                            string dsgfFrom = null;
                            GetFiles(selected, out dspfFrom, out dsgfFrom);

                            InputOutputUtilities.DeleteFile(dspfFrom);
                            InputOutputUtilities.DeleteFile(dsgfFrom);

                            string dspFFNnew = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                            string dsgFFNNew = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);

                            ElementFilterSelected.SetConfigurationName(dsgFFNNew, selected);

                            InputOutputUtilities.CopyFile(dspFFNnew, dspfFrom);
                            InputOutputUtilities.CopyFile(dsgFFNNew, dsgfFrom);
                            SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
                            if (_formulasController != null)
                            {
                                _formulasController.CopyFormulasFilesBySelectedParametersFile(dspFFNnew, dspfFrom);
                            }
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
        /// Applies the sort and filter stored as "&lt;selected value&gt;.xml" for singleCategory to
        /// the browser grid, then updates the row count. Nothing happens without a sort/filter
        /// controller, when the browser was opened from a selection, or when there is no category
        /// key; errors are ignored.
        /// </summary>
        public void SetSortFilter()
        {
            if (SortFilterController != null)
            {
                if (SortFilterController.FromSelection)
                    return;
                {
                    if (!string.IsNullOrEmpty(singleCategory))
                        try
                        {
                            SortFilterController.SetSortAndFilter(ref _elementBrowser.bidBrowser, singleCategory, _comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                            _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
                        }
                        catch { }
                }
            }
        }

        /// <summary>
        /// Saves the grid's current sort and filter under singleCategory and "&lt;name&gt;.xml",
        /// the same key SetSortFilter reads back.
        /// </summary>
        protected void SerializeSortFilterController(string serializationName)
        {
            if (SortFilterController != null)
            {
                SortFilterController.Serialize(singleCategory, serializationName + ".xml", _elementBrowser.bidBrowser);
            }
        }

        /// <summary>
        /// Clears FromSelection. If the browser sits in a form implementing IExitCodes, it sends a
        /// selection to Revit and asks that form to close and refresh; with the multi-category key
        /// all browser elements are selected, otherwise the grid's elements. Other forms get no
        /// refresh.
        /// </summary>
        public virtual void CloseDataRefresh()
        {
            if (SortFilterController != null)
                SortFilterController.FromSelection = false;

            IExitCodes form = _elementBrowser.FindForm() as IExitCodes;
            if (form != null)
            {
                if (singleCategory == _multiCategoryName)
                    _elementBrowser.SelectAllElementsInRevit();
                else
                    _elementBrowser.SelectGridViewElementsInRevit();
                form.CloseDataRefresh();
            }
        }

        /// <summary>
        /// Starts SelectedElements as a new set holding every element of AllElements; entries that
        /// are equal under the set's comparison are kept once.
        /// </summary>
        public void InitSelectedElements()
        {
            SelectedElements = new HashSet<ElementInfoCS>();
            foreach (ElementInfoCS element in AllElements)
            {
                SelectedElements.Add(element);
            }
        }

        /// <summary>
        /// Returns the selected Value, or "" when IsLoaded is false, when the value is empty
        /// (placeholder and defaults), or when nothing is selected, in which case the error is
        /// logged first.
        /// </summary>
        public string GetActiveConfigurationName()
        {
            try
            {
                if (IsLoaded)
                    if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                        return _comboBoxSavedConfiguration.SelectedValue.ToString();
                    else
                        return "";
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" string GetActiveConfigurationName()  ", ex);
            }
            return "";
        }

        /// <summary>
        /// Writes a UID into the saved sg_ file of the active configuration under _folder, not into
        /// the working grouping file. Without an active name nothing is written; errors are logged.
        /// </summary>
        public void SetConfigurationUID(string UID)
        {
            try
            {
                string config = GetActiveConfigurationName();
                if (!string.IsNullOrWhiteSpace(config))// assuming only exceptions are null or empty string.
                {
                    string dsgFFNold = ApplicationData.GetFileName(Path.Combine(_folder, FilePrefixGroup + config + ".xml"), ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationUID(dsgFFNold, UID);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetConfigurationUID(string UID)  ", ex);
            }
        }

        /// <summary>
        /// Reads the UID from the active configuration's saved sg_ file in _folder; returns "" when
        /// IsLoaded is false, when no configuration is active, or when reading fails.
        /// </summary>
        public string GetActiveConfigurationUID()
        {
            try
            {
                if (IsLoaded)
                {
                    string config = GetActiveConfigurationName();
                    if (!string.IsNullOrWhiteSpace(config))// assuming only exceptions are null or empty string.
                    {
                        string dsgFFNold = ApplicationData.GetFileName(Path.Combine(_folder, FilePrefixGroup + config + ".xml"), ApplicationData.FileExistsAction.None);
                        return ElementFilterSelected.DeserializeXml(dsgFFNold).UID;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" string GetActiveConfigurationScheduleUID()  ", ex);
            }
            return "";
        }

        /// <summary>
        /// Loads formulas for the working selected-parameters file and mirrors their
        /// recalculate-on-load flag on the checkbox; a changed value raises CheckedChanged, which
        /// saves the formulas again.
        /// </summary>
        internal void OpenFormulasByCurrentSelectedParametersFile()
        {
            if (_formulasController != null)
            {
                _formulasController.OpenFormulasByCurrentSelectedParametersFile(_selectedParametersFileName);
                if (_checkBoxUpdateParametersByFormulas != null)
                    if (_formulasController.AvailableFormulasForParameters != null)
                    {
                        _checkBoxUpdateParametersByFormulas.Checked = _formulasController.AvailableFormulasForParameters.automaticRecalculateOnLoad;
                    }
            }
        }

        /// <summary>
        /// Saves formulas for the working file, then copies them into the selected saved
        /// configuration.
        /// </summary>
        internal void SaveFormulasByCurrentSelectedParametersFile()
        {
            if (_formulasController != null)
            {
                _formulasController.SaveFormulas(_selectedParametersFileName);
                CopyFormulasFileToApropriateConfigurationPlace();
            }
        }

        /// <summary>
        /// Copies the working formulas to the saved sp_ path of the selected configuration; with
        /// the placeholder or a default selected, nothing is copied. Failures are logged.
        /// </summary>
        private void CopyFormulasFileToApropriateConfigurationPlace()
        {
            try
            {
                DataRowView selectedItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (selectedItem != null && !(selectedItem["Value"] is DBNull))
                {
                    string selected = selectedItem["Value"].ToString();
                    string dspfFrom = null;
                    string dsgfFrom = null;
                    GetFiles(selected, out dspfFrom, out dsgfFrom);
                    string dspFFNnew = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    _formulasController.CopyFormulasToApropriateConfigurationBySelectedParametersFile(dspFFNnew, dspfFrom);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Copy files with formulas to apropriate config failed :  ", ex);
            }
        }
    }
}
