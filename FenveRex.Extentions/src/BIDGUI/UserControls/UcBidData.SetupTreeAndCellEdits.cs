using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
using FenveRex.Extentions.BIDGUI.CommandsController;
using FenveRex.Extentions.BIDGUI.ElementViewController;
using FenveRex.Extentions.BIDGUI.Utils;
using FenveRex.Extentions.CalculateValue;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.SortMark;
using FenveRex.Extentions.Migrate2013.Schedules;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Global;
using NordeMex.GlobalConstants;
using Tallenex.Mui;
using TaskExecutor = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor;

namespace FenveRex.Extentions.BIDGUI.UserControls
{
    /// <summary>
    /// The members that the other pieces of UcBidData, its form, its manager and its controllers
    /// call and no piece held: the constructor, the document and data holders, the button events,
    /// the tree (grouping of DT's rows by the selected group fields) and the grid shown for the
    /// selected node, cell edits written to the elements' parameters, the cells' colours and the
    /// initialisation of the content, command and section-box controllers.
    /// </summary>
    public partial class UcBidData : UserControl
    {
        // The buttons' own events (OK, refresh, cancel) and the hooks that, when set, replace a
        // button's own work or follow it: select categories, select parameters, draw table, export,
        // configure grouping, after the parameters were selected, rows changed, table shown.
        private EventHandler _okClick;
        private EventHandler _refreshClick;
        private EventHandler _cancelClick;
        private EventHandler _selectCategoriesClick;
        private EventHandler _selectParametersClick;
        private EventHandler _drawTableClick;
        private EventHandler _export2ExcelClick;
        private EventHandler _configureGroupingClick;
        private EventHandler _afterSelectParameters;
        private EventHandler _rowsChanged;
        private EventHandler _tableShown;

        public event EventHandler OKClick
        {
            add { _okClick += value; }
            remove { _okClick -= value; }
        }

        public event EventHandler RefreshClick
        {
            add { _refreshClick += value; }
            remove { _refreshClick -= value; }
        }

        public event EventHandler CancelClick
        {
            add { _cancelClick += value; }
            remove { _cancelClick -= value; }
        }

        /// <summary>
        /// Raised after a tree node's rows were put into the grid.
        /// </summary>
        public event EventHandler TreeAfterSelect;

        /// <summary>
        /// Whether the form runs modeless: then each change opens its own transaction (see
        /// StartTransaction); modal, the caller's transaction holds the changes.
        /// </summary>
        public bool IsModeless { get; set; }

        public string TreeViewRootName { get; set; }

        public DocumentContainer DocumentHolder
        {
            get { return _docHolder; }
            set { _docHolder = value; }
        }

        public BidDataHolder BidDataHolder
        {
            get { return _bidDataHolder; }
            set { _bidDataHolder = value; }
        }

        public bool AllowMultiCategory
        {
            get { return _allowMultiCategory; }
            set { _allowMultiCategory = value; }
        }

        public Button ButtonOK
        {
            get { return buttonOK; }
        }

        public Button ButtonCancel
        {
            get { return buttonCancel; }
        }

        public UcBidData()
        {
            _treeRows = new Dictionary<TreeNode, List<DataRow>>();
            _newOldRows = new Dictionary<DataRow, DataRow>();
            _groupFields = new List<string>();
            _bidDataHolder = new BidDataHolder();
            ExecuteUpdater = true;
            proceedTreeAfterSelect = true;
            performColoring = true;
            InitializeComponent();
            FilterAndSortControl = new InternalFilterAndSortControl(this);
        }

        public ElementsExtractResult ExtractDataFromModel()
        {
            try
            {
                ElementsExtractResult result = BidDataHolder.ExtractDataFromModel();
                // A cancelled category choice ends silently; categories without elements have no
                // data to show.
                if (result == ElementsExtractResult.UserCanceledCategorySelection)
                    return ElementsExtractResult.ExtractFailed;
                if (result == ElementsExtractResult.TaskIsCanceled)
                    return ElementsExtractResult.NoData;
                return result;
            }
            catch
            {
                return ElementsExtractResult.ExtractFailed;
            }
        }

        /// <summary>
        /// The selected parameters and grouping are kept per category (files sp_/grouping_ of the one
        /// category, else the defaults) unless the file names are given. The saved configurations
        /// bar (full: built) and the schedule-colour checkbox (checkForScheduleColumns) follow.
        /// </summary>
        public void InitializeContentControllers(bool checkForScheduleColumns, bool includeFormulaRecalculate, bool full,
            string selectedParametersFileName, string groupingFileName)
        {
            ElementInfoBidDataController controller = new ElementInfoBidDataController();
            string spFile = selectedParametersFileName, groupingFile = groupingFileName;
            if (string.IsNullOrEmpty(spFile) || string.IsNullOrEmpty(groupingFile))
                controller.GetCategorySelectedParameterXmlFile(BidDataHolder.Categories, ref spFile, ref groupingFile);
            controller.Init(groupingFile, spFile);
            controller.LibraryLocation = LibraryLocation;
            controller.FormDefaultParameters = BidDataHolder.FormDefaultParameters;
            controller.FormDefaultGrouping = BidDataHolder.FormDefaultGrouping;
            controller.InitializeFilters();
            FormContentController = controller;

            List<ParameterInfo> selectedParameters = null;
            try
            {
                selectedParameters = controller.LoadSelectedParameters();
            }
            catch
            {
            }
            BidDataHolder.SelectedParameters = selectedParameters ?? new List<ParameterInfo>();

            if (checkForScheduleColumns)
            {
                BidDataHolder.ScheduleColorController = new SchedulableFieldColorController(isChecked => ColorCells());
                if (FormMultiConfigurationController != null)
                    FormMultiConfigurationController._addSheduleControls = BidDataHolder.ScheduleColorController.RefreshControlsBidData;
            }

            if (FormMultiConfigurationController != null)
            {
                if (full || !FormMultiConfigurationController.IsLoaded)
                    FormMultiConfigurationController.InitController(this, true, includeFormulaRecalculate);
                else
                    FormMultiConfigurationController.InitController(this, false, includeFormulaRecalculate);
            }
        }

        /// <summary>
        /// The form's menu: the given controller (or a new one) registers the commands, the element
        /// view adds its own, and the grid's context menu is built from them.
        /// </summary>
        public void InitializeCommandsManager(BidDataCommandsController commandsController)
        {
            CommandsController = commandsController ?? new BidDataCommandsController();
            CommandsController.BidData = this;
            CommandsController.InitializeCommands();
            _elementViewControl = new ElementViewControl(this, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, DocumentHolder);
            _elementViewControl.FormDialogType = IsModeless ? FormDialogType.Modless : FormDialogType.Modal;
            _elementViewControl.InitializeConroller();
            CommandsController.CreateContextMenu();
        }

        public void InitializeDynamicSectionBox()
        {
            _dynamicSectionBoxCreator = new DynamicSectionBoxCreator(this, DocumentHolder, ModelessDomainName);
            _dynamicSectionBoxCreator.FormDialogType = IsModeless ? FormDialogType.Modeless : FormDialogType.Modal;
            _dynamicSectionBoxCreator.CreateDynamicSectionBoxControl();
        }

        #region tree and grid

        /// <summary>
        /// Groups DT's rows by the selected group fields, one tree level per field, under one root
        /// (TreeViewRootName, else the project's name), and selects the root, which fills the grid.
        /// </summary>
        public virtual void UpdateTree()
        {
            _groupFields = FormContentController != null ? FormContentController.GetSelectedGroupFields() : new List<string>();
            DataTable dt = BidDataHolder.DT;
            _treeRows.Clear();
            treeView.BeginUpdate();
            treeView.Nodes.Clear();
            string rootName = TreeViewRootName;
            if (string.IsNullOrEmpty(rootName))
            {
                Document doc = DocumentHolder != null ? DocumentHolder.CurrentProjectDocument : null;
                rootName = doc != null && doc.ProjectInformation != null && !string.IsNullOrEmpty(doc.ProjectInformation.Name)
                    ? doc.ProjectInformation.Name
                    : Localization.GetString("globalCaptionDocument");
            }
            TreeNode rootNode = treeView.Nodes.Add(rootName);
            if (dt != null)
            {
                List<string> fields = _groupFields.Where(f => dt.Columns.Contains(f)).ToList();
                if (FilterAndSortControl.SortTreeView && fields.Count > 0)
                {
                    try
                    {
                        dt.DefaultView.Sort = FenveRex.Extentions.Utilities.DataSetUtilities.GetSortString4DataView(fields);
                    }
                    catch
                    {
                    }
                }
                foreach (DataRowView rowView in dt.DefaultView)
                {
                    TreeNode parent = rootNode;
                    foreach (string field in fields)
                    {
                        object value = rowView.Row[field];
                        TreeNode child = parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => Equals(((BidBrowserTreeViewTag)n.Tag).FieldValue, value));
                        if (child == null)
                        {
                            // Null and blank values share the localised "empty" caption.
                            string text = value == null || string.IsNullOrEmpty(value.ToString())
                                ? FenveRex.Extentions.Utilities.TranslationUtilities.GetMessageText("globalCaptionEmptyPlus")
                                : value.ToString();
                            child = parent.Nodes.Add(text);
                            child.Tag = new BidBrowserTreeViewTag(field, value, null);
                        }
                        parent = child;
                    }
                    if (!_treeRows.ContainsKey(parent))
                        _treeRows.Add(parent, new List<DataRow>());
                    _treeRows[parent].Add(rowView.Row);
                }
                dt.DefaultView.Sort = "";
            }
            treeView.EndUpdate();
            rootNode.Expand();
            // Without a window handle the tree raises no AfterSelect; the grid is then filled here.
            object shownTable = dataGridView.DataSource;
            treeView.SelectedNode = rootNode;
            if (dataGridView.DataSource == shownTable)
                treeView_AfterSelect(treeView, new TreeViewEventArgs(rootNode));
        }

        /// <summary>
        /// Fills the grid with the rows of the selected node and its subnodes. While the filter
        /// control restores a former view (proceedTreeAfterSelect off), the grid is left as it is.
        /// </summary>
        public virtual void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (!proceedTreeAfterSelect || e == null || e.Node == null)
                return;
            try
            {
                _newOldRows.Clear();
                DataTable t = GetTmpTable();
                if (!FilterAndSortControl.DataSettingsStarted)
                {
                    FilterAndSortControl.SetRowFilter(e.Node);
                    if (FilterAndSortControl._resetRowFilterGrid)
                    {
                        FilterAndSortControl.RowFilterGrid = new List<KeyValue>();
                        FilterAndSortControl._resetRowFilterGrid = false;
                    }
                }
                ViewGridRows(t, e.Node);
                ShowTmpTable(t);
                InvokeTreeAfterSelectEventHandler(sender, e);
            }
            catch
            {
            }
        }

        public void InvokeTreeAfterSelectEventHandler(object sender, EventArgs e)
        {
            if (TreeAfterSelect != null)
                TreeAfterSelect(sender, e);
        }

        /// <summary>
        /// A click in the tree ends the replay of saved settings, and the next node shown drops the
        /// grid's cell filter.
        /// </summary>
        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            FilterAndSortControl.DataSettingsStarted = false;
            FilterAndSortControl._resetRowFilterGrid = true;
        }

        /// <summary>
        /// The hidden columns (the element, its parameters) stay out of sight, and the headers are
        /// localised.
        /// </summary>
        private void dataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            if (BidDataHolder.HiddenColumns != null)
            {
                foreach (string name in BidDataHolder.HiddenColumns)
                {
                    if (dataGridView.Columns.Contains(name))
                        dataGridView.Columns[name].Visible = false;
                }
            }
            SetGridMultiLanguage();
        }

        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            FilterAndSortControl.Sort = new List<string>();
            if (dataGridView.SortedColumn != null)
                FilterAndSortControl.Sort.Add(dataGridView.SortedColumn.Name);
        }

        /// <summary>
        /// A typed value must convert to the column's type; otherwise the edit stays open.
        /// </summary>
        private void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (!allowCellValueChanged || e.RowIndex < 0)
                return;
            Type type = dataGridView.Columns[e.ColumnIndex].ValueType;
            string text = Convert.ToString(e.FormattedValue, CultureInfo.CurrentCulture);
            if (type == null || type == typeof(string) || type == typeof(object) || string.IsNullOrEmpty(text))
                return;
            try
            {
                Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
            }
            catch
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// An edit made in the grid goes to the row of the full table and is written to the
        /// element's parameter of the column (SetValuesForElementsAndParameter_Task), run by the
        /// modal or modeless executor.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!allowCellValueChanged || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            allowCellValueChanged = false;
            DataGridViewRow row = dataGridView.Rows[e.RowIndex];
            string columnName = dataGridView.Columns[e.ColumnIndex].Name;
            object value = row.Cells[e.ColumnIndex].Value;
            DataRowView rowView = row.DataBoundItem as DataRowView;
            DataRow oldRow;
            if (rowView != null && _newOldRows.TryGetValue(rowView.Row, out oldRow))
            {
                try
                {
                    bool readOnly = oldRow.Table.Columns[columnName].ReadOnly;
                    oldRow.Table.Columns[columnName].ReadOnly = false;
                    oldRow[columnName] = value;
                    oldRow.Table.Columns[columnName].ReadOnly = readOnly;
                }
                catch
                {
                }
            }
            ElementAndParameterInfoList elementAndParameters = BidDataUtils.GetElementAndReadParameters(row);
            if (elementAndParameters == null)
                return;
            ParameterInfo parameterInfo = elementAndParameters.GetParameterFromList(columnName, StorageType.None);
            if (parameterInfo == null || parameterInfo.P == null || parameterInfo.IsReadOnly)
                return;
            List<ElementParameterAndObject> elementsToModify = new List<ElementParameterAndObject>
            {
                new ElementParameterAndObject(elementAndParameters.Element, parameterInfo.P, value is DBNull ? null : value)
            };
            // The grid is rebuilt after the write, which must not happen inside its own event.
            Action write = () => TaskExecutor.ExecuteTaskModalOrModless(() => SetValuesForElementsAndParameter_Task(columnName, elementsToModify), ModelessDomainName);
            if (IsHandleCreated)
                BeginInvoke(write);
            else
                write();
        }

        /// <summary>
        /// Cells that cannot be edited (read-only column, no such parameter, read-only parameter,
        /// linked element) are grey; with the schedule colours on, cells of parameters that a
        /// schedule of the categories cannot show are tinted.
        /// </summary>
        public void ColorCells()
        {
            if (!performColoring || dataGridView.DataSource == null)
                return;
            try
            {
                IList<SchedulableField> schedulableFields = BidDataHolder.ScheduleColorController != null && SchedulableFieldColorController._isChecked
                    ? BidDataHolder.ScheduleColorController.SchedulableFields
                    : null;
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    ElementAndParameterInfoList elementAndParameters = BidDataUtils.GetElementAndReadParameters(row);
                    bool linked = elementAndParameters == null || elementAndParameters.Element == null ||
                        NordeMex.ElementUtils.DocumentUtils.IsElementLinked(elementAndParameters.Element, DocumentHolder.CurrentProjectDocument);
                    foreach (DataGridViewColumn column in dataGridView.Columns)
                    {
                        if (!column.Visible)
                            continue;
                        ParameterInfo parameterInfo = elementAndParameters != null ? elementAndParameters.GetParameterFromList(column.Name, StorageType.None) : null;
                        System.Drawing.Color color = System.Drawing.Color.Empty;
                        if (column.ReadOnly || linked || parameterInfo == null || parameterInfo.IsReadOnly)
                            color = System.Drawing.Color.LightGray;
                        if (schedulableFields != null && parameterInfo != null && parameterInfo.P != null &&
                            !schedulableFields.Any(field => field.ParameterId == parameterInfo.P.Id))
                            color = System.Drawing.Color.MistyRose;
                        row.Cells[column.Index].Style.BackColor = color;
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        #region formulas

        /// <summary>
        /// The saved formulas are applied on opening when they are set to recalculate on load.
        /// </summary>
        public bool RecalculateAvailable()
        {
            return FormMultiConfigurationController != null && FormMultiConfigurationController._formulasController != null &&
                FormMultiConfigurationController._formulasController.AvailableFormulasForParameters.automaticRecalculateOnLoad &&
                FormMultiConfigurationController._formulasController.AvailableFormulasForParameters.Formulas.Any(f => f.Formulas.Count > 0);
        }

        /// <summary>
        /// Calculates each saved formula (the latest one of its parameter) for all the elements of
        /// the form that have the parameter, and writes the results.
        /// </summary>
        public void RecalculateAllFormulas()
        {
            if (!RecalculateAvailable())
                return;
            ExecuteUpdater = false;
            try
            {
                Document doc = DocumentHolder.CurrentProjectDocument;
                foreach (ParameterFormulas formulas in FormMultiConfigurationController._formulasController.AvailableFormulasForParameters.Formulas.Where(f => f.Formulas.Count > 0))
                {
                    List<Element> elements = BidDataHolder.AllElementsAsElements
                        .Where(element => NordeMex.ElementUtils.ParameterUtils.GetParameter_InstanceOrType(element, formulas.ParameterName) != null).ToList();
                    if (elements.Count == 0)
                        continue;
                    Parameter parameter = NordeMex.ElementUtils.ParameterUtils.GetParameter_InstanceOrType(elements[0], formulas.ParameterName);
                    ParameterInfo parameterInfo = new ParameterInfo(parameter, formulas.Instance);
                    Dictionary<string, ParameterInfo> parameters = InstaceTextParametersGetter.GetAllVisibleParametersInfoForCalculateValue(doc, elements[0].Category, parameterInfo.StorageType, true);
                    using (CalculateValueWithFormulas calculator = new CalculateValueWithFormulas(doc, parameters, elements, parameterInfo, formulas))
                    {
                        calculator.Calculate();
                        List<object> values = calculator.SelectedCalculatedValues;
                        if (values != null && values.Count == elements.Count)
                            AssignCalculatedValuesAndRefreshDataGrid(formulas.ParameterName, elements, values);
                    }
                }
            }
            catch
            {
            }
            ExecuteUpdater = true;
        }

        #endregion
    }
}
