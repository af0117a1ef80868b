/*
 * Builds a Revit element-editing form (MODIFY2_TEST), configures it from the Runner's public
 * fields, and shows it either modelessly or as a modal dialog. Each public entry point creates
 * sort/filter and multi-configuration controllers and checks the current selection, then calls a
 * private overload that builds the form, copies callbacks and options into it and its
 * elementBrowser, and adjusts its buttons. In the modeless path the Revit Idling handler later
 * shows the form, registers a ModifyModlessTriger updater, and runs queued Actions one per tick
 * until the form is hidden, then detaches itself. The modal path registers the updater before
 * ShowDialog and unregisters it afterwards. Small IWin32Window wrappers supply owner handles, and
 * OpeningModlessTrigger is a Revit IUpdater whose Execute does nothing.
 */
using Tallenex.Gui;
using Tallenex.Mui;
using FenveRex.Extentions.BID.Controllers;
using FenveRex.Extentions.Common.Enums;
using FenveRex.Extentions.Migrate2013.Schedules;
using FenveRex.Extentions.Utilities;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>
    /// Set the public fields before calling a ModifyElements method, because they are copied into
    /// the form only while it is being built. Reassigning a field afterwards does not reach a form
    /// that already exists, and each call builds a new form and stores it in
    /// modifyFormBimTreeModless.
    /// </summary>
    public class Runner
    {
        /// <summary>
        /// If this event has subscribers when the form is built, the combined delegate is added to
        /// elementBrowser.CellFormatting. Handlers added to the Runner later are not forwarded.
        /// </summary>
        public event DataGridViewCellFormattingEventHandler CellFormatting;
        /// <summary>
        /// The queue is static, so every Runner instance shares it. The Idling handler drains it
        /// one Action per idle tick while a modeless form is alive.
        /// </summary>
        private static Queue<Action> _tasks = new Queue<Action>();
        public static Queue<Action> Tasks { get { return _tasks; } set { _tasks = value; } }
        /// <summary>
        /// Locks the current queue instance, which is the same object the Idling handler locks
        /// while it dequeues and runs a task. A producer on another thread therefore waits until a
        /// running task finishes.
        /// </summary>
        public static void EnqueueTask(Action task) { lock (_tasks) { _tasks.Enqueue(task); } }
        /// <summary>
        /// Only the modal path calls this. It runs after the form is fully configured and before
        /// the updater is registered and ShowDialog is called.
        /// </summary>
        public Action<MODIFY2_TEST> BeforeShowModal;

        /// <summary>
        /// Holds the form from the most recent build. The Idling handler sets it to null once a
        /// modeless form is hidden and no show is pending, and that ends the Idling cycle.
        /// </summary>
        public MODIFY2_TEST modifyFormBimTreeModless;
        /// <summary>
        /// When this is false, a selection that spans several categories is rejected with a
        /// message, the pick-categories button is disabled, and the browser's MultiSelect is off.
        /// </summary>
        public bool enableMultipleCategories = false;
        /// <summary>
        /// When this is true, a SchedulableFieldColorController is wired into the
        /// multi-configuration controller and the form is widened by 75 pixels.
        /// </summary>
        public bool CheckForScheduleColumns = false;
        public Modify2LoadOptions LoadOptions;
        /// <summary>
        /// A null value leaves the form's own default parameters untouched; only a non-null list is
        /// assigned.
        /// </summary>
        public List<ParameterInfo> FormDefaultParameters = null;

        /// <summary>
        /// Same rule as FormDefaultParameters: null keeps the form's default grouping.
        /// </summary>
        public Dictionary<string, List<string>> FormDefaultGrouping = null;

        /// <summary>
        /// Both this filter and CollectAdditionalInfoForElement are assigned to the form and,
        /// separately, to its elementBrowser.
        /// </summary>
        public Func<Autodesk.Revit.DB.Element, bool> FilterElementFunction = null;
        public Action<ElementInfoCS> CollectAdditionalInfoForElement = null;


        public Autodesk.Revit.UI.UIApplication uiApp;
        /// <summary>
        /// Becomes the form's caption (its Text property).
        /// </summary>
        string transactionName;
        /// <summary>
        /// This is the same UIApplication as uiApp, kept when the Idling handler is attached so the
        /// handler can be detached from that object.
        /// </summary>
        private Autodesk.Revit.UI.UIApplication revitApp;
        /// <summary>
        /// Set from the ShowDialogModless result. The Idling handler uses it exactly once: it
        /// clears it and then shows the form.
        /// </summary>
        bool CanShowForm = false;
        /// <summary>
        /// Updated only after the selection check in a public entry point passes, then passed to
        /// ShowDialogModless.
        /// </summary>
        public bool OnlySelected = false;
        /// <summary>
        /// When this is true, ProgressUtilities.Hide runs before any selection check, so progress
        /// is hidden even if the call then fails.
        /// </summary>
        public bool HideProgress = true;
        public bool IncludeSharedParametersCreationMenuItem = true;

        public Runner(Autodesk.Revit.UI.UIApplication uiApp, String transactionName)
        {
            this.uiApp = uiApp;
            this.transactionName = transactionName;
        }

        /// <summary>
        /// Uses the caller's multi-configuration controller with a fresh SortFilterController2, and
        /// runs the private modeless build for one built-in category. It then hides several browser
        /// buttons, and optionally the delete, change and calculate menu items. The hiding runs
        /// whatever result the build returns, and the surrounding try/catch blocks swallow any
        /// exception from these control changes.
        /// </summary>
        public Autodesk.Revit.UI.Result ModifyElementsModlessBIMView(MultiConfigurationController2 controllerMC, ElementInfoControlerModify2 menuController, string libraryPath, 
            Autodesk.Revit.DB.BuiltInCategory builtinCat,bool hideDeleteChangeCalculateMenuItems)
        {
            SortFilterController2 sortFilterController = new SortFilterController2("BID_MEMC02\\_SFS");
            controllerMC.SortFilterController = sortFilterController;
            // Any current selection switches the sort/filter controller to selection mode. Unlike
            // the other entry points, this method has no onlySelected check.
            if (uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                sortFilterController.FromSelection = true;
            }
            HashSet<int> categoryIds = new HashSet<int>();
            // The enum value is cast to its int id, so the set holds exactly one category id, for
            // example the single value of builtinCat.
            categoryIds.Add((int)builtinCat);
            Autodesk.Revit.UI.Result res = ModifyElementsModless(controllerMC, menuController, libraryPath, categoryIds);

            try
            {                
                modifyFormBimTreeModless.elementBrowser.BidBrowser.buttonDrawTable.Visible = false;
                modifyFormBimTreeModless.elementBrowser.bidBrowser.ConfigureGroupingButton.AutoSize = false;
                // With AutoSize off and a 0×0 size, the grouping button takes no space while its
                // Visible flag stays true.
                modifyFormBimTreeModless.elementBrowser.bidBrowser.ConfigureGroupingButton.Size = new System.Drawing.Size(0, 0);

                modifyFormBimTreeModless.elementBrowser.bidBrowser.GenericButton.Visible = false;
                modifyFormBimTreeModless.elementBrowser.bidBrowser.GenericButton1.Visible = false;


            }
            catch
            {
            }


            // The delete, change-value and calculate menu items are hidden only on request;
            // otherwise the browser keeps them.
            if (hideDeleteChangeCalculateMenuItems)
            {
                try
                {
                    modifyFormBimTreeModless.elementBrowser.bidBrowser.menuItemDeleteRows.Visible = false;
                    modifyFormBimTreeModless.elementBrowser.bidBrowser.menuItemChangeValue.Visible = false;
                    modifyFormBimTreeModless.elementBrowser.miCalculateValue.Visible = false;
                    
                }
                catch
                {
                }
            }

            return res;
        }
        /// <summary>
        /// Public modeless entry point. A library path reaches menuController only when the
        /// controller is non-null and the path is non-empty. The controllers use fixed keys, with
        /// the sort/filter key nested under the multi-configuration key. With nothing selected and
        /// onlySelected true, it shows a message and returns Failed before any form is built.
        /// </summary>
        public Autodesk.Revit.UI.Result ModifyElementsModless(ElementInfoControlerModify2 menuController = null,
            string libraryPath = "",HashSet<int> categoryIds = null, bool onlySelected = false)
        {
            if (menuController != null && !String.IsNullOrEmpty(libraryPath))
            {
                menuController.LibraryLocation = libraryPath;
            }
            Modless_MulticonfigurationController controllerMC = new Modless_MulticonfigurationController("BID_MEMC02");

            SchedulableFieldColorController sfcController = null;
            if (CheckForScheduleColumns)
            {
                // The local controller's RefreshControls is handed to controllerMC. The check-box
                // callback goes to OnSchedulableFieldColorCheckBoxChanged, which therefore needs
                // modifyFormBimTreeModless to be set by the time it fires.
                sfcController = new SchedulableFieldColorController(OnSchedulableFieldColorCheckBoxChanged);
                controllerMC._refreshControls = sfcController.RefreshControls;
            }

            SortFilterController2 sortFilterController = new SortFilterController2("BID_MEMC02\\_SFS");
            controllerMC.SortFilterController = sortFilterController;
            if (uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                sortFilterController.FromSelection = true;
            }
            else
            {
                if (onlySelected)
                {
                    MessageBoxUtilities.ShowMessage("messagePleaseSelectOneElement", System.Windows.Forms.MessageBoxIcon.Information);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
            // Stored in the field because the private overload reads OnlySelected, not a
            // parameter, when it calls ShowDialogModless.
            OnlySelected = onlySelected;

            // Passing controllerMC as the first argument selects the private overload, whose first
            // parameter is a MultiConfigurationController2.
            return ModifyElementsModless(controllerMC, menuController, libraryPath,categoryIds);
        }
        /// <summary>
        /// Builds and configures a new form, asks it to prepare a modeless show, adjusts its
        /// buttons, and attaches the Idling handler and the task executor. It returns Succeeded
        /// even when ShowDialogModless reports false; in that case the Idling handler discards the
        /// form on the next tick instead of showing it.
        /// </summary>
        Autodesk.Revit.UI.Result ModifyElementsModless(MultiConfigurationController2 controllerMC = null, ElementInfoControlerModify2 menuController = null,
            string libraryPath = "",HashSet<int> categoryIds = null)
        {
            if (HideProgress)
            {
                ProgressUtilities.Hide();
            }
            if (!enableMultipleCategories)
            {
                // This rejection happens before a new form is created, so modifyFormBimTreeModless
                // keeps whatever it held before.
                if (SelectionUtils.IsMultipleCategoriesSelected(uiApp.ActiveUIDocument))
                {
                    MessageBoxUtilities.ShowMessage("messageBoxMultipleCategoriesSelected", MessageBoxIcon.Exclamation);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }

            // SetLoadOptions runs first on the fresh form, before the category ids, filter and
            // default parameters are assigned.
            modifyFormBimTreeModless = new MODIFY2_TEST();

            modifyFormBimTreeModless.SetLoadOptions(LoadOptions);

            modifyFormBimTreeModless.CheckForScheduleColumns = CheckForScheduleColumns;
            modifyFormBimTreeModless.CategoryIds = categoryIds;            
            modifyFormBimTreeModless.FilterElementFunction = FilterElementFunction;

            if (FormDefaultParameters != null)
            {
                modifyFormBimTreeModless.FormDefaultParameters = FormDefaultParameters;
            }

            if (FormDefaultGrouping != null)
            {
                modifyFormBimTreeModless.FormDefaultGrouping = FormDefaultGrouping;
            }

            // Each elementBrowser assignment sits in its own try/catch, so a failure on the
            // browser does not stop the rest of the build.
            try
            {
                modifyFormBimTreeModless.elementBrowser.FilterElementFunction = FilterElementFunction;        
            }
            catch { }

            modifyFormBimTreeModless.CollectAdditionalInfoForElement = CollectAdditionalInfoForElement;

            try
            {
                modifyFormBimTreeModless.elementBrowser.CollectAdditionalInfoForElement = CollectAdditionalInfoForElement;

            }
            catch
            {
            }

            try
            {
                if (CellFormatting != null)
                {
                    modifyFormBimTreeModless.elementBrowser.CellFormatting += CellFormatting;
                }
            }
            catch
            {
            }


            if (CheckForScheduleColumns)
            {
                // The form gets extra width for the schedule-column option; for example, a form
                // 800 pixels wide becomes 875.
                modifyFormBimTreeModless.Size = new System.Drawing.Size(modifyFormBimTreeModless.Size.Width + 75, modifyFormBimTreeModless.Size.Height);
            }

            modifyFormBimTreeModless.BidLibraryLocation = libraryPath;

            try
            {
                modifyFormBimTreeModless.elementBrowser.BidLibraryLocation = libraryPath;
            }
            catch
            { }

            // When no menu controller is given, a new Modify2BidCntroller is used as the form
            // controller.
            if (menuController == null)
            {
                ElementInfoControlerModify2 defaultMenuController = new Modify2BidCntroller();
                modifyFormBimTreeModless.FormController = defaultMenuController;
            }
            else
            {
                modifyFormBimTreeModless.FormController = menuController;
            }

            if (controllerMC != null)
            {
                modifyFormBimTreeModless.FormMultiConfigurationController = controllerMC;
            }
            if (!enableMultipleCategories)
            {
                modifyFormBimTreeModless.DissablePickCategoriesButton(true);
            }

            
            modifyFormBimTreeModless.Text = transactionName;
            modifyFormBimTreeModless.elementBrowser.MultiSelect = enableMultipleCategories;
            modifyFormBimTreeModless.elementBrowser.useCreateTableBySelectedParameters = true;
            modifyFormBimTreeModless.elementBrowser.IncludeSharedParametersCreationMenuItem = IncludeSharedParametersCreationMenuItem;
            modifyFormBimTreeModless.MinimizeFormOnAdjustView = true;

            // The boolean result is kept and later copied into CanShowForm, which decides whether
            // the Idling handler will show the form.
            bool isShown = modifyFormBimTreeModless.ShowDialogModless(uiApp, "",OnlySelected);
            // These changes turn the dialog into a persistent tool window. The adjust-view button
            // becomes a localized Refresh, OK is hidden, Cancel takes OK's caption so it acts as
            // the close button, and layout columns 1 and 2 auto-size. Any failure is only logged.
            try
            {
                modifyFormBimTreeModless.buttonAdjustView.Visible = true;
                modifyFormBimTreeModless.buttonAdjustView.Text = Tallenex.Mui.Localization.GetString("globalCaptionRefresh");
                modifyFormBimTreeModless.buttonOK.Visible = false;
                modifyFormBimTreeModless.buttonCancel.Text = modifyFormBimTreeModless.buttonOK.Text;
                modifyFormBimTreeModless.tableLayoutPanel1.ColumnStyles[2] =
                    new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);
                modifyFormBimTreeModless.tableLayoutPanel1.ColumnStyles[1] =
                    new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);
                modifyFormBimTreeModless.elementBrowser.bidBrowser.initTransaction4Modless = true;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" ModifyElementsModless - modifyFormModless.buttonAdjustView.Visible = false; ",
                    ex);
            }
            revitApp = uiApp;
            // Each successful call adds another Idling subscription. The handler removes one
            // subscription when it tears the form down.
            revitApp.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
            // The browser's tasks (TaskExecutor) run from this queue on the idle ticks while the form is open.
            TaskExecutor.SetModellesTaskExecutor(EnqueueTask);
            // Equivalent to CanShowForm = isShown. A false value makes the next idle tick tear
            // down instead of show.
            if (isShown)
            {
                CanShowForm = true;
            }
            else
            {
                CanShowForm = false;
            }
            return Autodesk.Revit.UI.Result.Succeeded;

        }

        /// <summary>
        /// Creates a ModifyModlessTriger bound to the active document, the UI application and the
        /// current form, then registers it. It uses the browser's selected categories when there
        /// are any, otherwise the form's CategoryIds, and with no form it registers without
        /// categories. All exceptions are swallowed, so a failed registration leaves the form
        /// running without the updater.
        /// </summary>
        private void RegisterUpdaterForModifyManyModlessForm()
        {
            if (uiApp != null)
            {
                try
                {
                    ModifyModlessTriger modifyModlessTriger = new ModifyModlessTriger(uiApp.ActiveAddInId);
                    modifyModlessTriger._document = uiApp.ActiveUIDocument.Document;
                    modifyModlessTriger._uiApp = uiApp;
                    modifyModlessTriger.SetModifyForm(ref modifyFormBimTreeModless);

                    // The check goes in this order: form present, then a non-null and non-empty
                    // selectedCategories, whose Values become the category list.
                    if (modifyFormBimTreeModless != null
                        && modifyFormBimTreeModless.elementBrowser.selectedCategories != null
                        && modifyFormBimTreeModless.elementBrowser.selectedCategories.Count > 0)
                    {
                        modifyModlessTriger.RegisterUpdater(modifyModlessTriger,
                            modifyFormBimTreeModless.elementBrowser.selectedCategories.Values.ToList());

                    }
                    else if (modifyFormBimTreeModless != null)
                    {
                        modifyModlessTriger.RegisterUpdater(modifyModlessTriger, null,
                            modifyFormBimTreeModless.CategoryIds); 
                    }
                    else
                    {
                        modifyModlessTriger.RegisterUpdater(modifyModlessTriger); 
                    }
                }
                catch
                {

                }

            }
        }
        /// <summary>
        /// Public modal entry point. Its preparation is the same as ModifyElementsModless: library
        /// path, controllers, the selection check with an early Failed, and OnlySelected. It then
        /// delegates to the private modal builder.
        /// </summary>
        public Autodesk.Revit.UI.Result ModifyElementsModal(ElementInfoControlerModify2 menuController, 
            string libraryPath = "", HashSet<int> categoryIds = null, bool onlySelected = false)
        {
            if (menuController != null && !String.IsNullOrEmpty(libraryPath))
            {
                menuController.LibraryLocation = libraryPath;
            }
            Modless_MulticonfigurationController controllerMC = new Modless_MulticonfigurationController("BID_MEMC02");

            SchedulableFieldColorController sfcController = null;
            if (CheckForScheduleColumns)
            {
                sfcController = new SchedulableFieldColorController(OnSchedulableFieldColorCheckBoxChanged);
                controllerMC._refreshControls = sfcController.RefreshControls;
            }

            SortFilterController2 sortFilterController = new SortFilterController2("BID_MEMC02\\_SFS");
            controllerMC.SortFilterController = sortFilterController;
            if (uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                sortFilterController.FromSelection = true;
            }
            else
            {
                if (onlySelected)
                {
                    MessageBoxUtilities.ShowMessage("messagePleaseSelectOneElement", System.Windows.Forms.MessageBoxIcon.Information);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
            OnlySelected = onlySelected;

            return ModifyElementsModal(controllerMC, menuController, libraryPath, categoryIds);
        }
        /// <summary>
        /// Builds the form exactly as the modeless builder does, but attaches no Idling handler and
        /// does not point TaskExecutor at the queue, so queued tasks are not drained in this path.
        /// It returns Succeeded only when ShowDialog returns DialogResult.OK. Cancel, any other
        /// result, or an exception gives Failed.
        /// </summary>
        Autodesk.Revit.UI.Result ModifyElementsModal(MultiConfigurationController2 controllerMC = null, 
            ElementInfoControlerModify2 menuController = null,
            string libraryPath = "", HashSet<int> categoryIds = null)
        {
            if (HideProgress)
            {
                ProgressUtilities.Hide();
            }
            if (!enableMultipleCategories)
            {
                if (SelectionUtils.IsMultipleCategoriesSelected(uiApp.ActiveUIDocument))
                {
                    MessageBoxUtilities.ShowMessage("messageBoxMultipleCategoriesSelected", MessageBoxIcon.Exclamation);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }

            modifyFormBimTreeModless = new MODIFY2_TEST();

            modifyFormBimTreeModless.SetLoadOptions(LoadOptions);

            modifyFormBimTreeModless.CheckForScheduleColumns = CheckForScheduleColumns;
            modifyFormBimTreeModless.CategoryIds = categoryIds;
            modifyFormBimTreeModless.FilterElementFunction = FilterElementFunction;

            if (FormDefaultParameters != null)
            {
                modifyFormBimTreeModless.FormDefaultParameters = FormDefaultParameters;
            }

            if (FormDefaultGrouping != null)
            {
                modifyFormBimTreeModless.FormDefaultGrouping = FormDefaultGrouping;
            }

            try
            {
                modifyFormBimTreeModless.elementBrowser.FilterElementFunction = FilterElementFunction;
            }
            catch { }

            modifyFormBimTreeModless.CollectAdditionalInfoForElement = CollectAdditionalInfoForElement;

            try
            {
                modifyFormBimTreeModless.elementBrowser.CollectAdditionalInfoForElement = CollectAdditionalInfoForElement;

            }
            catch
            {
            }

            try
            {
                if (CellFormatting != null)
                {
                    modifyFormBimTreeModless.elementBrowser.CellFormatting += CellFormatting;
                }
            }
            catch
            {
            }


            if (CheckForScheduleColumns)
            {
                modifyFormBimTreeModless.Size = new System.Drawing.Size(modifyFormBimTreeModless.Size.Width + 75, modifyFormBimTreeModless.Size.Height);
            }

            modifyFormBimTreeModless.BidLibraryLocation = libraryPath;

            try
            {
                modifyFormBimTreeModless.elementBrowser.BidLibraryLocation = libraryPath;
            }
            catch
            { }

            if (menuController == null)
            {
                ElementInfoControlerModify2 defaultMenuController = new Modify2BidCntroller();
                modifyFormBimTreeModless.FormController = defaultMenuController;
            }
            else
            {
                modifyFormBimTreeModless.FormController = menuController;
            }

            if (controllerMC != null)
            {
                modifyFormBimTreeModless.FormMultiConfigurationController = controllerMC;
            }
            if (!enableMultipleCategories)
            {
                modifyFormBimTreeModless.DissablePickCategoriesButton(true);
            }
            modifyFormBimTreeModless.Text = transactionName;
            modifyFormBimTreeModless.elementBrowser.MultiSelect = enableMultipleCategories;
            modifyFormBimTreeModless.elementBrowser.useCreateTableBySelectedParameters = true;
            modifyFormBimTreeModless.elementBrowser.IncludeSharedParametersCreationMenuItem = IncludeSharedParametersCreationMenuItem;
            modifyFormBimTreeModless.MinimizeFormOnAdjustView = true;

            // The return value is ignored here because the form is shown by ShowDialog below
            // rather than by the Idling handler.
            modifyFormBimTreeModless.ShowDialogModless(uiApp, "", OnlySelected);
            try
            {
                modifyFormBimTreeModless.buttonAdjustView.Visible = true;
                modifyFormBimTreeModless.buttonAdjustView.Text = Tallenex.Mui.Localization.GetString("globalCaptionRefresh");
                modifyFormBimTreeModless.buttonOK.Visible = false;
                modifyFormBimTreeModless.buttonCancel.Text = modifyFormBimTreeModless.buttonOK.Text;
                modifyFormBimTreeModless.tableLayoutPanel1.ColumnStyles[2] =
                                new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);

                modifyFormBimTreeModless.tableLayoutPanel1.ColumnStyles[1] =
                                new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);
                modifyFormBimTreeModless.elementBrowser.bidBrowser.initTransaction4Modless = true;
                // The dialog runs outside any transaction: each cell edit opens and commits its own.
                modifyFormBimTreeModless.elementBrowser.TryToUseTransactionForChangeValue = true;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" ModifyElementsModless - modifyFormModless.buttonAdjustView.Visible = false; ",
                    ex);
            }

            // The caller's hook can change any control of the finished form before it is
            // displayed.
            if (BeforeShowModal!= null)
            {
                BeforeShowModal(modifyFormBimTreeModless);
            }

            // The updater must be registered before ShowDialog, which blocks until the dialog
            // closes.
            RegisterUpdaterForModifyManyModlessForm();

            try
            {
                // FormWrapper's default constructor uses the current process's main window handle
                // as the dialog owner.
                DialogResult result = modifyFormBimTreeModless.ShowDialog(new FormWrapper());

                if (result == DialogResult.OK)
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }

            }
            catch
            {
            }
            finally
            {
                // Because this runs in finally, the updater is removed after OK, after cancel, and
                // after an exception thrown by ShowDialog.
                ModifyModlessTriger.UnregisterUpdater(uiApp.ActiveAddInId);
            }

            return Autodesk.Revit.UI.Result.Failed;

        }
        /// <summary>
        /// Adds or removes the browser's schedule-formatting handler, then repaints the grid so
        /// cells are reformatted at once. Two true calls in a row subscribe the handler twice, and
        /// each false call removes only one copy. A null form or browser makes the call throw, and
        /// that is swallowed.
        /// </summary>
        public void OnSchedulableFieldColorCheckBoxChanged(bool isChecked)
        {
            try
            {
                if (isChecked)
                {
                    modifyFormBimTreeModless.elementBrowser.CellFormatting += modifyFormBimTreeModless.elementBrowser.DataGridView_CellFormattingSchedule;
                    modifyFormBimTreeModless.elementBrowser.bidBrowser.DataGridView.Refresh();
                }
                else
                {
                    modifyFormBimTreeModless.elementBrowser.CellFormatting -= modifyFormBimTreeModless.elementBrowser.DataGridView_CellFormattingSchedule;

                    modifyFormBimTreeModless.elementBrowser.bidBrowser.DataGridView.Refresh();
                }
            }
            catch
            {
            }

        }
        /// <summary>
        /// Runs on each Revit idle tick while a modeless form is alive, and acts as a small state
        /// machine. A hidden form with a pending show is shown and gets its updater. A hidden form
        /// with no pending show means the form was closed, so everything is torn down. In both
        /// cases one queued task may then run.
        /// </summary>
        private void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (modifyFormBimTreeModless != null)
            {
                // Before its first Show the form is not visible, so CanShowForm is what tells a
                // pending form apart from a closed one.
                if (!modifyFormBimTreeModless.Visible)
                {
                    if (CanShowForm)
                    {
                        // The flag is cleared before Show, so any later hidden state counts as
                        // closed.
                        CanShowForm = false;
                        modifyFormBimTreeModless.Show(new FormWrapper());
                        RegisterUpdaterForModifyManyModlessForm();
                    }
                    else
                    {
                        // Teardown order: drop the form, detach this handler, stop routing
                        // TaskExecutor to the queue, then unregister the updater. Removing a new
                        // delegate works because delegates compare equal when their target and
                        // method match. The task block below still runs once during this same
                        // tick.
                        modifyFormBimTreeModless = null;
                        revitApp.Idling -= new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(revitApp_Idling);
                        TaskExecutor.SetModellesTaskExecutor(null);
                        if (uiApp != null)
                        {
                            try
                            {
                                ModifyModlessTriger.UnregisterUpdater(uiApp.ActiveAddInId);
                            }
                            catch { }
                        }
                    }
                }

                // At most one task runs per tick, and it runs under the queue lock. Monitor is
                // reentrant, so a task that calls EnqueueTask on the same thread does not
                // deadlock. A task that throws has already been dequeued and is not retried; the
                // exception is swallowed.
                try
                {
                    bool lockTaken = false;
                    Queue<Action> tasks = null;
                    try
                    {
                        // The local copy makes finally release exactly the object that was locked,
                        // even if the Tasks setter replaces the queue in the meantime. The
                        // lockTaken flag ensures Exit is called only when Enter succeeded.
                        tasks = _tasks;
                        System.Threading.Monitor.Enter(tasks, ref lockTaken);

                        if (_tasks.Count > 0)
                        {
                            Action tsk = _tasks.Dequeue();
                            tsk.Invoke();
                        }
                    }
                    finally
                    {
                        if (lockTaken) System.Threading.Monitor.Exit(tasks);
                    }

                }
                catch
                {
                }

            }

        }

    }
    /// <summary>
    /// Wraps a window handle as an IWin32Window so forms can be owned by the Revit window through
    /// Show or ShowDialog.
    /// </summary>
    public class FormWrapper : IWin32Window
    {
        private IntPtr _hwnd;

         public FormWrapper(IntPtr RevitWindowHandle)
        {
            _hwnd = RevitWindowHandle;
        }
        /// <summary>
        /// Process.MainWindowHandle is IntPtr.Zero when the process has no main window, and a zero
        /// owner handle leaves the form without an owner.
        /// </summary>
        public FormWrapper()
        {
            _hwnd = GetRevitHandle();
        }

        public IntPtr GetRevitHandle()
        {
            System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
            return p.MainWindowHandle;
        }

        #region IWin32Window Members

        public IntPtr Handle
        {
            get { return _hwnd; }
        }

        #endregion


    }
    /// <summary>
    /// Reads the application window handle from Autodesk.Windows.ComponentManager once, when the
    /// object is constructed.
    /// </summary>
    public class RevitOwnerWindowHandler : IWin32Window
    {

        public RevitOwnerWindowHandler()
        {
            _hwnd = Autodesk.Windows.ComponentManager.ApplicationWindow;
        }
        private IntPtr _hwnd;

        #region IWin32Window Members

        public IntPtr Handle
        {
            get { return _hwnd; }
        }

        #endregion

    }
    /// <summary>
    /// Exposes a caller-supplied handle as an IWin32Window without checking it.
    /// </summary>
    public class FormWindowHandler : IWin32Window
    {
        private IntPtr _hwnd;
        public FormWindowHandler(IntPtr hwnd)
        {
            _hwnd = hwnd;
        }

        #region IWin32Window Members

        public IntPtr Handle
        {
            get
            {
                return _hwnd;
            }
        }

        #endregion
    }

    //This is class which will be triggered by those elements which are added or deleted
    public class OpeningModlessTrigger : Autodesk.Revit.DB.IUpdater
    {
        public static bool m_updateActive = false;
        private Autodesk.Revit.DB.AddInId addinID = null;
        private Autodesk.Revit.DB.UpdaterId updaterID = null;
        public Autodesk.Revit.DB.Document _document = null;
        public Autodesk.Revit.UI.UIApplication _uiApp = null;
        public ICollection<Autodesk.Revit.DB.ElementId> elementIds = null;
        public EventHandler callbackRefresh;
        public MODIFY2_TEST modifyFormModless;
        private Autodesk.Revit.UI.UIDocument _uidoc;
        // This is constructor which accepts current addIn ID
        public OpeningModlessTrigger(Autodesk.Revit.DB.AddInId id)
        {
            addinID = id;
            // Combining the add-in id with this fixed GUID gives every instance the same
            // UpdaterId, so a new instance can look up or unregister a registration made by
            // another instance.
            updaterID = new Autodesk.Revit.DB.UpdaterId(addinID, new Guid("1BA88564-2703-4E60-955C-6876740764B5"));

        }
        public string GetAdditionalInformation()
        {
            return "Monitors element changes for Cut Opening tool";
        }
        //This method changes of priority of tasks done by triggers
        public Autodesk.Revit.DB.ChangePriority GetChangePriority()
        {
            return Autodesk.Revit.DB.ChangePriority.FreeStandingComponents;
        }
        public Autodesk.Revit.DB.UpdaterId GetUpdaterId()
        {
            return updaterID;
        }
        public string GetUpdaterName()
        {
            return "Cut Opening element Updater";
        }
        /// <summary>
        /// Registers a new ModifyModlessTriger for the add-in, but only when that updater's id is
        /// not registered yet; no triggers are added here.
        /// </summary>
        public static void RegisterUpdater(Autodesk.Revit.DB.AddInId addInId)
        {
            Autodesk.Revit.DB.IUpdater updater = new ModifyModlessTriger(addInId);
            if (!Autodesk.Revit.DB.UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                //Tell Revit to do this action after every change happens.
                Autodesk.Revit.DB.UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }
        /// <summary>
        /// The ref parameter is copied into the field, so the field keeps the form reference as of
        /// this call; later reassignment of the caller's variable is not reflected.
        /// </summary>
        public void SetModifyForm(ref MODIFY2_TEST modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }
        /// <summary>
        /// Does nothing if this updater id is already registered. Otherwise it registers the
        /// updater and adds triggers on _document, so _document must be set beforehand. The three
        /// triggers use the same two-category filter: element addition, element deletion, and any
        /// change.
        /// </summary>
        public void RegisterUpdater(Autodesk.Revit.DB.IUpdater updater)
        {
            if (!Autodesk.Revit.DB.UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                //Tell Revit to do this action after every change happens.
                Autodesk.Revit.DB.UpdaterRegistry.RegisterUpdater(updater, true);

                // The filter matches elements in either of the two category ids listed below.
                List<Autodesk.Revit.DB.ElementId> catIdList = new List<Autodesk.Revit.DB.ElementId>();
                catIdList.Add(new Autodesk.Revit.DB.ElementId(-2000014));
                catIdList.Add(new Autodesk.Revit.DB.ElementId(-2000011));
                Autodesk.Revit.DB.ElementFilter filter = new Autodesk.Revit.DB.ElementMulticategoryFilter(catIdList);
                //we need is everytime the element is added in to our document
                Autodesk.Revit.DB.UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, filter, Autodesk.Revit.DB.Element.GetChangeTypeElementAddition());
                //and everytime the element is deleted from our document.
                Autodesk.Revit.DB.UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, filter, Autodesk.Revit.DB.Element.GetChangeTypeElementDeletion());
                Autodesk.Revit.DB.UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, filter, Autodesk.Revit.DB.Element.GetChangeTypeAny());

            }
        }
        //This static method unregisters current trigger. 
        //After it current trigger doesn't work.
        public static void UnregisterUpdater(Autodesk.Revit.DB.AddInId addInId)
        {
            // A temporary instance is created only to rebuild the UpdaterId for this add-in;
            // unregistering is skipped when that id is not registered.
            Autodesk.Revit.DB.IUpdater updater = new OpeningModlessTrigger(addInId);
            //if updater was registered we need unregister it
            if (Autodesk.Revit.DB.UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }
        //this method is triggered while the element (which can be associated to trigger) is changed.        
        public void Execute(Autodesk.Revit.DB.UpdaterData data)
        {
        }
        static OpeningModlessTrigger()
        {
        }
    }


}
