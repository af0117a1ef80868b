using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using FenveRex.UnitUtilities;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Serializations.RuleParameters
{
    /// <summary>
    /// A named list of rule parameters, shown in a two-column grid (caption, value) and saved as
    /// an XML file in the add-in's settings folder. Values are kept as display strings; double
    /// values with a unit type are converted back to the API's internal units when read.
    /// </summary>
    public class RuleParameterSet
    {
        /// <summary>
        /// The name of the table that holds the selected rows of a multi-value data source.
        /// </summary>
        public static string Selected_TableName = "Selected";

        public List<RuleParameter> RuleParameters = new List<RuleParameter>();
        public int CaptionWidth = 200;
        public int ValueWidth = 100;

        public RuleParameterSet()
        { }

        /// <summary>
        /// An empty Key/Value table, the form of the lists a rule parameter offers.
        /// </summary>
        public static DataTable GetKeyValuesDataTable()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Key");
            dataTable.Columns.Add("Value");
            return dataTable;
        }

        public RuleParameter GetRuleParameter(string name)
        {
            return RuleParameters == null ? null : RuleParameters.FirstOrDefault(rp => rp.Name == name);
        }

        /// <summary>
        /// Adds a double value given in internal units; it is shown in the document's display units.
        /// </summary>
        public RuleParameter AddRuleParameter(Document doc, string name, string caption, UnitType unitType, double value, string format,
            bool useRevitRounding = false, bool readOnly = false)
        {
            RuleParameter rp = new RuleParameter();
            rp.Name = name;
            rp.Caption = caption;
            rp.SetValueDouble(doc, unitType, value, useRevitRounding);
            if (format != null)
            {
                rp.Format = format;
            }
            rp.ReadOnly = readOnly;
            RuleParameters.Add(rp);
            return rp;
        }

        /// <summary>
        /// Adds a parameter whose value is chosen from one row of a table (selected by its value).
        /// </summary>
        public RuleParameter AddRuleParameter(string name, string caption, DataTable dataTable, string displayName, string valueName,
            string sortName, string objectValueName, string value)
        {
            RuleParameter rp = new RuleParameter();
            rp.Name = name;
            rp.Caption = caption;
            rp.DataSource = new DataSourceData(dataTable, displayName, valueName, sortName, objectValueName);
            rp.DataSource.SetSelectedDisplayName(value);
            rp.SetDataType(typeof(DataSourceData));
            rp.ValueString = value;
            RuleParameters.Add(rp);
            return rp;
        }

        /// <summary>
        /// Adds a parameter whose value is a list of rows of a table (display names separated by ';').
        /// </summary>
        public RuleParameter AddRuleParameter1(string name, string caption, DataTable dataTable, string displayName, string valueName,
            string sortName, string objectValueName, string values)
        {
            RuleParameter rp = new RuleParameter();
            rp.Name = name;
            rp.Caption = caption;
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(dataTable.Copy());
            rp.DataSource = new DataSourceData(dataSet, displayName, valueName, sortName, objectValueName);
            rp.DataSource.ValueStrings.AddRange(values.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            rp.DataSource.SetData(dataTable, Selected_TableName);
            rp.SetDataType(typeof(DataSet));
            rp.ValueString = rp.DataSource.ValueStrings_ToString();
            RuleParameters.Add(rp);
            return rp;
        }

        public string GetValueString(string name)
        {
            RuleParameter rp = GetRuleParameter(name);
            return rp == null ? null : rp.ValueString;
        }

        /// <summary>
        /// The value as shown (display units), or the default where it is missing or not a number.
        /// </summary>
        public double GetValueDouble(string name, double defaultValue)
        {
            RuleParameter rp = GetRuleParameter(name);
            double value;
            if (rp == null || !(double.TryParse(rp.ValueString, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(rp.ValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
            {
                return defaultValue;
            }
            return value;
        }

        /// <summary>
        /// The value in internal units: the shown value converted from the document's display units.
        /// </summary>
        public double GetValueDouble(Document doc, UnitType unitType, string name, double defaultValue)
        {
            double value = GetValueDouble(name, double.NaN);
            if (double.IsNaN(value))
            {
                return defaultValue;
            }
            return MyUnit.CovertToAPI(value, doc, unitType);
        }

        /// <summary>
        /// The value in internal units as it was set (SetValueDouble); a value without a unit type
        /// as shown.
        /// </summary>
        public double GetValueDouble1(string name, double defaultValue)
        {
            RuleParameter rp = GetRuleParameter(name);
            if (rp != null && rp.UnitType != null)
            {
                return rp.ValueDouble;
            }
            return GetValueDouble(name, defaultValue);
        }

        public int GetValueInteger(string name, int defaultValue)
        {
            RuleParameter rp = GetRuleParameter(name);
            int value;
            if (rp == null || !int.TryParse(rp.ValueString, out value))
            {
                return defaultValue;
            }
            return value;
        }

        public bool GetValueBoolean(string name)
        {
            RuleParameter rp = GetRuleParameter(name);
            bool value;
            return rp != null && bool.TryParse(rp.ValueString, out value) && value;
        }

        /// <summary>
        /// Saves the set as name.xml in the add-in's settings folder.
        /// </summary>
        public void Serialize(string name)
        {
            ApplicationData.SerializeXml(this, name + ".xml");
        }

        /// <summary>
        /// Reads a set from a file in the add-in's settings folder (the full file name); null where
        /// there is none.
        /// </summary>
        public static RuleParameterSet Deserialize(string fileName)
        {
            try
            {
                return ApplicationData.DeserializeXml(typeof(RuleParameterSet), fileName) as RuleParameterSet;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the set saved under name (Serialize), or from fullPath where given; gives
        /// defaultSet where there is none. The data sources get their tables back from dataTables
        /// (by table name) and double values their display strings in the document's units.
        /// </summary>
        public static RuleParameterSet Deserialize(string name, string fullPath, DataSet dataTables, Document document, RuleParameterSet defaultSet)
        {
            RuleParameterSet result = null;
            try
            {
                result = fullPath == null
                    ? Deserialize(name + ".xml")
                    : ApplicationData.DeserializeXmlFromPath(typeof(RuleParameterSet), fullPath) as RuleParameterSet;
            }
            catch { }
            if (result == null || result.RuleParameters == null)
            {
                return defaultSet;
            }
            foreach (RuleParameter rp in result.RuleParameters)
            {
                if (document != null)
                {
                    rp.SetDataFromSerialization(document);
                }
                else
                {
                    rp.SetDataType();
                }
                if (rp.DataSource != null && dataTables != null && rp.DataSource.DataTableName != null
                    && dataTables.Tables.Contains(rp.DataSource.DataTableName))
                {
                    rp.DataSource.SetData(dataTables.Tables[rp.DataSource.DataTableName], Selected_TableName);
                }
            }
            return result;
        }
    }
}
