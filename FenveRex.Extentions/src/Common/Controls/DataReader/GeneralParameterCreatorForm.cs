/*
 * Loads tabular data into the hosted DataReaderControl grid and writes the values of one grid row
 * into Revit parameters, creating missing shared parameters first. When the grid's data source
 * changes, SetColors takes the first opened file, derives a built-in category from its name,
 * checks which columns already exist as shared parameters for that category, and marks the missing
 * ones with dark gray headers in forCreationParamDefs. The create button then creates those
 * parameters, calls SetColors again, and passes each visible column's cell from the selected row
 * to SetParameterFromDataGridView, for every target element or for project information. Target
 * elements come from a constructor argument or from the current Revit selection. Static fields
 * keep the window bounds from one instance to the next, and AutoRun runs the create step during
 * Load and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Autodesk.Revit.DB;
using FenveRex.UnitUtilities;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    public partial class GeneralParameterCreatorForm : System.Windows.Forms.Form, F1Help
    {
        private UIApplication _uiApp;
        private Document _document;
        /// <summary>
        /// Maps a column name to its parameter type and unit information; SetColors uses it to
        /// build definitions and SetParameterFromDataGridView uses it to convert numbers.
        /// </summary>
        private Dictionary<string, DataReaderParameterInfo> _dataReaderParameterInfo;
        public bool InsertOnlyYellowFieldsToConfigure { get; set; }
        /// <summary>
        /// Definitions built by SetColors for every column that is not already on the first target
        /// element, keyed by column name and handed to the shared parameter check.
        /// </summary>
        private Dictionary<string, SharedParameters.Definition> paramDefs;


        /// <summary>
        /// Subset of paramDefs whose parameters the shared parameter check reported as not created;
        /// the create handlers pass it on for creation. Rebuilt on each SetColors run.
        /// </summary>
        private Dictionary<string, SharedParameters.Definition> forCreationParamDefs = null;
        private Room r;
        /// <summary>
        /// First entry of the control's open file list; its name supplies both the window title and
        /// the category.
        /// </summary>
        private string _fileName = string.Empty;
        
        /// <summary>
        /// INVALID means the category is still unknown and will be parsed from _fileName; a caller
        /// that sets it beforehand skips that parsing.
        /// </summary>
        public BuiltInCategory _builtInCategory = BuiltInCategory.INVALID;
        /// <summary>
        /// Row whose cells are written to parameters; chosen again on each click of the create
        /// button.
        /// </summary>
        public DataGridViewRow selectedRow = null;
        /// <summary>
        /// Elements that receive the values; stays null when no list is passed and nothing is
        /// selected in Revit.
        /// </summary>
        public List<Element> _elementsList = null;
        /// <summary>
        /// Shared parameter group used for the check and for creation; when null or empty, fixed
        /// default group names are used instead.
        /// </summary>
        public string SharedParametersGroupName { get; set; }
        /// <summary>
        /// When true, four bidBrowser buttons are disposed on Load.
        /// </summary>
        public bool DisableButtons = true;
        public bool DisableOpenMenuItems = false;
        private string _formName = string.Empty;
        private string _initialDirectory = string.Empty;
        private string _initialFile = string.Empty;
        /// <summary>
        /// Set to true once the write loop finishes without an uncaught exception, so callers can
        /// tell that parameters were written.
        /// </summary>
        public bool CreateProjectParametersRun = false;
        /// <summary>
        /// When true, a ParameterDataManager updates a tooltip for each written column and is
        /// serialized after the loop.
        /// </summary>
        public bool CreateParametersToolTips = false;
        /// <summary>
        /// When true, Load runs the create step with no message boxes and closes the form at once.
        /// </summary>
        public bool AutoRun = false;
        /// <summary>
        /// These four static fields store the last window bounds, so they are shared by every
        /// instance of this form in the process; SetPosition treats locationX of zero as "nothing
        /// stored".
        /// </summary>
        private static int locationX = 0;
        private static int locationY = 0;
        private static int height = 0;
        private static int width = 0;
        /// <summary>
        /// The parameterless constructor builds the controls, translates their text and connects F1
        /// help; the other constructors chain to it.
        /// </summary>
        public GeneralParameterCreatorForm()
        {
            InitializeComponent();
            // Localization and the help handler are skipped while the form is open in the
            // designer.
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
                this.HelpRequested += new HelpEventHandler(this.OpenHelp);

            }
        }
        /// <summary>
        /// Binds the form to the active document and passes the application to the data reader
        /// control. If the caller gives no element list, the elements currently selected in Revit
        /// are used as targets.
        /// </summary>
        public GeneralParameterCreatorForm(UIApplication uiApp) : this()
        {
            _uiApp = uiApp;
            _document = uiApp.ActiveUIDocument.Document;
            dataReader.UiApp = uiApp;
            dataReader.MustContainWord = RoomSpaceGlobalParameters.wordOST;

            // A UIDocument is built over the active document only to read its current selection.
            UIDocument uidoc = new UIDocument(uiApp.ActiveUIDocument.Document);
            Autodesk.Revit.UI.Selection.Selection selection = uidoc.Selection;
            foreach (Element e in selection.Elements)
            {
                if (e != null)
                {
                    // The list is created lazily, so an empty selection leaves _elementsList null
                    // rather than empty.
                    if (_elementsList == null)
                    {
                        _elementsList = new List<Element>();
                    }
                    _elementsList?.Add(e);
                }
            }

            // Text is translated again now that the data reader has its application, and the
            // bidBrowser control is translated on its own as well.
            Localization.SetControlsText(this);
            Localization.SetControlText(dataReader.bidBrowser);
        }
        /// <summary>
        /// Only constructors that chain through this one subscribe to DataSourceChanged, so
        /// SetColors and parameter detection run only for forms built with a form name.
        /// </summary>
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName) : this(uiApp)
        {

            // _formName is kept apart from Text because SetFormNameWithOpendFileName rebuilds the
            // title from it each time.
            Text = FormName;
            _formName = FormName;
            buttonCreateProjectParameters.Text = Localization.GetString("buttonCreateUpdateProjectParameters");
            dataReader.bidBrowser.DataGridView.DataSourceChanged += new EventHandler(bidBrowser_DataSourceChanged);
        }
        /// <summary>
        /// Calls the constructor that sets InsertOnlyYellowFieldsToConfigure first and then changes
        /// only the opacity.
        /// </summary>
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, bool InsertOnlyYellowFieldsToConfigure, double opacity) : this(uiApp, FormName, InsertOnlyYellowFieldsToConfigure)
        {
            Opacity = opacity;
        }
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, bool InsertOnlyYellowFieldsToConfigure) : this(uiApp, FormName)
        {
            // The flag is stored on the form and also copied to the data reader control, which
            // uses its own copy.
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        }
        /// <summary>
        /// The initial folder and file are stored here and passed to the data reader control as its
        /// starting paths.
        /// </summary>
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, string initialDirectory, string initialFile) : this(uiApp, FormName)
        {
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;
            dataReader.InitialDirectoryPath = initialDirectory;
            dataReader.InitialFilePath = initialFile;
        }

        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, string initialDirectory, string initialFile, bool disableButtons) : this(uiApp, FormName, initialDirectory, initialFile)
        {
            DisableButtons = disableButtons;
        }
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, string initialDirectory, string initialFile, bool disableButtons, bool InsertOnlyYellowFieldsToConfigure) : this(uiApp, FormName, initialDirectory, initialFile, disableButtons)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        }

        /// <summary>
        /// A list passed in here replaces any list collected from the Revit selection by the
        /// chained constructor.
        /// </summary>
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, List<Element> elements) : this(uiApp, FormName)
        {
            _elementsList = elements;
        }
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, List<Element> elements, bool InsertOnlyYellowFieldsToConfigure) : this(uiApp, FormName, elements)
        {
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            dataReader.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
        }
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, List<Element> elements, string initialDirectory, string initialFile) : this(uiApp, FormName, elements)
        {
            _initialDirectory = initialDirectory;
            _initialFile = initialFile;
            dataReader.InitialDirectoryPath = initialDirectory;
            dataReader.InitialFilePath = initialFile;
        }
        /// <summary>
        /// DisableButtons and DisableOpenMenuItems are read only during Load, so they must be set
        /// before the form is shown.
        /// </summary>
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, List<Element> elements, string initialDirectory, string initialFile, bool disableButtons, bool InsertOnlyYellowFieldsToConfigure, bool disableOpenMenuItems = false) : this(uiApp, FormName, elements, initialDirectory, initialFile)
        {
            DisableButtons = disableButtons;
            this.InsertOnlyYellowFieldsToConfigure = InsertOnlyYellowFieldsToConfigure;
            DisableOpenMenuItems = disableOpenMenuItems;
        }
        /// <summary>
        /// With explicit parameter info the create button is rewired to
        /// buttonCreateProjectParameters_Click2, which also accepts several cells from one row, and
        /// a grid click turns a cell selection into whole-row selection.
        /// </summary>
        public GeneralParameterCreatorForm(UIApplication uiApp, string FormName, List<Element> elements, string initialDirectory, string initialFile, Dictionary<string, DataReaderParameterInfo> dataReaderParameterInfo) : this(uiApp, FormName, elements, initialDirectory, initialFile)
        {
            _dataReaderParameterInfo = dataReaderParameterInfo;
            dataReader.DataReaderParameterInfo = dataReaderParameterInfo;
            DisableButtons = true;
            InsertOnlyYellowFieldsToConfigure = false;
            buttonCreateProjectParameters.Click -= buttonCreateProjectParameters_Click;
            buttonCreateProjectParameters.Click += new System.EventHandler(this.buttonCreateProjectParameters_Click2);
            dataReader.bidBrowser.dataGridView.Click += new System.EventHandler(this.bidBrowser_Click);
        }

        /// <summary>
        /// Selects the whole row of each selected cell, so that later SelectedRows holds those
        /// rows; selecting cells in two rows selects both rows, and the create handler then rejects
        /// the selection.
        /// </summary>
        private void bidBrowser_Click(object sender, EventArgs e)
        {
            foreach(DataGridViewCell cell in dataReader.bidBrowser.dataGridView.SelectedCells)
            {
                dataReader.bidBrowser.dataGridView.Rows[cell.OwningRow.Index].Selected = true;
            }
        }

        /// <summary>
        /// Runs the detection only once the new data source has columns; picks up the control's
        /// current parameter info first, because loading a file can replace it.
        /// </summary>
        private void bidBrowser_DataSourceChanged(object sender, EventArgs e)
        {
            if (dataReader.bidBrowser.dataGridView.Columns.Count > 0)
            {
                _dataReaderParameterInfo = dataReader.DataReaderParameterInfo;
                SetColors();

            }
        }
        /// <summary>
        /// Enables the create button, updates the title, resolves the category, marks ID columns as
        /// read-only, and builds paramDefs and forCreationParamDefs. Called on every data source
        /// change and again after parameters are created, so the gray headers match the new state.
        /// </summary>
        private void SetColors()
        {
            buttonCreateProjectParameters.Enabled = true;
            buttonCreateProjectParameters.Enabled = true;
            if (dataReader != null)
            {
                if (dataReader._openFiles != null && dataReader._openFiles.Count > 0)
                {
                    // Only the first open file determines the category and the title.
                    _fileName = dataReader._openFiles[0];
                }
            }
            SetFormNameWithOpendFileName();

            // Once a category is known it is kept, so later files with other names do not change
            // it.
            if (_builtInCategory == BuiltInCategory.INVALID)
            {
                GetBuiltInCategoryFromFileName();
            }
            if (_builtInCategory != BuiltInCategory.INVALID)
            {

                Categories categories = _document.Settings.Categories;
                // A null result means the document has no such category; the else branch reports
                // this and disables the create button.
                Category category = categories.get_Item(_builtInCategory);
                if (category != null)
                {


                    // All header colors are reset first, so columns that were gray before and now
                    // exist lose their marking.
                    foreach (DataGridViewColumn col in dataReader.bidBrowser.DataGridView.Columns)
                    {
                        col.HeaderCell.Style.BackColor = System.Windows.Forms.Control.DefaultBackColor;
                        // Columns whose name contains the ID header text, other than grouping
                        // columns, are tinted light pink and made read-only, so identifier values
                        // cannot be edited.
                        if (col.Name.Contains(DataReaderGlobalParameters.header_ID) && !dataReader.bidBrowser.GroupFields.Contains(col.Name))
                        {
                            dataReader.bidBrowser.DataGridView.Columns[col.Name].DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                            dataReader.bidBrowser.DataGridView.Columns[col.Name].ReadOnly = true;
                        }
                    }
                    // Parameter definitions need type information, so without parameter info only
                    // the coloring above is done.
                    if (_dataReaderParameterInfo != null && _dataReaderParameterInfo.Count > 0)
                    {
                        List<string> fileInfos = new List<string>();
                        // Candidate parameter names are the DataTable columns, leaving out the
                        // Guid column (compared case-insensitively) and grouping columns.
                        foreach (DataColumn col in dataReader.bidBrowser.DataTable.Columns)
                        {

                            if (!col.ColumnName.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) && !dataReader.bidBrowser.GroupFields.Contains(col.ColumnName))
                            {
                                fileInfos.Add(col.ColumnName);
                            }

                        }

                        fileInfos = fileInfos.OrderBy(x => x).ToList();

                        List<string> alreadyFilledParameters = new List<string>();

                        // Only the first target element is inspected: names that already exist on
                        // its instance parameters, or on its type parameters for a FamilyInstance,
                        // count as filled and get no definition.
                        if (_elementsList != null && _elementsList.Count > 0)
                        {
                            try
                            {
                                ParameterSet parameterSet = _elementsList[0].ParametersSet();

                                // Any exception while reading the parameters is swallowed, leaving
                                // alreadyFilledParameters with whatever was collected before the
                                // failure.
                                if (_elementsList[0] != null && parameterSet.Size > 0)
                                {
                                    foreach (Parameter p in parameterSet)
                                    {
                                        if (p != null && fileInfos.Contains(p.Definition.Name))
                                        {
                                            alreadyFilledParameters.Add(p.Definition.Name);
                                        }
                                    }
                                    if (_elementsList[0] is FamilyInstance && ((FamilyInstance)_elementsList[0]).Symbol != null)
                                    {
                                        ParameterSet typeParameterSet = ((FamilyInstance)_elementsList[0]).Symbol.ParametersSet();
                                        foreach (Parameter p in typeParameterSet)
                                        {
                                            if (p != null && fileInfos.Contains(p.Definition.Name))
                                            {
                                                alreadyFilledParameters.Add(p.Definition.Name);
                                            }
                                        }
                                    }

                                }
                            }
                            catch
                            {

                            }
                        }
                        paramDefs = new Dictionary<string, SharedParameters.Definition>();
                        CategorySet categorySet = new CategorySet();
                        categorySet.Insert(categories.get_Item(_builtInCategory));
                        foreach (string item in fileInfos)
                        {

                            // A definition is built when there is no element list, when nothing
                            // was found on the element, or when this name was not found. For
                            // example, with columns Area and Note where the first element already
                            // has Note, only Area gets a definition.
                            if (_elementsList == null || alreadyFilledParameters == null || alreadyFilledParameters.Count <= 0 || !alreadyFilledParameters.Contains(item))
                            {

                                if (_dataReaderParameterInfo.ContainsKey(item))
                                {
                                    // Columns with no entry in the parameter info or no parameter
                                    // type are skipped silently.
                                    if (_dataReaderParameterInfo[item].parameterType != null)
                                    {

                                        try
                                        {
                                            // All definitions share the same category set; the
                                            // parameter group comes from the data reader control,
                                            // or INVALID when it is not set.
                                            if (dataReader.PG_ParameterGroup != null)
                                            {
                                                paramDefs[item] = new SharedParameters.Definition(item, (ParameterType)_dataReaderParameterInfo[item].parameterType, categorySet, (BuiltInParameterGroup)dataReader.PG_ParameterGroup, true, false);
                                            }
                                            else
                                            {
                                                paramDefs[item] = new SharedParameters.Definition(item, (ParameterType)_dataReaderParameterInfo[item].parameterType, categorySet, BuiltInParameterGroup.INVALID, true, false);
                                            }

                                        }
                                        catch (Exception e)
                                        {
                                            // A column whose definition cannot be built is
                                            // reported in a warning and left out, and the loop
                                            // goes on with the next column.
                                            MessageBox.Show(e.Message,
                                                Localization.GetString("messageBoxCaptionMessage"),
                                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        }
                                    }
                                }
                            }
                        }
                        if (string.IsNullOrEmpty(SharedParametersGroupName))
                        {
                            // With no group name set, the check runs against the group "General
                            // Parameters" in the shared parameter file.
                            SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile, "General Parameters", paramDefs, false, true);
                        }
                        else
                        {
                            SharedParameters.CheckSharedParameters(_document, RoomSpaceGlobalParameters.tools4RevitSharedFile, SharedParametersGroupName, paramDefs, false, true);
                        }

                        // The results of the check are read from static lists on SharedParameters,
                        // so these reads must come right after CheckSharedParameters.
                        List<string> existingSharedParameters = SharedParameters.ExistingParametersList;
                        List<string> notCreatedParameters = SharedParameters.NotCreatedParameters;
                        forCreationParamDefs = new Dictionary<string, SharedParameters.Definition>();
                        foreach (string paramName in notCreatedParameters)
                        {

                            // A reported name gets marked and queued only if the grid shows a
                            // column with that name that is not a grouping column.
                            if (dataReader.bidBrowser.dataGridView.Columns.Contains(paramName) && !dataReader.bidBrowser.GroupFields.Contains(paramName))
                            {
                                dataReader.bidBrowser.dataGridView.Columns[paramName].HeaderCell.Style.BackColor
                                    = System.Drawing.Color.DarkGray;
                                // Queued definitions are taken from paramDefs, so each queued name
                                // must be a key built in the loop above.
                                forCreationParamDefs.Add(paramName, paramDefs[paramName]);
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(string.Format(Localization.GetString("messageCategoryFromFileNotFound"), _builtInCategory.ToString()),
                        Localization.GetString("messageBoxCaptionMessage"),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    buttonCreateProjectParameters.Enabled = false;

                }

            }

        }
        /// <summary>
        /// Takes the second-to-last dot-separated part of _fileName as the category name:
        /// "Rooms.OST_Rooms.xlsx" splits into three parts and gives "OST_Rooms", which
        /// GetCategoryId turns into a category id.
        /// </summary>
        private void GetBuiltInCategoryFromFileName()
        {
            if (_fileName != null)
            {
                string[] fileName = _fileName.Split('.');
                if (fileName.Length > 0)
                {
                    object _cat = UnitTypeEnumerator.GetCategoryId(fileName[fileName.Length - 2]);
                    if (_cat != null)
                    {
                        // The lookup returns a boxed number, which is unboxed to int and then cast
                        // to the enum.
                        _builtInCategory = (BuiltInCategory)(int)_cat;

                    }
                    else
                    {
                        // An unknown category name shows a message and disables the create button,
                        // and _builtInCategory stays INVALID.
                        MessageBox.Show(Localization.GetString("messageBuiltInCategoryWasNotFound"),
                            Localization.GetString("messageBoxCaptionMessage"),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        buttonCreateProjectParameters.Enabled = false;
                    }

                }
                else
                {
                    MessageBox.Show(Localization.GetString("messageFileNameFormating"),
                        Localization.GetString("messageBoxCaptionMessage"),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
        }
        /// <summary>
        /// Rebuilds the title from _formName. With one open file the text after the last backslash
        /// is appended: "Rooms" and "C:\data\a.OST_Rooms.xlsx" give "Rooms - a.OST_Rooms.xlsx".
        /// With several files a translated note is appended instead.
        /// </summary>
        private void SetFormNameWithOpendFileName()
        {
            Text = _formName;
            if (!string.IsNullOrEmpty(_fileName))
            {
                if (dataReader._openFiles.Count > 1)
                {
                    Text += " - " + Localization.GetString("messageOpenedVariousFiles");
                }
                else
                {
                    string[] fileName = _fileName.Split('\\');
                    Text += " - " + fileName[fileName.Length - 1];
                }


            }
            else
            {
                Text = _formName;
            }
        }
        /// <summary>
        /// Setting DialogResult closes a modal form with OK; the OK button is hidden on Load, so
        /// this runs only if the button is shown again.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Checks the target elements' category, finds the row to apply, creates queued shared
        /// parameters, then writes each visible data column into the matching parameter of every
        /// target. The form closes with OK unless an exception escapes the per-parameter handlers.
        /// </summary>
        private void buttonCreateProjectParameters_Click(object sender, EventArgs e)
        {
            // In AutoRun mode every message box below is suppressed, and an invalid selection or
            // category just returns.
            bool showMessages = !AutoRun;
            // Titles of linked documents, used below so that elements coming from a link are never
            // written.
            List<DocumentInfo> infos = DocumentInfo.GetLinkedDocumentsInformation(_document);
            // Every element must match the file's category; the first mismatch aborts the whole
            // run. Project information is exempt because it is written through the document
            // instead of the list.
            if (_elementsList != null && _elementsList.Count > 0 && _builtInCategory != BuiltInCategory.OST_ProjectInformation)
            {
                foreach (Element e1 in _elementsList)
                {
                    if (e1 != null && e1.Category != null && e1.Category.Id.IntegerValue != (int)_builtInCategory)
                    {
                        if (showMessages)
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageWrogFileCategory"), e1.Category.Name), ConfigAppDomain.GetComponentName(),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        return;

                    }
                }
            }

            selectedRow = null;
            // A row counts as selected when exactly one full row is selected, or when the grid has
            // just one row and any of its cells is selected; anything else is rejected.
            if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
            {
                selectedRow = dataReader.bidBrowser.dataGridView.SelectedRows[0];
            }
            else if (dataReader.bidBrowser.dataGridView.Rows.Count == 1 && dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
            {
                selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
            }
            if (selectedRow == null)
            {
                if (showMessages)
                {
                    MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneRow"), ConfigAppDomain.GetComponentName(),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return;

            }

            bool result = true;
            try
            {
                // Queued parameters are created before any writing, so GetParameter can find them
                // on the elements below.
                if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                {
                    if (string.IsNullOrEmpty(SharedParametersGroupName))
                    {
                        DataReaderSharedParametersManager.CreateSharedParametersFromColumns(_document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile, RoomSpaceGlobalParameters.ProjectSharedParametersGroupName, forCreationParamDefs, showMessages);

                    }
                    else
                    {
                        DataReaderSharedParametersManager.CreateSharedParametersFromColumns(_document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile, SharedParametersGroupName, forCreationParamDefs, showMessages);
                    }
                }

                // Running SetColors again rebuilds the definitions and header colors from the
                // document, which now holds the created parameters.
                SetColors();
                ParameterDataManager parameterDataManager = null;
                if (CreateParametersToolTips == true)
                {
                    parameterDataManager = ParameterDataManager.Init(_uiApp);
                }

                foreach (DataGridViewColumn col in dataReader.bidBrowser.dataGridView.Columns)
                {

                    // Writes only visible columns, leaving out the Guid column and grouping
                    // columns; a column with no matching parameter is skipped.
                    if (!col.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) && !dataReader.bidBrowser.GroupFields.Contains(col.Name) && col.Visible)
                    {
                        if (parameterDataManager != null) parameterDataManager.UpdateParameterToolTip(col, _builtInCategory);

                        if (_uiApp != null)
                        {
                            if (_builtInCategory == BuiltInCategory.OST_ProjectInformation)
                            {
                                Parameter p = null;
                                try
                                {
                                    // For project information the parameter is looked up on the
                                    // active document; a failed lookup is treated as "no
                                    // parameter".
                                    p = _uiApp.ActiveUIDocument.Document.ProjectInformation.GetParameter(col.Name);
                                }
                                catch
                                {
                                    p = null;
                                }
                                if (p != null)
                                {
                                    try
                                    {
                                        SetParameterFromDataGridView(p, col.Name, selectedRow.Cells[col.Name].Value);
                                    }
                                    catch (Exception exc)
                                    {
                                        // A failure on one parameter is reported together with the
                                        // column name, and the loop goes on with the other columns
                                        // and elements.
                                        if (showMessages)
                                        {
                                            MessageBox.Show(exc.Message + "\n" + col.Name,
                                                    Localization.GetString("messageBoxCaptionMessage"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }

                                    }
                                }
                            }
                            else
                            {
                                // With no target elements nothing is written, yet the run still
                                // counts as successful and closes the form.
                                if (_elementsList != null && _elementsList.Count > 0)
                                {
                                    foreach (Element element in _elementsList)
                                    {
                                        if (element != null)
                                        {
                                            bool isPartOfLink = false;
                                            if (infos != null && infos.Count > 0)
                                            {

                                                for (int linkIndex = 0; linkIndex < infos.Count; linkIndex++)
                                                {
                                                    // An element counts as linked when its document
                                                    // title matches a linked document title, ignoring
                                                    // case.
                                                    if (infos[linkIndex].documentTitle.ToLower().Equals(element.Document.Title.ToLower()))
                                                    {
                                                        isPartOfLink = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (isPartOfLink == false)
                                            {
                                                Parameter p = element.GetParameter(col.Name);
                                                if (p != null)
                                                {
                                                    try
                                                    {
                                                        SetParameterFromDataGridView(p, col.Name, selectedRow.Cells[col.Name].Value);
                                                    }
                                                    catch (Exception exc)
                                                    {
                                                        if (showMessages)
                                                        {
                                                            MessageBox.Show(exc.Message + "\n" + col.Name,
                                                            Localization.GetString("messageBoxCaptionMessage"),
                                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }

                                }
                            }



                        }


                    }

                }

                if (parameterDataManager != null)
                {
                    parameterDataManager.Serialize();
                }
                // Reached only when no exception escaped the loop; per-parameter errors caught
                // inside do not prevent this.
                CreateProjectParametersRun = true;
            }


            catch (Exception ex)
            {
                // An uncaught exception leaves DialogResult unset, so the form stays open after
                // the error is shown.
                result = false;
                if (showMessages)
                {
                    MessageBox.Show(ex.ToString(),
                                 Localization.GetString("messageBoxCaptionMessage"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (result)
            {
                DialogResult = DialogResult.OK;
            }

        }

        /// <summary>
        /// Same steps as buttonCreateProjectParameters_Click, with one more way to choose the row;
        /// wired instead of it by the constructor that takes explicit parameter info.
        /// </summary>
        private void buttonCreateProjectParameters_Click2(object sender, EventArgs e)
        {
            bool showMessages = !AutoRun;
            List<DocumentInfo> infos = DocumentInfo.GetLinkedDocumentsInformation(_document);
            if (_elementsList != null && _elementsList.Count > 0 && _builtInCategory != BuiltInCategory.OST_ProjectInformation)
            {
                foreach (Element e1 in _elementsList)
                {
                    if (e1 != null && e1.Category != null && e1.Category.Id.IntegerValue != (int)_builtInCategory)
                    {
                        if (showMessages)
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageWrogFileCategory"), e1.Category.Name), ConfigAppDomain.GetComponentName(),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        return;

                    }
                }
            }

            selectedRow = null;
            if (dataReader.bidBrowser.dataGridView.SelectedRows.Count == 1)
            {
                selectedRow = dataReader.bidBrowser.dataGridView.SelectedRows[0];
            }
            else if (dataReader.bidBrowser.dataGridView.Rows.Count == 1 && dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0)
            {
                selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
            }
            else if (dataReader.bidBrowser.dataGridView.SelectedRows.Count < 1 && dataReader.bidBrowser.dataGridView.SelectedCells.Count > 0 && dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow == dataReader.bidBrowser.dataGridView.SelectedCells[dataReader.bidBrowser.dataGridView.SelectedCells.Count - 1].OwningRow)
            {
                selectedRow = dataReader.bidBrowser.dataGridView.SelectedCells[0].OwningRow;
            }
            if (selectedRow == null)
            {
                if (showMessages)
                {
                    MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneRow"), ConfigAppDomain.GetComponentName(),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return;

            }

            bool result = true;
            try
            {
                if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                {
                    if (string.IsNullOrEmpty(SharedParametersGroupName))
                    {
                        DataReaderSharedParametersManager.CreateSharedParametersFromColumns(_document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile, RoomSpaceGlobalParameters.ProjectSharedParametersGroupName, forCreationParamDefs, showMessages);

                    }
                    else
                    {
                        DataReaderSharedParametersManager.CreateSharedParametersFromColumns(_document, _builtInCategory, RoomSpaceGlobalParameters.ProjectSharedParametersFile, SharedParametersGroupName, forCreationParamDefs, showMessages);
                    }
                }

                SetColors();
                ParameterDataManager parameterDataManager = null;
                if (CreateParametersToolTips == true)
                {
                    parameterDataManager = ParameterDataManager.Init(_uiApp);
                }

                foreach (DataGridViewColumn col in dataReader.bidBrowser.dataGridView.Columns)
                {

                    if (!col.Name.ToLower().Equals(DataReaderGlobalParameters.columnName_Guid.ToLower()) && !dataReader.bidBrowser.GroupFields.Contains(col.Name) && col.Visible)
                    {
                        if (parameterDataManager != null) parameterDataManager.UpdateParameterToolTip(col, _builtInCategory);

                        if (_uiApp != null)
                        {
                            if (_builtInCategory == BuiltInCategory.OST_ProjectInformation)
                            {
                                Parameter p = null;
                                try
                                {
                                    p = _uiApp.ActiveUIDocument.Document.ProjectInformation.GetParameter(col.Name);
                                }
                                catch
                                {
                                    p = null;
                                }
                                if (p != null)
                                {
                                    try
                                    {
                                        SetParameterFromDataGridView(p, col.Name, selectedRow.Cells[col.Name].Value);
                                    }
                                    catch (Exception exc)
                                    {
                                        if (showMessages)
                                        {
                                            MessageBox.Show(exc.Message + "\n" + col.Name,
                                            Localization.GetString("messageBoxCaptionMessage"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (_elementsList != null && _elementsList.Count > 0)
                                {
                                    foreach (Element element in _elementsList)
                                    {
                                        if (element != null)
                                        {
                                            bool isPartOfLink = false;
                                            if (infos != null && infos.Count > 0)
                                            {

                                                for (int linkIndex = 0; linkIndex < infos.Count; linkIndex++)
                                                {
                                                    if (infos[linkIndex].documentTitle.ToLower().Equals(element.Document.Title.ToLower()))
                                                    {
                                                        isPartOfLink = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (isPartOfLink == false)
                                            {
                                                Parameter p = element.GetParameter(col.Name);
                                                if (p != null)
                                                {
                                                    try
                                                    {
                                                        SetParameterFromDataGridView(p, col.Name, selectedRow.Cells[col.Name].Value);
                                                    }
                                                    catch (Exception exc)
                                                    {
                                                        if (showMessages)
                                                        {
                                                            MessageBox.Show(exc.Message + "\n" + col.Name,
                                                            Localization.GetString("messageBoxCaptionMessage"),
                                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }

                                }
                            }



                        }


                    }

                }

                if (parameterDataManager != null)
                {
                    parameterDataManager.Serialize();
                }
                CreateProjectParametersRun = true;
            }


            catch (Exception ex)
            {
                result = false;
                if (showMessages)
                {
                    MessageBox.Show(ex.ToString(),
                                 Localization.GetString("messageBoxCaptionMessage"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (result)
            {
                DialogResult = DialogResult.OK;
            }

        }

        /// <summary>
        /// Writes value only when the parameter can be written and the DataTable column type
        /// matches its storage: double to Double, string to String, int or bool to Integer. Any
        /// other pairing, including ElementId storage, is ignored without a message.
        /// </summary>
        private void SetParameterFromDataGridView(Parameter param, string p, object value)
        {
            if (!param.IsReadOnly && param.StorageType == StorageType.Double)
            {
                if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(double)))
                {
                    // Numbers are converted only when the column has a display unit; otherwise the
                    // raw number is stored as the internal value.
                    if (_dataReaderParameterInfo.ContainsKey(p) && _dataReaderParameterInfo.ContainsKey(p) && _dataReaderParameterInfo[p].displayUnitType != null)
                    {
                        try
                        {
                            double iconvert = 0.0;

                            try
                            {
                                // Conversion first uses the document's unit settings for the unit
                                // type, and falls back to the stored display unit if that throws.
                                // If both fail, the outer catch keeps the unconverted value.
                                iconvert = MyUnit.CovertToAPI((double)value, _document, (UnitType)_dataReaderParameterInfo[p].unitType);
                            }
                            catch
                            {
                                iconvert = MyUnit.CovertToAPI((double)value, (DisplayUnitType)_dataReaderParameterInfo[p].displayUnitType);
                            }

                            value = iconvert;
                        }
                        catch
                        {
                        }

                    }
                    // The cast requires a boxed double; an empty cell (DBNull) throws here, and
                    // the calling handler reports it for that column.
                    param.Set((double)value);
                }
            }
            else if (!param.IsReadOnly && param.StorageType == StorageType.String)
            {
                if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(string)))
                {
                    param.Set((string)value);
                }
            }
            else if (!param.IsReadOnly && param.StorageType == StorageType.Integer)
            {
                if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(int)))
                {
                    param.Set((int)value);
                }
                else if (dataReader.bidBrowser.DataTable.Columns[p].DataType.Equals(typeof(bool)))
                {
                    // Boolean columns are stored as 1 for true and 0 for false in integer
                    // parameters.
                    if ((bool)value)
                    {
                        param.Set(1);
                    }
                    else
                    {
                        param.Set(0);
                    }
                }
            }


        }
        /// <summary>
        /// Closes a modal form with Cancel; no parameters are created or written.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// In AutoRun mode the first create handler runs and the form closes before it is
        /// positioned or shown. Otherwise the stored bounds are restored, OK is hidden, and the
        /// disable flags are applied.
        /// </summary>
        private void DataReaderForm_Load(object sender, EventArgs e)
        {
            if (AutoRun)
            {
                buttonCreateProjectParameters_Click(null, null);
                Close();
                return;

            }
            SetPosition();
            buttonOK.Visible = false;
            DisableButtonsForBidBrowserControl();
            DisableMenuItemsForDataReaderControl();
        }

        /// <summary>
        /// Hides the control's template-directory, save, save-view and add menu items when
        /// DisableOpenMenuItems is set.
        /// </summary>
        private void DisableMenuItemsForDataReaderControl()
        {
            if (DisableOpenMenuItems)
            {
                dataReader.menuItemOpenTemplateDirectory.Visible = false;
                dataReader.menuItemSave.Visible = false;
                dataReader.menuItemSaveView.Visible = false;
                dataReader.menuItemAdd.Visible = false;

            }

        }

        /// <summary>
        /// The bidBrowser buttons are disposed rather than hidden, which removes them from their
        /// parent; each is null-checked first.
        /// </summary>
        private void DisableButtonsForBidBrowserControl()
        {
            if (DisableButtons)
            {
                if (dataReader.bidBrowser.buttonDrawTable != null)
                {
                    dataReader.bidBrowser.buttonDrawTable.Dispose();
                }
                if (dataReader.bidBrowser.buttonExport2Excel != null)
                {
                    dataReader.bidBrowser.buttonExport2Excel.Dispose();
                }
                if (dataReader.bidBrowser.btGeneric != null)
                {
                    dataReader.bidBrowser.btGeneric.Dispose();
                }
                if (dataReader.bidBrowser.ConfigureGroupingButton != null)
                {
                    dataReader.bidBrowser.ConfigureGroupingButton.Dispose();
                }
            }

        }

        /// <summary>
        /// RestoreBounds is used when the window is minimized or maximized, so the normal-state
        /// position and size are what gets stored for the next instance.
        /// </summary>
        private void DataReaderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            locationX = bounds.X;
            locationY = bounds.Y;
            height = bounds.Height;
            width = bounds.Width;

        }
        /// <summary>
        /// A stored X of zero counts as "nothing stored", so a window closed at the left screen
        /// edge reopens at 100,100 with its designer size.
        /// </summary>
        private void SetPosition()
        {

            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                Size = new Size(width, height);
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }

        }
        #region F1 pagalbos sektorius

        /// <summary>
        /// Connected to HelpRequested in the parameterless constructor, so F1 opens the component
        /// help.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }
        #endregion
    }
}
