using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// What the grid commands that write a parameter of the selected elements (host mark,
    /// hand/flip, orientation, swing direction, coordinates, elevation, nested type, calculated
    /// value) take from the grid: the elements of the selected rows, their category and the
    /// parameter of the selected column. When that column is not a writable instance parameter of
    /// the kind the command writes, the user is to choose the parameter (the out value).
    /// </summary>
    public class CopyHostElementMarkCommand
    {
        /// <summary>
        /// False when no row of an element of the document is selected or the elements are of
        /// more than one category.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dataGridView, Document document)
        {
            return GetData(out chooseParameter, ref category, ref parameterName, ref elements, dataGridView, document, p => p.StorageType == StorageType.String);
        }

        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dataGridView, Document document, StorageType storageType)
        {
            return GetData(out chooseParameter, ref category, ref parameterName, ref elements, dataGridView, document, p => p.StorageType == storageType);
        }

        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dataGridView, Document document, ParameterType parameterType)
        {
            return GetData(out chooseParameter, ref category, ref parameterName, ref elements, dataGridView, document, p => p.Definition.ParameterType == parameterType);
        }

        /// <summary>
        /// As above for a parameter of the given type; the two flags are passed as the callers pass
        /// them, the column's parameter is an instance parameter either way.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dataGridView, Document document, ParameterType parameterType, bool instanceOnly, bool writableOnly)
        {
            return GetData(out chooseParameter, ref category, ref parameterName, ref elements, dataGridView, document, p => p.Definition.ParameterType == parameterType);
        }

        /// <summary>
        /// Any writable instance parameter of the selected column will do.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTORED(out bool chooseParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, ref DataGridView dataGridView, Document document, bool anyStorageType)
        {
            return GetData(out chooseParameter, ref category, ref parameterName, ref elements, dataGridView, document, p => true);
        }

        private static bool GetData(out bool chooseParameter, ref Category category, ref string parameterName,
            ref List<Element> elements, DataGridView dataGridView, Document document, Func<Parameter, bool> fits)
        {
            chooseParameter = true;
            elements = new List<Element>();
            if (dataGridView == null || dataGridView.SelectedCells.Count == 0)
                return false;

            foreach (DataGridViewRow row in dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct().OrderBy(r => r.Index))
            {
                Element element = GetElement(row);
                if (element != null && element.Document == document && !elements.Contains(element))
                    elements.Add(element);
            }
            if (elements.Count == 0 || elements.Any(e => e.Category == null)
                || elements.Select(e => e.Category.Id.IntegerValue).Distinct().Count() != 1)
            {
                elements = new List<Element>();
                return false;
            }
            category = elements[0].Category;

            DataGridViewCell cell = dataGridView.CurrentCell != null && dataGridView.CurrentCell.Selected ? dataGridView.CurrentCell : dataGridView.SelectedCells[0];
            string columnName = dataGridView.Columns[cell.ColumnIndex].Name;
            if (elements.All(e => { Parameter p = e.LookupParameter(columnName); return p != null && !p.IsReadOnly && fits(p); }))
            {
                parameterName = columnName;
                chooseParameter = false;
            }
            return true;
        }

        // The row's element: the grid's element column, or that of the table row it shows.
        private static Element GetElement(DataGridViewRow row)
        {
            ElementInfoCS info = null;
            if (row.DataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
                info = row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value as ElementInfoCS;
            DataRowView view = row.DataBoundItem as DataRowView;
            if (info == null && view != null && view.Row.Table.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
                info = view.Row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
            return info == null ? null : info.Element;
        }

        /// <summary>
        /// Writes the mark of each element's host into its parameter; true when one was written.
        /// </summary>
        public static bool CopyHostElementMark(string parameterName, List<Element> elements)
        {
            bool written = false;
            foreach (Element element in elements)
            {
                FamilyInstance instance = element as FamilyInstance;
                Parameter target = element.LookupParameter(parameterName);
                if (instance == null || instance.Host == null || target == null || target.IsReadOnly || target.StorageType != StorageType.String)
                    continue;
                Parameter mark = instance.Host.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                target.Set(mark == null ? string.Empty : mark.AsString() ?? string.Empty);
                written = true;
            }
            return written;
        }
    }
}
