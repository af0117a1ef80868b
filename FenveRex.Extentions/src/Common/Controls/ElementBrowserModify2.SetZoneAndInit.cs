/*
 * Lets the user assign spaces to an existing or newly named zone, and builds the element grid that
 * the inner bid browser shows. The zone command goes through a task executor, and the task opens
 * and commits its own Revit transaction only when the document has none open. The Init overloads
 * reset the parameter dictionaries, turn element info objects into a DataTable and pass it, the
 * selected parameter names and the controller to the bid browser. The category-driven path prompts
 * for categories, collects matching elements across all documents, loads or defaults the saved
 * column list and builds the table; InitBidBrowser then wires the browser and creates the element
 * manager. uiApp, _dataTable, selectedParameters, controler and the category collections are
 * shared state that later calls read.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Global;
using NordeMex.GlobalConstants;
using NordeMex.MepUtils;
using NordeMex.Utilities;
using Microsoft.VisualBasic.CompilerServices;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.Enums;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.Utilities;
using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ParameterInfo = NordeMex.ElementExtentions.ParameterInfo;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using ModifyModlessFormControls = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    ///     ''' Provides common behavior for user controls within Element Browser application (Button Panel Builders Creation)
    ///     ''' </summary>
    public partial class ElementBrowserModify2 : UserControl
    {
        public void menuItemSetZone_Click(object sender, EventArgs e)
        {
            // The work is handed to the executor as a closure over sender and e rather than run
            // inline.
            ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => this.menuItemSetZone_ClickTask(sender, e));
        }

        /// <summary>
        /// Lists every zone plus a trailing new-zone entry. Picking a Zone passes it to
        /// ChangeSpaceZone and shows a message when that returns false. Picking the new-zone entry
        /// asks for a name and calls the string overload. Every other exception is swallowed, so no
        /// other failure is reported.
        /// </summary>
        public void menuItemSetZone_ClickTask(object sender, EventArgs e)
        {
            // The flag is true when the document has no open transaction: the browser's dialogs, modal
            // or not, run outside the command's (Runner), so this method opens and commits its own.
            bool modal = !uiApp.ActiveUIDocument.Document.IsModifiable;
            // trans stays null when an outer transaction is already open, and the finally block
            // commits only a non-null transaction.
            Transaction trans = null;
            try
            {
                if (modal)
                {
                    try
                    {
                        // If creating or starting the transaction throws, the error is ignored and
                        // the zone dialog still opens.
                        trans = new Transaction(uiApp.ActiveUIDocument.Document);
                        trans.Start(Localization.GetString("menuItemSetZone"));
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // Each pair holds the zone's display name and the Zone object itself, so the
                // selector returns the object as SelectedId. For example, zones A and B give ("A",
                // A), ("B", B), then the new-zone entry.
                IEnumerable<KeyValuePair<string, object>> kvs = Zones.Select((zone) => new KeyValuePair<string, object>(zone.Name, zone));
                var zones = kvs.ToList();
                // The null value marks the new-zone entry, and the null check on SelectedId below
                // routes it to the name prompt.
                zones.Add(new KeyValuePair<string, object>("<" + Localization.GetString("globalCaptionNewZone") + ">", null));
                FormListSelector selector = new FormListSelector(zones);
                if (selector.ShowDialog() == DialogResult.OK)
                {
                    // res starts true and only the existing-zone path changes it.
                    bool res = true;
                    if (selector.SelectedId != null)
                    {
                        // A non-null SelectedId that is not a Zone does nothing.
                        if (selector.SelectedId is Zone)
                        {
                            Zone zone = (Zone)selector.SelectedId;
                            res = this.ChangeSpaceZone(zone);
                            if (!res)
                            {
                                MessageBox.Show(Localization.GetString("messageUnexpectedErrorTryAgain"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                    }
                    else
                    {
                        // The prompt is built with typeof(string), which is what allows
                        // ReturnValue to be cast to string below.
                        var newZoneNameForm = new FormGetValue(Localization.GetString("messageEnterNewZoneName"), typeof(string));
                        if (newZoneNameForm.ShowDialog() == DialogResult.OK)
                        {
                            string strZoneName = (string)newZoneNameForm.ReturnValue;
                            // A null or empty name skips the change, and the result of the string
                            // overload is not checked.
                            if (!string.IsNullOrEmpty(strZoneName))
                            {
                                this.ChangeSpaceZone(strZoneName);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Only the path that opened the transaction commits it; when an outer transaction
                // was already open, the changes stay in it.
                if (modal)
                {
                    try
                    {
                        if (trans is not null)
                        {
                            trans.Commit();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        public event EventHandler AfterSelectParameters;

        public event DataGridViewCellFormattingEventHandler CellFormatting;

        public event DataGridViewCellCancelEventHandler CellBeginEdit;

        public event EventHandler SelectedCategoriesChanged;

        /// <summary>
        /// Returns the same list instance that InitElementBrowserAndBuiltTable creates, clears,
        /// refills or replaces.
        /// </summary>
        public List<Category> SelectedCategories
        {
            get
            {
                return _selectedCategories;
            }
        }
        /// <summary>
        /// InitElementBrowserAndBuiltTable overwrites this from the saved parameter list, so a
        /// value set earlier does not survive that call.
        /// </summary>
        public List<ParameterInfo> SelectedParametersInfoList
        {
            get
            {
                return _selectedParametersInfoList;
            }
            set
            {
                _selectedParametersInfoList = value;
            }
        }
        private HashSet<ElementInfoCS> selectedElementsForDefineConnection { get; set; }

        
        public BidBrowserModify2 BidBrowser => this.bidBrowser;

        
        /// <summary>
        /// Turns on all include flags and the updater, creates empty category collections, and sets
        /// the prefixes for per-category XML file names. For category Doors these give
        /// "sp_Doors.xml" and "grouping_sp_Doors.xml".
        /// </summary>
        public ElementBrowserModify2() : base()
        {
            IncludeCalculateValue = true;
            IncludePaste = true;
            IncludeCopyValue = true;
            IncludeCopy = true;
            ExecuteUpdater = true;
            CategoryNames = new HashSet<string>();
            selectedCategories = new Dictionary<string, Category>();
            CategoryName = string.Empty;
            selectedParametersFilePreffix = "sp_";
            groupingFilePreffix = "grouping_";
            _zones = new List<Zone>();
            AddBidGoupingParameters = true;
            InitializeComponent();
            // Localization and the row-count subscription are skipped when the control is hosted
            // in the designer.
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
                bidBrowser.RowCountChanged += SetRowsCountCallBack;
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first, then passes the file name to the single-string
        /// Init overload outside design mode.
        /// </summary>
        public ElementBrowserModify2(string specifiedParametersFileName) : this()
        {
            if (!DesignMode)
            {
                Init(specifiedParametersFileName);
            }
        }

        /// <summary>
        /// Passes a null form, so the called overload creates its own category dialog when the
        /// element list is empty.
        /// </summary>
        public virtual bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            return Init(uiApp, allDocuments, elements, selectedElements, (SelectCategoryModify2)null);
        }
        /// <summary>
        /// Builds the table with the caller's DataTable and the set of writable parameter names. It
        /// returns false on a null table; otherwise it gives the bid browser the current
        /// selectedParameters unchanged.
        /// </summary>
        public bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, DataTable dataTable, HashSet<string> notReadOnlySpecificParameters)
        {
            this.uiApp = uiApp;
            this.selectedElements = selectedElements;
            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();
            // Copying the freshly created allParameters gives a second, separate empty dictionary
            // rather than a shared reference.
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            ElementsToDataTableSpecific elementsToDataTable = new ElementsToDataTableSpecific(false);
            _dataTable = elementsToDataTable.BuildTable(elements, hiddenColumns, allParameters, commonParameters, allDocuments,dataTable,notReadOnlySpecificParameters);
            if (_dataTable == null)
            {
                return false;
            }
            bidBrowser.Init(uiApp, _dataTable, selectedParameters, (BidBrowserControler)controler);
            return true;
           
        }
        /// <summary>
        /// Same as the previous overload, except that defaultParameters may be appended to the
        /// selected column names before the bid browser is initialized.
        /// </summary>
        public bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, DataTable dataTable, HashSet<string> notReadOnlySpecificParameters, List<ParameterInfo> defaultParameters)
        {
            this.uiApp = uiApp;
            this.selectedElements = selectedElements;
            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            ElementsToDataTableSpecific elementsToDataTable = new ElementsToDataTableSpecific(false);
            _dataTable = elementsToDataTable.BuildTable(elements, hiddenColumns, allParameters, commonParameters, allDocuments, dataTable, notReadOnlySpecificParameters);
            if (_dataTable == null)
            {
                return false;
            }
            
            // Runs only when exactly two names are already selected. The defaults are saved,
            // loaded back, and the loaded names are appended; for example, ["A","B"] with saved
            // [X,Y] becomes ["A","B","X","Y"]. A null load appends nothing.
            if (selectedParameters != null && selectedParameters.Count == 2)
            {
                
                SaveSelectedParameters(defaultParameters);
                List<ParameterInfo> savedParameters = LoadSelectedParameters();
                var savedParameterNames = new List<string>();
                if (savedParameters != null)
                {
                    savedParameterNames = new List<string>(savedParameters.Select(p => p.Name));
                    selectedParameters.AddRange(savedParameterNames);
                }
            }

            bidBrowser.Init(uiApp, _dataTable, selectedParameters, (BidBrowserControler)controler);
            return true;

        }

        /// <summary>
        /// When the element list is empty, this asks for categories in a dialog. Cancelling returns
        /// false; otherwise the dialog's elements replace the list and are added to
        /// selectedElements.
        /// </summary>
        public virtual bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 form)
        {
            this.uiApp = uiApp;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            var elementsToDataTable = new ElementsToDataTable(false);
            if (elements.Count == 0)
            {
                if (form == null)
                {
                    form = new SelectCategoryModify2(uiApp);

                }
                // The result is read from the form's DialogResult property after ShowDialog
                // returns.
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    elements = form.CategoryElements;
                    foreach (ElementInfoCS el in elements)
                    {
                        selectedElements.Add(el);
                    }
                }
                else
                {
                    return false;
                }
            }

            // The set collapses duplicate category names, so the count below counts distinct
            // categories.
            for (int i = 0, loopTo = elements.Count - 1; i <= loopTo; i++)
                CategoryNames.Add(elements[i].Category);

            // One name gives a " - Name" caption suffix and single-category mode. Two or more
            // names clear the suffix and set multiple-category mode. For example, Doors and Doors
            // give " - Doors", while Doors and Walls give an empty suffix. Zero names leave both
            // values as they were.
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            // The dictionaries are passed by ref, so BuildTable may replace the instances created
            // above.
            _dataTable = elementsToDataTable.BuildTable(elements, hiddenColumns, ref this.allParameters, ref this.commonParameters, allDocuments, AddBidGoupingParameters);
            if (_dataTable == null)
            {
                return false;
            }
            bidBrowser.Init(uiApp, _dataTable, selectedParameters, (BidBrowserControler)controler);
            return true;
        }

        /// <summary>
        /// If the table cannot be built, returns false without touching the bid browser; otherwise
        /// InitBidBrowser completes the setup.
        /// </summary>
        public virtual bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool temp, ref string selectedCategory, bool useModlessBem = false)
        {
            if (!this.InitElementBrowserAndBuiltTable(uiApp, allDocuments, elements, selectedElements, categoryIds, temp, ref selectedCategory, useModlessBem))
                return false;
            this.InitBidBrowser(allDocuments,elements, useModlessBem);
            return true;
        }
       
        /// <summary>
        /// Resets per-load state. If the element list is empty, categories are chosen in one of
        /// three ways: a partial-load prompt with saved configurations, a single category id taken
        /// directly, or a plain prompt. A controller is then prepared and elements are extracted.
        /// After that, the column list is loaded or defaulted, special columns are added and the
        /// table is built. Returns false on cancel, on no elements or on a null table.
        /// </summary>
        public virtual bool InitElementBrowserAndBuiltTable(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool temp, ref string selectedCategory, bool useModlessBem = false)
        {
            // The list is kept across calls so that its categories can preselect the partial-load
            // prompt.
            if (_selectedCategories == null)
            {
                _selectedCategories = new List<Category>();
            }
            // The caller's list object is stored, so the Clear and the extraction below change the
            // list the caller holds.
            _allElements = elements;
            _allDocuments = allDocuments;
            this.uiApp = uiApp;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            var elementsToDataTable = new ElementsToDataTable(false);
            // In partial mode the list is emptied so that the category prompt always runs.
            if (LoadOptions == Modify2LoadOptions.Partial)
            {
                elements.Clear();
            }

            if (elements.Count == 0)
            {
                // The browser gets the current controller before the prompt and gets it again
                // after the controller is created or re-initialized.
                bidBrowser._controler = controler;
                List<Category> selCats = null;
                bool resSelection = false;
                String savedConfigurationName = null;
                SortFilterSerialization2 SortFilter = null;
                if (LoadOptions == Modify2LoadOptions.Partial)
                {
                    try
                    {
                        var modifyElementsCategories = new FenveRex.Extentions.BID.ModifyElementsCategories(uiApp.ActiveUIDocument.Document);

                        modifyElementsCategories.categoryIds = categoryIds;
                        modifyElementsCategories.multiSelect = MultiSelect;
                        modifyElementsCategories.FormMultiConfigurationController = GetFormMultiConfigurationController();
                        if (this._selectedCategories != null && this._selectedCategories.Count > 0)
                        {
                            modifyElementsCategories.preselectedCategories = this._selectedCategories;
                        }
                        resSelection = modifyElementsCategories.PromptSelectCategoryWithCategoryGroupingTabs();
                        selCats = modifyElementsCategories.selectedCategories;

                        // A null SelectedValue throws here. The outer catch absorbs it, and
                        // resSelection and selCats keep the values already set.
                        savedConfigurationName = modifyElementsCategories.SavedConfiguration.SelectedValue.ToString();
                        if (String.IsNullOrEmpty(savedConfigurationName))
                        {
                            // An empty configuration name resets the load options of the hosting
                            // MODIFY2_TEST form, if the control sits in one.
                            if (this.FindForm() as MODIFY2_TEST is MODIFY2_TEST form)
                            {
                                form.SetLoadOptions(Modify2LoadOptions.Undefined);
                            }
                        }
                        else
                        {
                            // Configuration files use the multi-category name unless exactly one
                            // category was chosen, in which case they use that category's name.
                            // The deserialized "<configuration>.xml" sort filter later screens
                            // each element in ExtraxtElements.
                            string selfileName = modifyElementsCategories.FormMultiConfigurationController._multiCategoryName;
                            if (selCats.Count == 1)
                            {
                                selfileName = selCats[0].Name;
                            }
                            modifyElementsCategories.FormMultiConfigurationController.CopyConfigurationFiles(selfileName, savedConfigurationName);
                            SortFilter = modifyElementsCategories.FormMultiConfigurationController.SortFilterController.Deserialize(selfileName, savedConfigurationName + ".xml");
                            try
                            {
                                modifyElementsCategories.FormMultiConfigurationController.SortFilterController.FromSelection = false;
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                    // The list is cleared after the prompt has used it for preselection, and the
                    // selection handling below refills or replaces it.
                    this._selectedCategories.Clear();
                }
                else if (categoryIds != null && categoryIds.Count == 1)
                {
                    selCats = new List<Category>();
                    // The single id is cast to BuiltInCategory to index the document's categories,
                    // and it counts as a successful selection without any prompt.
                    selCats.Add(uiApp.ActiveUIDocument.Document.Settings.Categories[((BuiltInCategory)(categoryIds.FirstOrDefault()))]);
                    resSelection = true;
                }
                else
                {
                    var modifyElementsCategories = new FenveRex.Extentions.BID.ModifyElementsCategories(uiApp.ActiveUIDocument.Document);
                    modifyElementsCategories.categoryIds = categoryIds;
                    modifyElementsCategories.multiSelect = MultiSelect;
                    resSelection = modifyElementsCategories.PromptSelectCategoryWithCategoryGroupingTabs();
                    selCats = modifyElementsCategories.selectedCategories;
                }

                if (resSelection)
                {
                    // A single category gives its name as selectedCategory and is appended to the
                    // list. Any other count replaces the list with selCats and uses the global
                    // default name, so all multi-category loads share one set of file names.
                    if (selCats.Count == 1)
                    {
                        Category cat = selCats.First();
                        selectedCategory = cat.Name;
                        _selectedCategories.Add(cat);
                    }
                    else
                    {
                        this._selectedCategories = selCats;
                        selectedCategory = GlobalConstantsBid.Default_Global;
                    }

                    // With zero categories, controller setup and extraction are skipped, but the
                    // column list and table are still prepared.
                    if (selCats.Count > 0)
                    {
                        if (this.selectedCategories == null)
                        {
                            this.selectedCategories = new Dictionary<string, Category>();
                        }

                        foreach (var cat in selCats)
                        {
                            try
                            {
                                // Categories whose names are already keys are skipped.
                                if (selectedCategories.ContainsKey(cat.Name) == false)
                                    this.selectedCategories.Add(cat.Name, cat);
                            }
                            catch
                            {
                            }
                        }

                        // An existing controller of this type is re-initialized with the new file
                        // names; otherwise a new one is created. For example, "Doors" gives
                        // "grouping_sp_Doors.xml" and "sp_Doors.xml".
                        ElementInfoControlerModify2 controler2 = this.controler as ElementInfoControlerModify2;
                        if (controler2 == null)
                            this.controler = new ElementInfoControlerModify2(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml", null);
                        else
                            controler2.Init(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml");
                        bidBrowser._controler = controler;
                        // Extraction appends to the same list object that the caller passed in.
                        ExtraxtElements(uiApp, ref elements, allDocuments, selCats, SortFilter);
                        // No matching elements hides the progress display, shows a message and
                        // returns false.
                        if (elements == null || (elements != null && elements.Count == 0))
                        {
                            ProgressUtilities.Hide();
                            MessageBox.Show(Localization.GetString("messageNoDataToProcess"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return false;
                        }

                        RefreshSelectedParameters(selectedParametersFilePreffix + selectedCategory + ".xml");
                        foreach (ElementInfoCS el in elements)
                        {
                            selectedElements.Add(el);
                        }
                    }
                }
                else//exit in to category slectio
                {
                    // Cancelling the category selection hides any visible progress display and
                    // returns false.
                    if ((Progress.IsShown))
                    {
                        Progress.Hide();
                    }
                    return false;
                }

                ProgressUtilities.ShowProgress(false);
            }

            // If nothing is saved, default columns are generated and saved, so the next load finds
            // them.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.Name));
            }

            // Special columns are added before the table is built.
            AddSpecialColumns();

            // CategoryNames is created only in the constructor, so names from earlier loads remain
            // and can switch a later load into multiple-category mode.
            for (int i = 0, loopTo = elements.Count - 1; i <= loopTo; i++)
                CategoryNames.Add(elements[i].Category);

            if (CategoryNames.Count == 1)
            {
                // A single category's name is appended to the caption with the shared separator
                // constant.
                CategoryName = GlobalConstantsBid.FormCaptionSeparator + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            // The flag chooses between building columns for all parameters and building them only
            // for the selected parameters, while still extracting every parameter.
            if (!useCreateTableBySelectedParameters)
            {
                _dataTable = elementsToDataTable.BuildTable(elements, hiddenColumns, ref this.allParameters, ref this.commonParameters, allDocuments, false, true, ref groupingParameters);
            }
            else
            {
                _dataTable = elementsToDataTable.BuildTableBySelectedParametersWithAllParametersExtraction(elements, _selectedParametersInfoList, hiddenColumns, new HashSet<string>(), ref this.allParameters, ref this.commonParameters, allDocuments, false, true, ref groupingParameters);
            }

            // Extra columns are added after the build, and the helper skips a null table, so a
            // null table still returns false below.
            if (AdditionalSpecialColumns != null)
            {
                AddAdditionalSpectialColumnsForTable();
            }

            if (_dataTable == null)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Adds each extra column whose name the table lacks, using the column's data type.
        /// Existing names are left untouched, so a repeated entry is added only once.
        /// </summary>
        private void AddAdditionalSpectialColumnsForTable()
        {

            if (_dataTable != null && _dataTable.Columns != null && this.AdditionalSpecialColumns != null && AdditionalSpecialColumns.Count > 0)
            {
                foreach (var column in AdditionalSpecialColumns)
                {
                    if (!_dataTable.Columns.Contains(column.ColumnName))
                    {
                        _dataTable.Columns.Add(column.ColumnName, column.DataType);
                    }
                }
            }
        }
        /// <summary>
        /// Gives the bid browser the table, the selected names, the controller, the elements and
        /// the documents.
        /// </summary>
        public void InitBidBrowser(List<Autodesk.Revit.DB.Document> allDocuments, List<ElementInfoCS> elements, bool useModlessBem = false)
        {
            bidBrowser.Init(uiApp, _dataTable, selectedParameters, (BidBrowserControler)controler, elements, allDocuments);
            // Delegate.Combine appends the handler, so each call adds FillMoreElementInfoIfNeeded
            // to AfterConfigure again.
            bidBrowser.AfterConfigure = (EventHandler)System.Delegate.Combine(bidBrowser.AfterConfigure, new System.EventHandler(bidBrowser.FillMoreElementInfoIfNeeded));
            // The manager is created only once, so later calls keep the first manager even if
            // useModlessBem changes.
            if (this._bem == null)
            {
                if (!useModlessBem)
                {
                    this._bem = new BidBrowserElementManagerModify2(bidBrowser, NordeMex.GlobalConstants.GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, uiApp, pnDynamicSection);

                }
                else
                {
                    // The modeless variant also gets a task executor looked up by name, so its
                    // work runs through that executor.
                    this._bem = new InterFerenceCheck_BidBrowserElementManager(bidBrowser, NordeMex.GlobalConstants.GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, uiApp, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName(), FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.GetModellesTaskExecutor("FenveRex.Extentions.Modeless_Task_Executor"));
                }
                // The selection function is generated once, right after the manager is created.
                this._bem.GenerateElementSelectionFunction();
                try
                {
                    // Restores the checkbox state kept for the session, and any error in doing so
                    // is ignored.
                    this._bem.CheckBoxDynamicSectionBox.Checked = dynamicCheckboxCheckedSessionVar;
                }
                catch
                {

                }
            }

        }

        /// <summary>
        /// Runs one collector per pair of category and document and visits non-type elements only.
        /// Each element that passes FilterElementFunction becomes an ElementInfoCS filled for the
        /// selected field groups, gets the optional extra info, and is marked read-only when it
        /// comes from a document other than the active one. It is then added unless a non-empty row
        /// filter rejects it.
        /// </summary>
        public void ExtraxtElements(UIApplication uiApp, ref List<ElementInfoCS> elements, List<Document> allDocuments, List<Category> selectedCats, SortFilterSerialization2 SortFilter)
        {
            // The field groups are read once from the browser and reused for every element.
            ElementFieldGroups selGroups = bidBrowser.GetSelectedGroups();

            foreach (Category cat in selectedCats)
            {
                foreach (Document doc in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    foreach (Element el in collector.OfCategoryId(cat.Id).WhereElementIsNotElementType())
                    {
                        // A null filter function accepts every element.
                        if (FilterElementFunction is null || FilterElementFunction(el) == true)
                        {
                            ElementInfoCS e = new ElementInfoCS(el, false);
                            e.InitalizeFieldsByGroups(el, allDocuments, false, selGroups);
                            if (CollectAdditionalInfoForElement is not null)
                            {
                                CollectAdditionalInfoForElement((ElementInfoCS)e);
                            }

                            // Documents are told apart by PathName.
                            if (uiApp.ActiveUIDocument.Document.PathName != doc.PathName)
                            {
                                e.ReadOnly = true;
                            }

                            // The sort filter is applied only when it has at least one row filter;
                            // otherwise every element is kept.
                            if (SortFilter is not null && SortFilter.RowFilter is not null && SortFilter.RowFilter.Count > 0)
                            {
                                if (SortFilter.CheckElement(e))
                                {
                                    elements.Add(e);
                                }
                            }
                            else
                            {
                                elements.Add(e);
                            }
                        }
                    }
                }
            }
        }
    }
}
