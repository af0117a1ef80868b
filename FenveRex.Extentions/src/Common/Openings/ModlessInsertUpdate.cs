/*
 * Shows structural openings and their checked changes in a grid form, either modeless inside Revit
 * or as a blocking dialog. ModifyElementsModless builds and wires the MODIFY2_TEST form, and the
 * data is loaded through ShowDialogOPENINGS2MODLESS. In modeless mode the form is not shown there:
 * the Revit Idling handler shows it on a later call. Once the shown form is no longer visible, the
 * Idling handler drops it, removes the Revit subscriptions and unregisters the opening updater.
 * Refreshes re-run the check through sofm, and a shared static queue lets any caller hand actions
 * to the Idling handler, which runs one per call.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Data;
using NordeMex.GlobalConstants;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using System.Windows.Forms;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Utilities;
using System.Drawing;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Utilities.RevitDialogs;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.Controls.Modify3.Interfaces;
using FenveRex.Extentions.Common.Openings.Controllers;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using Color = System.Drawing.Color;
using FormWrapper = FenveRex.Extentions.Utilities.FormWrapper;
#endregion

namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// Holds the form, the host-visibility control and the Revit event subscriptions as instance
    /// state, so the Idling handler, the refresh paths and the grid handlers all act on the same
    /// form.
    /// </summary>
    public class ModlessInsertUpdate
    {
        /// <summary>
        /// Created once per instance; the first check and every refresh go through it, and each
        /// call passes this instance along.
        /// </summary>
        StructuralOpeningsFormManger sofm;
        public ModlessInsertUpdate(UIApplication uiApp)
        {
            _uiApp = uiApp;
            sofm = new StructuralOpeningsFormManger(uiApp);
        }

        /// <summary>
        /// Returns Succeeded without doing anything when a form named ModlessInsertUpdate is
        /// already open, so a repeated command does not start a second check; ModifyElementsModless
        /// gives the form that name.
        /// </summary>
        public Result InspectStructuralOpeningsChanges(bool showOpeningHost = false)
        {
            //Find open modify2 form
            foreach (System.Windows.Forms.Form f in Application.OpenForms)
            {
                if (f.Name.Equals("ModlessInsertUpdate"))
                {
                    return Result.Succeeded;
                }
            }
            // The out argument refills the selectedElements field, which the Idling handler later
            // hands to the browser.
            sofm.RecheckWithLikedFile(this, out selectedElements, showOpeningHost);
            // Copies the checkbox state into the openings display; if the form is not built or its
            // display controller is another type, the exception is swallowed and the flag is left
            // as it was.
            try
            {
                ((ShowDataTableOpenings)modifyFormModless.elementBrowser.bidBrowser._displayDTController).showHostRows = browseControl._checkBoxShowHideHost.Checked;
            }
            catch
            {

            }
            return Result.Succeeded;


        }

        /// <summary>
        /// Raised by the browser once every selected row has been deleted, so the grid is rebuilt
        /// from a fresh check.
        /// </summary>
        protected void bidBrowser_AfterDelete(object sender, System.EventArgs e)
        {
            RefreshChanges(true);
        }

        /// <summary>
        /// Saves the browser's current tree view controller, lets sofm rebuild the data, then puts
        /// the saved controller back before UpdateTree, so the tree keeps its layout across the
        /// refresh.
        /// </summary>
        public void RefreshChanges(bool temp)
        {
            ITreeViewController treeViewControllerCurrent = null;
            try
            {
                // Fails quietly when the form is not built yet; the controller then stays null and
                // the restore below is skipped.
                treeViewControllerCurrent = modifyFormModless.elementBrowser.bidBrowser.treeViewController;
            }
            catch
            {

            }
            sofm.RecheckWithLikedFileRefresh(this);

            try
            {
                ((ShowDataTableOpenings)modifyFormModless.elementBrowser.bidBrowser._displayDTController).showHostRows = browseControl._checkBoxShowHideHost.Checked;
            }
            catch
            {

            }
            // Only restores when a controller was captured, so a rebuild without a previous tree
            // keeps whatever the rebuild installed.
            if (treeViewControllerCurrent != null)
            {
                modifyFormModless.elementBrowser.bidBrowser.treeViewController = treeViewControllerCurrent;
            }
            modifyFormModless.elementBrowser.bidBrowser.UpdateTree();

        }

        #region Modify 2 Modeless

        /// <summary>
        /// Rebuilds the browser's columns after the user picks parameters. The six bookkeeping
        /// columns go first and are all added to hiddenColumns, so the grid carries their values
        /// for the cell formatting handler without showing them; the user's picks follow in their
        /// own order.
        /// </summary>
        private void AfterSelectParameters(object sender, EventArgs e)
        {
            List<string> uniqueSelectedParameters = new List<string>();
            if (!uniqueSelectedParameters.Contains(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW))
            {
                uniqueSelectedParameters.Add(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW);
            }
            if (!uniqueSelectedParameters.Contains(GlobalConstantsBid.ColumnName_UNIQUE_ID))
            {
                uniqueSelectedParameters.Add(GlobalConstantsBid.ColumnName_UNIQUE_ID);
            }
            if (!uniqueSelectedParameters.Contains( GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
            {
                uniqueSelectedParameters.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName);
            }
            if (!uniqueSelectedParameters.Contains( GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                uniqueSelectedParameters.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
            }
            if (!uniqueSelectedParameters.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                uniqueSelectedParameters.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);
            }
            if (!uniqueSelectedParameters.Contains(GlobalConstantsBid.ColumnName_OpeningInfo))
            {
                uniqueSelectedParameters.Add(GlobalConstantsBid.ColumnName_OpeningInfo);
            };
            // AddRange does not remove duplicates, so a pick that matches a bookkeeping column
            // name is listed twice.
            if (modifyFormModless.elementBrowser.selectedParameters != null && modifyFormModless.elementBrowser.selectedParameters.Count > 0)
            {
                uniqueSelectedParameters.AddRange(modifyFormModless.elementBrowser.selectedParameters);
            }

            // Creates the set when missing so the Contains and Add calls below cannot throw on
            // null.
            if (modifyFormModless.elementBrowser.hiddenColumns == null)
            {
                modifyFormModless.elementBrowser.hiddenColumns = new HashSet<string>();
            }
            
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains( GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
            }
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains(  GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);
            }
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains(  GlobalConstantsBid.ColumnName_UNIQUE_ID))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add(GlobalConstantsBid.ColumnName_UNIQUE_ID);
            }
            
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains( GlobalConstantsBid.ColumnName_OpeningInfo))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add(GlobalConstantsBid.ColumnName_OpeningInfo);
            }
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains( GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName);
            }
            if (!modifyFormModless.elementBrowser.hiddenColumns.Contains(  GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW))
            {
                modifyFormModless.elementBrowser.hiddenColumns.Add(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW);
            }
            

            // Re-initialises the browser with the existing data table and the new column list; no
            // new check is run.
            modifyFormModless.elementBrowser.bidBrowser.Init(_uiApp, modifyFormModless.elementBrowser._dataTable, uniqueSelectedParameters, modifyFormModless.elementBrowser.bidBrowser._controler);
        }

        /// <summary>
        /// Read by the rest of the class for Revit access; set in the constructor.
        /// </summary>
        public UIApplication _uiApp;
        /// <summary>
        /// The current form; the Idling handler sets it to null when the session ends, which stops
        /// that handler's work on later calls.
        /// </summary>
        public MODIFY2_TEST modifyFormModless;
        /// <summary>
        /// Holds the application the modeless subscriptions were made on, so the Idling handler
        /// unsubscribes from the same object.
        /// </summary>
        private UIApplication revitApp;

        /// <summary>
        ///Use modeless dialog. If not Modal window used.
        /// </summary>
        public bool UseModelessDialog = true;

        /// <summary>
        /// True here, so the multiple-category rejection and the pick-category button disabling
        /// below do not run.
        /// </summary>
        bool enableMultipleCategories = true;

        /// <summary>
        /// Returns Failed only when multiple categories are disallowed and selected; every other
        /// path returns Succeeded. In modal mode the call blocks until the form closes. In modeless
        /// mode it returns after subscribing, and the Idling handler shows the form.
        /// </summary>
        public Result ModifyElementsModless(
            List<Tuple<ElementInfoCS, DataRow>> dTuples,
            List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile,
             List<DocumentInfo> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings, DataTable ElementRelations, DataTable AditionalInfo, MultiConfigurationController2 controllerMC = null, bool showOpeningHost = false)
        {
            // Hides the progress display so it does not stay over the grid form.
            Tallenex.Gui.Forms.Progress.Hide();

            if (!enableMultipleCategories && SelectionUtils.IsMultipleCategoriesSelected(_uiApp.ActiveUIDocument))
            {
                return Result.Failed;
            }
            modifyFormModless = new FenveRex.Extentions.Common.Controls.MODIFY2_TEST();

            modifyFormModless.Load += MODIFY2_TEST_Load;

            // InspectStructuralOpeningsChanges looks for this name to detect an open form.
            modifyFormModless.Name = "ModlessInsertUpdate";
            modifyFormModless.Size = new System.Drawing.Size(1090, 450);
            modifyFormModless.elementBrowser.bidBrowser.SelectAllRowsAfterTreeViewSelectionChanged = true;
            modifyFormModless.FormController = new FenveRex.Extentions.Common.Controls.Modify2.Modify2CommonCommandsForInterference();

            // Menu commands get RefreshChanges as their refresher, so their edits re-run the check
            // and keep the tree layout.
            MenuCommandsController mcc = new MenuCommandsController();

            //Set the refresher for mcc
            mcc.RefreshChanges = new Action<bool>(this.RefreshChanges);

            modifyFormModless.FormController = mcc;
            //Copy MultiConfigurationController if passed as parameter.
            if (controllerMC != null)
            {
                modifyFormModless.FormMultiConfigurationController = controllerMC;
            }
            modifyFormModless.FormMultiConfigurationController = browseControl;
            // Set before the CheckStateChanged handler is attached below, so this initial value
            // does not trigger a grid refresh.
            browseControl._checkBoxShowHideHost.Checked = showOpeningHost;
            if (!enableMultipleCategories)
            {
                modifyFormModless.DissablePickCategoriesButton(false);
            }

            modifyFormModless.Text = Localization.GetString("commandInspectChanges");

            //Enable multiple selection of subelements in the browser
            modifyFormModless.elementBrowser.MultiSelect = enableMultipleCategories;
            modifyFormModless.MinimizeFormOnAdjustView = true;
            // Loads the data into the form and passes RefreshChanges as its refresh callback; the
            // result decides whether the modeless form is shown.
            bool showRes = modifyFormModless.ShowDialogOPENINGS2MODLESS(_uiApp, dTuples,
               allDocuments, elements, selectedElements, categorySelectedParametersXmlFile,
               SelectedLinkedDocumentInformationData, allOpenings, ElementRelations, AditionalInfo, RefreshChanges);
            // Any exception here is logged and skips the remaining wiring after the failing line,
            // so a later handler may be left unattached.
            try
            {
                modifyFormModless.elementBrowser.bidBrowser.AfterDeletedAllOfSelected += new EventHandler(this.bidBrowser_AfterDelete);
                modifyFormModless.elementBrowser.bidBrowser.initTransaction4Modless = true;
                modifyFormModless.buttonAdjustView.Visible = false;
                modifyFormModless.elementBrowser.AfterSelectParameters += new EventHandler(AfterSelectParameters);
                modifyFormModless.elementBrowser.CellFormatting += DataGridView_CellFormattingITX;
                modifyFormModless.buttonCancel.Visible = false;
                // Switches the second and third layout columns to auto size; a layout with fewer
                // columns throws into the catch below.
                modifyFormModless.tableLayoutPanel1.ColumnStyles[2] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);
                modifyFormModless.tableLayoutPanel1.ColumnStyles[1] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize);
                browseControl._checkBoxShowHideHost.CheckStateChanged += CheckBoxShowHideHost_CheckedChanged;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ModifyElementsModless - modifyFormModless.buttonAdjustView.Visible = false; ", ex);
            }
            if (UseModelessDialog)
            {
                revitApp = _uiApp;
                revitApp.Idling += new EventHandler<IdlingEventArgs>(this.revitApp_Idling);

                // The dialog suppressor stays attached for as long as the Idling handler keeps the
                // session alive.
                revitApp.DialogBoxShowing += RevitDialogSupressor.Application_DialogBoxShowing_NoGoodViewFound;

                try
                {
                    // Closing or closing down a document closes the form, which the Idling handler
                    // then treats as the end of the session.
                    revitApp.Application.DocumentClosing += Application_DocumentClosing;
                    revitApp.Application.DocumentClosed += Application_DocumentClosed;
                }
                catch
                {

                }

                // True lets the next Idling call show the form; false makes that call end the
                // session without showing it.
                if (showRes)
                {
                    CanShowForm = true;
                }
                else
                {
                    CanShowForm = false;
                }
                return Result.Succeeded;
            }
            else
            {
                // Blocking path; FormWrapper is passed as the owner window.
                modifyFormModless.ShowDialog(new FormWrapper());
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// One-shot flag: set by ModifyElementsModless from the load result and cleared when the
        /// Idling handler shows the form. A form that is not visible while the flag is false means
        /// the session is over.
        /// </summary>
        bool CanShowForm = true;

        /// <summary>
        /// Handler for operations - will be executed in Idling event of Revit.
        /// </summary>
        /// <param name="task"></param>
        public static void EnqueueTask(Action task)
        {
            // The lock guards the static queue, which is shared by every instance and drained by
            // whichever instance's Idling handler is running.
            lock (_tasks)
            {
                _tasks.Enqueue(task);
            }
        }
        /// <summary>
        /// Handler for operations - will be executed in Idling event of Revit.
        /// </summary>
        public static Queue<Action> Tasks
        {
            get { return _tasks; }
            set { _tasks = value; }
        }
        /// <summary>
        /// Static, so actions queued by any caller run on the Idling handler of whichever instance
        /// still has a form.
        /// </summary>
        private static Queue<Action> _tasks = new Queue<Action>();


        /// <summary>
        /// Runs on every Revit Idling call while subscribed, and only while a form exists. The
        /// first invisible state with CanShowForm set shows the form. A later invisible state ends
        /// the session: the form is dropped and every subscription made in ModifyElementsModless is
        /// removed. Each call then runs at most one queued action.
        /// </summary>
        private void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (modifyFormModless != null)
            {

                if (!modifyFormModless.Visible)
                {
                    if (CanShowForm)
                    {
                        // Cleared before showing so later Idling calls do not show the form again.
                        CanShowForm = false;
                        // With an empty selection the browser gets neither the tree selection
                        // handler nor the selected elements.
                        if (selectedElements.Count > 0)
                        {

                            BidBrowserModify2 bidBrowser = modifyFormModless.elementBrowser.bidBrowser;
                            bidBrowser.TreeAfterSelect += new EventHandler(modifyFormModless.elementBrowser.bidBrowser_TreeAfterSelect);
                            modifyFormModless.elementBrowser.selectedElements = selectedElements;
                        }


                        try
                        {
                            // Runs only once per instance, on the first show.
                            if (firstTimeShowing)
                            {
                                modifyFormModless.elementBrowser._bem._deleteCompleted = false;
                                firstTimeShowing = false;
                            }
                        }
                        catch
                        {

                        }


                        // Modeless show with FormWrapper as the owner; control returns to Revit at
                        // once.
                        modifyFormModless.Show(new FormWrapper());
                    }
                    else
                    {
                        modifyFormModless = null;
                        // A new delegate with the same target and method equals the one added
                        // earlier, so this removal works.
                        revitApp.Idling -= new EventHandler<IdlingEventArgs>(revitApp_Idling);
                        revitApp.DialogBoxShowing -= RevitDialogSupressor.Application_DialogBoxShowing_NoGoodViewFound;

                        try
                        {
                            revitApp.Application.DocumentClosing -= Application_DocumentClosing;
                            revitApp.Application.DocumentClosed -= Application_DocumentClosed;
                        }
                        catch
                        {

                        }

                        if (_uiApp != null)
                        {
                            try
                            {
                                // Failures while unregistering the updater are ignored so the rest
                                // of the teardown is unaffected.
                                OpeningModlessTrigger.UnregisterUpdater(_uiApp.ActiveAddInId);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                try
                {
                    // The action runs while the lock is held, so other threads calling EnqueueTask
                    // wait until it finishes. A failing action is already dequeued and is not
                    // retried.
                    lock (_tasks)
                    {
                        if (_tasks.Count > 0)
                        {
                            Action task = _tasks.Dequeue();
                            task();
                        }
                    }

                }
                catch { }
            }
        }



        /// <summary>
        /// Marks the browser's delete state as completed when the form loads; a missing browser
        /// part is ignored.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    modifyFormModless.elementBrowser._bem._deleteCompleted = true;
                }
                catch
                {
                    
                }
                
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Supplies the show-host checkbox; the form gets it as its configuration controller, and
        /// its state feeds the openings display's host-row flag.
        /// </summary>
        ShowOpeningHostControl browseControl = new ShowOpeningHostControl("OPNS01");

        #region Document_Closing
        /// <summary>
        /// Closes the form when any document starts closing; the Idling handler then finishes the
        /// teardown.
        /// </summary>
        private void Application_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            try
            {
                if (modifyFormModless != null)
                {
                    modifyFormModless.Close();
                }
            }
            catch
            {
            }
        }
        #endregion
        #region Document_Closed
        /// <summary>
        /// Same close on a closed document, covering a form still open when DocumentClosing was
        /// missed or failed.
        /// </summary>
        private void Application_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            try
            {
                if (modifyFormModless != null)
                {
                    modifyFormModless.Close();
                }
            }
            catch
            {
            }
        }
        #endregion

        #region buttonAdjustView_Click
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void buttonAdjustView_Click(object sender, EventArgs e)
        {
            // Re-runs the check without the tree restore and UpdateTree that RefreshChanges
            // performs.
            sofm.RecheckWithLikedFileRefresh(this);
        }
        #endregion

        bool firstTimeShowing = true;
        /// <summary>
        /// Starts empty; filled through sofm's out parameter and handed to the browser when the
        /// form is shown.
        /// </summary>
        HashSet<ElementInfoCS> selectedElements = new HashSet<ElementInfoCS>();

        #region CheckBoxShowHideHost_CheckedChanged
        /// <summary>
        /// Ignored unless the sender is a CheckBox.
        /// </summary>
        private void CheckBoxShowHideHost_CheckedChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.CheckBox chb = sender as System.Windows.Forms.CheckBox;
            if (chb != null)
            {
                // Only an openings display has a host-row flag; other controllers leave the grid
                // unchanged.
                if (modifyFormModless.elementBrowser.bidBrowser._displayDTController != null && modifyFormModless.elementBrowser.bidBrowser._displayDTController is ShowDataTableOpenings)
                {
                    ((ShowDataTableOpenings)modifyFormModless.elementBrowser.bidBrowser._displayDTController).showHostRows = chb.Checked;
                    // Skips the refresh for an empty or missing table, where there are no host
                    // rows to show or hide.
                    if (modifyFormModless.elementBrowser._dataTable != null
                        && modifyFormModless.elementBrowser._dataTable.Rows.Count > 0)
                    {
                        modifyFormModless.elementBrowser.bidBrowser.Refresh();
                    }
                }
            }
        }
        #endregion

        #region DataGridView_CellFormatting
        /// <summary>
        /// Two independent passes run per cell. First, a cell whose column is not in the row's
        /// editable set, or whose element is read-only, turns gray and read-only. Second, when the
        /// grid has the CAD width/height column and the row's value is not DBNull, group-field
        /// cells are colored by row state, and a false flag paints the whole row red.
        /// </summary>
        public void DataGridView_CellFormattingITX(Object sender, DataGridViewCellFormattingEventArgs e)
        {
            #region colors to be formatted
            try
            {
                DataGridView DataGridView = (DataGridView)sender;
                HashSet<string> formEditableColumns;
                ElementInfoCS eic;
                try
                {
                    // Each row carries its editable column names as a HashSet in a hidden cell; a
                    // missing column or a wrong type throws into the empty catch and skips the
                    // gray marking.
                    formEditableColumns = (HashSet<string>)DataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName].Value;
                    eic = (ElementInfoCS)DataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;
                    // Example: editable set {Width, Height} and column Comments gives a gray,
                    // read-only cell; Width stays editable unless the element itself is read-only.
                    if (!formEditableColumns.Contains(DataGridView.Columns[e.ColumnIndex].Name)
                        || eic.ReadOnly/*Host*/)
                    {
                        // Columns already read-only are left as they are.
                        if (!DataGridView.Columns[e.ColumnIndex].ReadOnly)
                        {
                            e.CellStyle.BackColor = Color.LightGray; 
                            DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                        }
                    }
                }
                catch { }
                // When the grid is not on a MODIFY2_TEST, curentForm stays null, the group-field
                // coloring below ends in its catch, and only the red row marking still applies.
                System.Windows.Forms.Form form1 = DataGridView.FindForm();
                MODIFY2_TEST curentForm = null;
                if (form1 is MODIFY2_TEST)
                {
                    curentForm = form1 as MODIFY2_TEST;
                }
                Color colorCadFail = Color.Red;
                if (DataGridView.Columns.Contains(GlobalConstantsBid.ColumnName_ZaltezaCadHasWHParam) && !(DataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.ColumnName_ZaltezaCadHasWHParam].Value is DBNull))
                {
                    bool ZaltezaCadHasWHParam = ValueParser.TryParseToBool(DataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.ColumnName_ZaltezaCadHasWHParam].Value);
                    try
                    {
                        bool ZaltezaGeomModified = ValueParser.TryParseToBool(DataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.VIRTUAL_ROW].Value);
                        bool manualyChangeVisible = ValueParser.TryParseToBool(DataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.ZALTEZARowVisible_ParameterName].Value);
                        // Example for a group-field column: row-visible false gives yellow;
                        // row-visible true with the virtual-row flag true gives the Changed color;
                        // both true-then-false gives light green. Other columns keep their color.
                        if (!manualyChangeVisible)
                        {
                            if (curentForm.elementBrowser.bidBrowser.GroupFields.Contains(DataGridView.Columns[e.ColumnIndex].Name))
                            {
                                //yellow
                                e.CellStyle.BackColor = Color.FromArgb(255, 255, 255, 128);
                            }
                        }
                        else if (ZaltezaGeomModified)
                        {
                            if (curentForm.elementBrowser.bidBrowser.GroupFields.Contains(DataGridView.Columns[e.ColumnIndex].Name))
                            {
                                e.CellStyle.BackColor = GlobalColorValues.Changed;
                            }
                        }
                        else
                        {
                            if (curentForm.elementBrowser.bidBrowser.GroupFields.Contains(DataGridView.Columns[e.ColumnIndex].Name))
                            {
                                e.CellStyle.BackColor = Color.LightGreen;
                            }
                        }
                    }

                    catch
                    {
                    }
                    // Paints the row's default back color, not only this cell, whenever the CAD
                    // width/height flag parses as false.
                    if (!ZaltezaCadHasWHParam)
                    {
                        DataGridView.Rows[e.RowIndex].DefaultCellStyle.BackColor = colorCadFail;
                    }
                }
            }
            catch { }

            #endregion
        }

        #endregion

    }
}
