/*
 * Reads the worksheet at index 1 of an Excel workbook into a DataTable and derives parameter
 * descriptions from its columns. OpenExcelFileAndFormDataTable opens the file and runs
 * FillDataTableWithData inside a Logger session, so problems are collected and shown afterwards.
 * FillDataTableWithData first builds columns from the header row through CreateDataTableColumns,
 * then copies each later row and stamps it with a new GUID in an extra last column.
 * ExtractParameterInfoByColumnNamesAndDataTypeFromExcelDataTable then maps numeric columns to
 * millimetre lengths and all other columns to text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using FenveRex.ExcelReader;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    public class ExcelReadFunctions
    {
        public static DataTable OpenExcelFileAndExtractRequiredDataForDataReader(String excelFilePath, ref List<string> controlerFields, ref Dictionary<String, DataReaderParameterInfo> dataReaderParameterInfo)
        {
            // controlerFields is replaced with a new list before reading. dataReaderParameterInfo
            // keeps whatever was passed in when the file cannot be opened.
            controlerFields = new List<string>();
            DataTable dt = OpenExcelFileAndFormDataTable(excelFilePath, ref controlerFields);

            if (dt != null)
            {
                dataReaderParameterInfo = ExtractParameterInfoByColumnNamesAndDataTypeFromExcelDataTable(dt);
            }

            return dt;
        }

        public static Dictionary<String, DataReaderParameterInfo> ExtractParameterInfoByColumnNamesAndDataTypeFromExcelDataTable(DataTable dt)
        {
            Dictionary<String, DataReaderParameterInfo> retDict = null;
            if ((dt != null) && (dt.Columns != null) && (dt.Columns.Count > 0))
            {
                retDict = new Dictionary<string, DataReaderParameterInfo>();
                foreach (DataColumn  col in dt.Columns)
                {
                    // Names already added are skipped. Double columns become Length parameters in
                    // millimetres, and every other column, the GUID column included, becomes Text.
                    if (!retDict.ContainsKey(col.ColumnName))
                    {
                        if (col.DataType.Equals(typeof(Double)))
                        {
                            retDict.Add(col.ColumnName, new DataReaderParameterInfo(ParameterType.Length, UnitType.UT_Length, DisplayUnitType.DUT_MILLIMETERS));
                        }
                        else
                        {
                            retDict.Add(col.ColumnName, new DataReaderParameterInfo(ParameterType.Text, UnitType.UT_Undefined, DisplayUnitType.DUT_UNDEFINED));
                        }
                    }
                }
            }

            // The result is null when the table is null or has no columns.
            return retDict;
        }

        public static DataTable OpenExcelFileAndFormDataTable(String excelFilePath)
        {
            List<string> controlerFields = null;
            return OpenExcelFileAndFormDataTable(excelFilePath, ref controlerFields);
        }

        public static DataTable OpenExcelFileAndFormDataTable(String excelFilePath, ref List<string> controlerFields)
        {
            DataTable dt = null;
            EReaderPack pack;
            pack = Commands.OpenExcel(excelFilePath);
            
            if (pack == null)
            {
                // The user is told directly and null is returned; no Logger session is opened in
                // this case.
                MessageBox.Show(String.Format("Could not read {0} excel file", excelFilePath), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            Logger.Init(false, false, false);
            FillDataTableWithData(pack, ref dt, ref controlerFields);
            Logger.Show(true);
            Logger.Dispose();

            return dt;
        }

        public static void FillDataTableWithData(EReaderPack eRP, ref DataTable dt, ref List<string> controlerFields)
        {
            try
            {
                dt = new DataTable();
                // Only Worksheets[1] is read; any other worksheets are ignored.
                EReaderWsheet sheet = eRP.Workbook.Worksheets[1];

                Int32 startcolumn = sheet.Dimension.Start.Column;
                Int32 endcolumn = sheet.Dimension.End.Column;
                Int32 startrow = sheet.Dimension.Start.Row;
                Int32 endrow = sheet.Dimension.End.Row;

                // On a duplicate header the table keeps only the columns before it plus the GUID
                // column, and it receives no rows.
                if (!CreateDataTableColumns(startcolumn, endcolumn, startrow, sheet, ref dt, ref controlerFields))
                    return;
                // Row startrow holds the headers, so data begins one row below it. endcolumn is
                // raised by one so the inner loop makes one extra pass, j == endcolumn, to fill
                // the GUID column.
                startrow++;
                endcolumn++;

                for (int i = startrow; i <= endrow; ++i)
                {
                    DataRow dr = dt.NewRow();
                    // DrIterator indexes DataTable columns from 0, while j follows sheet columns,
                    // which can start at any number. For a sheet used from column 3 to 5, j runs
                    // 3, 4, 5, 6 while DrIterator runs 0, 1, 2, 3, the last being the GUID.
                    Int32 DrIterator = 0;
                    for (Int32 j = startcolumn; j <= endcolumn; ++j)
                    {
                        if (j == endcolumn)
                        {
                            dr[DrIterator] = Guid.NewGuid().ToString();
                            DrIterator++;
                            continue;
                        }
                        EReaderRange cell = sheet.Cells[i, j];
                        if (dt.Columns[DrIterator].DataType.Equals(typeof(double)))
                        {
                            double number = 0;
                            try
                            {
                                // Text that does not parse leaves number at 0 rather than failing
                                // the row. Parsing uses the current culture, so "1,5" and "1.5"
                                // are read differently depending on it.
                                double.TryParse(cell.Text, out number);
                            }
                            catch(Exception ex)
                            {
                                Logger.WriteLine(String.Format("During value '{0}' parsing error occuered : {1}", cell.Text, ex.Message));
                            }

                            dr[DrIterator] = number;
                        }
                        else
                        {
                            dr[DrIterator] = cell.Text;
                        }
                        DrIterator++;
                    }
                    dt.Rows.Add(dr);
                }
            }
            catch(Exception ex)
            {
                // Any exception stops the read, and the rows added before it stay in dt.
                Logger.WriteLine(String.Format("Unexpexted error occures during excel file read : {0}", ex.Message));
            }
        }

        /// <summary>
        /// Builds one column per header cell, typed double when the cell's number format string
        /// itself parses as a number, such as "0", and String for formats such as "General". Header
        /// texts are added to controlerFields in order; a duplicate and the GUID column are not
        /// added.
        /// </summary>
        static bool CreateDataTableColumns(Int32 startcolumn, Int32 endcolumn, Int32 startrow, EReaderWsheet sheet, ref DataTable dt, ref List<string> controlerFields)
        {
            bool retval = true;
            if (controlerFields == null)
                controlerFields = new List<string>();
            for (Int32 j = startcolumn; j <= endcolumn; ++j)
            {
                EReaderRange cell = sheet.Cells[startrow, j];

                // DataColumnCollection.Contains ignores case, so headers "Width" and "width" count
                // as duplicates.
                if (dt.Columns.Contains(cell.Text))
                {
                    retval = false;
                    Logger.WriteLine(String.Format("Excel file contains dublicated column names - '{0}'", cell.Text));
                    break;
                }
                double testDigitForColumn = 0;
                controlerFields.Add(cell.Text);
                if (double.TryParse(cell.Style.Numberformat.Format, out testDigitForColumn))
                {
                    dt.Columns.Add(cell.Text, typeof(double));
                }
                else
                {
                    dt.Columns.Add(cell.Text, typeof(String));
                }
            }
            // The GUID column is added even after a duplicate header, so the table always ends
            // with it once this method returns.
            dt.Columns.Add(DataReaderGlobalParameters.columnName_Guid, typeof(String));
            return retval;
        }
    }
}
