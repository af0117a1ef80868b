/*
 * Adds a set of model-editing commands to the element browser's grid context menu and keeps one
 * transaction slot they all share. InitController must run first: it stores the browser,
 * application and document, hooks the menu's Opening event and builds the items, and all of them
 * read those fields. Each click passes its work to TaskExecutor. That work calls
 * StartTransactionForModeless, changes the model, then calls CommitModelessTransaction to commit
 * or roll back, and refreshes the browser after a change. AddMenuItemAfterItem and
 * RemoveDoubleSeparators are protected helpers for arranging the same menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands;
using FenveRex.Extentions.Utilities;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// The main piece of the common grid controller: it is joined to the element browser
    /// (InitController), puts its commands on the grid's context menu (InitalizeMenuCommands), shows
    /// each command only where it applies to the selected elements, and holds the transaction that a
    /// command opens when the browser's form is modeless.
    /// </summary>
    public partial class Modify2CommonCommandsCntroller
    {
        protected ElementBrowserModify2 _elementBrowser;
        protected UIApplication _uiApp;
        /// <summary>
        /// Read once in InitController; the transaction helpers read the active document again on
        /// each call.
        /// </summary>
        protected Document _document;
        public ContextMenuStrip GridContextMenu;
        // Subclasses clear it before InitController when their browser has no classification.
        protected bool createClassificationMenu = true;

        /// <summary>
        /// The transaction opened by StartTransactionForModeless, or null when none is open; only
        /// CommitModelessTransaction ends it and clears it.
        /// </summary>
        private Transaction _modelessTransaction;

        protected ToolStripSeparator menuItemSeparatorCommon;
        protected ToolStripMenuItem menuItemChangeType;
        protected ToolStripMenuItem menuItemReplaceElement;
        protected ToolStripMenuItem menuItemReplaceWindow;
        protected ToolStripMenuItem menuItemReplaceDoor;
        protected ToolStripMenuItem menuItemReplaceCurtainWall;
        protected ToolStripMenuItem menuItemChangeMaterial;
        protected ToolStripMenuItem menuItemReplaceNestedType;
        protected ToolStripMenuItem menuItemAllowWallJoinsAtEnd;
        protected ToolStripMenuItem menuItemDisallowWallJoinsAtEnd;
        protected ToolStripMenuItem menuItemWriteHandFlipOrientation;
        protected ToolStripMenuItem menuItemCalculateOrientation;
        protected ToolStripMenuItem menuItemSetSwingDirection;
        protected ToolStripMenuItem menuItemCalculateElevations;
        protected ToolStripMenuItem menuItemCreateAssembly;
        // The coordinates of the selected elements' points written to a text parameter (CalculateCoordinates)
        // and the zone of the selected elements (the browser's SetZone), as their handlers and names imply.
        protected ToolStripMenuItem menuItemCalculateCoordinates;
        protected ToolStripMenuItem menuItemSetZone;

        public virtual void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            // The fields are set before the items are built because the item handlers and
            // GridCommon_Opening use them.
            _elementBrowser = elementBrowser;
            _uiApp = elementBrowser.uiApp;
            _document = _uiApp.ActiveUIDocument.Document;
            GridContextMenu = elementBrowser.bidBrowser.GridContextMenu;
            // Each InitController call attaches another Opening handler and adds another set of
            // items, so it is meant to run once per menu.
            GridContextMenu.Opening += new CancelEventHandler(GridCommon_Opening);
            InitalizeMenuCommands();
            AfterInitalizeMenuCommands();
        }

        public virtual void InitalizeMenuCommands()
        {
            menuItemSeparatorCommon = new ToolStripSeparator();
            menuItemSeparatorCommon.Name = "menuItemSeparatorCommon";
            menuItemChangeType = NewMenuItem("menuItemChangeType", menuItemChangeType_Click);
            menuItemReplaceElement = NewMenuItem("menuItemReplaceElement", menuItemReplaceType_Click);
            menuItemReplaceWindow = NewMenuItem("menuItemReplaceWindow", ReplaceWindowClick);
            menuItemReplaceDoor = NewMenuItem("menuItemReplaceDoor", ReplaceDoorClick);
            menuItemReplaceCurtainWall = NewMenuItem("menuItemReplaceCurtainWall", ReplaceCurtainWallClick);
            menuItemChangeMaterial = NewMenuItem("menuItemChangeMaterial", menuItemChangeMaterial_Click);
            // The nested-type and elevation items come from their commands' GetToolStripItem and
            // only get their click handler here.
            menuItemReplaceNestedType = ReplaceNestedTypeCommand.GetToolStripItem();
            menuItemReplaceNestedType.Click += menuItemReplaceNestedType_Click;
            menuItemAllowWallJoinsAtEnd = NewMenuItem("menuItemAllowWallJoinsAtEnd", menuItemAllowWallJoinsAtEnd_Click);
            menuItemDisallowWallJoinsAtEnd = NewMenuItem("menuItemDisallowWallJoinsAtEnd", menuItemDisallowWallJoinsAtEnd_Click);
            menuItemWriteHandFlipOrientation = NewMenuItem("menuItemWriteHandFlipOrientation", menuItemWriteHandFlipOrientation_Click);
            menuItemCalculateOrientation = NewMenuItem("menuItemCalculateOrientation", menuItemCalculateOrientation_Click);
            menuItemSetSwingDirection = NewMenuItem("menuItemSetSwingDirection", menuItemSetSwingDirection_Click);
            menuItemCalculateElevations = CalculateElevationFromHostLevelCommand.GetToolStripItem();
            menuItemCalculateElevations.Name = "menuItemCalculateElevations";
            menuItemCalculateElevations.Click += menuItemCalculateElevations_Click;
            menuItemCreateAssembly = NewMenuItem("menuItemCreateAssembly", _elementBrowser.bidBrowser.menuItemCreateAssembly_Click);
            // The parent item has no click action of its own; its submenu holds one entry for each
            // CurveCalculationtype value.
            menuItemCalculateCoordinates = NewMenuItem("menuItemCalculateCoordinates", null);
            foreach (CalculateCoordinates.CurveCalculationtype pointType in Enum.GetValues(typeof(CalculateCoordinates.CurveCalculationtype)))
            {
                // Each entry's name, which is also its localization key, ends with the point type.
                // Each lambda captures its own pointType, because a foreach variable is new on
                // every iteration.
                menuItemCalculateCoordinates.DropDownItems.Add(NewMenuItem("menuItemCalculateCoordinates" + pointType,
                    (sender, e) => TaskExecutor.ExecuteTaskModalOrModless(() => CalculateCoordinates(pointType))));
            }
            menuItemSetZone = NewMenuItem("menuItemSetZone", _elementBrowser.menuItemSetZone_Click);

            // AddRange appends these items in this order after the items the menu already holds,
            // with the separator dividing the two groups.
            GridContextMenu.Items.AddRange(new ToolStripItem[] {
                menuItemSeparatorCommon,
                menuItemChangeType,
                menuItemReplaceElement,
                menuItemReplaceWindow,
                menuItemReplaceDoor,
                menuItemReplaceCurtainWall,
                menuItemChangeMaterial,
                menuItemReplaceNestedType,
                menuItemAllowWallJoinsAtEnd,
                menuItemDisallowWallJoinsAtEnd,
                menuItemWriteHandFlipOrientation,
                menuItemCalculateOrientation,
                menuItemSetSwingDirection,
                menuItemCalculateElevations,
                menuItemCalculateCoordinates,
                menuItemSetZone,
                menuItemCreateAssembly });
        }

        private static ToolStripMenuItem NewMenuItem(string name, EventHandler click)
        {
            var item = new ToolStripMenuItem();
            item.Name = name;
            // The item's name doubles as the key of its localized text.
            item.Size = new System.Drawing.Size(203, 22);
            item.Text = Localization.GetString(name);
            item.Click += click;
            return item;
        }

        /// <summary>
        /// Each command shows only where it applies to the selected elements (and, for the
        /// column commands, to the first selected column).
        /// </summary>
        private void GridCommon_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                // Visibility is recomputed on every opening from the current selection. An
                // exception is logged, leaves the items as already set, and does not cancel the
                // opening.
                List<Element> selectedElements = _elementBrowser.GetSelectedElements();
                bool any = selectedElements.Count > 0;
                Autodesk.Revit.DB.Family family;
                // Without a selection, every item that depends on elements is hidden; any is
                // tested first, so the checks never receive an empty list.
                menuItemChangeType.Visible = any && CheckIfChangeTypeIsAvailable(selectedElements, out family);
                menuItemReplaceElement.Visible = any && CheckIfChangeTypeIsAvailable(selectedElements);
                menuItemReplaceWindow.Visible = any && SetReplaceWindowVisible(selectedElements, _uiApp);
                menuItemReplaceDoor.Visible = any && SetReplaceDoorVisible(selectedElements, _uiApp);
                menuItemReplaceCurtainWall.Visible = any && selectedElements.All(el => el is Wall);
                List<DataGridViewColumn> columns = _elementBrowser.GetSelectedColumns();
                // The material item depends on the first selected element; both column items need
                // a selected column and use only the first one.
                menuItemChangeMaterial.Visible = any && columns.Count > 0 && Check4Material(selectedElements[0]);
                menuItemReplaceNestedType.Visible = any && columns.Count > 0 && ReplaceNestedTypeCommand.IsAvailable(selectedElements, columns[0].Name);
                // The wall-join items depend only on GetSelectwedWalls, not on the any test.
                bool walls = GetSelectwedWalls().Count > 0;
                menuItemAllowWallJoinsAtEnd.Visible = walls;
                menuItemDisallowWallJoinsAtEnd.Visible = walls;
                bool instances = any && selectedElements.All(el => el is FamilyInstance);
                menuItemWriteHandFlipOrientation.Visible = instances;
                // OrientationServices takes walls as well as family instances.
                menuItemCalculateOrientation.Visible = any && selectedElements.All(el => el is FamilyInstance || el is Wall);
                menuItemSetSwingDirection.Visible = instances;
                // These commands need only some selection.
                menuItemCalculateElevations.Visible = any;
                menuItemCreateAssembly.Visible = any;
                menuItemCalculateCoordinates.Visible = any;
                menuItemSetZone.Visible = any;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" Modify2CommonCommandsCntroller GridCommon_Opening ", ex);
            }
        }

        private void menuItemChangeMaterial_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => { menuItemChangeMaterial_ClickTask(sender, e); });
        }

        private void menuItemChangeMaterial_ClickTask(object sender, EventArgs e)
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            List<DataGridViewColumn> columns = _elementBrowser.GetSelectedColumns();
            if (selectedElements.Count == 0 || columns.Count == 0)
                return;
            // committed controls the finally block: when ChangeMaterial returns no material name,
            // or an exception occurs, the transaction is rolled back.
            bool committed = false;
            try
            {
                StartTransactionForModeless(Localization.GetString("menuItemChangeMaterial"));
                string newMaterialName = ChangeMaterial(selectedElements[0], columns[0], selectedElements);
                if (!string.IsNullOrEmpty(newMaterialName))
                {
                    committed = true;
                    // The transaction is closed before RefreshDataHEAVY is called.
                    CommitModelessTransaction(false);
                    _elementBrowser.RefreshDataHEAVY(false, false);
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" Modify2CommonCommandsCntroller ChangeMaterial ", ex);
            }
            finally
            {
                if (!committed)
                    CommitModelessTransaction(true);
            }
        }

        private void menuItemReplaceNestedType_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() =>
            {
                // changed starts false, so an exception inside ReplaceNestedType leads to a
                // rollback in the finally block; the exception itself is not caught here.
                bool changed = false;
                try
                {
                    StartTransactionForModeless(Localization.GetString("menuItemReplaceNestedType"));
                    changed = ReplaceNestedTypeCommand.ReplaceNestedType(_uiApp, _elementBrowser.bidBrowser.DataGridView);
                }
                finally
                {
                    CommitModelessTransaction(!changed);
                }
                // The browser is refreshed only after a change, and only once the transaction is
                // closed.
                if (changed)
                    _elementBrowser.RefreshDataHEAVY(false, false);
            });
        }

        private void menuItemCalculateElevations_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => { menuItemCalculateElevations_ClickTask(sender, e); });
        }

        /// <summary>
        /// Writes the elements' heights above their hosts' levels into the parameter of the selected
        /// column, or of the one the user names when the column is the host's; one selected row
        /// stands for all the elements of its category.
        /// </summary>
        private void menuItemCalculateElevations_ClickTask(object sender, EventArgs e)
        {
            Category category = null;
            string parameterName = string.Empty;
            List<Element> elements = new List<Element>();
            DataGridView dataGridView = _elementBrowser.bidBrowser.DataGridView;
            bool isHost = false;
            // This grid check runs before any transaction is started, so returning here leaves
            // nothing open.
            if (!CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out isHost, ref category, ref parameterName, ref elements, ref dataGridView, _document, StorageType.Double))
                return;
            try
            {
                StartTransactionForModeless(Localization.GetString("menuItemCalculateElevations"));
                // For a host column, the user picks a length parameter of the category as the
                // destination.
                if (isHost)
                    parameterName = SortMark.InstaceTextParametersGetter.GetParameter(_document, category, "", ParameterType.Length, "", 0, 0, false, false);
                if (!string.IsNullOrWhiteSpace(parameterName))
                {
                    // The elements are re-read from the browser's selection, replacing those the
                    // grid check returned.
                    elements = _elementBrowser.GetSelectedElements();
                    if (elements.Count == 1 && category != null)
                        elements = _elementBrowser.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
                    CalculateElevationFromHostLevelCommand.CalculateElevation(elements, parameterName, StorageType.Double);
                    // The destination is registered and selected as a browser column so the light
                    // refresh can show it.
                    _elementBrowser.AddToAllParametersIfNeeded(parameterName, elements);
                    _elementBrowser.AddToSelectedParameters(parameterName);
                    _elementBrowser.RefreshDataLIGHT(parameterName, null, true, true, false);
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" Modify2CommonCommandsCntroller CalculateElevations ", ex);
            }
            finally
            {
                // The transaction is always committed, so values written before an exception are
                // kept.
                CommitModelessTransaction(false);
            }
        }

        /// <summary>
        /// Puts item right after the item after (at the end when after is not on the menu).
        /// </summary>
        protected void AddMenuItemAfterItem(ToolStripItem item, ToolStripItem after)
        {
            // IndexOf gives -1 for an item not on the menu. For example, with items A, B, C and
            // after set to B, the index is 1 and the item goes to position 2, giving A, B, item,
            // C.
            int index = after == null ? -1 : GridContextMenu.Items.IndexOf(after);
            if (index < 0)
                GridContextMenu.Items.Add(item);
            else
                GridContextMenu.Items.Insert(index + 1, item);
        }

        /// <summary>
        /// Hides a visible separator that follows another visible separator, or that begins or ends
        /// the visible items.
        /// </summary>
        protected void RemoveDoubleSeparators()
        {
            // The last item kept visible so far, or null before the first one.
            ToolStripItem previous = null;
            foreach (ToolStripItem item in GridContextMenu.Items)
            {
                // Separators hidden by an earlier call are shown again, so each call decides
                // again.
                if (item is ToolStripSeparator)
                    item.Visible = true;
            }
            foreach (ToolStripItem item in GridContextMenu.Items)
            {
                // Unavailable items are skipped as if they were absent, except for the separators
                // just made visible.
                if (!item.Available && !(item is ToolStripSeparator && item.Visible))
                    continue;
                // Example: separator, A, separator, separator, B, separator leaves A, separator,
                // B. The first separator has nothing before it, the fourth follows a separator,
                // and the last is hidden after the loop.
                if (item is ToolStripSeparator && (previous == null || previous is ToolStripSeparator))
                {
                    item.Visible = false;
                    continue;
                }
                previous = item;
            }
            if (previous is ToolStripSeparator)
                previous.Visible = false;
        }

        /// <summary>
        /// A command changes the model inside its own transaction only when the browser's form is
        /// modeless; in a modal form the command that opened it holds the document.
        /// </summary>
        protected void StartTransactionForModeless(string transactionName)
        {
            // The browser's dialogs, modal or not, run outside the command's transactions (Runner):
            // a command opens its own unless the document already has one open.
            if (_uiApp.ActiveUIDocument.Document.IsModifiable)
                return;
            // A transaction this controller already started is reused, so a second start within
            // one command does not nest.
            if (_modelessTransaction != null && _modelessTransaction.GetStatus() == TransactionStatus.Started)
                return;
            _modelessTransaction = TransactionUtilities.Start(_uiApp.ActiveUIDocument.Document, transactionName);
        }

        protected void CommitModelessTransaction(bool rollback)
        {
            // Nothing is ended when the document already had a transaction at the start, or when
            // an earlier call already ended it; the rollback flag is then ignored.
            if (_modelessTransaction == null || _modelessTransaction.GetStatus() != TransactionStatus.Started)
                return;
            if (rollback)
                TransactionUtilities.RollBack(_modelessTransaction);
            else
                TransactionUtilities.Commit(_modelessTransaction);
            // Clearing the slot lets the next command open a new transaction.
            _modelessTransaction = null;
        }
    }
}
