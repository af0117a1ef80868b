/*
 * Provides the grid's context-menu commands that replace curtain walls, doors, windows or family
 * types, and that write computed values (areas, host marks, swing direction, orientation,
 * hand/flip state) into a parameter of the listed elements. Most public click handlers only pass
 * their matching task method to TaskExecutor.ExecuteTaskModalOrModless together with
 * ModelessDomainName. Each task sets ExecuteUpdater to false on entry and back to true at its end.
 * The replace tasks wire a CategoryBrowserForm to a CategoryBrowserController callback and refresh
 * grid rows only when the dialog returns OK. The parameter tasks start a transaction and write the
 * values; on success they call EndTransaction(false, false) and refresh just the written parameter
 * through RefreshDataLIGHT, and their finally block calls EndTransaction(true, false) on every
 * path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Data; // DataRow
using Autodesk.Revit.DB;
using FenveRex.Extentions.BID;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using System.Resources;
using System.Windows.Forms;
using NordeMex.Geometry;
using Tallenex.Mui;
using Tallenex.Gui.Forms;
using FenveRex.Extentions.Forms;
using static NordeMex.ElementExtentions.ParameterInformation;
using System.Diagnostics;
using Autodesk.Revit.DB.Architecture;
using System.ComponentModel;
using System.Diagnostics;
using static FenveRex.Extentions.BIDGUI.Utils.BidDataUtils;
using Microsoft.VisualBasic;
using FenveRex.Extentions.BID;
using Microsoft.Win32;
using System.Windows.Forms.VisualStyles;
using System.Windows.Documents;
using static FenveRex.Extentions.BIDGUI.UserControls.UcBidData;
using FenveRex.Extentions.BIDGUI.Forms;

namespace FenveRex.Extentions.BIDGUI.UserControls
{
    public partial class UcBidData : System.Windows.Forms.UserControl
    {

        /// <summary>
        /// Replaces curtain walls with window families. It uses the curtain walls selected in the
        /// grid, or every curtain wall in BidDataHolder when none are selected. After OK it runs
        /// CheckBidDataElementsForClean on the element list instead of refreshing rows.
        /// </summary>
        public void menuItemReplaceCurtainWall_Click_Task(object sender, EventArgs e)
        {

            // Stays false until the end of the method, so the updater is off while the dialog is
            // open and the model is changed.
            ExecuteUpdater = false;
            // 1. Get Data to process
            var elements =
                BIDGUI.Utils.BidDataUtils.GetSelectedCurtainWallsElements(this.dataGridView);

            // A null or empty selection falls back to the whole holder. For example, with no
            // curtain-wall rows selected, every curtain wall known to BidDataHolder is offered for
            // replacement.
            if (elements == null || (elements != null && elements.Count == 0))
            {
                elements = BidDataHolder.GetAllCurtainWallsElements();
            }
            if (elements != null && elements.Count > 0)
            {
                // The integer ids, not the elements, are what both the controller and the browser
                // form receive.
                List<int> elementIds = NordeMex.ElementUtils.GeneralUtils.GetElementIds(elements);
                if (elementIds != null && elementIds.Count > 0)
                {
                    // The target list is the window category, because the curtain walls are
                    // replaced by window families.
                    ElementId categoryId = new ElementId(BuiltInCategory.OST_Windows);

                    // A new empty form is created on each call and handed to both the controller
                    // and the browser form, so the two share one instance.
                    System.Windows.Forms.Form hidedDatagridForm = new System.Windows.Forms.Form();

                    CategoryBrowserForm browserForm = new CategoryBrowserForm(null);
                    CategoryBrowserController controller = new CategoryBrowserController();
                    // The controller gets the same category, ids and form as the browser form. It
                    // must be initialized before its methods are registered as callbacks and
                    // before the browser form's Initialize, which receives the controller itself.
                    controller.Initialize(DocumentHolder.UiApp, categoryId, elementIds, hidedDatagridForm);

                    // OK runs the controller's curtain-wall-to-window replacement. Toggling the
                    // keep-dimensions check box is forwarded to the controller.
                    browserForm.buttonOkCallBack(controller.replaceCurtainWallWithWindowCall);
                    browserForm.cbKeepOldDimensionsCallBack(controller.cbKeepOldDimensionsCheckedChanged);
                    /* This is the initialization of the Form */
                    browserForm.Initialize(DocumentHolder.UiApp, categoryId, elementIds, hidedDatagridForm, controller);
                    /* Remove Item is InPlace */
                    int StorageTypeElementId = (int)StorageType.ElementId;
                    // The filter is given the in-place curtain grid built-in parameter, Integer as
                    // its storage type, and the integer value of StorageType.ElementId. The
                    // regular window path below uses the same arguments.
                    browserForm.ExcludeCategoryFamilyHavingBuiltinParameter(categoryId, BuiltInParameter.ELEMENT_IS_CURTAINGRID_INPLACE, StorageType.Integer, StorageTypeElementId);
                    // Both the keep-old-dimensions check box and the type-name configuration
                    // button are shown for this command.
                    browserForm.ShowKeepOldDimensionsCheckBox(true);
                    browserForm.buttonTypeNameConfigurationVisible(true);
                    browserForm.SetFormCaption(Tallenex.Mui.Localization.GetString("menuItemReplaceCurtainWallWithWindow"));

                    // Only an OK result leads to the cleanup call. Any other result leaves the
                    // grid data untouched.
                    if (browserForm.ShowDialog() == DialogResult.OK)
                    {
                        CheckBidDataElementsForClean(elements);
                    }
                }
            }

            ExecuteUpdater = true;
        }



        /// <summary>
        /// The anonymous delegate captures sender and e, so the task gets the original event
        /// arguments however the executor runs it.
        /// </summary>
        public void menuItemReplaceDoor_Click(object sender, EventArgs e)
        {
            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(delegate
            {
                this.menuItemReplaceDoor_Click_Task(sender, e);
            }, this.ModelessDomainName
            );
        }
        /// <summary>
        /// Replaces the doors among the selected rows. Wall rows are removed from the selection
        /// before the ids are built.
        /// </summary>
        public void menuItemReplaceDoor_Click_Task(object sender, EventArgs e)
        {

            ExecuteUpdater = false;
            // 1. Get Data to process
            List<Autodesk.Revit.DB.Element> elements =
                BIDGUI.Utils.BidDataUtils.GetSelectedElements(this.dataGridView);
            if (elements != null && elements.Count > 0)
            {
                // Walls are dropped by category id. For example, a selection of three doors and
                // one wall yields three ids. A selection made only of walls empties the list, so
                // no dialog opens.
                elements.RemoveAll(element => element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls);
                // Checked again because RemoveAll can leave the list empty.
                if (elements != null && elements.Count > 0)
                {
                    List<int> elementIds = NordeMex.ElementUtils.GeneralUtils.GetElementIds(elements);
                    if (elementIds != null && elementIds.Count > 0)
                    {
                        // The door category drives the family list.
                        ElementId categoryId = new ElementId(BuiltInCategory.OST_Doors);

                        System.Windows.Forms.Form hidedDatagridForm = new System.Windows.Forms.Form();

                        CategoryBrowserForm browserForm = new CategoryBrowserForm(null);
                        CategoryBrowserController controller = new CategoryBrowserController();
                        controller.Initialize(DocumentHolder.UiApp, categoryId, elementIds, hidedDatagridForm);

                        // OK runs the controller's door replacement. Unlike the window commands,
                        // no in-place family filter is applied here.
                        browserForm.buttonOkCallBack(controller.replaceWithDoorCall);
                        browserForm.cbKeepOldDimensionsCallBack(controller.cbKeepOldDimensionsCheckedChanged);
                        /* This is the initialization of the Form */
                        browserForm.Initialize(DocumentHolder.UiApp, categoryId, elementIds, hidedDatagridForm, controller);

                        browserForm.ShowKeepOldDimensionsCheckBox(true);


                        browserForm.buttonTypeNameConfigurationVisible(true);
                        browserForm.SetFormCaption(Tallenex.Mui.Localization.GetString("menuItemReplaceDoor"));

                        if (browserForm.ShowDialog() == DialogResult.OK)
                        {
                            // Only the elements that were passed to the dialog are re-read into
                            // the grid.
                            RefreshElementInfoCS(elements);
                        }
                    }

                }
            }
            ExecuteUpdater = true;
        }


        /// <summary>
        /// Queues the window replacement task under this control's modeless domain.
        /// </summary>
        public void menuItemReplaceWindow_Click(object sender, EventArgs e)
        {

            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(delegate
            {
                this.menuItemReplaceWindow_Click_Task(sender, e);
            }, this.ModelessDomainName
            );
        }
        /// <summary>
        /// Replaces selected windows or skylights. The choice between the skylight and regular
        /// window setup depends on whether every selected id is a skylight.
        /// </summary>
        public void menuItemReplaceWindow_Click_Task(object sender, EventArgs e)
        {

            ExecuteUpdater = false;
            // 1. Get Data to process
            List<Autodesk.Revit.DB.Element> elements =
                BIDGUI.Utils.BidDataUtils.GetSelectedElements(this.dataGridView);
            if (elements != null && elements.Count > 0)
            {
                List<int> elementIds = NordeMex.ElementUtils.GeneralUtils.GetElementIds(elements);
                if (elementIds != null && elementIds.Count > 0)
                {
                    ElementId categoryId = new ElementId(BuiltInCategory.OST_Windows);

                    System.Windows.Forms.Form hidedDatagridForm = new System.Windows.Forms.Form();

                    CategoryBrowserForm browserForm = new CategoryBrowserForm(null);
                    // The whole id list is tested. A mixed selection of skylights and ordinary
                    // windows takes the regular window branch.
                    if (NordeMex.ElementUtils.SelectionUtils.isAllSelectedSkylights(elementIds, DocumentHolder.UiApp))
                    {
                        CategoryBrowserController controller = new CategoryBrowserController();
                        controller.Initialize(DocumentHolder.UiApp, categoryId, elementIds, hidedDatagridForm);

                        // The skylight setup registers the skylight replacement as the OK action.
                        // It does not make the type-name configuration button visible.
                        browserForm.buttonOkCallBack(controller.replaceWithSkylightCall);


                        browserForm.cbKeepOldDimensionsCallBack(controller.cbKeepOldDimensionsCheckedChanged);
                        /* This is the initialization of the Form */
                        browserForm.Initialize(DocumentHolder.UiApp, categoryId, elementIds, hidedDatagridForm, controller);
                        int StorageTypeElementId = (int)StorageType.ElementId;

                        // Takes the same arguments as the exclude filter in the other branch, but
                        // calls the include variant.
                        browserForm.IncludeOnlyCategoryFamilyHavingBuiltinParameter(categoryId,
                            BuiltInParameter.ELEMENT_IS_CURTAINGRID_INPLACE, StorageType.Integer, StorageTypeElementId);
                    }
                    else
                    {

                        CategoryBrowserController controller = new CategoryBrowserController();
                        controller.Initialize(DocumentHolder.UiApp, categoryId, elementIds, hidedDatagridForm);

                        // The regular setup registers the window replacement, shows the type-name
                        // configuration button and applies the exclude filter. Neither branch
                        // calls ShowKeepOldDimensionsCheckBox, although both register the
                        // check-box callback.
                        browserForm.buttonOkCallBack(controller.replaceWithWindowCall);


                        browserForm.cbKeepOldDimensionsCallBack(controller.cbKeepOldDimensionsCheckedChanged);
                        /* This is the initialization of the Form */
                        browserForm.Initialize(DocumentHolder.UiApp, categoryId, elementIds, hidedDatagridForm, controller);
                        browserForm.buttonTypeNameConfigurationVisible(true);
                        /* Remove Item is InPlace */
                        int StorageTypeElementId = (int)StorageType.ElementId;
                        browserForm.ExcludeCategoryFamilyHavingBuiltinParameter(categoryId, BuiltInParameter.ELEMENT_IS_CURTAINGRID_INPLACE, StorageType.Integer, StorageTypeElementId);
                    }
                    // The caption is set after either branch, so skylight and window replacement
                    // share one title.
                    browserForm.SetFormCaption(Tallenex.Mui.Localization.GetString("menuItemReplaceWindow"));

                    if (browserForm.ShowDialog() == DialogResult.OK)
                    {
                        RefreshElementInfoCS(elements);
                    }
                }
            }
            ExecuteUpdater = true;


        }

        /// <summary>
        /// Queues the area calculation under this control's modeless domain.
        /// </summary>
        public void menuItemCalculateAreas_Click(object sender, EventArgs e)
        {

            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(delegate
            {
                this.menuItemCalculateAreas_ClickTask(sender, e);
            }, this.ModelessDomainName
            );
        }

        /// <summary>
        /// Computes area values inside a sub-transaction that is rolled back, then writes the
        /// returned values into the chosen parameter within the outer transaction.
        /// </summary>
        public void menuItemCalculateAreas_ClickTask(object sender, EventArgs e)
        {

            ExecuteUpdater = false;
            // Copied into a local because the data-gathering call takes the grid by ref.
            DataGridView lvwInfo = this.dataGridView;

            // 1. Get Data to Process
            Category category = null;
            String parameterName = String.Empty;
            List<Autodesk.Revit.DB.Element> elements = new List<Autodesk.Revit.DB.Element>();


            // The transaction starts before any data is gathered. This lets the finally block
            // close it on every exit, including when gathering returns false.
            StartTransaction(Tallenex.Mui.Localization.GetString("menuItemCalculateAreas"));
            try {



                // Fills category, parameter name and elements from the grid and current document.
                // A false result skips all work, and the transaction is still ended in finally.
                if (FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CalculateAreas.CalculateAreasGetDataFromDataGrid(
                    ref category, ref parameterName, ref elements, ref lvwInfo, DocumentHolder.CurrentProjectDocument)) {
                    Utilities.ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                    if (!String.IsNullOrWhiteSpace(parameterName)) {
                        // The element list filled by the gathering call is replaced by the current
                        // grid selection.
                        elements = BIDGUI.Utils.BidDataUtils.GetSelectedElements(this.dataGridView);
                        // A single selected row widens the scope to every element of that category
                        // in BidDataHolder. For example, one wall row selected means all walls;
                        // two or more selected rows keep just the selection.
                        if (elements != null && elements.Count == 1) {
                            if (category != null) {
                                elements = BidDataHolder.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                            }
                        }
                        if (elements != null && elements.Count > 0) {

                            LORRIREX.ModifyElementsMenuItems.CalculateAreas area_calculator = new LORRIREX.ModifyElementsMenuItems.CalculateAreas(DocumentHolder.UiApp);

                            // Rolling back the Revit SubTransaction discards any model changes
                            // made while calculating. Only the values in valuesList survive, and
                            // they are written afterwards in the outer transaction.
                            // StartSubTransaction and EndSubTransaction are the control's own
                            // bracketing inside it.
                            SubTransaction subTransaction = new SubTransaction(DocumentHolder.CurrentProjectDocument);
                            subTransaction.Start();
                            StartSubTransaction();
                            List<ElementAndObject> valuesList = area_calculator.Calculate(elements);
                            EndSubTransaction(true, false);
                            subTransaction.RollBack();


                            if (valuesList != null && valuesList.Count > 0) {
                                if (valuesList != null && valuesList.Count > 0) {
                                    List<Autodesk.Revit.DB.Element> properlesChangedElements = new List<Autodesk.Revit.DB.Element>();
                                    foreach (ElementAndObject eao in valuesList) {
                                        // Each element is written on its own, so a failure or
                                        // exception on one element skips it and the loop goes on.
                                        // Only elements whose SetParameterValue returned true are
                                        // collected for the refresh.
                                        try {

                                            if (eao.Element.SetParameterValue(parameterName, eao.Value) == true) {
                                                properlesChangedElements.Add(eao.Element); ;
                                            }

                                        }
                                        catch (Exception ex) {
                                        }

                                    }
                                    // When no element changed, neither EndTransaction(false,
                                    // false) nor the refresh runs; only the finally call ends the
                                    // transaction.
                                    if (properlesChangedElements != null && properlesChangedElements.Count > 0) {

                                        EndTransaction(false, false);

                                        // The returned flag tells RefreshDataLIGHT whether the
                                        // parameter is new to the grid. The refresh is limited to
                                        // this one parameter and to the elements actually changed.
                                        Boolean parameterWasNotKnown = AddToSelectedAndAllParametersIfNotExist(parameterName, properlesChangedElements);
                                        List<String> UpadateLightParameters = new List<String>();
                                        UpadateLightParameters.Add(parameterName);
                                        RefreshDataLIGHT(properlesChangedElements, UpadateLightParameters, parameterWasNotKnown);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
            }
            finally {
                // Runs on every path, also after EndTransaction(false, false) has already been
                // called on success.
                EndTransaction(true, false);
            }

            // Called even when the progress display was never shown, for example when gathering
            // failed.
            Utilities.ProgressUtilities.Hide(true);

            ExecuteUpdater = true;
        }


        /// <summary>
        /// Queues the host-mark copy under this control's modeless domain.
        /// </summary>
        public void menuItemCopyHostElementMark_Click(object sender, EventArgs e)
        {

            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(delegate
            {
                this.menuItemCopyHostElementMark_ClickTask(sender, e);
            }, this.ModelessDomainName
            );
        }

        /// <summary>
        /// Copies host marks into a text parameter. When gathering sets showForm, the parameter
        /// name is picked by the user instead of coming from the grid.
        /// </summary>
        public void menuItemCopyHostElementMark_ClickTask(object sender, EventArgs e)
        {

            ExecuteUpdater = false;


            String parameterName = null;
            List<Autodesk.Revit.DB.Element> elements = null;
            DataGridView lvwInfo = this.dataGridView;

            Boolean showForm = false;
            Category cat = null;
            // String storage type is requested. Unlike the area command, the transaction starts
            // only after gathering succeeds.
            if (FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(
                out showForm, ref cat, ref parameterName, ref elements, ref lvwInfo, DocumentHolder.CurrentProjectDocument, StorageType.String)) {

                try {
                    StartTransaction(Tallenex.Mui.Localization.GetString("menuItemCopyHostElementMark"));

                    if (showForm) {
                        // The picked name replaces any gathered one. A null or whitespace result
                        // ends the command without writing.
                        parameterName = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(DocumentHolder.CurrentProjectDocument, cat, "", ParameterType.Text, "", 0, 0, false, false);
                    }

                    if (!String.IsNullOrWhiteSpace(parameterName)) {
                        // An empty list with a known category is refilled from the selected grid
                        // rows of that category alone.
                        if (elements != null && elements.Count == 0 && cat != null)
                        {
                            elements = BIDGUI.Utils.BidDataUtils.GetSelectedElementsOfCategory(this.dataGridView, cat.Id.IntegerValue);
                        }
                        // As in the other commands, a single element widens to every element of
                        // its category in BidDataHolder.
                        if (elements != null && elements.Count == 1)
                        {
                            if (cat != null)
                            {
                                elements = BidDataHolder.GetAllElementsAsElementsForCategory(cat.Id.IntegerValue);
                            }
                        }
                        if (elements != null && elements.Count > 0) {
                            Utilities.ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                            // One call writes the whole list. On success all elements in the list
                            // are refreshed, not only those whose value changed.
                            if (FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMark(parameterName, elements) == true) {
                                EndTransaction(false, false);

                                Boolean parameterWasNotKnown = AddToSelectedAndAllParametersIfNotExist(parameterName, elements);
                                List<String> UpadateLightParameters = new List<String>();
                                UpadateLightParameters.Add(parameterName);
                                RefreshDataLIGHT(elements, UpadateLightParameters, parameterWasNotKnown);
                            }

                        }
                    }
                }
                catch (Exception ex) {
                }
                finally {
                    EndTransaction(true, false);
                }
            }

            Utilities.ProgressUtilities.Hide(true);

            ExecuteUpdater = true;
        }

        /// <summary>
        /// Queues the swing-direction task under this control's modeless domain.
        /// </summary>
        public void menuItemSetSwingDirection_Click(object sender, EventArgs e)
        {

            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(delegate
            {
                this.menuItemSetSwingDirection_ClickTask(sender, e);
            }, this.ModelessDomainName
            );
        }
        /// <summary>
        /// Writes swing direction into a text parameter. Parameter and element gathering follow the
        /// same steps as the host-mark command, including the refill and single-row widening.
        /// </summary>
        public void menuItemSetSwingDirection_ClickTask(object sender, EventArgs e)
        {

            ExecuteUpdater = false;

            String parameterName = null;
            List<Autodesk.Revit.DB.Element> elements = null;
            DataGridView lvwInfo = this.dataGridView;

            Boolean showForm = false;
            Category cat = null;
            if (FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(
                out showForm, ref cat, ref parameterName, ref elements, ref lvwInfo, DocumentHolder.CurrentProjectDocument, StorageType.String)) {

                try {
                    StartTransaction(Tallenex.Mui.Localization.GetString("menuItemSetSwingDirection"));

                    if (showForm) {
                        parameterName = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(DocumentHolder.CurrentProjectDocument, cat, "", ParameterType.Text, "", 0, 0, false, false);
                    }

                    if (!String.IsNullOrWhiteSpace(parameterName)) {
                        if (elements != null && elements.Count == 0 && cat != null)
                        {
                            elements = BIDGUI.Utils.BidDataUtils.GetSelectedElementsOfCategory(this.dataGridView, cat.Id.IntegerValue);
                        }
                        if (elements != null && elements.Count == 1)
                        {
                            if (cat != null)
                            {
                                elements = BidDataHolder.GetAllElementsAsElementsForCategory(cat.Id.IntegerValue);
                            }
                        }
                        if (elements != null && elements.Count > 0) {
                            // The element list goes in by ref, so the refresh uses whatever list
                            // Write leaves behind. This command neither shows nor hides the
                            // progress display.
                            if (Common.Controls.SwingDirection.SwingDirection.Write(DocumentHolder.CurrentProjectDocument, cat,
                                parameterName, ref elements))
                            {
                                EndTransaction(false, false);

                                Boolean parameterWasNotKnown = AddToSelectedAndAllParametersIfNotExist(parameterName, elements);
                                List<String> UpadateLightParameters = new List<String>();
                                UpadateLightParameters.Add(parameterName);
                                RefreshDataLIGHT(elements, UpadateLightParameters, parameterWasNotKnown);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                }
                finally {
                    EndTransaction(true, false);
                }
            }
            ExecuteUpdater = true;
        }

        /// <summary>
        /// Queues the orientation task under this control's modeless domain.
        /// </summary>
        public void menuItemCalculateOrientation_Click(object sender, EventArgs e)
        {

            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(delegate
            {
                this.menuItemCalculateOrientation_ClickTask(sender, e);
            }, this.ModelessDomainName
            );
        }
        /// <summary>
        /// Saves each element's orientation into a text parameter. Unlike the host-mark and swing
        /// commands, an empty list is not refilled from the selected rows of the category.
        /// </summary>
        public void menuItemCalculateOrientation_ClickTask(object sender, EventArgs e)
        {

            ExecuteUpdater = false;

            String parameterName = null;
            List<Autodesk.Revit.DB.Element> elements = null;
            DataGridView lvwInfo = this.dataGridView;

            Boolean showForm = false;
            Category cat = null;
            if (FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(
                out showForm, ref cat, ref parameterName, ref elements, ref lvwInfo, DocumentHolder.CurrentProjectDocument, StorageType.String)) {

                try {
                    StartTransaction(Tallenex.Mui.Localization.GetString("menuItemCalculateOrientation"));

                    if (showForm) {
                        parameterName = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(DocumentHolder.CurrentProjectDocument, cat, "", ParameterType.Text, "", 0, 0, false, false);
                    }

                    if (!String.IsNullOrWhiteSpace(parameterName)) {
                        if (elements != null && elements.Count == 1)
                        {
                            if (cat != null)
                            {
                                elements = BidDataHolder.GetAllElementsAsElementsForCategory(cat.Id.IntegerValue);
                            }
                        }
                        if (elements != null && elements.Count > 0) {
                            Utilities.ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                            List<Autodesk.Revit.DB.Element> properlesChangedElements = new List<Autodesk.Revit.DB.Element>();
                            // Elements are saved one at a time. Only those for which
                            // SaveElementOrientation returns true are refreshed; for example, 10
                            // elements with 7 successes refresh 7 rows.
                            foreach (Autodesk.Revit.DB.Element element in elements) {
                                if (FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationServices.SaveElementOrientation(element, parameterName) == true) {
                                    properlesChangedElements.Add(element);
                                }
                            }
                            if (properlesChangedElements != null && properlesChangedElements.Count > 0) {
                                EndTransaction(false, false);
                                Boolean parameterWasNotKnown = AddToSelectedAndAllParametersIfNotExist(parameterName, properlesChangedElements);
                                List<String> UpadateLightParameters = new List<String>();
                                UpadateLightParameters.Add(parameterName);
                                RefreshDataLIGHT(properlesChangedElements, UpadateLightParameters, parameterWasNotKnown);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                }
                finally {
                    EndTransaction(true, false);
                }
            }
            // Hidden after the finally block, whether or not any element was written.
            Utilities.ProgressUtilities.Hide(true);

            ExecuteUpdater = true;
        }

        /// <summary>
        /// Queues the hand/flip task under this control's modeless domain.
        /// </summary>
        public void menuItemWriteHandFlipOrientation_Click(object sender, EventArgs e)
        {

            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(delegate
            {
                this.menuItemWriteHandFlipOrientation_ClickTask(sender, e);
            }, this.ModelessDomainName
            );
        }
        /// <summary>
        /// Writes the hand/flip state into a text parameter using the same swing-direction writer.
        /// This overload takes extra arguments: localized texts for the not-flipped and flipped
        /// cases, two true flags, and the sender's string form.
        /// </summary>
        public void menuItemWriteHandFlipOrientation_ClickTask(object sender, EventArgs e)
        {

            ExecuteUpdater = false;

            String parameterName = null;
            List<Autodesk.Revit.DB.Element> elements = null;
            DataGridView lvwInfo = this.dataGridView;

            Boolean showForm = false;
            Category cat = null;
            if (FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(
                out showForm, ref cat, ref parameterName, ref elements, ref lvwInfo, DocumentHolder.CurrentProjectDocument, StorageType.String)) {

                try {
                    StartTransaction(Tallenex.Mui.Localization.GetString("menuItemWriteHandFlipOrientation"));

                    if (showForm) {
                        parameterName = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(DocumentHolder.CurrentProjectDocument, cat, "", ParameterType.Text, "", 0, 0, false, false);
                    }

                    if (!String.IsNullOrWhiteSpace(parameterName)) {

                        // Gathering is the same as for orientation. There is no refill of an empty
                        // list, and a single element widens to its whole category.
                        if (elements != null && elements.Count == 1)
                        {
                            if (cat != null)
                            {
                                elements = BidDataHolder.GetAllElementsAsElementsForCategory(cat.Id.IntegerValue);
                            }
                        }
                        if (elements != null && elements.Count > 0) {
                            // As with swing direction, elements are passed by ref and the whole
                            // resulting list is refreshed when Write returns true.
                            if (Common.Controls.SwingDirection.SwingDirection.Write(DocumentHolder.CurrentProjectDocument, cat,
                                parameterName, ref elements, Tallenex.Mui.Localization.GetString("globalCaptionNotFlippedMirrored"), Tallenex.Mui.Localization.GetString("globalCaptionFlippedMirrored"), true, sender.ToString(), true))
                            {
                                EndTransaction(false, false);

                                Boolean parameterWasNotKnown = AddToSelectedAndAllParametersIfNotExist(parameterName, elements);
                                List<String> UpadateLightParameters = new List<String>();
                                UpadateLightParameters.Add(parameterName);
                                RefreshDataLIGHT(elements, UpadateLightParameters, parameterWasNotKnown);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                }
                finally {
                    EndTransaction(true, false);
                }
            }

            ExecuteUpdater = true;
        }

        /// <summary>
        /// Queues the type replacement task under this control's modeless domain.
        /// </summary>
        public void menuItemReplaceType_Click(object sender, EventArgs e)
        {

            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(delegate
            {
                this.menuItemReplaceType_ClickTask(sender, e);
            }, this.ModelessDomainName
            );
        }
        /// <summary>
        /// Changes the type of the selected family instances. The values of the grid's selected
        /// columns are kept across the change by saving them before and restoring them after each
        /// type switch.
        /// </summary>
        public void menuItemReplaceType_ClickTask(object sender, EventArgs e)
        {
            ExecuteUpdater = false;
            try {
                List<Autodesk.Revit.DB.Element> elements =
                        BIDGUI.Utils.BidDataUtils.GetSelectedElements(this.dataGridView);
                if (elements != null && elements.Count > 0) {
                    // The selected column headers decide which parameter values are saved and
                    // restored. With no columns selected, the list of names may be empty.
                    List<String> parameternames = NordeMex.Utilities.DgvUtils.GetSelectedColumnsNames(this.dataGridView);
                    #region Checks if all Elements are Families
                    // The browser form only opens when CheckIfChangeTypeIsAvailable accepts the
                    // whole selection.
                    if (NordeMex.ElementUtils.ElementInfoUtils.CheckIfChangeTypeIsAvailable(elements)) {
                        CategoryBrowserForm formCategoryBrowser = new CategoryBrowserForm(null);
                        formCategoryBrowser.ShowKeepOldDimensionsCheckBox(false);
                        formCategoryBrowser.buttonEditFamilySetVisible(false);
                        formCategoryBrowser.buttonCloseVisible(true);
                        formCategoryBrowser.buttonOkVisible(true);

                        // The types offered come from the category of the first selected element.
                        formCategoryBrowser.InitializeForTypeChange(DocumentHolder.UiApp,
                                                                    elements[0].Category.Id, elements
                                                                   );
                        formCategoryBrowser.Text = Localization.GetString("menuItemReplaceElement");
                        if (formCategoryBrowser.ShowDialog() == DialogResult.OK) {
                            // The transaction starts only after OK and is named after the sender's
                            // string form. The finally block ends it on every path.
                            StartTransaction(sender.ToString());
                            if (formCategoryBrowser.SelectedElementId != null) {
                                // Shown only when not already visible, so an outer progress
                                // display is reused.
                                if (!Tallenex.Gui.Forms.Progress.IsShown) {
                                    FenveRex.Extentions.Utilities.ProgressUtilities.Show(Tallenex.Mui.Localization.GetString("globalCaptionProceedingData"), true);
                                }
                                List<ParameterInformation> parameterInformations = new List<ParameterInformation>();
                                Boolean changes = false;
                                foreach (Autodesk.Revit.DB.Element element in elements) {
                                    // Elements for which the chosen type is not valid are skipped.
                                    // Accepted elements are cast to FamilyInstance.
                                    if (element.IsValidType(formCategoryBrowser.SelectedElementId)) {
                                        // Instances already of the chosen type are left alone. For
                                        // example, with five selected and two already of that
                                        // type, three are changed.
                                        if (((Autodesk.Revit.DB.FamilyInstance)element).Symbol.Id !=
                                             formCategoryBrowser.SelectedElementId) // NOT MODIFY if the SelectedElementID ist equal to the FamilySymbol aka Type
                                        {
                                            // Values are saved before ChangeTypeId and restored by
                                            // name afterwards, so the selected columns keep their
                                            // values across the type switch.
                                            parameterInformations =
                                                ParameterInformation.SaveParameters(element as Autodesk.Revit.DB.FamilyInstance, parameternames);
                                            element.ChangeTypeId(formCategoryBrowser.SelectedElementId);
                                            ParameterInformation.RestoreParameterByName(element as Autodesk.Revit.DB.FamilyInstance, parameterInformations);
                                            changes = true;
                                        }
                                    }
                                }
                                // Without any change, the transaction is only ended in finally and
                                // no refresh runs. With changes, the whole selected list is
                                // refreshed, not only the changed instances.
                                if (changes) {
                                    EndTransaction(false, false);
                                    RefreshDataLightByUpdatingInfoAndSavedParameters(elements);
                                    FenveRex.Extentions.Utilities.ProgressUtilities.Hide(true);
                                }
                            }
                            #endregion   
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Unlike the other tasks, which discard exceptions silently, this one writes the
                // exception to the debug output.
                DebugUtils.WriteLine(" ReplaceFamilyType()  ", ex);
            }
            finally {
                EndTransaction(true, false);
            }

            FenveRex.Extentions.Utilities.ProgressUtilities.Hide(true);
            ExecuteUpdater = true;
        }

        /// <summary>
        /// Runs the same task as the replace-type item, so both menu entries behave the same.
        /// </summary>
        public void menuItemChangeType_Click(object sender, EventArgs e)
        {

            FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(delegate
            {
                this.menuItemReplaceType_ClickTask(sender, e);
            }, this.ModelessDomainName
            );
        }
    }
}
