/*
 * Holds small types for tabular family data. ColumnInfo carries two column flags. FamilyDataRow
 * wraps one line of string fields and a shared name-to-index map, reading a field by position or
 * by name and parsing it as a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FenveRex.Extentions.Forms.SharedParameterCreationManager
{
    public class ColumnInfo
    {
        public bool ReadOnly;
        public bool Hidden;

        public ColumnInfo() { }

        public ColumnInfo(bool readOnly, bool hidden)
        {
            this.ReadOnly = readOnly;
            this.Hidden = hidden;
        }
    }
    
    public class FamilyDataRow
    {
        private string[] dataLine;

        private Dictionary<string, int> parameterIndex;

        private bool replace;

        internal FamilyDataRow(string[] dataLine, Dictionary<string, int> parameterIndex)
        {
            this.dataLine = dataLine;
            this.parameterIndex = parameterIndex;
            // The culture check runs once, here. GetAsDouble then swaps "." for the culture's
            // separator, so under a comma culture "2.5" becomes "2,5" and parses as 2.5.
            this.replace = (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != ".");
        }

        public string this[int key]
        {
            get
            {
                return this.dataLine[key];
            }
        }

        public string this[string key]
        {
            get
            {
                return this.dataLine[this.parameterIndex[key]];
            }
        }

        public double GetAsDouble(string key)
        {
            string data = this.dataLine[this.parameterIndex[key]];
            if (replace)
                data = data.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            return double.Parse(data);
        }

        public bool GetAsBool(string key)
        {
            double data = GetAsDouble(key);
            // Only positive values count as true: "0" and "-1" give false, and text that does not
            // parse throws in GetAsDouble.
            if (data > 0)
                return true;
            return false;
        }
    }
}
