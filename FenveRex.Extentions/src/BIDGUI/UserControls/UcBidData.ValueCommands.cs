/*
 * Adds the grid's value-editing commands: paste, copy between parameters, change value or
 * material, calculate with formulas, room data and set zone. Handlers that change the model run
 * their work through TaskExecutor.ExecuteTaskModalOrModless with ModelessDomainName, often in a
 * *_Task method. Each of those task methods sets ExecuteUpdater to false, opens a named
 * transaction and writes parameter values. If any element changed, it calls EndTransaction(false,
 * false) and then RefreshDataLIGHT for just the changed elements and columns. Most of them then
 * call EndTransaction(true, false) in a finally block and set ExecuteUpdater back to true.
 */
using Tallenex.Mui;
using NordeMex.GlobalConstants;
using FenveRex.Extentions.BIDGUI.BidDataFormMultiConfiguration;
using FenveRex.Extentions.BIDGUI.Utils;
using FenveRex.Extentions.CalculateValue;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using FenveRex.Extentions.Common.Controls.RoomData.Forms;
using FenveRex.Extentions.Common.Controls.RoomData.HellperClasses;
using FenveRex.Extentions.Common.Controls.SortMark;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Utilities;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MenuItem = System.Windows.Forms.MenuItem;

namespace FenveRex.Extentions.BIDGUI.UserControls
{
    public partial class UcBidData : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Pastes the values held in cellValues down the selected cell's column, one per row,
        /// starting at that cell's row. It only acts when exactly one cell is selected and
        /// cellValues is not null.
        /// </summary>
        public void menuItemPaste_Click(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedCells.Count == 1 && this.cellValues != null)
            {
                DataGridViewCell selectedCell = this.dataGridView.SelectedCells[0];
                int rowIndex = selectedCell.RowIndex;
                List<ElementParameterAndObject> elementsToModify = new List<ElementParameterAndObject>();
                // Values map to rows by position. For example, with the selection on row 3 of a
                // 5-row grid and three values, rows 3 and 4 get the first two values and the third
                // is dropped. A row whose element or parameter can't be read still uses up one
                // value.
                foreach (object cellValue in this.cellValues)
                {
                    if (rowIndex < this.dataGridView.Rows.Count)
                    {
                        ElementAndParameterInfoList elementAndParameters = BidDataUtils.GetElementAndReadParameters(this.dataGridView.Rows[rowIndex]);
                        if (elementAndParameters != null)
                        {
                            ParameterInfo parameterFromList = elementAndParameters.GetParameterFromList(selectedCell.OwningColumn.Name, StorageType.None);
                            if (parameterFromList != null)
                                elementsToModify.Add(new ElementParameterAndObject(elementAndParameters.Element, parameterFromList.P, cellValue));
                        }
                    }
                    // rowIndex moves on after every value, even one that was skipped, so each
                    // value stays tied to its own row offset.
                    ++rowIndex;
                }
                if (elementsToModify == null || elementsToModify.Count <= 0)
                    return;
                // The selected cell's column name is captured here and passed on, so the task
                // refreshes only that column.
                TaskExecutor.ExecuteTaskModalOrModless(() =>
                {
                    this.SetValuesForElementsAndParameter_Task(selectedCell.OwningColumn.Name, elementsToModify);
                }, this.ModelessDomainName);
            }

        }
        /// <summary>
        /// Writes each element/parameter/value triple inside one transaction. Entries with a null
        /// element or parameter are skipped. Only elements whose SetParameterValueNonApi call
        /// returns true are counted as changed.
        /// </summary>
        public void SetValuesForElementsAndParameter_Task(string parameterName, List<ElementParameterAndObject> elementsToModify)
        {
            // ExecuteUpdater stays false for the whole write and refresh. Any exception is
            // swallowed, and it is set back to true after the finally block.
            this.ExecuteUpdater = false;
            try
            {
                if (elementsToModify != null && elementsToModify.Count > 0)
                {
                    this.StartTransaction(Localization.GetString("menuItemCopyValue"));
                    List<Element> elementList = new List<Element>();
                    foreach (ElementParameterAndObject elementParameterAndObject in elementsToModify)
                    {
                        if (elementParameterAndObject != null && elementParameterAndObject.Element != null && elementParameterAndObject.Param != null && NordeMex.ElementUtils.ParameterUtils.SetParameterValueNonApi(this.DocumentHolder.CurrentProjectDocument, elementParameterAndObject.Param, elementParameterAndObject.Value))
                            elementList.Add(elementParameterAndObject.Element);
                    }
                    // The transaction is ended with false arguments and the grid refreshed only
                    // when at least one write succeeded. The finally call below runs in every
                    // case.
                    if (elementList != null && elementList.Count > 0)
                    {
                        this.EndTransaction(false, false);
                        this.RefreshDataLIGHT(elementList, new List<string>() { parameterName }, false);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                this.EndTransaction(true, false);
            }
            this.ExecuteUpdater = true;
        }

        /// <summary>
        /// Runs the copy-value task through the task executor so it works in both modal and
        /// modeless hosting.
        /// </summary>
        public void menuItemCopyValue_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() =>
            {
                this.menuItemCopyValue_ClickTask(sender, e);
            }, this.ModelessDomainName);
        }
        /// <summary>
        /// Copies the value of a parameter the user picks into the parameter of the current grid
        /// selection, for each target element. GetParameterNameFrom fills parameterName, parameter,
        /// elements and category by reference from the grid. Nothing is copied unless it returns
        /// true with a non-blank name and at least one element.
        /// </summary>
        public void menuItemCopyValue_ClickTask(object sender, EventArgs e)
        {
            this.ExecuteUpdater = false;
            try
            {
                string parameterName = null;
                Parameter parameter = null;
                List<Element> elements = null;
                Category category = null;
                if (ParameterSelectionUtils.GetParameterNameFrom(this.dataGridView, this.DocumentHolder.CurrentProjectDocument, ref parameterName, ref parameter, ref elements, ref category) && elements != null && elements.Count > 0 && !string.IsNullOrWhiteSpace(parameterName))
                {
                    // Builds the candidate source list from the grid's columns. It excludes the
                    // column whose name equals the target parameter's ToString() and columns with
                    // an empty name. Each remaining name is resolved against elements[0] only.
                    // Columns with no matching parameter on that first element are dropped, so the
                    // list shows parameters by column name paired with the Parameter object.
                    List<KeyValuePair<string, Parameter>> sourceParameters = this.dataGridView.Columns.Cast<DataGridViewColumn>().Where<DataGridViewColumn>(i => Operators.CompareString(i.Name, parameter.ToString(), false) != 0 && Operators.CompareString(i.Name, "", false) != 0).Select(n => new
                    {
                        key = n.Name,
                        parameter = ParameterSelectionUtils.GetParameterByColummName(n.Name, elements[0])
                    }).Where(i => i.parameter != null).Select(i => new KeyValuePair<string, Parameter>(i.key, i.parameter)).ToList<KeyValuePair<string, Parameter>>();
                    DataTable dataTable = BidDataUtils.PrepareDataTable(sourceParameters);
                    string columnNameParameter = Localization.GetString("globalCaptionParameter");
                    string caption = Localization.GetString("globalCaptionSelectToWhatToCopy");
                    // The pick dialog has two columns: the name, with the Text parameter type
                    // shown in its header, and the parameter column, sized by a single 300 width.
                    // Double-clicking a row is routed to InstaceTextParametersGetter.
                    FormShowData formShowData = new FormShowData(dataTable.DefaultView, caption, DataGridViewSelectionMode.FullRowSelect, new bool[2]
                    {
            true,
            false
                    }, new int[1] { 300 }, new string[2]
                    {
            Localization.GetString("globalCaptionParameterName") + " [" + ParameterType.Text.ToString() + "]",
            columnNameParameter
                    }, 0.0);
                    formShowData.ShowDataCellDoubleClick += InstaceTextParametersGetter.FormShowData_CellDoubleClick;
                    // Single selection means at most one source parameter is chosen. The loop
                    // below also breaks after its first row.
                    formShowData.dataGrid.MultiSelect = false;
                    if (formShowData.ShowDialog() == DialogResult.OK && formShowData.dataGrid.SelectedRows != null && formShowData.dataGrid.SelectedRows.Count > 0)
                    {
                        // When the grid selection yields a single element, the targets are widened
                        // to the list returned by BidDataUtils.GetGridViewRowsElements for the
                        // whole grid.
                        if (elements.Count == 1)
                            elements = BidDataUtils.GetGridViewRowsElements(this.dataGridView);
                        if (elements != null && elements.Count > 0)
                        {
                            // Adds the target parameter's column if it is not already shown. The
                            // returned flag is passed on to RefreshDataLIGHT so the refresh knows
                            // a column was added.
                            bool columnAdded = this.AddToSelectedAndAllParametersIfNotExist(parameterName, elements);
                            DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
                            List<Element> changedElements = new List<Element>();
                            this.StartTransaction(Localization.GetString("menuItemCopyValue"));
                            foreach (DataGridViewRow selectedRow in (IEnumerable)selectedRows)
                            {
                                // The selected row's parameter cell holds the Parameter object
                                // itself, and its Definition.Name is used as the source name for
                                // the copy.
                                Parameter sourceParameter = selectedRow.Cells[GlobalConstantsBid.ColumnName_Parameter].Value as Parameter;
                                foreach (Element element in elements)
                                {
                                    try
                                    {
                                        // Elements linked from another document are skipped. Each
                                        // element has its own try/catch, so one failing copy does
                                        // not stop the rest.
                                        if (element != null && !NordeMex.ElementUtils.DocumentUtils.IsElementLinked(element, this.DocumentHolder.CurrentProjectDocument) && NordeMex.ElementUtils.ParameterUtils.CopyParameterInstanceOrType(element, sourceParameter.Definition.Name, parameterName))
                                            changedElements.Add(element);
                                    }
                                    catch
                                    {
                                    }
                                }
                                break;
                            }
                            if (changedElements.Count > 0)
                            {
                                this.EndTransaction(false, false);
                                this.RefreshDataLIGHT(changedElements, new List<string>() { parameterName }, columnAdded);
                            }
                        }
                        else
                            MessageBox.Show(Localization.GetString("messageNoSelectedElementsInTable"), sender.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                // This message is shown when the selection produced no elements, whether or not
                // the dialog path above was taken.
                if (elements == null || elements != null && elements.Count == 0)
                    MessageBox.Show(Localization.GetString("messageNoSelectedElementsInTable"), sender.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch
            {
            }
            finally
            {
                this.EndTransaction(true, false);
            }
            this.ExecuteUpdater = true;
        }

        /// <summary>
        /// Runs the change-value task through the task executor with the control's modeless domain
        /// name.
        /// </summary>
        public void menuItemChangeValue_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() =>
            {
                this.menuItemChangeValue_ClickTask(sender, e);
            }, this.ModelessDomainName);
        }
        /// <summary>
        /// Changes the value of the first selected column's parameter for every selected row. The
        /// path depends on how the parameter is stored across the selected rows. Non-ElementId
        /// parameters get a typed input dialog. Material parameters get a material picker.
        /// Family-type parameters are handed to menuItemReplaceNestedType_Click_Task. Any other
        /// ElementId parameter changes nothing.
        /// </summary>
        public virtual void menuItemChangeValue_ClickTask(object sender, EventArgs e)
        {
            this.ExecuteUpdater = false;
            try
            {
                List<ElementAndParameterInfoList> selectedElementsAndReadParameters = BidDataUtils.GetSelectedElementsAndReadParameters(this.dataGridView);
                if (selectedElementsAndReadParameters != null && selectedElementsAndReadParameters.Count > 0)
                {
                    List<DataGridViewColumn> selectedColumns = DgvUtils.GetSelectedColumns(this.dataGridView);
                    if (selectedColumns != null && selectedColumns.Count > 0)
                    {
                        // Only the first selected column is used, even when several columns are
                        // selected.
                        string parameterName = selectedColumns[0].Name;
                        if (!ElementAndParameterInfoList.CheckIfListContainsElementIdParameterStorageType(selectedElementsAndReadParameters, parameterName))
                        {
                            ParameterInfo parameterFromList = selectedElementsAndReadParameters[0].GetParameterFromList(parameterName, StorageType.None);
                            if (parameterFromList != null)
                            {
                                // The input dialog is set up from the first selected cell and the
                                // first row's parameter info. That info supplies the storage type
                                // and the parameter definition's UnitType, and the document's
                                // units are passed in as well. The one value returned is applied
                                // to every row.
                                FormGetValue formGetValue = new FormGetValue(Localization.GetString("menuItemChangeValue"), this.dataGridView.SelectedCells[0], parameterFromList.StorageType, this.DocumentHolder.CurrentProjectDocument.GetUnits(), parameterFromList.P.Definition.UnitType);
                                if (formGetValue.ShowDialog() == DialogResult.OK)
                                {
                                    // The transaction is named after the localized command when
                                    // the sender's text contains "datagrid", and after the
                                    // sender's own text otherwise, for example a menu item's
                                    // caption.
                                    this.StartTransaction(sender.ToString().ToLower().Contains("datagrid") ? Localization.GetString("menuItemChangeValue") : sender.ToString());
                                    List<Element> changedElements = new List<Element>();
                                    List<string> changedColumns = new List<string>();
                                    foreach (ElementAndParameterInfoList elementAndParameters in selectedElementsAndReadParameters)
                                    {
                                        try
                                        {
                                            // Linked elements are skipped, and so are rows whose
                                            // parameter is missing or read-only. A failing row is
                                            // caught on its own and the loop goes on.
                                            if (elementAndParameters.Element != null && !NordeMex.ElementUtils.DocumentUtils.IsElementLinked(elementAndParameters.Element, this.DocumentHolder.CurrentProjectDocument))
                                            {
                                                ParameterInfo rowParameter = elementAndParameters.GetParameterFromList(parameterName, StorageType.None);
                                                if (rowParameter != null && !rowParameter.IsReadOnly && NordeMex.ElementUtils.ParameterUtils.SetParameterValueNonApi(this.DocumentHolder.CurrentProjectDocument, rowParameter.P, formGetValue.ReturnValueObject))
                                                {
                                                    changedElements.Add(elementAndParameters.Element);
                                                    // changedColumns can only ever hold parameterName.
                                                    // The Any check keeps it to one entry however many
                                                    // rows change.
                                                    if (!changedColumns.Any<string>(i => i == parameterName))
                                                        changedColumns.Add(parameterName);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (changedElements.Count > 0 && changedColumns.Count > 0)
                                    {
                                        this.EndTransaction(false, false);
                                        this.RefreshDataLIGHT(changedElements, changedColumns, false);
                                    }
                                }
                            }
                        }
                        else if (ElementAndParameterInfoList.CheckIfListContainsMaterialTypeParameter(selectedElementsAndReadParameters, parameterName))
                        {
                            this.StartTransaction(sender.ToString().ToLower().Contains("datagrid") ? Localization.GetString("menuItemChangeValue") : sender.ToString());
                            List<Element> proceedElements = new List<Element>();
                            this.ChangeMaterial(parameterName, selectedElementsAndReadParameters, ref proceedElements);
                            if (proceedElements != null && proceedElements.Count > 0)
                            {
                                this.EndTransaction(false, false);
                                this.RefreshDataLIGHT(proceedElements, new List<string>() { parameterName }, false);
                            }
                        }
                        else if (ElementAndParameterInfoList.CheckIfListContainsFamilyTypeParameterType(selectedElementsAndReadParameters, parameterName))
                            this.menuItemReplaceNestedType_Click_Task(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are logged through DebugUtils rather than swallowed silently.
                // The finally block and the ExecuteUpdater reset still run.
                DebugUtils.WriteLine(" menuItemChangeValue_Click(System.Object sender, System.EventArgs e)  ", ex);
            }
            finally
            {
                this.EndTransaction(true, false);
            }
            this.ExecuteUpdater = true;
        }
        /// <summary>
        /// Lets the user pick one material and assigns its ElementId to parameterName on every
        /// listed element. Returns the picked material's name, or an empty string if nothing was
        /// picked or resolved. proceedElements is always replaced by a new list, so the caller gets
        /// an empty list rather than null when nothing changes.
        /// </summary>
        private string ChangeMaterial(string parameterName, List<ElementAndParameterInfoList> elementsToChange, ref List<Element> proceedElements)
        {
            proceedElements = new List<Element>();
            string materialName = string.Empty;
            // The list-level lookup must find an ElementId-stored Material parameter. Otherwise no
            // dialog is shown and nothing changes.
            ParameterInfo firstParameterInfo = ElementAndParameterInfoList.GetParameterFromList(elementsToChange, parameterName, StorageType.ElementId);
            if (firstParameterInfo != null && firstParameterInfo.StorageType == StorageType.ElementId && firstParameterInfo.ParameterType == ParameterType.Material)
            {
                DataTable propertyDataTable = BidDataUtils.PrepareDataTAbleForChangeMaterial(this.DocumentHolder.CurrentProjectDocument);
                if (propertyDataTable != null)
                {
                    FormShowData formShowData = new FormShowData(propertyDataTable.DefaultView, "Change Material", DataGridViewSelectionMode.FullRowSelect, new bool[2]
                    {
            true,
            false
                    }, new int[1] { 300 }, new string[2]
                    {
            "Material",
            ""
                    }, 0.0);
                    formShowData.Width = 300;
                    formShowData.EnableDoubleClick();
                    formShowData.dataGrid.MultiSelect = false;
                    if (formShowData.ShowDialog() == DialogResult.OK)
                    {
                        DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
                        ElementId id = null;
                        foreach (DataGridViewRow selectedRow in (IEnumerable)selectedRows)
                        {
                            // The picked row's "CategoryId" cell is read as the material's
                            // ElementId. Only the first selected row is used.
                            id = (ElementId)selectedRow.Cells["CategoryId"].Value;
                            break;
                        }
                        if (id != null)
                        {
                            foreach (ElementAndParameterInfoList elementAndParameters in elementsToChange)
                            {
                                try
                                {
                                    // The id is resolved in each element's own document. Elements
                                    // whose document has no element with that id are skipped.
                                    Element element = CollectorUtils.GetElement(elementAndParameters.Element.Document, id);
                                    if (element != null)
                                    {
                                        ParameterInfo parameterFromList = elementAndParameters.GetParameterFromList(parameterName, StorageType.ElementId);
                                        // Parameter.Set(ElementId) must return true for the
                                        // element to count as changed. Read-only or non-Material
                                        // parameters on individual rows are left alone.
                                        if (parameterFromList != null && firstParameterInfo.P != null && !parameterFromList.IsReadOnly && parameterFromList.StorageType == StorageType.ElementId && parameterFromList.ParameterType == ParameterType.Material && parameterFromList.P.Set(id))
                                            proceedElements.Add(elementAndParameters.Element);
                                        // The name comes from the first element the id resolves
                                        // to, even if setting that element's parameter failed.
                                        if (string.IsNullOrWhiteSpace(materialName))
                                            materialName = element.Name;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            return materialName;
        }
        /// <summary>
        /// Shows room data using the LessWall wall calculation method.
        /// </summary>
        public void menuItemShowRoomDataLessWall_Click(object sender, EventArgs e)
        {
            this.ShowRoomsData(WallCalculationMetod.LessWall);
        }
        /// <summary>
        /// Shows room data using the CeilingHeight wall calculation method.
        /// </summary>
        public void menuItemShowRoomsDataByCeilingHeight_Click(object sender, EventArgs e)
        {
            this.ShowRoomsData(WallCalculationMetod.CeilingHeight);
        }

        /// <summary>
        /// Collects room and wall data for the grid's selection and shows it in FormShowRoomsData.
        /// The selection ids come back as a DataTable, and RoomWalls.GetRoomsWalls fills
        /// returnDataSet and can update that table by reference. The flags passed are: rooms false,
        /// ceiling on, no existing wall data set, suppress on. If the call reports failure, no form
        /// is shown.
        /// </summary>
        public void ShowRoomsData(WallCalculationMetod oWallCalculationMetod)
        {
            DataTable selectionIds = BidDataUtils.GetSelectionIds(this.dataGridView);
            if (selectionIds != null)
            {
                DataSet returnDataSet = new DataSet();
                if (selectionIds != null)
                {
                    bool rooms = false;
                    DataSet roomWall = null;
                    bool getCeiling = true;
                    bool suppress = true;
                    bool success = RoomWalls.GetRoomsWalls(DocumentHolder.UiApp, ref returnDataSet, ref selectionIds, oWallCalculationMetod, rooms, getCeiling, roomWall, suppress);
                    if (!success) return;
                    FormShowRoomsData formShowRoomsData = new FormShowRoomsData(returnDataSet.Tables["RoomCurves"], selectionIds, DocumentHolder.UiApp, "MultipleSegmentDataCompact");
                    // The form is told whether this control is hosted modeless through
                    // initTransaction4Modless.
                    formShowRoomsData.initTransaction4Modless = this.IsModeless;
                    formShowRoomsData.ShowDialog();
                }
                // The "RoomCurves" table is removed from the local data set after the form closes.
                if (returnDataSet.Tables.Contains("RoomCurves"))
                    returnDataSet.Tables.Remove("RoomCurves");
            }

        }

        /// <summary>
        /// Opens the formula-based value calculator for the selected parameter. The target elements
        /// are widened to all grid rows when only one element is selected. If the host form is
        /// modal the calculator runs directly; otherwise it runs through the task executor.
        /// </summary>
        public void menuItemCalculateValue_Click_WithFormulasPersistance(object sender, EventArgs e)
        {
            string parameterName = null;
            Parameter parameter = null;
            List<Element> elements = null;
            Category category = null;
            if (ParameterSelectionUtils.GetParameterNameFrom(this.dataGridView, this.DocumentHolder.CurrentProjectDocument, ref parameterName, ref parameter, ref elements, ref category))
            {
                if (elements.Count == 1)
                    elements = BidDataUtils.GetGridViewRowsElements(this.dataGridView);
                if (elements != null)
                {
                    try
                    {
                        bool isInstanceParameter = true;
                        // GetParameter resolves the Parameter by name. It can replace the element
                        // list by reference and reports whether the parameter is an instance one.
                        Parameter selectedParameter = ParameterSelectionUtils.GetParameter(this.dataGridView, parameterName, ref elements, ref isInstanceParameter);
                        ParameterInfo parameterInfo = new ParameterInfo(selectedParameter, isInstanceParameter);
                        if (selectedParameter != null)
                        {
                            if (this.FindForm().Modal)
                            {
                                this.CalculateValueWithFormulasForm(category, elements, parameterInfo);
                            }
                            else
                            {
                                TaskExecutor.ExecuteTaskModalOrModless(() =>
                                {
                                    this.CalculateValueWithFormulasForm(category, elements, parameterInfo);
                                }, this.ModelessDomainName);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure hides any progress display and shows the exception message to
                        // the user instead of passing it on.
                        ProgressUtilities.Hide();
                        MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
        }
        /// <summary>
        /// Shows the formula calculator and writes the accepted results back to the elements. Saved
        /// formulas for the parameter are looked up only when the configuration controller has a
        /// non-empty formula list. The formula check family's path is left empty when the file does
        /// not exist under LibraryLocation.
        /// </summary>
        private void CalculateValueWithFormulasForm(Category category, List<Element> elements, ParameterInfo selectedParameterInfo)
        {
            this.ExecuteUpdater = false;
            ParameterFormulas formulasForParameter = null;
            if (this.FormMultiConfigurationController != null && this.FormMultiConfigurationController._formulasController != null && this.FormMultiConfigurationController._formulasController.AvailableFormulasForParameters.Formulas != null && this.FormMultiConfigurationController._formulasController.AvailableFormulasForParameters.Formulas.Count > 0)
                formulasForParameter = this.FormMultiConfigurationController._formulasController.GetFormulasForParameter(selectedParameterInfo);
            string libraryLocation = this.LibraryLocation;
            string fileNameZip;
            // Picks one of two formula check family files, depending on whether the document's
            // display unit system is IMPERIAL.
            if (this.DocumentHolder.DisplayUnitSystem != DisplayUnit.IMPERIAL)
                fileNameZip = GlobalConstantsBid.File_I_FormulaCheckFamily;
            else
                fileNameZip = GlobalConstantsBid.File_M_FormulaCheckFamily;
            string extractPath = Path.Combine(libraryLocation, fileNameZip);
            Dictionary<string, ParameterInfo> visibleParametersInfoForCalculateValue = InstaceTextParametersGetter.GetAllVisibleParametersInfoForCalculateValue(this.DocumentHolder.CurrentProjectDocument, category, selectedParameterInfo.StorageType, true);
            CalculateValueWithFormulas calculateValueWithFormulas = new CalculateValueWithFormulas(this.DocumentHolder.CurrentProjectDocument, visibleParametersInfoForCalculateValue, elements, selectedParameterInfo, formulasForParameter);
            try
            {
                calculateValueWithFormulas.PathForFormulaCheckFamily = !File.Exists(extractPath) ? string.Empty : extractPath;
            }
            catch
            {
            }
            // Values are written only when the dialog returns OK and at least one element is
            // listed for writing. SelectedCalculatedValues is matched to ElementsAfterCalculation
            // by position.
            if (calculateValueWithFormulas.ShowDialog() == DialogResult.OK && calculateValueWithFormulas.ElementsAfterCalculation != null && calculateValueWithFormulas.ElementsAfterCalculation.Count > 0)
            {
                this.AddToSelectedAndAllParametersIfNotExist(selectedParameterInfo);
                List<object> selectedCalculatedValues = calculateValueWithFormulas.SelectedCalculatedValues;
                try
                {
                    this.AssignCalculatedValuesAndRefreshDataGrid(selectedParameterInfo.Name, calculateValueWithFormulas.ElementsAfterCalculation, selectedCalculatedValues);
                }
                catch
                {
                    // ExecuteUpdater is restored before the write error is rethrown to the caller,
                    // which shows it in a message box.
                    this.ExecuteUpdater = true;
                    throw;
                }
            }
            // Formulas are saved whenever the calculator's UpdateFormulas flag is set, even if the
            // dialog was not confirmed with OK.
            if (calculateValueWithFormulas.UpdateFormulas && this.FormMultiConfigurationController != null && this.FormMultiConfigurationController._formulasController != null)
            {
                this.FormMultiConfigurationController._formulasController.AddUpdateFormulas(calculateValueWithFormulas.FormulasForParameter);
                this.FormMultiConfigurationController.SaveFormulasByCurrentSelectedParametersFile();
            }
            this.ExecuteUpdater = true;
        }
        /// <summary>
        /// The result list must line up one-to-one with elements, by index. A shorter list makes
        /// result[index] throw, and no catch here stops it.
        /// </summary>
        private void AssignCalculatedValuesAndRefreshDataGrid(string parameterName, List<Element> elements, List<object> result)
        {
            // One transaction covers all writes. Any exception ends it with true and is rethrown,
            // and a run with no changed elements also ends it with true.
            this.StartTransaction(Localization.GetString("menuItemCalculateValue"));
            List<Element> changedElements = new List<Element>();
            // index advances for every element, even one that lacks the parameter. For example,
            // with elements A, B, C and results 1, 2, 3, if B has no parameter then A gets 1 and C
            // still gets 3.
            int index = 0;
            try
            {
                foreach (Element element in elements)
                {
                    Parameter parameterInstanceOrType = NordeMex.ElementUtils.ParameterUtils.GetParameter_InstanceOrType(element, parameterName);
                    if (parameterInstanceOrType != null && NordeMex.ElementUtils.ParameterUtils.SetParameterValue(parameterInstanceOrType, result[index]))
                        changedElements.Add(element);
                    ++index;
                }
            }
            catch
            {
                this.EndTransaction(true, false);
                throw;
            }
            if (changedElements != null && changedElements.Count > 0)
            {
                this.EndTransaction(false, false);
                this.RefreshDataLIGHT(changedElements, new List<string>() { parameterName }, false);
            }
            else
                this.EndTransaction(true, false);
        }
        /// <summary>
        /// Runs the set-zone task through the task executor with the control's modeless domain
        /// name.
        /// </summary>
        public void menuItemSetZone_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() =>
            {
                this.menuItemSetZone_ClickTask(sender, e);
            }, this.ModelessDomainName);
        }
    }
}
