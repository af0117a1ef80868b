/*
 * Turns the formula text into one concrete expression per row by replacing each parameter name
 * with a literal value, then hands each expression to the calculator in _calculator. The values
 * come from _parametersValues, located through _parameterNameIndexInItemDictionary. The results go
 * into _calculatedResults, which is cleared at the start and again on any failure, so it never
 * holds a partial run. ValueText decides how each value is written, so the calculator sees numbers
 * in the invariant culture and texts in double quotes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.CalculateValue
{
    public partial class CalculateValue
    {
        /// <summary>
        /// Calculates the formula once per row: the values are given per parameter (one list per
        /// item, one entry per row), and each parameter name in the formula, the longest first,
        /// stands for its value in that row. The results are kept for SelectedCalculatedValues.
        /// A faulty formula gives false, with a message when showMessage is set.
        /// </summary>
        private bool CalculateFormulaFromText(string equation, bool showMessage)
        {
            _calculatedResults.Clear();
            try
            {
                // Longest names come first, so a name that is a prefix of another cannot win. With
                // Width and Width2, the text "Width2*2" is replaced as Width2. Empty names are
                // dropped because they would match at every position.
                var names = _parameterNameIndexInItemDictionary.Keys.Where(n => n.Length > 0).OrderByDescending(n => n.Length).ToList();
                // The row count is the length of the longest value list. With no parameters at
                // all, the formula still runs once. Shorter lists fill their missing rows through
                // the empty case in ValueText.
                int rows = _parametersValues.Count == 0 ? 1 : _parametersValues.Max(v => v == null ? 0 : v.Count);
                for (int row = 0; row < rows; row++)
                {
                    var formula = new StringBuilder();
                    int position = 0;
                    while (position < equation.Length)
                    {
                        // Compares each name ordinally against the text at this position. When
                        // nothing matches, one character is copied and the scan moves on.
                        string name = names.FirstOrDefault(n => string.CompareOrdinal(equation, position, n, 0, n.Length) == 0);
                        if (name == null)
                        {
                            formula.Append(equation[position++]);
                            continue;
                        }
                        formula.Append(ValueText(_parametersValues[_parameterNameIndexInItemDictionary[name]], row));
                        position += name.Length;
                    }
                    object result = _calculator.Calculate(formula.ToString());
                    if (_storageType == StorageType.String)
                        result = result is double ? ((double)result).ToString(CultureInfo.InvariantCulture) : result;
                    _calculatedResults.Add(result);
                }
                return true;
            }
            catch (Exception ex)
            {
                _calculatedResults.Clear();
                if (showMessage)
                    MessageBox.Show(ex.Message, Tallenex.Mui.Localization.GetString("SelectFunctionForm"));
                return false;
            }
        }

        private string ValueText(List<object> values, int row)
        {
            object value = values != null && row < values.Count ? values[row] : null;
            // A missing, null or DBNull value becomes an empty text or 0, depending on the storage
            // type.
            if (value == null || value is DBNull)
                return _storageType == StorageType.String ? "\"\"" : "0";
            if (value is string)
            {
                string text = (string)value;
                // A text that is already quoted is passed through unchanged.
                if (text.StartsWith("\"") && text.EndsWith("\"") && text.Length > 1)
                    return text;
                double number;
                // For non-text storage, numeric strings are written in round-trip form inside
                // brackets, so a value of -3 in x-y gives x-(-3).
                if (_storageType != StorageType.String && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return "(" + number.ToString("R", CultureInfo.InvariantCulture) + ")";
                return "\"" + text + "\"";
            }
            if (value is ElementId)
                return ((ElementId)value).IntegerValue.ToString(CultureInfo.InvariantCulture);
            // Any other value is converted to double. A type that Convert cannot handle throws,
            // and the caller's catch turns that into a false result.
            return "(" + Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + ")";
        }
    }
}
