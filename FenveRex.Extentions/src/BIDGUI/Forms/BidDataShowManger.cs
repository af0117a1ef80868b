/*
 * Builds a FormBidData bid data window from settings placed on this manager, fills it from the
 * Revit model and shows it modally or modelessly. InitBidDataForm must return true before
 * ShowBidData is called; a false result means a message was shown or extraction failed. In modal
 * mode ShowDialog blocks until the dialog closes. In modeless mode ShowBidData only arms the form;
 * the Revit Idling handler shows it, registers a model updater, and on each pass runs at most one
 * action from a static task queue shared by all instances. Once the form is disposed, the handler
 * runs one last task, detaches itself and unregisters the updater.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using NordeMex.ElementUtils;
using FenveRex.Extentions.BIDGUI.BidDataFormMultiConfiguration;
using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
using FenveRex.Extentions.BIDGUI.CommandsController;
using NordeMex.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.Global;
using FenveRex.Extentions.BIDGUI.UpdateTriggers;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using FenveRex.Extentions.BIDGUI.UserControls;
using Ac.Mui;

namespace FenveRex.Extentions.BIDGUI.Forms
{
    public  class BidDataShowManger
    {
        public FormBidData formBidData;
        private Autodesk.Revit.UI.UIApplication revitApp;
        /// <summary>
        /// Static queue shared across every manager instance; callers outside the Revit API context
        /// enqueue work here so it runs inside the Idling event.
        /// </summary>
        public static Queue<Action> Tasks
        {
            get { return _tasks; }
            set { _tasks = value; }
        }
        /// <summary>
        /// Locks the queue because enqueuing and dequeuing can happen from different call sites
        /// while the modeless form is open.
        /// </summary>
        public static void EnqueueTask(Action task)
        {
            lock (_tasks)
            {
                _tasks.Enqueue(task);
            }
        }
        /// <summary>
        /// Set only by the modeless path of ShowBidData; the Idling handler shows the form only
        /// after this is true.
        /// </summary>
        protected bool CanShowForm;
        protected DocumentContainer _docHolder;

        #region public properties

        public List<string> HiddenColumns { get; set; }
        public List<ParameterInfo> FormDefaultParameters { get; set; }
        public Dictionary<string, List<string>> FormDefaultGrouping { get; set; }
        public Func<Element, bool> FilterElementFunction { get; set; }
        public Func<ElementSet, ElementSet> FilterElementsForDelete { get; set; }
        public HashSet<int> PredefinedCategories { get; set; }
        public Action<ElementInfoCS> CollectAdditionalInfoForElement;

        /// <summary>
        /// Selects modal or modeless behaviour throughout: the multi-configuration controller type,
        /// the IsModeless flag on the control and how ShowBidData presents the form.
        /// </summary>
        public FormDialogType FormDialogType = FormDialogType.Modless;
        public bool AllowMultiCategory = true;
        public bool CheckForScheduleColumns = true;
        public bool IncludeFormulaRecalculate = true;
        public bool CategoryMultiSelect = true;
        public BidDataCommandsController PredefinedCommandsController;

        #endregion
        public BidDataShowManger(Autodesk.Revit.UI.UIApplication uiApp)
        {
            _docHolder = new DocumentContainer(uiApp);
        }
        /// <summary>
        /// Initializes the bid data form.
        /// </summary>
        /// <param name="libraryLocation">The library location.</param>
        /// <returns></returns>
        public virtual bool InitBidDataForm(string libraryLocation)
        {
            formBidData = new FormBidData();
            // Rejects a Revit selection spanning several categories when AllowMultiCategory is
            // false, before any data is extracted.
            if (!AllowMultiCategory && SelectionUtils.IsMultipleCategoriesSelected(_docHolder.SelectedElementSet))
            {
                MessageBoxUtilities.ShowMessage("messageBoxMultipleCategoriesSelected", MessageBoxIcon.Exclamation);
                return false;
            }
            formBidData.bidData.performColoring = false;
            // Runs before extraction, so the holder already carries the document, filters,
            // categories and default parameters when ExtractDataFromModel executes.
            AssignMainDataForBidDataControl(libraryLocation);
            // Reads the Revit selection before it is cleared a few lines down, so FromSelection
            // reflects what was selected when the command started.
            AssignMultiConfigurationController();
            if (!CollectElementsForBid())
            {
                return false;
            }
            formBidData.bidData.SetFormNameByCategories();

            // The predefined controller is given the bid control before the commands manager is
            // initialized with it.
            if (PredefinedCommandsController != null)
            {
                PredefinedCommandsController.BidData = formBidData.bidData;
            }
            formBidData.bidData.InitializeCommandsManager(PredefinedCommandsController);

            // Revit's selection is cleared before the content controllers start, so the grid does
            // not open with the earlier model selection still active.
            SelectionUtils.ClearSelection(_docHolder.ActiveUiDocument);
            formBidData.bidData.InitializeContentControllers(CheckForScheduleColumns, IncludeFormulaRecalculate, true, "", "");
            // Schedulable fields are extracted only when schedule columns are checked, matching
            // the flag passed to InitializeContentControllers.
            if (CheckForScheduleColumns)
            {
                formBidData.bidData.BidDataHolder.ExtractSchedulableFields();
            }
            formBidData.bidData.BidDataHolder.BuildTable(false);

            formBidData.bidData.UpdateTree();
            if (formBidData.bidData.FormMultiConfigurationController != null)
            {
                formBidData.bidData.FormMultiConfigurationController.SetSortFilter();
            }
            
            formBidData.bidData.InitializeDynamicSectionBox();
            return true;
        }
        /// <summary>
        /// NoData shows a message and returns false, ExtractFailed returns false silently, and any
        /// other result counts as success.
        /// </summary>
        protected bool CollectElementsForBid()
        {
            ElementsExtractResult extractResult = formBidData.bidData.ExtractDataFromModel();
            if (extractResult == ElementsExtractResult.NoData)
            {
                MessageBoxUtilities.ShowMessage("messageNoDataToProcess", MessageBoxIcon.Exclamation);
                return false;
            }
            else if (extractResult == ElementsExtractResult.ExtractFailed)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asigns multiconfiguration manager to bid data control.
        /// </summary>
	    private void AssignMultiConfigurationController()
        {
            // Modeless and Modal get different controller types; both read configurations from the
            // same folder constant.
            if (FormDialogType == FormDialogType.Modless)
            {
                formBidData.bidData.FormMultiConfigurationController = new MulticonfigurationController_Modless
                    (GlobalConstants.Folder_MultiConfigurations);
            }
            else if (FormDialogType == FormDialogType.Modal)
            {
                formBidData.bidData.FormMultiConfigurationController = new MultiConfigurationController(GlobalConstants.Folder_MultiConfigurations);
            }
            SortFilterController sortFilterController = new SortFilterController(GlobalConstants.Folder_MultiConfigurationSortingFilters);
            sortFilterController.FromSelection = !SelectionUtils.IsSelectionEmpy(_docHolder.ActiveUiDocument);

            formBidData.bidData.FormMultiConfigurationController.SortFilterController = sortFilterController;
        }
        /// <summary>
        /// Assigns main data for bid data control.
        /// </summary>
        protected void AssignMainDataForBidDataControl(string libraryLocation)
        {
            formBidData.bidData.LibraryLocation = libraryLocation;
            formBidData.bidData.AllowMultiCategory = AllowMultiCategory;
            formBidData.bidData.IsModeless = FormDialogType == FormDialogType.Modless;
            formBidData.bidData.DocumentHolder = _docHolder;
            formBidData.bidData.BidDataHolder.HiddenColumns = HiddenColumns;
            formBidData.bidData.BidDataHolder.DocumentHolder = formBidData.bidData.DocumentHolder;
            formBidData.bidData.BidDataHolder.PredefinedCategories = PredefinedCategories;
            formBidData.bidData.BidDataHolder.CategoryMultiSelect = CategoryMultiSelect;
            formBidData.bidData.BidDataHolder.CollectAdditionalInfoForElement = CollectAdditionalInfoForElement;
            formBidData.bidData.BidDataHolder.FilterElementFunction = FilterElementFunction;
            formBidData.bidData.BidDataHolder.FilterElementsForDelete = FilterElementsForDelete;
            formBidData.bidData.BidDataHolder.FormDefaultGrouping = FormDefaultGrouping;
            formBidData.bidData.BidDataHolder.FormDefaultParameters = FormDefaultParameters;

        }
        /// <summary>
        /// Shows the bid data.
        /// </summary>
        /// <returns></returns>
        public virtual Autodesk.Revit.UI.Result ShowBidData()
        {
            // Defaults to Cancelled; only a modal dialog closed with OK yields Succeeded. The
            // modeless path and any swallowed exception also return Cancelled.
            Autodesk.Revit.UI.Result result = Result.Cancelled;
            try
            {
                if (FormDialogType == FormDialogType.Modal)
                {
                    formBidData.bidData.OKClick += new EventHandler(formBidData.bidData_OKClick);
                    if (formBidData.ShowDialog() == DialogResult.OK)
                    {
                        result = Result.Succeeded;
                    }
                }
                else if (FormDialogType == FormDialogType.Modless && !FormUtilities.CheckIfFormIsAlreadyOpenAndBringToFron("FormBimData"))
                {
                    // In modeless use the OK button becomes a Refresh button and the form is shown
                    // later by the Idling handler. Nothing is armed if a form named FormBimData is
                    // already open; that check brings the existing form to the front.
                    formBidData.bidData.ButtonCancel.Text = Localization.GetString("buttonClose");
                    formBidData.bidData.ButtonOK.Text = Localization.GetString("globalCaptionRefresh");
                    formBidData.bidData.ButtonOK.Click += new EventHandler(this.formBidData.bidData_RefreshClick);
                    formBidData.FormClosing += formBidData_FormClosing;
                    _docHolder.UiApp.Idling += revitApp_Idling;
                    CanShowForm = true;
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Revits the application_ idling. - this makes the form refresh if active
        /// </summary>
        protected void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            // When the form has been disposed, the handler runs one pending task, drops the form,
            // detaches itself from Idling and unregisters the modify updater, so the manager stops
            // acting on later idle events.
            if (formBidData.IsDisposed)
            {
                UIApplication application = (UIApplication)sender;
                ProceedTasks();
                formBidData = null;
                application.Idling -= revitApp_Idling;
                if (_docHolder.UiApp != null)
                {
                    try
                    {
                        ModifyModlessTriger.UnregisterUpdater(_docHolder.UiApp.Application.ActiveAddInId);
                    }
                    catch { }
                }
            }
            else if (formBidData != null)
            {
                // Shows the form whenever it is armed but not visible, and registers the updater
                // at that moment.
                if (!formBidData.Visible && CanShowForm)
                {

                    formBidData.Show(new Common.Controls.Modify2.Controllers.ModifyModlessFormControls.FormWrapper());//revit window handle - without this the form goes behind the Revit window
                    RegisterUpdaterForManageBidDataModlessForm();
                }
                ProceedTasks();
            }
            }
        /// <summary>
        /// Runs at most one queued action per call, so a backlog drains one item per Idling event.
        /// The action is dequeued before it runs, so one that throws is dropped and not retried;
        /// the exception is swallowed.
        /// </summary>
        private void ProceedTasks()
        {
            try
            {
                lock (_tasks)
                {
                    if (_tasks.Count > 0)
                    {
                        Action action = _tasks.Dequeue();
                        action();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The updater watches the categories collected into the table when there are any,
        /// otherwise the predefined categories, otherwise no category restriction. The form is
        /// passed by reference to SetModifyForm.
        /// </summary>
        private void RegisterUpdaterForManageBidDataModlessForm()
        {
            if (_docHolder.UiApp != null)
            {
                try
                {
                    BidDataFormModlessTriger updater = new BidDataFormModlessTriger(_docHolder.UiApp.Application.ActiveAddInId);
                    updater._document = _docHolder.CurrentProjectDocument;
                    updater._uiApp = _docHolder.UiApp;
                    updater.SetModifyForm(ref formBidData);
                    if (formBidData != null && formBidData.bidData.BidDataHolder.Categories != null && formBidData.bidData.BidDataHolder.Categories.Count > 0)
                    {
                        updater.RegisterUpdater(updater, formBidData.bidData.BidDataHolder.Categories, null);
                    }
                    else if (formBidData != null)
                    {
                        updater.RegisterUpdater(updater, null, formBidData.bidData.BidDataHolder.PredefinedCategories);
                    }
                    else
                    {
                        updater.RegisterUpdater(updater, null, null);

                    }
                }
                catch { }
            }

        }
        /// <summary>
        /// Closing the bid data form also closes the form named FormElementsBidInsert.
        /// </summary>
        protected void formBidData_FormClosing(object sender, FormClosingEventArgs e)
        {
            FormUtilities.CloseForm("FormElementsBidInsert");
        }
        private static Queue<Action> _tasks = new Queue<Action>();
    }
}
