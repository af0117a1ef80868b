/*
 * Wraps a DataTable as a lookup source in which DisplayName, ValueName, ObjectValueName and
 * SortName hold column names. The get methods filter the table on the display column through
 * DataSetUtilities.GetDataView and read the value or object column from the matching row. In
 * DataSet mode, SetData builds a data set of two copies of a table, passing each row whose display
 * text is listed in ValueStrings to the selected table. Lookup failures are logged and give null.
 */
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace FenveRex.Extentions.Common
{
    public class DataSourceData
    {
        /// <summary>
        /// The table and data set are not written to XML, so after deserialization lookups have no
        /// table until SetData supplies one.
        /// </summary>
        [XmlIgnore]
        public DataTable DataTable;
        [XmlIgnore]
        public DataSet DataSet;
        public string DataTableName;

        public string DisplayName;
        public string ValueName;
        public string SortName;
        public string ObjectValueName;
        public string SelectedDisplayName;

        public List<string> ValueStrings;

        public DataSourceDataType DataSourceType;

        public DataSourceData()
        {
        }

        /// <summary>
        /// This constructor leaves ValueStrings null and DataSourceType at its default, and it
        /// stores SortName without applying it to any view.
        /// </summary>
        public DataSourceData(DataTable DataTable, string DisplayName, string ValueName, string SortName, string ObjectValueName)
        {
            this.DataTable = DataTable;
            DataTableName = DataTable.TableName;
            this.DisplayName = DisplayName;
            this.ValueName = ValueName;
            this.SortName = SortName;
            this.ObjectValueName = ObjectValueName;
        }

        public DataSourceData(DataSet DataSet, string DisplayName, string ValueName, string SortName,
            string ObjectValueName)
        {
            this.DataSet = DataSet;
            // The first table is copied, so lookups run on the copy and the sort set below
            // applies only to the data set's own table.
            DataTable = DataSet.Tables[0].Copy();
            DataTableName = DataTable.TableName;
            this.DisplayName = DisplayName;
            this.ValueName = ValueName;
            this.SortName = SortName;
            // Indexing by name finds the data set's first table again, because the copy keeps the
            // same TableName.
            DataSet.Tables[DataTableName].DefaultView.Sort = this.SortName;
            this.ObjectValueName = ObjectValueName;
            ValueStrings = new List<string>();
            DataSourceType = DataSourceDataType.DataSet;
        }

        /// <summary>
        /// Needs exactly one row whose display column equals SelectedDisplayName; with two rows
        /// shown as "A" the result is null, unlike the object lookups, which take the first of
        /// several matches.
        /// </summary>
        public string GetValueByDisplayName()
        {
            try
            {
                DataView DataView = DataSetUtilities.GetDataView(DataTable, DisplayName, SelectedDisplayName);
                if (DataView != null && DataView.Count == 1)
                {
                    return DataView[0][ValueName].ToString();
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetValueByDisplayName()  ", ex,this);
            }
            return null;
        }

        /// <summary>
        /// Filters on the given display text instead of SelectedDisplayName and returns the raw
        /// object from the ObjectValueName column of the first match.
        /// </summary>
        public object GetObjectValueByName(string fieldValue)
        {
            try
            {
                DataView DataView = DataSetUtilities.GetDataView(DataTable, DisplayName, fieldValue);
                if (DataView != null && DataView.Count > 0)
                {
                    return DataView[0][ObjectValueName];
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetValueByDisplayName()  ", ex, this);
            }
            return null;
        }

        public object GetObjectValueBySelectedDisplayName()
        {
            try
            {
                DataView DataView = DataSetUtilities.GetDataView(DataTable, DisplayName, SelectedDisplayName);
                if (DataView != null && DataView.Count > 0)
                {
                    return DataView[0][ObjectValueName];
                }
            }
            catch (Exception ex)
            { DebugUtils.WriteLine(" GetValueByDisplayName()  ", ex, this);
            }
            return null;
        }

        /// <summary>
        /// Each entry is followed by a semicolon, so ["a", "b"] gives "a;b;"; a null or empty list
        /// gives an empty string.
        /// </summary>
        public string ValueStrings_ToString()
        {
            var str = "";
            try
            {
                str = "";
                if (ValueStrings == null || ValueStrings.Count == 0) return str;

                foreach (string s in ValueStrings)
                {
                    str = str + s + ";";
                }
                return str;

            }
            catch (Exception ex)
            { DebugUtils.WriteLine(" aaaa  ", ex); }
            return "";
        }

        /// <summary>
        /// Premik rows samo če ValueStrings vsebuje
        /// </summary>
        /// <param name="dataTable"></param>
        public void SetData(DataTable dataTable,string Selected_TableName)
        {
            // Only DataSet mode rebuilds the data set; in any other mode just the DataTable
            // reference is replaced.
            if (DataSourceType == DataSourceDataType.DataSet)
            {
                //create dataSet of items maneger
                var dataSet = new DataSet("Data");

                //create dataset for avaiable items
                var availableTable = dataTable.Copy();

                //create dataset for selceted items only
                var selectedTable = availableTable.Clone();
                selectedTable.TableName = Selected_TableName;

                // ValueStrings must be non-null here; each entry is matched against the
                // DisplayName column, and entries with no matching row are skipped.
                foreach (var s in ValueStrings)
                {
                    //move rows of selected items
                    var selectedRow = DataSetUtilities.GetDataRow(availableTable, DisplayName, s);

                    if (selectedRow != null)
                    {
                        DataSetUtilities.MoveDataRow(ref selectedRow, ref selectedTable);
                    }
                }

                dataSet.Tables.Add(availableTable);
                dataSet.Tables.Add(selectedTable);
                // Committing marks every row in both tables as unchanged, so row states seen later
                // reflect only edits made after this call.
                dataSet.AcceptChanges();
                DataSet = dataSet;

                try
                {
                    if (!string.IsNullOrEmpty(SortName))
                    {
                        // The sort is set on the available copy; an unknown column name throws,
                        // and that error is ignored so the data set is still kept.
                        availableTable.DefaultView.Sort = SortName;
                    }
                }
                catch { }
            }


            // Lookups use the table that was passed in, not the copies, so they are unaffected by
            // how rows were split into the selected table.
            DataTable = dataTable;
        }

        /// <summary>
        /// Reverse lookup: finds the row by its ValueName column and stores that row's display
        /// text; without exactly one match, SelectedDisplayName keeps its earlier value.
        /// </summary>
        public void SetSelectedDisplayName(string value)
        {
            try
            {
                var dataView = DataSetUtilities.GetDataView(DataTable, ValueName, value);
                if (dataView != null && dataView.Count == 1)
                {
                    SelectedDisplayName = dataView[0][DisplayName].ToString();
                }
            }
            catch (Exception ex)
            { DebugUtils.WriteLine(" GetValueByDisplayName()  ", ex, this); }
        }
        /// <summary>
        /// Falls back to the first row in SortName order when the selected display name matches no
        /// single row; with rows B and A sorted by name, A's value is returned. An empty table
        /// gives null.
        /// </summary>
        public object GetValue4Cell()
        {
            try
            {
                var value = GetValueByDisplayName();
                if (value == null && DataTable != null)
                {
                    try
                    {
                        // An empty filter string applies no row filter, and CurrentRows leaves out
                        // deleted rows.
                        var dataView = new DataView(DataTable, "", SortName, DataViewRowState.CurrentRows);
                        if (dataView.Count > 0)
                        {
                            return dataView[0][ValueName];
                        }
                    }
                    catch { }
                }

                return value;

            }
            catch (Exception ex)
            { DebugUtils.WriteLine(" aaaa  ", ex); }
            return null;
        }
    }
}
