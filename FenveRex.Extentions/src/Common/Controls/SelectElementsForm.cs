/*
 * Runs a two-list dialog where the user moves parameter entries between an available grid and a
 * selected grid, reorders the selected ones, and confirms with OK. The three-argument constructor
 * stores the dictionaries and the initial selection. It then calls InitDataSources, which builds
 * two DataTables with identical columns, binds them, and fills the available table with every
 * candidate not already selected by name. Add and Remove copy rows between the tables column by
 * column and delete the source row, while the filter hides available rows by a name substring. On
 * OK the selected grid is read back in display order into SelectedParameters. Window position and
 * size live in static fields, so they carry over from one instance of the form to the next within
 * the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using NordeMex.ElementExtentions;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.Controls
{
  /// <summary>
  ///  Form for choosing element parameters 
  /// </summary>
  public class SelectElementsForm : Form
  {
    /// <summary>
    /// Holds the initial selection passed to the constructor. After OK or a click on the common
    /// checkbox, it holds a fresh list rebuilt from the selected grid's rows.
    /// </summary>
    private List<ParameterInfo> selectedParameters;
    /// <summary>
    /// Read this after the dialog closes with OK to get the parameters in the order shown in the
    /// selected grid. It stays null when the form was built with the parameterless constructor and
    /// OK was never pressed.
    /// </summary>
    public List<ParameterInfo> SelectedParameters
    {
      get
      {
        return selectedParameters;
      }
    }

    /// <summary>
    /// Backing table for the available grid. Rows are deleted from it and added back as parameters
    /// move, and DisplayAvailableList clears and refills it.
    /// </summary>
    protected System.Data.DataTable available;
    /// <summary>
    /// Backing table for the selected grid; its row order is the order later returned through
    /// SelectedParameters.
    /// </summary>
    protected System.Data.DataTable selected;

    /// <summary>
    /// Every candidate parameter keyed by name. Rows in the selected grid whose name is not a key
    /// here are flagged gray.
    /// </summary>
    private Dictionary<string, ParameterInfo> allParameters;
    /// <summary>
    /// Subset shown instead of allParameters while the common checkbox is checked. Remove also
    /// checks its keys to decide whether a removed row goes back to the available list.
    /// </summary>
    protected Dictionary<string, ParameterInfo> commonParameters;

    /// <summary>
    /// Stores X position of this form
    /// </summary>
    static private int locationX;

    /// <summary>
    /// Stores Y position of this form
    /// </summary>
    static private int locationY;

    /// <summary>
    /// Stores height of this form
    /// </summary>
    static private int height;

    /// <summary>
    /// Stores width of this form
    /// </summary>
    static private int width;

    /// <summary>
    /// Get or set true if filter is active
    /// </summary>
    private bool _filtered = false;

    private System.ComponentModel.IContainer components;
    private TableLayoutPanel tableLayoutPanel4;
    private Button buttonCancel;
    private TableLayoutPanel tableLayoutPanel1;
    private Button buttonAdd;
    private Button buttonRemove;
    private TableLayoutPanel tableLayoutPanel2;
    private Button buttonMoveUp;
    private Button buttonMoveDown;
    private Label labelAvailableParameters;
    private Label labelSelectedParameters;
    /// <summary>
    /// Public so callers can reach the grid directly; its columns exist only after InitDataSources
    /// binds the table.
    /// </summary>
    public DataGridView dgAvailable;
    public DataGridView dgSelected;
    protected Button buttonOK;
    private TableLayoutPanel tableLayoutPanel3;
    private GroupBox groupBoxFilterBy;
    private TableLayoutPanel tableLayoutPanelFilter;
    private Button buttonFilter;
    private TextBox textBoxFilter;
    private TableLayoutPanel tableLayoutPanel5;

    /// <summary>
    /// Common parameters checkbox
    /// </summary>
    protected CheckBox checkBoxCommonParameters;
    /// <summary>
    /// Common parameters checkbox
    /// </summary>
    public CheckBox CheckBoxCommonParameters
    {
      get
      {
        return checkBoxCommonParameters;
      }
      set
      {
        checkBoxCommonParameters = value;
      }
    }

    /// <summary>
    /// Store filter string
    /// </summary>
    private string _filterString = string.Empty;

    /// <summary>
    ///  Construct a form 
    /// </summary>
    public SelectElementsForm()
      : base()
    {
      // Controls must exist before localization walks them and before any table is bound to a
      // grid.
      InitializeComponent();

      if (!DesignMode)
      {
        Tallenex.Mui.Localization.SetControlsText(this);
        // Localized texts are applied only outside design mode. A failed lookup of either button
        // string is swallowed, leaving the designer texts in place.
        try
        {
          buttonAdd.Text = Tallenex.Mui.Localization.GetString(@"SMMarkConfigurator_ButtonAdd");
          buttonRemove.Text = Tallenex.Mui.Localization.GetString(@"SMMarkConfigurator_ButtonRemove");
        }
        catch { }
      }
    }
    /// <summary>
    /// Construct a form with all parameters and maybe common parameters
    /// </summary>
    /// <param name="allParameters">Element's all parameters</param>
    /// <param name="commonParameters">Elements's common parameters
    /// </param>
    /// <param name="selectedParameters">Selected parameters</param>
    public SelectElementsForm(Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, List<ParameterInfo> selectedParameters) : this()
    {
      // for case if allParameters dosn't ordered
      try
      {
        // Rebuilds the dictionary with entries inserted in key order, so the candidates are added
        // to the available list in name order. If allParameters is null, OrderBy throws and the
        // catch keeps the null reference.
        this.allParameters = allParameters.OrderBy(kv => kv.Key).ToDictionary(k => k.Key, k => k.Value);
      }
      catch
      {
        this.allParameters = allParameters;
      }
      this.commonParameters = commonParameters;
      this.selectedParameters = selectedParameters;
      // Must run after the three fields are assigned, since it reads all of them together with the
      // common checkbox state.
      InitDataSources(); 
    }

    /// <summary>
    /// Initialize selected and available parameter lists
    /// </summary>
    private void InitDataSources()
    {
      // Both tables get the same six columns in the same order. InitRowData matches them by name,
      // and the width copy in SetResizebleColumnsByMaxCellWidth matches them by index.
      available = new System.Data.DataTable();
      selected = new System.Data.DataTable();

      available.Columns.Add(@"ParameterInfo", typeof(ParameterInfo));
      available.Columns.Add(@"Description", typeof(string));
      available.Columns.Add(@"Name", typeof(string));
      available.Columns.Add(@"Group", typeof(string));
      available.Columns.Add(@"Type", typeof(string));
      available.Columns.Add(@"Gray", typeof(bool));

      selected.Columns.Add(@"ParameterInfo", typeof(ParameterInfo));
      selected.Columns.Add(@"Description", typeof(string));
      selected.Columns.Add(@"Name", typeof(string));
      selected.Columns.Add(@"Group", typeof(string));
      selected.Columns.Add(@"Type", typeof(string));
      selected.Columns.Add(@"Gray", typeof(bool));

      // A null selection leaves the selected table empty.
      if (selectedParameters != null)
      {
        foreach (ParameterInfo parameter in selectedParameters)
        {
          DataRow row = selected.NewRow();
          row[@"ParameterInfo"] = parameter;
          // Description shows the localized text for mlCode when one is set, and otherwise the raw
          // Name.
          if (string.IsNullOrEmpty(parameter.mlCode))
          {
            row[@"Description"] = parameter.Name;
          }
          else
          {
            row[@"Description"] = Tallenex.Mui.Localization.GetString(parameter.mlCode);
          }
          row[@"Name"] = parameter.Name;
          row[@"Group"] = parameter.Group;

          // Type holds a localized caption rather than the flag itself, so it serves only for
          // display.
          if (parameter.Instance) row[@"Type"] = Tallenex.Mui.Localization.GetString(@"globalCaptionParameterTypeInstace");
          else row[@"Type"] = Tallenex.Mui.Localization.GetString(@"globalCaptionParameterTypeType");
          // Gray starts false in the table; the loop below sets the real value on the grid cells
          // after binding.
          row[@"Gray"] = false;
          selected.Rows.Add(row);
        }
      }

      dgSelected.DataSource = selected;
      // A row whose Name is not a key of allParameters gets Gray set to true, so the formatting
      // handler paints it light gray. For example, an initial selection naming a parameter missing
      // from allParameters stays in the list but stands out.
      foreach (DataGridViewRow r in dgSelected.Rows)
      {
        string str = (string)r.Cells["Name"].Value;
        if (allParameters.Keys.Contains(str))
        {
          r.Cells["Gray"].Value = false;
        }
        else
        {
          r.Cells["Gray"].Value = true;
        }
      }

      // Fills the available table from allParameters or commonParameters, leaving out any
      // parameter whose Name matches an entry of selectedParameters.
      DisplayAvailableList();

      // Programmatic sort mode stops header clicks from sorting the selected grid, whose row order
      // is the order of the result.
      dgSelected.Columns[@"Name"].SortMode = DataGridViewColumnSortMode.Programmatic;
      dgSelected.Columns[@"Group"].SortMode = DataGridViewColumnSortMode.Programmatic;
      dgSelected.Columns[@"Type"].SortMode = DataGridViewColumnSortMode.Programmatic;
      dgSelected.Columns[@"Gray"].Visible = false;
      dgSelected.Columns[@"Description"].SortMode = DataGridViewColumnSortMode.Programmatic;

      // Name and the ParameterInfo object stay in the tables for lookups and copying, but are
      // hidden in both grids.
      dgSelected.Columns[@"Name"].Visible = false;
      dgSelected.Columns[@"ParameterInfo"].Visible = false;

      dgAvailable.Columns[@"Name"].Visible = false;
      dgAvailable.Columns[@"ParameterInfo"].Visible = false;

      // Headers can be renamed only here, after binding has generated the columns.
      SetMultilanguage();
    }

    /// <summary>
    /// Set multilanguage in datagrids
    /// </summary>
    private void SetMultilanguage()
    {
      SetColumnMultilanguage(@"Description", @"globalCaptionName");
      SetColumnMultilanguage(@"Group", @"globalCaptionGroup");
      SetColumnMultilanguage(@"Type", @"globalCaptionType");
    }

    /// <summary>
    /// Set multilanguage in datagrid
    /// </summary>
    /// <param name="columnName"></param>
    /// <param name="mlCode"></param>
    private void SetColumnMultilanguage(string columnName, string mlCode)
    {
      // A failed lookup is logged, and the header keeps its previous text.
      try
      {
        string text = Tallenex.Mui.Localization.GetString(mlCode);
        dgAvailable.Columns[columnName].HeaderText = text;
        dgSelected.Columns[columnName].HeaderText = text;
      }
      catch (Exception ex)
      {
        DebugUtils.WriteLine(@" SetColumnMultilanguage(string columnName, string mlCode)  ", ex);
      }
    }

    /// <summary>
    /// Display available parameter list
    /// </summary>
    private void DisplayAvailableList()
    {
      DataGridViewCell curCell = dgAvailable.CurrentCell;

      // Clearing and refilling means rows depend only on selectedParameters, not on the selected
      // grid. Callers that change the grid refresh that list first, as cbCommon_Click does.
      available.Clear();

      // Display all or common parameters in the availableBox
      IEnumerable<ParameterInfo> parameters;
      // The checkbox picks the source set; commonParameters is read only while the box is checked.
      if (checkBoxCommonParameters.Checked)
      {
        parameters = commonParameters.Values;
      }
      else
      {
        parameters = allParameters.Values;
      }

      foreach (ParameterInfo parameter in parameters)
      {
        bool bFound = true;
        // Linear scan by Name: a candidate is skipped if any selected entry has the same name,
        // even when it is a different object.
        if (selectedParameters != null)
        {
          foreach (ParameterInfo parameterFound in selectedParameters)
          {
            if (parameterFound.Name == parameter.Name)
            {
              bFound = false;
              break;
            }
          }
        }
        if (bFound)
        {
          DataRow row = available.NewRow();
          row[@"ParameterInfo"] = parameter;
          if (string.IsNullOrEmpty(parameter.mlCode))
          {
            row[@"Description"] = parameter.Name;
          }
          else
          {
            row[@"Description"] = Tallenex.Mui.Localization.GetString(parameter.mlCode);
          }
          row[@"Name"] = parameter.Name;
          row[@"Group"] = parameter.Group;

          if (parameter.Instance) row[@"Type"] = Tallenex.Mui.Localization.GetString(@"globalCaptionParameterTypeInstace");
          else row[@"Type"] = Tallenex.Mui.Localization.GetString(@"globalCaptionParameterTypeType");
          row[@"Gray"] = false;
          available.Rows.Add(row);
        }
      }

      // Captures the sort of the currently bound table so a column sort chosen by the user
      // survives the refill. On the first call nothing is bound yet, so savedSort stays empty.
      string savedSort = string.Empty;
      try
      {
        // save available datagrid state
        if (dgAvailable.DataSource != null && dgAvailable.DataSource is DataTable)
        {
          savedSort = (dgAvailable.DataSource as DataTable).DefaultView.Sort;
        }
      }
      catch { }

      dgAvailable.DataSource = available;
      dgAvailable.Columns[@"Gray"].Visible = false;
      // Sorts by Description ascending first; a saved sort string then replaces it.
      dgAvailable.Sort(dgAvailable.Columns[@"Description"], ListSortDirection.Ascending);

      try
      {
        if (!string.IsNullOrWhiteSpace(savedSort))
        {
          // restore available datagrid state
          (dgAvailable.DataSource as DataTable).DefaultView.Sort = savedSort;
        }
        // Makes the first row selected and current. With an empty list, Rows[0] throws and the
        // catch leaves nothing selected.
        dgAvailable.ClearSelection();
        dgAvailable.Rows[0].Selected = true;
        dgAvailable.CurrentCell = dgAvailable.Rows[0].Cells[@"Description"];
      }
      catch { }
    }

    /// <summary>
    ///  Sets resizeble columns in dataGridControl
    /// </summary>
    private void SetResizebleColumnsByMaxCellWidth()
    {
        // Lets the grid size each available column to its widest cell and records the widths. It
        // then switches autosizing off and sets the recorded widths, so the user can resize the
        // columns from those starting sizes.
        List<int> widths = new List<int>();
        dgAvailable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
        dgAvailable.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        for (int i = 0; i < available.Columns.Count; i++)
        {
            dgAvailable.AutoResizeColumn(i);
            widths.Add(dgAvailable.Columns[i].Width);
        }

        dgAvailable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
        for (int i = 0; i < available.Columns.Count; i++)
        {
            dgAvailable.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgAvailable.Columns[i].Width = widths[i];
        }

        // Selected grid columns get the same widths by index, which lines up because both tables
        // share the column order.
        dgSelected.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
        for (int i = 0; i < selected.Columns.Count; i++)
        {
            if (i < widths.Count)
            {
                dgSelected.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                dgSelected.Columns[i].Width = widths[i];
            }
        }
    }

    /// <summary>
    /// Initialize column values for the given new row
    /// </summary>
    /// <param name="newRow">Valid target new row</param>
    /// <param name="oldRow">Valid source row</param>
    protected void InitRowData(ref DataRow newRow, ref DataRow oldRow)
    {
      // Copies only the columns present in both tables, by name. The new row holds the same
      // ParameterInfo reference, but it is a separate DataRow in its own table.
      foreach (DataColumn column in newRow.Table.Columns)
      {
        if (oldRow.Table.Columns.Contains(column.ColumnName))
        {
          newRow[column.ColumnName] = oldRow[column.ColumnName];
        }
      }
    }

    /// <summary>
    /// Eturn true if the selected element in selected parameter list
    /// can move up.
    /// The method should be overridden for customized behavior.
    /// </summary>
    /// <returns>True if selected elements can move up, otherwise return false</returns>
    protected virtual bool CanMoveUp()
    {
      // No selection, or any selected row already at the top, blocks the move, so a block of rows
      // is never shifted only in part.
      if (dgSelected.SelectedRows.Count == 0) return false;
      foreach (DataGridViewRow row in dgSelected.SelectedRows)
      {
        if (row.Index == 0) return false;
      }
      return true;
    }

    /// <summary>
    /// Return true if the selected element in selected parameter list
    /// can move down.
    /// The method should be overridden for customized behavior.
    /// </summary>
    /// <returns>True if selected elements can move down, otherwise return false</returns>
    protected virtual bool CanMoveDown()
    {
      // RowCount - 1 is the last row index; AllowUserToAddRows is false, so there is no
      // placeholder row at the end.
      if (dgSelected.SelectedRows.Count == 0) return false;
      foreach (DataGridViewRow row in dgSelected.SelectedRows)
      {
        if (row.Index == (dgSelected.RowCount - 1)) return false;
      }
      return true;
    }

    /// <summary>
    /// Handle MoveUp button action
    /// This method should be overridden for customized behaviour
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    protected virtual void btMoveUp_Click(object sender, EventArgs e)
    {
      if (!CanMoveUp()) return;

      // firstIndex becomes the smallest selected index and is used at the end to scroll the moved
      // block's top into view.
      int firstIndex = dgSelected.SelectedRows[0].Index;
      for (int i = 0; i < dgSelected.SelectedRows.Count; i++)
      {
        if (firstIndex > dgSelected.SelectedRows[i].Index)
        {
          firstIndex = dgSelected.SelectedRows[i].Index;
        }
      }

      List<int> indexes = new List<int>();
      foreach (DataGridViewRow row in dgSelected.SelectedRows)
      {
        indexes.Add(row.Index);
      }
      // Ascending order matters. With rows 2 and 3 selected, row 2 goes to 1 first and then row 3
      // goes to 2, so the block shifts up as a unit without rows overtaking each other.
      indexes.Sort();

      foreach (int index in indexes)
      {
        // Each step copies the row into a new one, deletes the original and inserts the copy one
        // slot higher, which repositions it in the table and so in the bound grid.
        DataRow oldRow = selected.Rows[index];
        DataRow newRow = selected.NewRow();
        foreach (DataColumn column in oldRow.Table.Columns)
        {
          newRow[column.ColumnName] = oldRow[column.ColumnName];
        }

        oldRow.Delete();
        selected.Rows.InsertAt(newRow, index - 1);
      }

      dgSelected.ClearSelection();

      // Selection is restored at each row's new position, index - 1, because clearing and
      // reinserting rows loses it.
      foreach (int index in indexes)
      {
        dgSelected.Rows[index - 1].Selected = true;
      }
      dgSelected.FirstDisplayedScrollingRowIndex = firstIndex - 1;
    }

    /// <summary>
    /// Called when Down button is clicked.
    /// This method should be overridden for customized behavior.
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    protected virtual void btMoveDown_Click(object sender, EventArgs e)
    {
      if (!CanMoveDown()) return;

      int firstIndex = dgSelected.SelectedRows[0].Index;
      for (int i = 0; i < dgSelected.SelectedRows.Count; i++)
      {
        if (firstIndex > dgSelected.SelectedRows[i].Index)
        {
          firstIndex = dgSelected.SelectedRows[i].Index;
        }
      }
      List<int> indexes = new List<int>();
      foreach (DataGridViewRow row in dgSelected.SelectedRows)
      {
        indexes.Add(row.Index);
      }
      // Descending order mirrors the move-up case. With rows 2 and 3 selected, row 3 goes to 4
      // first and then row 2 goes to 3.
      indexes = indexes.OrderByDescending(x => x).ToList();

      foreach (int index in indexes)
      {
        DataRow oldRow = selected.Rows[index];
        DataRow newRow = selected.NewRow();
        foreach (DataColumn column in oldRow.Table.Columns)
        {
          newRow[column.ColumnName] = oldRow[column.ColumnName];
        }

        oldRow.Delete();
        selected.Rows.InsertAt(newRow, index + 1);
      }

      dgSelected.ClearSelection();

      foreach (int index in indexes)
      {
        dgSelected.Rows[index + 1].Selected = true;
      }
      dgSelected.FirstDisplayedScrollingRowIndex = firstIndex + 1;
    }

    /// <summary>
    /// Adjust the move Up move down button state
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    protected void dgSelected_SelectionChanged(object sender, EventArgs e)
    {
      // Runs on every selection change, after adds, and at load, so the move buttons follow
      // CanMoveUp and CanMoveDown, including any override of them.
      if (CanMoveUp())
      {
        buttonMoveUp.Enabled = true;
      }
      else
      {
        buttonMoveUp.Enabled = false;
      }

      if (CanMoveDown())
      {
        buttonMoveDown.Enabled = true;
      }
      else
      {
        buttonMoveDown.Enabled = false;
      }
    }

    /// <summary>
    /// Called when the display is loaded
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void SelectElementsForm_Load(object sender, EventArgs e)
    {
      // Sets the starting button states, then restores the remembered bounds and freezes column
      // widths now that the grids hold their data.
      dgSelected_SelectionChanged(sender, e);
      SetPosition();
      SetResizebleColumnsByMaxCellWidth();
    }

    /// <summary>
    /// This method should be called upon the closure of this form
    /// </summary>
    private void UpdateSelectedParameters()
    {
      // Rebuilds the list from the selected grid in display order, taking the ParameterInfo object
      // stored in each bound row.
      selectedParameters = new List<ParameterInfo>();
      HashSet<string> savedNames = new HashSet<string>();
      foreach (DataGridViewRow row in dgSelected.Rows)
      {
        DataRow dataRow = ((DataRowView)row.DataBoundItem).Row;
        if (!savedNames.Contains((string)dataRow[@"Name"]))
        {
          selectedParameters.Add(dataRow[@"ParameterInfo"] as ParameterInfo);
        }
        else
        {
          savedNames.Add((string)dataRow[@"Name"]);
        }
      }
    }

    /// <summary>
    /// Called when the OK button is clicked.
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void btOK_Click(object sender, EventArgs e)
    {
      // The list must be rebuilt before closing so that SelectedParameters reflects every add,
      // remove and reorder.
      UpdateSelectedParameters();
      DialogResult = DialogResult.OK;
      Close();
    }

    /// <summary>
    /// Called when the Cancel button is clicked
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void btCancel_Click(object sender, EventArgs e)
    {
      // Cancel does not rebuild selectedParameters. A click on the common checkbox during the
      // session will already have rebuilt it, though.
      DialogResult = DialogResult.Cancel;
      Close();
    }


    /// <summary>
    /// Called when display the common parameters or all parameters
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void cbCommon_Click(object sender, EventArgs e)
    {
      // Rebuilding the selection first lets DisplayAvailableList leave out everything currently in
      // the selected grid when it refills from the other source set.
      UpdateSelectedParameters();
      DisplayAvailableList();
    }

    /// <summary>
    /// This method should be overridden for customized behavior.
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    protected virtual void dgSelected_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
      // Both grids use this handler. It reads the Gray cell of the row being painted and shades
      // that cell light gray when the flag is set.
      DataGridView dg = (DataGridView)sender;
      bool gray = (bool)dg.Rows[e.RowIndex].Cells["Gray"].Value;
      if (gray)
      {
        e.CellStyle.BackColor = System.Drawing.Color.LightGray;
      }
    }

    /// <summary>
    /// Set the current location and size of this form
    /// </summary>
    private void SetPosition()
    {
      // The static fields are zero until some instance has closed once, so a locationX of zero
      // means the default position of 100,100. A window saved exactly at X 0 is treated the same
      // way.
      if (locationX != 0)
      {
        this.Location = new System.Drawing.Point(locationX, locationY);
        this.Size = new System.Drawing.Size(width, height);
      }
      else
      {
        this.Location = new System.Drawing.Point(100, 100);
      }
    }

    /// <summary>
    /// Save the form's location and size
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void SelectElementsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // When the form is maximized or minimized, RestoreBounds gives the normal-state rectangle,
      // so the next instance opens at that size rather than the maximized or minimized one.
      System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
      locationX = bounds.X;
      locationY = bounds.Y;
      height = bounds.Height;
      width = bounds.Width;
    }

    /// <summary>
    /// This method should be overridden for customized behaior.
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    protected virtual void dgSelected_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
    }

    /// <summary>
    /// This method should be overridden for customized behaior.
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    protected virtual void dgSelected_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
    }

    /// <summary>
    /// Add an available parameter to the selected parameter list
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    protected virtual void btAdd_Click(object sender, EventArgs e)
    {
      AddAvailableParameterToSelectedParameters(sender, e);
    }

    /// <summary>
    ///  Double clicking an available parameter to the selected parameter list.
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void dgAvailable_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      AddAvailableParameterToSelectedParameters(sender, e);
    }

    /// <summary>
    /// Remove a selected parameter from the selected parameter list
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    protected virtual void btRemove_Click(object sender, EventArgs e)
    {
      RemoveParameterFromSelectedParameters();
    }

    /// <summary>
    /// Double clicking an selected parameter to remove from selected list
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void dgSelected_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      RemoveParameterFromSelectedParameters();
    }

    /// <summary>
    /// Move selected available parameter to selected parameter list
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void AddAvailableParameterToSelectedParameters(object sender, EventArgs e)
    {
      try
      {
        // Walks SelectedRows from its end. Each row's bound DataRow is copied into the selected
        // table, appended at the bottom, and then deleted from the available table.
        for (int i = dgAvailable.SelectedRows.Count - 1; i >= 0; i--)
        {
          DataGridViewRow row = dgAvailable.SelectedRows[i];
          DataRow oldRow = ((DataRowView)row.DataBoundItem).Row;
          DataRow newRow = selected.NewRow();
          InitRowData(ref newRow, ref oldRow);
          selected.Rows.Add(newRow);
          oldRow.Delete();
        }
        // Refreshes the move buttons, since the selected list has grown.
        dgSelected_SelectionChanged(sender, e);
        dgAvailable.Focus();

        // Reapplies the active filter so rows stay hidden after the grid contents change.
        if (_filtered && !string.IsNullOrWhiteSpace(_filterString))
        {
          FilterAvailableElements(_filterString);
        }
      }
      catch { }
    }

    /// <summary>
    /// Move a selected parameter to the available parameter list
    /// </summary>
    private void RemoveParameterFromSelectedParameters()
    {
      try
      {
        // A removed row returns to the available table unless the common checkbox is checked and
        // its name is not a common key. In that case it is only dropped from the selection,
        // because it does not belong to the set being shown.
        foreach (DataGridViewRow row in dgSelected.SelectedRows)
        {
          DataRow oldRow = ((DataRowView)row.DataBoundItem).Row;
          if (checkBoxCommonParameters.Checked == false || commonParameters.Keys.Contains((string)oldRow[@"Name"]))
          {
            DataRow newRow = available.NewRow();
            InitRowData(ref newRow, ref oldRow);
            available.Rows.Add(newRow);
          }
          oldRow.Delete();
        }
        dgAvailable.Focus();

        if (_filtered && !string.IsNullOrWhiteSpace(_filterString))
        {
          FilterAvailableElements(_filterString);
        }
      }
      catch { }
    }

    /// <summary>
    /// Handle Enter key event
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void textBoxFilter_KeyPress(object sender, KeyPressEventArgs e)
    {
      // '\r' is the Enter key; filtering then takes its text from the text box.
      if (dgAvailable.Rows != null && e.KeyChar == '\r')
      {
        FilterAvailableElements();
      }
    }

    /// <summary>
    /// Filter available elements
    /// </summary>
    /// <param name="sender">The source originating this event</param>
    /// <param name="e">event arguments</param>
    private void buttonFilter_Click(object sender, EventArgs e)
    {
      if (dgAvailable.Rows != null)
      {
        FilterAvailableElements();
      }
    }

    /// <summary>
    /// Filter elements
    /// 
    /// </summary>
    /// <param name="filter"></param>
    private void FilterAvailableElements(string filter = "")
    {
      try
      {
        // without it the filter may be incorrect
        CurrencyManager cm = (CurrencyManager)this.BindingContext[dgAvailable.DataSource];
        // Binding is suspended around the visibility changes, because the grid refuses to hide the
        // row at the CurrencyManager's current position while bound.
        cm.SuspendBinding();

        // With no argument, the text box decides: blank text turns the filter off, and otherwise
        // its lowercased text becomes _filterString. With an argument, the stored _filterString is
        // used as it is.
        bool deactivateFilter = false;
        if (string.IsNullOrWhiteSpace(filter))
        {
          if (string.IsNullOrWhiteSpace(textBoxFilter.Text))
          {
            deactivateFilter = true;
          }
          else
          {
            _filterString = textBoxFilter.Text.ToLower();
          }
        }

        // Matching is a case-insensitive substring test on the hidden Name column, not the
        // displayed Description. For example, the filter "wid" keeps a row named "Width" and hides
        // one named "Height".
        foreach (DataGridViewRow row in dgAvailable.Rows)
        {
          if (deactivateFilter)
          {
            row.Visible = true;
            _filtered = false;
            _filterString = string.Empty;
          }
          else if (row.Cells["Name"].Value.ToString().ToLower().Contains(_filterString))
          {
            row.Visible = true;
            _filtered = true;
          }
          else
          {
            row.Visible = false;
            _filtered = true;
          }
        }

        // Resumes binding so the grid tracks the table again after the visibility pass.
        cm.ResumeBinding();
      }
      catch
      {

      }
    }

    #region Form design
    /// <summary>
    /// Clean any resources being used
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed, otherwise false</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// This method is to initialize the form.  
    /// The content of this method is always regenerated by the Windows Form Designer. 
    /// Do not attempt to edit it.
    /// </summary>
    private void InitializeComponent()
    {
      tableLayoutPanel4 = new TableLayoutPanel();
      buttonOK = new Button();
      buttonCancel = new Button();
      tableLayoutPanel1 = new TableLayoutPanel();
      tableLayoutPanel3 = new TableLayoutPanel();
      checkBoxCommonParameters = new CheckBox();
      groupBoxFilterBy = new GroupBox();
      tableLayoutPanelFilter = new TableLayoutPanel();
      buttonFilter = new Button();
      textBoxFilter = new TextBox();
      tableLayoutPanel2 = new TableLayoutPanel();
      buttonMoveUp = new Button();
      buttonMoveDown = new Button();
      dgAvailable = new DataGridView();
      dgSelected = new DataGridView();
      labelAvailableParameters = new Label();
      labelSelectedParameters = new Label();
      buttonRemove = new Button();
      buttonAdd = new Button();
      tableLayoutPanel5 = new TableLayoutPanel();
      tableLayoutPanel4.SuspendLayout();
      tableLayoutPanel1.SuspendLayout();
      tableLayoutPanel3.SuspendLayout();
      groupBoxFilterBy.SuspendLayout();
      tableLayoutPanelFilter.SuspendLayout();
      tableLayoutPanel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)dgAvailable).BeginInit();
      ((System.ComponentModel.ISupportInitialize)dgSelected).BeginInit();
      tableLayoutPanel5.SuspendLayout();
      SuspendLayout();
      // 
      // tableLayoutPanel4
      // 
      tableLayoutPanel4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      tableLayoutPanel4.AutoSize = true;
      tableLayoutPanel4.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tableLayoutPanel4.ColumnCount = 2;
      tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanel4.Controls.Add(buttonOK, 0, 0);
      tableLayoutPanel4.Controls.Add(buttonCancel, 1, 0);
      tableLayoutPanel4.Location = new System.Drawing.Point(134, 46);
      tableLayoutPanel4.Name = "tableLayoutPanel4";
      tableLayoutPanel4.RowCount = 1;
      tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      tableLayoutPanel4.Size = new System.Drawing.Size(172, 29);
      tableLayoutPanel4.TabIndex = 4;
      // 
      // buttonOK
      // 
      buttonOK.AutoSize = true;
      buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      buttonOK.Location = new System.Drawing.Point(3, 3);
      buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
      buttonOK.Name = "buttonOK";
      buttonOK.Size = new System.Drawing.Size(80, 23);
      buttonOK.TabIndex = 0;
      buttonOK.Text = "OK";
      buttonOK.UseVisualStyleBackColor = true;
      buttonOK.Click += new EventHandler(btOK_Click);
      // 
      // buttonCancel
      // 
      buttonCancel.AutoSize = true;
      buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      buttonCancel.Location = new System.Drawing.Point(89, 3);
      buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
      buttonCancel.Name = "buttonCancel";
      buttonCancel.Size = new System.Drawing.Size(80, 23);
      buttonCancel.TabIndex = 0;
      buttonCancel.Text = "Cancel";
      buttonCancel.UseVisualStyleBackColor = true;
      buttonCancel.Click += new EventHandler(btCancel_Click);
      // 
      // tableLayoutPanel1
      // 
      tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tableLayoutPanel1.ColumnCount = 3;
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
      tableLayoutPanel1.Controls.Add(tableLayoutPanel5, 2, 5);
      tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 5);
      tableLayoutPanel1.Controls.Add(dgAvailable, 0, 1);
      tableLayoutPanel1.Controls.Add(dgSelected, 2, 1);
      tableLayoutPanel1.Controls.Add(labelAvailableParameters, 0, 0);
      tableLayoutPanel1.Controls.Add(labelSelectedParameters, 2, 0);
      tableLayoutPanel1.Controls.Add(buttonRemove, 1, 3);
      tableLayoutPanel1.Controls.Add(buttonAdd, 1, 2);
      tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      tableLayoutPanel1.RowCount = 3;
      tableLayoutPanel1.RowStyles.Add(new RowStyle());
      tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
      tableLayoutPanel1.RowStyles.Add(new RowStyle());
      tableLayoutPanel1.RowStyles.Add(new RowStyle());
      tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
      tableLayoutPanel1.RowStyles.Add(new RowStyle());
      tableLayoutPanel1.Size = new System.Drawing.Size(693, 497);
      tableLayoutPanel1.TabIndex = 5;
      // 
      // tableLayoutPanel3
      // 
      tableLayoutPanel3.AutoSize = true;
      tableLayoutPanel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tableLayoutPanel3.ColumnCount = 1;
      tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      tableLayoutPanel3.Controls.Add(checkBoxCommonParameters, 0, 1);
      tableLayoutPanel3.Controls.Add(groupBoxFilterBy, 0, 0);
      tableLayoutPanel3.Dock = DockStyle.Fill;
      tableLayoutPanel3.Location = new System.Drawing.Point(0, 419);
      tableLayoutPanel3.Margin = new Padding(0);
      tableLayoutPanel3.Name = "tableLayoutPanel3";
      tableLayoutPanel3.RowCount = 2;
      tableLayoutPanel3.RowStyles.Add(new RowStyle());
      tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      tableLayoutPanel3.Size = new System.Drawing.Size(308, 78);
      tableLayoutPanel3.TabIndex = 11;
      // 
      // checkBoxCommonParameters
      // 
      checkBoxCommonParameters.Anchor = AnchorStyles.Left;
      checkBoxCommonParameters.AutoSize = true;
      checkBoxCommonParameters.Location = new System.Drawing.Point(3, 57);
      checkBoxCommonParameters.Name = "checkBoxCommonParameters";
      checkBoxCommonParameters.Size = new System.Drawing.Size(122, 17);
      checkBoxCommonParameters.TabIndex = 10;
      checkBoxCommonParameters.Text = "Common parameters";
      checkBoxCommonParameters.UseVisualStyleBackColor = true;
      checkBoxCommonParameters.Click += new EventHandler(cbCommon_Click);
      // 
      // groupBoxFilterBy
      // 
      groupBoxFilterBy.AutoSize = true;
      groupBoxFilterBy.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      groupBoxFilterBy.Controls.Add(tableLayoutPanelFilter);
      groupBoxFilterBy.Dock = DockStyle.Fill;
      groupBoxFilterBy.Location = new System.Drawing.Point(3, 3);
      groupBoxFilterBy.Name = "groupBoxFilterBy";
      groupBoxFilterBy.Size = new System.Drawing.Size(302, 48);
      groupBoxFilterBy.TabIndex = 11;
      groupBoxFilterBy.TabStop = false;
      groupBoxFilterBy.Text = "Filter By:";
      // 
      // tableLayoutPanelFilter
      // 
      tableLayoutPanelFilter.AutoSize = true;
      tableLayoutPanelFilter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tableLayoutPanelFilter.ColumnCount = 2;
      tableLayoutPanelFilter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      tableLayoutPanelFilter.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanelFilter.Controls.Add(buttonFilter, 1, 0);
      tableLayoutPanelFilter.Controls.Add(textBoxFilter, 0, 0);
      tableLayoutPanelFilter.Dock = DockStyle.Fill;
      tableLayoutPanelFilter.Location = new System.Drawing.Point(3, 16);
      tableLayoutPanelFilter.Name = "tableLayoutPanelFilter";
      tableLayoutPanelFilter.RowCount = 1;
      tableLayoutPanelFilter.RowStyles.Add(new RowStyle());
      tableLayoutPanelFilter.Size = new System.Drawing.Size(296, 29);
      tableLayoutPanelFilter.TabIndex = 0;
      // 
      // buttonFilter
      // 
      buttonFilter.Anchor = AnchorStyles.Left;
      buttonFilter.AutoSize = true;
      buttonFilter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      buttonFilter.Location = new System.Drawing.Point(213, 3);
      buttonFilter.MinimumSize = new System.Drawing.Size(80, 23);
      buttonFilter.Name = "buttonFilter";
      buttonFilter.Size = new System.Drawing.Size(80, 23);
      buttonFilter.TabIndex = 0;
      buttonFilter.Text = "Filter";
      buttonFilter.UseVisualStyleBackColor = true;
      buttonFilter.Click += new EventHandler(buttonFilter_Click);
      // 
      // textBoxFilter
      // 
      textBoxFilter.Dock = DockStyle.Fill;
      textBoxFilter.Location = new System.Drawing.Point(3, 3);
      textBoxFilter.Name = "textBoxFilter";
      textBoxFilter.Size = new System.Drawing.Size(204, 20);
      textBoxFilter.TabIndex = 1;
      textBoxFilter.KeyPress += new KeyPressEventHandler(textBoxFilter_KeyPress);
      // 
      // tableLayoutPanel2
      // 
      tableLayoutPanel2.Anchor = AnchorStyles.Top;
      tableLayoutPanel2.AutoSize = true;
      tableLayoutPanel2.ColumnCount = 2;
      tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanel2.Controls.Add(buttonMoveUp, 0, 0);
      tableLayoutPanel2.Controls.Add(buttonMoveDown, 1, 0);
      tableLayoutPanel2.Location = new System.Drawing.Point(68, 3);
      tableLayoutPanel2.Name = "tableLayoutPanel2";
      tableLayoutPanel2.RowCount = 1;
      tableLayoutPanel2.RowStyles.Add(new RowStyle());
      tableLayoutPanel2.Size = new System.Drawing.Size(172, 29);
      tableLayoutPanel2.TabIndex = 5;
      // 
      // buttonMoveUp
      // 
      buttonMoveUp.AutoSize = true;
      buttonMoveUp.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      buttonMoveUp.Location = new System.Drawing.Point(3, 3);
      buttonMoveUp.MinimumSize = new System.Drawing.Size(80, 0);
      buttonMoveUp.Name = "buttonMoveUp";
      buttonMoveUp.Size = new System.Drawing.Size(80, 23);
      buttonMoveUp.TabIndex = 4;
      buttonMoveUp.Text = "Move Up";
      buttonMoveUp.UseVisualStyleBackColor = true;
      buttonMoveUp.Click += new EventHandler(btMoveUp_Click);
      // 
      // buttonMoveDown
      // 
      buttonMoveDown.AutoSize = true;
      buttonMoveDown.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      buttonMoveDown.Location = new System.Drawing.Point(89, 3);
      buttonMoveDown.MinimumSize = new System.Drawing.Size(80, 0);
      buttonMoveDown.Name = "buttonMoveDown";
      buttonMoveDown.Size = new System.Drawing.Size(80, 23);
      buttonMoveDown.TabIndex = 5;
      buttonMoveDown.Text = "Move Down";
      buttonMoveDown.UseVisualStyleBackColor = true;
      buttonMoveDown.Click += new EventHandler(btMoveDown_Click);
      // 
      // dgAvailable
      // 
      dgAvailable.AllowUserToAddRows = false;
      dgAvailable.AllowUserToDeleteRows = false;
      dgAvailable.AllowUserToResizeRows = false;
      dgAvailable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      dgAvailable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
      dgAvailable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      dgAvailable.Location = new System.Drawing.Point(3, 16);
      dgAvailable.Name = "dgAvailable";
      dgAvailable.ReadOnly = true;
      dgAvailable.RowHeadersVisible = false;
      tableLayoutPanel1.SetRowSpan(dgAvailable, 4);
      dgAvailable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      dgAvailable.Size = new System.Drawing.Size(302, 400);
      dgAvailable.TabIndex = 6;
      dgAvailable.CellDoubleClick += new DataGridViewCellEventHandler(dgAvailable_CellDoubleClick);
      dgAvailable.CellFormatting += new DataGridViewCellFormattingEventHandler(dgSelected_CellFormatting);
      // 
      // dgSelected
      // 
      dgSelected.AllowUserToAddRows = false;
      dgSelected.AllowUserToDeleteRows = false;
      dgSelected.AllowUserToResizeRows = false;
      dgSelected.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      dgSelected.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
      dgSelected.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      dgSelected.Location = new System.Drawing.Point(387, 16);
      dgSelected.Name = "dgSelected";
      dgSelected.ReadOnly = true;
      dgSelected.RowHeadersVisible = false;
      tableLayoutPanel1.SetRowSpan(dgSelected, 4);
      dgSelected.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      dgSelected.Size = new System.Drawing.Size(303, 400);
      dgSelected.TabIndex = 7;
      dgSelected.CellBeginEdit += new DataGridViewCellCancelEventHandler(dgSelected_CellBeginEdit);
      dgSelected.CellDoubleClick += new DataGridViewCellEventHandler(dgSelected_CellDoubleClick);
      dgSelected.CellEndEdit += new DataGridViewCellEventHandler(dgSelected_CellEndEdit);
      dgSelected.CellFormatting += new DataGridViewCellFormattingEventHandler(dgSelected_CellFormatting);
      dgSelected.SelectionChanged += new EventHandler(dgSelected_SelectionChanged);
      // 
      // labelAvailableParameters
      // 
      labelAvailableParameters.AutoSize = true;
      labelAvailableParameters.Location = new System.Drawing.Point(3, 0);
      labelAvailableParameters.Name = "labelAvailableParameters";
      labelAvailableParameters.Size = new System.Drawing.Size(108, 13);
      labelAvailableParameters.TabIndex = 8;
      labelAvailableParameters.Text = "Available parameters";
      // 
      // labelSelectedParameters
      // 
      labelSelectedParameters.AutoSize = true;
      labelSelectedParameters.Location = new System.Drawing.Point(387, 0);
      labelSelectedParameters.Name = "labelSelectedParameters";
      labelSelectedParameters.Size = new System.Drawing.Size(108, 13);
      labelSelectedParameters.TabIndex = 9;
      labelSelectedParameters.Text = "Selected Parameters";
      // 
      // buttonRemove
      // 
      buttonRemove.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      buttonRemove.AutoSize = true;
      buttonRemove.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      buttonRemove.Location = new System.Drawing.Point(311, 219);
      buttonRemove.MinimumSize = new System.Drawing.Size(70, 0);
      buttonRemove.Name = "buttonRemove";
      buttonRemove.Size = new System.Drawing.Size(70, 23);
      buttonRemove.TabIndex = 3;
      buttonRemove.Text = "Remove";
      buttonRemove.UseVisualStyleBackColor = true;
      buttonRemove.Click += new EventHandler(btRemove_Click);
      // 
      // buttonAdd
      // 
      buttonAdd.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      buttonAdd.AutoSize = true;
      buttonAdd.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      buttonAdd.Location = new System.Drawing.Point(311, 190);
      buttonAdd.MinimumSize = new System.Drawing.Size(70, 0);
      buttonAdd.Name = "buttonAdd";
      buttonAdd.Size = new System.Drawing.Size(70, 23);
      buttonAdd.TabIndex = 2;
      buttonAdd.Text = "Add";
      buttonAdd.UseVisualStyleBackColor = true;
      buttonAdd.Click += new EventHandler(btAdd_Click);
      // 
      // tableLayoutPanel5
      // 
      tableLayoutPanel5.AutoSize = true;
      tableLayoutPanel5.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tableLayoutPanel5.ColumnCount = 1;
      tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      tableLayoutPanel5.Controls.Add(tableLayoutPanel2, 0, 0);
      tableLayoutPanel5.Controls.Add(tableLayoutPanel4, 0, 1);
      tableLayoutPanel5.Dock = DockStyle.Fill;
      tableLayoutPanel5.Location = new System.Drawing.Point(384, 419);
      tableLayoutPanel5.Margin = new Padding(0);
      tableLayoutPanel5.Name = "tableLayoutPanel5";
      tableLayoutPanel5.RowCount = 2;
      tableLayoutPanel5.RowStyles.Add(new RowStyle());
      tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      tableLayoutPanel5.Size = new System.Drawing.Size(309, 78);
      tableLayoutPanel5.TabIndex = 6;
      // 
      // SelectElementsForm
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(717, 511);
      Controls.Add(tableLayoutPanel1);
      Name = "SelectElementsForm";
      ShowIcon = false;
      Text = "Select Parameters";
      FormClosing += new FormClosingEventHandler(SelectElementsForm_FormClosing);
      Load += new EventHandler(SelectElementsForm_Load);
      tableLayoutPanel4.ResumeLayout(false);
      tableLayoutPanel4.PerformLayout();
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      tableLayoutPanel3.ResumeLayout(false);
      tableLayoutPanel3.PerformLayout();
      groupBoxFilterBy.ResumeLayout(false);
      groupBoxFilterBy.PerformLayout();
      tableLayoutPanelFilter.ResumeLayout(false);
      tableLayoutPanelFilter.PerformLayout();
      tableLayoutPanel2.ResumeLayout(false);
      tableLayoutPanel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)dgAvailable).EndInit();
      ((System.ComponentModel.ISupportInitialize)dgSelected).EndInit();
      tableLayoutPanel5.ResumeLayout(false);
      tableLayoutPanel5.PerformLayout();
      ResumeLayout(false);
    }
    #endregion 
  }
}
