/*
 * Helper routines for sort-mark numbering. They take a category from the selection, collect the
 * instance elements of a category, and register the element-data text parameter on every category
 * that accepts bound parameters. They also turn a grid selection into a category, a parameter name
 * and an element list. The grid routine tests four selection shapes in order: single cell, single
 * row, one column, and many rows. When the chosen column is not usable, the parameter name comes
 * from InstaceTextParametersGetter.GetTextParameter for the category and "SortMark".
 */
namespace FenveRex.Extentions.Common.Controls.SortMark
{
    using System;
    using System.CodeDom;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using NordeMex.ElementUtils;
    using NordeMex.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using FenveRex.Extentions.Common.Controls.SortMark.Config;
    using SharedParameters = FenveRex.Extentions.Utilities.SharedParameters;

    public class SortMarkCommon
    {
        /// <summary>
        /// Walks the whole selection. When several selected elements have categories, the last one
        /// wins, and null comes back when none has one.
        /// </summary>
        public static Category GetCategoryFromSelectedElement(UIDocument doc)
        {
            Category category = null;
            IEnumerator enumerator = doc.Selection.Elements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Element element = enumerator.Current as Element;
                if (element.Category != null)
                {
                    category = element.Category;
                }
            }
            return category;
        }

        /// <summary>
        /// WhereElementIsNotElementType keeps only instances, so type elements never reach
        /// numbering.
        /// </summary>
        public static List<Element> GetElementsByCategory(Document doc, Category category)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Elements in Link cannot be SortMarked
            return collector.OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;
        }

        /// <summary>
        /// Same as the Category overload, but filtered by built-in category.
        /// </summary>
        public static List<Element> GetElementsByCategory(Document doc, BuiltInCategory category)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // Elements in Link cannot be SortMarked
            return collector.OfCategory(category).WhereElementIsNotElementType().ToElements() as List<Element>;
        }

        /// <summary>
        /// Defines a single text parameter, named by SMConfig.ElementDataParameterName, in the
        /// SortMark shared-parameter group. It is bound to every document category that allows
        /// bound parameters.
        /// </summary>
        public static void CreateSharedParameters(SMConfig config ,UIApplication app)
        {
            Categories categories = app.ActiveUIDocument.Document.Settings.Categories;
            CategorySet categorySet = new CategorySet();
            // Every BuiltInCategory value is tried. Looking up a value the document's Categories
            // does not hold can throw, and the empty catch skips such values.
            foreach (BuiltInCategory builtInCategory in Enum.GetValues(typeof(BuiltInCategory)))
            {
                try
                {
                    Category category = categories[builtInCategory];
                    if(category != null)
                    {
                        if (category.AllowsBoundParameters)
                            categorySet.Insert(category);
                    }
                }
                catch {}
            }
            Dictionary<string, SharedParameters.Definition> defs = new Dictionary<string, SharedParameters.Definition>();
            // The dictionary holds exactly one definition, keyed by its own name, with text
            // storage and group INVALID.
            defs[SMConfig.ElementDataParameterName] = new SharedParameters.Definition(SMConfig.ElementDataParameterName, ParameterType.Text, categorySet, BuiltInParameterGroup.INVALID, false, false);

            SharedParameters.CreateSharedParametersNew(app.ActiveUIDocument.Document, "T4R_SharedParameters.txt", SortMarkGlobalParameters.SortMarkSharedParameterGroup, defs, false, true, false, false, false, false);
        }

        /// <summary>
        /// Collects the category, the parameter name and the elements from the selected cells of the grid.
        /// Returns false if no common category can be found.
        /// </summary>
        public static bool SortMarkGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
        {
            // Any exception in the branches below, such as a row without an Id cell or an Id that
            // is not an int, ends in false.
            try
            {
                // Single cell: the column name becomes the parameter name, and the element is
                // looked up through the row's Id cell.
                if (dg.SelectedCells.Count == 1)
                {
                    bool parameterReadOnly = false;
                    Element element = null;
                    elements = new List<Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    element = CollectorUtils.GetElement(doc, (int)(dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));
                    if (element.Category != null)
                    {
                        category = element.Category;
                    }

                    // assignins localvariables
                    StorageType tmpPstype = StorageType.None;
                    if (element != null)
                    {
                        Parameter tmpParameter = ParameterUtils.GetParameter(element, parameterName);
                        if (tmpParameter != null)
                        {
                            // A parameter counts as unusable for numbering when its storage is not
                            // text or when it is read-only. The element is added in both cases.
                            if (tmpParameter.StorageType != StorageType.String)
                            {
                                parameterReadOnly = true;
                            }
                            if (tmpPstype == StorageType.None)
                            {
                                tmpPstype = tmpParameter.StorageType;
                            }
                            if (tmpParameter.StorageType != tmpPstype)
                            {
                                parameterReadOnly = true;
                            }
                            if (!tmpParameter.IsReadOnly)
                            {
                                category = element.Category;
                                elements.Add(element);
                            }
                            else
                            {
                                elements.Add(element);
                                parameterReadOnly = true;
                            }
                        }
                    }
                    // If no category, the category is required and cannot be null
                    if (category != null)
                    {
                        // Both paths return true. An unusable parameter swaps the column name for
                        // the text parameter found for the category, and a usable one keeps the
                        // column name.
                        if (parameterReadOnly)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark", null, 0, 0);
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (dg.SelectedRows.Count == 1 || NordeMex.Utilities.DgvUtils.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Element element = null;
                    elements = new List<Element>();
                    element = CollectorUtils.GetElement(doc, (int)(dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value));
                    if (element.Category != null)
                    {
                        category = element.Category;
                        elements.Add(element);
                    }
                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark", null, 0, 0);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (DgvUtils.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                {
                    Element element = null;
                    bool parameterReadOnly = false;
                    elements = new List<Element>();
                    parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;

                    List<DataGridViewRow> selectedRows = DgvUtils.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        element = CollectorUtils.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            // this will get only the first found category, from that category it will show all selected elements
                            // not just all selected elements in category 1
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            // so check if all selected elements are in same category, if not, dialog wont show at all
                            else
                            {
                                if (category.Id != element.Category.Id)
                                    return false;
                            }
                        }
                        // The storage-type comparison starts fresh for each row. parameterReadOnly
                        // is declared outside the loop, so it stays true once any row sets it.
                        StorageType tmpPstype = StorageType.None;
                        if (element != null)
                        {
                            Parameter tmpParameter = ParameterUtils.GetParameter(element, parameterName);
                            if (tmpParameter != null)
                            {
                                if (tmpParameter.StorageType != StorageType.String)
                                {
                                    parameterReadOnly = true;
                                }
                                if (tmpPstype == StorageType.None)
                                {
                                    tmpPstype = tmpParameter.StorageType;
                                }
                                if (tmpParameter.StorageType != tmpPstype)
                                {
                                    parameterReadOnly = true;
                                }
                                if (!tmpParameter.IsReadOnly)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    parameterReadOnly = true;
                                }
                            }
                        }
                    }
                    if (category != null)
                    {
                        // If any single row had an unusable parameter, the whole selection
                        // switches to the category's text parameter.
                        if (parameterReadOnly)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark", null, 0, 0);
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (dg.SelectedRows.Count > 1 || !NordeMex.Utilities.DgvUtils.IsSelectedCellsOnSameRow(dg.SelectedCells))
                {
                    Element element = null;

                    elements = new List<Element>();
                    List<DataGridViewRow> selectedRows = DgvUtils.GetSelectedRows(dg);
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        element = CollectorUtils.GetElement(doc, (int)row.Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            elements.Add(element);
                            // this will get only the first found category, from that category it will show all selected elements
                            // not just all selected elements in category 1
                            if (category == null)
                            {
                                category = element.Category;
                            }
                            // so check if all selected elements are in same category, if not, dialog wont show at all
                            else
                            {
                                if (category.Id != element.Category.Id)
                                    return false;
                            }
                        }
                    }

                    if (category != null)
                    {
                        parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark", null, 0, 0);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
            // Reached only when none of the four selection shapes matched.
            return false;
        }
    }
}
