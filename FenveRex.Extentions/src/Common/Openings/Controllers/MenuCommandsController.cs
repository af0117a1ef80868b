/*
 * Builds the right-click menus of an element browser, one strip for its tree view and items merged
 * into the inherited grid menu, and enables or hides their commands from the change type of the
 * current selection. Process, agree and undo clicks gather OpeningInfo objects from the selected
 * grid rows or from the selected node's subtree. They prompt for an opening family type when an
 * opening UID has no element in the active document, call OpeningsManagerWALL, and rebuild the
 * tree. The comparingNeededWithReal flag picks which commands the Opening handlers offer.
 * InitalizeMenuCommands must run once before either menu opens, because every handler reads the
 * item fields it creates.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using NordeMex.GlobalConstants;
using NordeMex.Utilities;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Windows.Forms;
using SelvaRa;
using System.Linq;
using MessageBox = FenveRex.Extentions.Utilities.MessageBoxUtilities;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls;
using System.Text;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using System.Data;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.Controls.Modify3.Classes;
using FenveRex.Extentions.Forms;
using TreeViewTag = FenveRex.Extentions.Common.Controls.Modify3.Classes.TreeViewTag;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;
using Field = FenveRex.Extentions.Common.Controls.DataSerializations.Field;
using Group = FenveRex.Extentions.Common.Controls.DataSerializations.Group;
using ModifyModlessFormControls = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace FenveRex.Extentions.Common.Openings.Controllers
{
    /// <summary>
    /// GridContextMenu, _elementBrowser and groupingFileName are used here but not declared in this
    /// class, so they come from the base controller. All menu work goes through them.
    /// </summary>
    public class MenuCommandsController : Modify2CommonCommandsCntroller
    {
        /// <summary>
        /// Items whose names end in 4DataTable live on the grid menu, and items ending in 4TreeView
        /// live on treeContextMenuStrip. Every item field stays null until InitalizeMenuCommands
        /// assigns it.
        /// </summary>
        System.Windows.Forms.ToolStripMenuItem menuItemProccessTree4DataTable;
        System.Windows.Forms.ToolStripMenuItem menuItemProccessTree4TreeView;

        System.Windows.Forms.ToolStripMenuItem menuItemRefreshElementInterferenceInTree;
        System.Windows.Forms.ToolStripMenuItem menuItemRefreshAllInterferenceInTree;
        /// <summary>
        /// These three tree-menu items only forward to _elementBrowser._bem and pass no node or row
        /// with the call.
        /// </summary>
        System.Windows.Forms.ToolStripMenuItem menuItemShowElementById;
        System.Windows.Forms.ToolStripMenuItem menuItemIsolateSelectedElementsInActiveView;
        System.Windows.Forms.ToolStripMenuItem menuItemUnhideHiddenElements;

        /// <summary>
        /// The check mark on this item is recomputed on every tree-menu opening from the type of
        /// the active tree controller.
        /// </summary>
        System.Windows.Forms.ToolStripMenuItem menuItemReverseSort;
        System.Windows.Forms.ToolStripMenuItem menuItemAgreeWithChanges4TreeView;
        System.Windows.Forms.ToolStripMenuItem menuItemAgreeWithChanges4DataTable;
        System.Windows.Forms.ToolStripMenuItem menuItemUndoChanges4TreeView;
        System.Windows.Forms.ToolStripMenuItem menuItemUndoChanges4DataTable;
        System.Windows.Forms.ToolStripMenuItem menuItemRefreshChanges4treeView;
        System.Windows.Forms.ToolStripMenuItem menuItemRefreshChanges4Datatable;

        /// <summary>
        /// Both refresh items, the one on the tree and the one on the grid, invoke this delegate
        /// with true. When no caller has assigned it, a refresh click does nothing.
        /// </summary>
        public Action<bool> RefreshChanges;

        /// <summary>
        /// Read by both Opening handlers. True offers process and hides agree/undo on changed
        /// selections, and false offers agree/undo and disables process. Nothing in this class
        /// assigns it after construction.
        /// </summary>
        public bool comparingNeededWithReal = true;

        /// <summary>
        /// The strip created by this initializer is replaced in InitalizeMenuCommands, so only the
        /// strip built there receives items and handlers.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip treeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();

        /// <summary>
        /// No menu setup happens here. A new instance has all item fields null until
        /// InitalizeMenuCommands runs.
        /// </summary>
        public MenuCommandsController()
        {

        }

        /// <summary>
        /// Each call inserts new grid items and attaches the Opening and MouseUp handlers again, so
        /// calling it twice would duplicate menu entries and run every handler twice. A failure
        /// partway leaves the later item fields null, because the catch blocks swallow it.
        /// </summary>
        public override void InitalizeMenuCommands()
        {
            try
            {
                // The inherited calculate and copy items are hidden only when the lookup finds
                // them. A null result leaves the grid menu unchanged.
                ToolStripMenuItem menuItemCalculateValue = GuiControlUtils.GetToolStripMenuItemByName(GridContextMenu.Items, "miCalculateValue");
                if (menuItemCalculateValue != null)
                    menuItemCalculateValue.Visible = false;
                ToolStripMenuItem menuItemCopyValue = GuiControlUtils.GetToolStripMenuItemByName(GridContextMenu.Items, "menuItemCopyValue");
                if (menuItemCopyValue != null)
                    menuItemCopyValue.Visible = false;

                try
                {
                    // A fresh strip is created here, so the tree menu always starts empty before
                    // the items below are appended.
                    treeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();

                    // Tree menu order after this method: process, separator, agree, undo, refresh,
                    // separator, reverse sort, separator, show, isolate, unhide.
                    this.menuItemProccessTree4TreeView = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemProccessTree4TreeView.Name = "menuItemProccessTree4treeView";
                    this.menuItemProccessTree4TreeView.Size = new System.Drawing.Size(203, 22);
                    // The tree and grid variants of each command read the same localization key,
                    // so both menus show identical captions.
                    this.menuItemProccessTree4TreeView.Text = SelvaRa.Localization.GetString("menuItemProccessTree");
                    this.menuItemProccessTree4TreeView.Click += new System.EventHandler(this.menuItemProccessTree4TreeView_Click);
                    this.treeContextMenuStrip.Items.Add(this.menuItemProccessTree4TreeView);


                    this.treeContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());

                    this.menuItemAgreeWithChanges4TreeView = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemAgreeWithChanges4TreeView.Name = "menuItemAgreeWithChanges4TreeView";
                    this.menuItemAgreeWithChanges4TreeView.Size = new System.Drawing.Size(203, 22);
                    this.menuItemAgreeWithChanges4TreeView.Text = SelvaRa.Localization.GetString("menuItemAgreeWithChanges4TreeView");
                    this.menuItemAgreeWithChanges4TreeView.Click += new System.EventHandler(this.menuItemAgreeWithChanges4TreeView_Click);
                    this.treeContextMenuStrip.Items.Add(this.menuItemAgreeWithChanges4TreeView);

                    this.menuItemUndoChanges4TreeView = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemUndoChanges4TreeView.Name = "menuItemUndoChanges4TreeView";
                    this.menuItemUndoChanges4TreeView.Size = new System.Drawing.Size(203, 22);
                    this.menuItemUndoChanges4TreeView.Text = SelvaRa.Localization.GetString("menuItemUndoChanges4TreeView");
                    this.menuItemUndoChanges4TreeView.Click += new System.EventHandler(this.menuItemUndoChanges4TreeView_Click);
                    this.treeContextMenuStrip.Items.Add(this.menuItemUndoChanges4TreeView);

                    // This item and the grid refresh item share menuItemRefreshChanges_Click, so
                    // they behave the same whichever menu is used.
                    this.menuItemRefreshChanges4treeView = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemRefreshChanges4treeView.Name = "menuItemRefreshChanges";
                    this.menuItemRefreshChanges4treeView.Size = new System.Drawing.Size(203, 22);
                    this.menuItemRefreshChanges4treeView.Text = SelvaRa.Localization.GetString("menuItemRefreshChanges");
                    this.menuItemRefreshChanges4treeView.Click += new System.EventHandler(this.menuItemRefreshChanges_Click);
                    this.treeContextMenuStrip.Items.Add(this.menuItemRefreshChanges4treeView);


                    // This separator closes the change commands. The view commands are appended
                    // after the grid items have been inserted.
                    this.treeContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());

                    // The grid items are built next. They are inserted at index 0 of the inherited
                    // GridContextMenu rather than appended, so they sit above its existing
                    // entries.
                    this.menuItemUndoChanges4DataTable = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemUndoChanges4DataTable.Name = "menuItemUndoChanges4DataTable";
                    this.menuItemUndoChanges4DataTable.Size = new System.Drawing.Size(203, 22);
                    // The grid undo item reuses the tree undo key, so its caption matches the tree
                    // menu.
                    this.menuItemUndoChanges4DataTable.Text = SelvaRa.Localization.GetString("menuItemUndoChanges4TreeView");
                    this.menuItemUndoChanges4DataTable.Click += new System.EventHandler(this.menuItemUndoChanges4DataTable_Click);
                    // Each Insert(0, ...) pushes earlier items down, so the grid menu ends up in
                    // reverse order of insertion: process, separator, refresh, separator, agree,
                    // undo, then the inherited items.
                    this.GridContextMenu.Items.Insert(0, this.menuItemUndoChanges4DataTable);

                    this.menuItemAgreeWithChanges4DataTable = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemAgreeWithChanges4DataTable.Name = "menuItemAgreeWithChanges4DataTable";
                    this.menuItemAgreeWithChanges4DataTable.Size = new System.Drawing.Size(203, 22);
                    this.menuItemAgreeWithChanges4DataTable.Text = SelvaRa.Localization.GetString("menuItemAgreeWithChanges4TreeView");
                    this.menuItemAgreeWithChanges4DataTable.Click += new System.EventHandler(this.menuItemAgreeWithChanges4DataTable_Click);
                    // Inserted after the undo item at index 0, so agree appears above undo in the
                    // grid menu.
                    this.GridContextMenu.Items.Insert(0, this.menuItemAgreeWithChanges4DataTable);


                    // This separator ends up between refresh and the agree/undo pair once all the
                    // insertions are done.
                    this.GridContextMenu.Items.Insert(0, new System.Windows.Forms.ToolStripSeparator());

                    this.menuItemRefreshChanges4Datatable = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemRefreshChanges4Datatable.Name = "menuItemRefreshChanges4Datatable";
                    this.menuItemRefreshChanges4Datatable.Size = new System.Drawing.Size(203, 22);
                    this.menuItemRefreshChanges4Datatable.Text = SelvaRa.Localization.GetString("menuItemRefreshChanges");
                    this.menuItemRefreshChanges4Datatable.Click += new System.EventHandler(this.menuItemRefreshChanges_Click);
                    this.GridContextMenu.Items.Insert(0, this.menuItemRefreshChanges4Datatable);

                    this.GridContextMenu.Items.Insert(0, new System.Windows.Forms.ToolStripSeparator());

                    this.menuItemProccessTree4DataTable = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemProccessTree4DataTable.Name = "menuItemProccessTree";
                    this.menuItemProccessTree4DataTable.Size = new System.Drawing.Size(203, 22);
                    this.menuItemProccessTree4DataTable.Text = SelvaRa.Localization.GetString("menuItemProccessTree");
                    this.menuItemProccessTree4DataTable.Click += new System.EventHandler(this.menuItemProccessTree4DataTable_Click);
                    // Inserted last at index 0, so this item ends up at the very top of the grid
                    // context menu.
                    this.GridContextMenu.Items.Insert(0, this.menuItemProccessTree4DataTable);



                    // Starts checked, but cmGridTreeView_Opening overwrites Checked before the
                    // user can see it.
                    this.menuItemReverseSort = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemReverseSort.Checked = true;
                    this.menuItemReverseSort.Name = "menuItemReverseSort";
                    this.menuItemReverseSort.Size = new System.Drawing.Size(203, 22);
                    this.menuItemReverseSort.Text = SelvaRa.Localization.GetString("menuItemReverseOrdering");
                    this.menuItemReverseSort.Click += new System.EventHandler(this.menuItemReverseSort_Click);
                    this.treeContextMenuStrip.Items.Add(this.menuItemReverseSort);

                    this.treeContextMenuStrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());

                    this.menuItemShowElementById = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemShowElementById.Name = "menuItemShowElementById";
                    this.menuItemShowElementById.Tag = "menuItemShowElementById";
                    this.menuItemShowElementById.Size = new System.Drawing.Size(203, 22);
                    this.menuItemShowElementById.Text = SelvaRa.Localization.GetString("menuItemShowElementById");
                    this.menuItemShowElementById.Click += new System.EventHandler(this.menuItemShowElementById_Click);
                    this.treeContextMenuStrip.Items.Add(this.menuItemShowElementById);

                    this.menuItemIsolateSelectedElementsInActiveView = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemIsolateSelectedElementsInActiveView.Name = "menuItemIsolateSelectedElementsInActiveView";
                    this.menuItemIsolateSelectedElementsInActiveView.Tag = "menuItemIsolateSelectedElementsInActiveView";
                    this.menuItemIsolateSelectedElementsInActiveView.Size = new System.Drawing.Size(203, 22);
                    this.menuItemIsolateSelectedElementsInActiveView.Text = SelvaRa.Localization.GetString("menuItemIsolateSelectedElementsInActiveView");
                    this.menuItemIsolateSelectedElementsInActiveView.Click += new System.EventHandler(this.menuItemIsolateSelectedElementsInActiveView_Click);
                    this.treeContextMenuStrip.Items.Add(this.menuItemIsolateSelectedElementsInActiveView);

                    this.menuItemUnhideHiddenElements = new System.Windows.Forms.ToolStripMenuItem();
                    this.menuItemUnhideHiddenElements.Name = "menuItemUnhideHiddenElements";
                    this.menuItemUnhideHiddenElements.Tag = "menuItemUnhideHiddenElements";
                    this.menuItemUnhideHiddenElements.Size = new System.Drawing.Size(203, 22);
                    this.menuItemUnhideHiddenElements.Text = SelvaRa.Localization.GetString("menuItemUnhideHiddenElements");
                    this.menuItemUnhideHiddenElements.Click += new System.EventHandler(this.menuItemUnhideHiddenElements_Click);
                    this.treeContextMenuStrip.Items.Add(this.menuItemUnhideHiddenElements);

                    // Both strips recompute their item states on every opening, so Enabled and
                    // Visible always reflect the selection at that moment.
                    this.treeContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.cmGridTreeView_Opening);
                    this.GridContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.cmGrid_Opening);

                    // The tree menu is shown only from treeViewMouseUp. Without this subscription
                    // it would never appear.
                    _elementBrowser.bidBrowser.TreeView.MouseUp += new MouseEventHandler(treeViewMouseUp);
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Never cancels the opening. It only sets states. Because the handler is attached through
        /// this virtual method, a subclass override runs in its place.
        /// </summary>
        public virtual void cmGridTreeView_Opening(object sender, EventArgs e)
        {
            try
            {
                // The try guards the case where the item or the browser's controller is not yet
                // available. The check mark then keeps its last value.
                try { menuItemReverseSort.Checked = (_elementBrowser.bidBrowser.treeViewController is OpeningsTreeViewReverse); }
                catch { }

                // With no data rows, both menus are disabled as a whole, not just item by item.
                // Either Opening handler can toggle both strips.
                if (_elementBrowser._dataTable != null && _elementBrowser._dataTable.Rows.Count > 0)
                {
                    // Enabling both strips here undoes any earlier disable caused by an empty
                    // table, whichever menu set it.
                    treeContextMenuStrip.Enabled = true;

                    GridContextMenu.Enabled = true;

                    // The tree menu state depends on whether the selected node, one of its direct
                    // children, or any ancestor is a change-type node. Grandchildren and deeper
                    // descendants are not checked here.
                    bool hasNodeChanged = HasNodeChangedElements(_elementBrowser.bidBrowser.TreeView.SelectedNode);
                    if (hasNodeChanged)
                    {
                        // When comparing needed with real, only process and refresh are offered
                        // and agree/undo are hidden. Once they are hidden here, they stay hidden
                        // on later openings, because nothing in this class sets Visible back to
                        // true.
                        if (comparingNeededWithReal)
                        {
                            // Example with comparingNeededWithReal true and a changed node
                            // selected: process is enabled, and agree and undo are disabled and
                            // hidden.
                            menuItemProccessTree4TreeView.Enabled = true;
                            menuItemAgreeWithChanges4TreeView.Enabled = false;
                            menuItemUndoChanges4TreeView.Enabled = false;

                            menuItemRefreshChanges4treeView.Visible = true;
                            menuItemAgreeWithChanges4TreeView.Visible = false;
                            menuItemUndoChanges4TreeView.Visible = false;


                        }
                        else
                        {
                            // The inverse of the branch above: process is off and agree/undo are
                            // on. Visible is not set here.
                            menuItemProccessTree4TreeView.Enabled = false;
                            menuItemAgreeWithChanges4TreeView.Enabled = true;
                            menuItemUndoChanges4TreeView.Enabled = true;
                        }
                    }
                    else
                    {
                        // Without changed elements, only process is disabled. Agree/undo keep
                        // whatever Enabled state an earlier opening left them in.
                        menuItemProccessTree4TreeView.Enabled = false;
                    }
                }
                else
                {
                    // A null table or zero rows gives the same outcome as in cmGrid_Opening: both
                    // strips disabled.
                    treeContextMenuStrip.Enabled = false;
                    GridContextMenu.Enabled = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// Mirrors the tree handler for the grid. It has no exception guard, does not update the
        /// reverse-sort check mark, and takes its decision from selected cells rather than from the
        /// tree node.
        /// </summary>
        public virtual void cmGrid_Opening(object sender, EventArgs e)
        {
            if (_elementBrowser._dataTable != null && _elementBrowser._dataTable.Rows.Count > 0)
            {
                treeContextMenuStrip.Enabled = true;

                GridContextMenu.Enabled = true;

                // Change types come from the grid's selected cells, so a row counts once however
                // many of its cells are selected.
                List<ElementChangeType> changeTypes = GetSelectedChangeTypes();
                // Example: two selected rows, one with an unchanged type and one with a changed
                // type, give true. With no change-type column, the list is empty and the result is
                // false.
                bool isChangeNeeded = IsChangeNeeded(changeTypes);
                if (isChangeNeeded)
                {
                    if (comparingNeededWithReal)
                    {
                        menuItemProccessTree4DataTable.Enabled = true;
                        menuItemAgreeWithChanges4DataTable.Enabled = false;
                        menuItemUndoChanges4DataTable.Enabled = false;

                        // Unlike the tree handler, this branch leaves the grid refresh item's
                        // visibility untouched.
                        menuItemAgreeWithChanges4DataTable.Visible = false;
                        menuItemUndoChanges4DataTable.Visible = false;
                    }
                    else
                    {
                        menuItemProccessTree4DataTable.Enabled = false;
                        menuItemAgreeWithChanges4DataTable.Enabled = true;
                        menuItemUndoChanges4DataTable.Enabled = true;
                    }
                }
                else
                {
                    // As in the tree handler, agree/undo keep their previous Enabled state when
                    // the selection has no changes.
                    menuItemProccessTree4DataTable.Enabled = false;
                }
            }
            else
            {
                treeContextMenuStrip.Enabled = false;
                GridContextMenu.Enabled = false;
            }
        }

        /// <summary>
        /// Holds the node hit by the latest right-click. It becomes null when that click hit empty
        /// space, and it is not cleared afterwards. ContextMenuStrip_Opening compares it with the
        /// current selection.
        /// </summary>
        private System.Windows.Forms.TreeNode foundNode;

        private void treeViewMouseUp(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The tree menu is shown by hand on right mouse-up rather than through
            // TreeView.ContextMenuStrip. The clicked node is selected first so that the Opening
            // handler and the click handlers act on that node.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Select the node at the mouse position when right button clicked.
                foundNode = _elementBrowser.bidBrowser.TreeView.GetNodeAt(e.X, e.Y);
                // The point is in the tree's client coordinates, which is what Show(control,
                // point) expects, so the menu opens at the cursor.
                System.Drawing.Point Pt = new System.Drawing.Point(e.X, e.Y);

                // A right-click on empty space, where no node is hit, shows no menu.
                if (foundNode != null)
                {
                    _elementBrowser.bidBrowser.TreeView.SelectedNode = foundNode;
                    if (_elementBrowser.bidBrowser.TreeView.SelectedNode != null)
                    {
                        treeContextMenuStrip.Show(_elementBrowser.bidBrowser.TreeView, Pt);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a null node and for any exception. The checks run in order: the node
        /// itself, its direct children, then its ancestors up to the root, and the first hit
        /// returns true.
        /// </summary>
        public bool HasNodeChangedElements(System.Windows.Forms.TreeNode selectedNode)
        {
            // Stays false on every path. Each positive case leaves through an early return.
            bool result = false;
            try
            {
                if (selectedNode != null)
                {
                    if (IsChangedNode(selectedNode))
                    {
                        return true;
                    }
                    else
                    {
                        // Only direct children are tested, not the full subtree.
                        foreach (System.Windows.Forms.TreeNode node in selectedNode.Nodes)
                        {
                            if (IsChangedNode(node))
                            {
                                return true;
                            }
                        }

                        // Walks up to the root. A change-type grouping node above the selection
                        // makes the whole branch count as changed.
                        System.Windows.Forms.TreeNode parent = selectedNode;
                        // Example: a leaf whose grandparent is a change-type node returns true
                        // through this walk. A node whose change-type node sits two levels below
                        // it returns false, because only direct children are checked.
                        while (parent.Parent != null)
                        {
                            parent = parent.Parent;
                            if (IsChangedNode(parent))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Static and side-effect free. Null nodes, nodes whose Tag is not a TreeViewTag, and any
        /// exception all give false.
        /// </summary>
        private static bool IsChangedNode(System.Windows.Forms.TreeNode node)
        {
            try
            {
                if (node != null)
                {
                    // The "as" cast yields null for any other tag type, so those nodes fall
                    // through to false.
                    TreeViewTag tag = node.Tag as TreeViewTag;
                    if (tag != null)
                    {
                        // A node counts as changed only when it groups by the change-type field
                        // and its caption is one of ElementChangeTypeUtils.NodesWithChanges. Nodes
                        // grouped by other fields never match.
                        if (tag.FieldName == GlobalParametersOpenings.ChangeTypeOpeningFiledName)
                        {
                            if (ElementChangeTypeUtils.NodesWithChanges.Contains(tag.Caption))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns one entry per selected row that holds a non-DBNull change type. Identical types
        /// from different rows are all kept, in the order the rows come out of SelectedCells. Any
        /// failure leaves what was collected so far.
        /// </summary>
        public List<ElementChangeType> GetSelectedChangeTypes()
        {
            List<ElementChangeType> result = new List<ElementChangeType>();
            try
            {
                var selectedRows = _elementBrowser.bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow).Distinct();

                foreach (var row in selectedRows)
                {
                    try
                    {
                        // If the change-type column is absent, the result is an empty list, and
                        // IsChangeNeeded then returns false.
                        if (_elementBrowser.bidBrowser.dataGridView.Columns.Contains(GlobalParametersOpenings.ChangeTypeOpeningFiledName))
                        {
                            // DBNull cells are skipped. Any other non-ElementChangeType value
                            // throws on the cast, and the per-row catch drops just that row.
                            if (!(row.Cells[GlobalParametersOpenings.ChangeTypeOpeningFiledName].Value is System.DBNull))
                            {
                                // The cast requires the cell value to be an ElementChangeType. Any
                                // other value throws and is caught per row.
                                ElementChangeType changeType = (ElementChangeType)row.Cells[GlobalParametersOpenings.ChangeTypeOpeningFiledName].Value;
                                result.Add(changeType);
                            }
                        }

                    }
                    catch { }
                }
            }

            catch { }
            return result;
        }

        /// <summary>
        /// True as soon as any selected change type counts as changed. An empty list gives false.
        /// </summary>
        private bool IsChangeNeeded(List<ElementChangeType> changeTypes)
        {
            bool result = false;
            try
            {
                foreach (var changeType in changeTypes)
                {
                    // The grid side decides through ElementChangeTypeUtils.IsChangedChangeType,
                    // while the tree side matches node captions against NodesWithChanges, so the
                    // two menus use different tests.
                    if (ElementChangeTypeUtils.IsChangedChangeType(changeType))
                    {
                        return true;
                    }
                }
            }
            catch { }
            return result;
        }



        private void menuItemCalculateValue_Click(object sender, EventArgs e)
        {
            try
            {
                _elementBrowser.RegenerateTree(false);
            }
            catch { }
        }

        /// <summary>
        /// Does nothing when _bem is null. Otherwise the element shown depends only on what
        /// ShowElement reads itself.
        /// </summary>
        private void menuItemShowElementById_Click(object sender, EventArgs e)
        {
            if (_elementBrowser._bem != null)
            {
                _elementBrowser._bem.ShowElement();
            }
        }

        /// <summary>
        /// Same null guard. The method name suggests it isolates based on the grid selection,
        /// whichever menu triggered it.
        /// </summary>
        private void menuItemIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
        {
            if (_elementBrowser._bem != null)
            {
                _elementBrowser._bem.IsoleteSelectedElementsInDataGrid();
            }
        }

        /// <summary>
        /// Same null guard. Unhiding runs without any argument from the menu.
        /// </summary>
        private void menuItemUnhideHiddenElements_Click(object sender, EventArgs e)
        {
            if (_elementBrowser._bem != null)
            {
                _elementBrowser._bem.UnhideHiddenElemens();
            }
        }

        /// <summary>
        /// This handler and the interference items it touches are not wired up in
        /// InitalizeMenuCommands, so it only runs if a subclass attaches it.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {

            if (foundNode == null)
            {
                e.Cancel = true;
                return;
            }

            // Cancels the menu when the selection has moved away from the node found by the last
            // right-click.
            if (foundNode != _elementBrowser.bidBrowser.TreeView.SelectedNode)
            {
                e.Cancel = true;
                return;
            }

            if (menuItemRefreshElementInterferenceInTree != null && menuItemRefreshAllInterferenceInTree != null)
            {
                menuItemRefreshElementInterferenceInTree.Enabled = true;
                menuItemRefreshAllInterferenceInTree.Enabled = true;


                if (_elementBrowser.bidBrowser.TreeView.SelectedNode == null)
                {
                    menuItemRefreshElementInterferenceInTree.Enabled = false;
                    return;
                }

                bool hasRefreshData = true;

                // Root nodes, leaf nodes, and nodes without entries in _treeRows cannot refresh a
                // single element; any one of these disables the item.
                if (_elementBrowser.bidBrowser.TreeView.SelectedNode.Parent == null)
                {
                    hasRefreshData = false;
                }
                if (_elementBrowser.bidBrowser.TreeView.SelectedNode.Nodes == null ||
                    _elementBrowser.bidBrowser.TreeView.SelectedNode.Nodes != null && _elementBrowser.bidBrowser.TreeView.SelectedNode.Nodes.Count == 0)
                {
                    hasRefreshData = false;
                }
                if (_elementBrowser.bidBrowser._treeRows.ContainsKey(_elementBrowser.bidBrowser.TreeView.SelectedNode) == false)
                {
                    hasRefreshData = false;
                }
                if (hasRefreshData)
                {
                    menuItemRefreshElementInterferenceInTree.Enabled = true;
                }
                else
                {
                    menuItemRefreshElementInterferenceInTree.Enabled = false;
                }
            }
        }

        private void menuItemRefreshAllInterferenceInTree_Click(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// Toggles between the two tree controllers and rebuilds the tree. cmGridTreeView_Opening
        /// derives the check mark from which controller is active, not from this click.
        /// </summary>
        private void menuItemReverseSort_Click(object sender, EventArgs e)
        {
            if (_elementBrowser.bidBrowser.treeViewController is OpeningsTreeView)
            {
                // The new controller gets bidBrowser before it is assigned and before UpdateTree,
                // so the rebuild already uses it. Any controller that is not an OpeningsTreeView,
                // including OpeningsTreeViewReverse, switches back to OpeningsTreeView in the else
                // branch.
                OpeningsTreeViewReverse otv = new OpeningsTreeViewReverse();
                otv.bidBrowser = _elementBrowser.bidBrowser;
                _elementBrowser.bidBrowser.treeViewController = otv;
                _elementBrowser.bidBrowser.UpdateTree();
            }
            else
            {
                OpeningsTreeView otv = new OpeningsTreeView();
                otv.bidBrowser = _elementBrowser.bidBrowser;
                _elementBrowser.bidBrowser.treeViewController = otv;
                _elementBrowser.bidBrowser.UpdateTree();
            }
        }

        /// <summary>
        /// Grid process path: selected grid rows go to DataRows, then to rows resolved by unique
        /// ID, then to OpeningInfo objects, and finally to insert/update through the task executor.
        /// </summary>
        private void menuItemProccessTree4DataTable_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> openings = new List<OpeningInfo>();
            List<DataRow> dataRows4additionInfo = new List<DataRow>();
            List<DataRow> selectedRowsDistinct = new List<DataRow>();

            // Grid rows are mapped to their bound DataRows. Each selected row's unique ID is then
            // resolved to a row in _dataTable before the openings are looked up.
            List<DataGridViewRow> selectedRows = DgvUtils.GetSelectedRows(_elementBrowser.bidBrowser.dataGridView);
            foreach (var row in selectedRows)
            {
                // The cast assumes the grid is bound through a DataView. It sits outside any try,
                // so a row without a DataRowView ends the handler with an exception. No
                // deduplication happens in this loop.
                selectedRowsDistinct.Add(((DataRowView)row.DataBoundItem).Row);
            }

            foreach (DataRow row in selectedRowsDistinct)
            {
                try
                {
                    // Rows whose lookup throws or returns null are silently left out, so the
                    // action covers only the rows that resolve.
                    DataRow additionInfo = _elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(_elementBrowser.bidBrowser._dataTable, row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                    if (additionInfo != null)
                    {
                        dataRows4additionInfo.Add(additionInfo);
                    }
                }
                catch { }
            }

            // Example: three selected rows where one unique-ID lookup returns null pass two rows
            // on. Each of those then needs a second lookup in AdditionalInfo to yield an opening.
            GetOpeningsFromRows(openings, dataRows4additionInfo);

            // Insert/update runs through the task executor, which can run it modally or
            // modelessly. Undo and agree are called directly on the UI thread instead.
            ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => { ProccesOpeningsInsertUpdate(openings); });
        }

        /// <summary>
        /// Same row collection as the grid process path, but the undo runs directly on the calling
        /// thread instead of through the task executor.
        /// </summary>
        private void menuItemUndoChanges4DataTable_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> openings = new List<OpeningInfo>();
            List<DataRow> dataRows4additionInfo = new List<DataRow>();
            List<DataRow> selectedRowsDistinct = new List<DataRow>();

            List<DataGridViewRow> selectedRows = DgvUtils.GetSelectedRows(_elementBrowser.bidBrowser.dataGridView);
            foreach (var row in selectedRows)
            {
                selectedRowsDistinct.Add(((DataRowView)row.DataBoundItem).Row);
            }
            foreach (DataRow row in selectedRowsDistinct)
            {
                try
                {
                    DataRow additionInfo = _elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(_elementBrowser.bidBrowser._dataTable, row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                    if (additionInfo != null)
                    {
                        dataRows4additionInfo.Add(additionInfo);
                    }
                }
                catch { }
            }

            GetOpeningsFromRows(openings, dataRows4additionInfo);

            // Called synchronously, so any type prompt and the tree rebuild happen before the
            // click handler returns.
            ProccesOpeningsUndoChanges(openings);
        }

        /// <summary>
        /// Both refresh items land here. The argument is always true in this class.
        /// </summary>
        private void menuItemRefreshChanges_Click(object sender, EventArgs e)
        {
            if (RefreshChanges != null)
            {
                RefreshChanges(true);
            }
        }

        /// <summary>
        /// Tree undo path. It combines openings from the data rows of the whole subtree with
        /// openings stored in node tags. The tree menu is only shown after treeViewMouseUp selects
        /// a node, so SelectedNode is normally set here.
        /// </summary>
        private void menuItemUndoChanges4TreeView_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> openings = new List<OpeningInfo>();
            System.Windows.Forms.TreeNode selectedNode = _elementBrowser.bidBrowser.treeView.SelectedNode;

            List<DataRow> rows = new List<DataRow>();
            // Collects the data rows of the selected node and all its descendants, then the
            // openings carried in node tags.
            ViewGridRows(rows, selectedNode);

            // Duplicates among the row-derived openings are kept as they are. The UID check below
            // filters only the tag openings, against rows and against tags already added.
            GetOpeningsFromRows(openings, rows);

            List<OpeningInfo> child = new List<OpeningInfo>();

            FindOpeningsFromNodes(ref child, selectedNode);

            // Tag openings already taken from rows are skipped by openingUID, so each opening is
            // processed once per action.
            foreach (var item in child)
            {
                if (!openings.Any(x => x.openingUID == item.openingUID))
                {
                    openings.Add(item);
                }
            }

            ProccesOpeningsUndoChanges(openings);
        }



        /// <summary>
        /// Grid agree path. It collects exactly as the grid undo path does and differs only in the
        /// final call.
        /// </summary>
        private void menuItemAgreeWithChanges4DataTable_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> openings = new List<OpeningInfo>();
            List<DataRow> dataRows4additionInfo = new List<DataRow>();
            List<DataRow> selectedRowsDistinct = new List<DataRow>();

            List<DataGridViewRow> selectedRows = DgvUtils.GetSelectedRows(_elementBrowser.bidBrowser.dataGridView);
            foreach (var row in selectedRows)
            {
                selectedRowsDistinct.Add(((DataRowView)row.DataBoundItem).Row);
            }
            foreach (DataRow row in selectedRowsDistinct)
            {
                try
                {
                    DataRow additionInfo = _elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueIDREFACTORED(_elementBrowser.bidBrowser._dataTable, row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                    if (additionInfo != null)
                    {
                        dataRows4additionInfo.Add(additionInfo);
                    }
                }
                catch { }
            }

            GetOpeningsFromRows(openings, dataRows4additionInfo);


            ProccesOpeningsAgreeWithChanges(openings);
        }

        /// <summary>
        /// Tree agree path. It uses the same subtree collection and UID merge as the tree undo
        /// path.
        /// </summary>
        private void menuItemAgreeWithChanges4TreeView_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> openings = new List<OpeningInfo>();
            System.Windows.Forms.TreeNode selectedNode = _elementBrowser.bidBrowser.treeView.SelectedNode;

            List<DataRow> rows = new List<DataRow>();
            ViewGridRows(rows, selectedNode);

            GetOpeningsFromRows(openings, rows);

            List<OpeningInfo> child = new List<OpeningInfo>();

            FindOpeningsFromNodes(ref child, selectedNode);

            foreach (var item in child)
            {
                if (!openings.Any(x => x.openingUID == item.openingUID))
                {
                    openings.Add(item);
                }
            }

            ProccesOpeningsAgreeWithChanges(openings);
        }

        /// <summary>
        /// Tree process path. It uses the same collection as the other tree handlers, then hands
        /// insert/update to the task executor like the grid process path.
        /// </summary>
        private void menuItemProccessTree4TreeView_Click(object sender, EventArgs e)
        {
            List<OpeningInfo> openings = new List<OpeningInfo>();
            System.Windows.Forms.TreeNode selectedNode = _elementBrowser.bidBrowser.treeView.SelectedNode;

            List<DataRow> rows = new List<DataRow>();
            ViewGridRows(rows, selectedNode);

            GetOpeningsFromRows(openings, rows);

            List<OpeningInfo> child = new List<OpeningInfo>();

            FindOpeningsFromNodes(ref child, selectedNode);

            foreach (var item in child)
            {
                if (!openings.Any(x => x.openingUID == item.openingUID))
                {
                    openings.Add(item);
                }
            }


            ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => { ProccesOpeningsInsertUpdate(openings); });
        }

        /// <summary>
        /// Appends to the given list. Rows with no additional-info entry, or whose OpeningInfo cell
        /// is not an OpeningInfo, add nothing, and duplicates across rows are not removed here.
        /// </summary>
        private void GetOpeningsFromRows(List<OpeningInfo> openings, List<DataRow> selectedRowsDistinct)
        {

            foreach (DataRow row in selectedRowsDistinct)
            {
                // This lookup goes through AdditionalInfo, while the menu handlers first resolve
                // rows against _dataTable with a different lookup. The row passed in only needs
                // its unique-ID column.
                DataRow additionInfo = _elementBrowser.bidBrowser.GetAditionalInfoDataRowUniqueID(_elementBrowser.bidBrowser.AdditionalInfo, row[GlobalConstantsBid.ColumnName_UNIQUE_ID].ToString());
                if (additionInfo != null)
                {
                    // The "as" cast yields null for DBNull or any non-OpeningInfo value, so such
                    // rows add nothing.
                    OpeningInfo openingInfo = additionInfo[GlobalConstantsBid.ColumnName_OpeningInfo] as OpeningInfo;
                    if (openingInfo != null)
                    {
                        openings.Add(openingInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Runs inside the task executor. It asks for a type only when needed, runs
        /// OpeningsManagerWALL, reports how many openings were skipped, and rebuilds the tree.
        /// Errors are shown in a message box rather than rethrown.
        /// </summary>
        private void ProccesOpeningsInsertUpdate(List<OpeningInfo> openings)
        {
            try
            {
                // If any opening's UID has no element in the active document, the user must pick
                // an opening type from the Windows category before anything is processed.
                bool isNewOpeningsNeeded = IsNewOpeningsNeeded(openings);

                // Stays null when every opening UID resolves, and in that case null is passed to
                // the manager as the new type.
                FamilySymbol newOpeningType = null;
                if (isNewOpeningsNeeded)
                {
                    CategoryBrowserController cbc = new CategoryBrowserController();
                    newOpeningType = FamilySymbolSelectionUtils.PromptUserToSelectFamilySymbolOpening(_elementBrowser.uiApp,
                        BuiltInCategory.OST_Windows, Localization.GetString("globalCaptionSelectOpeningType"), cbc);
                }
                // Cancelling the type prompt leaves newOpeningType null, and the whole action is
                // skipped without processing or refreshing the tree.
                if (!isNewOpeningsNeeded || newOpeningType != null)
                {

                    // The manager is built for the active document, and the same document is
                    // passed again to the call.
                    OpeningsManagerWALL openingsManager = new OpeningsManagerWALL(_elementBrowser.uiApp.ActiveUIDocument.Document);
                    int result = openingsManager.ProccessOpeningsAndAddNew(_elementBrowser.uiApp.ActiveUIDocument.Document, openings,
                        _elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, newOpeningType, _elementBrowser);


                    // A positive result is the number of openings that were skipped. Zero means no
                    // message is shown.
                    if (result > 0)
                    {
                        // Example: five openings where two lack the width and height parameters
                        // give a result of 2, shown as "2 Openings were not created...".
                        MessageBox.ShowMessage1(result.ToString() + " Openings were not created, because they didn't have Builtin Width and Heigth parameters.", MessageBoxIcon.Information, true, false);
                    }

                    // The tree is rebuilt so the change-type grouping reflects the updated model.
                    _elementBrowser.bidBrowser.UpdateTree();
                }
            }
            catch (Exception ex)
            {
                // The error message is shown first. The tree rebuild that follows has its own
                // empty catch, so a second failure adds no further message.
                MessageBox.ShowMessage1(ex.Message, MessageBoxIcon.Error, true, false);
                try { _elementBrowser.bidBrowser.UpdateTree(); } catch { }
            }
        }

        /// <summary>
        /// Same prompt-then-process flow as insert/update, but nothing from the manager is reported
        /// to the user. Only the tree rebuild follows.
        /// </summary>
        private void ProccesOpeningsAgreeWithChanges(List<OpeningInfo> openings)
        {
            try
            {
                // The type prompt appears whenever any opening UID is missing from the active
                // document, whatever the action.
                bool isNewOpeningsNeeded = IsNewOpeningsNeeded(openings);
                FamilySymbol newOpeningType = null;
                if (isNewOpeningsNeeded)
                {
                    CategoryBrowserController cbc = new CategoryBrowserController();
                    newOpeningType = FamilySymbolSelectionUtils.PromptUserToSelectFamilySymbolOpening(_elementBrowser.uiApp,
                        BuiltInCategory.OST_Windows, Localization.GetString("globalCaptionSelectOpeningType"), cbc);
                }

                if (!isNewOpeningsNeeded || newOpeningType != null)
                {

                    OpeningsManagerWALL openingsManager = new OpeningsManagerWALL(_elementBrowser.uiApp.ActiveUIDocument.Document);
                    openingsManager.ProccessOpeningsAndAddNewAgree(_elementBrowser.uiApp.ActiveUIDocument.Document, openings,
                        _elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, newOpeningType, _elementBrowser);
                    _elementBrowser.bidBrowser.UpdateTree();
                }

            }
            catch (Exception ex)
            {
                MessageBox.ShowMessage1(ex.Message, MessageBoxIcon.Error, true, false);
                try { _elementBrowser.bidBrowser.UpdateTree(); } catch { }
            }
        }

        /// <summary>
        /// Undo uses the same prompt rule, so an undo that involves a missing element also asks for
        /// an opening type, and cancelling skips the whole undo.
        /// </summary>
        private void ProccesOpeningsUndoChanges(List<OpeningInfo> openings)
        {
            try
            {
                bool isNewOpeningsNeeded = IsNewOpeningsNeeded(openings);
                FamilySymbol newOpeningType = null;
                if (isNewOpeningsNeeded)
                {
                    CategoryBrowserController cbc = new CategoryBrowserController();
                    newOpeningType = FamilySymbolSelectionUtils.PromptUserToSelectFamilySymbolOpening(_elementBrowser.uiApp,
                        BuiltInCategory.OST_Windows, Localization.GetString("globalCaptionSelectOpeningType"), cbc);
                }

                if (!isNewOpeningsNeeded || newOpeningType != null)
                {

                    // A new manager is created on every call. No instance is kept between actions.
                    OpeningsManagerWALL openingsManager = new OpeningsManagerWALL(_elementBrowser.uiApp.ActiveUIDocument.Document);
                    openingsManager.ProccessOpeningsAndAddNewUndo(_elementBrowser.uiApp.ActiveUIDocument.Document, openings,
                        _elementBrowser.bidBrowser.SelectedLinkedDocumentInformationData, newOpeningType, _elementBrowser);

                    _elementBrowser.bidBrowser.UpdateTree();

                }
            }
            catch (Exception ex)
            {
                MessageBox.ShowMessage1(ex.Message, MessageBoxIcon.Error, true, false);
                try { _elementBrowser.bidBrowser.UpdateTree(); } catch { }
            }
        }

        /// <summary>
        /// Null entries are ignored, and an empty list returns false. Any exception also yields
        /// false, so no type prompt is shown.
        /// </summary>
        private bool IsNewOpeningsNeeded(List<OpeningInfo> openings)
        {
            // Example: openings [A present, null, B missing] return true when B is reached. [A
            // present] and an empty list both return false.
            try
            {
                foreach (var item in openings)
                {
                    if (item != null)
                    {
                        // Lookups always run against the active document, not against any linked
                        // document.
                        Element elem = CollectorUtils.GetElement(_elementBrowser.uiApp.ActiveUIDocument.Document, item.openingUID);
                        if (elem == null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Post-order walk: children are visited before the node itself, and every TreeViewTag with
        /// an OpeningInf is added without deduplication.
        /// </summary>
        private void FindOpeningsFromNodes(ref List<OpeningInfo> list, TreeNode node)
        {
            // Recursion follows the full depth of the subtree. A null node throws at node.Nodes,
            // because there is no guard here.
            foreach (TreeNode item in node.Nodes)
            {
                FindOpeningsFromNodes(ref list, item);
            }
            if (node.Tag != null)
            {
                if (node.Tag is TreeViewTag)
                {
                    TreeViewTag tag = node.Tag as TreeViewTag;
                    if (tag != null)
                    {
                        if (tag.OpeningInf != null)
                        {
                            // Tag openings are gathered from every level, so a group node carrying
                            // an OpeningInf adds it alongside its children's.
                            list.Add(tag.OpeningInf);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recurses through the whole subtree. Rows that are deleted or detached are excluded,
        /// because reading them would fail or give stale data.
        /// </summary>
        private void ViewGridRows(List<DataRow> rows, TreeNode node)
        {
            // Post-order like FindOpeningsFromNodes. If the same DataRow is listed under several
            // nodes in _treeRows, it is added once per node, and GetOpeningsFromRows then adds its
            // opening that many times.
            foreach (TreeNode item in node.Nodes)
            {
                ViewGridRows(rows, item);
            }

            // _treeRows is keyed by TreeNode instance. Nodes without an entry contribute no rows
            // but their children are still visited.
            if (_elementBrowser.bidBrowser._treeRows.ContainsKey(node))
            {
                foreach (DataRow row in _elementBrowser.bidBrowser._treeRows[node])
                {
                    if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    {
                        rows.Add(row);
                    }
                }
            }
        }


        private void menuItemRefreshElementInterferenceInTree_Click(object sender, EventArgs e)
        {

        }

        private void menuItemRefreshAllInterference_Click(object sender, EventArgs e)
        {
        }

        private void menuItemRefreshElementInterference_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// A saved selection that is missing or has no fields counts as new. Only then are
        /// Category, Family and Type added in that order, and the result is written back, so later
        /// runs keep the user's saved grouping.
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            bool isNew = false;

            // fl only serves to read the saved selection under groupingFileName. The filter
            // actually returned comes from base.GetFilter.
            ElementFilter fl = new ElementFilter();
            fl.Fields = new List<Field>();
            fl.Groups = new List<Group>();

            // The serialization name must be set before DeserializeSelected, because the saved
            // selection is looked up under it.
            fl.SerializationName = groupingFileName;
            // The saved selection is read before base.GetFilter, so the check sees what was stored
            // before the base call could create or alter it.
            ElementFilterSelected fls = fl.DeserializeSelected();
            if (fls == null) { isNew = true; }
            else if (fls.Fields.Count == 0) { isNew = true; }
            base.GetFilter(out filter, out filterSelected);

            if (isNew)
            {
                // Each Contains check avoids adding a field the base call already supplied, so a
                // field never appears twice. A new grouping therefore ends up with Category,
                // Family and Type in that order after any fields the base call supplied.
                if (!filterSelected.Fields.Contains("Category")) { filterSelected.Fields.Add("Category"); }
                if (!filterSelected.Fields.Contains("Family")) { filterSelected.Fields.Add("Family"); }
                if (!filterSelected.Fields.Contains("Type")) { filterSelected.Fields.Add("Type"); }
                // Writing back means the next call finds saved fields, sets isNew false, and keeps
                // whatever grouping the user changes to.
                filter.SerializeSelected(filterSelected);
            }
        }
    }
}
