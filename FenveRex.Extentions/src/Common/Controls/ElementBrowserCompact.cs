using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using FenveRex.Extentions.CalculateValue;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using NordeMex.Global;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NordeMex.GlobalConstants;
namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// A user control to show elements info (bid browser version)
    /// </summary>
    public partial class ElementBrowserCompact : UserControl
    {
        #region Variables and Prperities
        public HashSet<Element> selectedElements; //elements selected in this user control
        public Dictionary<string, ParameterInfo> allParameters; //all ParameterInfo with name as the key of the <category, parameter info> pairs.
        public HashSet<string> hiddenColumns; //columnnms that should be hidden in the grid on bidbrowser panel.
        public Dictionary<string, ParameterInfo> commonParameters; //parameters common to all categories selected
        public DataTable _dataTable; //data table of the user control

        public List<string> selectedParameters; //list of identifiers (name) of parameterinfo objects


        public BidBrowserElementManagerCompact _bem; //BidBrowserElementManagerCompact object


        protected List<Document> _allDocuments; //all revit documens
        protected List<Element> _allElements; //all revit elements
        public UIApplication uiApp;
        public ElementInfoControler controler;
        protected List<Category> _selectedCategories; //selected categories 
        protected List<ParameterInfo> _selectedParametersInfoList; //selected parameters list
        private String _specifiedParametersFileName = null; // the file name that is going to be used for loading/saving selected project's parameters
        //property for the hashset that the user can select elements themselves for define connection.
        //this property is there for consistency and can be used instead of the same funcationality in GetSelectedElementInfoCSs
        private HashSet<Element> selectedElementsForDefineConnection { get; set; }

        //the bid browser grid panel of this control
        public BidBrowser BidBrowser
        {
            get { return bidBrowser; }
        }

        public bool AddBidGoupingParameters = true;
        protected bool ConfigureGroupingOK = false;

        // Copy/Paste cell values
        protected ToolStripMenuItem miCalculateValue, miCopy, miDefineConnections, miPaste;
        private ToolStripMenuItem miCreateBluePrint;
        private int minRowIndex, minColumnIndex;
        private List<DataGridViewCell> cells = null;
        private HashSet<Element> selectedElementsFromCurrentGridView;
        #endregion

        #region Control construction and initialising
        //constructor
        public ElementBrowserCompact()
        {
            this.InitializeComponent();
            //Localize the control
            if (!DesignMode)
                Localization.SetControlsText(this);
        }


        //init method, gets called after constructor is called and there is no overload for that.
        //here is like a constructor for the main tasks of this class.
        public virtual void Init(string  specifiedParametersFileName)
        {
            //Set the parameter file name that is used for storing/loading project's parameters
            _specifiedParametersFileName = specifiedParametersFileName;

            //if the controler object is null, create a new one and initialize the list of the elements that are going to be shown in this control.

            
            if (this.controler == null)
                controler = new ElementInfoControler();

            //Adding Buttons to the grid panel. Needs to be called before calling bidBrowser.Init
            bidBrowser.GenericButton.Visible = true;
            bidBrowser.GenericButton.Text = Localization.GetString("globalCaptionSelectParameters");
            // These buttons must be set up before bidBrowser.Init is called.
            bidBrowser.GenericButton.Click += GenericButton_Click;
            try
            {
                if (bidBrowser.GenericButton1 != null)
                {
                    bidBrowser.GenericButton1.Visible = true;
                    bidBrowser.GenericButton1.Text = Localization.GetString("globalCaptionSelectCategories");
                    bidBrowser.GenericButton1.Click += GenericButton1_Click;
                }
            }
            catch (Exception e) { }

            bidBrowser.BeforeConfigure += this.bidBrowser_BeforeConfigure;
            bidBrowser.AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);

            //create lsit of parameteinfo objects for the selected parameters 
            this._selectedParametersInfoList = LoadSelectedParameters();

            //initial setting for selectedParameters object that holds selected parameters identifiers (name)
            //Then calls a method that will check what has to be in the columns that is shown based on chosen parameters 
            if (this._selectedParametersInfoList != null)
            {

                this.selectedParameters = new List<string>(this._selectedParametersInfoList.Select(x => x.Name));

            }
            else
            {
                this._selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                this.selectedParameters = new List<string>(
                    this._selectedParametersInfoList.Select(x => x.Name));
            }

            //change text of menu item for selected parameters
            bidBrowser.GridContextMenu.Items["menuItemChangeValue"].Text = Localization.GetString("menuItemChangeSelectedParameters");
            bidBrowser.GridContextMenu.Items["menuItemDeleteRows"].Visible = false;

            // Must run after selectedParameters is set. The element columns are always added,
            // because row lookups and deletion read the element from them.
            this.AddSpecialColumns();

            //event to control actions. Such as cell eidt begin, cell formating, treeview after select, row deletion from the grid.
            bidBrowser.DataSourceChanged += DataGridView_DataSourceChanged;
            bidBrowser.TreeAfterSelect += bidBrowser_TreeAfterSelect;
            bidBrowser.RowDeleted += this.bidBrowser_RowDeleted;
            bidBrowser.DataGridView.CellValueChanged += new DataGridViewCellEventHandler(this.DataGridView_CellValueChanged);
            bidBrowser.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
            bidBrowser.DataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(DataGridView_CellBeginEdit);
            // Copy/Paste cell value

            miCopy = new ToolStripMenuItem();
            miCopy.Name = "miCopy";
            miCopy.Size = new System.Drawing.Size(203, 22);
            miCopy.Text = Localization.GetString("menuCopy");
            miCopy.Click += new EventHandler(miCopy_Click);
            miCopy.ShortcutKeys = Keys.Control | Keys.C;
            bidBrowser.GridContextMenu.Items.Add(miCopy);

            miCalculateValue = new ToolStripMenuItem();
            miCalculateValue.Name = "miCalculateValue";
            miCalculateValue.Tag = "miCalculateValue";
            miCalculateValue.Size = new System.Drawing.Size(203, 22);
            miCalculateValue.Text = Localization.GetString("menuItemCalculateValue");
            bidBrowser.GridContextMenu.Items.Add(miCalculateValue);
            miCalculateValue.Click += new EventHandler(miCalculateValue_Click);

            miPaste = new ToolStripMenuItem();
            miPaste.Name = "miPaste";
            miPaste.Size = new System.Drawing.Size(203, 22);
            miPaste.Text = Localization.GetString("menuItemPaste");
            miPaste.Click += new EventHandler(miPaste_Click);
            miPaste.ShortcutKeys = Keys.Control | Keys.V;
            bidBrowser.GridContextMenu.Items.Add(miPaste);
            bidBrowser.GridContextMenu.Opening += GridContextMenu_Opening;
        }


        //a method that gets called after the form is shown and we need some actions after that
        protected virtual void FormShowData_FormAfterShown(object sender, EventArgs e)
        {
            // Marks a category as selected by comparing names, not object identity.
            if (_selectedCategories != null && _selectedCategories.Count > 0)
            {
                FormShowData frmShowData = sender as FormShowData;
                if (frmShowData != null)
                {
                    //foreach category selection
                    foreach (DataGridViewRow row in frmShowData.dataGrid.Rows)
                    {
                        //Get the category of each category cell
                        Category cat = row.Cells["CategoryElement"].Value as Category;
                        if (cat != null)
                        {
                            bool contains = false;
                            //if the defined selected categories container contains this category, mark it as selected else remove the selected state on it.
                            foreach (Category selectedCategory in _selectedCategories)
                            {
                                if (selectedCategory.Name == cat.Name)
                                {
                                    contains = true;
                                    break;
                                }
                            }

                            if (contains)
                            {
                                row.Selected = true;
                            }
                            else
                            {
                                row.Selected = false;
                            }
                        }
                    }

                    frmShowData.Width = 300;
                }
            }
        }

        //a method that gets called after bidbrowser has been configured. 
        protected virtual void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            //this part configures the datagridview in weise way the elements that their rows in the data grid have been selected before,
            //and that we have kept track of them by selectedElementsFromCurrentGridView hashset, will be shown.
            BidBrowser.ShowRow<object> showRow = null;
            if (this.selectedElementsFromCurrentGridView != null && this.selectedElementsFromCurrentGridView.Count > 0)
            {
                bidBrowser.FilterRows(showRow ?? (showRow = delegate (object a)
                {
                    return this.selectedElementsFromCurrentGridView.Contains(ElementOf(((DataRow)a)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid]));
                }));
            }
        }

        //a method that get called before the bidBrowser is configured
        private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            //stores the current data grid rows for better view.
            this.selectedElementsFromCurrentGridView = this.GetCurrentGridViewRows();
        }

        //method for opening of the context menu, a datagridview in this control, opened any of its cells.
        protected virtual void GridContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // The define-connection check runs only when that menu item exists. The set of
            // elements is stored only when every selected element qualifies.
            HashSet<Element> elementInfoCS;
            if (miDefineConnections != null)
            {
                elementInfoCS = GetSelectedElementInfoCSs();
                if (ManageDefineConnectionActivation(elementInfoCS))
                {
                    selectedElementsForDefineConnection = elementInfoCS;
                }
            }

            // Paste needs exactly one selected anchor cell and a prior copy. cells is reset to
            // null whenever the data source changes.
            if (bidBrowser.DataGridView.SelectedCells.Count == 1 && cells != null)
            {
                miPaste.Enabled = true;
            }
            else
            {
                miPaste.Enabled = false;
            }

            // Calculate is enabled only when every selected cell is writable and all of them sit
            // in one column. With nothing selected, the loop does not run and calculate stays
            // enabled.
            bool enable = true;
            foreach (DataGridViewCell cell in bidBrowser.DataGridView.SelectedCells)
            {
                if (cell.ReadOnly || cell.ColumnIndex != bidBrowser.dataGridView.SelectedCells[0].ColumnIndex) // if a cell could not be changed and if any cell in another column is selected.
                {
                    enable = false;
                    break;
                }
            }
            if (enable == false)
            {
                miCalculateValue.Enabled = false;
            }
            else
            {
                miCalculateValue.Enabled = true;
            }
        } 
        #endregion

        #region  Event Handlers
        /// <summary>
        /// Pastes the copied block so that its top-left cell lands on the single selected cell.
        /// Each copied cell keeps its offset from the block's minimum row and column. For example,
        /// with minRowIndex 2 and minColumnIndex 1, a copied cell at (row 4, column 3) pasted at
        /// (row 10, column 5) goes to (row 12, column 7).
        /// </summary>
        private void miPaste_Click(object sender, EventArgs e)
        {
            if (bidBrowser.DataGridView.SelectedCells.Count == 1 && cells != null)
            {
                var firstCell = bidBrowser.DataGridView.SelectedCells[0];
                foreach (var cell in cells)
                {
                    // The offset from minColumnIndex is never negative, because the minimum was
                    // taken over the same cells.
                    int colIndex = firstCell.ColumnIndex + cell.ColumnIndex - minColumnIndex;
                    int rowIndex = firstCell.RowIndex + cell.RowIndex - minRowIndex;
                    // Target cells that fall outside the grid are dropped one by one, so a block
                    // pasted near the edge is written only in part.
                    if (colIndex >= 0 && colIndex < bidBrowser.DataGridView.ColumnCount && rowIndex < bidBrowser.DataGridView.RowCount && rowIndex >= 0)
                    {
                        var readOnlyCell = bidBrowser.DataGridView.Rows[rowIndex].Cells[colIndex];
                        // Read-only target cells are skipped without notice, while the rest of the
                        // block is still written.
                        if (!readOnlyCell.ReadOnly)
                        {
                            // The value is read from the copied cell when pasting, not when
                            // copying. Edits made to the source cells in between are therefore
                            // carried over.
                            readOnlyCell.Value = cell.Value;
                        };
                    }
                    ;
                }
                ;
            }
        }

        /// <summary>
        /// Stores references to the selected cells, plus the smallest row and column index among
        /// them. Paste later uses these as the anchor of the block.
        /// </summary>
        private void miCopy_Click(object sender, EventArgs e)
        {
            cells = new List<DataGridViewCell>();
            // Both minimums start at Int32.MaxValue so that the first selected cell always
            // replaces them. With no selection they stay at MaxValue and the list stays empty, so
            // paste writes nothing.
            minRowIndex = Int32.MaxValue;
            minColumnIndex = Int32.MaxValue;

            foreach (DataGridViewCell cell in this.bidBrowser.DataGridView.SelectedCells)
            {
                if (cell.ColumnIndex < minColumnIndex)
                {
                    minColumnIndex = cell.ColumnIndex;
                }
                if (cell.RowIndex < minRowIndex)
                {
                    minRowIndex = cell.RowIndex;
                }
                cells.Add(cell);
            }
        }

        /// <summary>
        /// Category selection; does nothing in this control
        /// </summary>
        protected virtual void GenericButton1_Click(object sender, EventArgs e)
        {
            return;
        }

        /// <summary>
        /// Choosing parameters to be shown in the grid datasource
        /// </summary>
        protected virtual void GenericButton_Click(object sender, EventArgs e)
        {
            // Clearing the cached list makes SetGridMultiLanguage reload it from the file after
            // the new choice is saved.
            this._selectedParametersInfoList = null;
            GetCurrentGridViewRows();
            SelectElementsForm selectElementsForm = new SelectElementsForm(this.allParameters, this.commonParameters, LoadSelectedParameters());
            selectElementsForm.ShowDialog();
            if (selectElementsForm.DialogResult == DialogResult.OK)
            {
                // Saves the new choice, then closes the host form with an exit code that asks for
                // a rebuild with the new columns. This assumes the control sits on that form type.
                this.SaveSelectedParameters(selectElementsForm.SelectedParameters);
                FormModifyElementsGroupingByParametersCompact frmModifyProject = this.FindForm() as FormModifyElementsGroupingByParametersCompact;
                frmModifyProject.ExitCode = FormExitCodes.AnotherElementGroping;
                frmModifyProject.Close();
            }
        }

        //what happens after a treeview item is being selected. when it's done, its event is being unsubscribed
        //because it'd better be done only one time while the progam execution.
        protected virtual void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            // Filters by selectedElements first and only then clears the set. The handler
            // unsubscribes itself, so this filter runs on the first tree selection only.
            bidBrowser.FilterRows(a => selectedElements.Contains(ElementOf(((DataRow)a)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid])));
            bidBrowser.TreeAfterSelect -= bidBrowser_TreeAfterSelect;
            this.selectedElements.Clear();
        }

        //making sure that a cell in the datagridview can not be editable or changed.
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Every direct cell edit is cancelled. Values change only through paste or calculate,
            // which set Value in code.
            e.Cancel = true;
        }

        //not used at the moment.
        public virtual void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            return;
        }

        //when a row is being removed. remove the revit element
        private void bidBrowser_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            // Removing a row from the table deletes the matching element from the active Revit
            // document.
            Element element = ElementOf(e.Row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid]);
            DocumentUtils.DeleteElement(uiApp.ActiveUIDocument.Document, element);
        }

        //what happens after a cell's value in the datagridview of bidbrowser is being updated.
        //the remaining part is not needed, since no update should be implemented.
        //(The original Elementbrowser class is being used in different applications)
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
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
            Element ele = ElementOf(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value);
        }

        //what happens after a datagridview is changed to another datagridview in this user control.
        //therefore make new actions after the grid source is changed.
        protected virtual void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            // The copied cells belong to the old grid, so the buffer is dropped to keep paste from
            // writing stale references.
            cells = null;
            DataGridView dataGridView = (DataGridView)sender;
            //set columns to be visible
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                // Columns whose names are in hiddenColumns are hidden; all other columns are made
                // visible, including any hidden before.
                bool visible = !this.hiddenColumns.Contains(col.Name);
                col.Visible = visible;
            }

            // Must run after the columns exist, because header texts are set only for columns that
            // are present.
            this.SetGridMultiLanguage(); //very important to load multilingualism parameter values for the grid
        }

        //calculate the value of miCalculateValue. 
        private void miCalculateValue_Click(object sender, EventArgs e)
        {
            // Collects the cells for each column, row by row, for the calculator dialog. Results
            // are written back only into the selected cells of the leftmost column that has a
            // selected cell (s).
            IEnumerable<DataGridViewCell> cells = this.bidBrowser.DataGridView.SelectedCells.Cast<DataGridViewCell>()
                .Where(c => !c.OwningRow.IsNewRow);
            IEnumerable<DataGridViewRow> rows = cells.Select(c => c.OwningRow).Distinct();
            IEnumerable<DataGridViewColumn> cols = this.bidBrowser.DataGridView.Columns.Cast<DataGridViewColumn>();
            IEnumerable<KeyValuePair<string, object>> columns = cols.Select(
                col => new KeyValuePair<string, object>(col.Name, new object()));
            List<List<object>> values = new List<List<object>>();
            List<DataGridViewCell> cellsForPaste = new List<DataGridViewCell>();
            // s stays -1 until a column with a selected cell is met. Columns are walked in index
            // order, so s ends up as the first such column.
            int s = -1;

            foreach (DataGridViewColumn col in this.bidBrowser.DataGridView.Columns)
            {
                List<object> vals = new List<object>();
                foreach (DataGridViewRow row in rows)
                {
                    if (s == -1 && row.Cells[col.Index].Selected == true)
                        s = col.Index;
                    // cellsForPaste follows the order of the distinct selected rows. That order
                    // must match the order of SelectedCalculatedValues, because results are
                    // matched by index.
                    if (s == col.Index && row.Cells[col.Index].Selected == true)
                        cellsForPaste.Add(row.Cells[col.Index]);
                    // The new row is already filtered out above, so this check only guards the
                    // value list.
                    if (!row.IsNewRow)
                    {
                        if (row.Cells[col.Index].Value != null)
                        {
                            double dValue = 0.0;

                            #region handling comma and doublequotes of parameter type string
                            //handling comma and doublequotes of parameter type string
                            //"Item1,item2,"item 3""
                            string strValue = row.Cells[col.Index].Value.ToString();
                            // Group separators are removed only when the culture uses a comma for
                            // them. For example, "1,250.5" becomes 1250.5. In a culture where the
                            // comma is the decimal mark, the text is left as it is.
                            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                strValue = strValue.Replace(",", "");
                            #endregion
                            #region handling various floating point characters, and return results as a double type value
                            // Text that does not parse as a number is passed on wrapped in double
                            // quotes, so the calculator can tell strings from numbers.
                            if (double.TryParse(strValue, out dValue))
                                vals.Add(dValue); //add the double value
                            else
                                vals.Add("\"" + strValue + "\""); //add the string value
                            #endregion
                        }
                        else
                        {
                            // An empty cell counts as 0, so every column list keeps one entry per
                            // selected row.
                            vals.Add(0);
                        }
                    }
                }
                values.Add(vals);
            }
            CalculateValue.CalculateValue calcVal = new CalculateValue.CalculateValue(columns, values, StorageType.Double);
            if (calcVal.ShowDialog() == DialogResult.OK)
            {
                List<object> res = calcVal.SelectedCalculatedValues;
                // Assumes that res holds at least as many entries as cellsForPaste.
                for (int i = 0; i < cellsForPaste.Count; i++)
                {
                    cellsForPaste[i].Value = res[i];
                }
            }
        }
        #endregion

        #region Private Methods
        //hides the define connections menu item unless all selected elements are structural framing
        private bool ManageDefineConnectionActivation(HashSet<Element> selectedElements)
        {
            // Any element that is not structural framing hides the menu item and returns false. An
            // empty set returns true.
            for (int i = 0; i < selectedElements.Count; i++)
            {
                if (selectedElements.ElementAt(i).Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming)
                {
                    if (miDefineConnections != null)
                    {
                        miDefineConnections.Visible = false;
                        return false;
                    }
                }
            }
            return true;
        }


        //inititalize ellements browser grid parameters with the mark parameter for the project
        public virtual List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            // The incoming list is ignored; a new list holding only the Mark parameter is
            // returned.
            list = new List<ParameterInfo>();
            list.Add(ParameterInfo.GetMarkParameterInfo());
            return list;
        }


        //another method return element info list of the selected cells (unique ones) from the grid
        public List<Element> GetSelectedElementInfoCSList()
        {
            HashSet<Element> elementInfoCS = GetSelectedElementInfoCSs();
            List<Element> list = new List<Element>();
            foreach (var item in elementInfoCS)
            {
                list.Add(item);
            }
            return list;
        }

        //a method that returns getlist of selected columns in the grid
        public List<DataGridViewColumn> GetSelectedColumns()
        {
            List<DataGridViewColumn> list = new List<DataGridViewColumn>();
            IEnumerable<DataGridViewCell> cells = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
            IEnumerable<DataGridViewColumn> cols = cells.Select(cell => cell.OwningColumn).Distinct();
            foreach (var item in cols)
            {
                list.Add(item);
            }
            return list;
        }

        //a method that returns getlist of selected rows in the grid
        public List<DataGridViewRow> GetSelectedRows()
        {
            IEnumerable<DataGridViewCell> cells = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
            IEnumerable<DataGridViewRow> rows = cells.Select(cell => cell.OwningRow).Distinct();
            return rows.ToList();
        }

        //a method that returns hashset element type of the selected cells (unique ones) from the grid
        protected HashSet<Element> GetSelectedElementInfoCSs()
        {
            IEnumerable<DataGridViewCell> cells = this.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
            IEnumerable<DataGridViewRow> rows = cells.Select(cell => cell.OwningRow).Distinct();
            HashSet<Element> elementInfoCSs = new HashSet<Element>();
            foreach (DataGridViewRow row in rows)
            {
                // Rows whose element cell is DBNull are skipped. Rows are taken distinct, so each
                // element appears once.
                if (this.bidBrowser.dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) &&
                    (!(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is DBNull)))
                {
                    Element elementInfoCS =
                        ElementOf(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value);
                    elementInfoCSs.Add(elementInfoCS);
                }
            }
            return elementInfoCSs;
        }

        //method to collect all elements (rows) in current datagridview
        /// <summary>
        /// method to collect all elements (rows) in current datagridview,
        /// no matter if they are selected or not.
        /// </summary>
        /// <returns>HashSet <Element></Element></returns>
        public HashSet<Element> GetCurrentGridViewRows()
        {
            HashSet<Element> elementInfoCSs = new HashSet<Element>();

            var rows = this.bidBrowser.dataGridView.Rows;
            foreach (DataGridViewRow row in rows)
            {
                if (this.bidBrowser.dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) &&
                    (!(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is DBNull)))
                {
                    Element elementInfoCS =
                        ElementOf(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value);
                    elementInfoCSs.Add(elementInfoCS);
                }
            }

            return elementInfoCSs;
        }

        //makes sure the element columns are part of the selected parameters, the code needs them to work.
        protected void AddSpecialColumns()
        {
            if (!this.selectedParameters.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                this.selectedParameters.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
            }

            if (!this.selectedParameters.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                this.selectedParameters.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);
            }
        }

        //save selected parameters to respective files
        protected void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            // When no file name was given, both save and load fall back to the same shared default
            // file.
            if (String.IsNullOrEmpty(_specifiedParametersFileName))
                ApplicationData.SerializeXml(selectedParameters, "SelectedParameters.xml");
            else
                ApplicationData.SerializeXml(selectedParameters, _specifiedParametersFileName);
        }

        //load selected parameters from respective files
        public List<ParameterInfo> LoadSelectedParameters()
        {
            if (String.IsNullOrEmpty(_specifiedParametersFileName))
                return ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), "SelectedParameters.xml") as List<ParameterInfo>;
            else
                return ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _specifiedParametersFileName) as List<ParameterInfo>;
        }

        //save selected parameters to respective files using static keyword. It can be used independently,
        //without an instance of this class.
        public static void SaveSelectedParameters(List<ParameterInfo> selectedParameters, string fileName)
        {
            ApplicationData.SerializeXml(selectedParameters, fileName);
        }
        //Use this method to change or set the column headers according to the selected multilanguage (instead of changing headers in the core )
        public void SetGridMultiLanguage()
        {
            DataGridView dataGridView = this.bidBrowser.dataGridView;
            //set headertext on given MUI code from selected parameters definition file
            if (this._selectedParametersInfoList == null)
                this._selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                foreach (ParameterInfo paraInfo in this._selectedParametersInfoList)
                {
                    if (!string.IsNullOrEmpty(paraInfo.mlCode) && dataGridView.Columns.Contains(paraInfo.Name))
                    {
                        dataGridView.Columns[paraInfo.Name].HeaderText = Localization.GetString(paraInfo.mlCode);
                    }
                }
            }
        }
        public DataTable GetDataTable()
        {
            return this._dataTable;
        }
        public void SetSelectedElements()
        {
            selectedElements = new HashSet<Element>();
            // Goes through every row, not only the selected ones. A cell that is not an Element
            // adds null to the set.
            foreach (DataGridViewRow selectedRow in bidBrowser.dataGridView.Rows)
            {
                try
                {
                    Element ele = ElementOf(selectedRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value);
                    selectedElements.Add(ele);
                }
                catch (Exception exp)
                {
                    NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaaa ", exp);
                }
            }
        }
        public Dictionary<string, ParameterInfo> GetAllParameters()
        {
            return this.allParameters;
        }
        public List<Element> GetAllElements()
        {
            return _allElements;
        }
        #endregion
    }
}
