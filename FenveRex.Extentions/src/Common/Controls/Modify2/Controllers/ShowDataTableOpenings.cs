/*
 * Prepares the grid side of the openings browser. GetTmpTable builds an empty table whose columns
 * are the visible grouping fields followed by the chosen data columns, and ShowTmpTable binds a
 * filled table to a DataGridView. When binding, ShowTmpTable can drop rows not flagged visible,
 * highlights grouping columns, restores saved widths and then raises DataSourceChanged. Both
 * methods leave out the fields in InvisibleGroupingFields when handling grouping columns.
 */
using FenveRex.Extentions.Common.Controls.Modify3.Classes;
using FenveRex.Extentions.Common.Controls.Modify3.Controllers;
using FenveRex.Extentions.Common.Controls.Modify3.Interfaces;
using FenveRex.Extentions.Common.Openings;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.Exceptions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    
    public class ShowDataTableOpenings : OpeningsTreeViewInvisbleGroupingFields, IDislapayDataTable
    {
        /// <summary>
        /// Returns a table with columns but no rows. Grouping columns come first and are read-only,
        /// and a visible column that is also a grouping field is left out, so an invisible grouping
        /// field gets no column at all. With visibleColumns null, every source column that isn't a
        /// grouping field is added in source order.
        /// </summary>
        public DataTable  GetTmpTable(DataTable dataTable, List<string> groupFields, List<string> visibleColumns)
        {
            
            System.Data.DataTable t= new System.Data.DataTable();

            foreach (string groupField in groupFields)
            {
                if (dataTable.Columns.Contains(groupField) && !InvisibleGroupingFields.Contains(groupField))
                {
                    if (!t.Columns.Contains(groupField))
                    {
                        DataColumn groupColumn = t.Columns.Add(groupField, dataTable.Columns[groupField].DataType);
                        groupColumn.ReadOnly = true;
                    }

                }
            }

            if (visibleColumns != null)
            {

                foreach (string columnName in visibleColumns)
                {

                    if (dataTable.Columns.Contains(columnName, true) && !groupFields.Contains(columnName) && !t.Columns.Contains(columnName, true))
                        t.Columns.Add(columnName, dataTable.Columns[columnName].DataType);

                }

            }
            else
                foreach (DataColumn dc in dataTable.Columns)
                {

                    if (!groupFields.Contains(dc.ColumnName) && !t.Columns.Contains(dc.ColumnName))
                        t.Columns.Add(dc.ColumnName, dc.DataType);

                }

            return t;
        }


        /// <summary>
        /// When false, ShowTmpTable removes the rows not flagged visible before binding.
        /// </summary>
        public bool showHostRows = true;

        public void ShowTmpTable(DataTable t, bool RefreshDataNeeded, System.Windows.Forms.DataGridView dataGridView, List<string> _groupFields, 
            System.Data.DataTable _dataTable, ParameterDataManager ParameterData, EventHandler DataSourceChanged, Dictionary<string, int> _columnsWidths)
        {

            // Without a refresh request, the grid keeps its current data source and nothing else
            // runs.
            if (!RefreshDataNeeded)
            {
                RefreshDataNeeded = true;
                return;
            }

            dataGridView.DataSource = null;
            GC.Collect();

            if (!showHostRows)
            {
                if (t != null && t.Rows.Count > 0)
                {
                    // Removing from the end keeps the indexes of rows still to visit stable.
                    for (int i = t.Rows.Count - 1; i >= 0; i--)
                    {
                        try
                        {
                            // A row stays only if its visibility cell is true. Without the
                            // visibility column every row is removed, and a DBNull or non-bool
                            // cell throws on the cast, so the catch removes that row too. Example:
                            // cells true, false and DBNull leave one row.
                            if (t.Columns.Contains(GlobalConstantsBid.ZALTEZARowVisible_ParameterName))
                            {
                                bool isVisible = (bool)t.Rows[i][GlobalConstantsBid.ZALTEZARowVisible_ParameterName];

                                if (!isVisible)
                                    t.Rows.Remove(t.Rows[i]);
                            }
                            else
                            {
                                t.Rows.Remove(t.Rows[i]);
                            }
                        }
                        catch
                        {
                            t.Rows.Remove(t.Rows[i]);
                        }
                    }

                }
            }


            dataGridView.DataSource = t;


            if (ParameterData != null)
            {
                ParameterData.SetToolTips(ref dataGridView);
            }
            foreach (string groupField in _groupFields)
            {
                if (_dataTable.Columns.Contains(groupField) && !InvisibleGroupingFields.Contains(groupField))
                {
                    // Grouping columns get an opaque pale yellow background (red 255, green 255,
                    // blue 128).
                    dataGridView.Columns[groupField].DefaultCellStyle.BackColor
                        = System.Drawing.Color.FromArgb(255, 255, 255, 128);
                }
            }

            // Saved widths apply only to columns the grid has; extra keys are ignored.
            foreach (string columnName in _columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(columnName))
                {
                    dataGridView.Columns[columnName].Width = _columnsWidths[columnName];

                }
            }
            // Raised last, with the grid as sender, so handlers see the final columns and widths.
            if (DataSourceChanged != null)
                DataSourceChanged(dataGridView, new EventArgs());

        }


    }
}
