using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Controls.SortMark;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.BIDGUI.Utils
{
    /// <summary>
    /// The parameter that a menu command of the BID data form works on: the column of the first
    /// selected cell, read on the elements of the selected rows.
    /// </summary>
    public static class ParameterSelectionUtils
    {
        /// <summary>
        /// The column of the first selected cell names the parameter; the elements are those of the
        /// selected rows and the category is the first element's. False when nothing is selected or
        /// the first element has no parameter of that name.
        /// </summary>
        public static bool GetParameterNameFrom(DataGridView dataGridView, Document doc, ref string parameterName, ref Parameter parameter,
            ref List<Element> elements, ref Category category)
        {
            if (dataGridView.SelectedCells.Count == 0)
                return false;
            elements = BidDataUtils.GetSelectedElements(dataGridView);
            if (elements == null || elements.Count == 0)
                return false;
            parameterName = dataGridView.SelectedCells[0].OwningColumn.Name;
            category = elements[0].Category;
            parameter = GetParameterByColummName(parameterName, elements[0]);
            return parameter != null;
        }

        /// <summary>
        /// The element's parameter of the column's name, of the instance or else of its type.
        /// </summary>
        public static Parameter GetParameterByColummName(string columnName, Element element)
        {
            if (element == null || string.IsNullOrEmpty(columnName))
                return null;
            return ParameterUtils.GetParameter_InstanceOrType(element, columnName);
        }

        /// <summary>
        /// The parameter of the first element that has it; isInstanceParameter tells whether it is the
        /// instance's or the type's.
        /// </summary>
        public static Parameter GetParameter(DataGridView dataGridView, string parameterName, ref List<Element> elements, ref bool isInstanceParameter)
        {
            if (elements == null)
                return null;
            foreach (Element element in elements)
            {
                bool isType = false;
                Parameter parameter = ParameterUtils.GetParameter_InstanceOrType(element, parameterName, ref isType);
                if (parameter != null)
                {
                    isInstanceParameter = !isType;
                    return parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Parameters by name, as the parameter selection form takes them (the first of a name).
        /// </summary>
        public static Dictionary<string, NordeMex.ElementExtentions.ParameterInfo> ToDictionaryByName(List<NordeMex.ElementExtentions.ParameterInfo> parameters)
        {
            Dictionary<string, NordeMex.ElementExtentions.ParameterInfo> result = new Dictionary<string, NordeMex.ElementExtentions.ParameterInfo>();
            foreach (NordeMex.ElementExtentions.ParameterInfo parameter in parameters ?? new List<NordeMex.ElementExtentions.ParameterInfo>())
            {
                if (parameter != null && parameter.Name != null && !result.ContainsKey(parameter.Name))
                    result.Add(parameter.Name, parameter);
            }
            return result;
        }

        /// <summary>
        /// The selected column when the first element has it as a writable text parameter; else the
        /// user picks a text parameter of the category (shared parameter group "SortMark").
        /// </summary>
        public static bool GetParameterForSortMark(DataGridView dataGridView, Document doc, ref string parameterName, ref Parameter parameter,
            List<Element> elements)
        {
            if (elements == null || elements.Count == 0)
                return false;
            if (dataGridView.SelectedCells.Count > 0)
            {
                string columnName = dataGridView.SelectedCells[0].OwningColumn.Name;
                Parameter columnParameter = ParameterUtils.GetParameter(elements[0], columnName);
                if (columnParameter != null && !columnParameter.IsReadOnly && columnParameter.StorageType == StorageType.String)
                {
                    parameterName = columnName;
                    parameter = columnParameter;
                    return true;
                }
            }
            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, elements[0].Category, "SortMark", null, 0, 0);
            if (string.IsNullOrEmpty(parameterName))
                return false;
            parameter = ParameterUtils.GetParameter(elements[0], parameterName);
            return true;
        }
    }
}
