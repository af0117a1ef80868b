using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// A data file of the data reader: a tab-separated text file whose first line names the
    /// columns. goodFormat is false when the file is missing, has no header or a row does not
    /// hold as many values as the header.
    /// </summary>
    public class DataReaderData
    {
        public bool goodFormat = false;
        private string[] _header;
        private List<string[]> _rows = new List<string[]>();

        public DataReaderData(Document doc, string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return;
            string[] lines = File.ReadAllLines(file).Where(l => l.Trim().Length > 0).ToArray();
            if (lines.Length == 0)
                return;
            _header = lines[0].Split('\t').Select(h => h.Trim()).ToArray();
            foreach (string line in lines.Skip(1))
            {
                string[] values = line.Split('\t');
                if (values.Length != _header.Length)
                    return;
                _rows.Add(values);
            }
            goodFormat = true;
        }

        /// <summary>
        /// A column whose values all read as numbers becomes a double column; the rest are text.
        /// </summary>
        public DataTable ToDataTable(Document doc)
        {
            DataTable dt = new DataTable();
            if (!goodFormat)
                return dt;
            double d;
            for (int i = 0; i < _header.Length; i++)
            {
                bool numeric = _rows.Count > 0 && _rows.All(r => double.TryParse(r[i].Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d));
                dt.Columns.Add(_header[i], numeric ? typeof(double) : typeof(string));
            }
            foreach (string[] r in _rows)
            {
                DataRow row = dt.NewRow();
                for (int i = 0; i < _header.Length; i++)
                {
                    if (dt.Columns[i].DataType == typeof(double))
                        row[i] = double.Parse(r[i].Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
                    else
                        row[i] = r[i];
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// What a data file's name tells: its parts are separated by dots and the category part
        /// starts with "OST_" (as GeneralParameterCreatorForm reads it).
        /// </summary>
        public class FileNameInfoData
        {
            public BuiltInCategory Category = BuiltInCategory.INVALID;

            /// <summary>
            /// Throws when the name holds no known category.
            /// </summary>
            public static FileNameInfoData Init(string fileName)
            {
                string part = Path.GetFileName(fileName).Split('.').First(p => p.StartsWith(RoomSpaceGlobalParameters.wordOST, StringComparison.OrdinalIgnoreCase));
                object cat = UnitTypeEnumerator.GetCategoryId(part);
                if (cat == null)
                    throw new ArgumentException("No category in the file name " + fileName);
                return new FileNameInfoData { Category = (BuiltInCategory)(int)cat };
            }

            /// <summary>
            /// The first file of the folder (matching the pattern) whose name starts with the group
            /// prefix and holds the parameter name as one of its dot-separated parts; null if none.
            /// </summary>
            public static string GetFileNameByCalculationParameterName(string dir, string pattern, string prefix, string parameterName)
            {
                if (!Directory.Exists(dir))
                    return null;
                foreach (string file in Directory.GetFiles(dir, pattern))
                {
                    string name = Path.GetFileName(file);
                    if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                        && name.Split('.').Any(p => p.Equals(parameterName, StringComparison.OrdinalIgnoreCase)))
                        return file;
                }
                return null;
            }
        }
    }
}
