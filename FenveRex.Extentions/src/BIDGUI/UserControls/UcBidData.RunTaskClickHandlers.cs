/*
 * Connects the BID data grid's menu commands and the category toolbar button to their task
 * methods, each call wrapped in RunTask, and handles grid events that must pause the change
 * triggers. The controller registers these handlers as Commands named after the menu items and
 * attaches them to the items' Click. The selection-changed handler and the cell-edit task both
 * clear the triggers first and then register them again for the categories chosen in a fresh
 * ModifyElementsCategories. The cell-edit task does this in finally, so every return path restores
 * the triggers. A category or classification edit recalculates the host element mark and
 * orientation of each matching element, with a licence preflight and its own transaction per
 * element.
 */
#region Namespaces
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit;
using Autodesk.Revit.DB.Fabrication;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.FiltersAndSorters;
using NordeMex.MepUtils;
using NordeMex.MepUtils.Classes;
using NordeMex.Utilities;
using NordeMex.GlobalConstants;
using NordeMex.GlobalConstants.BID;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using NordeMex.ExtentionClasses;
using NordeMex.GlobalConstants.PARAMETER_NAMES;
using NordeMex.GlobalConstants.PARAMETERS;
using Tallenex.Application.Licence;
using Tallenex.Exceptions;
using Tallenex.Gui;
using Tallenex.Gui.Classes;
using FenveRex.Extentions.BID;
using FenveRex.Exceptions;
using FenveRex.Extentions.BIDGUI.UpdateTriggers;
using FenveRex.ExternalApplications;
using FenveRex.NetworkLicense;
using FenveRex.ExcelReader;
using FenveRex.RevitElementUtils.Calculations;
using FenveRex.RevitElementUtils.Operations;
using FenveRex.RevitUtilities.InputBox;
using Tallenex.GlobalConstants;
using FenveRex.UnitUtilities;
using Tallenex.Products.LABELS.ElevationLabels;
using Tallenex.Products.LABELS.LocationLabels;
using Tallenex.Products.LABELS.Misc;
using Tallenex.Products.DUCT_PIPE.DuctPipeCalculations.Circles.Shared;
using Tallenex.Products.DUCT_PIPE.DuctPipeCalculations.Circles.Project;
#endregion

namespace FenveRex.Extentions.BIDGUI.UserControls
{
    #region UcBidData
    public partial class UcBidData : UserControl
    {
        #region Methods (Calculate Elevations)
        #region Methods (Calculate Elevations / Project)
        #region T:private void menuItemCalculateElevationsProjectTop_Click ---> 1
        /// <summary>
        /// Every menu handler forwards to its matching task method through RunTask instead of doing
        /// the work in the click handler. RunTask sets the execution context, so a new command
        /// follows the same pattern.
        /// </summary>
        private void menuItemCalculateElevationsProjectTop_Click(object sender, EventArgs e)
        {
            // The lambda captures sender and e, so the task receives the same arguments this
            // handler was given.
            this.RunTask
            (() =>
            {
                this.menuItemCalculateElevationsProjectTop_ClickTask(sender, e);
            });
        }
        #endregion
        #region T:private void menuItemCalculateElevationsProjectBottom_Click ---> 1
        /// <summary>
        /// One of six elevation handlers that differ only in the task they call. The controller
        /// places all six in the menuItemCalculateElevations drop-down.
        /// </summary>
        private void menuItemCalculateElevationsProjectBottom_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // This call is the only thing that separates this handler from the project-top
                // one.
                this.menuItemCalculateElevationsProjectBottom_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #region Methods (Calculate Elevations / Level)
        #region T:private void menuItemCalculateElevationsLevelTop_Click ---> 1
        /// <summary>
        /// The level-based variant. Like its siblings, it hands the task only sender and e.
        /// </summary>
        private void menuItemCalculateElevationsLevelTop_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateElevationsLevelTop_ClickTask(sender, e);
            });
        }
        #endregion
        #region T:private void menuItemCalculateElevationsLevelBottom_Click ---> 1
        /// <summary>
        /// Bottom counterpart of the level-top handler, with the same forwarding.
        /// </summary>
        private void menuItemCalculateElevationsLevelBottom_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateElevationsLevelBottom_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #region Methods (Calculate Elevations / Shared)
        #region T:private void menuItemCalculateElevationsSharedTop_Click ---> 1
        /// <summary>
        /// None of the six elevation variants or their parent appears in CategoryCommands, so this
        /// drop-down stays visible for every set of categories.
        /// </summary>
        private void menuItemCalculateElevationsSharedTop_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateElevationsSharedTop_ClickTask(sender, e);
            });
        }
        #endregion
        #region T:private void menuItemCalculateElevationsSharedBottom_Click ---> 1
        /// <summary>
        /// Last of the elevation handlers. The controller registers it after the shared-top one.
        /// </summary>
        private void menuItemCalculateElevationsSharedBottom_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateElevationsSharedBottom_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #endregion
        #region Methods (Calculate Coordinates)
        #region Methods (Calculate Coordinates / Shared)
        #region T:private void menuItemCalculateCoordinatesSharedByStartPoint_Click ---> 1
        /// <summary>
        /// First of six coordinate handlers, which the controller nests under
        /// menuItemCalculateCoordinates. That parent comes right after the elevation drop-down in
        /// the default order.
        /// </summary>
        private void menuItemCalculateCoordinatesSharedByStartPoint_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateCoordinatesSharedByStartPoint_ClickTask(sender, e);
            });
        }
        #endregion
        #region T:private void menuItemCalculateCoordinatesSharedByMiddlePoint_Click ---> 1
        /// <summary>
        /// Shared variant based on the middle point. Its forwarding matches the start-point handler
        /// above.
        /// </summary>
        private void menuItemCalculateCoordinatesSharedByMiddlePoint_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateCoordinatesSharedByMiddlePoint_ClickTask(sender, e);
            });
        }
        #endregion
        #region T:private void menuItemCalculateCoordinatesSharedByEndPoint_Click ---> 1
        /// <summary>
        /// Shared variant based on the end point, completing the three shared coordinate commands.
        /// </summary>
        private void menuItemCalculateCoordinatesSharedByEndPoint_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateCoordinatesSharedByEndPoint_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #region Methods (Calculate Coordinates / Project)
        #region T:private void menuItemCalculateCoordinatesProjectByStartPoint_Click ---> 1
        /// <summary>
        /// The project variants mirror the shared ones, and the controller registers them after the
        /// three shared items.
        /// </summary>
        private void menuItemCalculateCoordinatesProjectByStartPoint_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateCoordinatesProjectByStartPoint_ClickTask(sender, e);
            });
        }
        #endregion
        #region T:private void menuItemCalculateCoordinatesProjectByMiddlePoint_Click ---> 1
        /// <summary>
        /// Project variant based on the middle point. It is not category-bound, like the rest of
        /// the coordinate drop-down.
        /// </summary>
        private void menuItemCalculateCoordinatesProjectByMiddlePoint_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateCoordinatesProjectByMiddlePoint_ClickTask(sender, e);
            });
        }
        #endregion
        #region T:private void menuItemCalculateCoordinatesProjectByEndPoint_Click ---> 1
        /// <summary>
        /// Last coordinate handler. It passes the click's arguments through unchanged.
        /// </summary>
        private void menuItemCalculateCoordinatesProjectByEndPoint_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemCalculateCoordinatesProjectByEndPoint_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #endregion
        #region Methods (SetFramingLocationMarkStart)
        #region T:private void menuItemSetFramingLocationMarkStart_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// The framing mark handlers sit under menuItemSetFramingLocationMarks. HideCommands hides
        /// that parent unless OST_StructuralFraming is among the form's categories, so these three
        /// can only be clicked on forms that show structural framing.
        /// </summary>
        private void menuItemSetFramingLocationMarkStart_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemSetFramingLocationMarkStart_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #region Methods (SetFramingLocationMark)
        #region T:private void menuItemSetFramingLocationMark_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Middle entry of the framing mark drop-down. Its forwarding matches the start variant.
        /// </summary>
        private void menuItemSetFramingLocationMark_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemSetFramingLocationMark_ClickTask(sender, e);
            });
        }
        #endregion 
        #endregion
        #region Methods (SetFramingLocationMarkEnd)
        #region T:private void menuItemSetFramingLocationMarkEnd_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// End variant. It is registered last of the three, after the plain mark command.
        /// </summary>
        private void menuItemSetFramingLocationMarkEnd_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemSetFramingLocationMarkEnd_ClickTask(sender, e);
            });
        }
        #endregion 
        #endregion
        #region Methods (Replace Host)
        #region Instances
        #region F:private void menuItemReplaceCurtainWall_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Its menu item is listed in CategoryCommands under OST_Walls, so it shows only while
        /// walls are among the form's categories.
        /// </summary>
        private void menuItemReplaceCurtainWall_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemReplaceCurtainWall_Click_Task(sender, e);
            });
        }
        #endregion
        #region F:private void menuItemReplaceDoor_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Bound to OST_Doors in CategoryCommands, like the swing direction command further down.
        /// </summary>
        private void menuItemReplaceDoor_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemReplaceDoor_Click_Task(sender, e);
            });
        }
        #endregion
        #region F:private void menuItemReplaceWindow_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Bound to OST_Windows, so its item is hidden on forms without windows.
        /// </summary>
        private void menuItemReplaceWindow_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                this.menuItemReplaceWindow_Click_Task(sender, e);
            });
        }
        #endregion
        #endregion
        #endregion
        #region Methods (Area)
        #region F:private void menuItemCalculateAreas_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Same RunTask forwarding as the other menu commands.
        /// </summary>
        private void menuItemCalculateAreas_Click(object sender, EventArgs e)
        {
            // Not category-bound, because CategoryCommands has no entry for
            // menuItemCalculateAreas, so the item shows for any set of categories.
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemCalculateAreas_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #region Methods (HostElementMarkTools)
        #region Methods (HostElementMarkTools / CopyHostElementMark)
        #region F:private void menuItemCopyHostElementMark_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// In the default order this command sits in the same group as the zone, elevation and
        /// orientation commands.
        /// </summary>
        private void menuItemCopyHostElementMark_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemCopyHostElementMark_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #region Methods (HostElementMarkTools / SetSwingDirection)
        #region F:private void menuItemSetSwingDirection_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Shares OST_Doors with the replace door command, so both items appear and disappear
        /// together.
        /// </summary>
        private void menuItemSetSwingDirection_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemSetSwingDirection_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #region Methods (HostElementMarkTools / SetOrientation)
        #region F:private void menuItemCalculateOrientation_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Separate from menuItemCalculateOrientationConf, which has its own handler below. Both
        /// sit in the same group of the default order.
        /// </summary>
        private void menuItemCalculateOrientation_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemCalculateOrientation_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #region Methods (HostElementMarkTools / SetHandFlip)
        #region F:private void menuItemWriteHandFlipOrientation_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Has no category restriction, so the item stays visible whatever categories the form
        /// holds.
        /// </summary>
        private void menuItemWriteHandFlipOrientation_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemWriteHandFlipOrientation_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #endregion
        #region Methods (ReplaceElementType)
        #region Instances
        #region F:private void menuItemReplaceType_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// This and the next two handlers share a menu group with the curtain wall, door and window
        /// replacements. Only those three are category-bound.
        /// </summary>
        private void menuItemReplaceType_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemReplaceType_ClickTask(sender, e);
            });
        }
        #endregion
        #region F:private void menuItemChangeType_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Forwards to a _ClickTask method, while the nested type handler below forwards to a
        /// _Click_Task method.
        /// </summary>
        private void menuItemChangeType_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemChangeType_ClickTask(sender, e);
            });
        }
        #endregion
        #region F:private void menuItemReplaceNestedType_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// The last handler of the type replacement group in the default order.
        /// </summary>
        private void menuItemReplaceNestedType_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemReplaceNestedType_Click_Task(sender, e);
            });
        }
        #endregion
        #endregion
        #endregion
        #region Methods (Orientation Conf.)
        #region Methods (CalculateOrientationConf)
        #region F:private void menuItemCalculateOrientationConf_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Placed right after menuItemCalculateOrientation in the default order.
        /// </summary>
        private void menuItemCalculateOrientationConf_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemCalculateOrientationConf_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #endregion
        #region Methods (Boundaries)
        #region Methods (DrawBoundaries)
        #region T:private void menuItemDrawAreaBoundaries_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// In the default order this command starts the group with the schedule and parameter
        /// commands, kept apart from row deletion by a separator.
        /// </summary>
        private void menuItemDrawAreaBoundaries_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemDrawAreaBoundaries_Click_Task(sender, e);
            });
        }
        #endregion
        #endregion
        #endregion
        #region Methods (Schedules)
        #region Methods (CreateSchedule)
        #region T:private void menuItemCreateSchedule_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Follows the area boundary command inside the same group of the default order.
        /// </summary>
        private void menuItemCreateSchedule_Click(object sender, EventArgs e)
        {
            this.RunTask
            (() =>
            {
                // Run task...
                this.menuItemCreateSchedule_ClickTask(sender, e);
            });
        }
        #endregion
        #endregion
        #endregion
        #region Methods (Parmeters)
        #region Methods (CreateSharedParams)
        #region F:private void menuItemCreateSharedParameters_Click
        /// <summary>
        /// Same RunTask forwarding as the other menu commands.
        /// </summary>
        private void menuItemCreateSharedParameters_Click(object sender, EventArgs e)
        {
            // Last command the controller registers. It is placed after the general parameter
            // creation form in the default order.
            this.RunTask
            (() =>
            {
                this.menuItemCreateSharedParameters_Click_Task(sender, e);
            });
        }
        #endregion
        #endregion
        #endregion
        #region Methods (Categories)
        #region F:private void toolStripButtonSelectCategories_ClickTask
        /// <summary>
        /// Opens the category chooser modally. Triggers are cleared only when the user confirms
        /// with OK, and cancelling leaves the current triggers as they are.
        /// </summary>
        private void toolStripButtonSelectCategories_ClickTask()
        {
            #region Initial values for modify elements categories
            // Initial values for modify elements categories
            ModifyElementsCategories categorySelector = new ModifyElementsCategories
            (
                this.DocumentHolder.UiApp
            );
            #endregion

            #region Show Dialog
            // Show Dialog
            if(DialogResult.OK == categorySelector.ShowDialog())
            {
                // Clear triggers
                this.ClearTriggers();

                // Debug
                DebugUtils.PrintAndLog
                (
                    "UcBidData. Clicked button of new categories chooser. " +
                    "Edited categories. Temporary deactivated triggers:",
                    false,
                    false
                );
            }
            #endregion
        }
        #endregion
        #endregion
        #region Triggers
        #region Triggers (Modification of categories selection)
        #region T:private void toolStripButtonSelectCategories_Click(object sender, EventArgs e) ---> 1
        /// <summary>
        /// Runs the category editing through RunTask, like the menu commands.
        /// </summary>
        private void toolStripButtonSelectCategories_Click(object sender, EventArgs e)
        {
            // The task takes no arguments, so unlike the menu handlers this one does not pass
            // sender and e on.
            this.RunTask
            (() =>
            {
                // Categories editing
                this.toolStripButtonSelectCategories_ClickTask();
            });
        }
        #endregion
        #endregion
        #region Triggers (Selection Changed)
        #region F:private void dataGridView_SelectionChanged(object sender, EventArgs e) ---> 2
        /// <summary>
        /// Runs on every grid selection change. It builds a fresh category selector, so the
        /// selection reflects the stored category choice at that moment rather than any cached
        /// list.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Holder of new categories
            ModifyElementsCategories categorySelector = new ModifyElementsCategories
            (
                this.DocumentHolder.UiApp
            );

            // List of new category names
            List<string> newCategoryNames = categorySelector.selectedCategories.Select(c => $"{c.Name}").ToList();

            // Debug
            DebugUtils.PrintAndLog($"UcBidData. Temporary turned off triggers to {String.Join(";", newCategoryNames)}");

            // Clear triggers
            this.ClearTriggers();
            // Calls the local function declared below. It captures categorySelector, so triggers
            // are registered again for the same categories that were just logged.
            addTriggerWithNowCategories();
            #region Local Functions
            #region F:void addTriggerWithNowCategories()
            // Re-registers the modeless trigger for the categories in this selector.
            void addTriggerWithNowCategories()
            {
                // Passes the add-in id, the current project document and the chosen categories, so
                // the watcher is scoped to those categories only.
                FenveRex.Extentions.BIDGUI.UpdateTriggers.BidDataFormModlessTriger.UpdateTriggerCategoriesHandler
                (
                    this.DocumentHolder.UiApp.Application.ActiveAddInId,
                    this.DocumentHolder.CurrentProjectDocument,
                    categorySelector.selectedCategories
                );
            }
            #endregion
            #endregion
        }
        #endregion
        #endregion
        #region Triggers (Cell Edition)
        #region F:private void dataGridView_CellValueChanged_Task
        /// <summary>
        /// Handles a cell edit. Triggers are cleared first so that writing marks does not fire the
        /// change watchers on the same elements. They are re-registered at the end from the
        /// category selection.
        /// </summary>
        private void dataGridView_CellValueChanged_Task
        (
            List<ElementAndParameterInfoList> elementsAndParameters,
            DataGridViewCellEventArgs e
        )
        {
            #region Try
            // Try
            try
            {
                // Clear triggers
                this.ClearTriggers();

                // ColumnName
                DataGridViewColumn dgvColumn = this.dataGridView.Columns[e.ColumnIndex];

                #region By Column
                // By Column
                if (dgvColumn.Name.Contains("Category") == true)
                {
                    // Cell
                    object cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

                    // Value
                    if ((cell as DataGridViewCell).Value != null)
                    {
                        // Upper-cased so the match against each element's value below ignores
                        // case, e.g. "doors" and "Doors" both match.
                        string cellValueString = (cell as DataGridViewCell).Value.ToString().ToUpper();

                        // The mark recalculation only matters when the grid has a classification
                        // column or one of the mark or BDI columns. With none of them there is
                        // nothing to recalculate.
                        if
                        (
                            (this.dataGridView.Columns.Contains(PN.CLASSIFICATION) == false)
                            &&
                            (this.dataGridView.Columns.Contains($"{PN.CLASSIFICATION}_WRITE") == false)
                            &&
                            (this.dataGridView.Columns.Contains(GN.HOST_ELEMENT_MARK) == false)
                            &&
                            (this.dataGridView.Columns.Contains(GN.WRITE_ELEMENT_MARK) == false)
                            &&
                            (this.dataGridView.Columns.Contains(GN.WRITE_BDI) == false)
                        )
                        {
                            // This return is inside try, so finally still registers the triggers
                            // again and undoes the clear above. The test reads the grid's columns
                            // rather than the edited row, so it gives the same result for any row.
                            return;
                        }

                        // Several rows can share the edited value, so every element whose own
                        // value matches the cell gets a recalculated mark.
                        foreach (ElementAndParameterInfoList elementAndParam in elementsAndParameters)
                        {
                            // Read per element because the value depends on that element's
                            // document, which can differ between rows.
                            string cellValueLocal = this.GetCellValue
                            (
                                (cell as DataGridViewCell),
                                elementAndParam.doc
                            );

                            // Elements with no value in this column cannot match and are skipped.
                            if (String.IsNullOrEmpty(cellValueLocal) == true)
                            {
                                // Tested before the comparison, so ToUpper is never called on a
                                // null local value.
                                continue;
                            }

                            // Only elements whose current value equals the edited cell text are
                            // recalculated. Case is ignored on both sides.
                            if (cellValueString != cellValueLocal.ToUpper())
                            {
                                // Example: with the cell edited to "Doors", an element reading
                                // "DOORS" or "doors" is recalculated, and one reading "Door" is
                                // skipped.
                                continue;
                            }

                            // The licence is checked before every write, inside the loop. A failed
                            // check stops the whole loop, not just this element.
                            bool preflight = Preflight
                            (
                                this.blockingLicence,
                                GN.EDIT_RVT_GENERAL,
                                this.DocumentHolder.CurrentProjectDocument
                            );
                            // Returning here leaves later matching elements unprocessed.
                            if (!preflight) return;

                            // Each element gets its own transaction, so an element written before
                            // a later failure keeps its change.
                            with_transaction
                            (
                                this.DocumentHolder.CurrentProjectDocument,
                                delegate
                                {
                                    // Recalculates the host element mark and orientation from the
                                    // element's current parameter values.
                                    HostElementMarkTools.CalculateByValueHostElementMarkAndOrientation
                                    (
                                            this.DocumentHolder.CurrentProjectDocument,
                                            elementAndParam.element
                                    );
                                }
                            );
                        }
                    }
                }
                #endregion

                #region By ColumnName (PN.CLASSIFICATION/"PN.CLASSIFICATION"_WRITE)
                // By ColumnName (PN.CLASSIFICATION/"PN.CLASSIFICATION"_WRITE)
                if
                (
                    (dgvColumn.Name.Contains(PN.CLASSIFICATION) == true)
                    ||
                    (dgvColumn.Name.Contains($"{PN.CLASSIFICATION}_WRITE") == true)
                )
                {
                    // Cell
                    object cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

                    // Value
                    if ((cell as DataGridViewCell).Value != null)
                    {
                        // Same case-insensitive comparison as the category branch, applied to the
                        // classification column.
                        string cellValueString = (cell as DataGridViewCell).Value.ToString().ToUpper();

                        // Mirror of the category check. An edited classification only matters when
                        // a category column or one of the mark or BDI columns is present.
                        if
                        (
                            (this.dataGridView.Columns.Contains(PN.CATEGORY) == false)
                            &&
                            (this.dataGridView.Columns.Contains($"{PN.CATEGORY}_WRITE") == false)
                            &&
                            (this.dataGridView.Columns.Contains(GN.HOST_ELEMENT_MARK) == false)
                            &&
                            (this.dataGridView.Columns.Contains(GN.WRITE_ELEMENT_MARK) == false)
                            &&
                            (this.dataGridView.Columns.Contains(GN.WRITE_BDI) == false)
                        )
                        {
                            // As in the category branch, this return still passes through finally,
                            // so the triggers come back even though nothing was written.
                            return;
                        }
                        // Same per-element match, licence check and transaction as the category
                        // branch.
                        foreach (ElementAndParameterInfoList elementAndParam in elementsAndParameters)
                        {
                            // The method never uses which row an element came from. Only whether
                            // its own value matches the edited cell decides.
                            String cellValueLocal = this.GetCellValue
                            (
                                (cell as DataGridViewCell),
                                elementAndParam.doc
                            );

                            // An empty value for one element skips only that element, and the loop
                            // goes on with the next.
                            if (String.IsNullOrEmpty(cellValueLocal) == true)
                            {
                                continue;
                            }

                            // Example: cell text "Wall" and an element value "wall" both become
                            // "WALL", so that element is recalculated.
                            if (cellValueString != cellValueLocal.ToUpper())
                            {
                                continue;
                            }

                            // Checked against CurrentProjectDocument, not elementAndParam.doc, so
                            // every element's check uses the same document.
                            bool preflight = Preflight
                            (
                                this.blockingLicence,
                                GN.EDIT_RVT_GENERAL,
                                this.DocumentHolder.CurrentProjectDocument
                            );
                            // The return happens inside try, so finally still registers the
                            // triggers again.
                            if (!preflight) return;

                            // The transaction and the recalculation both use
                            // CurrentProjectDocument, while the value comparison above used each
                            // element's own doc.
                            with_transaction
                            (
                                this.DocumentHolder.CurrentProjectDocument,
                                delegate
                                {
                                    HostElementMarkTools.CalculateByValueHostElementMarkAndOrientation
                                    (
                                            this.DocumentHolder.CurrentProjectDocument,
                                            elementAndParam.element
                                    );
                                }
                            );
                        }
                    }
                }
                #endregion

                #region By else
                // By else
                else
                {
                    // Paramter Info
                    ParameterInfo paramInfo = this.paramInfoList.FirstOrDefault(pI => pI.Name == dgvColumn.Name);

                    // Gets the schedulable fields of the parameter
                    var fieldMembership = this.fieldsForTemplate.Where
                    (
                        x =>
                        {
                            // Fields not backed by a parameter carry an invalid id and can never
                            // match a column.
                            if (x.ParameterId != ElementId.InvalidElementId)
                            {
                                // Matches on the integer id because the parameter info stores the
                                // id as an int.
                                return x.ParameterId.IntegerValue == paramInfo.ParameterId;
                            }
                            // The Where is deferred, so this lambda runs only when Count below
                            // enumerates the fields.
                            return false;
                        }
                    );

                    // A column with no schedulable field in the template ends the handler at this
                    // point.
                    if (fieldMembership.Count() == 0)
                    {
                        // The else pairs only with the classification test, so an edit in a
                        // category column that did not return early also reaches this lookup. In
                        // every case control then goes on to finally.
                        return;
                    }
                }
                #endregion

            }
            #endregion

            #region Catch
            // Catch
            catch (Exception ex)
            {
                // Debug
                DebugUtils.DebugExeption(ex);
            }
            #endregion

            #region Finally
            // Finally
            finally
            {
                // Debug
                DebugUtils.PrintAndLog($"UcBidData. Activated triggers...", false, false);

                // Triggers updating
                FenveRex.Extentions.BIDGUI.UpdateTriggers.BidDataFormModlessTriger.UpdateTriggerCategoriesHandler
                (
                    this.DocumentHolder.UiApp.Application.ActiveAddInId,
                    this.DocumentHolder.CurrentProjectDocument,
                    new ModifyElementsCategories
                    (
                        this.DocumentHolder.UiApp
                    ).selectedCategories
                );
            }
            #endregion
        }
        #endregion
        #endregion
        #endregion
    }
    #endregion
}
