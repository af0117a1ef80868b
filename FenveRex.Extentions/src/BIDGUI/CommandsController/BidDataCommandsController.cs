/*
 * Registers the BID data form's grid commands, each pairing a UcBidData click handler with a menu
 * item of the same name, and builds the grid's context menu from them. InitializeCommands must run
 * before CreateContextMenu, because it fills _commandManager and _contextMenuItems.
 * CreateContextMenu then walks those in CommandsOrder and nests any item whose Tag names a parent
 * under a drop-down it creates when first needed. A derived controller can use the protected Add
 * in between to register more entries. HideCommands runs at the end of each build and can be
 * called again later to match the category-bound items against BidData's current categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.BIDGUI.CommandManager;
using FenveRex.Extentions.BIDGUI.UserControls;

namespace FenveRex.Extentions.BIDGUI.CommandsController
{
    /// <summary>
    /// The menu commands of the BID data form: each command (BidDataCommandManager) runs a click
    /// handler of UcBidData, and each has a context menu item of the same name in the grid's menu.
    /// Others (ElementViewControl, a predefined controller of the caller) add their own commands and
    /// items before the menu is built; CommandsOrder gives the menu's order, where
    /// GlobalConstants.menuItem_Separator stands for a separator. Commands that only act on one
    /// category are hidden while that category is not in the form.
    /// </summary>
    public class BidDataCommandsController
    {
        /// <summary>
        /// Source of every handler read in InitializeCommands and owner of the grid that receives
        /// the menu, so it must be assigned before InitializeCommands or CreateContextMenu runs.
        /// </summary>
        public UcBidData BidData;
        /// <summary>
        /// Holds one Command per registered name. CreateContextMenu looks a command up by its menu
        /// item's name to wire the item's Click.
        /// </summary>
        public BidDataCommandManager _commandManager = new BidDataCommandManager();
        /// <summary>
        /// Keyed by item name. Add writes through the indexer, so registering the same name twice
        /// keeps only the last item.
        /// </summary>
        public Dictionary<string, ToolStripMenuItem> _contextMenuItems = new Dictionary<string, ToolStripMenuItem>();
        /// <summary>
        /// Null means the default order. InitializeCommands fills it only while it is still null,
        /// so an order assigned beforehand is kept.
        /// </summary>
        public List<string> CommandsOrder;
        /// <summary>
        /// Null until CreateContextMenu runs, and HideCommands does nothing while it is null.
        /// </summary>
        public ContextMenuStrip ContextMenu;

        /// <summary>
        /// The commands that act on elements of one category only (their handlers take only those
        /// elements from the grid).
        /// </summary>
        public static Dictionary<string, BuiltInCategory> CategoryCommands = new Dictionary<string, BuiltInCategory>
        {
            { "menuItemSetZone", BuiltInCategory.OST_MEPSpaces },
            { "menuItemShowRoomData", BuiltInCategory.OST_Rooms },
            { "menuItemReplaceCurtainWall", BuiltInCategory.OST_Walls },
            { "menuItemReplaceDoor", BuiltInCategory.OST_Doors },
            { "menuItemSetSwingDirection", BuiltInCategory.OST_Doors },
            { "menuItemReplaceWindow", BuiltInCategory.OST_Windows },
            { "menuItemSetFramingLocationMarks", BuiltInCategory.OST_StructuralFraming },
        };

        /// <summary>
        /// The item's name is the command's; its text is the localised mlCode. An item with a
        /// parentName goes into the drop-down of the item of that name (created on the first child).
        /// </summary>
        public static ToolStripMenuItem CreateToolStripMenuItem(string name, string mlCode, string parentName, string toolTipMlCode)
        {
            // The name is the key everywhere else: _contextMenuItems, the command lookup and
            // HideCommands' Find all match on it.
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Name = name;
            item.Text = Tallenex.Mui.Localization.GetString(mlCode);
            // An empty tool tip code leaves ToolTipText unset, and Add always passes an empty one.
            if (!string.IsNullOrEmpty(toolTipMlCode))
                item.ToolTipText = Tallenex.Mui.Localization.GetString(toolTipMlCode);
            // Tag carries the parent's name as a string, which CreateContextMenu reads back with
            // as string. An item without a parent keeps a null Tag and goes on the top level.
            if (!string.IsNullOrEmpty(parentName))
                item.Tag = parentName;
            return item;
        }

        /// <summary>
        /// Registers UcBidData's commands with their menu items. The order of the menu is taken as
        /// given when CommandsOrder is already set.
        /// </summary>
        public virtual void InitializeCommands()
        {
            if (CommandsOrder == null)
                CommandsOrder = GetDefaultCommandsOrder();

            // Each Add both registers the command and creates its item. Where the item appears is
            // decided later, from CommandsOrder.
            Add("menuItemCopy", BidData.menuItemCopy_Click);
            Add("menuItemPaste", BidData.menuItemPaste_Click);
            Add("menuItemCopyToClipboard", BidData.menuItemCopyToClipboard_Click);
            Add("menuItemSelectColumn", BidData.menuItemSelectColumn_Click);
            // Uses the same constant as GetDefaultCommandsOrder, and the two must stay equal for
            // the item to land in its group.
            Add(GlobalConstants.menuItemChangeValue, BidData.menuItemChangeValue_Click);
            Add("menuItemCopyValue", BidData.menuItemCopyValue_Click);
            Add("menuItemCalculateValue", BidData.menuItemCalculateValue_Click_WithFormulasPersistance);
            Add("menuItemDeleteRows", BidData.menuItemDeleteRows_Click);
            Add("menuItemDistinctValues", BidData.menuItemDistinctValues_Click);
            Add("menuItemSort", BidData.menuItemSort_Click);
            Add("menuItemFilterBySelectedData", BidData.menuItemFilterBySelectedData_Click);
            Add("menuItemFilterSelectedElements", BidData.menuItemFilterSelectedEleemnts_Click);
            Add("menuItemRemoveFilter", BidData.menuItemRemoveFilter_Click);
            Add("menuItemSortMark", BidData.menuItemSortMark_Click);
            Add("menuItemSetZone", BidData.menuItemSetZone_Click);
            // menuItemShowRoomData is never registered itself, so it exists only as the parent
            // that CreateContextMenu creates. Because it is in CategoryCommands, HideCommands
            // hides the whole drop-down unless rooms are present.
            Add("menuItemShowRoomDataLessWall", BidData.menuItemShowRoomDataLessWall_Click, "menuItemShowRoomData");
            Add("menuItemShowRoomsDataByCeilingHeight", BidData.menuItemShowRoomsDataByCeilingHeight_Click, "menuItemShowRoomData");
            // The six elevation variants share the menuItemCalculateElevations parent. Their order
            // inside the drop-down follows the enumeration of _contextMenuItems.Values.
            Add("menuItemCalculateElevationsProjectTop", BidData.menuItemCalculateElevationsProjectTop_Click, "menuItemCalculateElevations");
            Add("menuItemCalculateElevationsProjectBottom", BidData.menuItemCalculateElevationsProjectBottom_Click, "menuItemCalculateElevations");
            Add("menuItemCalculateElevationsLevelTop", BidData.menuItemCalculateElevationsLevelTop_Click, "menuItemCalculateElevations");
            Add("menuItemCalculateElevationsLevelBottom", BidData.menuItemCalculateElevationsLevelBottom_Click, "menuItemCalculateElevations");
            Add("menuItemCalculateElevationsSharedTop", BidData.menuItemCalculateElevationsSharedTop_Click, "menuItemCalculateElevations");
            Add("menuItemCalculateElevationsSharedBottom", BidData.menuItemCalculateElevationsSharedBottom_Click, "menuItemCalculateElevations");
            Add("menuItemCalculateCoordinatesSharedByStartPoint", BidData.menuItemCalculateCoordinatesSharedByStartPoint_Click, "menuItemCalculateCoordinates");
            Add("menuItemCalculateCoordinatesSharedByMiddlePoint", BidData.menuItemCalculateCoordinatesSharedByMiddlePoint_Click, "menuItemCalculateCoordinates");
            Add("menuItemCalculateCoordinatesSharedByEndPoint", BidData.menuItemCalculateCoordinatesSharedByEndPoint_Click, "menuItemCalculateCoordinates");
            Add("menuItemCalculateCoordinatesProjectByStartPoint", BidData.menuItemCalculateCoordinatesProjectByStartPoint_Click, "menuItemCalculateCoordinates");
            Add("menuItemCalculateCoordinatesProjectByMiddlePoint", BidData.menuItemCalculateCoordinatesProjectByMiddlePoint_Click, "menuItemCalculateCoordinates");
            Add("menuItemCalculateCoordinatesProjectByEndPoint", BidData.menuItemCalculateCoordinatesProjectByEndPoint_Click, "menuItemCalculateCoordinates");
            // These three share the parent menuItemSetFramingLocationMarks, which is hidden
            // together with them unless OST_StructuralFraming is among the form's categories.
            Add("menuItemSetFramingLocationMarkStart", BidData.menuItemSetFramingLocationMarkStart_Click, "menuItemSetFramingLocationMarks");
            Add("menuItemSetFramingLocationMark", BidData.menuItemSetFramingLocationMark_Click, "menuItemSetFramingLocationMarks");
            Add("menuItemSetFramingLocationMarkEnd", BidData.menuItemSetFramingLocationMarkEnd_Click, "menuItemSetFramingLocationMarks");
            // Listed in CategoryCommands, so this item shows only while walls are among the form's
            // categories. The door, window and swing direction items follow the same rule for
            // their own categories.
            Add("menuItemReplaceCurtainWall", BidData.menuItemReplaceCurtainWall_Click);
            Add("menuItemReplaceDoor", BidData.menuItemReplaceDoor_Click);
            Add("menuItemReplaceWindow", BidData.menuItemReplaceWindow_Click);
            Add("menuItemReplaceType", BidData.menuItemReplaceType_Click);
            Add("menuItemChangeType", BidData.menuItemChangeType_Click);
            Add("menuItemReplaceNestedType", BidData.menuItemReplaceNestedType_Click);
            Add("menuItemCalculateAreas", BidData.menuItemCalculateAreas_Click);
            Add("menuItemCopyHostElementMark", BidData.menuItemCopyHostElementMark_Click);
            Add("menuItemSetSwingDirection", BidData.menuItemSetSwingDirection_Click);
            Add("menuItemCalculateOrientation", BidData.menuItemCalculateOrientation_Click);
            Add("menuItemCalculateOrientationConf", BidData.menuItemCalculateOrientationConf_Click);
            Add("menuItemWriteHandFlipOrientation", BidData.menuItemWriteHandFlipOrientation_Click);
            Add("menuItemDrawAreaBoundaries", BidData.menuItemDrawAreaBoundaries_Click);
            Add("menuItemCreateSchedule", BidData.menuItemCreateSchedule_Click);
            Add("menuItemShowGeneralParameterCreationForm", BidData.menuItemShowGeneralParameterCreationForm_Click);
            Add("menuItemCreateSharedParameters", BidData.menuItemCreateSharedParameters_Click);
        }

        /// <summary>
        /// parentName defaults to empty, which makes a top-level item.
        /// </summary>
        protected void Add(string name, EventHandler handler, string parentName = "")
        {
            _commandManager.Commands.Add(new Command(name, handler));
            // The name doubles as the localisation code for the item's text.
            ToolStripMenuItem item = CreateToolStripMenuItem(name, name, parentName, "");
            _contextMenuItems[item.Name] = item;
        }

        /// <summary>
        /// The BID data commands in groups, then the element view's commands.
        /// </summary>
        public static List<string> GetDefaultCommandsOrder()
        {
            // s is shorthand for the separator marker that CreateContextMenu turns into a
            // ToolStripSeparator.
            string s = GlobalConstants.menuItem_Separator;
            // Parent names such as menuItemCalculateElevations appear here in place of their
            // children, and CreateContextMenu expands each into its drop-down at that spot.
            List<string> order = new List<string>
            {
                "menuItemCopy", "menuItemPaste", "menuItemCopyToClipboard", "menuItemSelectColumn", s,
                GlobalConstants.menuItemChangeValue, "menuItemCopyValue", "menuItemCalculateValue", s,
                "menuItemDistinctValues", "menuItemSort", "menuItemFilterBySelectedData", "menuItemFilterSelectedElements", "menuItemRemoveFilter", s,
                "menuItemSortMark", "menuItemSetZone", "menuItemShowRoomData", "menuItemCalculateElevations", "menuItemCalculateCoordinates",
                "menuItemSetFramingLocationMarks", "menuItemCalculateAreas", "menuItemCopyHostElementMark", "menuItemSetSwingDirection",
                "menuItemCalculateOrientation", "menuItemCalculateOrientationConf", "menuItemWriteHandFlipOrientation", s,
                "menuItemReplaceCurtainWall", "menuItemReplaceDoor", "menuItemReplaceWindow", "menuItemReplaceType", "menuItemChangeType",
                "menuItemReplaceNestedType", s,
                "menuItemDrawAreaBoundaries", "menuItemCreateSchedule", "menuItemShowGeneralParameterCreationForm", "menuItemCreateSharedParameters", s,
                "menuItemDeleteRows", s,
            };
            // Appended after the trailing separator, so the element view's commands always follow
            // the BID data groups.
            order.AddRange(GlobalConstants.GetMainElementCommandsOrderWithElementViewControl());
            return order;
        }

        /// <summary>
        /// Builds the grid's context menu from the registered items in CommandsOrder (items that
        /// the order leaves out follow at the end); clicking an item runs the command of its name.
        /// </summary>
        public void CreateContextMenu()
        {
            // A new strip is made on each call, and it replaces the previous one on the grid at
            // the end.
            ContextMenu = new ContextMenuStrip();
            ContextMenu.Name = "contextMenuStripBidData";
            // Parents are created per build, one per distinct Tag, each placed where its first
            // child is met.
            Dictionary<string, ToolStripMenuItem> parents = new Dictionary<string, ToolStripMenuItem>();
            // Copied so that appending leftovers below leaves CommandsOrder itself unchanged.
            List<string> order = new List<string>(CommandsOrder ?? GetDefaultCommandsOrder());
            // Example: an item X with no parent that is missing from the order is appended here. A
            // child whose parent name is in the order is left out, because its parent's entry
            // already places it.
            order.AddRange(_contextMenuItems.Keys.Where(name => !order.Contains(name) && !order.Contains(_contextMenuItems[name].Tag as string)));
            foreach (string name in order)
            {
                // Separators come only from order entries, never from the registered items.
                if (name == GlobalConstants.menuItem_Separator)
                {
                    ContextMenu.Items.Add(new ToolStripSeparator());
                    continue;
                }
                // One entry can match several items. menuItemCalculateCoordinates matches no item
                // by name but all six coordinate items by Tag, so they are placed together. An
                // entry equal to an item's own name matches that item.
                foreach (ToolStripMenuItem item in _contextMenuItems.Values.Where(i => i.Name == name || (i.Tag as string) == name))
                {
                    Command command;
                    // An item without a command, or whose Execute is null, stays in the menu but
                    // gets no Click handler.
                    if (_commandManager.Commands.TryGetValue(item.Name, out command) && command.Execute != null)
                        item.Click += command.Execute;
                    string parentName = item.Tag as string;
                    if (string.IsNullOrEmpty(parentName))
                    {
                        ContextMenu.Items.Add(item);
                        continue;
                    }
                    ToolStripMenuItem parent;
                    if (!parents.TryGetValue(parentName, out parent))
                    {
                        // The parent's text is localised from its name, and no Click handler is
                        // attached to it.
                        parent = CreateToolStripMenuItem(parentName, parentName, "", "");
                        parents.Add(parentName, parent);
                        ContextMenu.Items.Add(parent);
                    }
                    parent.DropDownItems.Add(item);
                }
            }
            // Assigning it to the grid makes the menu open from the grid.
            BidData.dataGridView.ContextMenuStrip = ContextMenu;
            // Runs last because it searches the finished strip's items.
            HideCommands();
        }

        /// <summary>
        /// Shows a one-category command only while its category is among the form's categories.
        /// </summary>
        public void HideCommands()
        {
            // Before CreateContextMenu there is no strip to change, so the call does nothing.
            if (ContextMenu == null || BidData == null)
                return;
            // A null CategoriesId is read as no categories, which hides every category-bound item.
            List<int> categories = BidData.BidDataHolder.CategoriesId ?? new List<int>();
            // Example: with CategoriesId holding only (int)BuiltInCategory.OST_Doors, the replace
            // door and swing direction items show and the other five rules hide their items.
            foreach (KeyValuePair<string, BuiltInCategory> rule in CategoryCommands)
            {
                // Find with searchAllChildren set to true also searches drop-downs, so a rule can
                // name a leaf item or a generated parent. Hiding a parent hides its children with
                // it.
                foreach (ToolStripItem item in ContextMenu.Items.Find(rule.Key, true))
                    item.Visible = categories.Contains((int)rule.Value);
            }
        }
    }
}
