/*
 * Holds shared strings for the element filter: file name suffixes, XML node and attribute names,
 * and filter level names. ElementFilterControl looks up list items by the level names, after
 * setting each item's Name to its Text, so a level name must match an item text exactly or that
 * level's default check state is skipped.
 */
namespace FenveRex.Extentions.ElementsFilter
{
    public class GlobalConstants
    {
        #region Static Fields

        public static string emptyDataString = "<Empty>";

        public static string File_FilterFile = "_elementFilter.xml";

        public static string File_ChosedCats = "_ChoosedCategories.xml";

        public static string Global_AllElements = "All elements";

        // Xml node names and attributes
        public static string Global_Name = "Name";

        public static string Global_Categories = "Categories";

        #endregion
        
        #region Fields

        /// <summary>
        /// These fields are static but not readonly, yet ElementFilterControl copies them into its
        /// static array once, at type initialization, so later reassignment does not reach it.
        /// </summary>
        public static string Global_Document = "Document";

        public static string Global_Functionality = "Functionality";

        public static string Global_HostFamily = "HostFamily";

        public static string Global_HostType = "HostType";

        public static string Global_Category = "Category";

        public static string Global_Level = "Level";

        public static string Global_Family = "Family";

        public static string Global_Type = "Type";

        public static string Global_RoomName = "RoomName";

        public static string Global_RoomNumber = "RoomNumber";

        public static string Global_Department = "Department";

        public static string Global_ZoneName = "ZoneName";

        public static string Global_SpaceName = "SpaceName";

        public static string Global_SpaceNumber = "SpaceNumber";

        public static string Global_Phase = "Phase";

        public static string Global_Id = "Id";

        #endregion
    }
}
