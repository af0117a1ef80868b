/*
 * Adds an entry at the top of the element browser grid's context menu that narrows the grid to the
 * elements currently selected. InitController runs the base menu setup first and only then inserts
 * its own separator and item. The click handler filters with no selection, updates the row count
 * and, if the grid ends up empty, runs a heavy refresh and filters again with the selection
 * captured before the first filter call.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using NordeMex.Utilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.DB.Architecture;
using System.Data;
using FenveRex.Extentions.Common.StorageClasses;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using NordeMex.Geometry;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;
namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{ 
    public class Modify2CommonCommandsCntrollerModless : FenveRex.Extentions.Common.Controls.Modify2.Controllers.Modify2CommonCommandsCntroller
    {
        public override void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            base.InitController(ref elementBrowser);

            ToolStripSeparator menuItemSeparatorModless = new ToolStripSeparator();
            menuItemSeparatorModless.Name = "menuItemSeparatorModless";
            // Both the separator and the item are inserted at index 0, so the item inserted later
            // sits above the separator. The separator then divides it from the base commands.
            GridContextMenu.Items.Insert(0, menuItemSeparatorModless);

            ToolStripMenuItem menuItemFilterSelectedEleemnts = new ToolStripMenuItem();
            menuItemFilterSelectedEleemnts.Name = "menuItemFilterSelectedElemnts";
            menuItemFilterSelectedEleemnts.Size = new System.Drawing.Size(203, 22);
            menuItemFilterSelectedEleemnts.Text = Mui.Localization.GetString("menuItemShowSelectedElements", "Show Selected Elements");
            menuItemFilterSelectedEleemnts.Click += new System.EventHandler(menuItemFilterSelectedEleemnts_Click);
            GridContextMenu.Items.Insert(0, menuItemFilterSelectedEleemnts);

           
        }

        private void menuItemFilterSelectedEleemnts_Click(object sender, System.EventArgs e)
        {
            // The selection is read before any filtering or refresh changes the grid, so it can be
            // reapplied after RefreshDataHEAVY.
            SelElementSet selectedElements = this.GetSelectedElementsOfBrowserCategories();

            this.FilterSelectedElements(null);
            _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
            // A heavy refresh and second filter happen only when the first pass leaves no rows. If
            // nothing was selected, the refreshed grid is left unfiltered.
            if (_elementBrowser.bidBrowser.dataGridView.RowCount == 0)
            {
                _elementBrowser.RefreshDataHEAVY(false, false);
                if (selectedElements.Size == 0)
                {
                    return;
                }
                else
                {
                    this.FilterSelectedElements(selectedElements);
                    _elementBrowser.SetRowsCountCallBack(_elementBrowser.bidBrowser.dataGridView.RowCount, null);
                }
            }
        }
    }
}
