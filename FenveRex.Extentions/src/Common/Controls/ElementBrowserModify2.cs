/*
 * Sets up a WinForms user control that fills a bid browser grid for opening and cut-opening views
 * in Revit. Each of the three public initializers overwrites the same shared state: the Revit
 * application, the document and element lists, the parameter dictionaries and the hidden-column
 * set. Each one then takes the visible parameter names from a saved selection, or builds and saves
 * a default set. Each hands off to the matching initializer on bidBrowser, so bidBrowser must be
 * assigned before any of them is called. CategoryNames is never cleared, so categories from
 * earlier calls stay in the set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using Tallenex.Products;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.Enums;
using FenveRex.Extentions.Common.Openings;
using FenveRex.Extentions.Utilities;
using FenveRex.UnitUtilities;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using ModifyModlessFormControls = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// These negative ids are cast to BuiltInParameter and passed to LabelUtils.GetLabelFor to
        /// build the default column captions when no saved parameter selection exists.
        /// </summary>
        private const int ClashFamilyAsmParameterId = -1150431;
        private const int ClashFamilyTypeAsmParameterId = -1150430;
        private const int ClashFamilyTypeParameterId = -1150434;

        #region inherited form components

        protected System.Windows.Forms.ToolStripMenuItem miCopy;
        protected System.Windows.Forms.ToolStripMenuItem miPaste;
        protected System.Windows.Forms.ToolStripMenuItem miDefineConnections;

        public System.Windows.Forms.ToolStripMenuItem miCalculateValue;
        public System.Windows.Forms.ToolStripMenuItem menuItemCopyValue;
        public bool IncludeSharedParametersCreationMenuItem;
        public bool IncludeCalculateValue = false;
        public bool IncludePaste = true;
        public bool IncludeCopyValue = true;
        public bool IncludeCopy = true;
        public System.Windows.Forms.ToolStripMenuItem menuItemCreateSharedParameters;
        private bool aded;

        #endregion

        #region attributes



        #region Modify2 Tool Attributes

        /// <summary>
        /// List of schedulable parameters by using Revit Schedule API.
        /// </summary>
        public IList<SchedulableField> _schedulableFields;
        public bool TryToUseTransactionForChangeValue = false;
        public bool useCreateTableBySelectedParameters = false;
        public bool ExecuteUpdater = true;

        /// <summary>
        /// When set, this predicate is available to decide per element whether it is kept. None of
        /// the initializers below read it.
        /// </summary>
        public Func<Element, bool> FilterElementFunction = null;
        /// <summary>
        /// This optional callback is typed to receive each ElementInfoCS for extra data collection.
        /// It is not invoked by the initializers below.
        /// </summary>
        public Action<ElementInfoCS> CollectAdditionalInfoForElement = null;
        public Modify2State _formState;

        #endregion Modify2 Tool Attributes

        public System.Collections.Generic.HashSet<string> CategoryNames = new System.Collections.Generic.HashSet<string>();
        public System.Collections.Generic.Dictionary<string, Category> selectedCategories =
            new System.Collections.Generic.Dictionary<string, Category>();


        #region RegenerationHostControl guts

        private System.Collections.Generic.List<ElementInfoCS> allElements = new System.Collections.Generic.List<ElementInfoCS>();

        public string CategoryName = "";


        public System.Collections.Generic.HashSet<NordeMex.ElementExtentions.ElementInfoCS> selectedElements;

        //Modify 2 Tool VARIABLES REQUIRED
        public System.Collections.Generic.Dictionary<string, NordeMex.ElementExtentions.ParameterInfo> allParameters;
        public System.Collections.Generic.Dictionary<string, NordeMex.ElementExtentions.ParameterInfo> groupingParameters;
        public System.Collections.Generic.HashSet<string> hiddenColumns;
        public System.Collections.Generic.List<string> hiddenColumns4BimTree;
        public System.Collections.Generic.HashSet<string> HiddenParameters;
        public Dictionary<string, ParameterInfo> commonParameters;
        public System.Data.DataTable _dataTable = null;

        //Modify 2 Tool OPTIONAL VARIABLES REQUIRED
        public System.Collections.Generic.List<string> selectedParameters;
        /// <summary>
        /// InitOpenings2 creates this element manager only while it is still null, so a manager
        /// assigned beforehand, or one created by an earlier call, is reused.
        /// </summary>
        public BidBrowserElementManagerModify2 _bem = null;
        public string selectedParametersFilePreffix = null;
        public string groupingFilePreffix = null;
        public List<Category> assCategories;
        public List<string> _addedSelectedParametersByCommans = new List<string>();

        private EventHandler selectionChangedHandler;

        private DataGridViewCellFormattingEventHandler cellFormattingHandler;

        private DataGridViewCellCancelEventHandler cellBeginEditHandler;


        #endregion


        #region Purge Tool VARIABLES REQUIRED



        /// <summary>
        /// This path is computed when the control is constructed. Path.GetDirectoryName drops the
        /// file name from the application file location setting, and the library folder name is
        /// appended to that directory.
        /// </summary>
        public string BidLibraryLocation = System.IO.Path.Combine(
            System.IO.Path.GetDirectoryName(
                global::FenveRex.Extentions.Properties.Settings.Default.applicationFileLocation),
            GlobalConstantsBid.GLOBAL_CONSTANT_BidLibraryFolderName);
        #endregion

        #region MEP tools VARIABLES

        public bool MultiSelect = true; //by default the form allows you to pick multiple sections
        public MultiConfigurationController2 FormMultiConfigurationController;

        public Modify2LoadOptions LoadOptions = Modify2LoadOptions.LoadSelectedElements;
        List<Zone> _zones;
        private ToolStripMenuItem menuItemShowGeneralParameterCreationForm;

        /// <summary>
        /// True when the elements span more than one category and false when they span exactly one.
        /// No initializer changes it when there are no categories.
        /// </summary>
        public bool _isMultipleCategories = false;
        public UIApplication uiApp;

        public ElementInfoControler controler;
        public bool AddBidGoupingParameters = false;
        private System.EventHandler secondaryEventHandler;
        #endregion


        #region MEP2 INTERFERENCE TOOL
        public List<Document> _allDocuments;
        public List<ElementInfoCS> _allElements;
        protected List<Category> _selectedCategories;
        List<ParameterInfo> _selectedParametersInfoList;
        public string _specifiedParametersFileName;

        protected bool ConfigureGroupingOK = false;
        private ToolStripMenuItem miCreateBluePrint;

        #endregion
        #region Copy and paste variables
        private int minRowIndex;
        private int minColumnIndex;
        private List<DataGridViewCell> cells;
        protected HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;
        public List<DataColumn> AdditionalSpecialColumns = null;


        #endregion

        private System.ComponentModel.IContainer components;

        public BidBrowserModify2 bidBrowser;

        public System.Windows.Forms.Panel pnDynamicSection123;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public System.Windows.Forms.Label labelNumberOfRows;
        public System.Windows.Forms.Label labelNumberOfRowsValue;
        public System.Windows.Forms.TableLayoutPanel tlpTop;
        public System.Windows.Forms.Label labelElementGrouping;
        public System.Windows.Forms.Panel pnDynamicSection;

        /// <summary>
        /// Prepares the control for the openings view. It stores the inputs, resolves the visible
        /// parameter names and builds _dataTable from dTuples through BuildTableOpenings2. It also
        /// ensures the element manager exists and adds four opening-specific names to
        /// hiddenColumns. It then passes the openings, relations and extra info to bidBrowser
        /// before calling bidBrowser.InitOpenings. The elements and selectedElements collections
        /// are stored by reference, not copied. The method returns true on every path that does not
        /// throw.
        /// </summary>
        public virtual bool InitOpenings2(UIApplication uiApp,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            HashSet<int> categoryIds,
            List<Tuple<ElementInfoCS, System.Data.DataRow>> dTuples,
            ref string selectedCategory,
            List<DocumentInfo> SelectedLinkedDocumentInformationData,
            List<OpeningInfo> allOpenings,
            DataTable ElementRelations = null,
            DataTable AditionalInfo = null,
            bool useModlessBem = false)
        {
            this.uiApp = uiApp;

            // A fresh list is created on each call, so category choices from an earlier
            // initialization are dropped.
            _selectedCategories = new System.Collections.Generic.List<Category>();

            _allElements = elements;

            _allDocuments = allDocuments;

            this.selectedElements =
                selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            // allParameters was just emptied, so this copy also starts empty. Both dictionaries
            // are later handed by ref to the table builder, which can replace them.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            // A null result means no saved selection exists. Only in that case are default columns
            // built and saved before their names are taken as selectedParameters.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.ParameterName));


            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);

                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.ParameterName));
            }
            AddSpecialColumns();
            // Adding to a HashSet ignores repeats, so three elements in the categories A, A and B
            // leave two names: A and B. That count of two sets the multiple-categories branch
            // below.
            for (int i = 0; i < elements.Count; i++)
            {
                this.CategoryNames.Add(elements[i].Category);
            }
            // With exactly one category, the caption suffix becomes the separator followed by that
            // name. With none, both CategoryName and _isMultipleCategories keep their previous
            // values.
            if (this.CategoryNames.Count == 1)
            {
                CategoryName = GlobalConstantsBid.FormCaptionSeparator + CategoryNames.ElementAt<string>(0);
                _isMultipleCategories = false;
            }
            else if (this.CategoryNames.Count > 1)
            {
                // Several categories give no single name to show, so the caption suffix is
                // cleared.
                CategoryName = "";
                _isMultipleCategories = true;
            }
            // The table is built before the opening-specific hidden names are added below. The
            // same HashSet instance passed here is the one that receives those additions.
            _dataTable =
                elementsToDataTable.BuildTableOpenings2(dTuples,
                hiddenColumns, new HashSet<string>(),
                ref allParameters,
                ref commonParameters,
                allDocuments,
                false,
                true,
                ref groupingParameters);
            // The manager is bound to pnDynamicSection and to the task executor.
            // GenerateElementSelectionFunction runs right after construction and only when a new
            // manager is created.
            if (_bem == null)
            {
                _bem = new InterFerenceCheck_BidBrowserElementManager(bidBrowser,
                        GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid,
                        uiApp,
                        this.pnDynamicSection,
                        ConfigAppDomain.GetComponentDisplayName(), ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless);

                _bem.GenerateElementSelectionFunction();
            }

            AddCommonDependencyHiddenColumnsToList(ref hiddenColumns);
            // The Contains checks before each Add leave the set unchanged when a name is already
            // hidden. A HashSet would also ignore the duplicate on its own.
            if (!hiddenColumns.Contains(GlobalConstantsBid.ColumnName_OpeningInfo))
            {
                hiddenColumns.Add(GlobalConstantsBid.ColumnName_OpeningInfo);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.ColumnName_PelreLiaHasWHParam))
            {
                hiddenColumns.Add(GlobalConstantsBid.ColumnName_PelreLiaHasWHParam);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.VIRTUAL_ROW))
            {
                hiddenColumns.Add(GlobalConstantsBid.VIRTUAL_ROW);
            }
            if (!hiddenColumns.Contains(GlobalParametersOpenings.ChangeTypeOpeningFiledName))
            {
                hiddenColumns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            }

            // These three values are assigned to bidBrowser before InitOpenings is called. They
            // replace whatever an earlier initialization stored there.
            bidBrowser.allOpenings = allOpenings;
            bidBrowser.ElementRelations = ElementRelations;
            bidBrowser.AdditionalInfo = AditionalInfo;


            #region remove Select All button



            bidBrowser.GenericButton1.Visible = false;
            #endregion

            // uiApp.ActiveUIDocument must be non-null here, because its Document is read as the
            // active document argument.
            bidBrowser.InitOpenings(uiApp, _dataTable, selectedParameters,
                controler, uiApp.ActiveUIDocument.Document,
                SelectedLinkedDocumentInformationData);
            return true;
        }

        /// <summary>
        /// Prepares the control for the cut-opening view. When nothing is saved, the defaults are
        /// two columns labelled from the two assembly-related ids. Categories are taken only from
        /// non-null elements that have a non-blank category name. No table is built in this method,
        /// so bidBrowser receives whatever _dataTable already holds.
        /// </summary>
        public virtual bool InitCutOpening(
        UIApplication uiApp,
        List<Document> allDocuments,
        List<ElementInfoCS> elements,
        HashSet<ElementInfoCS> selectedElements,
           List<String> defaultVisibleParametersCutOpening)
        {
            this.uiApp = uiApp;

            _selectedCategories = new System.Collections.Generic.List<Category>();

            _allElements = elements;

            _allDocuments = allDocuments;

            this.selectedElements =
                selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.ParameterName));
            }
            else
            {


                // The two default ParameterInfo entries carry their ids as well as their labels,
                // and both are saved before the names are extracted.
                _selectedParametersInfoList = new List<ParameterInfo>();
                ParameterInfo pi1 = new ParameterInfo(
                   Autodesk.Revit.DB.LabelUtils.GetLabelFor((BuiltInParameter)ClashFamilyAsmParameterId), StorageType.String);
                pi1.ParameterId = ClashFamilyAsmParameterId;
                ParameterInfo pi2 = new ParameterInfo(
Autodesk.Revit.DB.LabelUtils.GetLabelFor((BuiltInParameter)ClashFamilyTypeAsmParameterId), StorageType.String);

                pi2.ParameterId = ClashFamilyTypeAsmParameterId;
                _selectedParametersInfoList.Add(pi1);
                _selectedParametersInfoList.Add(pi2);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.ParameterName));
            }

            AddSpecialColumns();

            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] != null && !string.IsNullOrWhiteSpace(elements[i].Category))
                {
                    if (!this.CategoryNames.Contains(elements[i].Category))
                        this.CategoryNames.Add(elements[i].Category);
                }
            }

            if (this.CategoryNames.Count == 1)
            {
                // A literal " - " is used here, whereas InitOpenings2 uses
                // GlobalConstantsBid.FormCaptionSeparator for the same caption suffix.
                CategoryName = " - " + this.CategoryNames.ElementAt<string>(0);
                _isMultipleCategories = false;

            }
            else if (this.CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }


            // The common dependency columns are added first, then the eight read/insert-opening
            // names. Adding a name that is already present leaves the set unchanged.
            AddCommonDependencyHiddenColumnsToList(ref hiddenColumns);


            AddReadInsertOpeningHiddenColumnsToList(ref hiddenColumns);
            // The selected names are appended to the caller's list in place. A list reused across
            // calls keeps growing, and a name can appear both as a caller default and as a saved
            // selection.
            defaultVisibleParametersCutOpening.AddRange(this.selectedParameters);
            bidBrowser.InitCutOpening(
                uiApp,
                _dataTable,
                defaultVisibleParametersCutOpening,
                controler,
                uiApp.ActiveUIDocument.Document);
            return true;
        }

        /// <summary>
        /// Prepares the cut-opening view for dampers. This variant takes no elements, resets
        /// _allElements to an empty list and leaves selectedElements and CategoryNames untouched.
        /// When nothing is saved, the default is a single column labelled from
        /// ClashFamilyTypeParameterId. Four names are hidden here besides the common dependency
        /// columns. bidBrowser.InitCutOpeningDampers then receives null in the argument position
        /// where InitCutOpening passes _dataTable.
        /// </summary>
        public virtual bool InitCutOpeningDampers(
            UIApplication uiApp,
          List<Document> allDocuments,
          List<String> defaultVisibleParametersCutOpening
            )
        {

            this.uiApp = uiApp;

            _selectedCategories = new System.Collections.Generic.List<Category>();

            _allElements = new List<ElementInfoCS>();

            _allDocuments = allDocuments;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();


            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.ParameterName));
            }
            else
            {


                _selectedParametersInfoList = new List<ParameterInfo>();
                ParameterInfo pi1 = new ParameterInfo(
                   Autodesk.Revit.DB.LabelUtils.GetLabelFor((BuiltInParameter)ClashFamilyTypeParameterId), StorageType.String);

                pi1.ParameterId = ClashFamilyTypeParameterId;

                _selectedParametersInfoList.Add(pi1);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.ParameterName));
            }

            AddSpecialColumns();


            AddCommonDependencyHiddenColumnsToList(ref hiddenColumns);

            // These hidden names partly overlap the read/insert-opening set, but only these two
            // from it are added here, together with the change-type and damper-changes columns.
            if (!hiddenColumns.Contains(GlobalConstantsBid.ZALTEZAElementHID_All_Parameters_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHID_All_Parameters_ParameterName);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW))
            {
                hiddenColumns.Add(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW);
            }
            if (!hiddenColumns.Contains(GlobalParametersOpenings.ChangeTypeOpeningFiledName))
            {
                hiddenColumns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            }

            if (!hiddenColumns.Contains(FenveRex.Extentions.Common.Openings.GlobalParametersOpenings.ColumnName_DamperInfoWithChanges))
            {
                hiddenColumns.Add(FenveRex.Extentions.Common.Openings.GlobalParametersOpenings.ColumnName_DamperInfoWithChanges);
            }
            // As in InitCutOpening, this appends the selected names to the caller's list in place.
            defaultVisibleParametersCutOpening.AddRange(this.selectedParameters);
            bidBrowser.InitCutOpeningDampers(
                uiApp,
                null,
                defaultVisibleParametersCutOpening,
                controler);
            return true;
        }

        /// <summary>
        /// Adds eight fixed column names to the given set, skipping any that are already present.
        /// The set is changed in place, so the caller's HashSet sees the additions whether or not
        /// ref is used. Entries already in the set are never removed.
        /// </summary>
        public void AddReadInsertOpeningHiddenColumnsToList(ref HashSet<string> hiddenColumns)
        {




            if (!hiddenColumns.Contains(GlobalConstantsBid.ZALTEZAElementHID_All_Parameters_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHID_All_Parameters_ParameterName);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW))
            {
                hiddenColumns.Add(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW);
            }




            // These two names are string literals rather than GlobalConstantsBid constants, so
            // renaming those columns elsewhere would not update them.
            if (!hiddenColumns.Contains("globalCaptionOriginalShape"))
            {
                hiddenColumns.Add("globalCaptionOriginalShape");
            }
            if (!hiddenColumns.Contains("globalCaptionShapeLock"))
            {
                hiddenColumns.Add("globalCaptionShapeLock");
            }





            // These four columns carry the pseudo id, the selection flag, the element pair and the
            // cut-out data, and they are hidden from the grid in the same way as the names above.
            if (!hiddenColumns.Contains(GlobalConstantsBid.ColumnName_COPseudoUID))
            {
                hiddenColumns.Add(GlobalConstantsBid.ColumnName_COPseudoUID);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.ColumnName_Selected))
            {
                hiddenColumns.Add(GlobalConstantsBid.ColumnName_Selected);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.ColumnName_PelreLiaElementPair))
            {
                hiddenColumns.Add(GlobalConstantsBid.ColumnName_PelreLiaElementPair);
            }

            if (!hiddenColumns.Contains(GlobalConstantsBid.ColumnName_PelreLiaCutOut))
            {
                hiddenColumns.Add(GlobalConstantsBid.ColumnName_PelreLiaCutOut);
            }


        }
        #endregion
    }
}
