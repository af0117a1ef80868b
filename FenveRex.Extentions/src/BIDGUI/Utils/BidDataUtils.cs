/*
 * Pulls Revit elements, or their ElementInfoCS wrappers, back out of bid-browser grid rows and
 * DataTable rows, and builds small DataTables for parameter, room-selection and material pickers.
 * Each row is expected to carry the element object itself in the BidBrowserField_ZALTEZAElementHid
 * column. The four single-row readers take it from there and can optionally fall back to looking
 * the element up in a document by the integer in an "Id" column. Every list method here funnels
 * through those readers with a null document and retrieval off, so rows are matched only by the
 * stored object. Most read failures are swallowed and turn into a null result or a skipped row
 * rather than an exception.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Data;

using NordeMex.GlobalConstants;
using NordeMex.ElementUtils;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.Utilities;
using NordeMex.DebugUtilities;

namespace FenveRex.Extentions.BIDGUI.Utils
{
    /// <summary>
    /// Methods to get element from datagridview rows
    /// </summary>
    public class BidDataUtils
    {
        /// <summary>
        /// Reads the hidden element column first. A stored Element is returned as is, and a stored
        /// ElementInfoCS is unwrapped to its Element. Only when that yields nothing and
        /// tryToRetrieve is true does it look up the "Id" cell in doc. Returns null when neither
        /// path finds an element.
        /// </summary>
        public static Element GetElementFromDataGridRow(DataGridViewRow row, Document doc, bool tryToRetrieve = true)
        {


            Element element = null;

            try
            {
                // A DBNull cell means the row has no stored object. A missing column throws, and
                // the catch below swallows it, leaving element null.
                if (!(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is System.DBNull))
                {
                    var val = row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;

                    if (val is Element)
                        element = val as Element;
                    else if (val is NordeMex.ElementExtentions.ElementInfoCS)
                        element = (val as NordeMex.ElementExtentions.ElementInfoCS).Element;
                }
            }
            catch (Exception)
            {
            }

            // The fallback needs the "Id" cell to hold a boxed int. Unboxing a long, a string or
            // DBNull throws, the catch swallows it, and null is returned. For example, an Id cell
            // holding 315 becomes new ElementId(315), which is resolved through
            // CollectorUtils.GetElement.
            if (element == null && tryToRetrieve)
            {
                try
                {
                    var eId = new ElementId((int)row.Cells["Id"].Value);
                    element = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, eId);
                }
                catch (Exception)
                {
                }
            }

            return element;
        }
        /// <summary>
        /// Same lookup as the grid-row overload, reading a DataRow by column name. There is no
        /// DBNull check because DBNull.Value matches neither type test and simply leaves element
        /// null.
        /// </summary>
        public static Element GetElementFromDataGridRow(DataRow row, Document doc, bool tryToRetrieve = true)
        {


            Element element = null;

            try
            {
                var val = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid];
                if (val is Element)
                    element = val as Element;
                else if (val is NordeMex.ElementExtentions.ElementInfoCS)
                    element = (val as NordeMex.ElementExtentions.ElementInfoCS).Element;

            }
            catch (Exception)
            {
            }



            // Same fallback rule: the "Id" field must unbox to int, otherwise the exception is
            // swallowed and null is returned.
            if (element == null && tryToRetrieve)
            {
                try
                {
                    var eId = new ElementId((int)row["Id"]);
                    element = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, eId);
                }
                catch (Exception)
                {
                }
            }

            return element;
        }
        /// <summary>
        /// When the cell holds an ElementInfoCS, that same instance is returned, so the caller gets
        /// the object kept in the grid. A stored Element is instead wrapped in a new ElementInfoCS
        /// on each call.
        /// </summary>
        public static ElementInfoCS GetElementInfoFromDataGridRow(DataGridViewRow row, Document doc, bool tryToRetrieve = true)
        {


            ElementInfoCS element = null;

            try
            {
                Element tempDBElement = null;

                if (!(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is System.DBNull))
                {
                    var val = row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;
                    if (val is NordeMex.ElementExtentions.ElementInfoCS)
                        element = val as NordeMex.ElementExtentions.ElementInfoCS;
                    else if (val is Element)
                    {
                        tempDBElement = val as Element;
                        if (tempDBElement != null)
                            element = new ElementInfoCS(tempDBElement, true);
                    }
                }
            }
            catch (Exception)
            {
            }



            // Unlike the DataRow overload, this fallback also requires a non-null doc, so passing
            // null skips the lookup entirely.
            if (element == null && tryToRetrieve && doc != null)
            {
                try
                {
                    var eId = new ElementId((int)row.Cells["Id"].Value);
                    var tempDBElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, eId);

                    if (tempDBElement != null)
                        element = new ElementInfoCS(tempDBElement, true);
                }
                catch (Exception)
                {
                }
            }

            return element;
        }
        /// <summary>
        /// Mirrors the grid-row overload for DataRow, testing for ElementInfoCS before Element in
        /// the same order.
        /// </summary>
        public static ElementInfoCS GetElementInfoFromDataGridRow(DataRow row, Document doc, bool tryToRetrieve = true)
        {


            ElementInfoCS element = null;

            try
            {
                Element tempDBElement = null;

                var val = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid];
                if (val is NordeMex.ElementExtentions.ElementInfoCS)
                    element = val as NordeMex.ElementExtentions.ElementInfoCS;
                else if (val is Element)
                {
                    tempDBElement = val as Element;
                    if (tempDBElement != null)
                        element = new ElementInfoCS(tempDBElement, true);
                }

            }
            catch (Exception)
            {
            }



            // This fallback does not test doc for null. Any exception from the lookup is swallowed
            // and null is returned.
            if (element == null && tryToRetrieve)
            {
                try
                {
                    var eId = new ElementId((int)row["Id"]);
                    var tempDBElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, eId);

                    if (tempDBElement != null)
                        element = new ElementInfoCS(tempDBElement, true);
                }
                catch (Exception)
                {
                }
            }

            return element;
        }

        /// <summary>
        /// Collects the elements behind the selected rows, skipping rows with no stored element. If
        /// the grid lacks the hidden element column, the list comes back empty rather than null.
        /// </summary>
        public static List<Element> GetSelectedElements(DataGridView dataGridView)
        {
            var result = new List<Element>();

            if (dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                var selectedRows = DgvUtils.GetSelectedRows(dataGridView);
                foreach (var row in selectedRows)
                {
                    var e = GetElementFromDataGridRow(row, null, false);
                    if (e != null)
                        result.Add(e);
                }
            }
            return result;
        }
        /// <summary>
        /// Keeps only Wall elements whose wall type is of kind Curtain. Basic and stacked walls in
        /// the selection are dropped.
        /// </summary>
        public static List<Element> GetSelectedCurtainWallsElements(DataGridView dataGridView)
        {
            var result = new List<Element>();

            if (dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                var selectedRows = DgvUtils.GetSelectedRows(dataGridView);
                foreach (var row in selectedRows)
                {
                    var e = GetElementFromDataGridRow(row, null, false);
                    if (e != null && e is Wall)
                    {
                        var tempWall = e as Wall;
                        if (tempWall != null && tempWall.WallType.Kind == WallKind.Curtain)
                            result.Add(e);
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// categoryId is compared with the category's integer id, so built-in categories are passed
        /// as their (int)BuiltInCategory value. Elements without a category never match.
        /// </summary>
        public static List<Element> GetSelectedElementsOfCategory(DataGridView dataGridView, int categoryId)
        {
            var result = new List<Element>();

            if (dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                var selectedRows = DgvUtils.GetSelectedRows(dataGridView);
                foreach (var row in selectedRows)
                {
                    // The per-row try/catch means an element that throws while its category is
                    // read is skipped instead of ending the whole loop.
                    try
                    {
                        var e = GetElementFromDataGridRow(row, null, false);
                        if (e != null && e.Category != null && e.Category.Id != ElementId.InvalidElementId && e.Category.Id.IntegerValue == categoryId)
                            result.Add(e);
                    }
                    catch
                    {
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Pairs each selected element with the List&lt;ParameterInfo&gt; stored in its
        /// parameter-info cell. Both columns must exist. Rows whose list is null, of another type
        /// or empty are left out.
        /// </summary>
        public static List<ElementAndParameterInfoList> GetSelectedElementsAndReadParameters(DataGridView dataGridView)
        {
            var result = new List<ElementAndParameterInfoList>();

            if (dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid)
                && dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ParameterInfoList))
            {
                var selectedRows = DgvUtils.GetSelectedRows(dataGridView);
                foreach (var row in selectedRows)
                {
                    var e = GetElementFromDataGridRow(row, null, false);

                    var parameterInfos = row.Cells[GlobalConstantsBid.BidBrowserField_ParameterInfoList].Value as List<ParameterInfo>;

                    if (e != null && !CollectionUtils.IsNullOrEmpty((System.Collections.ICollection)parameterInfos))
                        result.Add(new ElementAndParameterInfoList(e, parameterInfos));
                }
            }
            return result;
        }
        /// <summary>
        /// Single-row form of the selection reader, returning null instead of adding an entry.
        /// Unlike the list version it accepts an empty parameter list, since it checks only for
        /// null. A row detached from any grid has a null DataGridView, and the catch turns that
        /// into a null result.
        /// </summary>
        public static ElementAndParameterInfoList GetElementAndReadParameters(DataGridViewRow row)
        {
            try
            {
                if (row.DataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid)
                    && row.DataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ParameterInfoList))
                {
                    var e = GetElementFromDataGridRow(row, null, false);
                    var parameterInfos = row.Cells[GlobalConstantsBid.BidBrowserField_ParameterInfoList].Value as List<ParameterInfo>;

                    if (e != null && parameterInfos != null)
                        return new ElementAndParameterInfoList(e, parameterInfos);
                }
            }
            catch
            {
            }
            return null;
        }

        public static List<ElementInfoCS> GetSelectedElementInfos(DataGridView dataGridView)
        {
            var result = new List<ElementInfoCS>();

            if (dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
            {
                var selectedRows = DgvUtils.GetSelectedRows(dataGridView);
                foreach (var row in selectedRows)
                {
                    var i = GetElementInfoFromDataGridRow(row, null, false);

                    if (i != null)
                        result.Add(i);
                }
            }
            return result;
        }

        /// <summary>
        /// Walks every row of the grid, not just the selection. No column check is made, but a
        /// missing element column only makes each row lookup return null, so the list ends up
        /// empty.
        /// </summary>
        public static List<Element> GetGridViewRowsElements(DataGridView dataGridView)
        {
            var result = new List<Element>();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                var e = GetElementFromDataGridRow(row, null, false);
                if (e != null)
                    result.Add(e);
            }
            return result;
        }
        /// <summary>
        /// A null or empty list gives an empty result.
        /// </summary>
        public static List<Element> GetGridViewRowsElements(List<DataGridViewRow> dataGridViewRows)
        {
            var result = new List<Element>();
            if (!CollectionUtils.IsNullOrEmpty((System.Collections.ICollection)dataGridViewRows))
            {
                foreach (var row in dataGridViewRows)
                {
                    var e = GetElementFromDataGridRow(row, null, false);
                    if (e != null)
                        result.Add(e);
                }
            }
            return result;
        }
        /// <summary>
        /// The try wraps the whole loop, so a null list, or any exception partway through, returns
        /// whatever was gathered so far.
        /// </summary>
        public static List<ElementInfoCS> GetGridViewRowsElementInfos(List<DataGridViewRow> dataGridViewRows)
        {
            var result = new List<ElementInfoCS>();

            try
            {
                foreach (var row in dataGridViewRows)
                {
                    var info = GetElementInfoFromDataGridRow(row, null, false);
                    if (info != null)
                        result.Add(info);
                }
            }
            catch
            {
            }

            return result;
        }
        /// <summary>
        /// Reads elements from every row of the table. The table must carry the hidden element
        /// column, otherwise each row yields null and nothing is added.
        /// </summary>
        public static List<Element> GetDataTableRowsElements(DataTable dt)
        {
            var result = new List<Element>();
            foreach (DataRow row in dt.Rows)
            {
                var e = GetElementFromDataGridRow(row, null, false);
                if (e != null)
                    result.Add(e);
            }
            return result;
        }

        /// <summary>
        /// The columns are not checked first, and the parameter-info cell is read outside any try,
        /// so a grid without that column throws from here. Empty parameter lists are kept; only
        /// null ones are dropped.
        /// </summary>
        public static List<ElementAndParameterInfoList> GetGridViewRowsElementsAndParameterInfoList(DataGridView dataGridView)
        {
            var result = new List<ElementAndParameterInfoList>();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                var e = GetElementFromDataGridRow(row, null, false);
                var parameterInfos = row.Cells[GlobalConstantsBid.BidBrowserField_ParameterInfoList].Value as List<ParameterInfo>;

                if (e != null && parameterInfos != null)
                    result.Add(new ElementAndParameterInfoList(e, parameterInfos));
            }
            return result;
        }


        /// <summary>
        /// Whole-grid counterpart of GetSelectedElementInfos, with the same reuse-or-wrap behaviour
        /// for each row.
        /// </summary>
        public static List<ElementInfoCS> GetGridViewRowsElementInfos(DataGridView dataGridView)
        {
            var result = new List<ElementInfoCS>();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                var i = GetElementInfoFromDataGridRow(row, null, false);

                if (i != null)
                    result.Add(i);
            }
            return result;
        }

        /// <summary>
        /// Builds a two-column table of display name and Parameter object, one row per pair in
        /// input order. Duplicate names are kept as separate rows.
        /// </summary>
        public static DataTable PrepareDataTable(List<KeyValuePair<string, Parameter>> allParameters)
        {
            var dt = new DataTable();
            dt.Columns.Add(GlobalConstantsBid.ColumnName_Parameter_Name, typeof(string));
            dt.Columns.Add(GlobalConstantsBid.ColumnName_Parameter, typeof(Parameter));

            foreach (var param in allParameters)
            {
                dt.Rows.Add(param.Key, param.Value);
            }
            // The sort is set on DefaultView only. Binding to the view shows names alphabetically,
            // while dt.Rows keeps the input order.
            dt.DefaultView.Sort = GlobalConstantsBid.ColumnName_Parameter_Name;

            return dt;
        }

        /// <summary>
        /// Turns the selected grid elements into a table for room selection. Returns null when
        /// nothing is selected. Otherwise only Room elements become rows, so a selection with no
        /// rooms yields a table with columns but no rows.
        /// </summary>
        public static DataTable GetSelectionIds(DataGridView dgv)
        {
            var selection = GetSelectedElements(dgv);

            if (selection == null || selection != null && selection.Count == 0) return null;

                var selectedRoomIds = new DataTable("Selection");
                // Added without a type, the Id column defaults to string, so each room's integer
                // id is stored as its text.
                selectedRoomIds.Columns.Add("Id");
                selectedRoomIds.Columns.Add("ElementObject", typeof(Element));
                foreach (var e in selection)
                {
                    if (e != null && e is Room)
                    {
                        try
                        {
                            // The try keeps one failed row add from stopping the rest of the
                            // rooms.
                            selectedRoomIds.Rows.Add(e.Id.IntegerValue, e);
                        }
                        catch
                        {

                        }

                    }
                }

                return selectedRoomIds;
         
        }


        public static DataTable PrepareDataTAbleForChangeMaterial(Document doc)
        {
            // Each row pairs a material name with its id. Returns null when the document has no
            // materials, not an empty table.
            var materials = CollectorUtils.GetElementsOfCategory(doc, BuiltInCategory.OST_Materials);
            if (materials != null && materials.Count > 0)
            {


                var materialTable = new DataTable();
                // The column names say Category, but the rows hold material names and material
                // ids. Code reading this table has to use these exact names.
                materialTable.Columns.Add("CategoryName", typeof(string));
                materialTable.Columns.Add("CategoryId", typeof(ElementId));

                foreach (var material in materials)
                {
                    materialTable.Rows.Add(material.Name, material.Id);
                }
                // As above, the order lives in DefaultView; iterating materialTable.Rows directly gives
                // collector order.
                materialTable.DefaultView.Sort = "CategoryName";

                return materialTable;
            }

            return null;
        }


        /// <summary>
        /// Deletes, from the DataTable bound to the grid, each row whose stored ElementInfoCS has
        /// an Id in elementIdsForRemove. Rows that store a plain Element, or nothing, are never
        /// matched. If DataSource is not a DataTable, the outer catch swallows the failure and
        /// nothing is removed.
        /// </summary>
        public static void RemoveDataRowsFromGrid(DataGridView dataGridView, List<int> elementIdsForRemove)
        {
            try
            {
                var dataTable = dataGridView.DataSource as DataTable;

                foreach (int elementId in elementIdsForRemove)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        try
                        {
                            var elementInfo = dataRow[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as NordeMex.ElementExtentions.ElementInfoCS;
                            if (elementInfo != null && elementId == elementInfo.Id)
                            {
                                // Breaking right after Remove stops enumerating a collection that
                                // was just changed. It also means only the first matching row for
                                // each id is removed.
                                dataTable.Rows.Remove(dataRow);
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
