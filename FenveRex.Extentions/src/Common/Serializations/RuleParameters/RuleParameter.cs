/*
 * Describes one editable rule setting that is stored through XML serialization and edited in a
 * DataGridView. Data the serializer cannot hold, such as the System.Type, is kept as a string and
 * restored by SetDataType() or SetDataFromSerialization. A Revit unit value is kept both as the
 * internal API double and as a display string. The SetDataSource methods replace a grid cell with
 * a combo box or a read-only text cell built from KeyValues or DataSource, and GetValueObject maps
 * a chosen value back to its stored object.
 */
using NordeMex.Utilities;
using NordeMex.ElementExtentions.StorageClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using FenveRex.UnitUtilities;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;

namespace FenveRex.Extentions.Common.Serializations.RuleParameters
{
    public class RuleParameter
    {



        public string Name;
        public string Caption;
        public string Group;

        public string ValueString;
        public bool ManualyAdded;

        public string ObjectDisplayName;
        [System.Xml.Serialization.XmlIgnore]
        public string ToolTipDescription;
        /// <summary>
        /// System.Type is not serialized; DataTypeString carries its name, and SetDataType()
        /// restores it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Type DataType;
        public string DataTypeString;

        public List<KeyValue> KeyValues;

        public DataSourceData DataSource;

        public bool ReadOnly;
        public bool Separtator;


        public double ValueDouble;
        public Autodesk.Revit.DB.UnitType? UnitType;


        public bool Hidden;
        public string Format = "{ 0, 0 }";

        public RuleParameter()
        { }



        /// <summary>
        /// The list is created on first use, so KeyValues stays null until a pair is added.
        /// </summary>
        public void AddKeyValue(string Key, string Value)
        {
            if (KeyValues == null)
            {
                KeyValues = new List<KeyValue>();
            }
            KeyValues.Add(new KeyValue(Key, Value));

        }

        public void SetDataType(Type type)
        {
            DataType = type;
            DataTypeString = type.ToString();
        }
        public void SetDataType()
        {
            // Type.GetType resolves a name without an assembly only from the calling assembly or
            // mscorlib, so other types come back as null.
            DataType = Type.GetType(DataTypeString);
        }
        /// <summary>
        /// Builds a Key/Value table from KeyValues and swaps the caller's cell for a combo box
        /// bound to it, storing Key and displaying Value. The ref parameter hands the new cell
        /// back, and KeyValues must not be null here.
        /// </summary>
        public void SetDataSource(ref  DataGridViewCell cell)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Key");
            dataTable.Columns.Add("Value");

            foreach (var item in KeyValues)
            {
                dataTable.Rows.Add(item.Key, item.Value);

            }

            DataGridViewComboBoxCell cellComboBox = new DataGridViewComboBoxCell();

            cellComboBox.DataSource = dataTable;
            cellComboBox.ValueMember = "Key";
            cellComboBox.DisplayMember = "Value";
            cell = cellComboBox;


        }

        public void SetDataSource1(ref  DataGridViewCell cell)
        {
            DataGridViewComboBoxCell cellComboBox = new DataGridViewComboBoxCell();

            // The sort is set on the table's shared DefaultView, so every binding to that view
            // sees the new order.
            if (DataSource.SortName != null)
            {
                DataSource.DataTable.DefaultView.Sort = DataSource.SortName;
            }

            cellComboBox.DataSource = DataSource.DataTable.DefaultView;
            cellComboBox.ValueMember = DataSource.ValueName;
            cellComboBox.DisplayMember = DataSource.DisplayName;
            cell = cellComboBox;
        }

        public void SetDataSource2(ref  DataGridViewCell cell)
        {
            // Keeps the caller's cell and shows the data source's value strings as read-only text.
            cell.Value = DataSource.ValueStrings_ToString();

            cell.ReadOnly = true;
        }




        public void SetValueDouble(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.UnitType unitType, double valueDouble, bool useRevitRounding = false)
        {
            SetDataType(typeof(double));

            double displayValue = 0;

            // With rounding, the display units come from the document's format options for this
            // unit type. On any conversion error, the raw internal value is shown instead.
            if (useRevitRounding)
            {
                try
                {
                    displayValue = FenveRex.UnitUtilities.MyUnit.ConvertFromApiWithRounding(valueDouble, document.GetUnits().GetFormatOptions(unitType).DisplayUnits, unitType, document);
                }
                catch { displayValue = valueDouble; }
            }
            else
            {
                try
                {
                    displayValue = MyUnit.CovertFromAPI(document, unitType, valueDouble);
                }
                catch
                {
                    displayValue = valueDouble;
                }
            }


            // ValueString holds the display value, ValueDouble the internal API value and UnitType
            // the unit. SetDataFromSerialization needs all three to rebuild the text.
            ValueString = Convert.ToString(displayValue);
            ValueDouble = valueDouble;
            UnitType = unitType;
        }
        public object GetValueObject(string fieldValue)
        {

            try
            {
                if (DataSource != null && DataSource.DataTable != null)
                {
                    System.Data.DataView dataView = DataSetUtilities.GetDataView(DataSource.DataTable, DataSource.ValueName, fieldValue);

                    // Only a single matching row yields its ObjectValueName cell. Zero or several
                    // rows, a missing source or an error return null.
                    if (dataView.Count == 1)
                    {
                        return dataView[0][DataSource.ObjectValueName];

                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetValueObject()  ", ex, this);
            }

            return null;
        }

        public void SetDataFromSerialization(Document document)
        {

            DataType = Type.GetType(DataTypeString);

            // Only unit-bearing values are rebuilt: the stored internal value is converted to
            // display units and rounded to three decimals, so a display value of 2.71828 becomes
            // "2.718". If conversion fails, the internal value is rounded instead.
            if (UnitType != null)
            {
                Autodesk.Revit.DB.UnitType unitType1 = UnitType.Value;

                double displayValue = ValueDouble;
                try
                {
                    displayValue = MyUnit.CovertFromAPI(document, unitType1, ValueDouble);
                }
                catch { }

                ValueString = Math.Round(displayValue, 3).ToString();
            }

        }

        public void UpdateDataSource(string caption)
        {

            // The value is read from the data source before the caption and data type are changed.
            string valueString = DataSource.GetValueByDisplayName();

            Caption = caption;

            SetDataType(typeof(DataSourceData));


            ValueString = valueString;

        }






    }
}
