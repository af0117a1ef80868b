/*
 * Shows every extensible storage schema returned by Schema.ListSchemas in a grid dialog, one row
 * per schema with its name, documentation, vendor, write access level and GUID. Once the dialog is
 * shown, a Delete Schemas entry is added to the grid's context menu. Clicking that entry erases
 * each selected row's schema and all its entities by GUID.
 */
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;
using FenveRex.Extentions.Common.Forms;
using NordeMex.ElementUtils.ExtensibleStorageUtils;

namespace FenveRex.Extentions.Common
{
  public class MySchemaManager
  {
    public void ManageSchemas()
    {
      IList<Schema> schemas = Schema.ListSchemas();
      DataTable dataTable = new DataTable();
      dataTable.Columns.Add("SchemaName");
      dataTable.Columns.Add("Documentation");
      dataTable.Columns.Add("VendorId");
      dataTable.Columns.Add("WriteAccessLevel");
      dataTable.Columns.Add("GUID", typeof(System.Guid));
      foreach (Schema schema in schemas)
      {
        dataTable.Rows.Add(schema.SchemaName, schema.Documentation, schema.VendorId, schema.WriteAccessLevel.ToString(), schema.GUID);
      }
      var formShowData = new FormShowData(dataTable.DefaultView, "Schema Manager", DataGridViewSelectionMode.FullRowSelect,
        null, null, null, -1, new System.Drawing.Size(550, 300));
      formShowData.InitGridContextMenuStrip(formShowData);
      // Subscribing before ShowDialog is needed because the dialog blocks until it closes; the
      // handler adds to form.GridContextMenuStrip, so that strip must exist by the time the form
      // is shown.
      formShowData.ShowDataAfterShown += new System.EventHandler(FormShowData_ShowDataAfterShown);
      formShowData.ShowDialog();
    }

    private void FormShowData_ShowDataAfterShown(object sender, System.EventArgs e)
    {
      var form = sender as FormShowData;
      if (form != null)
      {
        var item = new ToolStripMenuItem();
        item.Name = "miDeleteSchemas";
        item.Text = "Delete Schemas";
        item.Click += new System.EventHandler(miDeleteSchemas_Click);
        form.GridContextMenuStrip.Items.Add(item);
      }
    }

    private void miDeleteSchemas_Click(object sender, System.EventArgs e)
    {
      var senderToolStripMenuItem = sender as ToolStripMenuItem;
      if (senderToolStripMenuItem != null)
      {
        // Walks from the clicked item to its context menu, then from the control the menu was
        // opened on up to the owning FormShowData; every selected row is erased with no
        // confirmation.
        ContextMenuStrip contextMenuStrip = senderToolStripMenuItem.GetCurrentParent() as ContextMenuStrip;
        var form = contextMenuStrip.SourceControl.FindForm() as FormShowData;
        if (form != null)
        {
          foreach (DataGridViewRow row in form.dataGrid.SelectedRows)
          {
            SchemaUtils.EraseSchemaAndAllEntities(row.Cells["GUID"].Value.ToString());
          }
        }
      }
    }
  }
}
