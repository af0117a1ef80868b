using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Controls.SortMark;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// What the "calculate areas" menu command of a grid works on: the elements of the selected rows
    /// (one category), and the area parameter of the selected column, or else the area parameter the
    /// user picks for the category.
    /// </summary>
    public static class CalculateAreas
    {
        public static bool CalculateAreasGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements,
            ref DataGridView dataGridView, Document doc)
        {
            bool chooseParameter;
            if (!CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out chooseParameter, ref category, ref parameterName,
                ref elements, ref dataGridView, doc, ParameterType.Area))
                return false;
            if (chooseParameter)
                parameterName = InstaceTextParametersGetter.GetParameter(doc, category, "", ParameterType.Area);
            return !string.IsNullOrWhiteSpace(parameterName);
        }
    }
}
