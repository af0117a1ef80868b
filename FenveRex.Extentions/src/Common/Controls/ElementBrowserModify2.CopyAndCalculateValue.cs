/*
 * Implements two menu actions of the element browser grid: copying one column's value into a
 * target parameter for the listed elements, and calculating a target parameter's value from other
 * parameters through a form, either plain or with stored formulas. Each handler first asks
 * CopyHostElementMarkGetDataFromDataGridREFACTORED for the target name, category and elements,
 * asks the user for a writable text parameter when that helper reports one must be picked, and
 * widens a single element to every element of its category. After the dialog, values are written
 * through ParameterUtils and RefreshDataLIGHT rebuilds the grid. The handlers open their own
 * transaction depending on whether the host form is modal and, for calculation, whether the
 * document is already modifiable.
 */
using Tallenex.Mui;
using FenveRex.Extentions.Common.Controls.SortMark;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using FenveRex.UnitUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Copies the value of one user-chosen column into the target parameter for each row that
        /// passes checkRow, writing both to the row's element and to the grid cell of the target
        /// column.
        /// </summary>
        public void menuItemCopyValue_ClickCutOpeningTask(object sender, EventArgs e)
        {
            // A modeless host form makes this handler open and later commit its own transaction; a
            // failed Start is swallowed and the work goes on.
            bool isModeless = !(FindForm().Modal);
            Transaction transaction = null;
            try
            {
                if (isModeless) {
                    try {
                        transaction = new Transaction(uiApp.ActiveUIDocument.Document);
                        transaction.Start(Localization.GetString("menuItemCopyValue"));
                    }
                    catch {}
                }

                // Receives the target parameter name through the ref argument of the
                // data-gathering helper below.
                string uncesteryVariableText = null;
                List<Element>  elements = null;
                var dataGridView = bidBrowser.DataGridView;
                bool isParameterCalled = false;
                Category category = null;

                // Получаем елементы из выделенных строк.
                if (Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(
                    out isParameterCalled,
                    ref category,
                    ref uncesteryVariableText,
                    ref elements,
                    ref dataGridView,
                    uiApp.ActiveUIDocument.Document)) {
                    // The helper reported that no target was fixed, so the user picks one among
                    // the visible, non-read-only Text parameters of the category.
                    if(isParameterCalled)
                    {
                        var cap = Localization.GetString("globalCaptionSelectWhereToCopy");
                        // получим параметр для копирования
                        uncesteryVariableText =
                            (InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(uiApp.ActiveUIDocument.Document,
                                category, "",
                                ParameterType.Text,
                                Localization.GetString("globalCaptionSelectWhereToCopy")));
                    }

                    // Returning here still runs the finally block, so an opened transaction is
                    // committed with nothing written.
                    if (string.IsNullOrWhiteSpace(uncesteryVariableText)){
                        return;
                    }

                    // получим выделенные ячейки грида
                    var selectedRows = GetSelectedRows();
                    // Only rows whose IsAlsoInHost cell is true take part in the copy.
                    var usedRows = selectedRows.Where(x => checkRow(x)).ToList();
                    // Taken before any widening below, so the reference element stays the one from
                    // the user's selection even when every row is used.
                    var selectedRow = usedRows.FirstOrDefault();

                    // With one gathered element the action covers the whole category: e.g. one
                    // selected door among 40 doors gives 40 elements and every grid row that
                    // passes checkRow.
                    if (elements.Count == 1)
                    {
                        elements = GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                        var allRows = GetAllRows();
                        usedRows = allRows.Where(x=>checkRow(x)).ToList();
                    }
                    // The element bound to the reference row decides which columns are offered and
                    // resolves the target parameter.
                    var elementUsed = (GetBoundRow(selectedRow)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS).Element;
                    var selectedParameter = ParameterUtils.GetParameter(elementUsed, uncesteryVariableText);

                    // Offers every grid column except the unit column whose header name resolves
                    // to a parameter on the reference element.
                    var usedColumns = bidBrowser.dataGridView.Columns.Cast<DataGridViewColumn>().Where(checkColumsn).Select(card=> new {card.Name, selectedParameter=ParameterUtils.GetParameter(elementUsed,card.Name) }).Where(card=>card.selectedParameter !=null);
                    // Pairs each offered column name with its parameter's storage type for the
                    // choice table.
                    var supportedParameterValuesFromParameters = usedColumns.Select(card => new KeyValuePair<string, object>(card.Name,card.selectedParameter.StorageType)).ToList();

                    // The table built here is shown through its DefaultView in the choice dialog.
                    var namesAndValues = PrepareDataTable(supportedParameterValuesFromParameters);

                    var parameterField = Localization.GetString("globalCaptionParameter");
                    var selectedText =(Localization.GetString("globalCaptionSelectToWhatToCopy"));
                    // Запрашиваем у пользователя параметр, в который нужно скопировать данные
                    FormShowData showForm = new FormShowData(namesAndValues.DefaultView, selectedText, DataGridViewSelectionMode.FullRowSelect, new bool[2] { true, false }, new int[1] { 300 }, new string[2] { Localization.GetString("globalCaptionParameterName") + " [" + ParameterType.Text.ToString() + "]", parameterField });
                    // Double-click handling comes from InstaceTextParametersGetter; single
                    // selection keeps the copy to one source column.
                    showForm.ShowDataCellDoubleClick += InstaceTextParametersGetter.FormShowData_CellDoubleClick;
                    showForm.dataGrid.MultiSelect = false;

                    if (showForm.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                        // The target is registered in the all-parameters and selected-parameters
                        // lists, using the first element, only when rows will receive values.
                        if (usedRows.Count != 0){
                            var top =(uncesteryVariableText);
                            AddToAllParametersIfNeeded(top,new List<Element>(){elements[0]});
                            AddToSelectedParameters(uncesteryVariableText);}
                        var selectedRowsTo = showForm.dataGrid.SelectedRows;

                        // With MultiSelect off this loop runs at most once, for the chosen source
                        // column.
                        foreach (DataGridViewRow item in selectedRowsTo) {
                            // The dialog row's parameter-name cell gives the grid column to read
                            // from.
                            var parameterNameFrom = item.Cells[GlobalConstantsBid.ColumnName_Parameter_Name].Value.ToString();
                            foreach (DataGridViewRow row in usedRows)
                            {
                                var usedElement =
                                    (GetBoundRow(row)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS).
                                        Element;
                                // A target that could not be resolved on the reference element
                                // skips the element write but still reaches the grid update below.
                                if (selectedParameter != null)
                                {
                                    try
                                    {
                                        var newParameterTo =ParameterUtils.GetParameter(usedElement, selectedParameter.Definition.Name);
                                        if (newParameterTo != null)
                                        {
                                            // A String target takes the grid cell's text, with a
                                            // DBNull cell written as an empty string.
                                            if (newParameterTo.StorageType == StorageType.String)
                                            {
                                                newParameterTo.Set(row.Cells[parameterNameFrom].Value is DBNull? String.Empty : Convert.ToString(row.Cells[parameterNameFrom].Value));
                                            }
                                            else
                                            {
                                                // Other targets read the source parameter on the
                                                // element itself and use the setter matching its
                                                // storage type, e.g. a Double source passes
                                                // AsDouble() to Set(double).
                                                var newParameter = ParameterUtils.GetParameter(usedElement,
                                                        parameterNameFrom);
                                                switch (newParameter.StorageType)
                                                {
                                                    // A source with no storage leaves the target
                                                    // unchanged.
                                                    case StorageType.None:
                                                        break;
                                                    case StorageType.Integer:
                                                        newParameterTo.Set(newParameter.AsInteger());
                                                        break;
                                                    case StorageType.Double:
                                                        newParameterTo.Set(newParameter.AsDouble());
                                                        break;
                                                    case StorageType.ElementId:
                                                        newParameterTo.Set(newParameter.AsElementId());
                                                        break;
                                                    default:
                                                        newParameterTo.Set(newParameter.AsString());
                                                        break;
                                                }

                                            }
                                        }
                                    }
                                    catch ( Exception eCX)
                                    {
                                        /* ignored */
                                    }
                                }
                                // записываем текст в грид из показанной комбинированной ячейки
                                try {
                                    // Mirrors the source cell into the target column so the grid
                                    // shows the value before the refresh; a missing column or null
                                    // target throws here and is swallowed.
                                    row.Cells[selectedParameter.Definition.Name].Value = row.Cells[parameterNameFrom].Value;

                                }
                                catch ( Exception exceptionsd){}
                            }
                        }
                        // Рефрешим (полность обновляем грид)
                        RefreshDataLIGHT(uncesteryVariableText, null,true, true);
                    }
                }
            }
            catch {}
            finally {
                // Commits only for a modeless host; any exception, including one from a
                // transaction that failed to start, is swallowed.
                try {
                if (isModeless) {
                    transaction.Commit();
                }
                }
                catch {}
            }


        }

        /// <summary>
        /// A transaction is started for a modeless host form, or when no transaction is open, and
        /// every path ends in a commit.
        /// </summary>
        private void miCalculateValue_Click_NEW(object sender, EventArgs e) {
            bool isModeless = !(FindForm().Modal);
            Transaction transaction = null;
            try {
                // IsModifiable is false when no transaction is open on the document, so one is
                // opened here even for a modal host.
                if (isModeless || !uiApp.ActiveUIDocument.Document.IsModifiable) {
                    try {
                        transaction = new Transaction(uiApp.ActiveUIDocument.Document);
                        transaction.Start(Tallenex.Mui.Localization.GetString("menuItemCalculateValue"));
                    }
                    catch {}
                }
                string text = null;
                List<Element> elements = null;
                var dataGridView = bidBrowser.DataGridView;
                bool isParameterCalled = false;
                Category category = null;

                // Получаем елементы из выделенных строк.

                if (Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(
                    out isParameterCalled,
                    ref category,
                    ref text,
                    ref elements,
                    ref dataGridView,
                    uiApp.ActiveUIDocument.Document)) {
                    // As in the copy action, the user is asked for a visible writable Text
                    // parameter when the helper leaves the target open.
                    if (isParameterCalled)
                    {
                        // получим параметр для копирования
                        text = Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(uiApp.ActiveUIDocument.Document, category, "", ParameterType.Text, Tallenex.Mui.Localization.GetString("SelectParameterForm"));
                    }

                    if (string.IsNullOrWhiteSpace(text))
                    {
                        return;
                    }

                    // A single gathered element widens to all elements of the category, so the
                    // calculation fills the whole category.
                    if (elements.Count == 1) elements = GetAllElementsAsElementsForCategory(category.Id.IntegerValue);

                    if (elements != null) {
                        try
                        {
                            // The first element serves as the reference for finding the target
                            // parameter.
                            var element = elements[0];
                            // проверяем нет ли параметра с таким именем на уровне экземпляра
                            var selectedParameter = ParameterUtils.GetParameter(element, text);
                            // проверяем нет ли параметра с таким именем на уровне типа, если ели есть заменяем текущий параметр
                            var selectedParameterOriginal = ParameterUtils.GetParameter(element, text);
                            var typeElement = ElementInfoUtils.GetObjectTypeAsElement(element);
                            // When the instance has no parameter of that name, the element's type
                            // is tried, so type parameters can also be targets.
                            if (selectedParameter == null && typeElement != null)
                            {
                                selectedParameter = ParameterUtils.GetParameter(typeElement, text);
                                selectedParameterOriginal = ParameterUtils.GetParameter(typeElement, text);
                            }

                            // Nothing is shown when neither the instance nor its type has the
                            // parameter.
                            if (selectedParameter != null) {
                                    CalculateValueStandardForm(text,category,elements,element,selectedParameterOriginal,selectedParameter);
                            }
                        }
                        catch (Exception er) {
                            // Errors from lookup or the form are reported in a message box after
                            // hiding the progress display; the finally block still commits.
                            ProgressUtilities.Hide();
                            MessageBox.Show(er.Message, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                }
            }
            catch {}
            finally {
                try {
                if (transaction != null) {
                    transaction.Commit();
                }
                }
                catch {}
            }
        }

        /// <summary>
        /// Builds a value table of every candidate source parameter across the elements, shows the
        /// plain calculation form, and on OK writes the chosen results into the named parameter.
        /// </summary>
        private void CalculateValueStandardForm(
            String parameterName, 
            Category category, 
            List<Autodesk.Revit.DB.Element> elements,
            Autodesk.Revit.DB.Element element, 
            Parameter selectedParameterOriginal, 
            Parameter selectedParameter)
        {

            // Column-major: one inner list per candidate parameter, holding one value per element
            // in the order of elements.
            var values = new List<List<dynamic>>();

            var supportedParameterValuesFromParameters = new List<KeyValuePair<string, object>>();

            // получим список спецификационных параметров
            if (category != null) {
                // Candidates are visible instance parameters of the category, filtered by the
                // target's storage type; with no category the reference element's category is
                // used.
                supportedParameterValuesFromParameters =
                    InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(uiApp.ActiveUIDocument.Document,
                        category, selectedParameterOriginal.StorageType, true);
            }
            else {
                supportedParameterValuesFromParameters =
                    InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(uiApp.ActiveUIDocument.Document,
                        element.Category, selectedParameterOriginal.StorageType, true);
            }


            // Example: 3 candidates and 4 elements give values with 3 lists of 4 entries each.
            for (var parameterIndex = 0;
                parameterIndex <= supportedParameterValuesFromParameters.Count - 1;
                parameterIndex += 1)
            {
                var columnDynamic = new List<dynamic>();


                foreach (var currentElement in elements)
                {
                    // Each cell is read from the instance parameter, falling back to the parameter
                    // of the element's type.
                    object row = null;
                    selectedParameter =
                        ParameterUtils.GetParameter(currentElement,
                            supportedParameterValuesFromParameters[parameterIndex].Key);

                    if (selectedParameter == null)
                    {
                        var typeElement = ElementInfoUtils.GetObjectTypeAsElement(currentElement);
                        selectedParameter =
                            ParameterUtils.GetParameter(typeElement,
                                supportedParameterValuesFromParameters[parameterIndex].Key);
                    }

                    // Doubles are converted from internal API units with rounding before they are
                    // shown in the form.
                    if (selectedParameter != null)
                        row = selectedParameter.StorageType == StorageType.Double?
                                (object)MyUnit.CovertFromApiWithRounding(selectedParameter) : ParameterUtils.GetParameterValue(selectedParameter);

                    // Elements lacking the parameter get DBNull so every column keeps one entry
                    // per element and stays aligned with elements.
                    if (row == null) row = DBNull.Value;

                    columnDynamic.Add(row);
                }

                values.Add(columnDynamic);
            }


            // The form receives the candidate list, the value columns and the target's storage
            // type.
            var formCalculateValue =
                new CalculateValue.CalculateValue(
                    supportedParameterValuesFromParameters,
                    values,
                    selectedParameterOriginal.StorageType);



            // Only on OK is the target registered, using the reference element, and the results
            // written in element order.
            if (formCalculateValue.ShowDialog() == DialogResult.OK)
            {
                AddToAllParametersIfNeeded(parameterName, new List<Element>() { element });
                AddToSelectedParameters(parameterName);
                var result = formCalculateValue.SelectedCalculatedValues;
                AssignCalculatedValuesAndRefreshDataGrid(parameterName, elements, result);
            }
        }
        /// <summary>
        /// This variant opens no transaction itself. CalculateValueWithFormulasForm opens one
        /// around the write when the form is modeless or no transaction is open; when modeless, the
        /// work is queued through the task executor so that it runs where the document may be modified.
        /// </summary>
        private void miCalculateValue_Click_WithFormulasPersistance(object sender, EventArgs e) {
            String text;
            DataGridView dataGridView;
            bool isParameterCalled;
            Parameter selectedParameter;
            Element element;
            Parameter selectedParameterOriginal;

            text = null;
            List<Element> elements = null;
            dataGridView = bidBrowser.DataGridView;
            isParameterCalled = false;
            Category category = null;

            // Получаем елементы из выделенных строк.
            if (Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(
                out isParameterCalled,
                ref category,
                ref text,
                ref elements,
                ref dataGridView,
                uiApp.ActiveUIDocument.Document))
            {
                if (isParameterCalled)
                {
                    var cap = Localization.GetString("globalCaptionSelectWhereToCopy");
                    // получим параметр для копирования
                    text =
                        InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(
                            uiApp.ActiveUIDocument.Document, category, "", ParameterType.Text,
                            Localization.GetString("SelectParameterForm"));
                }

                if (string.IsNullOrWhiteSpace(text))
                {
                    return;
                }

                // The same single-element widening as the other handlers, so results cover the
                // whole category.
                if (elements.Count == 1) elements = GetAllElementsAsElementsForCategory(category.Id.IntegerValue);

                if (elements != null)
                {
                    try
                    {
                        Action refreshDataGrid = null;
                        element = elements[0];
                        selectedParameter = ParameterUtils.GetParameter(element, text);
                        // проверяем нет ли параметра с таким именем на уровне типа, если ели есть заменяем текущий параметр
                        selectedParameterOriginal = ParameterUtils.GetParameter(element, text);
                        Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(element);
                        // Records whether the target was found on the instance; it stays true
                        // unless only the type has the parameter.
                        bool selectedParameterIsInstance = true;
                        if (selectedParameter == null && typeElement != null)
                        {
                            selectedParameter = ParameterUtils.GetParameter(typeElement, text);
                            selectedParameterOriginal = ParameterUtils.GetParameter(typeElement, text);
                            if (selectedParameterOriginal != null) selectedParameterIsInstance = false;
                        }

                        if (selectedParameter != null)
                        {
                            // A modal host calls the form directly; a modeless host hands the same
                            // call to the task executor.
                            if (FindForm().Modal)
                            {
                             CalculateValueWithFormulasForm(category, elements, element, selectedParameter, selectedParameterIsInstance);
                            }
                            else
                            {
                                // The lambda captures the resolved elements and parameter, so the
                                // deferred call works on exactly what was found here.
                                if (refreshDataGrid == null) refreshDataGrid = ()=>{CalculateValueWithFormulasForm(category, elements, element, selectedParameter, selectedParameterIsInstance); };
                                Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(refreshDataGrid);

                            }
                        }
                    }
                    catch (Exception er)
                    {
                        // Only exceptions raised before the call is handed off, or during a direct
                        // modal call, reach this handler.
                        ProgressUtilities.Hide();
                        MessageBox.Show(er.Message, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                    }
                }
            }
        }
        /// <summary>
        /// Shows the formula-aware calculation form for the target parameter, writes the results to
        /// the elements the form returns, and saves any formula changes the form reports.
        /// </summary>
        void CalculateValueWithFormulasForm(Category category, List<Element> elements, Element element,
            Parameter selectedParameter, bool selectedParameterIsInstance)
        {
            FenveRex.Extentions.CalculateValue.ParameterFormulas formulasForParameter = null;
            // The target's identity, including whether it is an instance or type parameter, is
            // what stored formulas are looked up by.
            NordeMex.ElementExtentions.ParameterInfo currentParameterInfo = new NordeMex.ElementExtentions.ParameterInfo(selectedParameter, selectedParameterIsInstance);

            // Formulas are looked up only when a formulas controller exists and holds at least one
            // formula; otherwise the form starts with none.
            if(FormMultiConfigurationController!=null&&FormMultiConfigurationController._formulasController != null)
            {
            if(FormMultiConfigurationController._formulasController.AvailableFormulasForParameters.Formulas!=null&&FormMultiConfigurationController._formulasController.AvailableFormulasForParameters.Formulas.Count>0)
            {
            formulasForParameter =  FormMultiConfigurationController._formulasController.GetFormulasForParameter(currentParameterInfo);
            }
            }
            // Chooses the imperial or metric formula check family under the library location by
            // the document's display unit system.
            var pathFamily = System.IO.Path.Combine(BidLibraryLocation, uiApp.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.IMPERIAL? GlobalConstantsBid.File_I_FormulaCheckFamily : GlobalConstantsBid.File_M_FormulaCheckFamily);
            // получим список спецификационных параметров
            var supportedParameterValuesFromParameters = new Dictionary<string, ParameterInfo>();
            // Candidates map parameter names to ParameterInfo, filtered by the target's storage
            // type, from the category or else the reference element's category.
            if (category != null)
            {
                supportedParameterValuesFromParameters =
                    InstaceTextParametersGetter.GetAllVisibleParametersInfoForCalculateValue(uiApp.ActiveUIDocument.Document,
                        category, selectedParameter.StorageType, true);
            }
            else
            {
                supportedParameterValuesFromParameters =
                    InstaceTextParametersGetter.GetAllVisibleParametersInfoForCalculateValue(uiApp.ActiveUIDocument.Document,
                        element.Category, selectedParameter.StorageType, true);
            }
            var formCalculateValue = new CalculateValue.CalculateValueWithFormulas(uiApp.ActiveUIDocument.Document, 
                supportedParameterValuesFromParameters, elements, currentParameterInfo, formulasForParameter);

            try
            {
                // A missing check family file leaves the form an empty path.
                formCalculateValue.PathForFormulaCheckFamily = File.Exists(pathFamily)? pathFamily : String.Empty;
            }
            catch { }
            // Values are written only on OK when the form returned at least one element.
            if (formCalculateValue.ShowDialog() == DialogResult.OK && 
            (formCalculateValue.ElementsAfterCalculation != null && formCalculateValue.ElementsAfterCalculation.Count >0)
            )
            {
                var result = formCalculateValue.SelectedCalculatedValues;
                // ExecuteUpdater is cleared for the duration of the write and set back afterwards.
                ExecuteUpdater = false;
                Transaction transaction = null;
                // Own transaction for a modeless host or a document with no open transaction;
                // otherwise the write joins the open one.
                if(!FindForm().Modal || !uiApp.ActiveUIDocument.Document.IsModifiable)
                {
                transaction = new Transaction(uiApp.ActiveUIDocument.Document);
                transaction.Start(Tallenex.Mui.Localization.GetString("menuItemCalculateValue"));
                }
                // Results are applied to the form's ElementsAfterCalculation, not the gathered
                // list, so their order must match SelectedCalculatedValues.
                AssignCalculatedValuesAndRefreshDataGrid(selectedParameter.Definition.Name, formCalculateValue.ElementsAfterCalculation, result);
                // The transaction is committed only if it is still in the Started state; a modal
                // host form inside a caller's transaction has none here.
                if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                {
                    transaction.Commit();
                    transaction.Dispose();
                }
                ExecuteUpdater = true;
            }
             // Formula changes are saved whenever the form flags them, even when the dialog was
             // cancelled or no value was written.
             if (formCalculateValue.UpdateFormulas && FormMultiConfigurationController !=null  &&  FormMultiConfigurationController._formulasController!=null)
            {
               FormMultiConfigurationController._formulasController.AddUpdateFormulas(formCalculateValue.FormulasForParameter);
               FormMultiConfigurationController.SaveFormulasByCurrentSelectedParametersFile();
            }
        }

        /// <summary>
        /// Writes result values by position into the named parameter of each element and then
        /// rebuilds the grid around that parameter.
        /// </summary>
        void AssignCalculatedValuesAndRefreshDataGrid(String parameterName, List<Element> elements, List<object> result)
        {
            // result must have at least as many entries as elements; a shorter list throws on
            // indexing.
            var counter = 0;
            foreach (var element in elements)
            {
                var newParameter = ParameterUtils.GetParameter(element, parameterName);
                if (newParameter != null)
                { ParameterUtils.SetParameterValue(newParameter,result[counter]);}
                // The index advances even for elements lacking the parameter, so positions stay
                // aligned: for A, B, C with B lacking it, A gets result[0] and C gets result[2].
                counter += 1;
            }

            // Рефрешим (полность обновляем грид)
            RefreshDataLIGHT(parameterName, null,true, true);
        }

        // The rows and columns that copying a value takes part in, as menuItemCopyValue_ClickTask
        // picks them: rows whose element is also in its host, columns other than the unit column.
        private bool checkRow(DataGridViewRow row)
        {
            // The type test keeps null or DBNull cells from being cast; only a boolean true
            // passes.
            return row.Cells["IsAlsoInHost"].Value is Boolean && (Boolean)row.Cells["IsAlsoInHost"].Value;
        }

        private bool checkColumsn(DataGridViewColumn column)
        {
            // Compares the header text with the localized edit-unit caption, so exclusion follows
            // the current language's caption.
            return column.HeaderCell.Value.ToString() != Localization.GetString("globalCaptionEditUnit");
        }
    }
}
