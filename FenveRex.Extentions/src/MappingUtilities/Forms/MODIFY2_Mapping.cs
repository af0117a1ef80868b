/*
 * Shows a Revit element grid in which the user links each element to an entry chosen from
 * per-column drop-down lists, and saves those links in the active document. The caller sets the
 * public fields first: mapping columns, category ids, schema and field names, and the persistence
 * GUID. Then it calls ShowDialog or ShowDialog2. ShowDialog2 fills the element browser, replaces
 * each mapping column's cells with combo boxes, loads stored links into the rows, and opens the
 * modal dialog. On OK, every row that has at least one pick is gathered into a new MappingInfo and
 * serialized through MappingProjectInfoPersistance. Window position, size and splitter distance
 * are kept in static fields, so every instance in the process shares them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex;
using NordeMex.ElementExtentions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Interfaces;
using NordeMex.Utilities;
using NordeMex.Global;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.Common;
using NordeMex.GlobalConstants;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using FenveRex.Extentions.MappingUtilities.Persistance;
using Microsoft.Win32;

namespace FenveRex.Extentions.MappingUtilities.Forms
{    
    /// <summary>
    /// The form carries the mapping grid and its OK, Cancel and Adjust View buttons, and implements
    /// F1Help through OpenHelp.
    /// </summary>
    public class MODIFY2_Mapping : System.Windows.Forms.Form, F1Help
    {
        protected Autodesk.Revit.UI.UIApplication uiApp;
        public string BidLibraryLocation;
        /// <summary>
        /// Set only by buttonAdjustView_Click, to FormExitCodes.OptimizeView, when the form is
        /// modal; the caller can read it after the dialog closes.
        /// </summary>
        public FormExitCodes ExitCode;
        /// <summary>
        /// When null, each setup step builds a fresh controller from the parameters file name;
        /// otherwise this instance is re-initialised with that name and reused.
        /// </summary>
        public ElementInfoControlerModify2 FormController;
        public Common.Controls.Modify2.Controllers.MultiConfigurationController2 FormMultiConfigurationController;
        /// <summary>
        /// Filled through a ref argument by elementBrowser.Init and appended to the window title
        /// unless it is blank or the global default.
        /// </summary>
        string selectedCategoriesName;
        /// <summary>
        /// Category ids that limit the browser; they are converted to ElementId in ShowDialog and
        /// passed to elementBrowser.Init in ShowDialog2.
        /// </summary>
        public HashSet<int> CategoryIds;
        /// <summary>
        /// When true, Adjust View on a modal form minimizes it instead of closing it.
        /// </summary>
        public bool MinimizeFormOnAdjustView;
        /// <summary>
        /// When true, every activation of the form reselects the browser's elements in the project.
        /// </summary>
        public bool RefreshActiveViewAfterFormIsActivated;
        private List<ParameterInfo> FormDefaultParameters;
        /// <summary>
        /// Each entry describes one extra grid column (AdditionalColumn) and the list of choices
        /// (ElementsForColumn) offered in that column's combo cells.
        /// </summary>
        public List<MappingColumnData> mappingColumnData { get; set; }
        /// <summary>
        /// Read in the Shown handler; when true the browser restores its saved state once the form
        /// is visible.
        /// </summary>
        public bool RestoreState = false;
        /// <summary>
        /// The four Mapping_ fields must be set before ShowDialog2, because
        /// InitializeMappingPersistance passes them to the persistence lookup and copies them onto
        /// the persistence object.
        /// </summary>
        public string Mapping_SchemaName;
        public string Mapping_FieldName;
        public string Mapping_Documentation;
        public Guid Mapping_Persistance_GUID;
        public string CodeID;
        /// <summary>
        /// Created in InitializeMappingPersistance and written in buttonOK_Click; _mappingInfo
        /// holds the links read back from the document.
        /// </summary>
        private MappingProjectInfoPersistance _mappingPersistance;
        private MappingInfo _mappingInfo;

        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Button buttonAdjustView;
        public System.Windows.Forms.Button buttonCancel;
        public System.Windows.Forms.Button buttonOK;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanelSuper;
        public ElementBrowserModify2 elementBrowser;

        /// <summary>
        /// Localization runs only outside the designer. It overwrites the default button texts set
        /// in InitializeComponent.
        /// </summary>
        public MODIFY2_Mapping()
        {
            InitializeComponent();

            if (!this.DesignMode)
            {
                Localization.SetControlsText(this);

                Localization.SetControlText(elementBrowser.bidBrowser);

                this.buttonAdjustView.Text = Localization.GetString("buttonAdjustView");
                this.buttonCancel.Text = Localization.GetString("buttonCancel");
                this.buttonOK.Text = Localization.GetString("buttonOK");
            }
        }


        /// <summary>
        /// Prepares the controller and category preselection, then hands over to ShowDialog2. The
        /// returned group flags from GetAgregattedGroups are not kept here; that call still
        /// initialises FormController when it is set.
        /// </summary>
        internal DialogResult ShowDialog(UIApplication externaluiApp, List<Document> AllDocuments, List<ElementInfoCS> AllElements, HashSet<ElementInfoCS> InitialElements, string categorySelectedParameterXmlFile)
        {
            GetAgregattedGroups(categorySelectedParameterXmlFile);

            ElementInfoControlerModify2 controler = null;

            if (this.FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }
            else
            {
                controler = this.FormController;
                controler.Init("grouping_" + categorySelectedParameterXmlFile, categorySelectedParameterXmlFile);
            }
            Common.Controls.DataSerializations.ElementFilter filter;
            ElementFilterSelected filterSelectedForm;
            controler.GetFilter(out filter, out filterSelectedForm);

            // Integer ids are converted one by one; an id whose conversion throws is skipped, so
            // the remaining ones are still preselected.
            if (this.CategoryIds != null && this.CategoryIds.Count > 0)
            {
                HashSet<ElementId> categories = new HashSet<ElementId>();
                foreach (int i in CategoryIds)
                {
                    try
                    {
                        categories.Add(new ElementId(i));
                    }
                    catch
                    {
                    }
                }
                elementBrowser.SetSelectedCategories(AllDocuments, categories);
            }

            return ShowDialog2(externaluiApp, AllDocuments, AllElements, InitialElements, categorySelectedParameterXmlFile);
        }

        /// <summary>
        /// The order matters here. The browser must be initialised and bound before the combo cells
        /// are assigned, and persistence must be loaded before AssignDefaultValues reads
        /// _mappingInfo. The progress indicator is hidden on every return path before the dialog
        /// opens.
        /// </summary>
        public DialogResult ShowDialog2(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, string categorySelectedParametersXmlFile)
        {
            Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);
            Progress.ProgressMargue();

            this.uiApp = uiApp;

            // This first Init takes only the parameters file; the full Init with documents and
            // elements follows once the controller and extra columns are set.
            elementBrowser.Init(categorySelectedParametersXmlFile);
            elementBrowser.BidLibraryLocation = this.BidLibraryLocation;

            if (this.FormController == null)
            {
                elementBrowser.controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                elementBrowser.controler = this.FormController;
                ElementInfoControlerModify2 controler = elementBrowser.controler as ElementInfoControlerModify2;
                if (controler != null)
                {
                    controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
                }
            }

            // Extra columns must be given to the browser before the full Init, which builds the
            // table with them.
            if (mappingColumnData != null && mappingColumnData.Count > 0)
            {
                this.elementBrowser.AdditionalSpecialColumns = mappingColumnData.Select(mCD => mCD.AdditionalColumn)?.ToList();
            }

            // A false result means the browser could not be filled. The dialog is then never shown
            // and Cancel is returned.
            if (elementBrowser.Init(uiApp, allDocuments, elements, selectedElements, this.CategoryIds, true, ref selectedCategoriesName, false) == false)
            {
            if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                return DialogResult.Cancel;
            }

            // For example, with selectedCategoriesName "Walls", the caption becomes the current
            // caption plus FormCaptionSeparator plus "Walls".
            if (string.IsNullOrWhiteSpace(selectedCategoriesName) == false && selectedCategoriesName != GlobalConstantsBid.Default_Global)
            {
                this.Text = string.Concat(this.Text, GlobalConstantsBid.FormCaptionSeparator, selectedCategoriesName);
            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            // Only controllers that implement IModifyElementsController2 get the browser
            // reference; other controller types are left as they are.
            if (this.elementBrowser.controler is IModifyElementsController2 controleris)
            {
                controleris.InitController(ref this.elementBrowser);
            }

            // The formulas file is opened only when the multi-configuration controller already has
            // a formulas controller.
            if (FormMultiConfigurationController != null)
            {
                FormMultiConfigurationController.InitController(ref elementBrowser, true);

                if(FormMultiConfigurationController._formulasController != null)
                {
                    FormMultiConfigurationController.OpenFormulasByCurrentSelectedParametersFile();
                }
            }

            // CellFormatting and CellBeginEdit together decide which cells are editable. Binding
            // completion reassigns combo cells, and the click and dirty-state handlers let combo
            // selections commit.
            this.elementBrowser.CellFormatting += elementBrowser_CellFormatting;
            this.elementBrowser.CellBeginEdit += elementBrowser_CellBeginEdit;

            this.elementBrowser.bidBrowser.dataGridView.CellClick += dataGridView_CellClick;
            this.elementBrowser.bidBrowser.dataGridView.CurrentCellDirtyStateChanged += dataGridView_CurrentCellDirtyStateChanged;
            this.elementBrowser.bidBrowser.dataGridView.DataBindingComplete += dataGridView_DataBindingComplete;
            // Mono only: its tree raises AfterSelect as Init selects a node, before the tree has a handle, so the grid
            // is bound already (.NET binds it as the form shows, after this handler is attached): combo cells set now.
            this.AssignLinkingElemnts(this.elementBrowser.bidBrowser.dataGridView);

            // Loads or creates the stored mapping, then copies the stored picks into the matching
            // table cells before the form is displayed.
            InitializeMappingPersistance();
            AssignDefaultValues();

            // Blocks until the form closes; the result is the DialogResult set by the OK or Cancel
            // handler, or by closing the form.
            return base.ShowDialog();

        }

        /// <summary>
        /// Looks for existing mapping storage in the active document and creates it when none is
        /// found. The four schema values are then copied onto the object whichever path produced
        /// it.
        /// </summary>
        private void InitializeMappingPersistance()
        {
            _mappingPersistance = MappingProjectInfoPersistance.InitIfExists(uiApp.ActiveUIDocument.Document, Mapping_SchemaName, Mapping_FieldName, Mapping_Documentation, Mapping_Persistance_GUID);
            if (_mappingPersistance == null)
            {
                _mappingPersistance = MappingProjectInfoPersistance.InitPersistance(uiApp.ActiveUIDocument.Document, Mapping_SchemaName, Mapping_FieldName, Mapping_Documentation, Mapping_Persistance_GUID);
            }
            _mappingPersistance.Mapping_SchemaName = Mapping_SchemaName;
            _mappingPersistance.Mapping_FieldName = Mapping_FieldName;
            _mappingPersistance.Mapping_Documentation = Mapping_Documentation;
            _mappingPersistance.Mapping_Persistance_GUID = Mapping_Persistance_GUID;
            _mappingInfo = _mappingPersistance.GetMappingInfo();

        }

        /// <summary>
        /// For each table row that holds an ElementInfoCS, looks up the stored links for that
        /// element. Each linked entry is written into the column named by its MappingColumnName.
        /// Entries whose column is blank or no longer in the table are skipped. Nothing happens
        /// when the table is empty or no mapping columns are defined.
        /// </summary>
        private void AssignDefaultValues()
        {
            if(elementBrowser._dataTable != null && elementBrowser._dataTable.Rows != null && elementBrowser._dataTable.Rows.Count > 0 && mappingColumnData != null && mappingColumnData.Count > 0)
            {
                foreach (System.Data.DataRow row in elementBrowser._dataTable.Rows)
                {
                    ElementInfoCS elementInfoCS = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;

                    if(elementInfoCS != null)
                    {
                        var mappingElementInfoList = GetInfoForElement(elementInfoCS);

                        if(mappingElementInfoList != null && mappingElementInfoList.Count > 0)
                        {
                            foreach (var configuration in mappingElementInfoList)
                            {
                                if(string.IsNullOrWhiteSpace(configuration.MappingColumnName) == false && elementBrowser._dataTable.Columns.Contains(configuration.MappingColumnName))
                                {
                                    row[configuration.MappingColumnName] = configuration;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same action as the binding-complete handler: reassigns the combo cells of the grid that
        /// raised the event.
        /// </summary>
        private void dataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.DataGridView dgv = sender as System.Windows.Forms.DataGridView;
            if (dgv != null)
            {
                this.AssignLinkingElemnts(dgv);
            }
        }

        /// <summary>
        /// Rebinding regenerates the grid's cells, so the combo cells are put back each time
        /// binding completes.
        /// </summary>
        void dataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            System.Windows.Forms.DataGridView dgv = sender as System.Windows.Forms.DataGridView;
            if (dgv != null)
            {
                this.AssignLinkingElemnts(dgv);
            }
        }

        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            System.Windows.Forms.DataGridView dgv = sender as System.Windows.Forms.DataGridView;
            if (dgv != null)
            {
                this.AssignLinkingElemnts(dgv);
            }
        }

        /// <summary>
        /// Each mapping column that exists in the grid and has at least one choice gets a new combo
        /// box cell in every row, replacing whatever cell was there. The drop-down width is the
        /// widest FamilyAndType text measured with the grid's font. For example, if the choices are
        /// "A : 1" and "Long family : Type 2", the width is set from the second text. Columns
        /// without choices keep their original cells.
        /// </summary>
        private void AssignLinkingElemnts(System.Windows.Forms.DataGridView dgv)
        {
            if (this.mappingColumnData != null && this.mappingColumnData.Count > 0)
            {
                foreach (var mappingColumnData in this.mappingColumnData)
                {
                    if (dgv.Columns.Contains(mappingColumnData.AdditionalColumn.ColumnName) && dgv.Rows != null && dgv.Rows.Count > 0
                            && mappingColumnData.ElementsForColumn != null && mappingColumnData.ElementsForColumn.Count > 0)
                    {
                        var list = mappingColumnData.ElementsForColumn.Select(x => x.FamilyAndType).ToList();
                        int biggestWidthFromList = NordeMex.Utilities.GuiControlUtils.GetBiggestWidthFromList(list, dgv.CreateGraphics(), dgv.Font);

                        foreach (System.Windows.Forms.DataGridViewRow dgvr in dgv.Rows)
                        {
                            System.Windows.Forms.DataGridViewComboBoxCell cbc = new System.Windows.Forms.DataGridViewComboBoxCell();
                            cbc.DataSource = mappingColumnData.ElementsForColumn;
                            cbc.DisplayMember = nameof(MappingElementInfo.FamilyAndType);
                            cbc.ValueMember = nameof(MappingElementInfo.MappingElementInfoObject);
                            cbc.DropDownWidth = biggestWidthFromList;
                            dgvr.Cells[mappingColumnData.AdditionalColumn.ColumnName] = cbc;
                            dgvr.Cells[mappingColumnData.AdditionalColumn.ColumnName].ReadOnly = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the mappedTo list of the first stored entry whose isEquals matches the element.
        /// It returns null when nothing is stored, no entry matches, or the lookup throws.
        /// </summary>
        private List<MappingElementInfo> GetInfoForElement(ElementInfoCS elementInfoCS)
        {
            List<MappingElementInfo> mappingElementInfo = null;

            try
            {
                if(_mappingInfo != null && _mappingInfo.MappingElementsInfo != null && _mappingInfo.MappingElementsInfo.Count > 0)
                {
                    MappingElementInfo first = _mappingInfo.MappingElementsInfo.Where(mI => mI.isEquals(elementInfoCS)).FirstOrDefault();
                     
                    if(first != null)
                    {
                        mappingElementInfo = first.mappedTo;
                    }
                }
            }
            catch { }

            return mappingElementInfo;
        }

        /// <summary>
        /// Delegated to DgvUtils so combo box edits commit as soon as a value is picked.
        /// </summary>
        private void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            DgvUtils.DataGridViewComboBox_CurrentCellDirtyStateChanged(sender, e);
        }

        private void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DgvUtils.DataGridViewComboBox_CellClick(sender, e);
        }

        /// <summary>
        /// Combo cells may always be edited. Any other cell is editable only if the row's hidden
        /// parameter-name set contains the column name and the row's element is not read-only. For
        /// example, with a set of {"Mark"} the "Comments" column is cancelled, and every column is
        /// cancelled when either hidden value is missing.
        /// </summary>
        private void elementBrowser_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            if (!(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex] is System.Windows.Forms.DataGridViewComboBoxCell))
            {
                var hashset = dgv.Rows[e.RowIndex].Cells[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName].Value as HashSet<string>;
                var elementInfoCS = dgv.Rows[e.RowIndex].Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as ElementInfoCS;

                if (hashset == null || elementInfoCS == null || !hashset.Contains(dgv.Columns[e.ColumnIndex].Name) || elementInfoCS.ReadOnly == true)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Marks non-editable cells in gray and sets them read-only, but only in columns that are
        /// not already read-only as a whole. Combo cells are always set editable. Any exception,
        /// such as a row without the hidden columns, is swallowed and the cell keeps its default
        /// style.
        /// </summary>
        private void elementBrowser_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                DataGridView dgv = (DataGridView)sender;
                if (!(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex] is System.Windows.Forms.DataGridViewComboBoxCell))
                {
                    var hashset = (HashSet<string>)dgv.Rows[e.RowIndex].Cells[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName].Value;
                    var elementInfoCS = (ElementInfoCS)dgv.Rows[e.RowIndex].Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;

                    if ((!hashset.Contains(dgv.Columns[e.ColumnIndex].Name) || elementInfoCS.ReadOnly == true) && (dgv.Columns[e.ColumnIndex].ReadOnly == false))
                    {
                        e.CellStyle.BackColor = System.Drawing.Color.LightGray;

                        dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                    }
                }
                else
                {
                    dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns true when CategoryIds is null or when every given category's integer value
        /// appears in CategoryIds; an empty set also gives true. For example, CategoryIds {5, 7}
        /// with categories {5, 9} gives false.
        /// </summary>
        private bool CheckCategories(HashSet<ElementId> categories)
        {
            if (this.CategoryIds == null)
            {
                return true;
            }
            else
            {
                foreach (var c in categories)
                {
                    bool foundReference = false;

                    foreach (var co in this.CategoryIds)
                    {
                        if (co == c.IntegerValue)
                        {
                            foundReference = true;
                            break;
                        }
                    }

                    if (foundReference == false)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Starts from Common and adds a flag for each matching group name in the saved filter.
        /// When getAllGroups is true, every flag except Common is added, but only if at least one
        /// group exists. For example, Groups {Host} gives Common | Host. When there are no groups
        /// but there are fields, the result is replaced by the value computed from the fields. Any
        /// exception leaves the flags gathered so far.
        /// </summary>
        public ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false)
        {
            ElementInfoControlerModify2 controler = null;

            if (this.FormController == null)
            {
                controler = new ElementInfoControlerModify2("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                controler = this.FormController;
                controler.Init("grouping_" + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }

            if (this.FormDefaultParameters != null && this.FormDefaultParameters.Count > 0)
            {
                controler.FormDefaultParameters = this.FormDefaultParameters;
            }

            Common.Controls.DataSerializations.ElementFilter filter;
            ElementFilterSelected filterSelectedForm;
            controler.GetFilter(out filter, out filterSelectedForm);

            ElementFieldGroups ret = ElementFieldGroups.Common;

            try
            {
                if (filterSelectedForm != null)
                {
                    foreach (var groupName in filterSelectedForm.Groups)
                    {
                        if (groupName == GlobalConstantsBid.GroupingCategory_Architectural || getAllGroups)
                        {
                            ret |= ElementFieldGroups.Architectural;
                        }

                        if (groupName == GlobalConstantsBid.GroupingCategory_Common)
                        {
                            ret |= ElementFieldGroups.Common;
                        }

                        if (groupName == GlobalConstantsBid.GroupingCategory_Host || getAllGroups)
                        {
                            ret |= ElementFieldGroups.Host;
                        }

                        if (groupName == GlobalConstantsBid.GroupingCategory_Mechanical || getAllGroups)
                        {
                            ret |= ElementFieldGroups.Mechanical;
                        }

                        if (groupName == GlobalConstantsBid.GroupingCategory_Costs || getAllGroups)
                        {
                            ret |= ElementFieldGroups.Costs;
                        }

                        if (groupName == GlobalConstantsBid.GroupingCategory_Assembly || getAllGroups)
                        {
                            ret |= ElementFieldGroups.Assembly;
                        }
                    }

                    if (filterSelectedForm.Groups.Count == 0 && filterSelectedForm.Fields.Count != 0)
                    {
                        ret = GroupUtils.GetAgregattedGroupsFromFields(filterSelectedForm, filter);
                    }
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// By default the pick-categories button stays visible but disabled. With true it is
        /// disposed, and dispose errors are ignored. Nothing happens when the button is null.
        /// </summary>
        public void DissablePickCategoriesButton(bool destrouButton = false)
        {
            if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton == false)
            {
                this.elementBrowser.bidBrowser.GenericButton1.Visible = true;
                this.elementBrowser.bidBrowser.GenericButton1.Enabled = false;
                return;
            }
            if (this.elementBrowser.bidBrowser.GenericButton1 != null && destrouButton) //destroy the pick button entirely
            {
                try
                {
                    this.elementBrowser.bidBrowser.GenericButton1.Dispose();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs after the form first appears, so the restored browser state applies to visible,
        /// laid-out controls.
        /// </summary>
        void MODIFY2_TEST_Shown(object sender, EventArgs e)
        {
            if (RestoreState == true)
            {
                this.elementBrowser.RestoreFormState();
            }
        }

        /// <summary>
        /// Applies the saved position and size, forces the normal window state, then applies sort
        /// and filter settings when that controller exists.
        /// </summary>
        private void MODIFY2_TEST_Load(object sender, EventArgs e)
        {
            SetPosition();

            this.WindowState = FormWindowState.Normal;

            if (this.FormMultiConfigurationController != null && this.FormMultiConfigurationController.SortFilterController != null)
            {
                this.FormMultiConfigurationController.SetSortFilter();
            }
        }

        /// <summary>
        /// Runs on every activation, including a return from a minimized Adjust View, when
        /// RefreshActiveViewAfterFormIsActivated is set.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (this.RefreshActiveViewAfterFormIsActivated)
            {
                this.elementBrowser._bem.SelectElementsInProject(true);
            }
        }

        /// <summary>
        /// Geometry is saved on every close. The dynamic section box choice becomes the session
        /// value only when the form closes with OK. Errors while saving the clash dependence value
        /// are ignored.
        /// </summary>
        void MODIFY2_TEST_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveFormLocation();

            if (elementBrowser != null && elementBrowser._bem != null && elementBrowser._bem.CheckBoxDynamicSectionBox != null && this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                ElementBrowserModify2.dynamicCheckboxCheckedSessionVar = elementBrowser._bem.CheckBoxDynamicSectionBox.Checked;
            }

            try
            {
                if(elementBrowser != null && elementBrowser.bidBrowser != null && elementBrowser.bidBrowser.CheckBoxInverseTreeDependence != null)
                {
                    elementBrowser.bidBrowser.SetClashDepenedenceSessionValue();
                }
            }
            catch
            { 
                //not important, just dont try to save
            }
        }

        /// <summary>
        /// The browser is told first so it can handle the cancel before the form closes with
        /// Cancel.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            elementBrowser.ButtonCancelClicked();
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// On a modal form, sets ExitCode to OptimizeView, then either minimizes (the dialog stays
        /// open) or closes. A modal form closed without its own DialogResult returns Cancel, so
        /// callers should also check ExitCode. A modeless form instead refreshes the browser data
        /// in place.
        /// </summary>
        public void buttonAdjustView_Click(object sender, EventArgs e)
        {
            if (this.Modal == true)
            {
                ExitCode = FormExitCodes.OptimizeView;

                if (this.MinimizeFormOnAdjustView)
                {
                    this.WindowState = FormWindowState.Minimized;
                }
                else
                {
                    this.Close();
                }
            }
            else if (this.Modal == false)
            {
                elementBrowser.RefreshDataHEAVY(false, true);
            }
        }

        /// <summary>
        /// For each row, gathers the MappingElementInfo value from every mapping column present in
        /// the table. Each value is tagged with its column name so AssignDefaultValues can later
        /// put it back in the same column. Rows with no picks, or without an ElementInfoCS, are
        /// left out. The result replaces the stored mapping as a whole. OK is set only when the
        /// table has rows and mapping columns exist; otherwise, or on any exception, Cancel is set
        /// and the form closes.
        /// </summary>
        protected virtual void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (elementBrowser._dataTable != null && elementBrowser._dataTable.Rows != null && elementBrowser._dataTable.Rows.Count > 0
                    && mappingColumnData != null && mappingColumnData.Count > 0)
                {
                    List<MappingElementInfo> revitElementsInfo = new List<MappingElementInfo>();
                    foreach (System.Data.DataRow row in elementBrowser._dataTable.Rows)
                    {
                        List<MappingElementInfo> mappingElementInfo = null;
                        foreach (var mappingColumn in mappingColumnData)
                        {
                            if (elementBrowser._dataTable.Columns.Contains(mappingColumn.AdditionalColumn.ColumnName))
                            {
                                var mElementInfoForRow = row[mappingColumn.AdditionalColumn.ColumnName] as MappingElementInfo;
                                if (mElementInfoForRow != null)
                                {
                                    if (mappingElementInfo == null)
                                    {
                                        mappingElementInfo = new List<MappingElementInfo>();
                                    }
                                    
                                    mElementInfoForRow.MappingColumnName = mappingColumn.AdditionalColumn.ColumnName;

                                    mappingElementInfo.Add(mElementInfoForRow);
                                }
                            }
                        }

                        var elementInfoCS = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;

                        if (mappingElementInfo != null && elementInfoCS != null)
                        {
                            // An element for which CreateMappingElementInfo returns null is
                            // dropped even if it has picks.
                            var mappingElementInfoForElement = MappingElementInfo.CreateMappingElementInfo(elementInfoCS);

                            if (mappingElementInfoForElement != null)
                            {
                                mappingElementInfoForElement.mappedTo = mappingElementInfo;
                                revitElementsInfo.Add(mappingElementInfoForElement);
                            }

                        }
                    }

                    MappingInfo mapInfo = new MappingInfo(revitElementsInfo);
                    if(_mappingPersistance != null)
                    {
                        // Serialize(false) writes the new MappingInfo to the document; a null
                        // persistence object means the picks are built but not saved.
                        _mappingPersistance.SetOpeningInfo(mapInfo);
                        _mappingPersistance.Serialize(false);
                    }

                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                else
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                }
            }
            catch
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }

            this.Close();
        }

        /// <summary>
        /// Static, so the last closed instance's geometry is reused by the next one opened in the
        /// same process.
        /// </summary>
        public static int height, width;
        private static int splitterDistance, locationX, locationY;
        /// <summary>
        /// A zero locationX is treated as "nothing saved yet" and the form goes to (100, 100) at
        /// its designed size. A form last closed at x = 0 is therefore also placed at (100, 100).
        /// Splitter errors, for example a distance outside the new size, are ignored.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);

                try
                {
                    elementBrowser.bidBrowser.splitContainer1.SplitterDistance = splitterDistance;
                }
                catch
                {
                }
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// RestoreBounds is used when the form is minimized or maximized, so the normal-state
        /// rectangle is what gets saved.
        /// </summary>
        private void SaveFormLocation()
        {
            System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            locationX = bounds.X;
            locationY = bounds.Y;
            height = bounds.Height;
            width = bounds.Width;
            try
            {
                splitterDistance = elementBrowser.bidBrowser.splitContainer1.SplitterDistance;
            }
            catch
            {
            }
        }

        //F1 Help            
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            // Called through the HelpRequested event wired in InitializeComponent, so F1 anywhere
            // on the form opens the help.
            ConfigAppDomain.ShowHelp();
        }

        /// <summary>
        /// Disposes designer components, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The OK, Cancel and Adjust View buttons go into tableLayoutPanel1,
        /// which is placed in column 4 of the browser's own button panel rather than on the form.
        /// The browser fills tableLayoutPanelSuper. Load, Shown, FormClosing and HelpRequested are
        /// wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.elementBrowser = new ElementBrowserModify2();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonAdjustView = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelSuper.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // elementBrowser
            // 
            this.elementBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementBrowser.Location = new System.Drawing.Point(9, 9);
            this.elementBrowser.bidBrowser.tableLayoutPanelButtons.Controls.Add(this.tableLayoutPanel1, 4, 0);
            this.elementBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.elementBrowser.Name = "elementBrowser";
            this.elementBrowser.Size = new System.Drawing.Size(10, 10);
            this.elementBrowser.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(84, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonAdjustView
            // 
            this.buttonAdjustView.AutoSize = true;
            this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAdjustView.Location = new System.Drawing.Point(84, 3);
            this.buttonAdjustView.MinimumSize = new System.Drawing.Size(75, 23);
            this.buttonAdjustView.Name = "buttonAdjustView";
            this.buttonAdjustView.Size = new System.Drawing.Size(75, 23);
            this.buttonAdjustView.TabIndex = 0;
            this.buttonAdjustView.Text = "Adjust View";
            this.buttonAdjustView.UseVisualStyleBackColor = true;
            this.buttonAdjustView.Click += new System.EventHandler(this.buttonAdjustView_Click);
            // 
            // tableLayoutPanelSuper
            // 
            this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSuper.Padding = new System.Windows.Forms.Padding(8, 8, 8, 4);
            this.tableLayoutPanelSuper.AutoSize = true;
            this.tableLayoutPanelSuper.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Controls.Add(this.elementBrowser, 0, 0);
            this.tableLayoutPanelSuper.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.RowCount = 1;
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Size = new System.Drawing.Size(10, 10);
            this.tableLayoutPanelSuper.TabIndex = 10;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonOK, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonAdjustView, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(745, 326);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(162, 29);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // MODIFY2_Mapping
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(950, 377);
            this.Controls.Add(this.tableLayoutPanelSuper);
            this.Name = "MODIFY2_TEST";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "MODIFY2_TEST";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MODIFY2_TEST_FormClosing);
            this.Load += new System.EventHandler(this.MODIFY2_TEST_Load);
            this.Shown += new System.EventHandler(this.MODIFY2_TEST_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanelSuper.ResumeLayout(false);
            this.tableLayoutPanelSuper.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }    
}
