/*
 * Connects the browser grid's context menu and cell editing to the open Revit document.
 * InitalizeMenuItems builds the menu items and hooks the menu's Opening event. On each opening,
 * GridContextMenu_Opening enables items and then hides separators that would show at the top,
 * bottom or in a row. Shared parameters are created from a dialog and then added to the
 * selected-parameter lists before a full grid reload. Cell formatting marks cells as read-only or
 * not schedulable using hidden per-row columns and the cached _schedulableFields. Cell edits are
 * written back to element parameters, through TaskExecutor when the form is modeless, and inside a
 * transaction this code opens when the document is not already modifiable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Utilities;
using Tallenex.Gui;
using System.Drawing;
using NordeMex.Geometry;
using Autodesk.Revit.DB.Electrical;
using FenveRex.Extentions.Common.Controls.DataReader;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.Migrate2013.Schedules;
using FenveRex.Extentions.Utilities;
using FenveRex.UnitUtilities;
using System.Xml.Serialization;
using System.IO;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using NordeMex.GlobalConstants;
using ModifyModlessFormControls = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Adds to the caller's hidden-column set the four bookkeeping columns that other handlers
        /// here read by name: the row's ElementInfoCS object, its set of editable parameter names,
        /// the unique id and the row-visible flag. Each name is added only when absent, so repeated
        /// calls leave the set unchanged. The method never replaces the set, so it would work
        /// without ref.
        /// </summary>
        public void AddCommonDependencyHiddenColumnsToList(ref HashSet<string> hiddenColumns)
        {
            if (!hiddenColumns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.ColumnName_UNIQUE_ID))
            {
                hiddenColumns.Add(GlobalConstantsBid.ColumnName_UNIQUE_ID);
            }
            if (!hiddenColumns.Contains(GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName);
            }
        }
            
        // Methods - event handlers:
        protected virtual void GridContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // enable/disable menu items:
            if (miDefineConnections != null)
            {
                // Runs only when the define-connections item exists, and keeps the current
                // selection for that item's later use.
                PrepareElementsForDefineConnection();
            }

            // Paste is enabled only when exactly one cell is selected and a copied cell block is
            // held in cells.
            miPaste.Enabled = SetMenuItemPaste();
            // SetMenuItemCalculateValue returns true unconditionally, so Calculate Value and Copy
            // Value are enabled on every opening.
            bool goodElementsType = SetMenuItemCalculateValue();
            miCalculateValue.Enabled = goodElementsType;

            // menuItemCopyValue is created in InitalizeMenuItems, so it is null only if that
            // method has not run.
            if (this.menuItemCopyValue != null)
            {
                this.menuItemCopyValue.Enabled = goodElementsType;
            }
            
            // customize:
            if (!this.aded)
            {
                // A separator goes in front of Calculate Value only once; aded blocks a second one
                // on later openings. When the item is not in the menu, the flag stays false and
                // the lookup is tried again on the next opening.
                if (this.bidBrowser.GridContextMenu.Items.ContainsKey("miCalculateValue"))
                {
                    int calculateValueIndex = this.bidBrowser.GridContextMenu.Items.IndexOfKey("miCalculateValue");
                    this.bidBrowser.GridContextMenu.Items.Insert(calculateValueIndex, new ToolStripSeparator());
                    this.aded = true;
                }
            }
            // The three passes only set Visible to false and nothing here makes a separator
            // visible again. A separator hidden during one opening stays hidden on later ones.
            RemoveFirstRedundantSeparator();
            RemoveDoubleSeparators();
            RemoveLastRedundantSeparator();
        }
        /// <summary>
        /// Hides a separator that would be the first thing shown. If item 0 is a separator, it is
        /// hidden directly. Otherwise the first separator is hidden when no item before it is
        /// Available. Example: [hidden A, Sep, B] gives index 1; A is not available, so Sep is
        /// hidden. Any exception, such as indexing an empty menu, leaves the menu as it is.
        /// </summary>
        private void RemoveFirstRedundantSeparator()
        {
            try
            {
                if (bidBrowser.GridContextMenu.Items[0] is ToolStripSeparator)
                {
                    bidBrowser.GridContextMenu.Items[0].Visible = false;
                }
                else
                {
                    bool firstAvailable = true;
                    // Available is checked rather than Visible. While the menu is still opening,
                    // Visible reads false for items whose parent is not yet shown, whereas
                    // Available reflects each item's own setting.
                    int firstMenuSeparatorIndex = NordeMex.Utilities.GuiControlUtils.GetFirstMenuSeparatorIndex(this.bidBrowser.GridContextMenu.Items);
                    for (int i = firstMenuSeparatorIndex - 1; i >= 0; i--)
                    {
                    if (this.bidBrowser.GridContextMenu.Items[i].Available) {
                        firstAvailable = false;
                        break;
                    }
                    }
                    if (firstAvailable)
                    {
                        bidBrowser.GridContextMenu.Items[firstMenuSeparatorIndex].Visible = false;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Mirror of RemoveFirstRedundantSeparator for the end of the menu. A trailing separator is
        /// hidden directly. Otherwise the last separator is hidden when no item after it is
        /// Available. Example: [A, Sep, hidden B] hides Sep. Exceptions leave the menu untouched.
        /// </summary>
        public void RemoveLastRedundantSeparator()
        {
            try
            {
                if (bidBrowser.GridContextMenu.Items[bidBrowser.GridContextMenu.Items.Count - 1] is ToolStripSeparator)
                {
                    bidBrowser.GridContextMenu.Items[bidBrowser.GridContextMenu.Items.Count - 1].Visible = false;
                }
                else
                {
                    bool lastAvailable = true;
                    int lastMenuSeparatorIndex = NordeMex.Utilities.GuiControlUtils.GetLastMenuSeparatorIndex(this.bidBrowser.GridContextMenu.Items);
                    for (int i = lastMenuSeparatorIndex + 1; i < this.bidBrowser.GridContextMenu.Items.Count; i++)
                    {
                    if (this.bidBrowser.GridContextMenu.Items[i].Available) {
                        lastAvailable = false;
                        break;
                    }
                    }
                    if (lastAvailable)
                    {
                        bidBrowser.GridContextMenu.Items[lastMenuSeparatorIndex].Visible = false;
                    }
                }

            }
            catch
            {
            }


        }
        /// <summary>
        /// For each separator at i, scans forward. Every later separator met before an available
        /// non-separator item causes separator i to be hidden. The scan stops at the first
        /// available non-separator. Example: [Sep0, hidden X, Sep2, Y] hides Sep0 (Sep2 is reached
        /// before Y), while Sep2 survives because Y follows it. In a run of separators, only the
        /// last keeps its state. Items are tested by type, not visibility, so an already hidden
        /// separator still counts.
        /// </summary>
        public void RemoveDoubleSeparators()
        {
            try
            {
                // The outer loop stops one short of the end because a separator in the last slot
                // has nothing after it to compare against.
                for (int i = 0; i < this.bidBrowser.GridContextMenu.Items.Count - 1; i++)
                {
                    if (this.bidBrowser.GridContextMenu.Items[i] is ToolStripSeparator)
                    {
                        for (int j = i + 1; j < this.bidBrowser.GridContextMenu.Items.Count; j++)
                        {

                            if (this.bidBrowser.GridContextMenu.Items[j] is ToolStripSeparator)
                            {
                                this.bidBrowser.GridContextMenu.Items[i].Visible = false;
                            }
                            else
                            {
                                if (this.bidBrowser.GridContextMenu.Items[j].Available)
                                {
                                    break;
                                }
                            }
                        }

                    }
                }
            }
            catch
            {
            }


        }
        /// <summary>
        /// Applies no element-type check and always reports true.
        /// </summary>
        private bool SetMenuItemCalculateValue()
        {
            bool goodElementsType = true;
            return goodElementsType;
        }
            
        /// <summary>
        /// Builds the create-shared-parameter item. When the select-column item exists at index n,
        /// the new item and then a separator are both inserted at n-1. The separator pushes the new
        /// item down, so the order becomes separator, new item, previous item, select column.
        /// Example: select column at 5 puts the separator at 4, the new item at 5 and select column
        /// at 7. With no select-column item, the new item is appended at the end.
        /// </summary>
        private void InitializeCreateSharedParametersMenuItem()
        {
            this.menuItemCreateSharedParameters = new ToolStripMenuItem();
            this.menuItemCreateSharedParameters.Name = "menuItemCreateSharedParameters";
            this.menuItemCreateSharedParameters.Size = new System.Drawing.Size(203, 22);
            this.menuItemCreateSharedParameters.Text = Localization.GetString("globalCaptionCreateNewSharedParameter");
            if (this.bidBrowser.GridContextMenu.Items.ContainsKey("menuItemSelectColumn"))
            {
                int index = this.bidBrowser.GridContextMenu.Items.IndexOfKey("menuItemSelectColumn");
                this.bidBrowser.GridContextMenu.Items.Insert(index - 1, this.menuItemCreateSharedParameters);
                this.bidBrowser.GridContextMenu.Items.Insert(index - 1, new ToolStripSeparator());
            }
            else
            {
                this.bidBrowser.GridContextMenu.Items.Add(this.menuItemCreateSharedParameters);
            }
            this.menuItemCreateSharedParameters.Click += new EventHandler(this.menuItemCreateSharedParameters_Click);
        }
        private void menuItemCreateSharedParameters_Click(object sender, EventArgs e)
        {
            // The Revit work runs through TaskExecutor, which handles both modal and modeless
            // hosting forms.
            ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => this.menuItemCreateSharedParameters_Click_Task(sender, e));
        }
        public void menuItemCreateSharedParameters_Click_Task(object sender, EventArgs e)
        {
            // Nothing happens when no categories are selected. The new parameter is bound to
            // exactly these categories.
            List<Category> categories = GetSelectedElementsCategories();
            if (categories != null && categories.Count > 0)
            {
                Transaction tx = null;
                try
                {
                    // Unit-grouped parameter types and the shared parameters already present in
                    // the document feed the dialog's choices.
                    var unitParameterTypes = UnitTypeEnumerator.GetGroupedParameterTypesByUnitGroup(uiApp.ActiveUIDocument.Document);
                    Dictionary<string, SharedParameterInfo> existingsharedDefinitionFiles = SharedParameterInfo.GetExistingSharedParameters(uiApp.ActiveUIDocument.Document, false);



                    FormAddSharedParameter addForm = new FormAddSharedParameter(uiApp.ActiveUIDocument.Document, existingsharedDefinitionFiles, unitParameterTypes);

                    // Proceeds only on OK with a parameter chosen. Cancel opens no transaction, so
                    // the finally block has nothing to roll back.
                    if (addForm.ShowDialog() == DialogResult.OK && (addForm.ParameterForCreation != null))
                    {
                        System.Windows.Forms.Form frm = this.FindForm();
                        // A modeless form opens its own transaction here; so does a modal form
                        // when no transaction is open.
                        if (!frm.Modal || !uiApp.ActiveUIDocument.Document.IsModifiable)
                        {
                            tx = new Transaction(uiApp.ActiveUIDocument.Document);
                            tx.Start(Localization.GetString("globalCaptionCreateNewSharedParameter"));
                        }



                        // The defaults are the add-in's own shared parameter file, a group named
                        // after the component, hide true and create false. They are replaced only
                        // when the dialog settings opt out of the general file, give a non-blank
                        // file and group, and the file exists. Any exception while checking keeps
                        // the defaults.
                        string file = SharedParameters.tools4RevitSharedFile;
                        string group = ConfigAppDomain.GetComponentDisplayName();

                        bool hide = true, create = false;
                        try
                        {
                            if (addForm.Settings != null
                                && !addForm.Settings.UseGeneral
                                && !string.IsNullOrWhiteSpace(addForm.Settings.File)
                                && !string.IsNullOrWhiteSpace(addForm.Settings.Group)
                                && File.Exists(addForm.Settings.File))
                            {
                                file = addForm.Settings.File;
                                group = addForm.Settings.Group;
                                hide = false;
                                create = true;
                            }
                        }
                        catch { }




                        // Holds one definition, keyed by the new parameter's name. The last
                        // constructor argument is the negation of Instance, which separates type
                        // parameters from instance parameters.
                        Dictionary<string, SharedParameters.Definition> definitions = new Dictionary<string, SharedParameters.Definition>();
                        Autodesk.Revit.DB.CategorySet categorySet = new CategorySet();
                        foreach (Category cat in categories)
                        {
                            categorySet.Insert(cat);
                        }
                        definitions[addForm.ParameterForCreation.Name] = new SharedParameters.Definition(addForm.ParameterForCreation.Name, addForm.ParameterForCreation.ParameterType, categorySet, addForm.ParameterForCreation.ParameterGroup, true, !addForm.ParameterForCreation.Instance);

                        // The hide and create flags computed above are passed through together
                        // with the chosen file and group.
                        SharedParameters.CreateSharedParametersNew(uiApp.ActiveUIDocument.Document, file, group, definitions, false, hide, create, true, false, false);

                        // The storage type is worked out from _allElements after creation, so that
                        // later grid code knows which value type the new column holds.
                        addForm.ParameterForCreation.StorageType = ParameterInfo.GetStorageType(_allElements, addForm.ParameterForCreation);



                        // CreatedParameters and ExistingParameters are read from SharedParameters
                        // after the call. Only when at least one is non-blank is the transaction
                        // committed and the grid updated. Otherwise finally rolls back the
                        // transaction this method opened.
                        string createdParameters = SharedParameters.CreatedParameters;
                        string existingParameters = SharedParameters.ExistingParameters;
                        if (!string.IsNullOrWhiteSpace(createdParameters)
                            || !string.IsNullOrWhiteSpace(existingParameters))
                        {
                            if (tx != null && tx.GetStatus() == TransactionStatus.Started)
                            {
                                tx.Commit();
                            }
                            String s = String.Empty;
                            // An empty list is shown as a dash line, so both headings in the
                            // message always have content.
                            if (string.IsNullOrEmpty(existingParameters))
                            {
                                existingParameters = existingParameters + " - \n";
                            }
                            s = s + string.Format(Localization.GetString("messageSharedParametersExist"), existingParameters);
                            s = s + "\n";
                            if (string.IsNullOrEmpty(createdParameters))
                            {
                                createdParameters = createdParameters + " - \n";
                            }
                            s = s + string.Format(Localization.GetString("messageSharedParametersCreatedNew"), createdParameters);

                            if (!string.IsNullOrEmpty(s))
                            {
                                MessageBox.Show(s, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }


                            // The new parameter joins both selected-parameter lists before the
                            // full reload, so the reload builds a column for it.
                            AddToSelectedParameters(addForm.ParameterForCreation);
                            AddToSelectedParametersInfoList(addForm.ParameterForCreation);

                            this.RefreshDataHEAVY(false, false);
                        }

                    }


                }
                catch { }
                finally
                {

                    // Rolls back whenever this method's transaction is still open, either after an
                    // exception or when neither parameter list came back non-blank.
                    if (tx != null && tx.GetStatus() == TransactionStatus.Started)
                    {
                        tx.RollBack();
                    }
                }
            }
        }

        /// <summary>
        /// Adds pi under parameterName only when that key is missing and pi is not null.
        /// Schedulable fields are refreshed even when nothing was added.
        /// </summary>
        public void AddToAllParametersIfNeeded(String parameterName, ParameterInfo pi) {
            if (!this.allParameters.Any(d => d.Key == parameterName) && pi != null) {
                allParameters.Add(parameterName, pi);
            }
            RefreshSchedulableFieldsIfNeeded();
        }
            
        /// <summary>
        /// Every item is always created, so its field is never null after this runs. Each item is
        /// wired and added to the menu only when its Include flag is set. Otherwise it stays
        /// detached, and Enabled changes made in GridContextMenu_Opening have no visible effect.
        /// </summary>
        private void InitalizeMenuItems()
        {
            this.bidBrowser.GridContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.GridContextMenu_Opening);
            this.bidBrowser.GridContextMenu.Items["menuItemChangeValue"].Text = Localization.GetString("menuItemChangeSelectedParameters");

            this.miCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.miCopy.Name = "miCopy";
            this.miCopy.Size = new System.Drawing.Size(203, 22);
            this.miCopy.Text = Localization.GetString("menuItemCopy");
            if (this.IncludeCopy)
            {
                this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
                // The shortcut is set only on an item that is attached to the menu.
                this.miCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
                this.bidBrowser.GridContextMenu.Items.Add(this.miCopy);
            }

            this.miPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.miPaste.Name = "miPaste";
            this.miPaste.Size = new System.Drawing.Size(203, 22);
            this.miPaste.Text = Localization.GetString("menuItemPaste");
            if (this.IncludePaste)
            {
                this.miPaste.Click += new System.EventHandler(this.miPaste_Click);
                this.miPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
                this.bidBrowser.GridContextMenu.Items.Add(this.miPaste);
            }

            this.menuItemCopyValue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCopyValue.Name = "menuItemCopyValue";
            this.menuItemCopyValue.Size = new System.Drawing.Size(203, 22);
            this.menuItemCopyValue.Text = Localization.GetString("menuItemCopyValue");
            if (this.IncludeCopyValue)
            {
                this.menuItemCopyValue.Click += new System.EventHandler(this.menuItemCopyValue_Click);
                this.bidBrowser.GridContextMenu.Items.Add(this.menuItemCopyValue);
            }

            this.miCalculateValue = new System.Windows.Forms.ToolStripMenuItem();
            this.miCalculateValue.Name = "miCalculateValue";
            // Name is the key that GridContextMenu_Opening looks up with ContainsKey and
            // IndexOfKey to place its one-time separator.
            this.miCalculateValue.Tag = "miCalculateValue";
            this.miCalculateValue.Size = new System.Drawing.Size(203, 22);
            this.miCalculateValue.Text = Localization.GetString("menuItemCalculateValue");
            if (this.IncludeCalculateValue)
            {
                // The click handler is chosen once, from the static formulas flag at
                // initialization. Changing the flag later does not rewire the item.
                if (!MultiConfigurationController2.includeFormulasForCalculatingValue)
                {
                    this.miCalculateValue.Click += new System.EventHandler(this.miCalculateValue_Click_NEW);
                }
                else
                {
                    this.miCalculateValue.Click += new System.EventHandler(this.miCalculateValue_Click_WithFormulasPersistance);
                }
                this.bidBrowser.GridContextMenu.Items.Add(this.miCalculateValue);
            }

            // TEST CODE FOR ADDING ADDITIONAL MENU ITEMS:
            if(this.FindForm() is MODIFY2_TEST &&  ((MODIFY2_TEST)this.FindForm())._createAdditionalMenuForDataReader)
            {
                // The index is taken before the new item exists, and the item is inserted directly
                // after the first separator.
                int firstMenuSeparatorIndex =  NordeMex.Utilities.GuiControlUtils.GetFirstMenuSeparatorIndex(this.BidBrowser.GridContextMenu.Items);

                this.menuItemShowGeneralParameterCreationForm = new System.Windows.Forms.ToolStripMenuItem();
                this.menuItemShowGeneralParameterCreationForm.Name = "menuItemShowGeneralParameterCreationForm";
                this.menuItemShowGeneralParameterCreationForm.Size = new System.Drawing.Size(203, 22);
                this.menuItemShowGeneralParameterCreationForm.Text = Localization.GetString("menuItemShowGeneralParameterCreationForm");
                this.menuItemShowGeneralParameterCreationForm.Click += new EventHandler(this.menuItemShowGeneralParameterCreationForm_Click);

                this.BidBrowser.GridContextMenu.Items.Insert(firstMenuSeparatorIndex + 1, this.menuItemShowGeneralParameterCreationForm);
            }
        }

        /// <summary>
        /// Stores the selection only when ManageDefineConnectionActivation accepts it. Otherwise
        /// the previously stored set is kept.
        /// </summary>
        private void PrepareElementsForDefineConnection()
        {
            HashSet<ElementInfoCS> elements = GetSelectedElementInfoCSs();
            if (this.ManageDefineConnectionActivation(elements))
            {
                this.selectedElementsForDefineConnection = elements;
            }
        }
        /// <summary>
        /// Returns false for zero or several selected cells, or when no copied cells are held.
        /// </summary>
        private bool SetMenuItemPaste()
        {
            if (this.bidBrowser.DataGridView.SelectedCells.Count != 1 || this.cells == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Formats each cell from two hidden per-row columns: the set of editable parameter names
        /// and the row's ElementInfoCS. Any failure, such as a missing hidden column or a null
        /// value, leaves the default formatting.
        /// </summary>
        public void DataGridView_CellFormattingSchedule(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                DataGridView dgv = (DataGridView)sender;
                // These columns are the ones AddCommonDependencyHiddenColumnsToList keeps hidden.
                // A missing column throws and is caught by the outer handler.
                HashSet<string> hashSet = (HashSet<string>)dgv.Rows[e.RowIndex].Cells[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName].Value;
                ElementInfoCS editableInfoCS = (ElementInfoCS)dgv.Rows[e.RowIndex].Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;
                
                //Manage READ ONLY CELLS:
                if (!hashSet.Contains(dgv.Columns[e.ColumnIndex].Name) || editableInfoCS.ReadOnly)
                {
                    // A cell becomes grey and read-only when its column is not in the row's
                    // editable set or the element is read-only. Columns that are already read-only
                    // keep their own style.
                    if (!dgv.Columns[e.ColumnIndex].ReadOnly)
                    {
                        e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                        dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                    }
                }

                //Manage not scheduleable fields
                try
                {
                    // Grouped columns are matched to groupingParameters by name. The first
                    // matching colour returns at once, so not-schedulable takes priority over
                    // not-filterable and the selected-parameter check below is skipped.
                    if (this.bidBrowser.GroupFields.Contains(dgv.Columns[e.ColumnIndex].Name))
                    {
                        try
                        {
                            foreach (var kvp in this.groupingParameters)
                            {
                                if (kvp.Value.Name == dgv.Columns[e.ColumnIndex].Name)
                                {
                                    if (this._schedulableFields.Where(sf => sf.ParameterId.IntegerValue == kvp.Value.ParameterId).Count() == 0)
                                    {
                                        e.CellStyle.BackColor = notSchedulableFieldColor;
                                        return;
                                    }

                                    if (GlobalConstantsBid.ScheduleNoFiltersparameters.Contains(kvp.Value.ParameterId))
                                    {
                                        e.CellStyle.BackColor = GlobalColorValues.NotFilterableSchedulaleFieldColor;
                                        return;
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    // Matches selected parameters by column name and colours the cell when no
                    // schedulable field has that parameter id. A match that is schedulable does
                    // not stop the scan.
                    foreach (var parInfo in this.SelectedParametersInfoList)
                    {
                        if (parInfo.Name == dgv.Columns[e.ColumnIndex].Name)
                        {
                            if (this._schedulableFields.Where(sf => sf.ParameterId.IntegerValue == parInfo.ParameterId).Count() == 0)
                            {
                                e.CellStyle.BackColor = notSchedulableFieldColor;
                                break;
                            }
                        }
                    }


                }
                catch { }
            }
            catch { }

        }

        /// <summary>
        /// Reads the parameter from the first element only. An empty list or a missing parameter
        /// adds nothing. Schedulable fields are refreshed in every case.
        /// </summary>
        public void AddToAllParametersIfNeeded(String parameterName, List<Element> elements)
        {
            if (!this.allParameters.Any(d => d.Key == parameterName) && elements.Count > 0)
            {
                Parameter parameter = ParameterUtils.GetParameter(elements[0], parameterName);
                if (parameter != null)
                {
                    ParameterInfo pi = new ParameterInfo(parameter, true);
                    allParameters.Add(parameterName, pi);
                }
            }
            RefreshSchedulableFieldsIfNeeded();
        }
        /// <summary>
        /// Adds the info under its own name when that name is absent. A null argument throws on the
        /// Name lookup.
        /// </summary>
        public void AddToAllParametersIfNeeded(ParameterInfo parameterInfo)
        {
            if (!this.allParameters.Any(d => d.Key == parameterInfo.Name))
            {
                allParameters.Add(parameterInfo.Name, parameterInfo);
            }
            RefreshSchedulableFieldsIfNeeded();
        }
        /// <summary>
        /// Runs only after _schedulableFields has been loaded once. It opens a transaction named
        /// "rollback", commits it empty, starts it again, queries the fields and finally rolls
        /// back, so nothing done during the query is kept. With more than one selected category,
        /// the query uses InvalidElementId. With exactly one, it uses that category's id. With
        /// none, First throws and the old fields are kept. If the transaction cannot start, for
        /// example because one is already open, the later RollBack fails silently.
        /// </summary>
        private void RefreshSchedulableFieldsIfNeeded()
        {
            try
            {
                if (this._schedulableFields != null)
                {
                    //NEW SOLUTION FOR REFRESHING THE SCHEDULABLEFIELDS CALCULATED BY THE CATEGORIES:
                    Transaction tx = null;
                    try
                    {
                        tx = new Transaction(uiApp.ActiveUIDocument.Document, "rollback");
                        tx.Start();
                        tx.Commit();
                        tx.Start();
                    }
                    catch { }
                    try
                    {
                        if (this.SelectedCategories.Count > 1)
                        {
                            this._schedulableFields = FenveRex.Extentions.Migrate2013.Schedules.ScheduleManager.GetCategorySchedulableFields(this.uiApp.ActiveUIDocument.Document, ElementId.InvalidElementId);
                        }
                        else
                        {
                            this._schedulableFields = FenveRex.Extentions.Migrate2013.Schedules.ScheduleManager.GetCategorySchedulableFields(this.uiApp.ActiveUIDocument.Document, this.SelectedCategories.First().Id);
                        }
                    }
                    catch { }
                    try
                    {
                        tx.RollBack();
                    }
                    catch { }
                }
            }
            catch { }

        }

        /// <summary>
        /// A modeless form routes the edit through TaskExecutor and a modal form handles it
        /// directly. If the form lookup or the executor throws, such as when the control has no
        /// parent form, the edit is applied directly.
        /// </summary>
        public void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {

            System.Windows.Forms.Form frm = this.FindForm();
            try
            {
                if (!frm.Modal)
                {

                    ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => this.DataGridView_CellValueChangedTask(sender, e));
                }
                else
                {
                    DataGridView_CellValueChangedTask(sender, e);
                }
            }
            catch
            {
                DataGridView_CellValueChangedTask(sender, e);
            }

        }
        public void DataGridView_CellValueChangedTask(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index means a header cell, which has no element behind it.
            if (e.RowIndex < 0)
            {
                return;
            }
           
            // get data grid view row:
            DataGridViewRow row = null;
            try
            {
                row = this.bidBrowser.DataGridView.Rows[e.RowIndex];
            }
            catch { }
            
            if (row == null)
            {
                return;
            }
           
            // Edits on read-only rows are ignored. The formatting handler already marks those
            // cells read-only.
            ElementInfoCS elementInfoCS = (ElementInfoCS)row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;
            if(elementInfoCS.ReadOnly)
            {
                return;
            }
            Element element = elementInfoCS.Element;
            // Each column is named after the parameter it shows, so the name is used for the
            // parameter lookup.
            string parameterName = this.bidBrowser.DataGridView.Columns[e.ColumnIndex].Name;

            if (element != null)
            {
                Parameter parameter = ParameterUtils.GetParameter(element, parameterName);
                if (parameter != null)
                {
                    Transaction tx = null;
                    System.Windows.Forms.Form frm = this.FindForm();
                    // This method opens its own transaction only for a modeless form or when
                    // TryToUseTransactionForChangeValue is set, and only when the document is not
                    // already modifiable. Otherwise the Set calls rely on a transaction that is
                    // already open. If none is open they throw, and the catch reloads the grid.
                    if (!frm.Modal || TryToUseTransactionForChangeValue)
                    {
                        if (!uiApp.ActiveUIDocument.Document.IsModifiable)
                        {
                            tx = TransactionUtilities.Start(uiApp.ActiveUIDocument.Document, frm.Text);
                        }
                    }
                    try
                    {
                        // Casts follow the storage type: Boolean for yes/no, int, double or
                        // string. A cell value of another type makes the cast throw, which sends
                        // control to the catch.
                        if (!(row.Cells[e.ColumnIndex].Value is System.DBNull))
                        {
                            switch (parameter.StorageType)
                            {
                                case StorageType.Integer:
                                    if (parameter.Definition.ParameterType == ParameterType.YesNo)
                                    {
                                        // Yes/no parameters are stored as integers, with false as
                                        // 0 and true as 1.
                                        parameter.Set(((Boolean)row.Cells[e.ColumnIndex].Value == false ? 0 : 1));
                                    }
                                    else
                                    {
                                        parameter.Set((int)row.Cells[e.ColumnIndex].Value);
                                    }
                                    break;
                                case StorageType.Double:
                                    // The grid holds values in display units. They are converted
                                    // to internal units with the parameter's DisplayUnitType
                                    // before Set. ElementId storage has no case and is left
                                    // unchanged.
                                    double numericValue = MyUnit.CovertToAPI((double)row.Cells[e.ColumnIndex].Value, parameter.DisplayUnitType);
                                    parameter.Set(numericValue);
                                    break;
                                case StorageType.String:
                                    parameter.Set((String)row.Cells[e.ColumnIndex].Value);
                                    break;
                            }
                        }
                        else
                        {
                            // A cleared cell (DBNull) sets integers to 0, doubles to a converted 0
                            // and strings to empty. Yes/no parameters keep their current value.
                            switch (parameter.StorageType)
                            {
                                case StorageType.Integer:
                                    if (parameter.Definition.ParameterType == ParameterType.YesNo)
                                    {
                                    }
                                    else 
                                    {
                                        parameter.Set(0);
                                    }
                                    break;
                                case StorageType.Double:
                                    double numericValue = MyUnit.CovertToAPI(0, parameter.DisplayUnitType);
                                    parameter.Set(numericValue);
                                    break;
                                case StorageType.String:
                                    parameter.Set("");
                                    break;
                            }
                        }
                        // Regenerates and refreshes the active view before committing, so the
                        // change shows up while the transaction is still open.
                        DocumentRefreshUtils.RegenerateWithRefreshActiveView(uiApp.ActiveUIDocument);
                        
                        if (tx != null)
                        {
                            TransactionUtilities.Commit(tx);
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while setting the value rolls back this method's own
                        // transaction. The exception is swallowed, and the grid is reloaded from
                        // the model so it shows the stored value.
                        if (tx != null)
                        {
                            TransactionUtilities.RollBack(tx);
                        }
                        try
                        {
                            this.RefreshDataHEAVY(false, false);
                        }
                        catch { }
                    }

                }
            }
        }
        public void menuItemCopyValue_Click(object sender, EventArgs e)
        {
            // Uses the same TaskExecutor route as the other menu handlers, so copying a value
            // works the same from modal and modeless forms.
            ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => this.menuItemCopyValue_ClickTask(sender, e));
        }
    }
}
