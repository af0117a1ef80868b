/*
 * Parses tab-separated text into a list of rows, each a dictionary from column name to a typed
 * value. The first line names the columns, the second gives each column's type, and every later
 * line becomes a row whose cells are converted by type through ReadLineToRow and
 * PrepareNumericValue. The whole result is null when the file cannot be read, has fewer than two
 * lines, repeats a header name or lacks a required column. A single row is dropped when a required
 * cell ends up null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace FenveRex.Extentions.Common
{
    public class MyCSV
    {
        // Read file with all data and columns
        public static List<Dictionary<string, object>> ReadFile(string fileName, List<string> requiredColumns = null)
        {
            string fileContents = null;

            try
            {
                // The reader detects the encoding from a byte order mark. Any failure opening or
                // reading the file yields null rather than an exception.
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs, true);
                fileContents = sr.ReadToEnd();
                sr.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                return null;
            }

            return Read(fileContents, requiredColumns);
        }
        // Read from file content string in csv format (tab sepparated values in the first line are header and it will use them as column names,
        // and second line must contain column data types (string, integer, decimal, double, boolean)
        static List<Dictionary<string, object>> Read(string fileContents, List<string> requiredColumns = null)
        {
            var data = new List<Dictionary<string, object>>();
            // Lines split on CRLF or on bare LF.
            var lines = fileContents.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            // Text with no line break, including an empty file, splits into one line and returns
            // null, since the types line is mandatory.
            if (lines.Length < 2)
            {
                return null;
            }
            var cols = ReadLineToHeader(lines[0]);
            if (cols == null)
            {
                return null;
            }

            // check is required columns exists
            foreach (string req in requiredColumns ?? new List<string>())
            {
                if (!cols.Contains(req))
                {
                    return null;
                }
            }

            // A file with fewer than two lines has already returned null above.
            var colTypes = ReadLineToTypes(lines[1], cols);
            if (colTypes == null)
            {
                return null;
            }

            // Every line after the types becomes a record; a trailing empty line is skipped.
            for (var i = 2; i <= (lines.Length) - 1; i++)
            {
                var line = lines[i];
                // Empty lines elsewhere are not skipped; each becomes a row of nulls unless a
                // required column rejects it.
                if (i == lines.Length - 1 && line.Length == 0)
                {
                    continue;
                }
                var record = ReadLineToRow(line, cols, colTypes, requiredColumns);
                if (record != null)
                {
                    data.Add(record);
                }
            }
            return data;
        }

        // Read header (first csv line with column names) and return list of column names 
        static List<string> ReadLineToHeader(string line)
        {
            List<string> cols = new List<string>();
            // Names are trimmed before the duplicate check, so "Name" and " Name " collide and the
            // whole header is rejected with null.
            var values = Microsoft.VisualBasic.Strings.Split(line, "\t");
            for (var i = 0; i <= (values.Length) - 1; i++)
            {
                var colName = values[i];
                colName = colName.Trim();
                if (!cols.Contains(colName))
                {
                    cols.Add(colName);
                }
                else
                {
                    return null;
                }
            }
            return cols;
        }


        // Read column types (csv line with types: string, int, double, decimal, boolean) and return Dictionary 
        // of column names with a string types
        static Dictionary<string, string> ReadLineToTypes(string line, List<string> columnNames)
        {
            var types = new Dictionary<string, string>();
            var values = Microsoft.VisualBasic.Strings.Split(line, "\t");
            // Loops to the longer of the types line and the header. With a two-column header, a
            // third type is stored under "Untitled2".
            for (var i = 0; i <= System.Math.Max((values.Length) - 1, (columnNames.Count) - 1); i++)
            {
                string colName = null;
                if (i < columnNames.Count)
                {
                    colName = columnNames[i];
                }
                else
                {
                    colName = "Untitled" + i;
                }
                string colType = null;
                if (i < values.Length)
                {
                    colType = values[i].Trim().ToLower();
                }
                // A blank type is stored as null. ReadLineToRow then matches no case, which leaves
                // every cell of that column null.
                if (string.IsNullOrEmpty(colType))
                {
                    colType = null;
                }
                types[colName] = colType;
            }
            return types;
        }

        static Dictionary<string, object> ReadLineToRow(string line, List<string> columnNames, Dictionary<string, string> columnTypes, List<string> requiredColumns)
        {
            var record = new Dictionary<string, object>();
            var values = Microsoft.VisualBasic.Strings.Split(line, "\t");
            int i;
            string colName;
            string colType;
            string strValue;
            object value;


            for (i = 0; i <= System.Math.Max((values.Length) - 1, (columnNames.Count) - 1); i++)
            {
                colName = null;
                if (i < columnNames.Count)
                {
                    colName = columnNames[i];
                }
                else
                {
                    colName = "Untitled" + i;
                }
                colType = null;
                // Only a column absent from the types map falls back to string; this happens for
                // cells beyond both the header and the types line.
                if (columnTypes.ContainsKey(colName))
                {
                    colType = columnTypes[colName];
                }
                else
                {
                    colType = "string";
                }
                strValue = null;
                if (i < values.Length)
                {
                    strValue = values[i].Trim();
                }
                if (string.IsNullOrEmpty(strValue))
                {
                    strValue = null;
                }

                value = null;
                // The type text must be exactly one of the lower-cased case labels; any other
                // text, such as int, gives a null value.
                switch (colType)
                {
                    case "string":
                        if (strValue != null)
                        {
                            // Example: a cell written as "abc" with its surrounding double quotes
                            // becomes abc, while a lone double quote is kept since its length is
                            // 1.
                            if (strValue.Length > 1 && strValue[0] == '"' && strValue[strValue.Length - 1] == '"')
                            {
                                strValue = strValue.Substring(1, strValue.Length - 2);
                            }
                        }
                        value = strValue;
                        break;
                    case "integer":
                    {
                        var strV = PrepareNumericValue(strValue);
                        int intV;
                        intV = 0;
                        // TryParse uses the current culture. A failed parse leaves value null
                        // instead of zero, so the initial 0 is never stored.
                        if (int.TryParse(strV, out intV))
                        {
                            value = intV;
                        }
                        break;
                    }
                    case "double":
                    {
                        var strV = PrepareNumericValue(strValue);
                        double dblV;
                        dblV = 0;
                        if (double.TryParse(strV, out dblV))
                        {
                            value = dblV;
                        }
                        break;
                    }
                    case "decimal":
                    {
                        var strV = PrepareNumericValue(strValue);
                        decimal decV;
                        decV = 0;
                        if (decimal.TryParse(strV, out decV))
                        {
                            value = decV;
                        }
                        break;
                    }
                    case "boolean":
                    {
                        bool boolV;
                        boolV = false;
                        // bool.TryParse accepts true or false in any letter case; text such as yes
                        // or 1 gives null.
                        if (bool.TryParse(strValue, out boolV))
                        {
                            value = boolV;
                        }
                        break;
                    }
                }

                bool required;
                required = false;
                if (requiredColumns != null)
                {
                    if (requiredColumns.Contains(colName))
                    {
                        required = true;
                    }
                }

                // A missing or unparsable required cell drops the entire row, not just the cell.
                if (required && value == null)
                {
                    return null;
                }

                record[colName] = value;
            }

            return record;
        }

        // Modify decimal and double values by replacing decimal and thousand separators. Fix it if it is not regional standard, but is more common in csv format.
        static string PrepareNumericValue(string strValue)
        {
            string val = strValue;
            if (val != null)
            {
                // Both '.' and ',' become the current decimal separator. With a ',' culture, "1.5"
                // becomes "1,5". With a '.' culture, "1,234.5" becomes "1.234.5", which then fails
                // to parse and leaves the cell null.
                var ns = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                if (ns != ".")
                {
                    val = val.Replace(".", ns);
                }
                if (ns != ",")
                {
                    val = val.Replace(",", ns);
                }
            }
            return val;
        }
    }
}
