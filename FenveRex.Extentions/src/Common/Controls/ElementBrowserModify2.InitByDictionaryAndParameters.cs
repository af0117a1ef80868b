/*
 * Sets up the element browser user control: it loads or creates the saved column selection, turns
 * a list of element infos into a DataTable, and hands that table to the embedded bidBrowser
 * together with the Revit application and relation data. Init(string) wires the bidBrowser's
 * buttons, events and menu items, while the data Init overloads fill the grid and create the
 * element manager _bem once. The delete handlers rely on _bem existing, so a data Init must have
 * run before a delete. Further helpers remove duplicate element rows, let the user pick
 * categories, and open parameter creation for the selected rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.Common.Controls.DataReader;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Common.Normatives;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {

        /// <summary>
        /// Returns the controller of the hosting MODIFY2_TEST form, or null when the control sits
        /// on any other form or the lookup throws; the exception is only written to the debug log.
        /// </summary>
        private MultiConfigurationController2 GetFormMultiConfigurationController()
        {
            try
            {
                MODIFY2_TEST formMultiConfiguration = this.FindForm() as MODIFY2_TEST;
                if (formMultiConfiguration != null)
                {
                    return formMultiConfiguration.FormMultiConfigurationController;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Fills the browser from the given elements and returns false only when table building
        /// yields null. The parameters categoryIds, temp and selectedCategory are not read here.
        /// Each call adds FillMoreElementInfoIfNeeded to AfterConfigure again, so repeated calls
        /// make it run once per call.
        /// </summary>
        public virtual bool Init(Autodesk.Revit.UI.UIApplication uiApp, Dictionary<Element, List<Element>> elementsDictionary, List<Document> allDocuments,
            List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements,
            HashSet<int> categoryIds, bool temp, ref string selectedCategory, Dictionary<int, int> elementSpaceDictionary,
            FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager)
        {
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            this.uiApp = uiApp;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            // allParameters was just created empty, so commonParameters also starts empty; both
            // are filled later by BuildTable through ref.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable converter = new ElementsToDataTable(false);

            // A null result means no saved selection exists; the defaults are then built and saved
            // at once, so the next load finds them.
            _selectedParametersInfoList = LoadSelectedParameters();

            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.FullName));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.FullName));
            }
            // Special columns are added after selectedParameters is set, so they build on the
            // loaded or default list.
            AddSpecialColumns();
            int i = 0;
            for (; i < elements.Count; i++)
            {
                // CategoryNames is not cleared here, so categories from earlier calls stay counted
                // together with the new ones.
                CategoryNames.Add(elements[i].Category);
            }
            // With one entry the caption becomes the separator constant followed by that category
            // name; with more than one the caption is empty and the multi-category flag is set;
            // with none both fields keep their earlier values.
            if (CategoryNames.Count == 1)
            {
                CategoryName = GlobalConstantsBid.FormCaptionSeparator + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            // BuildTable fills allParameters, commonParameters and groupingParameters through ref,
            // and those filled dictionaries stay on the control for later use.
            _dataTable = converter.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);

            // On failure the fields reset above stay reset, but bidBrowser is not initialised and
            // _bem is not created.
            if (_dataTable == null)
                return false;

            // controler is cast to BidBrowserControler here, so this overload requires the
            // controller to be of that type or a subclass.
            bidBrowser.Init(uiApp, _dataTable, selectedParameters, (BidBrowserControler)controler, elements, elementsDictionary, allDocuments, elementSpaceDictionary, InterferenceRunManager);

            bidBrowser.AfterConfigure += new EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);
            // The element manager is created only on the first successful call; later calls reuse
            // it, still bound to the same bidBrowser and pnDynamicSection.
            if (_bem == null)
            {
                _bem = new InterFerenceCheck_BidBrowserElementManager(bidBrowser, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, uiApp, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName(),
                     TaskExecutor.GetModellesTaskExecutor("FenveRex.Extentions.Modeless_Task_Executor"));

                _bem.GenerateElementSelectionFunction();
            }

            return true;
        }

        /// <summary>
        /// Same steps as the overload above, but the table is first cleaned of duplicate element
        /// rows and the browser is started through InitIntersection with relation and extra-info
        /// tables. It reads uiApp.ActiveUIDocument.Document, so a document must be active in Revit.
        /// </summary>
        public virtual bool Init(Autodesk.Revit.UI.UIApplication uiApp, Dictionary<Element, List<Element>> elementsDictionary, List<Document> allDocuments,
        List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements,
        HashSet<int> categoryIds, bool temp, ref string selectedCategory, Dictionary<int, int> elementSpaceDictionary,
        FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager,
        DataTable ElementRelations, DataTable AditionalInfo)
        {
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            this.uiApp = uiApp;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable converter = new ElementsToDataTable(false);

            _selectedParametersInfoList = LoadSelectedParameters();

            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.FullName));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.FullName));
            }
            AddSpecialColumns();
            int i = 0;
            for (; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }
            if (CategoryNames.Count == 1)
            {
                CategoryName = GlobalConstantsBid.FormCaptionSeparator + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            _dataTable = converter.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);

            if (_dataTable == null)
                return false;

            // Runs before the table reaches bidBrowser, so the grid only shows the first row for
            // each element UniqueId.
            AddUniqueIDandRemoveDublicatedRows(ref _dataTable);

            // Both tables are assigned before InitIntersection so that they are already in place
            // when the browser starts.
            bidBrowser.ElementRelations = ElementRelations;
            bidBrowser.AdditionalInfo = AditionalInfo;

            bidBrowser.InitIntersection(uiApp, _dataTable, selectedParameters, controler, uiApp.ActiveUIDocument.Document,
                null, elementsDictionary, elementSpaceDictionary, InterferenceRunManager, null);

            bidBrowser.AfterConfigure += new EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);
            if (_bem == null)
            {
                _bem = new InterFerenceCheck_BidBrowserElementManager(bidBrowser, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, uiApp, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName(),
                     TaskExecutor.GetModellesTaskExecutor("FenveRex.Extentions.Modeless_Task_Executor"));

                _bem.GenerateElementSelectionFunction();
            }

            return true;
        }


        /// <summary>
        /// Adds a UniqueId column filled from each row's ElementInfoCS, then removes every later
        /// row whose UniqueId was already seen. For example, rows with ids A, B, A, A keep the
        /// first A and B and drop the second and third A. The table must not already contain the
        /// unique-id column, because DataColumnCollection.Add throws for a duplicate name.
        /// </summary>
        public static void AddUniqueIDandRemoveDublicatedRows(ref DataTable dataTable)
        {
            dataTable.Columns.Add(GlobalConstantsBid.ColumnName_UNIQUE_ID, typeof(System.String));
            foreach(DataRow row in dataTable.Rows)
            {
                try
                {
                    // Rows whose hidden element column holds no ElementInfoCS keep DBNull in the
                    // new column; any exception on a row is swallowed, and that row keeps DBNull.
                    ElementInfoCS eini = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                    if (eini != null)
                    {
                        row[GlobalConstantsBid.ColumnName_UNIQUE_ID] = eini.Element.UniqueId;
                    }
                }
                catch { }
            }

            Dictionary<string, List<DataRow>> dublicatedRows = new Dictionary<string, List<DataRow>>();
            HashSet<string> hashSet = new HashSet<string>();
            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    // Casting DBNull to string throws and lands in the empty catch, so rows
                    // without an id are never counted as duplicates.
                    string UniqueId = (string)row[GlobalConstantsBid.ColumnName_UNIQUE_ID];

                    if (!string.IsNullOrEmpty(UniqueId))
                    {
                        // The first row seen for an id is recorded in hashSet and kept; only rows
                        // found after it are collected for removal.
                        if (!hashSet.Contains(UniqueId))
                        {
                            hashSet.Add(UniqueId);
                        }
                        else
                        {
                            if (!dublicatedRows.ContainsKey(UniqueId))
                            {
                                dublicatedRows.Add(UniqueId, new List<DataRow>());
                            }
                            dublicatedRows[UniqueId].Add(row);
                        }
                    }
                }
                catch { }
            }

            // Rows are removed only after enumeration has ended, since removing them from
            // dataTable.Rows inside the foreach above would change the collection being
            // enumerated.
            if (dublicatedRows != null && dublicatedRows.Count > 0)
            {
                foreach (KeyValuePair<string, List<DataRow>> pair in dublicatedRows)
                {
                    try
                    {
                        if (pair.Value != null && pair.Value.Count > 0)
                        {
                            foreach (DataRow row in pair.Value)
                            {
                                dataTable.Rows.Remove(row);
                            }
                        }
                    }
                    catch { }
                }

            }
        }


        /// <summary>
        /// Shows a category picker and returns true when at least one category was chosen, with the
        /// choices in selectedCats. When categoryIds is given, only categories whose Id is in it
        /// are offered. When none of them match, a message lists the requested ids as
        /// BuiltInCategory names and no dialog opens, so the result is false. The method also sets
        /// _isMultipleCategories from the selection mode.
        /// </summary>
        private bool PromptSelectCategory(out List<Category> selectedCats, bool multiSelect = false, HashSet<int> categoryIds = null)
        {
            selectedCats = new List<Category>();


            Dictionary<string, Category> dictCategories = CategoryUtils.ChooseCategory(uiApp, null);

            if (dictCategories != null && dictCategories.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                Dictionary<string, Category> dictCategoriesFiltered = new Dictionary<string, Category>();
                foreach (var p in dictCategories)
                {
                    if (p.Value != null && p.Value.Id != null && categoryIds.Contains(p.Value.Id.IntegerValue))
                    {
                        dictCategoriesFiltered.Add(p.Key, p.Value);
                    }
                }

                // An empty filtered result is handled in the else branch, so the filtered
                // dictionary replaces the full one only when it has entries.
                if (dictCategoriesFiltered != null && dictCategoriesFiltered.Count > 0)
                {
                    dictCategories.Clear();
                    dictCategories = dictCategoriesFiltered;
                }
                else
                {
                    string cats = string.Empty;
                    foreach (int catId in categoryIds)
                    {
                        // Each id is cast to BuiltInCategory only to get a readable name for the
                        // message, one line per id.
                        BuiltInCategory cat = (BuiltInCategory)catId;
                        cats += GlobalConstantsBid.FormCaptionSeparator + cat.ToString() + "\n";
                    }

                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageMissingCategories"), cats), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    dictCategories.Clear();
                }
            }


            if (dictCategories != null && dictCategories.Count > 0)
            {
                Category selectedCat = null;

                // The first column holds the Category object that is read back from the chosen
                // rows; the second holds the key text that the view sorts by.
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add(GlobalConstantsBid.ColumnName_CategoryElement, typeof(Category));
                dataTable.Columns.Add(GlobalConstantsBid.ColumnName_Category);
                dataTable.DefaultView.Sort = GlobalConstantsBid.ColumnName_Category;

                foreach (var cat in dictCategories)
                {
                    dataTable.Rows.Add(cat.Value, cat.Key);
                }
                dataTable.DefaultView.Sort = GlobalConstantsBid.ColumnName_Category;
                System.GC.Collect();

                string FormCaption = Ac.Mui.Localization.GetString("globalCaptionSelectCategories");
                string ColumnCaption = Ac.Mui.Localization.GetString("SelectCategoryForm");

                // The grid is bound to the sorted DefaultView, so rows appear ordered by category
                // name rather than in dictionary order.
                Forms.FormShowData form = new Forms.FormShowData(dataTable.DefaultView, FormCaption, DataGridViewSelectionMode.FullRowSelect,
                    new bool[] { false, true }, new int[] { 10, 300 }, new string[] { GlobalConstantsBid.ColumnName_CategoryElement, ColumnCaption });

                form.EnableDoubleClick();
                form.dataGrid.MultiSelect = multiSelect;
                form.Width = 300;

                // The dialog is shown modally with a Revit owner window handler as owner;
                // cancelling leaves selectedCats empty and the method returns false.
                System.Windows.Forms.DialogResult res = form.ShowDialog(new Common.Controls.Modify2.Controllers.ModifyModlessFormControls.RevitOwnerWindowHandler());

                selectedCat = null;
                if (res == DialogResult.OK)
                {// Perform the action when the OK button    
                    DataGridViewSelectedRowCollection rows = form.dataGrid.SelectedRows;
                    if (rows != null)
                    {
                        foreach (DataGridViewRow row in rows)
                        {
                            try
                            {
                                // In multi-select mode every selected row is taken, and a category
                                // already in the list is skipped by reference comparison; in
                                // single-select mode the loop stops after the first row.
                                if (multiSelect)
                                {
                                    selectedCat = row.Cells[GlobalConstantsBid.ColumnName_CategoryElement].Value as Category;
                                    if (!selectedCats.Any(c => c == selectedCat))
                                    {
                                        selectedCats.Add(selectedCat);
                                    }

                                    _isMultipleCategories = true;
                                }
                                else
                                {
                                    selectedCat = row.Cells[GlobalConstantsBid.ColumnName_CategoryElement].Value as Category;
                                    selectedCats.Add(selectedCat);

                                    _isMultipleCategories = false;

                                    break;
                                }
                            }
                            catch { }
                        }
                    }
                }
            }

            if (selectedCats.Count > 0)
            { return true; }
            return false;
        }

        /// <summary>
        /// Stores the parameter file name and wires the bidBrowser once: the two generic buttons,
        /// configure, delete, data and tree events, grid cell events and menu items. Every call
        /// subscribes all handlers again, so calling it twice makes each handler run twice. A
        /// default ElementInfoControler is created only when no controller was set before.
        /// </summary>
        public virtual void Init(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            if (controler == null)
            {
                controler = new ElementInfoControler();
            }

            bidBrowser.GenericButton.Visible = true;
            bidBrowser.GenericButton.Text = Ac.Mui.Localization.GetString("globalCaptionSelectParameters");
            bidBrowser.GenericButton.Click += new EventHandler(GenericButton_Click);
            try
            {
                // GenericButton1 may be null or its setup may throw; either way the category
                // button is skipped and the rest of the wiring still runs.
                if (bidBrowser.GenericButton1 != null)
                {
                    bidBrowser.GenericButton1.Visible = true;
                    bidBrowser.GenericButton1.Text = Ac.Mui.Localization.GetString("globalCaptionSelectCategories");
                    bidBrowser.GenericButton1.Click += new EventHandler(GenericButton1_Click);
                }
            }
            catch { }

            bidBrowser.BeforeConfigure += new EventHandler(bidBrowser_BeforeConfigure);
            bidBrowser.AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);
            bidBrowser.BeforeDelete += new EventHandler(bidBrowser_BeforeDelete);
            bidBrowser.AfterDelete += new EventHandler(bidBrowser_AfterDelete);
            bidBrowser.DataSourceChanged += new EventHandler(DataGridView_DataSourceChanged);
            bidBrowser.TreeAfterSelect += new EventHandler(bidBrowser_TreeAfterSelect);
            bidBrowser.RowDeleted += new DataRowChangeEventHandler(bidBrowser_RowDeleted);
            bidBrowser.DataGridView.CellValueChanged += new DataGridViewCellEventHandler(DataGridView_CellValueChanged);
            bidBrowser.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);
            bidBrowser.DataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(DataGridView_CellBeginEdit);
            bidBrowser.DataGridView.DataError += new DataGridViewDataErrorEventHandler(DataGridView_DataEror);
            InitalizeMenuItems();

            // The shared parameter menu item is added only when this flag is set before Init is
            // called.
            if (IncludeSharedParametersCreationMenuItem)
            {
                InitializeCreateSharedParametersMenuItem();
            }
        }


        /// <summary>
        /// Opens a parameter creation dialog for the selected grid rows, which must all be of one
        /// category. When the hosting form has a library location, NormativeData runs inside a
        /// SubTransaction that is committed only on success. Otherwise GeneralParameterCreatorForm
        /// is shown. The data is refreshed after a successful run in either path.
        /// </summary>
        private void menuItemShowGeneralParameterCreationForm_Click(object sender, EventArgs e)
        {
            MODIFY2_TEST formMultiConfiguration = this.FindForm() as MODIFY2_TEST;
            if (formMultiConfiguration == null) return;

            // No selected rows, or an empty list, leads to the please-select-a-row message at the
            // end of the method.
            List<ElementInfoCS> elementInfoCSList = GetSelectedElementInfoCSList();
            if (elementInfoCSList != null && elementInfoCSList.Count > 0)
            {
                List<Element> selectedElements = new List<Element>();
                HashSet<int> catIds = new HashSet<int>();
                foreach (ElementInfoCS eic in elementInfoCSList)
                {
                    if (eic != null && eic.Element != null)
                    {
                        selectedElements.Add(eic.Element);

                        if (eic.Element.Category != null && eic.Element.Category.Id != null)
                        {
                            if (!catIds.Contains(eic.Element.Category.Id.IntegerValue))
                            {
                                catIds.Add(eic.Element.Category.Id.IntegerValue);
                            }
                        }
                    }
                }

                // Elements without a category add no id, so only two or more distinct category ids
                // stop the action here.
                if (catIds.Count > 1)
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOnlyOneCartegory"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    return;
                }

                if (formMultiConfiguration.LibraryLocation != null)
                {
                    // Revit only allows a SubTransaction to start while a Transaction is open on
                    // the same document, so this path relies on the caller having one open.
                    SubTransaction subTransaction = new SubTransaction(uiApp.ActiveUIDocument.Document);
                    try
                    {
                        // This checks the categories of all elements in the browser, not just the
                        // selected ones; unless there is exactly one, nothing further happens and
                        // the sub-transaction is never started.
                        Dictionary<int, Category> dictCategories = GetAllElementsCategories();
                        if (dictCategories != null && dictCategories.Count == 1)
                        {
                            subTransaction.Start();

                            NormativeData selectedNormativeForm =
                                new NormativeData(uiApp, formMultiConfiguration.LibraryLocation, null);

                            selectedNormativeForm.CategoryId = dictCategories.ElementAt(0).Key;
                            selectedNormativeForm.Elements = selectedElements;

                            string Caption = Ac.Mui.Localization.GetString("menuItemShowGeneralParameterCreationForm");
                            Result res = selectedNormativeForm.ManageData(GlobalConstantsBid.Prefix_PV_M, Caption);
                            if (res == Result.Succeeded)
                            {
                                // The document is regenerated before RefreshAllData so the new
                                // parameters can be read back, and again afterwards, before the
                                // commit.
                                DocumentRefreshUtils.RegenerateDocument(uiApp.ActiveUIDocument.Document);
                                RefreshAllData(false);
                                DocumentRefreshUtils.RegenerateDocument(uiApp.ActiveUIDocument.Document);

                                SubTransactionUtilities.Commit(subTransaction);
                            }
                            else
                            {
                                SubTransactionUtilities.RollBack(subTransaction);
                            }
                        }
                    }
                    catch
                    {
                        // Any exception rolls the sub-transaction back and is otherwise swallowed,
                        // leaving the browser data as it was.
                        SubTransactionUtilities.RollBack(subTransaction);
                    }
                }
                else
                {

                    GeneralParameterCreatorForm generalParameterCreatorForm = new GeneralParameterCreatorForm(uiApp, Ac.Mui.Localization.GetString("commandCreateParametes"), selectedElements, true);
                    if (generalParameterCreatorForm.ShowDialog() == DialogResult.OK)
                    {
                        RefreshAllData(false);
                        return;
                    }
                }
            }
            else
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("messagePleaseSelectOneDataRow"), Ac.Mui.Localization.GetString("messageBoxCaptionMessage"),
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }



        /// <summary>
        /// Like Init(string), but when no saved selection can be loaded, the given defaults are
        /// saved and used instead of the built-in default columns. If loading throws, it is treated
        /// as missing. If saving the defaults throws, the info list is set to null and
        /// selectedParameters keeps its earlier value. Event wiring then runs through Init(string).
        /// </summary>
        public virtual void InitWithDefaultSelectedParameters(string specifiedParametersFileName, List<ParameterInfo> defaultParametersList)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            try
            {
                _selectedParametersInfoList = LoadSelectedParameters();
            }
            catch { _selectedParametersInfoList = null; }

            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.FullName));
            }
            else
            {
                try
                {
                    SaveSelectedParameters(defaultParametersList);
                    _selectedParametersInfoList = defaultParametersList;
                    selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.FullName));
                }
                catch
                {
                    _selectedParametersInfoList = null;
                }
            }

            Init(specifiedParametersFileName);
        }


        /// <summary>
        /// Returns the index of the first ToolStripSeparator in the collection, or 0 when there is
        /// none, so 0 is returned both for a leading separator and for no separator.
        /// </summary>
        internal int GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
        {
            int i = 0;
            for (; i < toolStripItemCollection.Count; i++)
            {
                if (toolStripItemCollection[i] is ToolStripSeparator)
                {
                    return i;
                }
            }
            return 0;
        }

        #region Event handlers

        /// <summary>
        /// Marks the delete as finished on the element manager; _bem is only created by a data
        /// Init, so it must have run before any delete.
        /// </summary>
        protected void bidBrowser_AfterDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = true;
        }

        /// <summary>
        /// Clears the completed flag before a delete starts, so _bem sees the delete as running
        /// until AfterDelete sets it back to true.
        /// </summary>
        protected virtual void bidBrowser_BeforeDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = false;
        }



        #endregion

        /// <summary>
        /// Reloads the column selection from the given file, using the built-in defaults and saving
        /// them when the file holds none, then adds the special columns again. The file name is
        /// stored first because LoadSelectedParameters and SaveSelectedParameters use it.
        /// </summary>
        public virtual void RefreshSelectedParameters(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.FullName));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.FullName));
            }
            AddSpecialColumns();
        }
    }
}
