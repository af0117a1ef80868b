using System.Collections.Generic;

namespace FenveRex.Extentions.BIDGUI
{
    /// <summary>
    /// The names of the element view's menu commands, on top of the shared names of
    /// NordeMex.Global.GlobalConstants, which code in this namespace reaches through this class.
    /// A command's name is also its menu item's Name and its localisation key.
    /// </summary>
    public class GlobalConstants : NordeMex.Global.GlobalConstants
    {
        public static string menuItem_Separator = "menuItemSeparator";
        public static string menuItemRefreshView = "menuItemRefreshView";
        public static string menuItemShowElementById = "menuItemShowElementById";
        public static string menuItemIsolateSelectedElementsInActiveView = "menuItemIsolateSelectedElementsInActiveView";
        public static string menuItemUnhideHiddenElements = "menuItemUnhideHiddenElements";
        public static string menuItemChangeValue = "menuItemChangeValue";
        public static string menuItemAgreeWithChanges4TreeView = "menuItemAgreeWithChanges4TreeView";
        public static string menuItemUndoChanges4TreeView = "menuItemUndoChanges4TreeView";

        /// <summary>
        /// The element view's own commands in the order ElementViewControl adds them. Each call
        /// gives a new list, which callers extend.
        /// </summary>
        public static List<string> GetMainElementCommandsOrderWithElementViewControl()
        {
            List<string> order = new List<string>();
            order.Add(menuItemRefreshView);
            order.Add(menuItemShowElementById);
            order.Add(menuItemIsolateSelectedElementsInActiveView);
            order.Add(menuItemUnhideHiddenElements);
            return order;
        }
    }
}
