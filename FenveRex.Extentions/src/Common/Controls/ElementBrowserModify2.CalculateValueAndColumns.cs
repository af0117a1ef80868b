/*
 * Implements the Calculate Value menu action of the element browser grid, along with small helpers
 * for menu visibility, default columns and reading the grid's selection. The click handler first
 * resolves a target parameter and the elements to change. It then collects one value per visible
 * row for every candidate parameter whose storage type matches the target, and passes these
 * columns to a CalculateValue dialog. When the dialog is accepted, its results are written back by
 * position to the Revit element parameters and to the cells of the selected grid column, and the
 * grid is refreshed. The row list, the element list and the dialog's result list must stay in the
 * same order for that positional matching to hold.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Tallenex.Mui;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        #region UdalostiMenu

        /// <summary>
        /// Handles the Calculate Value menu item. It returns silently when the grid data cannot be
        /// read or no target parameter name is obtained. Any exception thrown inside the main block
        /// is reported in an error message box instead of being propagated.
        /// </summary>
        private void miCalculateValue_Click(object sender, EventArgs e)
        {
            #region ZkopirujParametrDoTvaru

            string parameterName = null;
            List<Element> elementsToChange = null;
            DataGridView inputDataGridView = bidBrowser.DataGridView;
            bool byTypeInstance = false;
            Category cat = null;

            // Fills byTypeInstance, cat, parameterName and elementsToChange from the current grid
            // state; a false result means there is nothing to act on.
            if (!Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out byTypeInstance, ref cat, ref parameterName, ref elementsToChange, ref inputDataGridView, uiApp.ActiveUIDocument.Document, true))
            {
                return;
            }

            // When byTypeInstance is set, the user picks the target from the visible, writable
            // text parameters of cat, replacing the name returned above; a null or blank result
            // ends the command at the next check.
            if (byTypeInstance)
            {
                parameterName = SortMark.InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(uiApp.ActiveUIDocument.Document, cat, "", ParameterType.Text, Localization.GetString("globalCaptionSelectWhereToCopy"));
            }

            if (string.IsNullOrWhiteSpace(parameterName))
            {
                return;
            }

            // dataRows keeps only the visible selected rows, while selectedRow is the first
            // selected row with no visibility filter; selectedRow supplies the target element and
            // decides which column counts as selected.
            List<DataGridViewRow> dataRows = GetSelectedRows().Where(rr => rr.Visible).ToList();
            DataGridViewRow selectedRow = GetSelectedRows().FirstOrDefault();

            // A single element to change is not treated as a real selection, so the command works
            // on all elements and all visible rows instead. Example: with one selected row among
            // 40 visible ones, dataRows becomes those 40 rows.
            if (elementsToChange.Count == 1)
            {
                elementsToChange = GetAllElementsAsElements();
                dataRows = GetAllRows().Where(rr => rr.Visible).ToList();
            }

            if (selectedRow != null)
            {
                try
                {
                    List<DataGridViewCell> selectedCells = new List<DataGridViewCell>();
                    int selectedColumnIndex = -1;

                    // Finds the first column, in column index order, whose cell in selectedRow is
                    // selected, and collects that column's cell from every row of dataRows. Only
                    // selectedRow's selection is checked, so a row is included even when its own
                    // cell in that column is not selected. Example: if selectedRow has cells
                    // selected in columns 3 and 5, selectedCells holds the column 3 cell of each
                    // data row.
                    foreach (DataGridViewColumn column in bidBrowser.DataGridView.Columns)
                    {
                        foreach (var row in dataRows)
                        {
                            if ((selectedColumnIndex == -1) && (selectedRow.Cells[column.Index].Selected))
                            {
                                selectedColumnIndex = column.Index;
                            }

                            if ((selectedColumnIndex == column.Index) && (selectedRow.Cells[column.Index].Selected))
                            {
                                selectedCells.Add(row.Cells[column.Index]);
                            }
                        }
                    }

                    // The element is read from the hidden ElementInfoCS field of the bound row.
                    Element selectedElement = (GetBoundRow(selectedRow)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS).Element;
                    Parameter selectedParameter = ParameterUtils.GetParameter(selectedElement, parameterName);
                    // The same parameter is looked up twice because selectedParameter is reused as
                    // a scratch variable in the collection loop below; selectedParameterOriginal
                    // keeps the target's storage type for the candidate query and for the dialog.
                    Parameter selectedParameterOriginal = ParameterUtils.GetParameter(selectedElement, parameterName);

                    if (selectedParameter != null)
                    {
                        List<List<object>> selectedColumnValuesList = new List<List<object>>();
                        List<KeyValuePair<string, object>> kvpcil;

                        // Candidate source parameters come from cat when the grid call supplied
                        // one, otherwise from the selected element's category, and are filtered to
                        // the target's storage type.
                        if (cat != null)
                        {
                            kvpcil = SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(uiApp.ActiveUIDocument.Document, cat, selectedParameterOriginal.StorageType, false);
                        }
                        else
                        {
                            kvpcil = SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(uiApp.ActiveUIDocument.Document, selectedElement.Category, selectedParameterOriginal.StorageType, false);
                        }

                        // Builds one value list per candidate parameter, with one entry per data
                        // row in dataRows order, so selectedColumnValuesList[c][r] is the value of
                        // candidate c on row r.
                        for (int c = 0; c <= kvpcil.Count - 1; c++)
                        {
                            List<object> selectedColumnValues = new List<object>();

                            foreach (var row in dataRows)
                            {
                                Element element = (GetBoundRow(row)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS).Element;

                                // Looks the candidate up on the instance first, and falls back to
                                // the element's type when the instance has no such parameter.
                                selectedParameter = ParameterUtils.GetParameter(element, kvpcil[c].Key);

                                if (selectedParameter == null)
                                {
                                    Element elementType = ElementInfoUtils.GetObjectTypeAsElement(element, null);
                                    selectedParameter = ParameterUtils.GetParameter(elementType, kvpcil[c].Key);
                                }

                                // Prefers the value already shown in the grid column named after
                                // the parameter definition. When that lookup throws, the value is
                                // read from the model instead, and a null value is stored as
                                // DBNull.Value so that every row still contributes exactly one
                                // entry.
                                try
                                {
                                    selectedColumnValues.Add(row.Cells[selectedParameter.Definition.Name].Value);
                                }
                                catch
                                {
                                    object parameterValue = ParameterUtils.GetParameterValue(selectedParameter);
                                    if (parameterValue == null)
                                    {
                                        parameterValue = DBNull.Value;
                                    }
                                    selectedColumnValues.Add(parameterValue);
                                }
                            }

                            selectedColumnValuesList.Add(selectedColumnValues);
                        }

                        // The dialog receives the candidate list, the collected values and the
                        // target storage type; after OK, its SelectedCalculatedValues holds the
                        // results.
                        CalculateValue.CalculateValue calculateValue = new CalculateValue.CalculateValue(kvpcil, selectedColumnValuesList, selectedParameterOriginal.StorageType);

                        if (calculateValue.ShowDialog() == DialogResult.OK)
                        {
                            // Before anything is written, the target parameter is added to the
                            // browser's parameter lists, with the first data row's element passed
                            // as the sample; indexing dataRows[0] requires at least one visible
                            // row.
                            List<Element> firstElement = new List<Element>();
                            firstElement.Add((GetBoundRow(dataRows[0])[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS).Element);
                            AddToAllParametersIfNeeded(parameterName, firstElement);
                            AddToSelectedParameters(parameterName);

                            List<object> calculatedValues = calculateValue.SelectedCalculatedValues;

                            // calculatedValues is matched to elementsToChange by position, so
                            // both must follow the same row order and count.
                            int index = 0;
                            foreach (Element elementToChange in elementsToChange)
                            {
                                // The parameter is looked up by name on each element to change,
                                // and that parameter's own storage type decides the conversion
                                // below.
                                Parameter parameterToChange = ParameterUtils.GetParameter(elementToChange, parameterName);

                                switch (parameterToChange.StorageType)
                                {
                                    // For integer targets, the result is turned into text, commas
                                    // are removed when the current culture uses them as group
                                    // separators, and the text is parsed as a double, rounded and
                                    // cast. Example with a comma group separator: "1,234.6"
                                    // becomes "1234.6", then 1234.6, which rounds to 1235. Text
                                    // that does not parse, or a Set call that throws, leaves the
                                    // parameter unchanged and shows no message.
                                    case StorageType.Integer:
                                        try
                                        {
                                            double doubleVal = 0.0;
                                            string s = calculatedValues[index].ToString();
                                            if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                            {
                                                s = s.Replace(",", "");
                                            }

                                            if (double.TryParse(s, out doubleVal))
                                            {
                                                // Math.Round without a mode rounds halves to the
                                                // nearest even number, so 2.5 becomes 2 and 3.5
                                                // becomes 4.
                                                doubleVal = Math.Round(doubleVal, 0);
                                                int intVal = (int)doubleVal;
                                                parameterToChange.Set(intVal);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        break;
                                    // Double targets use the same separator handling and parsing,
                                    // but keep the fractional part.
                                    case StorageType.Double:
                                        try
                                        {
                                            double doubleVal = 0.0;
                                            string s = calculatedValues[index].ToString();
                                            if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                            {
                                                s = s.Replace(",", "");
                                            }

                                            if (double.TryParse(s, out doubleVal))
                                            {
                                                parameterToChange.Set(doubleVal);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        break;
                                    // The as casts yield null when the result is not of the
                                    // matching type, and that null is what gets passed to Set.
                                    case StorageType.String:
                                        parameterToChange.Set(calculatedValues[index] as string);
                                        break;
                                    case StorageType.ElementId:
                                        parameterToChange.Set(calculatedValues[index] as ElementId);
                                        break;
                                }

                                index++;
                            }

                            // Copies the results into the grid cells collected earlier, pairing
                            // selectedCells[i] with calculatedValues[i] by position. Numeric
                            // storage types store the parsed number. Text that does not parse, or
                            // a conversion that throws, leaves the raw result in the cell, so
                            // every collected cell is assigned a value.
                            for (int i = 0; i < selectedCells.Count; i++)
                            {
                                if (selectedParameter != null)
                                {
                                    if (selectedParameter.StorageType == StorageType.Integer)
                                    {
                                        try
                                        {
                                            double doubleVal = 0.0;
                                            string s = calculatedValues[i].ToString();
                                            if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                            {
                                                s = s.Replace(",", "");
                                            }

                                            if (double.TryParse(s, out doubleVal))
                                            {
                                                doubleVal = Math.Round(doubleVal, 0);
                                                int intVal = (int)doubleVal;
                                                selectedCells[i].Value = intVal;
                                            }
                                            else
                                            {
                                                selectedCells[i].Value = calculatedValues[i];
                                            }
                                        }
                                        catch
                                        {
                                            selectedCells[i].Value = calculatedValues[i];
                                        }
                                    }
                                    else if (selectedParameter.StorageType == StorageType.Double)
                                    {
                                        try
                                        {
                                            double doubleVal = 0.0;
                                            string s = calculatedValues[i].ToString();
                                            if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                                            {
                                                s = s.Replace(",", "");
                                            }

                                            if (double.TryParse(s, out doubleVal))
                                            {
                                                selectedCells[i].Value = doubleVal;
                                            }
                                            else
                                            {
                                                selectedCells[i].Value = calculatedValues[i];
                                            }
                                        }
                                        catch
                                        {
                                            selectedCells[i].Value = calculatedValues[i];
                                        }
                                    }
                                    else
                                    {
                                        selectedCells[i].Value = calculatedValues[i];
                                    }
                                }
                                else
                                {
                                    selectedCells[i].Value = calculatedValues[i];
                                }
                            }

                            // Refreshes the browser for the changed parameter after all elements
                            // and cells have been updated.
                            RefreshDataLIGHT(parameterName, null, true, true, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure inside the command, including an element to change that lacks
                    // the target parameter, ends up here as an error message box.
                    MessageBox.Show(ex.Message, Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            #endregion ZkopirujParametrDoTvaru
        }

        #endregion UdalostiMenu

        /// <summary>
        /// Returns true only when every element in the set has category id -2001320. At the first
        /// element with any other category it hides miDefineConnections and returns false. An empty
        /// set returns true, and a null miDefineConnections also gives true. This method only ever
        /// hides the item and never makes it visible.
        /// </summary>
        private bool ManageDefineConnectionActivation(HashSet<ElementInfoCS> selectedElements)
        {
            // ElementAt on a HashSet enumerates from the start on each call, so the elements are
            // visited in the set's enumeration order.
            for (int i = 0; i < selectedElements.Count; i++)
            {
                if (selectedElements.ElementAt(i).Element.Category.Id.IntegerValue != -2001320 && miDefineConnections != null)
                {
                    miDefineConnections.Visible = false;
                    return false;
                }
            }

            return true;
        }

        #region MenuModify2

        /// <summary>
        /// Ignores the list passed in and returns a new list holding only the entry from
        /// ParameterInfo.GetMarkParameterInfo; because the method is virtual, derived browsers can
        /// supply other default columns.
        /// </summary>
        public virtual List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            list = new List<ParameterInfo>();

            list.Add(ParameterInfo.GetMarkParameterInfo());

            return list;
        }

        #endregion MenuModify2

        #region BasicFunctions

        /// <summary>
        /// Copies the selected ElementInfoCS set into a list in the set's enumeration order; the
        /// list has no duplicates because its source is a set.
        /// </summary>
        public List<ElementInfoCS> GetSelectedElementInfoCSList()
        {
            HashSet<ElementInfoCS> list = GetSelectedElementInfoCSs();
            List<ElementInfoCS> resultList = new List<ElementInfoCS>();

            foreach (var result in list)
            {
                resultList.Add(result);
            }

            return resultList;
        }

        /// <summary>
        /// Returns each column that owns at least one selected cell, once, in the order its first
        /// cell appears in SelectedCells; an empty selection gives an empty list.
        /// </summary>
        public List<DataGridViewColumn> GetSelectedColumns()
        {
            List<DataGridViewColumn> columnsSelected = new List<DataGridViewColumn>();

            IEnumerable<DataGridViewColumn> columnList = bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cc => cc.OwningColumn).Distinct();

            foreach (var column in columnList)
            {
                columnsSelected.Add(column);
            }

            return columnsSelected;
        }

        /// <summary>
        /// Returns every grid row in grid order, hidden rows included; callers such as the
        /// calculate command filter on Visible themselves.
        /// </summary>
        public List<DataGridViewRow> GetAllRows()
        {
            List<DataGridViewRow> rows = bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Select(rr => rr).Distinct().ToList();

            return rows;
        }

        #endregion BasicFunctions
    }
}
