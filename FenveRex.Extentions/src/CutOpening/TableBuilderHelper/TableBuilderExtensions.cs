/*
 * Fills the DataTables behind the opening grids with extra display columns and reads values back
 * out of tables, grids and row lists. Each of the three Add...Data entry points first adds a
 * nested set of string columns: the modify set contains the reader set, which contains the two
 * guid columns. It then walks every row, gives it a fresh pseudo id and its pair id, and copies
 * values from the row's ElementPair. The modify path adds an opening-parameter refill and
 * FillModifyOpeningData after the general fill. The lookup helpers return empty or null when
 * anything throws.
 */
using NordeMex.GlobalConstants;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using NordeMex.ElementExtentions;
using NordeMex.Utilities;
using Autodesk.Revit.DB;

using FenveRex.Extentions.CutOpening.PersistenceData;
using FenveRex.Extentions.BIDGUI.Utils;
using FenveRex.Extentions.Common.Enums;
using FenveRex.Extentions.Common.Openings;
using NordeMex.ElementUtils;
using FenveRex.UnitUtilities;
using System.Collections.Generic;

namespace FenveRex.Extentions.CutOpening.TableBuilderHelper
{
    /// <summary>
    /// Holds only static members and no state, so each call works solely on the table, rows or pair
    /// passed to it.
    /// </summary>
    public class TableBuilderExtensions
    {
        #region Методы расширения для добавления новых комнлонок

        # region Guids

        /// <summary>
        /// Adds only the two guid columns and stamps each row, copying no opening values. The
        /// columns are added before the empty-table check, so even an empty table leaves with the
        /// schema in place.
        /// </summary>
        public static void AddStructuralOpeningsData(DataTable dt, Document doc)
        {
            if (dt == null) return;
            AddGuidsAdditionalColumns(dt);
            if (dt.Rows.Count == 0) return;

            foreach (DataRow r in dt.Rows)
            {
                var data = BidDataUtils.GetElementInfoFromDataGridRow(r, null, false);
                if (data == null) continue;
                // A new Guid is generated on every call, so running this twice on the same table
                // replaces each row's pseudo id.
                r[GlobalConstantsBid.ColumnName_COPseudoUID] = System.Guid.NewGuid().ToString();
                // A row without an ElementPair keeps an empty pair guid.
                r[Constants.ColumnName_PairGuid] =
                    (data.AdditionalData as ElementPair)?.PairGuid;
            }
        }

        /// <summary>
        /// Builds the reader schema and fills the general opening columns. Only rows whose element
        /// info carries both a CuttingElement and an ElementPair get these columns; other rows get
        /// only the two ids.
        /// </summary>
        public static void AddReadHtmlMainOpeningsData(DataTable dt, Document doc)
        {
            if (dt == null) return;
            AddReaderAdditionalColumns(dt);
            if (dt.Rows.Count == 0) return;

            foreach (DataRow r in dt.Rows)
            {
                var data = BidDataUtils.GetElementInfoFromDataGridRow(r, null, false);
                if (data == null) continue;
                r[GlobalConstantsBid.ColumnName_COPseudoUID] = System.Guid.NewGuid().ToString();
                r[Constants.ColumnName_PairGuid] =
                    (data.AdditionalData as ElementPair)?.PairGuid;

                // Rows whose additional element is not a CuttingElement stop here, so their
                // display cells stay as they were, which is DBNull in a freshly added column.
                if (!(data.AdditionalElement is CuttingElement)) continue;

                var pair = (data.AdditionalData as ElementPair);
                var cuttingObject = (data.AdditionalElement as CuttingElement);

                if (cuttingObject == null || pair == null) continue;

                FillGeneralOpeningsData(doc, r, pair);
            }
        }

        /// <summary>
        /// Uses the same flow as the reader variant, on the larger modify schema and with two more
        /// passes per row. The order matters: FillGeneralOpeningsData writes values from the pair's
        /// settings, the refill then overwrites them with parameters read from an existing opening
        /// element, and FillModifyOpeningData runs last.
        /// </summary>
        public static void AddMainOpeningsData(DataTable dt, Document doc)
        {
            if (dt == null) return;
            AddModifyAdditionalColumns(dt);
            if (dt.Rows.Count == 0) return;

            foreach (DataRow r in dt.Rows)
            {
                var data = BidDataUtils.GetElementInfoFromDataGridRow(r, null, false);
                if (data == null) continue;
                r[GlobalConstantsBid.ColumnName_COPseudoUID] = System.Guid.NewGuid().ToString();
                r[Constants.ColumnName_PairGuid] =
                    (data.AdditionalData as ElementPair)?.PairGuid;

                if (!(data.AdditionalElement is CuttingElement)) continue;

                var pair = (data.AdditionalData as ElementPair);
                var cuttingObject = (data.AdditionalElement as CuttingElement);

                if (cuttingObject == null || pair == null) continue;

                FillGeneralOpeningsData(doc, r, pair);

                // The element's own parameters replace the pair's settings only when the pair's
                // element is already an opening; otherwise the values from FillGeneralOpeningsData
                // stay.
                if (ElementPair.IsOpening(pair.oElement))
                {
                    RefillModifyOpeningsDataByOpening(r, pair);
                }

                FillModifyOpeningData(doc, r, pair);
            }
        }

        /// <summary>
        /// The target columns must already exist, because the DataRow name indexer throws for an
        /// unknown column; AddReaderAdditionalColumns creates them. Lengths are converted from the
        /// API's internal units into a string in the document's display units.
        /// </summary>
        public static void FillGeneralOpeningsData(Document doc, DataRow r, ElementPair pair)
        {
            r["globalCaptionOpeningShape"] = EnumHelper.GetDescription(pair.CurrentElementForm);
            r["globalCaptionCutOffset"] =
                MyUnit.ConvertFromApiToVisibleStringValue(pair.CutOffset, doc, UnitType.UT_Length);

            // For a round opening the top and bottom offsets are not written, so those cells keep
            // whatever they already held.
            if (pair.CurrentElementForm != OpeningShape.Round)
            {
                r["globalCaptionAdditionalTopCutOffset"] =
                MyUnit.ConvertFromApiToVisibleStringValue(pair.AdditionalTopCutOffset, doc, UnitType.UT_Length);

                r["globalCaptionAdditionalBottomCutOffset"] =
                    MyUnit.ConvertFromApiToVisibleStringValue(pair.AdditionalBottomCutOffset, doc, UnitType.UT_Length);
            }

            r["globalCaptionMarking"] = pair.MarkingValue;
            r["globalElevationCalculationType"] = EnumHelper.GetDescription(pair.ElevationSystem);
            r["globalElevationCalculationPosition"] = EnumHelper.GetDescription(pair.ElevationPosition);
        }

        /// <summary>
        /// Each cell is written only when its source exists. A missing element, parameter name or
        /// parameter leaves the calculated elevation cell untouched.
        /// </summary>
        public static void FillModifyOpeningData(Document doc, DataRow r, ElementPair pair)
        {
            if (pair.oElement != null && pair.ElevationParameter != null)
            {
                var elevation = pair.oElement.GetParameter(pair.ElevationParameter);
                if (elevation != null)
                {
                    r["globalCalculatedElevation"] =
                        MyUnit.ConvertFromApiToVisibleStringValue(ParameterUtils.GetParameterValueAsDoubleNotNullable(elevation), doc, UnitType.UT_Length);
                }
            }

            // When the cutting element has no model element, its ExportParameters object is stored
            // in the cell as it is. No column helper in this class creates this column, so the
            // table must already carry it.
            if (pair.CuttingElement.oElement == null)
            {
                r[GlobalConstantsBid.BidBrowserField_ParameterInfoList] = pair.CuttingElement.ExportParameters;
            }

        }

        /// <summary>
        /// Overwrites the general display cells with values read from the opening element's own
        /// parameters, converting units with that element's document. Each value is guarded: a null
        /// element, a missing parameter name, a missing parameter or, for offsets, a non-double
        /// storage type keeps the value already in the cell.
        /// </summary>
        public static void RefillModifyOpeningsDataByOpening(DataRow r, ElementPair pair)
        {
            if (pair.oElement != null)
            {
                var doc = pair.oElement.Document;
                if (pair.ElevationParameter != null)
                {
                    var elevation = pair.oElement.GetParameter(pair.ElevationParameter);
                    if (elevation != null)
                    {
                        r["globalCalculatedElevation"] =
                            MyUnit.ConvertFromApiToVisibleStringValue(ParameterUtils.GetParameterValueAsDoubleNotNullable(elevation), doc, UnitType.UT_Length);
                    }
                }
                // The shape is taken as the parameter's string value, not as the enum description
                // written by FillGeneralOpeningsData.
                if (pair.ShapeParameter != null)
                {
                    Parameter shape = pair.oElement.GetParameter(pair.ShapeParameter);
                    if (shape != null)
                    {
                        r["globalCaptionOpeningShape"] =
                            ParameterUtils.GetParameterValueString(shape, false);
                    }
                }
                Parameter parameter = pair.oElement.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_CutOffset);
                if (parameter != null && parameter.StorageType == StorageType.Double)
                {
                    r["globalCaptionCutOffset"] =
                        MyUnit.ConvertFromApiToVisibleStringValue(ParameterUtils.GetParameterValueAsDoubleNotNullable(parameter), doc, UnitType.UT_Length);
                }
                // The round check still uses the pair's CurrentElementForm, not the shape
                // parameter read above, so a shape parameter that differs does not change which
                // offsets are read.
                if (pair.CurrentElementForm != OpeningShape.Round)
                {
                    parameter = pair.oElement.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_Additional_Top_Cut_Offset);
                    if (parameter != null && parameter.StorageType == StorageType.Double)
                    {
                        r["globalCaptionAdditionalTopCutOffset"] =
                            MyUnit.ConvertFromApiToVisibleStringValue(ParameterUtils.GetParameterValueAsDoubleNotNullable(parameter), doc, UnitType.UT_Length);
                    }
                    parameter = pair.oElement.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_Additional_Bottom_Cut_Offset);
                    if (parameter != null && parameter.StorageType == StorageType.Double)
                    {
                        r["globalCaptionAdditionalBottomCutOffset"] =
                            MyUnit.ConvertFromApiToVisibleStringValue(ParameterUtils.GetParameterValueAsDoubleNotNullable(parameter), doc, UnitType.UT_Length);
                    }
                }

                if (pair.MarkingParameter != null)
                {
                    Parameter parameterM = pair.oElement.GetParameter(pair.MarkingParameter);
                    if (parameterM != null)
                    {
                        r["globalCaptionMarking"] =
                            ParameterUtils.GetParameterValueString(parameterM, false);
                    }
                }
            }
        }

        /// <summary>
        /// The Contains checks make each column helper idempotent: a column that already exists is
        /// skipped instead of raising DuplicateNameException.
        /// </summary>
        private static void AddGuidsAdditionalColumns(DataTable dt)
        {
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_COPseudoUID)) 
                dt.Columns.Add(GlobalConstantsBid.ColumnName_COPseudoUID, typeof(string));
            if (!dt.Columns.Contains(Constants.ColumnName_PairGuid)) 
                dt.Columns.Add(Constants.ColumnName_PairGuid, typeof(string));
        }

        /// <summary>
        /// Every added column is typed string because the cells hold converted display text and
        /// descriptions, not raw values.
        /// </summary>
        private static void AddReaderAdditionalColumns(DataTable dt)
        {
            AddGuidsAdditionalColumns(dt);

            if (!dt.Columns.Contains("globalCaptionOpeningShape"))
                dt.Columns.Add("globalCaptionOpeningShape", typeof(string));

            if (!dt.Columns.Contains("globalCaptionCutOffset"))
                dt.Columns.Add("globalCaptionCutOffset", typeof(string));

            if (!dt.Columns.Contains("globalCaptionAdditionalTopCutOffset"))
                dt.Columns.Add("globalCaptionAdditionalTopCutOffset", typeof(string));

            if (!dt.Columns.Contains("globalCaptionAdditionalBottomCutOffset"))
                dt.Columns.Add("globalCaptionAdditionalBottomCutOffset", typeof(string));

            if (!dt.Columns.Contains("globalCaptionMarking"))
                dt.Columns.Add("globalCaptionMarking", typeof(string));

            if (!dt.Columns.Contains("globalElevationCalculationType"))
                dt.Columns.Add("globalElevationCalculationType", typeof(string));

            if (!dt.Columns.Contains("globalElevationCalculationPosition"))
                dt.Columns.Add("globalElevationCalculationPosition", typeof(string));
        }

        private static void AddModifyAdditionalColumns(DataTable dt)
        {
            AddReaderAdditionalColumns(dt);

            if (!dt.Columns.Contains("globalCalculatedElevation"))
                dt.Columns.Add("globalCalculatedElevation", typeof(string));
        }

        # endregion

        #endregion

        #region Методы расширения для DataTable/DataRow / DataGridView

        /// <summary>
        /// Returns the distinct, non-blank pair ids in the table. A null table, a missing column or
        /// any exception gives an empty list. For example, the cells "a", "", DBNull, "a", "b" give
        /// ["a", "b"]. The comparison is case-sensitive.
        /// </summary>
        public static List<string> GetDistinctPairGuids(DataTable dt)
        {
            var list = new List<string>();
            try
            {
                if (dt != null && dt.Columns.Contains(Constants.ColumnName_PairGuid))
                {
                    list = dt.AsEnumerable().Where(r =>
                        !(r[Constants.ColumnName_PairGuid] is System.DBNull) &&
                        !string.IsNullOrWhiteSpace(r[Constants.ColumnName_PairGuid].ToString())
                        ).Select(r => r[Constants.ColumnName_PairGuid].ToString()).Distinct().ToList();
                }
            }
            catch { }

            return list;
        }

        /// <summary>
        /// Reads through the grid's DataView, or through the DefaultView of a bound DataTable.
        /// Because it scans dv.Table, every row of the underlying table is checked, so a row filter
        /// on the view does not narrow the result.
        /// </summary>
        public static List<string> GetDistinctPairGuids(DataGridView dgv)
        {
            var list = new List<string>();
            try
            {
                DataView dv = dgv.DataSource as DataView;
                // If the data source is neither a DataView nor a DataTable, the cast yields null,
                // dereferencing it throws, and the catch returns the empty list.
                if (dv == null) dv = (dgv.DataSource as DataTable).DefaultView;

                if (dv != null && dv.Table != null && dv.Table.Columns.Contains(Constants.ColumnName_PairGuid))
                {
                    list = dv.Table.AsEnumerable().Where(r =>
                        !(r[Constants.ColumnName_PairGuid] is System.DBNull) &&
                        !string.IsNullOrWhiteSpace(r[Constants.ColumnName_PairGuid].ToString())
                        ).Select(r => r[Constants.ColumnName_PairGuid].ToString()).Distinct().ToList();
                }
            }
            catch { }

            return list;
        }

        /// <summary>
        /// Rows whose cell value is null, DBNull or blank are skipped; other rows still give their
        /// ids.
        /// </summary>
        public static List<string> GetDistinctPairGuids(List<DataGridViewRow> dgvRows)
        {
            var list = new List<string>();
            try
            {
                // If the rows' grid has no column of that name, the cell lookup throws and the
                // catch returns an empty list for all the rows.
                if (!CollectionUtils.IsNullOrEmpty(dgvRows))
                {
                    list =
                        dgvRows.Where(r =>
                            r.Cells[Constants.ColumnName_PairGuid].Value != null &&
                            !(r.Cells[Constants.ColumnName_PairGuid].Value is System.DBNull) &&
                            !string.IsNullOrWhiteSpace(r.Cells[Constants.ColumnName_PairGuid].Value.ToString())
                            ).Select(r => r.Cells[Constants.ColumnName_PairGuid].Value.ToString()).Distinct().ToList();
                }
            }
            catch { }

            return list;
        }

        /// <summary>
        /// Returns the first row whose additional element has exactly the given runtime type; a
        /// subclass does not match, because the types are compared with ==. The result is null for
        /// an empty list, for no match or after any exception.
        /// </summary>
        public static DataRow GetInterferenceElementRow(List<DataRow> rows, System.Type interferenceElementType)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmpty(rows))
                {
                    foreach (var row in rows)
                    {
                        var data = BidDataUtils.GetElementInfoFromDataGridRow(row, null, false);
                        if (data != null && data.AdditionalElement != null && data.AdditionalElement.GetType() == interferenceElementType)
                        {
                            return row;
                        }
                    }
                }
            }
            catch { }

            return null;
        }

        public static DataGridViewRow GetInterferenceElementRow(List<DataGridViewRow> rows, System.Type interferenceElementType)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmpty(rows))
                {
                    foreach (var row in rows)
                    {
                        var data = BidDataUtils.GetElementInfoFromDataGridRow(row, null, false);
                        if (data != null && data.AdditionalElement != null && data.AdditionalElement.GetType() == interferenceElementType)
                        {
                            return row;
                        }
                    }
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Changes the list in place, keeping only the parameters whose built-in parameter appears
        /// in ReadElementsPredefinedParameters. A null or empty list is left as it is.
        /// </summary>
        public static void FilterOutParameterForReadForm(List<ParameterInfo> parameters)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmpty(parameters))
                {
                    parameters.RemoveAll(x => !Constants.ReadElementsPredefinedParameters.Any(p => p == x.BuiltinParam));
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads each row's element info up to three times. res is replaced only after ToList
        /// completes. If any AdditionalData is not an ElementPair, the cast throws, the exception
        /// is swallowed, and the method returns an empty list rather than the pairs found before
        /// it.
        /// </summary>
        public static List<ElementPair> ExtractElementPairs(List<DataGridViewRow> dgvRows)
        {
            var res = new List<ElementPair>();

            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(dgvRows))
                {
                    res =
                        dgvRows
                        .Where(x => BidDataUtils.GetElementInfoFromDataGridRow(x, null, false) != null
                                    && BidDataUtils.GetElementInfoFromDataGridRow(x, null, false).AdditionalData != null)
                        .Select(x => BidDataUtils.GetElementInfoFromDataGridRow(x, null, false).AdditionalData)
                        .Cast<ElementPair>()
                        .ToList();
                }
            }
            catch { }

            return res;
        }




        #endregion
    }
}
