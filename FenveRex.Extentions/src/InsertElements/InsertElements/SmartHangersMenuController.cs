/*
 * Specializes the modeless grid controller for hangers. After the base menu setup, it hooks the
 * context menu's Opening event and adds a command that calculates elevation from the host level.
 * Each time the menu opens, several base commands are hidden by name, doubled separators are
 * removed and the new item is shown. Clicking the item hands the work to TaskExecutor. That task
 * reads the grid data, runs inside a modeless transaction, writes the elevations, adds the target
 * parameter to the browser and refreshes it.
 */
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NordeMex.Utilities;

namespace FenveRex.Extentions.InsertElements.InsertElements
{
    public class SmartHangersMenuController : FenveRex.Extentions.Common.Controls.Modify2.Controllers.Modify2CommonCommandsCntrollerModless
    {
        private ToolStripMenuItem menuItemCalcElevationFromHostLevel;

        /// <summary>
        /// Must run after the base InitController, which sets up GridContextMenu and
        /// menuItemCalculateElevations used as the anchor. Calling it twice adds a second item and
        /// handler.
        /// </summary>
        public void InitalizeMenu()
        {
            menuItemCalcElevationFromHostLevel = CalculateElevationFromHostLevelCommand.GetToolStripItem();
            menuItemCalcElevationFromHostLevel.Click += menuItemCalculateElevationFromHost_Click;

            AddMenuItemAfterItem(menuItemCalcElevationFromHostLevel, menuItemCalculateElevations);

        }

        public override void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            base.InitController(ref elementBrowser);
            GridContextMenu.Opening += Grid_Opening;
            InitalizeMenu();
        }

        private void Grid_Opening(object sender, EventArgs e)
        {
            // Hiding is redone on every opening. menuItemCalculateElevations is among the hidden
            // items, so the new item appears in its place right after it.
            HideUnnessesacryCommands();
            RemoveDoubleSeparators();
            // Shown explicitly after hiding and separator cleanup, so it stays visible whatever
            // state those steps leave.
            menuItemCalcElevationFromHostLevel.Visible = true;
        }

        private void HideUnnessesacryCommands()
        {
            try
            {
                Hide("menuItemCalculateCoordinates");
                Hide("menuItemCalculateElevations");
                Hide("menuItemWriteHandFlipOrientation");
                Hide("menuItemChangeType");
                Hide("menuItemReplaceElement");
                Hide("menuItemReplaceType");
                Hide("miCalculateValue");
            }
            catch { }
        }

        private void Hide(string name)
        {
            try
            {
                // An unknown name makes Items[name] null, and the resulting exception is
                // swallowed, so missing items are ignored.
                GridContextMenu.Items[name].Visible = false;
            }
            catch { }
        }

        private void menuItemCalculateElevationFromHost_Click(object sender, System.EventArgs e)
        {
            // The click only schedules the work, and TaskExecutor chooses modal or modeless
            // execution.
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateElevationFromHost_ClickTask(sender, e));
        }

        private void menuItemCalculateElevationFromHost_ClickTask(object sender, System.EventArgs e)
        {
            Document doc = _elementBrowser.uiApp.ActiveUIDocument.Document;

            Category category = null;
            string calcSourceValue = string.Empty;
            List<Element> elements = new List<Element>();
            DataGridView dataGridView = this._elementBrowser.bidBrowser.DataGridView;

            bool isHost = false;
            StorageType sourceValueStorageType = StorageType.Double;
            ParameterType destParameterType = ParameterType.Length;
            try
            {
                // The helper fills isHost, category, calcSourceValue and elements from the grid.
                // If it returns false, nothing is written, but the finally block still runs.
                if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isHost, ref category, ref calcSourceValue, ref elements, ref dataGridView, doc, sourceValueStorageType))
                {
                    StartTransactionForModeless(menuItemCalcElevationFromHostLevel.Name);
                    // For host data, calcSourceValue is replaced with the result of GetParameter
                    // for the category and Length type. An empty or whitespace result skips all
                    // writing.
                    if (isHost)

                        calcSourceValue = Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(doc, category, "", destParameterType, "", 0, 0, false, false);

                    if (!string.IsNullOrWhiteSpace(calcSourceValue))
                    {
                        elements = _elementBrowser.GetSelectedElements();
                        // A single selected element widens the run to every browser element of
                        // that category. For example, selecting one row of a category updates all
                        // rows of it.
                        if (elements.Count == 1 && category != null)
                            elements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                        CalculateElevationFromHostLevelCommand.CalculateElevation(elements, calcSourceValue, sourceValueStorageType);

                        // The parameter is registered with the browser before the light refresh,
                        // so the refresh can show its new values.
                        _elementBrowser.AddToAllParametersIfNeeded(calcSourceValue, elements);
                        _elementBrowser.AddToSelectedParameters(calcSourceValue);

                        _elementBrowser.RefreshDataLIGHT(calcSourceValue, null, true, true, false);
                    }
                   
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown in a message box titled with the menu item's text, and the
                // commit below still runs.
                MessageBox.Show(ex.Message, menuItemCalcElevationFromHostLevel.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs in every path, including when the data helper returned false or an
                // exception was shown.
                CommitModelessTransaction(false);
            }
        }
        
    }
}
