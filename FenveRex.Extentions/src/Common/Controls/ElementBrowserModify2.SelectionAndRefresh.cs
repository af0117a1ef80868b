/*
 * Reads the selection and contents of the hosted bid browser grid as Revit elements or their
 * ElementInfoCS wrappers, sends those elements to the Revit selection, and rebuilds the grid's
 * backing DataTable. Rows are tied to elements through one hidden column whose cell holds an
 * ElementInfoCS, or for the selection reader a bare Element. RefreshAllData is the main path: it
 * can recollect _allElements by category across _allDocuments, resets the parameter dictionaries,
 * adds the special columns, builds _dataTable and hands it to bidBrowser.Init. Parameter choices
 * persist as XML through ApplicationData, and SetGridMultiLanguage relabels column headers from
 * those saved choices and the grouping parameters.
 */
#region Using Directives

#region .NET Namespaces
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
#endregion

#region Revit Services
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
#endregion

#region Revit UF/Tallenex Services
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
#endregion

using WinForms = System.Windows.Forms;

using DataGridViewRow = System.Windows.Forms.DataGridViewRow;
using DataGridViewCell = System.Windows.Forms.DataGridViewCell;
using NordeMex.GlobalConstants;

#endregion

namespace FenveRex.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : WinForms.UserControl
    {
        /// <summary>
        /// Maps each selected cell to its owning row. Distinct keeps a row once even when several
        /// of its cells are selected, so three selected cells spread over two rows yield two rows.
        /// </summary>
        public List<DataGridViewRow> GetSelectedRows()
        {
            return (from WinForms.DataGridViewCell cell in bidBrowser.dataGridView.SelectedCells select cell.OwningRow).Distinct().ToList();
        }

        /// <summary>
        /// Get the selected rows of type ElementInfoCS
        /// </summary>
        /// <returns></returns>
        public HashSet<ElementInfoCS> GetSelectedElementInfoCSs()
        {
            // Uses the same cell-to-row reduction as GetSelectedRows, left as a lazy query because
            // it is enumerated only once below.
            var rows = (from WinForms.DataGridViewCell cell in bidBrowser.dataGridView.SelectedCells select cell.OwningRow).Distinct();

            // The HashSet drops repeated wrappers according to the equality that ElementInfoCS
            // defines.
            var listOfSelectedElements = new HashSet<ElementInfoCS>();
            foreach (var item in rows)
            {
                // The column check guards the name indexer, which throws when the column is
                // absent. A DBNull value marks a row that has no element object.
                if (bidBrowser.dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) &&
                                                             !(item.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is System.DBNull))
                {
                    // This is a hard cast, so a cell holding anything other than an ElementInfoCS,
                    // such as a bare Element, throws out of this method. GetSelectedElements
                    // accepts both kinds.
                    var elementInfo = (ElementInfoCS) item.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;
                    listOfSelectedElements.Add(elementInfo);
                }
            }
            return listOfSelectedElements;
        }

        /// <summary>
        /// Get the selected rows of type Element
        /// </summary>
        /// <returns></returns>
        public List<Element> GetSelectedElements()
        {
            var listOfSelectedElements = new List<Element>();

            // Rows are already distinct, but two rows that hold the same element add it twice,
            // because the result is a List.
            foreach (var item in GetSelectedRows())
            {
                if (bidBrowser.dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) &&
                                                             !(item.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is System.DBNull))
                {
                    // The hidden cell may hold either an ElementInfoCS or a bare Element. The
                    // wrapper is unwrapped, the bare element is used directly, and any other value
                    // is ignored.
                    if (item.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is ElementInfoCS)
                    {
                        var elementInfo = item.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as ElementInfoCS;
                        // Wrappers with no resolved Element are skipped rather than adding null.
                        if (elementInfo.Element != null)
                        {
                            listOfSelectedElements.Add(elementInfo.Element);
                        }
                    }
                    else
                    {
                        if (item.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is Element)
                        {
                            var element = item.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as Element;
                            if (element != null)
                            {
                                listOfSelectedElements.Add(element);
                            }
                        }
                    }
                }
                
            }
            return listOfSelectedElements;
        }

        /// <summary>
        /// Get the selected elements categories
        /// </summary>
        /// <returns></returns>
        public List<Category> GetSelectedElementsCategories()
        {
            // The result stays null when nothing is selected or when an exception is thrown. It
            // becomes an empty list when elements are selected but none has a valid category, so
            // callers must handle both cases.
            List<Category> categories = null;
            try
            {
                var listOfSelectedElements = GetSelectedElements();
                if (listOfSelectedElements != null && listOfSelectedElements.Count > 0)
                {
                    categories = new List<Category>();
                    // Categories are keyed by their integer id, so elements of one category share
                    // one entry. For example, two walls and a door give two entries.
                    var uniqueCateogry = new Dictionary<int, Category>();

                    foreach (var el in listOfSelectedElements)
                    {
                        // Elements with no category, or whose category id is InvalidElementId, add
                        // nothing.
                        if (el != null && el.Category != null && el.Category.Id != ElementId.InvalidElementId)
                        {
                            if (!uniqueCateogry.ContainsKey(el.Category.Id.IntegerValue))
                            {
                                uniqueCateogry.Add(el.Category.Id.IntegerValue, el.Category);
                            }
                        }
                    }
                    if (uniqueCateogry.Count > 0)
                    {
                        categories = uniqueCateogry.Values.ToList();
                    }
                }
            }
            catch
            {

            }

            return categories;
        }

        /// <summary>
        /// Get the rows data grind view control
        /// </summary>
        /// <returns></returns>
        public List<Element> GetGridViewElements()
        {
            var list = new List<Element>();
            // Walks every grid row, not just the selected ones. The LINQ cast lets foreach type
            // the untyped row collection.
            foreach (DataGridViewRow row in (from object o in bidBrowser.dataGridView.Rows select (DataGridViewRow)o))
            {
                // The per-row try skips one bad row instead of aborting the whole collection. A
                // bad row is one with a missing column, a null value or a cell that is not an
                // ElementInfoCS.
                try
                {
                    if (bidBrowser.dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) &&
                                                                 !(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is System.DBNull))
                    {
                        var elementInfo = (ElementInfoCS) row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;
                        if (elementInfo.Element != null)
                        {
                            list.Add(elementInfo.Element);
                        }
                    }
                }
                catch
                {
                }
            }
            return list;
        }

        /// <summary>
        /// Select the rows data grind view control in Revit 
        /// </summary>
        public virtual void SelectGridViewElementsInRevit()
        {
            try
            {
                // Uses the grid rows, so only the elements the grid currently holds are selected
                // in the active Revit document. Nothing is sent when the grid yields no elements.
                var elements = GetGridViewElements();
                if (elements != null && elements.Count > 0)
                {
                    SelectionUtils.SelectElements(uiApp.ActiveUIDocument, elements, true);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the Revit selection stays as it was.
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Select all elements that were collected in Revit
        /// </summary>
        public virtual void SelectAllElementsInRevit()
        {
            try
            {
                // Unlike SelectGridViewElementsInRevit, this selects from _allElements, the full
                // collected list, whatever rows the grid currently shows.
                var elements = GetAllElements();
                if (elements != null && elements.Count > 0)
                {
                    ElementInfoCS.SelectElements(uiApp.ActiveUIDocument, elements);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Returns the ElementInfoCS of every grid row with no per-row guard, so a hidden cell
        /// holding any other non-DBNull value throws out of the method.
        /// </summary>
        public HashSet<ElementInfoCS> GetCurrentGridViewRows()
        {
            var hs = new HashSet<ElementInfoCS>();
            foreach (DataGridViewRow row in (from object o in bidBrowser.dataGridView.Rows select (DataGridViewRow)o))
            {
                if (bidBrowser.dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) &&
                                                             !(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is System.DBNull))
                {
                    var elementInfo = (ElementInfoCS) row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;
                    hs.Add(elementInfo);
                }
            }
            return hs;
        }

        /// <summary>
        /// Adds the element-holder column, the HID parameter name and each additional special
        /// column to selectedParameters, each at most once. RefreshAllData calls it before building
        /// the table and passing selectedParameters to bidBrowser.Init.
        /// </summary>
        protected void AddSpecialColumns()
        {
            if (!selectedParameters.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                selectedParameters.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
            }
            if (!selectedParameters.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                selectedParameters.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);
            }

            // A null list and an empty list of extra columns are both skipped. Their ColumnName
            // values go after the two fixed entries.
            if (AdditionalSpecialColumns != null && AdditionalSpecialColumns.Count > 0)
            {
                foreach (var col in AdditionalSpecialColumns)
                {
                    if (!selectedParameters.Contains(col.ColumnName))
                    {
                        selectedParameters.Add(col.ColumnName);
                    }
                }
            }
        }

        /// <summary>
        /// Writes to _specifiedParametersFileName when it is set and otherwise to the shared
        /// default file, so an instance with its own file name keeps a separate saved parameter
        /// list.
        /// </summary>
        public void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            if (string.IsNullOrEmpty(_specifiedParametersFileName))
            {
                ApplicationData.SerializeXml(selectedParameters, GlobalConstantsBid.File_SelectedParameters);
            }
            else
            {
                ApplicationData.SerializeXml(selectedParameters, _specifiedParametersFileName);
            }
        }

        /// <summary>
        /// Reads from the same file that SaveSelectedParameters writes, chosen by the same
        /// empty-name rule. The deserialized object is cast straight to the list type.
        /// </summary>
        public List<ParameterInfo> LoadSelectedParameters()
        {
            if (string.IsNullOrEmpty(_specifiedParametersFileName))
            {
                return (List<ParameterInfo>) ApplicationData.DeserializeXml(typeof (List<ParameterInfo>),
                                                                            GlobalConstantsBid.File_SelectedParameters);
            }
            else
            {
                return (List<ParameterInfo>) ApplicationData.DeserializeXml(typeof (List<ParameterInfo>),
                                                                            _specifiedParametersFileName);
            }
        }

        /// <summary>
        /// A static overload for callers that have no instance. The file name is used as given,
        /// with no default fallback.
        /// </summary>
        public static void SaveSelectedParameters(List<ParameterInfo> selectedParameters, string fileName)
        {
            ApplicationData.SerializeXml(selectedParameters, fileName);
        }

        public void SetGridMultiLanguage()
        {
            DataGridView dataGridBid = bidBrowser.dataGridView;

            // The parameter list is loaded on first use and cached in _selectedParametersInfoList
            // for later calls.
            if (_selectedParametersInfoList == null)
            {
                _selectedParametersInfoList = LoadSelectedParameters();
            }
            if (_selectedParametersInfoList != null)
            {
                foreach (var pInfo in _selectedParametersInfoList)
                {
                    // A parameter with a localization code takes its header from the localized
                    // string. A parameter without one falls back to its raw name with a prefix
                    // stripped.
                    if (!string.IsNullOrEmpty(pInfo.mlCode))
                    {
                        if (dataGridBid.Columns.Contains(pInfo.Name))
                        {
                            dataGridBid.Columns[pInfo.Name].HeaderText = Tallenex.Mui.Localization.GetString(pInfo.mlCode);
                        }
                    }
                    else
                    {
                        // Substring throws when the trimmed name is shorter than the cut. The
                        // empty catch then leaves that header unchanged and moves on to the next
                        // parameter.
                        try
                        {
                            if (dataGridBid.Columns.Contains(pInfo.Name))
                            {
                                // The Prefix_CCSSpace test runs before the Prefix_CCS test, so a
                                // name matching both is cut by eight characters, not three. For
                                // example, a twelve-character trimmed name that matches the first
                                // test gets its last four characters as its header. Names matching
                                // neither prefix keep their current header.
                                if (pInfo.Name.Trim().StartsWith(GlobalConstantsBid.Prefix_CCSSpace))
                                {
                                    dataGridBid.Columns[pInfo.Name].HeaderText = pInfo.Name.Trim().Substring(8,
                                                                                                             pInfo.Name.
                                                                                                                 Trim().
                                                                                                                 Length -
                                                                                                             8);
                                }
                                else if (pInfo.Name.Trim().StartsWith(GlobalConstantsBid.Prefix_CCS))
                                {
                                    dataGridBid.Columns[pInfo.Name].HeaderText = pInfo.Name.Trim().Substring(3,
                                                                                                             pInfo.Name.
                                                                                                                 Trim().
                                                                                                                 Length -
                                                                                                             3);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // A null grouping dictionary skips this whole pass. An empty one is refilled from the
            // hidden grouping field list and stored back in the field, so later calls reuse it.
            if (groupingParameters != null)
            {
                if (groupingParameters.Count == 0)
                {

                    var excelxx = new ElementsToDataTable(false);
                    groupingParameters = excelxx.GetHidenGroupingFieldParameterInfoRefactor();
                }
                foreach (var o in groupingParameters)
                {
                    // Entries with a null ParameterInfo are skipped. The rest follow the same
                    // localize-or-strip-prefix rule as the selected parameters above.
                    if (o.Value != null)
                    {
                        if (!string.IsNullOrEmpty(o.Value.mlCode))
                        {
                            if (dataGridBid.Columns.Contains(o.Value.Name))
                            {
                                dataGridBid.Columns[o.Value.Name].HeaderText = Tallenex.Mui.Localization.GetString(o.Value.mlCode);
                            }
                        }
                        else
                        {
                            try
                            {
                                if (dataGridBid.Columns.Contains(o.Value.Name))
                                {
                                    if (o.Value.Name.Trim().StartsWith(GlobalConstantsBid.Prefix_CCSSpace))
                                    {
                                        dataGridBid.Columns[o.Value.Name].HeaderText = o.Value.Name.Trim().Substring(8,
                                                                                                                     o.
                                                                                                                         Value
                                                                                                                         .
                                                                                                                         Name.
                                                                                                                         Trim().
                                                                                                                         Length -
                                                                                                                     8);
                                    }
                                    else if (o.Value.Name.Trim().StartsWith(GlobalConstantsBid.Prefix_CCS))
                                    {
                                        dataGridBid.Columns[o.Value.Name].HeaderText = o.Value.Name.Trim().Substring(3,
                                                                                                                     o.
                                                                                                                         Value
                                                                                                                         .
                                                                                                                         Name.
                                                                                                                         Trim().
                                                                                                                         Length -
                                                                                                                     3);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the field's reference, not a copy. Each RefreshAllData build replaces it and can
        /// set it to null.
        /// </summary>
        public DataTable GetDataTable()
        {
            return _dataTable;
        }

        /// <summary>
        /// Get the row of elementInfo
        /// </summary>
        /// <param name="elementInfo"></param>
        /// <returns></returns>
        public DataGridViewRow GetRow(ElementInfoCS elementInfo)
        {
            // Scans all rows in order and compares FullId, returning the first match or null. Rows
            // whose hidden cell is not an ElementInfoCS are skipped by the as-cast.
            foreach (DataGridViewRow row in (from object o in bidBrowser.dataGridView.Rows select (DataGridViewRow)o))
            {
                var info = row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as ElementInfoCS;
                if (info != null && info.FullId == elementInfo.FullId)                    
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the row of element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public DataGridViewRow GetRow(Element element)
        {
            // Matches the element's UniqueId against the wrapped Element. Unlike the ElementInfoCS
            // overload, this reads info.Element, so every wrapper it reaches must have its Element
            // set.
            foreach (DataGridViewRow row in (from object o in bidBrowser.dataGridView.Rows select (DataGridViewRow)o))
            {
                var info = row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as ElementInfoCS;
                if (info != null && element.UniqueId == info.Element.UniqueId)
                {
                    return row;
                }
            }
            return null;
        }

        public void SetSelectedElements()
        {
            // The set is rebuilt from scratch on each call, so it mirrors the grid's current rows
            // instead of building up over calls.
            selectedElements = new HashSet<ElementInfoCS>();
            foreach (DataGridViewRow row in (from object o in bidBrowser.dataGridView.Rows select (DataGridViewRow)o))
            {
                try
                {
                    // The as-cast gives null for a value that is not an ElementInfoCS, and the
                    // HashSet stores that null at most once. The catch handles the name indexer
                    // throwing when the column is missing.
                    var eInfo = row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as ElementInfoCS;
                    selectedElements.Add(eInfo);
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" aaaaa ", ex);
                }
            }
        }

        /// <summary>
        /// Returns the dictionary filled by the last table build. RefreshAllData assigns a new
        /// dictionary instead of clearing this one, so references taken earlier keep the old
        /// contents.
        /// </summary>
        public Dictionary<string, ParameterInfo> GetAllParameters()
        {
            return allParameters;
        }

        /// <summary>
        /// Returns the live list. ExtractNewElementsForUpdate clears and refills this same
        /// instance, so callers holding it see those changes.
        /// </summary>
        public List<ElementInfoCS> GetAllElements()
        {
            return _allElements;
        }

        public Dictionary<int, Category> GetAllElementsCategories()
        {
            try
            {
                // Keyed by integer category id, so each category appears once.
                var categories = new Dictionary<int, Category>();
                var elements = GetAllElements();
                foreach (var e in elements)
                {
                    // A null element, wrapper or category throws here, and the empty catch skips
                    // that entry.
                    try
                    {
                        if (!categories.ContainsKey(e.Element.Category.Id.IntegerValue))
                        {
                            categories.Add(e.Element.Category.Id.IntegerValue, e.Element.Category);
                        }
                    }
                    catch
                    {
                    }
                }
                return categories;
            }
            catch
            {

            }
            // Reached through the outer catch, for example when _allElements is null. The method
            // then returns null instead of an empty dictionary.
            return null;
        }

        /// <summary>
        /// The callback has an event-handler shape. Its sender argument carries the row count and
        /// must be a boxed int; any other type throws on the unboxing cast, and the catch leaves
        /// the label unchanged.
        /// </summary>
        public void SetRowsCountCallBack(object rowCount, EventArgs e)
        {
            try
            {
                labelNumberOfRowsValue.Text = ((int) rowCount).ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Collect all element ID for element and  combine them to DataTable
        /// </summary>
        public virtual bool RefreshAllData(bool extractNewElements = false)
        {
            // Recollection runs first so that the table below is built from the refreshed element
            // list.
            if (extractNewElements)
            {
                ExtractNewElementsForUpdate();
            }
            // Each parameter dictionary gets a fresh instance, and the builders fill them through
            // ref, so values from an earlier refresh do not carry over. commonParameters starts as
            // an empty copy because allParameters is empty at this point.
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            var excelx = new ElementsToDataTable(false);

            AddSpecialColumns();

            // CategoryNames is not cleared here, so names from earlier refreshes remain and can
            // push the count above one.
            for (var i = 0; i < _allElements.Count; i++)
            {
                if (!CategoryNames.Contains(_allElements[i].Category))
                {
                    CategoryNames.Add(_allElements[i].Category);
                }
            }
            // One category sets a caption suffix made of the separator plus the name, and turns
            // off multiple-category mode. Several categories clear the suffix. With no categories,
            // CategoryName and _isMultipleCategories keep their previous values.
            if (CategoryNames.Count == 1)
            {
                CategoryName = GlobalConstantsBid.FormCaptionSeparator + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if(CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            // The flag chooses which ElementsToDataTable builder makes the table, and only the
            // second builder receives _selectedParametersInfoList. Both fill allParameters,
            // commonParameters and groupingParameters through ref.
            if (!useCreateTableBySelectedParameters)
            {
                _dataTable = excelx.BuildTable(_allElements, hiddenColumns, ref allParameters, ref commonParameters,
                                               _allDocuments, false, true, ref groupingParameters);
            }
            else
            {
                _dataTable = excelx.BuildTableBySelectedParametersWithAllParametersExtraction(_allElements,
                                                                                              _selectedParametersInfoList,
                                                                                              hiddenColumns, new HashSet<string>(),
                                                                                              ref allParameters,
                                                                                              ref commonParameters,
                                                                                              _allDocuments, false,
                                                                                              true, ref groupingParameters);
            }

            // A null table stops here with false, before the grid is initialised or the element
            // manager is created.
            if (_dataTable == null)
            {
                return false;
            }

            if (AdditionalSpecialColumns != null)
            {
                AddAdditionalSpectialColumnsForTable();
            }

            // AddUniqueIDandRemoveDublicatedRows runs only when a tree view controller exists, and
            // it can replace _dataTable through ref.
            if (bidBrowser != null && bidBrowser.treeViewController != null)
            {
                AddUniqueIDandRemoveDublicatedRows(ref _dataTable);
            }

            // The grid receives the table, selectedParameters including the special columns added
            // above, the controller cast to BidBrowserControler, and the element and document
            // lists.
            bidBrowser.Init(uiApp, _dataTable, selectedParameters, (BidBrowserControler)controler, _allElements,_allDocuments);

            bidBrowser.AfterConfigure += bidBrowser.FillMoreElementInfoIfNeeded;

            // The element manager is created once per control and kept across refreshes. Its
            // selection function is generated only when it is created.
            if (_bem == null)
            {
                _bem = new BidBrowserElementManagerModify2(bidBrowser, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid,
                                                    uiApp,
                                                    pnDynamicSection);
                _bem.GenerateElementSelectionFunction();
            }

            return true;
        }

        /// <summary>
        /// Rebuilds _allElements from the categories of the elements it currently holds. When those
        /// give no categories, it falls back to _selectedCategories.
        /// </summary>
        void ExtractNewElementsForUpdate()
        {
            try
            {
                if (selectedCategories == null)
                {
                    selectedCategories = new Dictionary<string, Category>();
                }

                foreach (var elementInfo in _allElements)
                {
                    try
                    {
                        // Category names are the keys, so two categories with the same name count
                        // as one.
                        if (elementInfo != null && elementInfo.Element != null && elementInfo.Element.Category != null &&
                            elementInfo.Element.Category.Id != null && !selectedCategories.ContainsKey(elementInfo.Element.Category.Name))
                        {
                            selectedCategories.Add(elementInfo.Element.Category.Name, elementInfo.Element.Category);
                        }
                    }
                    catch
                    {
                    }
                }

                // When the current elements give no categories, the stored _selectedCategories
                // list seeds the set instead.
                if (selectedCategories == null || (selectedCategories != null && selectedCategories.Count == 0))
                {
                    if (_selectedCategories != null && _selectedCategories.Count > 0)
                    {
                        if (selectedCategories == null)
                        {
                            selectedCategories = new Dictionary<string, Category>();
                        }

                        try
                        {
                            foreach (Category category in _selectedCategories)
                            {
                                if (!selectedCategories.ContainsKey(category.Name))
                                {
                                    selectedCategories.Add(category.Name, category);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // With no categories at all, _allElements is left untouched.
                if (selectedCategories != null && selectedCategories.Count > 0)
                {
                    // The list is cleared before recollecting. An exception after this point is
                    // swallowed by the outer catch and leaves the list partly rebuilt.
                    _allElements.Clear();
                    foreach (var kvp in selectedCategories)
                    {
                        if (kvp.Value != null && kvp.Value.Id != null)
                        {
                            foreach (var document in _allDocuments)
                            {
                                // Each category is collected from every document in _allDocuments.
                                // WhereElementIsNotElementType keeps instances and drops element
                                // types.
                                FilteredElementCollector collector = new FilteredElementCollector(document);
                                foreach (Element element in
                                    collector.OfCategoryId(kvp.Value.Id).WhereElementIsNotElementType())
                                {
                                    // A null FilterElementFunction accepts every element.
                                    // Otherwise only elements for which it returns true are
                                    // wrapped, and the optional callback can then add more data to
                                    // each wrapper.
                                    if (FilterElementFunction == null || FilterElementFunction(element))
                                    {var elementInfo = new ElementInfoCS(element, true);

                                    if (CollectAdditionalInfoForElement != null)
                                    {
                                        CollectAdditionalInfoForElement(elementInfo);
                                    }

                                    // Elements from a document whose PathName differs from the
                                    // active document's PathName are marked read-only.
                                    if (uiApp.ActiveUIDocument.Document.PathName != document.PathName)
                                    {
                                        elementInfo.ReadOnly = true;
                                    }

                                    _allElements.Add(elementInfo);
                                }
                                }
                            }
                        }
                    }
                    // The working set is cleared after use, so the next call derives its
                    // categories again from the new _allElements.
                    selectedCategories.Clear();
                }
            }
            catch
            {
            }
        }
    }
}
