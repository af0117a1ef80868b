/*
 * Rebuilds the interference tree and grid of an element browser from the elements held in
 * bidBrowser.ElementsDictionary, then handles the grid's edit, format, delete and data-source
 * events. RegenerateTreeInterferenceWithTable turns the dictionary into a DataTable and hands it
 * to bidBrowser.InitIntersection. It remembers the selected tree node as a root-first path of
 * indexes (FindAllParentNodes) and can restore it afterwards (ReselectTreeViewNode). The rebuild
 * also fills selectedElements, which bidBrowser_TreeAfterSelect uses once to filter grid rows.
 * Edits are limited to each row's type-parameter names and its read-only flag, and accepted values
 * are written back to Revit parameters by DataGridView_CellValueChangedTypeParam.
 */
using System;
using Revit = Autodesk.Revit;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FenveRex.ExcelReader;
using System.Xml.Serialization;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;
using NordeMex.MepUtils;
using NordeMex.ElementExtentions;
using FenveRex.UnitUtilities;
using Control = System.Windows.Forms.Control;
using DataTable = System.Data.DataTable;
using Microsoft.VisualBasic;
using System.ComponentModel;
using Form = System.Windows.Forms.Form;
using Microsoft.Win32;
using System.Data;
using System.ServiceModel;
using FenveRex.NetworkLicense;
using Application = Autodesk.Revit.UI.UIApplication;
using FenveRex.Extentions.CalculateValue;
using NordeMex.DebugUtilities;



namespace FenveRex.Extentions.Common.Controls
{
  public partial class ElementBrowserModify2 : UserControl
  {
    /// <summary>
    /// Rebuilds all browser data from bidBrowser.ElementsDictionary. When the dictionary is null or
    /// empty, it clears the grid and tree, shows a message and closes the hosting form. Pass
    /// reselectTreeNode = true to select the node at the same index path as before the rebuild.
    /// </summary>
    public void RegenerateTreeInterferenceWithTable(bool reselectTreeNode = false)
    {
      if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
      {
        allParameters = new Dictionary<string, ParameterInfo>();
        hiddenColumns = new HashSet<string>();
        // Both parameter dictionaries start empty here and are passed by ref to BuildTable below,
        // which may replace them.
        commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

        ElementsToDataTable e2dt = new ElementsToDataTable(false);

        allElements = new List<ElementInfoCS>();
        selectedElements = new HashSet<ElementInfoCS>();

        // Each key element and each of its value elements goes into both allElements and
        // selectedElements. Elements with a null category or category Id are skipped. An exception
        // on one pair or one value element is swallowed, so only that entry is lost and the rest
        // of the rebuild goes on.
        foreach (KeyValuePair<Element, List<Element>> pair in bidBrowser.ElementsDictionary)
        {
          try
          {
            if (pair.Key != null && pair.Key.Category != null && pair.Key.Category.Id != null)
            {
              ElementInfoCS elInfo = new ElementInfoCS(pair.Key, true);
              selectedElements.Add(elInfo);
              allElements.Add(elInfo);
              if (pair.Value != null && pair.Value.Count > 0)
              {
                foreach (Element e in pair.Value)
                {
                  try
                  {
                    if (e != null && e.Category != null && e.Category.Id != null)
                    {
                      // Reading e.Id inside a try checks that the element can still be read; if
                      // the read throws, the element is skipped instead of being wrapped in an
                      // ElementInfoCS.
                      bool valueElementId = true;
                      try
                      {
                        var id = e.Id;
                      }
                      catch
                      {
                        valueElementId = false;
                      }
                      if (valueElementId)
                      {
                        ElementInfoCS elementInfo = new ElementInfoCS(e, true);
                        selectedElements.Add(elementInfo);
                        allElements.Add(elementInfo);
                      }
                    }
                  }
                  catch
                  {
                  }
                }
              }
            }
          }
          catch
          {
          }
        }

        //сохраняет выбранный элемент в дереве
        TreeNode selectedNode = bidBrowser.TreeView.SelectedNode;
        // Holds the selected node's position as child indexes, root level first.
        List<int> parentIndexes = new List<int>();

        if (selectedNode != null)
        {
          parentIndexes = new List<int>();
          // FindAllParentNodes records leaf-to-root, so the reverse puts the root first: a node at
          // index 2 under root node 0 gives [2, 0], reversed to [0, 2].
          FindAllParentNodes(selectedNode, ref parentIndexes);
          try
          {
            parentIndexes.Reverse(0, parentIndexes.Count);
          }
          catch
          {
          }
        }

        // Builds one row per element. The ref arguments let the builder update allParameters,
        // commonParameters and groupingParameters for later use by the control.
        DataTable dataElementTable = e2dt.BuildTable(allElements, hiddenColumns, ref allParameters,
                      ref commonParameters, _allDocuments, false, true, ref groupingParameters);
        if (dataElementTable != null && dataElementTable.Rows.Count > 0)
        {
          // Unique IDs are added and duplicate rows removed before the table is stored and handed
          // to the browser.
          AddUniqueIDandRemoveDublicatedRows(ref dataElementTable);
          // Layout is suspended while the old rows and nodes are cleared and InitIntersection
          // refills them, then resumed once. Without the clears, the new tree would be added next
          // to the stale nodes.
          bidBrowser.dataGridView.SuspendLayout();
          bidBrowser.treeView.SuspendLayout();
          _dataTable = dataElementTable;
          bidBrowser._treeRows.Clear();
          bidBrowser.TreeView.Nodes.Clear();
          bidBrowser.InitIntersection(uiApp, _dataTable,
          selectedParameters, controler, uiApp.ActiveUIDocument.Document, null, bidBrowser.ElementsDictionary, bidBrowser.elementSpaceDictionary,
          bidBrowser.InterferenceRunManagerTable, bidBrowser.treeViewController);
          bidBrowser.dataGridView.ResumeLayout();
          bidBrowser.treeView.ResumeLayout();

          try
          {
            // Reselection matches nodes by index position, not by identity. If the rebuilt tree
            // orders its nodes differently, a different node at the same path is selected.
            if (reselectTreeNode && selectedNode != null && parentIndexes != null && parentIndexes.Count > 0)
            {
              // Only the root-level node with the first path index is expanded and selected;
              // deeper levels are handled by ReselectTreeViewNode, and the loop stops after the
              // match.
              foreach (TreeNode node in bidBrowser.treeView.Nodes)
              {
                if (parentIndexes[0] == node.Index)
                {
                  node.Expand();
                  bidBrowser.treeView.SelectedNode = node;
                  if (parentIndexes.Count > 1 && node.Nodes != null && node.Nodes.Count > 0)
                  {
                    ReselectTreeViewNode(node, 1, parentIndexes);
                  }
                  break;
                }
              }
            }
          }
          catch
          {
          }
        }
      }
      else
      {
        // Branch for an empty or null dictionary: the table, grid source and tree are reset before
        // the message, and the form is closed only if one is found.
        Form parentForm = this.Parent.FindForm();
        if (parentForm != null)
        {
          _dataTable = new DataTable();
          bidBrowser.dataGridView.DataSource = null;
          bidBrowser._treeRows.Clear();
          bidBrowser.TreeView.Nodes.Clear();
          MessageBox.Show(Mui.Localization.GetString("messageNoInterference"), Mui.Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OK, MessageBoxIcon.Information);
          parentForm.Close();
        }
      }
    }

    /// <summary>
    /// Walks down one level per call. At each level, the child whose Index equals
    /// pathToReselectNode[indexInPaths] is expanded and selected, then searched one level deeper.
    /// With path [0, 2, 1], this starts at depth 1, selects child 2, then that child's child 1, so
    /// the deepest matched node ends up selected.
    /// </summary>
    private void ReselectTreeViewNode(System.Windows.Forms.TreeNode node, int indexInPaths, List<int> pathToReselectNode)
    {
      foreach (TreeNode node_ in node.Nodes)
      {
        if (indexInPaths < pathToReselectNode.Count && pathToReselectNode[indexInPaths] == node_.Index)
        {
          node_.Expand();
          bidBrowser.treeView.SelectedNode = node_;
          if (node_.Nodes != null && node_.Nodes.Count > 0)
          {
            ReselectTreeViewNode(node_, indexInPaths + 1, pathToReselectNode);
          }
        }
      }
    }

    /// <summary>
    /// Appends the node's own index, then its parent's, up to the root, so the list is in
    /// leaf-to-root order and the caller reverses it.
    /// </summary>
    private void FindAllParentNodes(TreeNode node, ref List<int> parentIndexes)
    {
      if (node != null)
      {
        parentIndexes.Add(node.Index);
        if (node.Parent != null)
        {
          FindAllParentNodes(node.Parent, ref parentIndexes);
        }
      }
    }

    // Когда в дереве выбрана одна из строк список параметров и header Form формы нужно перестаить
    public virtual void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
    {
        // Если в Дереве должна появиться/найтись строка/строки по Element в запускающей Форме
        if (selectedElements != null && selectedElements.Count > 0)
      {
        // The grid keeps the rows of selectedElements, once, after the first selection that follows
        // a rebuild. The handler then unsubscribes itself and clears selectedElements so the grid is
        // not filtered again.
        BidBrowserModify2.ShowRow<object> showRow = (row) => { return selectedElements.Any(el => CurrentBidBrowserSelectionPredicate(el, (DataRow)row, ((DataRow)row).Table)); };
        // A row stays visible when any of the collected elements matches it through
        // CurrentBidBrowserSelectionPredicate, given the DataRow and its table.
        bidBrowser.FilterRows(showRow);
        bidBrowser.TreeAfterSelect -= new EventHandler(bidBrowser_TreeAfterSelect);
        selectedElements.Clear();
      }
      // Если в Дереве не нужно менять ни строку.
      else
      {
        // With nothing to filter, the set is reset to a new empty one, so later selections skip
        // the filter.
        selectedElements = new HashSet<ElementInfoCS>();
      }
    }

    public void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
      // If a replacement handler has been set in CellBeginEdit, it alone decides whether editing may start.
      // Otherwise only columns named in the row's type-parameter set may be edited, and a
      // read-only element blocks every cell in its row.
      if (CellBeginEdit == null)
      {
        DataGridView dataGridView = (DataGridView)sender;
        // Each row carries its editable parameter names and its ElementInfoCS in two dedicated
        // cells, and both are read here by cast.
        HashSet<string> hashTypeParameterNames = (HashSet<string>)dataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName].Value;
        ElementInfoCS elementinfo = (ElementInfoCS)dataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;
        if (!hashTypeParameterNames.Contains(dataGridView.Columns[e.ColumnIndex].Name) || elementinfo.ReadOnly)
        {
          e.Cancel = true;
        }
      }
      else
      {
        CellBeginEdit.Invoke(sender, e);
      }
    }

    /// <summary>
    /// Uses the same editability rule as DataGridView_CellBeginEdit, but applies it visually: cells
    /// that may not be edited get the read-only colour and are marked read-only. A replacement
    /// CellFormatting handler takes over completely when set.
    /// </summary>
    public virtual void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
      if (CellFormatting == null)
      {

        try
        {
          DataGridView dataGridView = (DataGridView)sender;
          HashSet<string> hashTypeParameterNames = (HashSet<string>)dataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName].Value;
          ElementInfoCS elementinfo = (ElementInfoCS)dataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;

          if (!hashTypeParameterNames.Contains(dataGridView.Columns[e.ColumnIndex].Name) || elementinfo.ReadOnly)
          {
            // Columns that are already read-only are left with their own style; only cells in
            // editable columns are recoloured and locked.
            if (!dataGridView.Columns[e.ColumnIndex].ReadOnly)
            {
              e.CellStyle.BackColor = GlobalColorValues.ReadOnlyAndType;
              dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
            }
          }
        }
        catch
        {
          // Ошибки могут прихожить для строк (например добавляемой первой строки), 
          // которые еще не полностью содержат значения полей.
          // Они будут переформатированы в событии DataGridView_CellValueChanged, которое вызавается после.
        }
      }
      else
      {
        try
        {
          CellFormatting.Invoke(sender, e);
        }
        catch
        {
          // Ошибки могут прихожить для строк (например добавляемой первой строки), 
          // которые еще не полностью содержат значения полей.
          // Они будут переформатированы в событии DataGridView_CellValueChanged, которое вызавается после.
        }
      }
    }

    /// <summary>
    /// Removing a row from the bound table deletes the element it carries from the active document,
    /// so grid deletions change the model.
    /// </summary>
    private void bidBrowser_RowDeleted(object sender, DataRowChangeEventArgs e)
    {
      ElementInfoCS elementitem = (ElementInfoCS)e.Row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid];
      DocumentUtils.DeleteElement(uiApp.ActiveUIDocument.Document, elementitem.Element);
    }

    /// <summary>
    /// Every grid data error is marked cancelled here, with no message or logging.
    /// </summary>
    private void DataGridView_DataEror(object sender, DataGridViewDataErrorEventArgs e)
    {
      e.Cancel = true;
    }

    //просто прогоняет по ID и пишет параметры
    public void DataGridView_CellValueChangedTypeParam(object sender, DataGridViewCellEventArgs e)
    {

      DataGridViewRow changedRow = null;

      // An index outside the grid's rows leaves changedRow null, and the method returns without
      // writing anything.
      try
      {
        changedRow = bidBrowser.DataGridView.Rows[e.RowIndex];
      }
      catch
      {
      }

      if (changedRow == null)
      {
        return;
      }

      ElementInfoCS elementinfo = (ElementInfoCS)changedRow.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;

      // Read-only elements are never written, even if a value reached the grid.
      if (elementinfo.ReadOnly)
      {
        return;
      }

      Element element = elementinfo.Element;
      string parameterName = bidBrowser.DataGridView.Columns[e.ColumnIndex].Name;

      // The parameter is looked up on the element returned by GetObjectTypeAsElement, not on the
      // row's element itself; a null result ends the method.
      element = ElementInfoUtils.GetObjectTypeAsElement(element, null);
      if (element == null)
      {
        return;
      }

      Parameter parameter = ParameterUtils.GetParameter(element, parameterName);
      if (parameter != null)
      {
        try
        {

          // A non-null cell value is cast to the parameter's storage type; a cast that does not
          // fit throws and leads to the reload in the catch block.
          if (!(changedRow.Cells[e.ColumnIndex].Value is System.DBNull))
          {
            switch (parameter.StorageType)
            {
              case StorageType.Integer:
                // Yes/No parameters are stored as integers, so the grid's bool becomes 1 or 0.
                if (parameter.Definition.ParameterType == ParameterType.YesNo)
                {
                  parameter.Set((bool)changedRow.Cells[e.ColumnIndex].Value ? 1 : 0);
                }
                else
                {
                  parameter.Set((int)changedRow.Cells[e.ColumnIndex].Value);
                }
                break;
              case StorageType.Double:
                // The grid shows doubles in the parameter's display units, so the value is
                // converted with DisplayUnitType before Set.
                double newDoubleValue = MyUnit.CovertToAPI((double)changedRow.Cells[e.ColumnIndex].Value, parameter.DisplayUnitType);
                parameter.Set(newDoubleValue);
                break;
              case StorageType.String:
                parameter.Set((string)changedRow.Cells[e.ColumnIndex].Value);
                break;
              default:
                break;
            };
          }
          else
          {
            // Для типа null
            switch (parameter.StorageType)
            {
              // A cleared cell resets the parameter: integers to 0 but Yes/No left unchanged,
              // doubles to 0 after unit conversion, strings to an empty string. Element-id and
              // other storage types are untouched.
              case StorageType.Integer:
                if (parameter.Definition.ParameterType != ParameterType.YesNo)
                {
                  parameter.Set(0);
                }
                break;
              case StorageType.Double:
                double newDoubleValue = MyUnit.CovertToAPI(0, parameter.DisplayUnitType);
                parameter.Set(newDoubleValue);
                break;
              case StorageType.String:
                parameter.Set("");
                break;
              default:
                break;
            };
          }

        }
        catch (Exception)
        {
          // The grid is reloaded from the model so it shows the stored value.
          try
          {
            this.RefreshDataHEAVY(false, false);
          }
          catch { }
        }
      }
    }

    /// <summary>
    /// Resets cells to null and recomputes column visibility whenever the grid is rebound. A column
    /// stays visible only if it is absent from hiddenColumns and, when hiddenColumns4BimTree is
    /// set, absent from that set too. SetGridMultiLanguage then runs on the new columns.
    /// </summary>
    protected virtual void DataGridView_DataSourceChanged(object sender, EventArgs e)
    {
      cells = null;

      DataGridView dataGridView = (DataGridView)sender;

      foreach (DataGridViewColumn column in dataGridView.Columns)
      {
        column.Visible = !hiddenColumns.Contains(column.Name);
        if (column.Visible)
        {
          if (hiddenColumns4BimTree != null)
          {
            column.Visible = !hiddenColumns4BimTree.Contains(column.Name);
          }
        }
      }

      SetGridMultiLanguage();
    }

    /// <summary>
    /// A grid bound to a DataTable usually yields DataRowView items, so both a direct DataRow and a
    /// view are unwrapped; any other bound item, such as the new-row placeholder, gives null.
    /// </summary>
    public DataRow GetBoundRow(DataGridViewRow row)
    {
      if (row.DataBoundItem is DataRow)
      {
        return row.DataBoundItem as DataRow;
      }
      else if (row.DataBoundItem is System.Data.DataRowView)
      {
        System.Data.DataRowView boundRow = row.DataBoundItem as System.Data.DataRowView;
        if (boundRow != null)
          return boundRow.Row;
      }

      return null;
    }

    /// <summary>
    /// Builds a two-column table of parameter name and Parameter. A value that is not a Parameter
    /// is stored as null through the as cast. Only DefaultView is sorted by name; Rows keep the
    /// input order.
    /// </summary>
    private static DataTable PrepareDataTable(List<KeyValuePair<string, object>> allParameters)
    {
      DataTable dataTable = new DataTable();

      dataTable.Columns.Add(GlobalConstantsBid.ColumnName_Parameter_Name, typeof(string));
      dataTable.Columns.Add(GlobalConstantsBid.ColumnName_Parameter, typeof(Parameter));

      foreach (KeyValuePair<string, object> item in allParameters)
      {
        dataTable.Rows.Add(item.Key, item.Value as Parameter);
      }

      dataTable.DefaultView.Sort = GlobalConstantsBid.ColumnName_Parameter_Name;

      return dataTable;
    }

    /// <summary>
    /// Gathers values from the rows that have a visible selected cell, one list per grid column,
    /// and opens the CalculateValue dialog over them. On OK, it writes the returned values into the
    /// selected cells of one target column.
    /// </summary>
    private void miCalculateValue_Click_old(object sender, EventArgs e)
    {
      IEnumerable<DataGridViewCell> selectedCells = bidBrowser.DataGridView.SelectedCells.Cast<DataGridViewCell>();
      // Rows come from the selected cells' owning rows, with duplicates removed, so a row with
      // three selected cells is passed once.
      IEnumerable<DataGridViewRow> rows = selectedCells.Where(c => c.Visible).Select(c => c.OwningRow).Distinct();
      IEnumerable<KeyValuePair<string, object>> columns = bidBrowser.DataGridView.Columns.Cast<DataGridViewColumn>()
          .Select(c => new KeyValuePair<string, object>(c.HeaderText, c.Name));

      List<List<object>> valuesToPass = new List<List<Object>>();
      List<DataGridViewCell> selectedCellsToInsertValue = new List<DataGridViewCell>();

      int columnIndexToInsertValue = -1;

      foreach (DataGridViewColumn c in bidBrowser.DataGridView.Columns)
      {
        List<object> l = new List<object>();

        foreach (DataGridViewRow row in rows)
        {
          // The target column is the first column in grid order that has a selected cell in any of
          // the gathered rows. Only selected cells in that column receive results.
          if (columnIndexToInsertValue == -1 && row.Cells[c.Index].Selected)
          {
            columnIndexToInsertValue = c.Index;
          }

          if (columnIndexToInsertValue == c.Index && row.Cells[c.Index].Selected)
          {
            selectedCellsToInsertValue.Add(row.Cells[c.Index]);
          }

          if (!row.IsNewRow && row.Cells[c.Index].Value != null)
          {
            string strvalue = row.Cells[c.Index].Value.ToString();
            // When the culture groups digits with commas, commas are stripped from the text form:
            // "1,234.5" becomes "1234.5". Only the quoted non-numeric values use this text.
            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
            {
              strvalue = strvalue.Replace(",", "");
            }
            // Numeric cells are passed as their raw value; every other type is passed as text
            // wrapped in double quotes.
            if ((row.Cells[c.Index].ValueType == typeof(double)) ||
                  (row.Cells[c.Index].ValueType == typeof(int)))
            {
              l.Add(row.Cells[c.Index].Value);
            }
            else
            {
              l.Add("\"" + strvalue + "\"");
            }
          }
          else
          {
            // The new-row placeholder and null cells contribute 0, so every column list has one
            // entry per gathered row.
            l.Add(0);
          }

        }
        valuesToPass.Add(l);
      }

      FenveRex.Extentions.CalculateValue.CalculateValue cv = new FenveRex.Extentions.CalculateValue.CalculateValue(columns, valuesToPass, StorageType.Double);
      var result = cv.ShowDialog();

      if (result == DialogResult.OK) // Заменить результаты в таблице
      {
        List<object> calculated = cv.SelectedCalculatedValues;
        // Results are matched to the collected target cells by position, in the order the rows
        // were gathered.
        for (int i = 0; i < selectedCellsToInsertValue.Count; i++)
        {
          selectedCellsToInsertValue[i].Value = calculated[i];
        }
      }

    }

  }
}
