/*
 * Shows family types in a grid so that insert rules can be chosen for them, and inserts them
 * against the elements selected in a second, related browser. The calls must come in this order:
 * InitControls, then InitData, then SetData. InitControls creates the picture control that
 * InitData initializes. InitData creates the FamilySymbolController and builds an initially empty
 * table through Init. SetData links the related browser, sets the controller's related category
 * and hides the unneeded UI. SetRowData fills each row with its host type and default rule, and
 * GenericButton_Click runs RulesMain for every selected row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.Mui;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using NordeMex.Utilities;
using System.Linq;
using System.Data;
using Autodesk.Revit.UI;
using Tallenex.Gui.Forms;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration;
using FenveRex.Extentions.Common.Controls;
using NordeMex.GlobalConstants;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;

namespace FenveRex.Extentions.InsertElements.ByCategory
{
    /// <summary>
    /// Element browser
    /// </summary>
    public class ElementBrowser4Symbols : ElementBrowserModify2
    {
        /// <summary>
        /// The same FamilySymbolController instance as the base controler, set in InitData; this
        /// typed reference reaches RelatedCategory and SetRulesConfiguration.
        /// </summary>
        public FamilySymbolController controler4FamilySymbol;
        /// <summary>
        /// Created only in InitControls; SelectionChanged writes type previews into its picture
        /// box.
        /// </summary>
        FamilySymbolManagementControl familySymbolManagementControl1;
        /// <summary>
        /// Assigned in SetData; until then GenericButton_Click fails on it and the exception is
        /// only logged.
        /// </summary>
        private ElementBrowserModify2 _elementBrowser4RelatedElements;

        /// <summary>
        /// Once the browser is configured, keeps only the rows whose hidden element cell holds an
        /// entry of selectedElementsFromCurrentGridView; with no such selection, every row stays.
        /// </summary>
        protected override void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                try
                {
                    // The predicate gets each row as object, reads the ElementInfoCS stored in the
                    // hidden element column and tests it for membership.
                    bidBrowser.FilterRows(a => selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)a)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid]));
                }
                catch (Exception ex)
                {
                }
        }

        /// <summary>
        /// Must run before InitData, which calls Init on the control created here.
        /// </summary>
        public void InitControls()
        {
            this.familySymbolManagementControl1 = new FamilySymbolManagementControl();

            this.familySymbolManagementControl1.Location = new System.Drawing.Point(0, 0);
            this.familySymbolManagementControl1.Name = "familySymbolManagementControl1";
            this.familySymbolManagementControl1.Size = new System.Drawing.Size(104, 187);
            this.familySymbolManagementControl1.TabIndex = 0;

            // Placed in cell column 0, row 0 of the browser's layout panel.
            bidBrowser.tableLayoutPanel1.Controls.Add(this.familySymbolManagementControl1, 0, 0);
            bidBrowser.dataGridView.SelectionChanged += dataGridView_SelectionChanged;
            bidBrowser.dataGridView.DoubleClick += dataGridView_DoubleClick;
        }

        /// <summary>
        /// Reads the related elements first and stops with a warning if there are none; otherwise
        /// builds one RulesMain per selected rule row, using that row's element and the whole
        /// related list.
        /// </summary>
        public override void GenericButton_Click(object sender, EventArgs e)
        {
            try
            {
                List<ElementInfoCS> selectedElementsRelated = _elementBrowser4RelatedElements.GetSelectedElementInfoCSList(true);
                if (selectedElementsRelated == null || selectedElementsRelated.Count <= 0)
                {
                    MessageBoxUtilities.ShowMessage("messageNoRelatedElements", System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }
                List<ElementInfoCS> selected = GetSelectedElementInfoCSList();
                if (selected != null && selected.Count > 0)
                {
                    // Returns at the first InsertElements that fails, so rows after it are not
                    // tried.
                    foreach (ElementInfoCS ds in selected)
                    {
                        RulesMain rl = new RulesMain(ds, selectedElementsRelated);
                        bool suc = rl.InsertElements();
                        if(!suc)
                        {
                            return;
                        }
                    }
                }
                else MessageBoxUtilities.ShowMessage("messageNoRules", System.Windows.Forms.MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                // Exceptions are written to the debug log only; the user sees no message.
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        private void dataGridView_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                var dgv = sender as DataGridView;
                if (dgv != null)
                {
                    DataGridViewCell currentCell = dgv.CurrentCell;
                    if (currentCell.OwningColumn.Name == FamilySymbolController.InsertRule_ParameterName)
                        { }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Shows an 88×88 preview of the type in the current row; elements that are not an
        /// ElementType leave the previous image. A null current cell or a missing ElementInfoCS
        /// throws, and the exception is swallowed.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                var dgv = sender as DataGridView;
                if (dgv != null)
                {
                    DataGridViewRow currentRow = dgv.CurrentCell.OwningRow;
                    ElementInfoCS eci = currentRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as ElementInfoCS;
                    var ft = eci.Element as ElementType;
                    if (ft != null)
                    {
                        var bmp = ft.GetPreviewImage(new System.Drawing.Size(88, 88));
                        this.familySymbolManagementControl1.pictureBoxPicture.Image = bmp;
                    }
                }
            }
            catch (Exception ex)
            {
                ;
            }
        }

        /// <summary>
        /// Resets the parameter collections, loads the saved column selection or creates and saves
        /// a default one, builds the table and hands it to the browser. Returns false only when
        /// BuildTable yields no table.
        /// </summary>
        public override bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool temp, ref string selectedCategory, bool useModlessBem = false)
        {
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            this.uiApp = uiApp;

            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            // Copies allParameters while it is still empty; BuildTable fills both dictionaries
            // later through ref.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            ElementsToDataTable4Symbols elementsToDataTable4Symbols = new ElementsToDataTable4Symbols(false);

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

            bidBrowser._controler = controler;
            bidBrowser.GetSelectedGroups();

            // With no saved selection, DefaultColumnsInitialization receives null and its result
            // is saved, so the next Init loads it instead.
            SelectedParametersInfoList = LoadSelectedParameters();
            if (SelectedParametersInfoList != null)
                selectedParameters = new List<string>(SelectedParametersInfoList.Select(x => x.Name));
            else
            {
                SelectedParametersInfoList = DefaultColumnsInitialization(SelectedParametersInfoList);
                SaveSelectedParameters(SelectedParametersInfoList);
                selectedParameters = new List<string>(SelectedParametersInfoList.Select(x => x.Name));
            }


            AddSpecialColumns();

            // Fills allParameters, commonParameters and groupingParameters by reference along with
            // the returned table.
            _dataTable = elementsToDataTable4Symbols.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, 
                                                        allDocuments, false, true, ref groupingParameters);
            if (_dataTable == null)
                return false;

            bidBrowser.Init(uiApp, _dataTable, selectedParameters, controler, elements, allDocuments);

            //for fillAditional

            bidBrowser.AfterConfigure += bidBrowser.FillMoreElementInfoIfNeeded;

            // Selects the first tree node by hand to fill the grid, so the tree needs at least one
            // node.
            TreeViewEventArgs t = new TreeViewEventArgs(bidBrowser.treeView.Nodes[0]);
            bidBrowser.treeView_AfterSelect(null, t);
            // With useModlessBem set and no manager yet, _bem stays null and no selection
            // function is generated here.
            if (_bem == null)
            {
                // With a manager already present this block is skipped, so later Init calls keep
                // the existing one and do not regenerate its selection function.
                if (!useModlessBem)
                    _bem = new BidBrowserElementManagerModify2(bidBrowser, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, uiApp, pnDynamicSection);
                _bem?.GenerateElementSelectionFunction();
            }
            return true;
        }

        /// <summary>
        /// Requires InitControls first. Builds the controller, prepares grouping and parameter
        /// files from the controller's fixed file name, and then runs Init on the active document
        /// with no elements.
        /// </summary>
        public void InitData(UIApplication uiApp)
        {
            this.uiApp = uiApp;
            this.familySymbolManagementControl1.Init(uiApp, this);

            FamilySymbolController fsc = new FamilySymbolController();
            // Both fields point to one object, so base code and this class share the controller's
            // state.
            controler = fsc;
            controler4FamilySymbol = fsc; 
            
            string categoryInEnglish = "";
            string message = null;
            // The controller ignores every argument and returns "ie_SelectedParameters.xml", so
            // grouping uses "grouping_ie_SelectedParameters.xml" and categoryInEnglish stays
            // empty.
            String dataMasterFile4ParamsSelection = fsc.GetCategorySelectedParameterXmlFile(null, null, ref categoryInEnglish, ref message);
            fsc.GetAgregattedGroups(dataMasterFile4ParamsSelection, false, fsc, "grouping_");
            fsc.Init("grouping_" + dataMasterFile4ParamsSelection, dataMasterFile4ParamsSelection);

            ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;
            fsc.GetFilter(out elementFilter, out elementFilterSelected);

            string preselectedItem = dataMasterFile4ParamsSelection;
            base.Init(preselectedItem);
            // Unsubscribed after base.Init and before Init below.
            bidBrowser.TreeAfterSelect -= bidBrowser_TreeAfterSelect;
            // Starts with an empty element list, so the grid has no rows until rows are added
            // later.
            Init(uiApp,
                new List<Document> { uiApp.ActiveUIDocument.Document }, 
                new List<ElementInfoCS>(), 
                selectedElements, null, true, ref categoryInEnglish);
        }

        /// <summary>
        /// Requires InitData, because controler4FamilySymbol is dereferenced here.
        /// </summary>
        public void SetData(ElementBrowserModify2 elementBrowser4RelatedElements)
        {
            try
            {
                Dictionary<int, Category> allElemt = elementBrowser4RelatedElements.GetAllElementsCategories();
                this._elementBrowser4RelatedElements = elementBrowser4RelatedElements;

                // RelatedCategory changes only when the related elements span exactly one
                // category; otherwise it keeps its previous value, null at first, and GetRules
                // receives that value.
                if (allElemt != null && allElemt.Count == 1)
                {
                    this.controler4FamilySymbol.RelatedCategory = allElemt.FirstOrDefault().Value; 
                }

                this.pnDynamicSection123.Visible = false;
                this.bidBrowser.treeView.Visible = false;
                this.bidBrowser.tableLayoutPanelGrouping.Visible = false;


                this.bidBrowser.dataGridView.ContextMenuStrip = null;

                this.bidBrowser.buttonExport2Excel.Visible = false;
                this.bidBrowser.buttonDrawTable.Visible = false;
                this.bidBrowser.btGeneric1.Visible = false;

                // Throws if the insert rule column is absent; the catch then logs the error and
                // the button text below is not set.
                this.bidBrowser.dataGridView.Columns[FamilySymbolController.InsertRule_ParameterName].Width = 350;
                
                this.bidBrowser.btGeneric.Text = Localization.GetString("buttonInsert2Model");
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" aaaaaa  ", ex, this);
            }
        }


        /// <summary>
        /// Returns a new row of _dataTable with every same-named column copied from the given row;
        /// columns the source lacks are skipped by the inner catch. A FamilySymbol with no
        /// applicable rule yields null, which leaves it out.
        /// </summary>
        public DataRow SetRowData(DataRow row)
        {
            try
            {
                DataRow r = _dataTable.NewRow();
                

                ElementInfoCS eci = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                 if (eci != null)
                {
                    FamilySymbol elementFamilySymbol = eci.Element as FamilySymbol;
                    if (elementFamilySymbol != null)
                    {
                        // The host behavior is stored as an additional property and, as text, in
                        // the HostType column of the source row, so the copy below carries it.
                        var familyHostingBehavior = HostUtils.GetFamilyHostingBehavior(elementFamilySymbol);

                        eci.AddOrRefreshAdditionalProperty(
                            GlobalConstantsBid.FamilyHostingBehavior_ParameterName, 
                            familyHostingBehavior);


                        row[FamilySymbolController.HostType_ParameterName] = familyHostingBehavior.ToString();
                        // Stores the rule list under ConfigurationRulesList_ParameterName, where
                        // the next statement reads it back.
                        this.controler4FamilySymbol.SetRulesConfiguration(ref eci, familyHostingBehavior);
                        List<RulesConfigurationItem> availableRule = eci.AdditionalProperties.GetValue(
                            FamilySymbolController.ConfigurationRulesList_ParameterName) as List<RulesConfigurationItem>;
                        if(availableRule!= null && availableRule.Count> 0 )
                        {
                            // The first available rule becomes the default: its name goes to the
                            // grid and the rule object becomes the selected rule.
                            row[FamilySymbolController.InsertRule_ParameterName] = availableRule[0].RuleName;
                            eci.AddOrRefreshAdditionalProperty(
                            FamilySymbolController.SelectedConfigurationRule_ParameterName,
                            availableRule[0]);
                        }
                        else
                        {
                            return null;
                        }
                            

                    }
                }

                foreach (DataColumn col in _dataTable.Columns)
                {
                    try
                    {
                        r[col.ColumnName] = row[col.ColumnName];
                    }
                    catch
                    {
                    }
                }

                return r;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaaaa  ", e, this);
            }
            return null;
        }
    }
}
