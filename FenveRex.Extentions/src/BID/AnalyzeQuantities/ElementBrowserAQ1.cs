/*
 * Builds a grouped quantity view of Revit elements. The elements become a flat table with one row
 * per element, and each row also gets its type id and nest level. Those rows are grouped by the
 * fields the controller selects. For each group the view counts the elements and, for each chosen
 * parameter, either sums it (when it is marked Total), shows the single value the group shares, or
 * shows a localized "varies" caption. Init and InitNew take the elements from the caller or from a
 * category prompt, then InitData builds _allElementsTable and Agregate derives the grouped
 * _dataTable that feeds bidBrowser. Grid events re-run Agregate over the stored element table.
 * Cell formatting colours grouped or selected columns whose parameter id matches no schedulable
 * field.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using Tallenex.Products;
using FenveRex.Extentions.BID.Forms;
using Autodesk.Revit.DB;
using System.Drawing;
using Tallenex.Gui.Forms;
using NordeMex.ElementUtils;
using NordeMex.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.Global;
using NordeMex.MepUtils;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.BID.AnalyzeQuantities
{
    public class ElementBrowserAQ1 : ElementBrowserModify2
    {
        /// <summary>
        /// Agregate runs again after every configuration change, but this flag lets the context
        /// menu be generated only on the first run.
        /// </summary>
        private bool _isMenuGenerated = false;

        public event EventHandler SelectedCategoriesChanged;

        /// <summary>
        /// Read once when the type loads and shared by every instance; cell formatting uses it for
        /// parameters that match no schedulable field.
        /// </summary>
        public static System.Drawing.Color notSchedulableFieldColor = GlobalColorValues.GetNotSchedulableFieldColor();

        /// <summary>
        /// When true, InitNew creates the element manager _bem, but only if none exists yet.
        /// </summary>
        public bool IncludeElementManager = false;
        public bool ButtonConfigureGroupingEnabled = true;
        public string selectedParametersFilePreffix = "spap_";
        public string groupingFilePreffix = "groupingap_";

        /// <summary>
        /// One row per element, with the element's ElementInfoCS in the hidden element column.
        /// Every regrouping starts from this table rather than from the grouped one.
        /// </summary>
        public DataTable _allElementsTable;

        /// <summary>
        /// Cell formatting checks a column's parameter id against the valid ParameterId values in
        /// this list.
        /// </summary>
        public IList<SchedulableField> _schedulableFields;

        public ElementBrowserAQ1()
            : base()
        {
        }
        //-----------
        public override bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            // Hooks the grid's configure-quantity event so that grouping changes rebuild the data,
            // then does the real work in InitNew.
            bidBrowser.AfterConfigureQuantity += new EventHandler(bidBrowser_AfterConfigureParameter);
            return InitNew(uiApp, allDocuments, elements, selectedElements);
        }
        //+++++++++++++++++++++++++++++++++++++++++++++++++++++
        public override bool InitNew(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            // Parameter dictionaries and categories are reset here; InitData resets the
            // dictionaries again before filling them.
            this.uiApp= uiApp;
            this.selectedElements = selectedElements;
            this._allDocuments = allDocuments;
            _selectedCategories = new List<Category>();
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            // Copies the freshly created, empty allParameters, so commonParameters also starts
            // empty.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            // With no elements passed in, the user picks categories instead. The progress window
            // is hidden first so that it does not cover the dialog, and it is shown again once the
            // dialog returns OK.
            if (elements.Count == 0)
            {
                if (Progress.IsShown == true)
                {
                    Progress.Hide();
                }

                bool retCode = InitFromEmptySelection(allDocuments, ref elements);
                if (retCode == false)
                {
                    // The category dialog was cancelled, so initialisation stops and nothing is
                    // built.
                    return false;
                }

                Tallenex.Gui.Forms.Progress.Show(false);
            }
            else
            {

                // Keeps elements that have an Element and a category with a nonzero id, takes the
                // distinct category ids, and resolves each one through the active document's
                // category settings. For example, three walls and two doors give a list of two
                // categories.
                _selectedCategories = (from x in elements
                                       select new { eli = x, elem = x.Element }
                                             into j1
                                             where j1.elem != null
                                             select new { eli = j1.eli, elem = j1.elem, cat = j1.elem.Category } into j2
                                             select new { eli = j2.eli, elem = j2.elem, cat = j2.cat, code = j2.cat == null ? 0 : j2.cat.Id.IntegerValue } into j3
                                             where j3.cat != null && j3.code != 0
                                             select j3.code).Distinct().Select(p => uiApp.ActiveUIDocument.Document.Settings.Categories.get_Item((BuiltInCategory)p)).ToList();
            }

            // Stored so that later refills and reselection can work on the same element list.
            _allElements = elements;

            bidBrowser.SortDataEvent += new BidBrowserModify2.SortDataEventHandler(SortData);

            // Only one element manager is created, even if InitNew runs more than once.
            if (IncludeElementManager && (this._bem == null))
            {
                this._bem = new BidBrowserElementManagerModify2(this.bidBrowser, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, this.uiApp, this.pnDynamicSection);
                this._bem.GenerateElementSelectionFunction();
            }

            // The result of InitNew is the result of InitData.
            return InitData(elements, allDocuments);
        }
        //+++++++++++++++++++++++++++++++++++++++++++++++++
        protected override bool InitFromEmptySelection(List<Document> allDocuments, ref List<ElementInfoCS> elements)
        {
            GC.Collect();
            // The dialog opens with the current categories preselected and allows several to be
            // chosen.
            ModifyElementsCategories f = new ModifyElementsCategories(uiApp.ActiveUIDocument.Document);
            f.preselectedCategories = _selectedCategories;
            f.multiSelect = true;
            bool dialogResult = f.PromptSelectCategory();
            if (dialogResult == true)
            {
                // Any OK result returns true, even with no categories chosen. The element list is
                // replaced by the elements of the chosen categories, empty when none is chosen.
                List<Category> _selectedCategoriesTemp = f.selectedCategories;

                // Both lists are replaced before filling, so any earlier categories and elements
                // are dropped.
                this._selectedCategories = new List<Category>();
                elements = new List<ElementInfoCS>();

                if (_selectedCategoriesTemp != null && _selectedCategoriesTemp.Count > 0)
                {
                    foreach (var dgvr in _selectedCategoriesTemp)
                    {
                        // Each category is added before its elements are loaded. If loading fails,
                        // the error is swallowed and the category stays selected, possibly with no
                        // elements.
                        try
                        {
                            this._selectedCategories.Add(dgvr);
                            ElementInfoCS.GetCategoryElementInfoCS(allDocuments, dgvr, ref elements);
                        }
                        catch
                        {
                        }
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // On cancel, both elements and _selectedCategories keep their previous contents.
                return false;
            }
        }        
        //-----------------------
        public override bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 form)
        {
            // Unlike InitNew, this overload does not set _selectedCategories; the parameter
            // dictionaries are reset inside InitData.
            this.uiApp = uiApp;
            this.selectedElements = selectedElements;

            if (elements.Count == 0)//nu e selectie
            {
                // Uses the caller's category form if one is given, otherwise creates a new one.
                if (form == null)
                {
                    form = new SelectCategoryModify2(uiApp);
                }

                form.ShowDialog();//lasa user-ul sa aleaga catgoriile dorite.

                if (form.DialogResult == DialogResult.OK)
                {
                    elements = form.CategoryElements;
                    // Every element the form loaded is also put into the caller's selectedElements
                    // set.
                    foreach (ElementInfoCS eInfo in elements)//umple toate elementele in pool
                    {
                        selectedElements.Add(eInfo);
                    }
                }
                else
                {
                    return false;
                }
            }

            return InitData(elements, allDocuments);
        }//end of Init
        public bool InitData(List<ElementInfoCS> elements, List<Document> allDocuments)
        {
            // A null document list keeps the documents stored by an earlier call.
            if (allDocuments != null)
            {
                this._allDocuments = allDocuments;
            }

            // These fields are rebuilt from scratch and then filled by BuildTable through its ref
            // arguments.
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable tableBuilder = new ElementsToDataTable(false);

            GC.Collect();

            // Builds the flat element table and fills the parameter and grouping dictionaries in
            // the same call.
            _allElementsTable = tableBuilder.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, this._allDocuments, false, true, ref groupingParameters);
            _allElementsTable.TableName = "Main";
            GC.Collect();

            // Helper columns. The type id lets Agregate detect groups made of a single type, and
            // nest level and quantity become columns that can be grouped or shown.
            _allElementsTable.Columns.Add("res_ElementTypeFullId");
            _allElementsTable.Columns.Add("res_NestLevel", typeof(int));
            _allElementsTable.Columns.Add(GlobalConstants.ParameterName_res_Quantity, typeof(int));

            // Writes each element's type FullId and nest level into its row. If either fails for a
            // row, the exception is swallowed and those cells stay DBNull.
            foreach (System.Data.DataRow dtr in _allElementsTable.Rows)
            {
                try
                {
                    ElementInfoCS elInfo = dtr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                    Element elementType = ElementInfoUtils.GetObjectTypeAsElement(elInfo.Element, null);
                    ElementInfoCS elInfoType = new ElementInfoCS(elementType, false);
                    elInfoType.SetFullId();

                    dtr["res_ElementTypeFullId"] = elInfoType.FullId;
                    dtr["res_NestLevel"] = SubComponentsUtils.GetNestLevel(elInfo.Element);
                }
                catch
                {
                }
            }
            Agregate(_allElementsTable);
            return true;
        }
        //+++++++++++++++++++++
        private void Agregate(DataTable dtAllElements)
        {
            // The loop runs at most twice. If sorting by the selected fields throws
            // IndexOutOfRangeException, an ElementInfoControlerAQ1 deletes its stored file and the
            // fields are read again. A second failure returns without building the grouped table.
            // Any other controller leaves the loop after the first failure.
            GC.Collect();
            bool errorExceptioIndex = false;
            string[] colGrouped;
            while (true)
            {
                string orderBy = "";

                // When exactly one category is selected, the controller's default configuration is
                // switched to that category before the fields are read.
                if (this._selectedCategories != null && _selectedCategories.Count == 1 && this.controler is ElementInfoControlerModify2)
                {
                    ElementInfoControlerModify2 ctrl = this.controler as ElementInfoControlerModify2;
                    if (ctrl != null && ctrl.DefaultConfiguration != null)
                    {
                        ctrl.DefaultConfiguration.SetCategoryData(this._selectedCategories[0].Id.IntegerValue);
                    }
                }

                // Returns the grouping column names and fills orderBy with the sort expression. An
                // empty orderBy skips sorting.
                colGrouped = this.controler.GetFilterSelectedFields(out orderBy, dtAllElements);
                if (orderBy == "")
                {
                    break;
                }
                try
                {
                    dtAllElements.DefaultView.Sort = orderBy;
                    break;
                }
                catch (IndexOutOfRangeException)
                {
                    if (errorExceptioIndex == false)
                    {
                        //parametrii selectati nu exista, atunci se face reset la fisierul selectat
                        if (this.controler is ElementInfoControlerAQ1)
                        {
                            (this.controler as ElementInfoControlerAQ1).DeleteFile();
                        }
                        else
                        {
                            break;
                        }

                        errorExceptioIndex = true;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            
            // The distinct combinations of the grouping columns become the group rows. For
            // example, 10 elements spread over 3 distinct Type and Level pairs give 3 rows.
            this._dataTable = dtAllElements.DefaultView.ToTable(true, colGrouped);
            this._dataTable.TableName = "Groups";

            // Null means no saved parameter list exists, so the list is regenerated from
            // _specifiedParametersFileName and loaded again.
            List<ParameterInfo> selectedParameters = LoadSelectedParameters();
            if (selectedParameters == null)
            {
                RefreshSelectedParameters(_specifiedParametersFileName);
                selectedParameters = LoadSelectedParameters();
            }

            this._dataTable.Columns.Add(GlobalConstants.ParameterName_res_Quantity, typeof(int));
            // Quantity and nest level are added to the parameter dictionary only when missing,
            // because Agregate runs repeatedly over the same dictionary.
            if (!allParameters.ContainsKey(GlobalConstants.ParameterName_res_Quantity))
            {
                ParameterInfo quantityParameterInfo = ParameterInfo.GetQuantityParameterInfo();
                allParameters.Add(GlobalConstants.ParameterName_res_Quantity, quantityParameterInfo);
            }
            if (!allParameters.ContainsKey("res_NestLevel"))
            {
                ParameterInfo nestLevelParameterInfo = new ParameterInfo("res_NestLevel", StorageType.Integer, "globalCaptionNestLevel");
                allParameters.Add("res_NestLevel", nestLevelParameterInfo);
            }
            
            // Holds the type's ElementInfoCS for groups that share a single type; for other groups
            // it stays DBNull.
            if (!this._dataTable.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                this._dataTable.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(ElementInfoCS));
            }
            foreach (ParameterInfo param in selectedParameters)
            {
                if (param != null)
                {
                    if (!this._dataTable.Columns.Contains(param.Name))
                    {
                        // Added without a type, so these columns are strings and a Total sum is
                        // stored as its text.
                        this._dataTable.Columns.Add(param.Name);
                    }
                }
            }

            DataView dtvProperties = null;
            DataTable dtUnic = null;
            string varies = Tallenex.Mui.Localization.GetString("globalCaptionVaries");

            foreach (DataRow dtr in this._dataTable.Rows)
            {
                // start DataView for each row
                string filter = "";
                // Builds one condition per grouping column from this row's values. With no
                // grouping columns the filter stays empty and the view covers every element.
                foreach (string s in colGrouped)
                {
                    filter += " AND " + DataSetUtilities.GetString4RowFilter(s, dtr[s]);
                }
                // Removes the leading " AND " (5 characters), so " AND A AND B" becomes "A AND B".
                filter = filter.Length > 0 ? filter.Substring(5) : filter;
                dtvProperties = new DataView(dtAllElements, filter, "", DataViewRowState.CurrentRows);
                // end DataView for each row

                dtr[GlobalConstants.ParameterName_res_Quantity] = dtvProperties.Count;
                // The quantity was already set from the view count, so that parameter is skipped
                // by its mlCode.
                foreach (ParameterInfo spi in selectedParameters)
                {
                    if (spi != null)
                    {
                        if (spi.mlCode == "globalCaptionQuantity")
                        {
                            continue;
                        }
                        if (dtvProperties.Table.Columns.Contains(spi.Name))
                        {
                            // Total parameters are summed across the group. Values that cannot be
                            // converted, such as DBNull, are skipped, so 2.5, 3 and an empty cell
                            // give 5.5.
                            bool totalProperty = KeyValue.GetItemValueAsBoolean(spi.KeyValueList, "Total");
                            if (totalProperty)
                            {
                                double sum = 0;
                                foreach (DataRowView drw in dtvProperties)
                                {
                                    try
                                    {
                                        sum += Convert.ToDouble(drw[spi.Name]);
                                    }
                                    catch
                                    {
                                    }
                                }
                                dtr[spi.Name] = sum;
                            }
                            else
                            {
                                //unice va gasii intotdeauna elementul respectiv
                                dtUnic = dtvProperties.ToTable(true, spi.Name);
                                if (dtUnic.Rows.Count == 1)// chiar unic, presupunand ca cele care nu se afla in ierarhia respectiva sunt nule
                                {
                                    dtr[spi.Name] = dtUnic.Rows[0][spi.Name];
                                }
                                else
                                {
                                    // More than one distinct value, including a mix of empty and
                                    // filled cells, shows the varies caption. Widths 900 and 900
                                    // give 900, while 900 and 1000 give varies.
                                    dtr[spi.Name] = varies;
                                }
                            }
                        }
                    }
                }//just done filling the properties

                // When every element in the group has the same type id, the group row gets that
                // type as its element. This happens only if the type belongs to the active UI
                // document.
                dtUnic = dtvProperties.ToTable(true, "res_ElementTypeFullId");
                if (dtUnic.Rows.Count == 1)
                {
                    // The first element stands for the whole group, since every element in it has
                    // the same type id.
                    ElementInfoCS elInfo = dtvProperties[0][GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                    ElementType type = ElementInfoUtils.GetObjectTypeAsElementType(elInfo.Element);

                    if (type != null && DocumentUtils.IsActiveUIDocument(uiApp, type.Document))
                    {
                        dtr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] = new ElementInfoCS(type, true);
                    }
                }
            }

            // The grid receives names only, in the same order as the loaded ParameterInfo list.
            this.selectedParameters = new List<string>();
            foreach (ParameterInfo selectedParamInfo in selectedParameters)
            {
                this.selectedParameters.Add(selectedParamInfo.Name);
            }

            bidBrowser.Init(uiApp, this._dataTable, this.selectedParameters, controler);

            // Special The Agregare elements;
            bidBrowser.buttonConfigureGrouping.Enabled = ButtonConfigureGroupingEnabled;

            bidBrowser.dataGridView.ReadOnly = true;
            // A new element manager is created on every run, but it builds the menu only on the
            // first run.
            BidBrowserElementManagerModify2 bem = new BidBrowserElementManagerModify2(bidBrowser, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, this.uiApp, this.pnDynamicSection);
            if (this._isMenuGenerated == false)
            {
                bem.GenerateMenuDl();
                this._isMenuGenerated = true;
            }
            GC.Collect();
        }//end Agregate
        //---
        // it is added to the events of the bidBrowser.
        public void bidBrowser_AfterConfigureParameter(object sender, EventArgs e)
        {
            //define what should be doing if a proprety is added to grouping or a new "Schedulable_field_adding"
            try
            {
                ElementFilterSelected elementFilterSelected;
                FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter elementFilter;
                // Reads the grid's current filter to find grouping fields that were added since
                // the element table was built.
                this.bidBrowser._controler.GetFilter(out elementFilter, out elementFilterSelected);
                ElementFieldGroups newlyAddedGroupInfoDict = this.bidBrowser.GetNewlyAddedGroups(elementFilterSelected.Groups);

                // Only new grouping fields force a refill of the element table. The refill uses
                // local dictionaries, so the parameter fields built by InitData keep their
                // contents.
                if (newlyAddedGroupInfoDict != ElementFieldGroups.None)
                {
                    ElementsToDataTable tableBuilder = new ElementsToDataTable(false);
                    Dictionary<string, ParameterInfo> allParameters = new Dictionary<string, ParameterInfo>();
                    HashSet<string> hiddenColumns = new HashSet<string>();
                    Dictionary<string, ParameterInfo> commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

                    this._allElementsTable = tableBuilder.RefillDataTable(_allElements, hiddenColumns, ref allParameters, ref commonParameters, this._allDocuments, true, this._allElementsTable, newlyAddedGroupInfoDict, this._allDocuments);
                }
                Agregate(this._allElementsTable);
            }
            catch (Exception)
            {
                // If refilling or grouping throws, the grouping is rebuilt once more from the
                // stored element table.
                Agregate(this._allElementsTable);
            }
        }
        //---
        public override List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            // The incoming list is ignored; the default columns are always quantity followed by
            // mark.
            list = new List<ParameterInfo>();

            list.Add(ParameterInfo.GetQuantityParameterInfo());

            list.Add(ParameterInfo.GetMarkParameterInfo());

            return list;            
        }
        //---
        public override void Init(string specifiedParametersFileName)
        {
            // The controller must exist before base.Init runs, because the grid is built from it.
            this.controler = new ElementInfoControlerModify2();
            base.Init(specifiedParametersFileName);
            // Hides the grid's "menuItemChangeValue" context menu item.
            bidBrowser.GridContextMenu.Items["menuItemChangeValue"].Visible = false;
            bidBrowser.DataUpdate += new EventHandler(bidBrowser_DataUpdate);
        }
        private void bidBrowser_DataUpdate(object sender, EventArgs e)
        {
        }
        public override void GenericButton_Click(object sender, EventArgs e)
        {
            bool refreshData = false;
            // The grid's UI state is collected before the parameter dialog and restored after
            // regrouping, but only if the dialog returned OK.
            bidBrowser.CollectUiData();
            RunGeneric(ref refreshData);
            if (refreshData == true)
            {
                Agregate(this._allElementsTable);
                bidBrowser.SetUiData();
            }
        }
        //---

        private void RunGeneric(ref bool needRefreshData)
        {
            // Cleared first, so a cancelled dialog leaves SelectedParametersInfoList null and the
            // selected names empty.
            SelectedParametersInfoList = null;
            
            this.selectedParameters = new List<string>();          
            
            // Remembers which elements the grid shows now, so that the same rows can be filtered
            // again after the grid is rebuilt.
            HashSet<ElementInfoCS> selectedElementIdentifiersFromCurrentGridView = GetCurrentGridViewRows();

            SelectElementsForm4Agregation form = new SelectElementsForm4Agregation(
                                                            allParameters,
                                                            commonParameters,
                                                            LoadSelectedParameters(),
                                                            ref this._allElementsTable);
            DgvUtils dgvu = new DgvUtils();
            // Typing in the available-parameters grid moves the current cell to a matching row by
            // its Description.
            dgvu.KeyFieldName = "Description";
            form.dgAvailable.KeyPress += new KeyPressEventHandler(dgvu.DataGridView_SetCurrentCell);
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                needRefreshData = true;

                List<ParameterInfo> selectedParameters = new List<ParameterInfo>();
                foreach (DataGridViewRow dgvr in form.dgSelected.Rows)
                {
                    ParameterInfo paramInfo = dgvr.Cells["ParameterInfo"].Value as ParameterInfo;

                    // Quantity is always saved as a Total. Other parameters take the dialog's
                    // Total checkbox, and an empty (DBNull) cell counts as false.
                    if (paramInfo.Name == GlobalConstants.ParameterName_res_Quantity)
                    {
                        List<KeyValue> keyValueList4Q = new List<KeyValue>();
                        KeyValue.AddItem(ref keyValueList4Q, "Total", true.ToString());
                        paramInfo.KeyValueList = keyValueList4Q;
                    }
                    else
                    {
                        List<KeyValue> keyValueList = new List<KeyValue>();
                        bool total = false;
                        if (!(dgvr.Cells["Total"].Value is System.DBNull))
                        {
                            total = (bool)dgvr.Cells["Total"].Value;
                        }
                        KeyValue.AddItem(ref keyValueList, "Total", total.ToString());

                        paramInfo.KeyValueList = keyValueList;
                    }
                    selectedParameters.Add(paramInfo);
                }

                // Saved first, so the LoadSelectedParameters call in the following Agregate sees
                // the new selection.
                this.SaveSelectedParameters(selectedParameters);
                SelectedParametersInfoList = selectedParameters;
                this.selectedParameters = new List<string>(selectedParameters.Select(x => x.Name));
                AddSpecialColumns();

                // Rebinds the grid to the existing grouped table; the caller then runs Agregate to
                // fill the new columns.
                bidBrowser.Init(uiApp, this._dataTable, this.selectedParameters, controler);

                if (selectedElementIdentifiersFromCurrentGridView != null && selectedElementIdentifiersFromCurrentGridView.Count > 0)
                {
                    try
                    {
                        // Shows only rows whose hidden element was visible before. If casting any
                        // row throws, the error is swallowed and no filter is applied.
                        this.bidBrowser.FilterRows(new BidBrowserModify2.ShowRow<object>(
                                                                   x =>
                                                                        selectedElementIdentifiersFromCurrentGridView.Contains
                                                                        ((ElementInfoCS)((DataRow)x)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid])));
                    }
                    catch
                    {
                    }
                }
                ElementInfoControlerAQ1 eiCtrl = this.controler as ElementInfoControlerAQ1;
                if (eiCtrl != null)
                {
                    // Removes the fields that the controller reports for deletion from the stored
                    // grouping and saves the rest. For example, grouping Type, Level and Mark with
                    // Mark deleted is saved as Type and Level.
                    var parmsToDelete = eiCtrl.CheckFilterSelected4Delete(selectedParameters);
                    if (parmsToDelete.Count > 0)
                    {
                        string orderBy = "";
                        string[] colGrouped = eiCtrl.GetFilterSelectedFields(out orderBy, null);
                        List<string> spf = new List<string>();
                        foreach (string s in colGrouped)
                        {
                            if (!parmsToDelete.Contains(s))
                            {
                                spf.Add(s);
                            }
                        }
                        ElementInfoControlerAQ1.SerializeSelected(spf);
                    }
                }
            }
        }

        public override void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            // Unsubscribes itself, so this handler runs only once per subscription, and clears the
            // element selection.
            this.bidBrowser.TreeAfterSelect -= new EventHandler(this.bidBrowser_TreeAfterSelect);
            selectedElements.Clear();
        }

        public override void GenericButton1_Click(object sender, EventArgs e)
        {
            bidBrowser.CollectUiData();
            // The stored element list is replaced with the elements of the chosen categories.
            // Inside the analysis form, the categories are selected in the model and the form
            // closes with RefreshData so that elements are reloaded. Without that form, the data
            // is rebuilt here in place.
            if (this.InitFromEmptySelection(this._allDocuments, ref _allElements) == true)
            {
                // When the control sits inside FormAnalyseQuantities1, the chosen categories'
                // elements are selected in the model and the form closes with RefreshData.
                FormAnalyseQuantities1 formA = this.FindForm() as FormAnalyseQuantities1;
                if (formA != null)
                {
                    SelectionUtils.SelectElementsInDocument(uiApp.ActiveUIDocument, this._selectedCategories, true);
                    formA.ExitCode = FormAnalyseQuantities1.ExitCodes.RefreshData;
                    formA.Close();
                }
                else
                {
                    // Rebuilds both tables from the new element list, then restores the UI state
                    // collected at the start of the handler.
                    InitData(_allElements, _allDocuments);
                    bidBrowser.SetUiData();
                }
            }            
        }

        private void SortData(object sender, FenveRex.Extentions.Common.EventHandlers.BidBrowserSortDataEventArgs e)
        {
            // Sorting is handed to the shared numeric sort helper.
            Utilities.Utilities.SortDataNumeric(this, e);
        }
        //---
        public override void SelectAllElementsInRevit()
        {
        }
        //---
        public override void SelectGridViewElementsInRevit()
        {
        }
        //--
        public override void RefreshConfiguration()
        {
            // The grouped table is rebuilt from the element table before the base refresh runs.
            Agregate(this._allElementsTable);
            base.RefreshConfiguration();
        }
        //------------
        public override void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                // For a grouping column, the matching grouping parameter is looked up by name. If
                // its id matches no valid schedulable field id, the cell gets the not-schedulable
                // colour (except for id -181818). If it matches, but the id is in
                // ScheduleNoFiltersparameters, the cell gets the not-filterable colour. Either
                // case ends formatting.
                if(bidBrowser.GroupFields.Contains(this.bidBrowser.DataGridView.Columns[e.ColumnIndex].Name))
                {
                    try
                    {
                        foreach (KeyValuePair<string, ParameterInfo> kvp in groupingParameters)
                        {
                            if (kvp.Value.Name == this.bidBrowser.DataGridView.Columns[e.ColumnIndex].Name)
                            {
                                if (!_schedulableFields.Any(x => (x.ParameterId != ElementId.InvalidElementId) && (x.ParameterId.IntegerValue == kvp.Value.ParameterId)))
                                {
                                    if (kvp.Value.ParameterId != -181818)
                                    {
                                        e.CellStyle.BackColor = notSchedulableFieldColor;
                                    }
                                    return;
                                }
                                else if (GlobalConstantsBid.ScheduleNoFiltersparameters.Contains(kvp.Value.ParameterId))
                                {
                                    e.CellStyle.BackColor = GlobalColorValues.NotFilterableSchedulaleFieldColor;
                                    return;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            try
            {
                // Runs only when the grouping check above did not return. It applies the same
                // schedulable-id check to the selected parameters, and exceptions are swallowed so
                // formatting never fails.
                if (SelectedParametersInfoList != null && SelectedParametersInfoList.Count > 0)
                {
                    foreach (ParameterInfo parInfo in SelectedParametersInfoList)
                    {
                        if (parInfo.Name == this.bidBrowser.DataGridView.Columns[e.ColumnIndex].Name)
                        {
                            if (!_schedulableFields.Any(x => (x.ParameterId != ElementId.InvalidElementId) && (x.ParameterId.IntegerValue == parInfo.ParameterId)))
                            {
                                if (parInfo.ParameterId != -181818)
                                {
                                    e.CellStyle.BackColor = notSchedulableFieldColor;
                                }
                                return;
                            }
                        }
                    }
                }
            }
            catch { }
        }
        //----
        public List<DataGridViewRow> GetSelectedRows()
        {
            // Returns each row that owns a selected cell once; three selected cells in one row
            // give a single row.
            return bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct().ToList();
        }
    }

}
