/*
 * Loads the rules and category lists from XML files in a library folder, and keeps a rule choice
 * for each row of a selected-components grid. RulesSelection maps each component row's "ID" to the
 * Guid "Id" of a row in the rules grid. When the component selection changes, the rules grid is
 * rebound to the DataTable behind that row's "Rule" combo cell, and the stored choice is
 * reselected or the first rule is recorded. A selection change in the rules grid stores the new
 * choice. SetControls1 must run first because it creates the dictionary. GetConnect2CategoryData
 * separately builds a key/label table of Revit categories for a connection mode.
 */
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Serializations;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.Common.StorageClasses;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using SerializationUtils = NordeMex.Utilities.SerializationUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace FenveRex.Extentions.InsertElements.InsertElements
{
    public class InsertElementsControler
    {
        /// <summary>
        /// Keys are the int "ID" cells of component rows, and values are rule Guids. It stays null
        /// until SetControls1 runs.
        /// </summary>
        public Dictionary<int, Guid> RulesSelection;
        public bool CloseForm = false;
        public FamilySymbolsData SelectedFamilySymbolsData;

        protected TreeView tvComponents;
        protected DataGridView _dataGridViewSelectedComponents;
        protected Label lbInsertedElements;
        protected Button btRemovePlus;
        protected DataGridView dgElements;
        protected DataTable dtElements;
        protected Label labelElementsInserted;
        protected DataGridView _dataGridViewRules;
        protected DataGridView _dataGridViewParameters;
        protected string Rules_HeaderText;
        /// <summary>
        /// File names are combined with the library folder, so a folder "Lib" gives
        /// "Lib\CategoryList.xml" and "Lib\RulesList.xml".
        /// </summary>
        static protected string CategoryList_FileName = "CategoryList.xml";
        static protected string RulesList_FileName = "RulesList.xml";

        protected bool _showDataError = true;
        /// <summary>
        /// Holds the ID of the component row whose rules are bound, or -1 when none are.
        /// SelectedComponents_SelectionChanged compares against it to skip rebinding for the same
        /// row.
        /// </summary>
        protected int currentRow = -1;

        /// <summary>
        /// The flag is cleared again in SetRules' finally block, so a binding exception cannot
        /// leave later selection handling blocked.
        /// </summary>
        private bool _setsNull = false;

        /// <summary>
        /// Any exception during deserialization is logged and null is returned, so callers must
        /// check the result.
        /// </summary>
        public static RulesList GetRulesList(string libraryLocation)
        {
            try
            {

                string categoryListPath = Path.Combine(libraryLocation, RulesList_FileName);
                RulesList rulesList = SerializationUtils.Serializer.DeserializeXml(typeof(RulesList), categoryListPath, false) as RulesList;
                return rulesList;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  GetCategoryList()  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Works like GetRulesList but reads CategoryList.xml, and returns null after logging any
        /// exception.
        /// </summary>
        public static CategoryList GetCategoryList(string libraryLocation)
        {
            try
            {

                string categoryListPath = Path.Combine(libraryLocation, CategoryList_FileName);
                CategoryList categoryList = SerializationUtils.Serializer.DeserializeXml(typeof(CategoryList), categoryListPath, false) as CategoryList;
                return categoryList;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  GetCategoryList()  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Calling this again replaces RulesSelection with an empty dictionary and drops every
        /// stored rule choice.
        /// </summary>
        protected void SetControls1()
        {
            this._dataGridViewSelectedComponents.CellValueChanged += _dataGridViewSelectedComponents_CellValueChanged;
            this.RulesSelection = new Dictionary<int, Guid>();



        }

        /// <summary>
        /// Both grids are emptied first, so a null table leaves them blank. A non-null table must
        /// have "Id", "RulesConfigurationItem" and "Name" columns. Otherwise the column lookup
        /// yields null, and the exception is caught and logged with the grids left partly bound.
        /// </summary>
        protected void SetRules(DataTable dataTable)
        {
            try
            {
                // While this flag is set, SelectionChanged events raised by clearing and binding
                // DataSource are ignored, so no stored rule choice is overwritten.
                _setsNull = true;
                _dataGridViewRules.DataSource = null;
                _dataGridViewParameters.DataSource = null;
                if (dataTable != null)
                {


                    _dataGridViewRules.DataSource = dataTable;
                    _dataGridViewRules.Columns["Id"].Visible = false;
                    _dataGridViewRules.Columns["RulesConfigurationItem"].Visible = false;

                    _dataGridViewRules.Columns["Name"].HeaderText = Rules_HeaderText;

                    // The flag has to be cleared before the call because SetRulesSelection returns
                    // at once while it is set.
                    _setsNull = false;

                    SetRulesSelection();


                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetRules(DataTable dataTable)  ", ex);
            }
            finally
            {
                _setsNull = false;
            }
         }

        /// <summary>
        /// With setValue true and an existing entry, it overwrites the entry with the rules grid's
        /// current "Id". Otherwise it looks for the stored Guid among the rule rows and makes that
        /// row current. For example, component 7 mapped to Guid G selects the row whose Id is G. A
        /// component with no entry gets the first rule row selected and recorded.
        /// </summary>
        private void SetRulesSelection(bool setValue= false)
        {
            try
            {
                if (_setsNull == true)
                    return;
                DataGridViewCell currentCell = this._dataGridViewSelectedComponents.CurrentCell;

                if (currentCell == null)
                    return;

                DataGridViewRow row = currentCell.OwningRow;
                // The "ID" cell must hold a boxed int; any other type makes this cast throw, and
                // the exception is caught below.
                int ID = (int)(row.Cells["ID"]).Value;

                if (this.RulesSelection.ContainsKey(ID))
                {
                    if (setValue)
                    {
                        this.RulesSelection[ID] = (Guid)this._dataGridViewRules.CurrentCell.OwningRow.Cells["Id"].Value;

                        return;
                    }
                    Guid id = this.RulesSelection[ID];
                    for (int i = 0; i < _dataGridViewRules.Rows.Count; i++)
                    {
                        var ruleRow = _dataGridViewRules.Rows[i];
                        var cellId = (Guid)ruleRow.Cells["Id"].Value;
                        if (cellId == id)
                        {
                            this._dataGridViewRules.CurrentCell = this._dataGridViewRules.Rows[i].Cells["Name"];
                            return;
                           
                        }

                    }
                }
                // Reached when the component has no stored choice. An empty rules grid makes
                // Rows[0] throw, which is logged and records nothing.
                this._dataGridViewRules.CurrentCell= this._dataGridViewRules.Rows[0].Cells["Name"];

                Guid id1 = (Guid)this._dataGridViewRules.CurrentCell.OwningRow.Cells["Id"].Value;
                this.RulesSelection.Add(ID, id1);


            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetRulesSelection()  ", ex);
            }
        }
        
        protected void _dataGridViewSelectedComponents_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
    
    }


        /// <summary>
        /// Rebinding happens only when the current row's ID differs from currentRow and its "Rule"
        /// cell is a combo cell backed by a DataTable whose "Id" column is Guid. Otherwise the
        /// previous rules stay shown. With no current cell, both grids are cleared and currentRow
        /// is reset to -1. The remove button state is refreshed after either path.
        /// </summary>
        public void SelectedComponents_SelectionChanged()
        {

            try
            {
                DataGridViewCell cell = this._dataGridViewSelectedComponents.CurrentCell;
                
                if (cell != null)
                {
                    int rowIndex = cell.RowIndex;
                    var row = this._dataGridViewSelectedComponents.Rows[rowIndex];
                    int ID = GetDataGridViewSelectedComponentsRowID();
                    // Moving between cells of the same row keeps the same ID, so the rules grid is
                    // not rebound and the rule choice shown for that row is kept.
                    if (this.currentRow != ID && rowIndex >= 0)
                    {
                        DataGridViewComboBoxCell comboCell = row.Cells["Rule"] as DataGridViewComboBoxCell;
                        if (comboCell != null)
                        {
                            DataTable table = comboCell.DataSource as DataTable;
                            // The Guid check keeps the later (Guid) casts in SetRulesSelection
                            // valid for every rule row.
                            if (table != null && table.Columns["Id"].DataType == typeof(Guid))
                            {
                                currentRow = ID;
                                SetRules(table);
                            }
                        }
                    }
                }
                else
                {
                    
                        currentRow = -1;
                        SetRules(null);
                    
                }
                this.SetButtonsEnabled();
                return;
                
                
                
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SelectedComponents_SelectionChanged()  ", ex);
            }
            return;
         }

        /// <summary>
        /// Returns -1 when there is no current cell, and also when the "ID" cast fails; that
        /// failure is logged.
        /// </summary>
        private int GetDataGridViewSelectedComponentsRowID()
        {
            try
            {
                DataGridViewCell cell = this._dataGridViewSelectedComponents.CurrentCell;
                if (cell != null)
                {
                    return (int)cell.OwningRow.Cells["ID"].Value;

                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);

            }
            return -1;
        }

        /// <summary>
        /// Besides enabling the remove button only when at least one cell is selected, each call
        /// sets _showDataError back to true.
        /// </summary>
        public void SetButtonsEnabled()
        {
            try
            {

                this._showDataError=true;
                
                if (this._dataGridViewSelectedComponents.SelectedCells.Count > 0)
                {
                    this.btRemovePlus.Enabled = true;
                    return;
                }
                this.btRemovePlus.Enabled = false;
                return;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetButtonsEnabled()  ", ex);
            }
            return;
         }

        /// <summary>
        /// Records the newly selected rule for the current component. SetRulesSelection ignores the
        /// call while SetRules is rebinding.
        /// </summary>
        protected void _dataGridViewRules_SelectionChanged(object sender, EventArgs e)
        {

           SetRulesSelection(true);
        }

        /// <summary>
        /// The first row has key "-1" and the "labelEverything" text. Each other key is a
        /// BuiltInCategory integer written as a string, with the category's display label from
        /// GetLabelFor. A mode matching neither constant yields only the "-1" row.
        /// </summary>
        public static DataTable GetConnect2CategoryData(Document doc, string mode)
        {
            DataTable dataTable = RuleParameterSet.GetKeyValuesDataTable();
            
            dataTable.Rows.Add(new object[] {
                            "-1",
                            Mui.Localization.GetString("labelEverything")});


            // The V connection mode lists roofs, floors, structural foundations, structural
            // framing and category -2000530.
            if (mode == MEP.Common.HangersManager.ConnectionType_V_RuleParameterName)
            {

                dataTable.Rows.Add(new object[] {
                            ((int)BuiltInCategory.OST_Roofs).ToString(),
                            Utilities.Utilities.GetLabelFor(doc, BuiltInCategory.OST_Roofs) });

                dataTable.Rows.Add(new object[] {
                            ((int)BuiltInCategory.OST_Floors).ToString(),
                            Utilities.Utilities.GetLabelFor(doc, BuiltInCategory.OST_Floors) });

                dataTable.Rows.Add(new object[] {
                            ((int)BuiltInCategory.OST_StructuralFoundation).ToString(),
                            Utilities.Utilities.GetLabelFor(doc, BuiltInCategory.OST_StructuralFoundation) });

                dataTable.Rows.Add(new object[] {
                            ((int)BuiltInCategory.OST_StructuralFraming).ToString(),
                            Utilities.Utilities.GetLabelFor(doc, BuiltInCategory.OST_StructuralFraming) });

                dataTable.Rows.Add(new object[] {
                            (-2000530).ToString(),
                            Utilities.Utilities.GetLabelFor(doc, (BuiltInCategory)(-2000530)) });
           
            }
            else if (mode == MEP.Common.HangersManager.ConnectionType_H_RuleParameterName)
            {

                dataTable.Rows.Add(new object[] {
                            ((int)BuiltInCategory.OST_Walls).ToString(),
                            Utilities.Utilities.GetLabelFor(doc, BuiltInCategory.OST_Walls) });


                dataTable.Rows.Add(new object[] {
                            ((int)BuiltInCategory.OST_StructuralColumns).ToString(),
                            Utilities.Utilities.GetLabelFor(doc, BuiltInCategory.OST_StructuralColumns) });


                dataTable.Rows.Add(new object[] {
                            ((int)BuiltInCategory.OST_StructuralFraming).ToString(),
                            Utilities.Utilities.GetLabelFor(doc, BuiltInCategory.OST_StructuralFraming) });

                dataTable.Rows.Add(new object[] {
                            (-2000530).ToString(),
                            Utilities.Utilities.GetLabelFor(doc, (BuiltInCategory)(-2000530)) });
               
           }
            return dataTable;
        }
    }
}
