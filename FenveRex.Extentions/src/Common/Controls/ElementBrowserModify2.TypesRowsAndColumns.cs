/*
 * Builds and maintains the Revit element grid behind this browser control, keeping its DataTable
 * and the grid's bound table in step with the model. InitTypes must run first: it stores the
 * documents, elements and UI application and creates the parameter collections. If it gets no
 * elements, it collects them for one category, sets up the controller and its configuration file
 * names, then builds _dataTable and hands it to bidBrowser. RefreshData, MAIN_DATATABLE_Add,
 * UpdateData, AddNewDataRowsToGrid and RemoveDataRowsFromGrid later add, change or remove rows as
 * elements change. Other helpers read grid selections back as ElementInfoCS lists, test whether an
 * element lies in the browsed categories, and reload saved column and sort/filter configurations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Global;
using Autodesk.Revit.Exceptions;
using FenveRex.UnitUtilities;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Allow modifying element parameters.<br/>
    /// Keep the key parameters visible and give the data for parameter selection controler<br/>
    /// </summary>
    public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Undoes parameters that commands added to the selection. Each name in
        /// _addedSelectedParametersByCommans that is both selected and known in allParameters is
        /// removed from selectedParameters and from the saved list. The list is saved back whenever
        /// any added names exist, even if none were removed.
        /// </summary>
        internal void ButtonCancelClicked()
        {
            if (_addedSelectedParametersByCommans != null && _addedSelectedParametersByCommans.Count > 0) {
                List<NordeMex.ElementExtentions.ParameterInfo> selectedParameterInfo = LoadSelectedParameters();
                foreach (string parameterName in _addedSelectedParametersByCommans) {
                    if (selectedParameters != null && selectedParameters.Any(a => a == parameterName)) {
                        // On a dictionary, FirstOrDefault returns a default KeyValuePair whose
                        // Value is null when no name matches, which the next check relies on.
                        var parameterInfo = allParameters.FirstOrDefault(a =>
                            (a.Value as NordeMex.ElementExtentions.ParameterInfo).Name == parameterName);
                        if (parameterInfo.Value != null) {
                            selectedParameters.Remove(parameterName);
                            if (selectedParameterInfo != null) {
                                // index counts up to the matching entry, and isFinND records
                                // whether a match was found. This matters because after a full
                                // pass with no match, index is Count-1 and would point at the last
                                // item. Example: [A,B,C] searching B gives index 1 and removes B;
                                // searching D leaves index 2, but isFinND stays false, so nothing
                                // is removed.
                                var index = -1;
                                bool isFinND = false;
                                foreach (NordeMex.ElementExtentions.ParameterInfo param in selectedParameterInfo) {
                                    index++;
                                    if (param.Name == parameterName) {
                                        isFinND = true;
                                        break;
                                    }
                                }

                                if (isFinND && selectedParameterInfo.Count > index) {
                                    selectedParameterInfo.RemoveAt(index);
                                }
                            }
                        }
                    }

                }

                SaveSelectedParameters(selectedParameterInfo);
            }
        }

        /// <summary>
        /// Returns the distinct names of every column that owns at least one selected cell. Order
        /// follows the first appearance in SelectedCells, and the list is empty when nothing is
        /// selected.
        /// </summary>
        internal List<string> GetSelectedColumnsNames()
        {
            List<string> selected=new List<string>();
            var cells = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
            var columns = cells.Select(cell => cell.OwningColumn).Distinct();
            foreach (DataGridViewColumn column in columns)
            {
                selected.Add(column.Name);
            }

            return selected;

        }

        /// <summary>
        /// Refresh all data on editor
        /// </summary>
        /// <param name="category"></param>
        public void RefreshData(Category category)
        {
            // Runs before _allElements is cleared, so it still sees the grid rows built from the
            // previous element list.
            GetCurrentGridViewRows();
            _allElements.Clear();

            // Re-collects every non-type instance of the category from each document. Elements
            // from a document whose PathName differs from the active document's are marked
            // ReadOnly.
            foreach (Document document in _allDocuments)
            {
                FilteredElementCollector colector=new FilteredElementCollector(document);
                foreach (Element element in colector.OfCategoryId(category.Id).WhereElementIsNotElementType())
                {
                    ElementInfoCS el=new ElementInfoCS(element,true);

                    if (uiApp.ActiveUIDocument.Document.PathName != document.PathName)
                    {
                        el.ReadOnly = true;
                    }
                    _allElements.Add(el);
                }
             
            }

            // Rebuilds the grid from the freshly filled _allElements.
            RefreshDataHEAVY(true, false);
        }

        /// <summary>
        /// Resets the per-session collections, then builds the grid table and initializes
        /// bidBrowser. Returns false if BuildTable returns null and true otherwise; the element
        /// manager is created only on the first successful call.
        /// </summary>
        internal bool InitTypes(UIApplication uiApp,List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<int> categoryIds)
        {
            _selectedCategories=new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            this.uiApp = uiApp;
            selectedElements = new HashSet<ElementInfoCS>();
            allParameters = new Dictionary<string, NordeMex.ElementExtentions.ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            // Copies allParameters while it is still empty, so commonParameters starts empty and
            // is a separate dictionary from allParameters.
            commonParameters = new Dictionary<string, NordeMex.ElementExtentions.ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, NordeMex.ElementExtentions.ParameterInfo>();
            var elementsToDataTable = new ElementsToDataTableSpecific(false);

            // Because _allElements was assigned this same list, the elements collected in this
            // branch also fill _allElements.
            if (elements.Count == 0)
            {
                //prenesi controller na elementbrowser grid


                bidBrowser._controler = controler;
             
                // The progress window is hidden while elements are collected and shown again after
                // collection.
                if (Tallenex.Gui.Forms.Progress.IsShown)
                {
                    Tallenex.Gui.Forms.Progress.Hide(); 
                }

                string currenctFilePreffix = String.Empty;

                // Only one category is looked up: the first id enumerated from categoryIds, cast
                // to BuiltInCategory and resolved through the active document's category settings.
                var categories = new List<Category>
                {
                    uiApp.ActiveUIDocument.Document.Settings.Categories[
                        (BuiltInCategory) categoryIds.FirstOrDefault()]
                };

                var filteredCategories = categories;
                var caught = true;
                if (caught)
                {
                    // With exactly one category, its name becomes currenctFilePreffix, so the
                    // controller's configuration file names are specific to that category.
                    if (filteredCategories.Count == 1)
                    {
                        Category c = filteredCategories.First();
                        currenctFilePreffix = c.Name;
                        _selectedCategories.Add(c);
                    }

                    if (filteredCategories.Count > 0)
                    {
                     
                        // An existing ElementInfoControlerModify2 is re-initialized with the new
                        // file names; any other controller, or none, is replaced with a new one.
                        ElementInfoControlerModify2 elementInfoControler = controler as ElementInfoControlerModify2;
                        if (elementInfoControler == null)
                        {
                            // Example: with grouping prefix "G", selected-parameters prefix "S"
                            // and category "Walls", the grouping file is "GSWalls" plus the XML
                            // extension and the selected-parameters file is "SWalls" plus the
                            // extension.
                            controler = new ElementInfoControlerModify2(groupingFilePreffix + selectedParametersFilePreffix + currenctFilePreffix + GlobalConstants.FileExtention_XML, selectedParametersFilePreffix + currenctFilePreffix + GlobalConstants.FileExtention_XML, null);
                        }
                        else
                        {
                            elementInfoControler.Init(groupingFilePreffix + selectedParametersFilePreffix + currenctFilePreffix + GlobalConstants.FileExtention_XML, selectedParametersFilePreffix + currenctFilePreffix + GlobalConstants.FileExtention_XML);
                        }

                   
                        // Assigned again because controler may have been replaced above, after the
                        // earlier assignment to bidBrowser.
                        bidBrowser._controler = controler;

                        

                        // The grid's selected field groups are read once and passed to every
                        // collected element's InitalizeFieldsByGroups.
                        ElementFieldGroups gr = bidBrowser.GetSelectedGroups();

                        foreach (Category category in filteredCategories)
                        {
                            foreach (Document document in allDocuments)
                            {
                                FilteredElementCollector fec = new FilteredElementCollector(document);
                                foreach (Element element in fec.OfCategoryId(category.Id).WhereElementIsNotElementType())
                                {
                                    // Unlike RefreshData, which passes true, this constructor
                                    // receives false, and the fields are then filled by the
                                    // group-based initializer.
                                    ElementInfoCS e = new ElementInfoCS(element,false);
                                    e.InitalizeFieldsByGroups(element,allDocuments,false,gr);

                                    if (uiApp.ActiveUIDocument.Document.PathName != document.PathName)
                                    {
                                        e.ReadOnly = true;
                                    }
                                    elements.Add(e);
                                }
                            }
                        }


                        // Uses the same selected-parameters file name that was given to the
                        // controller.
                        RefreshSelectedParameters(selectedParametersFilePreffix + currenctFilePreffix + GlobalConstants.FileExtention_XML);

                        // Every collected element starts out in selectedElements.
                        foreach (ElementInfoCS elInfo in elements)
                        {
                            selectedElements.Add(elInfo);
                        }

                    }
                }
                else
                {
                    if (Tallenex.Gui.Forms.Progress.IsShown)
                    {
                        Tallenex.Gui.Forms.Progress.Hide();
                    }

                    return false;
                }
                Tallenex.Gui.Forms.Progress.Show(false);
            }


            // If nothing is saved, default columns are generated and saved at once, so the next
            // load finds a stored list.
            _selectedParametersInfoList = LoadSelectedParameters();
        
            if (_selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(a => a.Name).ToList());
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(a => a.Name).ToList());
                
            }

            // Special columns are added after selectedParameters is set, so they build on the
            // loaded or default list.
            AddSpecialColumns();

            // CategoryNames is not cleared here, so it also keeps the entries added by earlier
            // calls.
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }

            // With exactly one entry, the title suffix becomes " - " plus that category. With
            // none, CategoryName and _isMultipleCategories keep their previous values.
            if (CategoryNames.Count == 1)
            {
                CategoryName = @" - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
                
            }

            // The localized "selected" caption is passed to BuildTable as a hidden field.
            HashSet<string> hiddenFileds=new HashSet<string>();
            hiddenFileds.Add(Tallenex.Mui.Localization.GetString("globalCaptionSelected"));

            // The table is created with the gap-distance string column and passed into BuildTable.
            // Its return value replaces _dataTable, and a null result stops initialization before
            // the grid is touched.
            _dataTable = new DataTable();
            _dataTable.Columns.Add(GlobalConstantsBid.ColumnName_GAPDISTANCE, typeof(string));

            _dataTable = elementsToDataTable.BuildTable(elements, hiddenColumns,
                allParameters, commonParameters, allDocuments, _dataTable, hiddenFileds);
            
            if (_dataTable == null)
            {
                return false;
            }
            
            // controler is cast to BidBrowserControler here, so any other controller type throws
            // InvalidCastException. The AfterConfigure handler is attached on each call, so
            // repeated calls subscribe it again.
            bidBrowser.Init(uiApp, _dataTable, selectedParameters ,(BidBrowserControler) controler,  elements, allDocuments);
            bidBrowser.AfterConfigure += bidBrowser.FillMoreElementInfoIfNeeded ;



            // Created once per control, keyed on the hidden element column. It keeps the
            // bidBrowser, uiApp and dynamic panel it was first given.
            if (_bem == null)
            {
                _bem = new BidBrowserElementManagerModify2(bidBrowser, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, uiApp, pnDynamicSection);
                _bem.GenerateElementSelectionFunction();
            }


   

            return true;
        }

        /// <summary>
        /// Appends to the grid's bound table only the rows of newDataTable that pass
        /// bidBrowser.CheckRowFilter. Values are copied by column name, and a column missing from
        /// the source throws and is skipped on its own, leaving that cell at its default. Nothing
        /// happens if the grid is not bound to a DataTable.
        /// </summary>
        public void AddNewDataRowsToGrid(DataTable newDataTable)
        {
            try
            {

                var oldDTTable = bidBrowser.dataGridView.DataSource as DataTable;
                if (oldDTTable != null && oldDTTable.Columns != null)
                {
                    foreach (DataRow newRow in newDataTable.Rows)
                    {
                        var newCheck = bidBrowser.CheckRowFilter(newRow);
                        if (newCheck == true)
                        {
                            DataRow newDataRow = oldDTTable.NewRow();


                            foreach (DataColumn col in oldDTTable.Columns)
                            {
                                try
                                {
                                    newDataRow[col.ColumnName] = newRow[col.ColumnName];
                                }
                                catch
                                {
                                }
                            }

                            oldDTTable.Rows.Add(newDataRow);
                        }
                    }
                  
                }
            }
            catch (Exception e1)
            {
                DebugUtils.WriteLine(" AddNewDataRowsToGrid(DataTable newDataTable)  ", e1);
            }
        }

        /// <summary>
        /// For each id, scans the grid table for the row whose hidden element column holds an
        /// ElementInfoCS with that Id. Ids with no matching row are ignored.
        /// </summary>
        public void RemoveDataRowsFromGrid(HashSet<int> elementIdsForRemove)
        {
            try
            {
                DataTable oldDTTable = bidBrowser.dataGridView.DataSource as DataTable;

                foreach (var newRow in elementIdsForRemove)
                {
                    foreach (DataRow row in oldDTTable.Rows)
                    {
                        try
                        {
                            ElementInfoCS el = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            if (el != null && newRow == el.Id)
                            {
                                oldDTTable.Rows.Remove(row);
                                // Leaving the row loop right after Remove is required, because
                                // continuing a foreach over Rows after changing the collection
                                // throws InvalidOperationException.
                                break;
                            }
                        }
                        catch (Exception e1)
                        {
                            DebugUtils.WriteLine(" aaaa  ", e1);
                        }
                    }
                }
            
            }
            catch (Exception e1)
            {
                DebugUtils.WriteLine(" aaaa  ", e1);
            }
        }
        
       
        /// <summary>
        /// Checks if element belongs on any of selected categories
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool Check(Element element)
        {
            try
            {
                #region in selected categories only
                // The is test is false for null, so a null element gets past this check and is
                // rejected by the next one.
                if (element is ElementType)
                {
                    return false;
                }

                if (element == null)
                {
                    return false;
                }

                if (element.Category == null)
                {
                    return false;
                }
                int id = element.Category.Id.IntegerValue;

                Dictionary<int, Category> elementIds = GetAllElementsCategories();

                bool exists = false;
                foreach (KeyValuePair<int, Category> elementId in elementIds)
                {
                    if (id == elementId.Key)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    return false;
                }

                return true;
                #endregion
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return false;

        }

        /// <summary>
        /// Returns the only category when GetAllElementsCategories has exactly one entry. Zero or
        /// several entries, or an exception, give null.
        /// </summary>
        public Category GetSingleCategory()
        {

            try
            {
                Dictionary<int, Category> elements = GetAllElementsCategories();
                if (elements.Count == 1)
                {
                    var c = elements.FirstOrDefault();
                    return c.Value;
                }
            }
            catch (Exception ex)
            {
            DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;


        }

        /// <summary>
        /// Adds a row for the element to _dataTable unless a row with its UniqueId already exists,
        /// so repeated calls for one element add one row. The row is filled by the
        /// ElementsToDataTable helpers and then stamped with the unique id.
        /// </summary>
        internal void MAIN_DATATABLE_Add(Element e)
        {
          

            DataRow row= bidBrowser.GetDataRowUniqueID(_dataTable,e.UniqueId);

            if (row == null)
            {
                Dictionary<string, Parameter> parameterDictionary = new Dictionary<string, Parameter>();
                var einf=new ElementInfoCS(e,true);

                

                // Created on first use so the helper always receives a set.
                if (HiddenParameters==null)
                {
                    HiddenParameters=new HashSet<string>();
                }

                HashSet<string> list = ElementsToDataTable.GetParameterNamesAndValuesTEMP(HiddenParameters, parameterDictionary, einf);

                DataRow newRow = _dataTable.NewRow();
                ElementsToDataTable.NewMethodOpeningsRow(true, parameterDictionary,einf,list, newRow);



                newRow[GlobalConstantsBid.ColumnName_UNIQUE_ID] = e.UniqueId;
                // The virtual-row column may be absent from the table; assigning a missing column
                // throws, and that error is ignored so the row is still added.
                try
                {
                    newRow[GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW] = false;
                }
                catch
                {
                }
                _dataTable.Rows.Add(newRow);
           
            }
        }

        /// <summary>
        /// With the flag false, returns the selected elements. With the flag true, returns every
        /// grid row's element when no whole rows are selected, and the selected elements otherwise.
        /// Returns null after logging an exception.
        /// </summary>
        public List<ElementInfoCS> GetSelectedElementInfoCSList(bool allGridDataIf1CellSetected)
        {
            try
            {
                if (!allGridDataIf1CellSetected)
                {
                   return GetSelectedElementInfoCSList();
                }
                else
                {
                    if (bidBrowser.dataGridView.SelectedRows == null || bidBrowser.dataGridView.SelectedRows.Count == 0)
                    {
                        return GetGridViewElementInfos();
                    }
                    else
                    {
                        if (bidBrowser.dataGridView.SelectedRows.Count > 0)
                        {
                            return GetSelectedElementInfoCSList();
                        }
                    }
                }
              
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;

        }

        /// <summary>
        /// Collects the ElementInfoCS stored in the hidden element column of each grid row. DBNull
        /// cells and entries whose Element is null are skipped, and any row that throws, such as a
        /// null cell or a failed cast, is silently skipped. Returns an empty list when the column
        /// is absent.
        /// </summary>
        public List<ElementInfoCS> GetGridViewElementInfos()
        {
            List<ElementInfoCS> lExe=new List<ElementInfoCS>();

            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                try
                {

                    if (bidBrowser.dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
                    {
                        if (!(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is DBNull))
                        {
                            ElementInfoCS exe = (ElementInfoCS) row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;

                            if (exe.Element != null)
                            {
                                lExe.Add(exe);
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return lExe;
        }

        /// <summary>
        /// Fills _selectedCategories only while it is still null; an existing list, such as the one
        /// InitTypes creates, is kept unchanged. Each ElementId's integer is cast to
        /// BuiltInCategory and resolved in the first document, and lookups that throw are skipped.
        /// </summary>
        public void SetSelectedCategories(List<Document> allDocuments, HashSet<ElementId> categories)
        {
            try
            {

                {
                    if (allDocuments != null && allDocuments.Count > 0)
                    {
                        if (categories != null && categories.Count > 0)
                        {
                            if (_selectedCategories == null)
                            {
                                Document doc = allDocuments[0];
                                _selectedCategories = new List<Category>();

                                foreach (ElementId cId in categories)
                                {


                                    try
                                    {

                                      
                                        Category c = doc.Settings.Categories[(BuiltInCategory) cId.IntegerValue];

                                        _selectedCategories.Add(c);
                                    }
                                    catch
                                    {
                                    }

                                }
                            }

                        }

                    }

                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Reloads the saved parameters, remaps them to current parameter objects by ParameterId,
        /// and rebuilds the name list and special columns. It then reinitializes the grid over the
        /// existing _dataTable.
        /// </summary>
        public virtual void RefreshConfiguration()
        {
            _selectedParametersInfoList = LoadSelectedParameters();
            RefreshParameterInfoForSharedParameters(_selectedParametersInfoList);
            this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(a => a.Name));
            AddSpecialColumns();
            bidBrowser.Init(uiApp, _dataTable, selectedParameters, (BidBrowserControler) controler);
        }

        /// <summary>
        /// Replaces entry i of the list with the allParameters value that has the same ParameterId,
        /// when one exists and its id is not the invalid element id. The loop is bounded by the
        /// allParameters count, so with 3 known parameters and 5 selected ones, only the first 3
        /// entries are checked. Errors are swallowed.
        /// </summary>
        private void RefreshParameterInfoForSharedParameters(List<NordeMex.ElementExtentions.ParameterInfo> selectedParametersInfoList)
        {
            try
            {
                var allParameetersValues = allParameters.Values.ToList();
                if (allParameters != null)
                {
                    for (int i = 0; i < allParameetersValues.Count(); i++)
                    {
                        try
                        {

                            if (i < selectedParametersInfoList.Count)
                            {
                                var parameterInfo = selectedParametersInfoList[i];
                                if (parameterInfo != null)
                                {
                                    var newParameter = allParameetersValues.Find(a => a.ParameterId == parameterInfo.ParameterId);
                                    if (newParameter != null && newParameter.ParameterId != ElementId.InvalidElementId.IntegerValue)
                                    {
                                        selectedParametersInfoList[i] = newParameter;
                                    }
                                }



                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Compares the element's category id with each entry in _selectedCategories. Returns false
        /// for an empty list, and false after logging when the element or its category is null.
        /// </summary>
        public bool IsElementInSelectedCategories(Element element)
        {
            try
            {
                int id = element.Category.Id.IntegerValue;

                foreach (Category c in _selectedCategories)
                {
                    if (c.Id.IntegerValue == id)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return false;
        }

        /// <summary>
        /// Applies the element's changes first to _dataTable and then to the grid's bound table.
        /// The selected-parameters variant is used when useCreateTableBySelectedParameters is set.
        /// </summary>
        public void UpdateData(Element el)
        {
            try
            {
                if (!useCreateTableBySelectedParameters)
                {
                    ElementsToDataTable.UpdateData(el, ref _dataTable, CollectAdditionalInfoForElement);
                }
                else
                {
                    ElementsToDataTable.UpdateDataBySelectedParametersList(el, _selectedParametersInfoList,
                        ref _dataTable, CollectAdditionalInfoForElement);
                }

                DataTable dtSrc = (bidBrowser.dataGridView.DataSource as DataTable);

                HashSet<string> columnsNames = new HashSet<string>();

                // Writing to a ReadOnly DataColumn throws ReadOnlyException, so locked columns are
                // unlocked for the update and their names are recorded. Only those recorded
                // columns are locked again afterwards.
                foreach (DataColumn dtColSrc in dtSrc.Columns)
                {
                    if (dtColSrc.ReadOnly)
                    {
                        dtColSrc.ReadOnly = false;
                        columnsNames.Add(dtColSrc.ColumnName);
                    }

                }

                if (!useCreateTableBySelectedParameters)
                {
                    ElementsToDataTable.UpdateData(el, ref dtSrc, CollectAdditionalInfoForElement);
                }
                else
                {
                    ElementsToDataTable.UpdateDataBySelectedParametersList(el, _selectedParametersInfoList,
                        ref dtSrc, CollectAdditionalInfoForElement);
                }

                foreach (string columnName in columnsNames)
                {
                    dtSrc.Columns[columnName].ReadOnly = true;
                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

     

        /// <summary>
        /// Rebuilds the element list from the saved sort/filter configuration. The file prefix is
        /// the multi-category name unless exactly one category is selected, in which case it is
        /// that category's name.
        /// </summary>
        public void RefreshAllDataFromSortFilter()
        {
            try
            {

                string filePreffix = FormMultiConfigurationController._multiCategoryName;

                if (_selectedCategories.Count == 1)
                {
                    filePreffix = _selectedCategories[0].Name;
                }
                DataSerializations.ElementFilter elementFilter;
                ElementFilterSelected elementFilterSelected;

                controler.GetFilter(out elementFilter,out elementFilterSelected);
                // Reads the configuration file named after the selected filter's ConfigurationName
                // plus ".xml" under that prefix.
                var sortFilterSerialization2 = FormMultiConfigurationController.SortFilterController.Deserialize( filePreffix, elementFilterSelected.ConfigurationName + ".xml");

                List<ElementInfoCS> allElements= new List<ElementInfoCS>();
                ExtraxtElements(uiApp, ref allElements, _allDocuments, _selectedCategories, sortFilterSerialization2);

                SetAllElememts(allElements);
                // Data is refreshed before RefreshConfiguration, so the column setup is applied
                // over the rebuilt rows.
                RefreshAllData(false);

                RefreshConfiguration();

      
            }

            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }


        }
    
        /// <summary>
        /// Return visible Datagrid columns
        /// </summary>
        /// <returns></returns>
        public List<DataGridViewColumn> GetVisibleColumns()
        {



            // Delegates to the shared grid utility for the list of visible columns.
            List<DataGridViewColumn> l = NordeMex.Utilities.DgvUtils.GetVisibleColumns(bidBrowser.dataGridView);

            return l;
        }

        public List<string> GetVisibleColumnsNames()
        {

      

            // Returns the visible column names sorted by Name with the default culture-sensitive
            // string comparison, not in on-screen order.
            var l = GetVisibleColumns().Select(a=>new {column=a,columnName=a.Name}).OrderBy(a=>a.columnName).Select(a=>a.column.Name).ToList();

            return l;
        }

        /// <summary>
        /// Exposes the inner browser control itself, so callers can act directly on its grid.
        /// </summary>
        public BidBrowserModify2 GetBidBrowser()
        {
            return bidBrowser;
        }
    }
}
