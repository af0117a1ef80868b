/*
 * Adds formula calculation to a DataGridView of Revit elements, driven by a list of FormulaData
 * read from an XML settings file. Init loads the settings, inserts two context menu items and
 * stores the UIApplication and active Document, which later parameter lookups rely on. "Set
 * normatives" gathers input values from project information, from the selected elements and from
 * any FormulaData already stored on them. It lets the user edit those values in a FormShowData
 * dialog and serializes the result into each selected element. "Calculate" reads that stored
 * FormulaData back from each selected row, evaluates its formula with CalculateValue and writes
 * the single result to the element parameter named by the column. Both actions act only when every
 * selected cell lies in one column that has exactly one matching FormulaData entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.CalculateValue;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.Utilities.SerializationUtils;
using Serializer = NordeMex.Utilities.SerializationUtils.Serializer;


namespace FenveRex.Extentions.Common.FormulaCalculator
{
    /// <summary>
    /// One instance serves one grid's context menu; its fields carry state between a menu click,
    /// the dialog it opens and that dialog's event handlers.
    /// </summary>
    public class FormulaCalculator
    {
        /// <summary>
        /// The form hosting the grid implements this so Calculate can ask it to refresh after
        /// parameter values change; forms that do not implement it are simply not refreshed.
        /// </summary>
        public interface IFormFormulaCalculator {
            void RefreshFormulaCalculatorForm();
        }

        /// <summary>
        /// Each constant is used both as the menu item's Name, for lookup by key in
        /// SetContextOpening, and as its visible Text.
        /// </summary>
        private const string miFormulaCalculatorCalculate_Name = "miFormulaCalculatorCalculate";
        private const string miFormulaCalculatorSetNormatives_Name = "miFormulaCalculatorSetNormatives";

        /// <summary>
        /// This DataTable column holds the NormativeDataItem object itself, so the handlers can
        /// read its source and file name and the OK branch can rebuild items from the grid rows.
        /// </summary>
        private const string NormativeDataItem_ColumnName = "NormativeDataItem";

        /// <summary>
        /// Each entry ties a grid column (ParameterName, also the element parameter that receives
        /// the result) to the element parameter holding its serialized FormulaData
        /// (FormulaDataParameterName). GetFormulaData returns these same objects, so the template
        /// value edits made in SetNormatives stay in this list.
        /// </summary>
        public List<FormulaData> FormulaDataList;

        /// <summary>
        /// Holds the formula text shown in the dialog's label; SetNormatives sets it before
        /// ShowDialog because the shown handler reads it.
        /// </summary>
        private string _currentFormula;

        /// <summary>
        /// Carries a comma-parsed number from CellValidating to CellValidated for the same cell,
        /// and is cleared once it has been written.
        /// </summary>
        double? _changedValue = null;

        private List<Element> _elements;
        /// <summary>
        /// Set by SetuiApp; GetParameter uses _document to reach project information for
        /// Project-sourced items.
        /// </summary>
        private UIApplication _uiApp;
        private Document _document;


        /// <summary>
        /// Leaves all fields unset; usable instances come from Init, which fills FormulaDataList
        /// from XML and then calls SetContextMenuStrip and SetuiApp.
        /// </summary>
        public FormulaCalculator() {
        }



        /// <summary>
        /// Resolves FileName through ProgramData.GetFullPath and deserializes the whole calculator
        /// from XML; any exception is logged and yields null, so callers must check the result.
        /// </summary>
        static private FormulaCalculator Init(string FileName) {
            try {
                string pathFileName = ProgramData.GetFullPath(FileName);
                return (Serializer.DeserializeXml(typeof(FormulaCalculator), pathFileName, false) as FormulaCalculator);
            }
            catch (Exception e) {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" Init(string FileName)  ", e);
            }
            return (null);
        }

        /// <summary>
        /// Only a successfully loaded calculator gets its menu items and application wired; on
        /// failure null is returned and the menu is left unchanged.
        /// </summary>
        public static FormulaCalculator Init(UIApplication uiApp, string FileName, ref ContextMenuStrip contextMenuStrip) {
            FormulaCalculator formulaCalculator = Init(FileName);
            if (formulaCalculator != null) {
                formulaCalculator.SetContextMenuStrip(ref contextMenuStrip);
                formulaCalculator.SetuiApp(uiApp);
            }
            return (formulaCalculator);
        }


        public void SetuiApp(UIApplication uiApp) {
            _uiApp = uiApp;
            // The document is taken from the active UI document at this moment, and later Project
            // lookups keep using it because _document is only assigned here.
            _document = _uiApp.ActiveUIDocument.Document;
        }


        /// <summary>
        /// Each item is inserted at index 0, so the final order at the top of the menu is
        /// set-normatives, then calculate, then the separator, followed by the strip's existing
        /// items.
        /// </summary>
        public void SetContextMenuStrip(ref ContextMenuStrip contextMenuStrip) {
            ToolStripSeparator toolStripSeparator = new ToolStripSeparator();
            toolStripSeparator.Name = "miFormulaCalculatorSeparator";
            contextMenuStrip.Items.Insert(0, toolStripSeparator);

            ToolStripMenuItem toolStripMenuItemCalculate = new ToolStripMenuItem();
            toolStripMenuItemCalculate.Name = miFormulaCalculatorCalculate_Name;
            toolStripMenuItemCalculate.Text = miFormulaCalculatorCalculate_Name;
            toolStripMenuItemCalculate.Click += new EventHandler(miFormulaCalculatorCalculate_Click);
            contextMenuStrip.Items.Insert(0, toolStripMenuItemCalculate);

            ToolStripMenuItem toolStripMenuItemNormatives = new ToolStripMenuItem();
            toolStripMenuItemNormatives.Name = miFormulaCalculatorSetNormatives_Name;
            toolStripMenuItemNormatives.Text = miFormulaCalculatorSetNormatives_Name;
            toolStripMenuItemNormatives.Click += new EventHandler(miFormulaCalculatorSetNormatives_Click);
            contextMenuStrip.Items.Insert(0, toolStripMenuItemNormatives);
        }

        /// <summary>
        /// Returns silently unless the menu was opened over a DataGridView, the selected cells span
        /// exactly one column, and exactly one FormulaData has that column's name as ParameterName.
        /// </summary>
        void miFormulaCalculatorCalculate_Click(object sender, EventArgs e) {
            ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
            if (toolStripMenuItem != null) {
                ContextMenuStrip contextMenuStrip = toolStripMenuItem.GetCurrentParent() as ContextMenuStrip;
                if (contextMenuStrip != null) {
                    DataGridView dataGridView = contextMenuStrip.SourceControl as DataGridView;
                    if (dataGridView != null) {

                        // Distinct over the owning columns means cells in rows 1 to 3 of one
                        // column give a count of 1; adding one cell from another column gives 2
                        // and the click does nothing.
                        List<DataGridViewColumn> dataGridViewColumns = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
                        if (dataGridViewColumns.Count != 1)
                            return;

                        string columnName = dataGridViewColumns[0].Name;

                        List<FormulaData> formulaDataList = GetFormulaData(columnName);
                        if (formulaDataList.Count != 1)
                            return;


                        this.Calculate(columnName, dataGridView);
                    }
                }
            }
        }

        /// <summary>
        /// For every distinct selected row, reads the FormulaData serialized on that row's element,
        /// evaluates its formula and writes the result; rows whose element has no stored data, or
        /// that yield anything other than exactly one value, are skipped. The template supplies
        /// only the name of the storage parameter, while the formula and inputs come from each
        /// element's own copy.
        /// </summary>
        private void Calculate(string columnName, DataGridView dataGridView)
        {
            FormulaData templateFormulaData = GetFormulaDataSingle(columnName);
            if (templateFormulaData == null)
                return;

            string parameterName = templateFormulaData.FormulaDataParameterName;

            List<DataGridViewRow> dataGridViewRows = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct().ToList();
            foreach (DataGridViewRow row in dataGridViewRows)
            {
                Element element = GetElement(row);
                string formulaDataString = NordeMex.ElementUtils.ParameterUtils.GetParameterValueString(element, parameterName);
                if (!string.IsNullOrEmpty(formulaDataString))
                {
                    // Each element carries its own FormulaData, written by SetNormatives, so
                    // different rows can hold different input values.
                    FormulaData formulaData = Serializer.DeserializeXml(formulaDataString, typeof(FormulaData)) as FormulaData;
                    if (formulaData != null)
                    {
                        // parameters and arguments are filled in the same item order, one name
                        // with one single-value list per item; item names must be unique because
                        // Dictionary.Add throws on a repeated key.
                        Dictionary<string, object> parameters = new Dictionary<string, object>();
                        List<List<object>> arguments = new List<List<object>>();

                        foreach (NormativeDataItem item in formulaData.NormativeData.NormativeDataItems)
                        {
                            parameters.Add(item.Name, null);
                            List<object> valueList = new List<object>();

                            double iValue = 0;
                            // SetNormatives stores no value for Element and Project items, so they
                            // are read live here: the parameter's internal value is converted to
                            // the item's calculation unit. Items from other sources use their
                            // stored Value.
                            if (item.Source == NormativeDataItemSource.Element || item.Source == NormativeDataItemSource.Project)
                            {
                                // A missing parameter makes GetParameterValue return 0, and that 0
                                // is still passed through the unit conversion.
                                double outValue = GetParameterValue(item, element);
                                DisplayUnitType unit = item.CalculationDisplayUnitType.Value;
                                iValue = MyUnit.CovertFromAPI(unit, outValue);
                            }
                            else
                            {
                                iValue = item.Value.Value;
                            }

                            valueList.Add(iValue);
                            arguments.Add(valueList);
                        }


                        // The formula is handed over through the calculator's text box before
                        // Calculate runs, and the results are then read from
                        // SelectedCalculatedValues.
                        CalculateValue.CalculateValue calculateValue = new CalculateValue.CalculateValue(parameters, arguments, StorageType.Double);
                        calculateValue.TextBoxParametersCalculateFormula.Text = formulaData.Formula;
                        calculateValue.Calculate();
                        List<object> calculatedValues = calculateValue.SelectedCalculatedValues;
                        // Only a single result is written, converted to double, to the element
                        // parameter named by formulaData.ParameterName, which is the grid column's
                        // parameter.
                        if (calculatedValues.Count == 1)
                        {
                            ParameterUtils.SetParameterValue(element, formulaData.ParameterName, Convert.ToDouble(calculatedValues[0]));
                        }
                    }
                }
            }

            // The refresh happens once, after all rows are processed, and only if the grid's form
            // implements IFormFormulaCalculator.
            IFormFormulaCalculator iFormFormulaCalculator = dataGridView.FindForm() as IFormFormulaCalculator;
            if (iFormFormulaCalculator != null)
            {
                iFormFormulaCalculator.RefreshFormulaCalculatorForm();
            }
        }


        /// <summary>
        /// Uses the same gate as the calculate click; the single matching FormulaData becomes the
        /// template whose items define the inputs to edit.
        /// </summary>
        void miFormulaCalculatorSetNormatives_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
            if (toolStripMenuItem != null)
            {
                ContextMenuStrip contextMenuStrip = toolStripMenuItem.GetCurrentParent() as ContextMenuStrip;
                if (contextMenuStrip != null)
                {
                    DataGridView dataGridView = contextMenuStrip.SourceControl as DataGridView;
                    if (dataGridView != null)
                    {
                        List<DataGridViewColumn> dataGridViewColumns = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
                        if (dataGridViewColumns.Count != 1)
                            return;

                        string columnName = dataGridViewColumns[0].Name;

                        List<FormulaData> formulaDataList = GetFormulaData(columnName);
                        if (formulaDataList.Count != 1)
                            return;

                        FormulaData templateFormulaData = formulaDataList[0];
                        this.SetNormatives(templateFormulaData, dataGridView);
                    }
                }
            }
        }


        /// <summary>
        /// With a null element this checks the template's Project items against project
        /// information; otherwise it checks the Element items against that element. It returns
        /// false at the first item whose parameter is missing, is not a double, or lies within
        /// 0.001 of zero, and also on any exception; when there are no items of that source it
        /// returns true and adds nothing. Each accepted item is cloned with its Value set to the
        /// parameter converted to the item's calculation unit, and the clone is appended to
        /// foundNormativeDataItems, which the caller keeps across calls.
        /// </summary>
        private bool CheckParameters(FormulaData templateFormulaData, Element element, ref List<NormativeDataItem> foundNormativeDataItems) {
            try {
                NormativeDataItemSource normativeDataItemSource = NormativeDataItemSource.Undefined;
                if (element == null) {
                    normativeDataItemSource = NormativeDataItemSource.Project;
                }
                else {
                    normativeDataItemSource = NormativeDataItemSource.Element;
                }

                IEnumerable<NormativeDataItem> normativeDataItems0 = templateFormulaData.NormativeData.NormativeDataItems.Where(item => item.Source == normativeDataItemSource);
                if (normativeDataItems0.Count() == 0)
                    return (true);


                IEnumerator<NormativeDataItem> normativeDataItems = normativeDataItems0.GetEnumerator();
                while (normativeDataItems.MoveNext()) {
                    NormativeDataItem item = normativeDataItems.Current;

                    Parameter parameter = GetParameter(item, element);
                    if (parameter == null) {
                        return (false);
                    }

                    if (parameter.StorageType != StorageType.Double) {
                        return (false);
                    }

                    // A value such as 0.0005 counts as unset and stops the whole normative setup.
                    if (Math.Abs(parameter.AsDouble()) < 0.001) {
                        return (false);
                    }
                    if (item != null) {
                        NormativeDataItem foundItem = item.Clone();
                        DisplayUnitType unit = item.CalculationDisplayUnitType.Value;
                        foundItem.Value = MyUnit.CovertFromAPI(unit, parameter.AsDouble());

                        foundNormativeDataItems.Add(foundItem);
                    }
                }
                return(true);
            }
            catch (Exception e) {
                DebugUtils.WriteLine(" CheckProjectInfoParameters(FormulaData templateFormulaData)  ", e);
            }
            return (false);
        }


        /// <summary>
        /// Any failure, including a missing parameter, is logged and returns 0 rather than
        /// throwing.
        /// </summary>
        private double GetParameterValue(NormativeDataItem normativeDataItem, Element element) {
            try {
                Parameter parameter = GetParameter(normativeDataItem, element);
                return (parameter.AsDouble());
            }
            catch(Exception e) {
                DebugUtils.WriteLine(" GetParameterValue(NormativeDataItem normativeDataItem, Element element)  ", e);
            }
            return (0);
        }

        /// <summary>
        /// For Project items the passed element is replaced by the document's ProjectInformation,
        /// so the element argument matters only for other sources. Lookup is by BuiltInParameter
        /// when the item has one and by the item name otherwise; any exception is logged and gives
        /// null.
        /// </summary>
        private Parameter GetParameter(NormativeDataItem normativeDataItem, Element element) {
            Parameter parameter = null;
            try {
                if (normativeDataItem.Source == NormativeDataItemSource.Project) {
                    element = _document.ProjectInformation;
                }
                if (normativeDataItem.BuiltInParameter.HasValue == false) {
                    parameter = NordeMex.ElementUtils.ParameterUtils.GetParameter(element, normativeDataItem.Name);
                }
                else {
                    BuiltInParameter builtInParameter = normativeDataItem.BuiltInParameter.Value;
                    parameter = NordeMex.ElementUtils.ParameterUtils.GetParameter(element, builtInParameter);
                }
            }
            catch (Exception e) {
                DebugUtils.WriteLine("  GetParameter(NormativeDataItem normativeDataItem)  ", e);
            }
            return(parameter);
        }


        /// <summary>
        /// Collects the current input values, shows them for editing, and on OK stores the edited
        /// FormulaData on every selected element. Project values are checked first and then each
        /// row's Element values; the first failing check ends the method with nothing shown or
        /// saved.
        /// </summary>
        private void SetNormatives(FormulaData templateFormulaData, DataGridView dataGridView)
        {
            List<NormativeDataItem> foundNormativeDataItems = new List<NormativeDataItem>();
            if (CheckParameters(templateFormulaData, null, ref foundNormativeDataItems) == false)
                return;

            // The rows are computed once and reused after the dialog, so the saved data goes to
            // the same elements that were checked.
            List<DataGridViewRow> dataGridViewRows = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct().ToList();

            // Collects FormulaData already serialized on the selected elements; when any exists,
            // it takes precedence over the freshly read parameter values for pre-filling the
            // dialog.
            List<FormulaData> foundFormulaDataList = new List<FormulaData>();
            foreach (DataGridViewRow row in dataGridViewRows) {
                Element element = GetElement(row);
                if (CheckParameters(templateFormulaData, element, ref foundNormativeDataItems) == false)
                    return;

                FormulaData foundFormulaData = FormulaData.Deserialize(element, templateFormulaData.FormulaDataParameterName);
                if (foundFormulaData != null)
                {
                    foundFormulaDataList.Add(foundFormulaData);
                }
            }


            // Both overloads write into the template items in place, so the pre-filled values also
            // remain in FormulaDataList for later calls.
            if (foundFormulaDataList.Count > 0)
            {
                ResetTemplateFormulaData(ref templateFormulaData, foundFormulaDataList);
            }
            else
            {
                ResetTemplateFormulaData(ref templateFormulaData, foundNormativeDataItems);
            }

            // Each row keeps its NormativeDataItem object, and a null Value becomes DBNull so the
            // cell shows empty; Normatyve_ValidateOK rejects that empty cell unless the item is
            // Element or Project sourced.
            DataTable dataGridViewDataTable = new DataTable();
            dataGridViewDataTable.Columns.Add(NormativeDataItem_ColumnName, typeof(NormativeDataItem));
            dataGridViewDataTable.Columns.Add("Name");
            dataGridViewDataTable.Columns.Add("CalculationUnit");
            dataGridViewDataTable.Columns.Add("Source");
            dataGridViewDataTable.Columns.Add("Value", typeof(double));

            FormulaData formulaData = templateFormulaData;
            foreach ( NormativeDataItem item in formulaData.NormativeData.NormativeDataItems) {
                DataRow dataRow = dataGridViewDataTable.NewRow();

                dataRow[NormativeDataItem_ColumnName] = item;
                dataRow["Name"] = item.Name;

                if (item.Value.HasValue == false) {
                    dataRow["Value"] = DBNull.Value;
                }
                else {
                    dataRow["Value"] = item.Value;
                }

                dataRow["Source"] = item.Source.ToString();

                dataRow["CalculationUnit"] = item.CalculationUnit;

                dataGridViewDataTable.Rows.Add(dataRow);
            }

            FormShowData formShowData = new FormShowData(dataGridViewDataTable.DefaultView, miFormulaCalculatorSetNormatives_Name, DataGridViewSelectionMode.CellSelect,
                new bool[] { false },
                new int[] { 10 },
                new string[] { NormativeDataItem_ColumnName, "Name", "CalculationUnit", "Source", "Value" });

            // This must be set before ShowDialog, because Normatyve_FormShowData puts the text
            // into its label when the dialog appears.
            _currentFormula = formulaData.Formula;
            // The shown handler locks cells, the OK validator rejects empty values, a double click
            // opens a normative file, and the two cell events rewrite comma decimals.
            formShowData.ShowDataAfterShown += new System.EventHandler(Normatyve_FormShowData);
            formShowData.ShowDataOkValidator += new System.EventHandler(Normatyve_ValidateOK);
            formShowData.ShowDataCellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(Normatyve_CellDoubleClick);
            formShowData.dataGrid.CellValidating += Normatyve_CellValidating;
            formShowData.dataGrid.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(Normatyve_CellValidated);

            DialogResult dialogResult = formShowData.ShowDialog();
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // The saved copy gets a fresh NormativeData built only from the dialog rows, so
                // its items follow grid row order.
                FormulaData newFormulaData = formulaData.Clone(false);

                newFormulaData.NormativeData = new NormativeData();
                newFormulaData.NormativeData.NormativeDataItems = new List<NormativeDataItem>();

                foreach (DataGridViewRow newDataGridViewRow in formShowData.dataGrid.Rows)
                {
                    NormativeDataItem newItem = newDataGridViewRow.Cells[NormativeDataItem_ColumnName].Value as NormativeDataItem;
                    if (newItem != null)
                    {
                        NormativeDataItem itemClone = newItem.Clone();
                        // Element and Project values are cleared so Calculate reads them live from
                        // the model; any other value comes from the edited cell, where the OK
                        // validator has already refused DBNull, so the double cast has a number.
                        if (itemClone.Source == NormativeDataItemSource.Element || itemClone.Source == NormativeDataItemSource.Project)
                        {
                            itemClone.Value = null;
                        }
                        else
                        {
                            itemClone.Value = (double)newDataGridViewRow.Cells["Value"].Value;
                        }
                        newFormulaData.NormativeData.NormativeDataItems.Add(itemClone);
                    }
                }

                // The elements may belong to several documents, and the HashSet makes each
                // document regenerate once; for example, ten rows from one model cause a single
                // regeneration.
                HashSet<Document> documentHashSet = new HashSet<Document>();
                foreach (DataGridViewRow row in dataGridViewRows)
                {
                    Element element = GetElement(row);
                    newFormulaData.Serialize(element);
                    documentHashSet.Add(element.Document);
                }

                foreach (Document document in documentHashSet)
                {
                    DocumentRefreshUtils.RegenerateDocument(document);
                }

                // Recolours the source grid so the rows just written show as having data.
                SetGridCellsColors(dataGridView);

            }
        }



        /// <summary>
        /// Pre-fills template values from FormulaData already stored on elements. Each template
        /// item first takes the matching item's value from the first entry, null included, and
        /// items with no match keep their earlier value. A later entry then clears any template
        /// value that differs from its own by more than 0.001; for example, 2.5, 2.5004 and 2.6
        /// keep 2.5 after the second entry and become null at the third. Entries lacking the item
        /// or its value are ignored.
        /// </summary>
        private void ResetTemplateFormulaData(ref FormulaData templateFormulaData, List<FormulaData> foundFormulaData) {
            FormulaData firstFormulaData = foundFormulaData[0];
            foreach (NormativeDataItem templateItem in templateFormulaData.NormativeData.NormativeDataItems) {
                NormativeDataItem foundItem = firstFormulaData.GetItem(templateItem.Name);
                
                if (foundItem != null) {
                    templateItem.Value = foundItem.Value;
                }
            }

            for (int i = 1; i < foundFormulaData.Count; i++) {
                foreach (NormativeDataItem templateItem in templateFormulaData.NormativeData.NormativeDataItems) {
                    if (templateItem.Value.HasValue == false) {
                        continue;
                    }

                    NormativeDataItem foundItem = foundFormulaData[i].GetItem(templateItem.Name);
                    if (foundItem == null || foundItem.Value.HasValue == false) {
                        continue;
                    }

                    if (Math.Abs(templateItem.Value.Value - foundItem.Value.Value) > 0.001) {
                        templateItem.Value = null;
                    }
                }
            }
        }


        /// <summary>
        /// Pre-fills from freshly read parameter values grouped by item name. The first value of
        /// each group goes into the template item, and the template item is cleared as soon as a
        /// later value of that name differs from it by more than 0.001. For example, 3.0, 3.0 and
        /// 3.2 read from three elements give 3.0 and then null at the third. Project items produce
        /// a single value, which is simply copied.
        /// </summary>
        private void ResetTemplateFormulaData(ref FormulaData templateFormulaData, List<NormativeDataItem> foundNormativeDataItems) {
            IEnumerable<NormativeDataItem> foundNormativeDataItems0 = foundNormativeDataItems;
            List<string> sourceNames = foundNormativeDataItems0.Select(item => item.Name).Distinct().ToList();
            foreach (string source in sourceNames) {
                List<NormativeDataItem> normativeDataItems = foundNormativeDataItems0.Where(item => item.Name == source).ToList();
                if (normativeDataItems.Count > 0) {
                    NormativeDataItem firstItem = normativeDataItems[0];
                    NormativeDataItem itemNormativeData = templateFormulaData.GetItem(firstItem.Name);
                    itemNormativeData.Value = firstItem.Value;

                    for (int i = 1; i < normativeDataItems.Count; i++) {
                        NormativeDataItem itemNormativeData0 = normativeDataItems[i];
                        NormativeDataItem itemNormativeData1 = templateFormulaData.GetItem(itemNormativeData0.Name);

                        if (Math.Abs(itemNormativeData0.Value.Value - itemNormativeData1.Value.Value) > 0.001) {
                            itemNormativeData1.Value = null;
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Rows are mapped to elements through a column named "ElementObject" that holds the
        /// Element; a grid without that column, or a cell holding something else, gives null.
        /// </summary>
        private Element GetElement(DataGridViewRow row)
        {
            Element element = null;
            if (row.DataGridView.Columns.Contains("ElementObject")) {
                element = row.Cells["ElementObject"].Value as Element;
            }
            return (element);
        }




        /// <summary>
        /// Runs after CellValidating for the same cell and overwrites the cell with the
        /// comma-parsed number, then clears the field so later cells are untouched.
        /// </summary>
        void Normatyve_CellValidated(object sender, DataGridViewCellEventArgs e) {
            if (_changedValue.HasValue) {
                DataGridView dataGridView = sender as DataGridView;
                if (dataGridView != null) {
                    dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = _changedValue;
                    _changedValue = null;
                }
            }
        }

        /// <summary>
        /// Only "Value" cells whose text contains a comma are rewritten: "1,5" becomes "1.5", which
        /// parses with the invariant culture to 1.5 and is held for CellValidated. Text without a
        /// comma is left to the grid's own parsing, and a failed parse is logged and clears the
        /// field. Validation is never cancelled.
        /// </summary>
        void Normatyve_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
            DataGridView dataGridView = sender as DataGridView;
            if (dataGridView != null) {
                string valueName = dataGridView.Columns[e.ColumnIndex].Name;
                if (valueName == "Value") {
                    string formattedValue = e.FormattedValue.ToString();
                    int index = formattedValue.LastIndexOf(",");
                    if (index > -1) {
                        try {
                            _changedValue = Convert.ToDouble(formattedValue.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex) {
                            _changedValue = null;
                            NordeMex.DebugUtilities.DebugUtils.WriteLine(" Normatyve_CellValidating(System.Object sender, System.Windows.Forms.DataGridViewCellValidatingEventArgs e)  ", ex);
                        }
                    }
                }
            }
            e.Cancel = false;
        }

        /// <summary>
        /// Double-clicking a Value cell of a Normative-sourced item that names a file opens that
        /// file through ProgramData.OpenFile; any other cell does nothing.
        /// </summary>
        void Normatyve_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
            DataGridView dataGridView = sender as DataGridView;
            if (dataGridView != null) {
                string columnName = dataGridView.Columns[e.ColumnIndex].Name;
                if (columnName == "Value") {
                    NormativeDataItem normativeDataItem = dataGridView.Rows[e.RowIndex].Cells[NormativeDataItem_ColumnName].Value as NormativeDataItem;
                    if (normativeDataItem != null
                        && normativeDataItem.Source == NormativeDataItemSource.Normative
                        && !string.IsNullOrEmpty(normativeDataItem.FileName)) {
                        ProgramData.OpenFile(normativeDataItem.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Blocks OK while any row has an empty Value whose item is missing or is not Element or
        /// Project sourced; those two sources may stay empty because Calculate reads them from the
        /// model. Otherwise OK is allowed.
        /// </summary>
        void Normatyve_ValidateOK(object sender, EventArgs e) {
            FormShowData formShowData = sender as FormShowData;
            if (formShowData != null) {
                DataGridView grid = formShowData.dataGrid;
                foreach (DataGridViewRow row in grid.Rows) {
                    if ((row.Cells["Value"].Value is DBNull)) {
                        NormativeDataItem normativeDataItem = row.Cells[NormativeDataItem_ColumnName].Value as NormativeDataItem;
                        if (normativeDataItem == null
                            || (normativeDataItem.Source != NormativeDataItemSource.Element
                            && normativeDataItem.Source != NormativeDataItemSource.Project)) {
                            formShowData.OkValidated = false;
                            formShowData.OkValidationMessage = "vz Test";

                            return;
                        }
                    }
                }
            }
            formShowData.OkValidated = true;
            return;
        }

        /// <summary>
        /// Runs when the dialog appears and makes only the Value column editable; Element and
        /// Project rows are additionally locked and greyed because their values come from the
        /// model. The standard message control is hidden, and a label with the formula text is
        /// added to the container at column 1, row 0.
        /// </summary>
        void Normatyve_FormShowData(object sender, EventArgs e) {
            FormShowData formShowData = sender as FormShowData;
            if (formShowData != null) {
                formShowData.dataGrid.ReadOnly = false;
                formShowData.dataGrid.RowHeadersVisible = false;

                foreach (DataGridViewColumn col in formShowData.dataGrid.Columns)
                {
                    col.ReadOnly = true;
                }

                formShowData.dataGrid.Columns["Value"].ReadOnly = false;

                foreach (DataGridViewRow row in formShowData.dataGrid.Rows) {
                    NormativeDataItem normativeDataItem = row.Cells[NormativeDataItem_ColumnName].Value as NormativeDataItem;
                    if (normativeDataItem != null) {
                        if (normativeDataItem.Source == NormativeDataItemSource.Element
                            || normativeDataItem.Source == NormativeDataItemSource.Project) {

                            row.Cells["Value"].ReadOnly = true;

                            foreach ( DataGridViewCell c in row.Cells) {
                                c.Style.BackColor = System.Drawing.Color.LightGray;
                            }
                        }
                    }
                }

                formShowData._msg.Visible = false;
                Label messageLabel = new Label();
                messageLabel.AutoSize = true;
                messageLabel.Dock = DockStyle.Bottom;
                messageLabel.Location = new System.Drawing.Point(3, 0);
                messageLabel.Name = "formulaMessageLabel";
                messageLabel.Size = new Size(35, 13);
                messageLabel.TabIndex = 5;
                messageLabel.Text = _currentFormula;
                formShowData.tableLayoutPanelContainer.Controls.Add(messageLabel, 1, 0);
            }
        }



        /// <summary>
        /// Matches on ParameterName, which equals the grid column name, and returns an empty list
        /// when nothing matches. The list holds the shared FormulaData references from
        /// FormulaDataList.
        /// </summary>
        public List<FormulaData> GetFormulaData(string parameterName)
        {
            return (this.FormulaDataList.Where(item => item.ParameterName == parameterName).ToList());
        }

        /// <summary>
        /// Returns null when zero or several entries match, so an ambiguous column is treated like
        /// an unconfigured one.
        /// </summary>
        public FormulaData GetFormulaDataSingle(string parameterName)
        {
            List<FormulaData> list = GetFormulaData(parameterName);
            if (list.Count == 1)
                return (list[0]);
            return (null);
        }


        /// <summary>
        /// In every configured column, a cell turns light pink when the row's element has an empty
        /// FormulaData storage parameter and light green when that parameter has data; rows with no
        /// element or no storage parameter keep their colour. The element is read from
        /// elementColumnName only when isElement is true, so with false nothing is coloured. Any
        /// exception is logged and stops the remaining colouring.
        /// </summary>
        public void SetGridCellsColors(string elementColumnName, bool isElement, DataGridView dataGridView)
        {
            try
            {
                foreach (FormulaData formulaData in FormulaDataList)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (dataGridView.Columns.Contains(formulaData.ParameterName))
                        {
                            Element element = null;
                            if (isElement)
                            {
                                element = row.Cells[elementColumnName].Value as Element;
                            }

                            if (element != null)
                            {
                                Parameter parameter = ParameterUtils.GetParameter(element, formulaData.FormulaDataParameterName);
                                if (parameter != null)
                                {
                                    string data = parameter.AsString();
                                    if (string.IsNullOrEmpty(data))
                                    {
                                        row.Cells[formulaData.ParameterName].Style.BackColor = System.Drawing.Color.LightPink;
                                    }
                                    else
                                    {
                                        row.Cells[formulaData.ParameterName].Style.BackColor = System.Drawing.Color.LightGreen;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetGridCellsColors(System.Windows.Forms.DataGridView dataGridView)  ", e);
            }
        }


        /// <summary>
        /// Applies the same colouring, but finds each row's element through GetElement and its
        /// "ElementObject" column.
        /// </summary>
        public void SetGridCellsColors(DataGridView dataGridView)
        {
            try
            {
                foreach (FormulaData formulaData in FormulaDataList)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (dataGridView.Columns.Contains(formulaData.ParameterName))
                        {
                            Element element = GetElement(row);

                            if (element != null)
                            {
                                Parameter parameter = ParameterUtils.GetParameter(element, formulaData.FormulaDataParameterName);
                                if (parameter != null)
                                {
                                    string s = parameter.AsString();
                                    if (string.IsNullOrEmpty(s))
                                    {
                                        row.Cells[formulaData.ParameterName].Style.BackColor = System.Drawing.Color.LightPink;
                                    }
                                    else
                                    {
                                        row.Cells[formulaData.ParameterName].Style.BackColor = System.Drawing.Color.LightGreen;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetGridCellsColors(System.Windows.Forms.DataGridView dataGridView)  ", e);
            }
        }



        /// <summary>
        /// Looking up a missing item by name gives null, so the resulting exception is caught and
        /// logged separately for each item, and the other item can still be set.
        /// </summary>
        public void SetContextOpening(ref ContextMenuStrip contextMenuStrip, bool enabled)
        {
            try
            {
                contextMenuStrip.Items[miFormulaCalculatorCalculate_Name].Enabled = enabled;
            }
            catch (Exception e) {
                DebugUtils.WriteLine(" SetContextOpening(ref System.Windows.Forms.ContextMenuStrip contextMenuStrip, bool enabled)  ", e);
            }

            try
            {
                contextMenuStrip.Items[miFormulaCalculatorSetNormatives_Name].Enabled = enabled;
            }
            catch (Exception e) {
                DebugUtils.WriteLine(" SetContextOpening(ref System.Windows.Forms.ContextMenuStrip contextMenuStrip, bool enabled)  ", e);
            }
        }

        /// <summary>
        /// Enables both items only when some FormulaData has ParameterName equal to parameterName;
        /// unlike the click handlers, it does not require exactly one match.
        /// </summary>
        public void SetContextOpening(ref ContextMenuStrip contextMenuStrip, string parameterName)
        {
            bool enabled = false;
            foreach (FormulaData formulaData in FormulaDataList) {
                if (formulaData.ParameterName == parameterName) {
                    enabled = true;
                    break;
                }
            }

            try
            {
                contextMenuStrip.Items[miFormulaCalculatorCalculate_Name].Enabled = enabled;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetContextOpening(ref System.Windows.Forms.ContextMenuStrip contextMenuStrip, bool enabled)  ", e);
            }

            try
            {
                contextMenuStrip.Items[miFormulaCalculatorSetNormatives_Name].Enabled = enabled;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetContextOpening(ref System.Windows.Forms.ContextMenuStrip contextMenuStrip, bool enabled)  ", e);
            }
        }


    }
}
