/*
 * Collects the Revit elements, categories and parameters behind a bid data grid, and builds and
 * refreshes the grid's DataTable. ExtractDataFromModel runs in a fixed order: it takes the current
 * UI selection, drops it if it conflicts with PredefinedCategories, settles the categories
 * (predefined, already known, or picked in a prompt), then gathers the remaining elements of those
 * categories from every document into AllElements. BuildTable then hands AllElements, the
 * parameter lists and HiddenColumns to TableBuilder by reference. The Refill, Check and Remove
 * methods pass _dt by reference, so they change DT in place. Most steps swallow exceptions and
 * leave partial results.
 */
using FenveRex.Extentions.BID;
using FenveRex.Extentions.BIDGUI.BidDataTableBuilder;
using FenveRex.Extentions.Migrate2013.Schedules;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.Comparers;
using NordeMex.Global;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FenveRex.Extentions.BIDGUI.UserControls
{
    public class BidDataHolder
    {
        #region definition
        #region properties
        /// <summary>
        /// The table produced by BuildTable. The Refill, Check and Remove methods pass its backing
        /// field by reference to TableBuilder, so they may update or replace it.
        /// </summary>
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }
        private DataTable _dt;



        /// <summary>
        /// Passed by reference to TableBuilder in BuildTable and cleared in place by
        /// ClearOutParametersCollections.
        /// </summary>
        public List<string> HiddenColumns
        {
            get { return _hiddenColumns; }
            set { _hiddenColumns = value; }
        }
        private List<string> _hiddenColumns = new List<string>();

        public List<string> AdditionalVisibleColumns
        {
            get { return _additionalVisibleColumns; }
            set { _additionalVisibleColumns = value; }
        }
        private List<string> _additionalVisibleColumns = new List<string>();

        public List<string> ReadOnlyColumnsColumns
        {
            get { return _readOnlyColumnsColumns; }
            set { _readOnlyColumnsColumns = value; }
        }
        private List<string> _readOnlyColumnsColumns = new List<string>();

        public List<DataColumn> AdditionalSpecialColumns { get; set; }

        /// <summary>
        /// Integer category ids. Null or empty means no restriction, and each id is cast to
        /// BuiltInCategory when a single one is resolved. A set holds each id at most once.
        /// </summary>
        public HashSet<int> PredefinedCategories { get; set; }
        public bool PredefinedCategoriesAreSet()
        {
            if (PredefinedCategories == null ||
                (PredefinedCategories != null && PredefinedCategories.Count == 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only for exactly one id. In that case
        /// ExtractElementsFromModelByCategoriesOrPromtToChoseCategory resolves the category
        /// directly instead of showing the category prompt.
        /// </summary>
        public bool PredefinedCategoryIsSetToOne()
        {
            if (PredefinedCategories == null ||
                (PredefinedCategories != null && PredefinedCategories.Count != 1))
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Passed to the category prompt to allow picking more than one category.
        /// </summary>
        public bool CategoryMultiSelect = true;

        /// <summary>
        /// The getter turns a null backing field into a new empty list, so readers never get null
        /// even after null is assigned.
        /// </summary>
        public List<Category> Categories
        {
            get
            {
                #region some time
                if (_categories == null)
                {
                    _categories = new List<Category>();
                }
                return _categories;
                #endregion
            }
            set { _categories = value; }
        }
        public List<Category> _categories = new List<Category>();

        /// <summary>
        /// Builds a new list of category id integers on every read. It returns an empty list when
        /// there are no categories or any category read throws. Check reads this once per element.
        /// </summary>
        public List<int> CategoriesId
        {
            get
            {
                #region some time
                try
                {
                    if (_categories != null && _categories.Count > 0)
                    {
                        var categoriesId = new List<int>();
                        _categories.ForEach(x => categoriesId.Add(x.Id.IntegerValue));
                        return categoriesId;
                    }
                }
                catch
                { }
                return new List<int>();
                #endregion
            }
        }
        public bool CategoriesAreSet()
        {
            if (Categories == null ||
                (Categories != null && Categories.Count == 0))
            {
                return false;
            }
            return true;
        }

        public DocumentContainer DocumentHolder { get; set; }

        public Dictionary<string,List<string>> FormDefaultGrouping { get; set; }



        public List<ParameterInfo> FormDefaultParameters
        {
            get { return _formDefaultParameters; }
            set { _formDefaultParameters = value; }
        }
        private List<ParameterInfo> _formDefaultParameters;


        /// <summary>
        /// Passed to every element conversion, both for the selection and for the per-category
        /// collection.
        /// </summary>
        public Func<Element, bool> FilterElementFunction { get; set; }
        public Func<ElementSet, ElementSet> FilterElementsForDelete { get; set; }

        /// <summary>
        /// Accumulates the selected elements first, then the model elements from category
        /// extraction. A null backing field is replaced by an empty list on read.
        /// </summary>
        public List<ElementInfoCS> AllElements
        {
            get
            {
                if (_allElements == null)
                {
                    _allElements = new List<ElementInfoCS>();
                }
                return _allElements;
            }
            set { _allElements = value; }
        }
        private List<ElementInfoCS> _allElements = new List<ElementInfoCS>();


        /// <summary>
        /// Returns null, not an empty list, when no elements are held. Entries without an Element
        /// are dropped.
        /// </summary>
        public List<Element> AllElementsAsElements
        {
            get
            {
                if (_allElements != null && _allElements.Count > 0)
                {
                    return _allElements.Where(eI => eI.Element != null).Select(eI => eI.Element).ToList();

                }
                return null;
            }
        }
        /// <summary>
        /// Elements from the UI selection. Their ids are excluded from the category collection in
        /// the current document, because they are already in AllElements.
        /// </summary>
        public List<ElementInfoCS> SelectedElements
        {
            get { return _selectedElements; }
            set { _selectedElements = value; }
        }
        private List<ElementInfoCS> _selectedElements = new List<ElementInfoCS>();


        public List<ParameterInfo> BidDataPredefinedParameters
        {
            get { return _bidDataPredefinedParameters; }
            set { _bidDataPredefinedParameters = value; }
        }
        private List<ParameterInfo> _bidDataPredefinedParameters;


        /// <summary>
        /// The backing field is passed by reference into TableBuilder, so BuildTable may replace
        /// this list as well as fill it.
        /// </summary>
        public List<ParameterInfo> AllParameters
        {
            get { return _allParameters; }
            set { _allParameters = value; }
        }
        private List<ParameterInfo> _allParameters = new List<ParameterInfo>();

        public List<ParameterInfo> CommonParameters
        {
            get
            {
                if (_commonParameters == null)
                {
                    _commonParameters = new List<ParameterInfo>();
                }
                return _commonParameters;
            }
            set { _commonParameters = value; }
        }
        private List<ParameterInfo> _commonParameters = new List<ParameterInfo>();

        public List<ParameterInfo> SelectedParameters
        {
            get
            {
                if (_selectedParameters == null)
                {
                    _selectedParameters = new List<ParameterInfo>();
                }
                return _selectedParameters;
            }
            set { _selectedParameters = value; }
        }
        private List<ParameterInfo> _selectedParameters = new List<ParameterInfo>();

        /// <summary>
        /// Invoked by the element conversion for each converted element, on every extraction path.
        /// </summary>
        public Action<ElementInfoCS> CollectAdditionalInfoForElement;

        /// <summary>
        /// Called after a table is built, and only when the build produced a non-null table.
        /// </summary>
        public Action<DataTable, Document> AddAdditionalDataForTable;

        /// <summary>
        /// Applied to the selected, all and common parameter lists after each build, even when no
        /// table was produced.
        /// </summary>
        public Action<List<ParameterInfo>> CollectedParametersFiltering;

        public object AdditionalData { get; set; }

        #endregion
        #region fields
        /// <summary>
        /// When false, BuildTable() leaves _dt unchanged, BuildTable(elements) returns null, and
        /// AddMissingValues does nothing.
        /// </summary>
        public bool BuildTableUsingSelectedParameters = true;
        public bool AddBidGoupingParameters = true;
        #endregion
        #region extra
        public SchedulableFieldColorController ScheduleColorController;
        #endregion
        #endregion
        #region public
        /// <summary>
        /// Category names sorted with the default string comparer.
        /// </summary>
        public List<string> GetBidDataCategoryNames()
        {
            return Categories.Select(x => x.Name).OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Returns UserCanceledCategorySelection only when no category could be settled. It returns
        /// TaskIsCanceled when categories exist but no element was collected.
        /// </summary>
        public ElementsExtractResult ExtractDataFromModel()
        {
            // Runs first so that Categories and SelectedElements come from the selection before
            // they are checked against the predefined set.
            ExtractElementsFromSelectionAndGetInitialCategories();
            if (CategoriesAreSet() &&
              PredefinedCategoriesAreSet())
            {
                CheckSetCategoriesWithPredefinedCategories();
            }
            if (!ExtractElementsFromModelByCategoriesOrPromtToChoseCategory())
            {
                return ElementsExtractResult.UserCanceledCategorySelection;
            }
            if (AllElements == null ||
                (AllElements != null && AllElements.Count == 0))
            {
                return ElementsExtractResult.TaskIsCanceled;
            }
            return ElementsExtractResult.ExtractSucceded;
        }

        /// <summary>
        /// If any current category is missing from PredefinedCategories, this clears all categories
        /// and collected elements, so the next step falls back to the predefined category or the
        /// prompt. Example: predefined {A}, selection categories A and B; B fails, so everything is
        /// cleared.
        /// </summary>
        private void CheckSetCategoriesWithPredefinedCategories()
        {
            if (PredefinedCategories == null ||
                (PredefinedCategories != null && PredefinedCategories.Count == 0))
            {
                return;
            }
            // The loop enumerates the list captured at its start. Clearing assigns new lists
            // rather than modifying that one, so the enumeration continues without error.
            foreach (var category in Categories)
            {
                var proceed = false;
                foreach (var catId in PredefinedCategories)
                {
                    if (catId == category.Id.IntegerValue)
                    {
                        proceed = true;
                        break;
                    }
                }
                if (!proceed)
                {
                    ClearOutCategoriesAndElementCollections();
                }
            }
        }

        /// <summary>
        /// Assigns fresh lists instead of clearing. Lists already handed out to callers keep their
        /// contents.
        /// </summary>
        public void ClearOutCategoriesAndElementCollections()
        {
            Categories = new List<Category>();
            SelectedElements = new List<ElementInfoCS>();
            AllElements = new List<ElementInfoCS>();
        }

        /// <summary>
        /// Clears the existing lists in place, so every holder of these list references sees them
        /// emptied.
        /// </summary>
        public void ClearOutParametersCollections()
        {
            SelectedParameters.Clear();
            AllParameters.Clear();
            HiddenColumns.Clear();
            CommonParameters.Clear();
        }

        #region element extraction region

        /// <summary>
        /// When predefined categories are set, only selected elements of those categories are
        /// returned.
        /// </summary>
        public void ExtractElementsFromSelectionAndGetInitialCategories()
        {
            #region some time
            List<Element> elementsFromSelection = null;
            if (!PredefinedCategoriesAreSet())
            {
                elementsFromSelection = SelectionUtils.GetElementsFromSelection(DocumentHolder.ActiveUiDocument);
            }
            else
            {
                elementsFromSelection = SelectionUtils.GetElementsFromSelection(DocumentHolder.ActiveUiDocument, PredefinedCategories.ToList());
            }
            if (elementsFromSelection != null && elementsFromSelection.Count > 0)
            {
                SelectedElements = ElementInfoCS.ConvertElementsToElementInfoCSList(DocumentHolder.CurrentProjectDocument, elementsFromSelection, true, FilterElementFunction, CollectAdditionalInfoForElement);
                if (SelectedElements != null && SelectedElements.Count > 0)
                {
                    // The selection is appended to AllElements, so the model collection later only
                    // needs the remaining elements.
                    AllElements.AddRange(SelectedElements);
                    // Categories come from the selection. Elements without a category or with an
                    // invalid category id are skipped, and duplicates are removed with
                    // CategoryComparision.
                    Categories = SelectedElements.Where(
                        elementInfoCS => elementInfoCS.Element != null &&
                        elementInfoCS.Element.Category != null &&
                        elementInfoCS.Element.Category.Id != ElementId.InvalidElementId)
                        .Select(elementInfoCS => elementInfoCS.Element.Category).Distinct(new CategoryComparision()).ToList();
                }
                elementsFromSelection.Clear();
                elementsFromSelection = null;
            }
            #endregion
        }

        /// <summary>
        /// Uses the same conversion settings as the extraction paths, so added elements carry the
        /// same filtering and extra info.
        /// </summary>
        public List<ElementInfoCS> ConvertElementsToElementInfo(List<Element> elements)
        {
            return ElementInfoCS.ConvertElementsToElementInfoCSList(DocumentHolder.CurrentProjectDocument, elements, true, FilterElementFunction, CollectAdditionalInfoForElement);
        }

        /// <summary>
        /// Returns true whenever Categories ends up non-empty, even if the prompt reported no
        /// selection. Categories already present, whether from the selection or from an earlier
        /// call, skip the prompt entirely.
        /// </summary>
        public bool ExtractElementsFromModelByCategoriesOrPromtToChoseCategory()
        {
            var selectionMade =
               false;
            if (!CategoriesAreSet())
            {
                if (PredefinedCategoryIsSetToOne())
                {
                    // The set holds exactly one id here, so FirstOrDefault returns that id.
                    Categories = new List<Category>() { CategoryUtils.GetCategory(DocumentHolder.CurrentProjectDocument, (BuiltInCategory)PredefinedCategories.FirstOrDefault()) };
                    selectionMade = true;
                }
                else
                {
                    ModifyElementsCategories c = new ModifyElementsCategories(DocumentHolder.CurrentProjectDocument);
                    c.categoryIds = PredefinedCategories;
                    c.multiSelect = CategoryMultiSelect;
                    selectionMade = c.PromptSelectCategoryWithCategoryGroupingTabs();
                    // Assigned even when the prompt returns false. A null result becomes an empty
                    // list through the Categories getter.
                    Categories = c.selectedCategories;
                }
            }
            if (Categories != null && Categories.Count > 0)
            {
                List<ElementId> excludingElementsId = null;
                if (SelectedElements != null && SelectedElements.Count > 0)
                {
                    // Element ids from the current selection. They keep category collection from
                    // adding the same elements to AllElements a second time.
                    excludingElementsId = SelectedElements.Select(x => x.Element.Id).ToList();
                }
                List<ElementInfoCS> modelElements = ExtractElemenentByCategories(Categories, excludingElementsId);
                if (modelElements != null && modelElements.Count > 0)
                {
                    AllElements.AddRange(modelElements);
                }
                // This overrides the prompt's result: having categories counts as success.
                selectionMade = true;
                // The collector always returns a list, possibly empty, so clearing it here cannot
                // hit null.
                modelElements.Clear();
                modelElements = null;
            }
            return selectionMade;
        }

        /// <summary>
        /// Walks every document in DocumentHolder.AllDocuments for every category. Exclusions apply
        /// only to the current document, since selected ids belong to it. Any exception stops the
        /// walk but keeps the elements gathered so far.
        /// </summary>
        public List<ElementInfoCS> ExtractElemenentByCategories(List<Category> categories, List<ElementId> excludingElementsId = null)
        {
            #region some time
            List<ElementInfoCS> eIList = new List<ElementInfoCS>();
            if (categories != null && categories.Count > 0)
            {
                try
                {
                    foreach (Document doc in DocumentHolder.AllDocuments)
                    {
                        foreach (Category cat in categories)
                        {
                            List<Element> elements = null;
                            if (excludingElementsId != null && excludingElementsId.Count > 0 && DocumentHolder.DocumentIsCurrentDocument(doc))
                            {
                                elements = CollectorUtils.GetElementsOfCategory(doc, cat, excludingElementsId);
                            }
                            else
                            {
                                elements = CollectorUtils.GetElementsOfCategory(doc, cat, null);
                            }
                            if (elements != null && elements.Count > 0)
                            {
                                // Conversion is always given the current project document, even
                                // for elements collected from other documents.
                                var eis = ElementInfoCS.ConvertElementsToElementInfoCSList(DocumentHolder.CurrentProjectDocument, elements, true, FilterElementFunction, CollectAdditionalInfoForElement);
                                if (eis != null && eis.Count > 0)
                                {
                                    eIList.AddRange(eis);
                                }
                            }
                        }
                    }
                }
                catch
                { }
            }
            return eIList;
            #endregion
        }

        #endregion

        #region build table region

        /// <summary>
        /// Replaces _dt with the new table, which may be null if the build threw.
        /// </summary>
        public void BuildTable(bool showProgress = false)
        {
            #region some time
            if (BuildTableUsingSelectedParameters)
            {
                _dt = BuildTable(AllElements, showProgress);
            }
            #endregion
        }

        /// <summary>
        /// Builds a table for the given elements. The holder's parameter lists and hidden columns
        /// are passed by reference, so TableBuilder can fill or replace them. On an exception it
        /// returns whatever table was assigned before the failure, possibly null.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, bool showProgress = false)
        {
            #region some time
            DataTable dataTable = null;
            try
            {
                TableBuilder tableBuilder = new TableBuilder(showProgress);
                tableBuilder.AddBidGoupingParameters = AddBidGoupingParameters;
                if (BuildTableUsingSelectedParameters)
                {
                    // Passes the backing fields rather than the properties because ref arguments
                    // need fields. Any replacement made by TableBuilder is then visible through
                    // AllParameters, CommonParameters and HiddenColumns.
                    dataTable = tableBuilder.BuildTableBySelectedParametersWithAllParametersExtraction(elements, SelectedParameters, ref _allParameters, ref _commonParameters, DocumentHolder, ref _hiddenColumns);
                }
                if (CollectedParametersFiltering != null)
                {
                    CollectedParametersFiltering(SelectedParameters);
                    CollectedParametersFiltering(_allParameters);
                    CollectedParametersFiltering(_commonParameters);
                }
                if (AddAdditionalDataForTable != null &&
                  dataTable != null)
                {
                    AddAdditionalDataForTable(dataTable, DocumentHolder.CurrentProjectDocument);
                }
                return dataTable;
            }
            catch
            {
            }
            return dataTable;
            #endregion
        }

        /// <summary>
        /// Lets TableBuilder complete _dt for the selected parameters. It runs only in
        /// selected-parameter mode.
        /// </summary>
        public void AddMissingValues()
        {
            if (BuildTableUsingSelectedParameters)
            {
                TableBuilder.AddMissingValues(SelectedParameters, ref _dt);
            }
        }

        /// <summary>
        /// Picks elements whose category id integer equals catId. An element whose reads throw is
        /// skipped, and a failure of the whole loop yields an empty list.
        /// </summary>
        public List<Element> GetAllElementsAsElementsForCategory(int catId)
        {
            #region some time
            List<Element> categoryElements = new List<Element>();
            try
            {
                foreach (ElementInfoCS eI in _allElements)
                {
                    if (eI != null && eI.Element != null)
                    {
                        try
                        {
                            ElementId li = eI.Element.Id;
                            if (eI.Element.Category != null && eI.Element.Category.Id.IntegerValue == catId)
                            {
                                categoryElements.Add(eI.Element);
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
                categoryElements = new List<Element>();
            }
            return categoryElements;
            #endregion
        }
        internal List<Element> GetAllCurtainWallsElements()
        {
            #region some time
            List<Element> proElements = new List<Element>();
            try
            {
                foreach (ElementInfoCS eI in _allElements)
                {
                    if (eI != null)
                    {
                        Element element = eI.Element;
                    }
                }
            }
            catch
            {
                proElements = new List<Element>();
            }
            return proElements;
            #endregion
        }
        #endregion

        /// <summary>
        /// Adds only when no selected parameter has the same Name. Returns true only when the
        /// parameter was added.
        /// </summary>
        public bool AddToSelectedParameters(ParameterInfo pI)
        {
            #region some time
            if (pI != null && SelectedParameters != null)
            {
                if (!SelectedParameters.Any(x => x.Name == pI.Name))
                {
                    SelectedParameters.Add(pI);
                    return true;
                }
            }
            return false;
            #endregion
        }

        /// <summary>
        /// Returns the AllParameters entry with this name if one exists. Otherwise it builds one
        /// from the first element that has the parameter as an instance or type parameter; the
        /// second argument is true for a type parameter. Returns null for an empty element list or
        /// when no element has the parameter.
        /// </summary>
        public ParameterInfo AddToAllParametersIfNeeded(String parameterName, List<Element> elements)
        {
            if (!AllParameters.Any(x => x.Name == parameterName))
            {
                if (elements.Count == 0)
                {
                    return null;
                }
                foreach (Element element in elements)
                {
                    bool isInstance = false;
                    Parameter p = ParameterUtils.GetParameter_InstanceOrType(element, parameterName, ref isInstance);
                    if (p != null)
                    {
                        ParameterInfo paramInfo = new ParameterInfo(p, !isInstance);
                        AllParameters.Add(paramInfo);
                        return paramInfo;
                    }
                }
            }
            else
            {
                return AllParameters.Where(x => x.Name == parameterName).FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Only a new name is added, and only then are schedulable fields extracted again for the
        /// current categories.
        /// </summary>
        public void AddToAllParametersIfNeeded(ParameterInfo pi)
        {
            if (!AllParameters.Any(x => x.Name == pi.Name))
            {
                AllParameters.Add(pi);
                ExtractSchedulableFields();
            }
        }

        /// <summary>
        /// Refreshes the named parameter values of the given elements in _dt. Empty element lists
        /// are ignored and exceptions are swallowed.
        /// </summary>
        public void RefillValues(List<Element> proceedElements, List<string> proceedParameterNames)
        {
            #region some time
            try
            {
                if (proceedElements != null && proceedElements.Count > 0 &&
                    proceedParameterNames != null && proceedElements.Count > 0)
                {
                    TableBuilder.RefillValues(proceedElements, proceedParameterNames, ref _dt);
                }
            }
            catch
            {
            }
            #endregion
        }

        /// <summary>
        /// Refreshes the named parameters for every row of _dt. Exceptions are swallowed.
        /// </summary>
        public void RefillAllElementsValues(List<string> proceedParameterNames)
        {
            #region some time
            try
            {
                TableBuilder.RefillAllElementsValues(proceedParameterNames, ref _dt);
            }
            catch
            {

            }
            #endregion
        }

        /// <summary>
        /// Refreshes the element info columns of _dt for the given elements. Exceptions are
        /// swallowed.
        /// </summary>
        public void RefillElementInfosValues(List<Element> proceedElements)
        {
            #region some time
            try
            {
                TableBuilder.RefillElementInfoCSValues(proceedElements, ref _dt);
            }
            catch
            {

            }
            #endregion
        }

        /// <summary>
        /// With dt null it works on _dt by reference. Otherwise a local copy of the caller's
        /// reference is passed, so a table replaced by TableBuilder is not returned to the caller.
        /// </summary>
        public void RefillElementInfosAndSelectedParametersValues(List<Element> proceedElements, DataTable dt = null)
        {
            #region some time
            try
            {
                if (dt == null)
                {
                    TableBuilder.RefillElementInfosAndSelectedParametersValues(proceedElements, ref _dt);
                }
                else
                {
                    TableBuilder.RefillElementInfosAndSelectedParametersValues(proceedElements, ref dt);
                }
            }
            catch
            {

            }
            #endregion
        }

        /// <summary>
        /// Refreshes element info and selected parameter values for the whole of _dt.
        /// </summary>
        public void RefillAllElementInfosAndSelectedParametersValues()
        {
            #region some time
            try
            {
                TableBuilder.RefillAllElementInfosAndSelectedParametersValues(ref _dt);
            }
            catch
            {

            }
            #endregion
        }

        /// <summary>
        /// Same target choice as RefillElementInfosAndSelectedParametersValues: _dt by reference
        /// when dt is null, otherwise the caller's table through a local reference.
        /// </summary>
        internal void CheckTableForRemovedItems(DataTable dt = null)
        {
            #region some time
            try
            {
                if (dt == null)
                {
                    TableBuilder.CheckTableForRemovedItems(ref _dt);
                }
                else
                {
                    TableBuilder.CheckTableForRemovedItems(ref dt);
                }
            }
            catch
            {

            }
            #endregion
        }
        /// <summary>
        /// Removes the rows for the given element id integers from _dt. Exceptions are swallowed.
        /// </summary>
        internal void RemoveItemsFromDataTable(List<int> elementIdsForRemove)
        {
            #region some time
            try
            {
                TableBuilder.RemoveItemsFromDataTable(ref _dt, elementIdsForRemove);
            }
            catch
            {

            }
            #endregion
        }

        /// <summary>
        /// Does nothing unless a color controller is attached and Categories is non-null.
        /// Categories is never null through its getter, so in practice this depends on the
        /// controller alone.
        /// </summary>
        public void ExtractSchedulableFields()
        {
            #region some time
            if (ScheduleColorController != null && Categories != null)
            {
                ScheduleColorController.ExtractSchedulableFields(DocumentHolder.CurrentProjectDocument, Categories);
            }
            #endregion
        }

        /// <summary>
        /// Accepts only non-type elements that have a valid category among the held Categories. Any
        /// exception is logged and the element is rejected.
        /// </summary>
        public bool Check(Element element)
        {
            #region some time
            try
            {
                if (element == null)
                {
                    return false;
                }
                if (element is ElementType)
                {
                    return false;
                }
                if (element.Category == null)
                {
                    return false;
                }
                if (element.Category.Id == ElementId.InvalidElementId)
                {
                    return false;
                }
                if (!CategoriesId.Contains(element.Category.Id.IntegerValue))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return false;
            #endregion
        }

        #endregion
    }
}
