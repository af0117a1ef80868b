/*
 * Copies a value into the elements behind the browser's rows. The grid gives the destination
 * parameter, or the user picks it. The user then picks one of the host element's parameters shown
 * as grid columns as the source, and each eligible row's element gets the source's value written
 * into the destination. Only rows whose IsAlsoInHost cell holds true take part, and a single
 * selected element widens the work to every element and row of its category. The model changes
 * happen inside one transaction opened at the start and committed in the finally block.
 * menuItemCopyValue_ClickCutOpening runs the task through TaskExecutor.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Electrical;
using FenveRex.Extentions;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Tallenex.Mui;
using NordeMex.GlobalConstants;


namespace FenveRex.Extentions.Common.Controls

{
    public partial class ElementBrowserModify2 : UserControl
    {
        public void menuItemCopyValue_ClickTask(object sender, EventArgs e)
        {
  



            // A transaction of its own is opened unless the form is modal and the document already
            // has one open; in that case the writes go into the caller's transaction.
            bool withTransaction = !this.FindForm().Modal || !uiApp.ActiveUIDocument.Document.IsModifiable;

            Transaction oTr = null;

            try
            {
                if (withTransaction)
                {
                    // A failure to start is ignored, which can leave oTr unstarted; every later
                    // Commit and RollBack call sits in its own try block.
                    try
                    {
                        oTr = new Transaction(uiApp.ActiveUIDocument.Document);
                        // do it to commit it in finally later later
                        oTr.Start(Localization.GetString("menuItemCopyValue"));
                    }
                    catch { }
                }

                bool pasteAsValue = true;

                if (pasteAsValue)
                {
                    string parameterName = null;
                    List<Element> elements = null; ;
                    DataGridView dataGrid = bidBrowser.DataGridView;

                    // CopyHostElementMarkGetDataFromDataGridREFACTORED fills isHost, category,
                    // parameterName, elements and dataGrid. When it returns false nothing is
                    // written, and the finally block commits the transaction with no changes.
                    bool isHost = false;
                    Category category = null;




                    // do commmand invocation
                    if (
                        Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED
                        (out isHost, ref category, ref parameterName, ref elements, ref dataGrid, uiApp.ActiveUIDocument.Document, true)
                        )
                    {

                        // ELEMENT is host
                        if (isHost)
                        {
                            // When the selected column is the host's, the user must choose the
                            // destination: a visible, writable text parameter of the category.
                            parameterName = SortMark.InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters
                            (uiApp.ActiveUIDocument.Document,
                            category, "",
                            ParameterType.Text,
                            Localization.GetString("globalCaptionSelectWhereToCopy"));
                        }

                        // If no destination name was found or chosen, the transaction is rolled
                        // back and the method returns; the finally block still runs.
                        if (string.IsNullOrWhiteSpace(parameterName))
                        {
                            try { oTr.RollBack(); } catch { }
                            return;
                        }


                        // The is Boolean test keeps null, DBNull and other values out before the
                        // cast, so a row takes part only when its IsAlsoInHost cell holds true.
                        IEnumerable<DataGridViewRow> selectedDataRowsEn = GetSelectedRows().Where(row => row.Cells["IsAlsoInHost"].Value != null && row.Cells["IsAlsoInHost"].Value is Boolean
                        && (Boolean)row.Cells["IsAlsoInHost"].Value == true);

                        List<DataGridViewRow> selectedDataRows = selectedDataRowsEn.ToList();

                        //from Copy mark button on agr browser
                        DataGridViewRow selectedDataRow = selectedDataRows.FirstOrDefault();

                        // One selected element stands for its whole category: the elements and the
                        // rows are widened to the whole category, while selectedDataRow stays the
                        // first selected row found above.
                        if (elements.Count == 1)
                        {
                            elements = GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                            // rabotaem s ALL elements
                            selectedDataRows = GetAllRows().Where(row => row.Cells["IsAlsoInHost"].Value != null && row.Cells["IsAlsoInHost"].Value is Boolean
                            && (Boolean)row.Cells["IsAlsoInHost"].Value == true).ToList();
                        }


                        // The host element of that first qualifying selected row is where the
                        // source candidates are looked up and where the destination's definition
                        // name is read.
                        Element selectedRowHostElement =
                        (GetBoundRow(selectedDataRow)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS).Element;

                        ///// inhost copy

                        Parameter selectedParameter = ParameterUtils.GetParameter(selectedRowHostElement, parameterName);

                        // Every element's destination below is looked up by this definition name.
                        string selectedParameterName = selectedParameter != null ? selectedParameter.Definition.Name : null;

                        // Source candidates are the grid columns whose header names a parameter of
                        // that host element, with the edit-unit column left out. For example,
                        // headers Mark, Width and the edit-unit caption give Mark and Width if the
                        // element has both.
                        IEnumerable<Tuple<String, Parameter>> Parameters = bidBrowser.dataGridView.Columns.Cast<DataGridViewColumn>().Where(col => col.HeaderCell.Value.ToString()
                        != Localization.GetString("globalCaptionEditUnit"))
                        .Select(coli => new Tuple<String, Parameter>(coli.HeaderCell.Value.ToString(), ParameterUtils.GetParameter(selectedRowHostElement, coli.HeaderCell.Value.ToString())))
                        .Where(bid => bid.Item2 != null);

                        List<KeyValuePair<String, Object>> ParametersList = Parameters.Select(i => new KeyValuePair<string, object>(i.Item1, i.Item2)).ToList();


                        // PrepareDataTable turns the name and parameter pairs into the table the
                        // user picks from.
                        DataTable dtable = PrepareDataTable(ParametersList);

                        string strName = Localization.GetString("globalCaptionParameter");

                        string formCaption = Localization.GetString("globalCaptionSelectToWhatToCopy");

                        FenveRex.Extentions.Common.Forms.FormShowData formParList = new FenveRex.Extentions.Common.Forms.FormShowData(dtable.DefaultView, formCaption, DataGridViewSelectionMode.FullRowSelect,
                            new bool[] { true, false }, new int[] { 300 }, new string[] { Localization.GetString("globalCaptionParameterName") + " [" + ParameterType.Text.ToString() + "]", strName }, 0d);


                        formParList.ShowDataCellDoubleClick +=
                        new
                        DataGridViewCellEventHandler(
                            Common.Controls.SortMark.InstaceTextParametersGetter.FormShowData_CellDoubleClick
                            );


                        // Only one source row can be chosen, so on OK the loop over SelectedRows
                        // below runs once.
                        formParList.dataGrid.MultiSelect = false;

                        if (formParList.ShowDialog() == DialogResult.OK)
                        {



                            // The destination is registered and selected as a browser column,
                            // using the first qualifying row's element, before any value is
                            // written, so the refresh at the end can show it.
                            if (selectedDataRows.Count != 0)
                            {
                                string parameterNameToAdd = parameterName;
                                AddToAllParametersIfNeeded(parameterNameToAdd, new List<Element>() { (GetBoundRow(selectedDataRows[0])[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS).Element });
                                AddToSelectedParameters(parameterName);
                            }

                            DataGridViewSelectedRowCollection ds = formParList.dataGrid.SelectedRows;

                            // choose a parameter - destination to where we would like to apply value
                            foreach (DataGridViewRow row in ds)
                            {
                                // take name of destination parameter
                                string newParameterName = row.Cells[GlobalConstantsBid.ColumnName_Parameter_Name].Value.ToString();

                                // take destination parameter itself
                                Parameter parameterObject = row.Cells[GlobalConstantsBid.ColumnName_Parameter].Value as Parameter;

                                // Every qualifying row is written. A failure on one row's element
                                // is caught, so the remaining rows still get their values.
                                foreach (DataGridViewRow selectedRow in selectedDataRows)
                                {


                                    Element element = (GetBoundRow(selectedRow)[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS).Element;
                                    try
                                    {

                                        // Elements from linked documents are skipped, so only
                                        // elements of the active document are written.
                                        if (
                                        element != null
                                        &&
                                        !DocumentUtils.IsElementLinked(element, uiApp.ActiveUIDocument.Document)
                                        )
                                        {

                                            selectedParameter =
                                            ParameterUtils.GetParameter(element, selectedParameterName);

                                            // A text destination takes the source column's grid
                                            // cell as the grid holds it, with DBNull written as an
                                            // empty string. Any other destination takes the source
                                            // parameter's typed value from the same element.
                                            switch (selectedParameter.StorageType)
                                            {
                                                case StorageType.String:
                                                    selectedParameter.Set(selectedRow.Cells[newParameterName].Value is System.DBNull ? string.Empty : Convert.ToString(selectedRow.Cells[newParameterName].Value));
                                                    break;
                                                default:

                                                    Parameter SourceParameter =
                                                    ParameterUtils.GetParameter(element, parameterObject.Definition.Name);

                                                    // The value is read using the source's own storage
                                                    // type; a storage type not listed here writes
                                                    // nothing.
                                                    switch (SourceParameter.StorageType)
                                                    {
                                                        case StorageType.Integer:
                                                            selectedParameter.Set(SourceParameter.AsInteger());
                                                            break;
                                                        case StorageType.Double:
                                                            selectedParameter.Set(SourceParameter.AsDouble());
                                                            break;
                                                        case StorageType.String:
                                                            selectedParameter.Set(SourceParameter.AsString());
                                                            break;
                                                        case StorageType.ElementId:
                                                            selectedParameter.Set(SourceParameter.AsElementId());
                                                            break;
                                                    }
                                                    break;
                                            }

                                            try
                                            {
                                                // The destination column's grid cell gets the source
                                                // cell's value so the row shows the change at once;
                                                // if that column is not in the grid, the error is
                                                // ignored.
                                                selectedRow.Cells[selectedParameter.Definition.Name].Value =
                                                 selectedRow.Cells[newParameterName].Value;
                                            }
                                            catch { }

                                        }
                                    }
                                    catch { }
                                }

                            }


                            // The destination column is refreshed once after all rows are written,
                            // while the transaction is still open.
                            RefreshDataLIGHT(parameterName, null, true, true, false);
                        }
                    }
                }
            }
            catch { }
            finally
            {
                //this is commit of oTr transaction from start of this function; oTr should not be empty
                if (withTransaction)
                {
                    try
                    {
                        // Runs on every path once withTransaction is set, including the early
                        // return after a rollback; any failure of Commit is ignored.
                        oTr.Commit();
                    }
                    catch { }
                }
            }
        }



        public void menuItemCopyValue_ClickCutOpening(object sender, EventArgs e)
        {

            // The click only passes the task, with the same sender and arguments, to
            // TaskExecutor.ExecuteTaskModalOrModless.
            Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless
            (() => menuItemCopyValue_ClickTask(sender, e));
        }
    }
}
