using System.Collections.Generic;

namespace NordeMex.GlobalConstants
{
    /// <summary>
    /// Names shared by the element browsers: the grid's column names, the grouping fields and
    /// groups, and the files the browsers keep their settings in. A grouping column carries the
    /// same text under its ColumnName_ and ParameterName_ constant, because the field list names
    /// a column by the one and the table is filled through the other.
    /// </summary>
    public class GlobalConstantsBid
    {
        // Hidden columns of the browser grid
        public const string BidBrowserField_ZALTEZAElementHid = "ZALTEZAElementHid";
        public const string BidBrowserField_ParameterInfoList = "ParameterInfoList";
        public const string ZALTEZAElementHIDParameters_ParameterName = "ZALTEZAElementHIDParameters";
        public const string ZALTEZAElementHIDParameters_ReadParameterNames = "ZALTEZAElementHIDReadParameters";
        public const string ZALTEZAElementHID_All_Parameters_ParameterName = "ZALTEZAElementHIDAllParameters";
        public const string ZALTEZARowVisible_ParameterName = "ZALTEZARowVisible";
        public const string ColumnName_IS_VIRTUAL_ROW = "IS_VIRTUAL_ROW";
        /// <summary>
        /// The openings rows are created with an IS_VIRTUAL_ROW column and written and read under
        /// this name too, so both names give that column.
        /// </summary>
        public const string VIRTUAL_ROW = ColumnName_IS_VIRTUAL_ROW;
        public const string ColumnName_UNIQUE_ID = "UNIQUE_ID";
        public const string ColumnName_Unique_ID = "Unique ID";
        public const string ColumnName_COPseudoUID = "COPseudoUID";
        public const string ColumnName_Selected = "Selected";
        public const string ColumnName_PelreLiaElementPair = "PelreLiaElementPair";
        public const string ColumnName_PelreLiaCutOut = "PelreLiaCutOut";
        public const string ColumnName_PelreLiaHasWHParam = "PelreLiaHasWHParam";
        /// <summary>
        /// The openings grid is built with the PelreLiaHasWHParam column and coloured by reading
        /// this one, so both are the same column.
        /// </summary>
        public const string ColumnName_ZaltezaCadHasWHParam = ColumnName_PelreLiaHasWHParam;
        public const string ColumnName_globalCaptionParameterGroup = "globalCaptionParameterGroup";

        // Openings tables
        public const string ColumnName_ElementID = "ElementID";
        public const string ColumnName_JoinsToElementID = "JoinsToElementID";
        public const string ColumnName_ElementUID = "ElementUID";
        public const string ColumnName_WindowUID = "WindowUID";
        public const string ColumnName_OpeningUID = "OpeningUID";
        public const string ColumnName_OpeningCutsUID = "OpeningCutsUID";
        public const string ColumnName_OpeningInfo = "OpeningInfo";
        public const string ColumnName_ChangeTypeWindow = "ChangeTypeWindow";

        // Other tables
        public const string ColumnName_Category = "Category";
        public const string ColumnName_CategoryElement = "CategoryElement";
        public const string ColumnName_Parameter = "Parameter";
        public const string ColumnName_Parameter_Name = "Parameter Name";
        public const string ColumnName_Description = "Description";
        public const string ColumnName_GAPDISTANCE = "GAPDISTANCE";
        public const string ColumnName_Zone = "Zone";
        public const string FullPath_ColumnName = "FullPath";

        // Grouping fields, filled from ElementInfoCS (names as in ElementInfoControler)
        public const string ParameterName_Document = "Document";
        public const string ParameterName_Id = "Id";
        public const string ParameterName_Category = "Category";
        public const string ParameterName_Family = "Family";
        public const string ParameterName_Level = "Level";
        public const string ParameterName_Phase = "Phase";
        public const string ParameterName_Type_Mark = "Type Mark";
        public const string ParameterName_NestLevel = "NestLevel";
        public const string ParameterName_Department = "Department";
        public const string ParameterName_Room_Name = "Room Name";
        public const string ParameterName_Room_Number = "Room Number";
        public const string ParameterName_Space_Name = "Space Name";
        public const string ParameterName_Space_Number = "Space Number";
        public const string ParameterName_System_Name = "System Name";
        public const string ParameterName_System_Type = "System Type";
        public const string ParameterName_Functionality = "Functionality";
        public const string ParameterName_Host_Category = "Host Category";
        public const string ParameterName_Host_Family = "Host Family";
        public const string ParameterName_Host_Type = "Host Type";
        public const string ParameterName_Host_Mark = "Host Mark";
        public const string ParameterName_Host_Type_Mark = "Host Type Mark";
        public const string ParameterName_Host_Keynote = "Host Keynote";
        public const string ParameterName_Host_Comments = "Host Comments";
        public const string ParameterName_Host_ID = "Host ID";
        public const string ParameterName_Assembly_Category = "Assembly Category";
        public const string ParameterName_Assembly_ID = "Assembly ID";
        public const string ParameterName_Assembly_Mark = "Assembly Mark";
        public const string ParameterName_Assembly_Family = "Assembly Family";
        public const string ParameterName_Assembly_Type = "Assembly Type";
        public const string ParameterName_Group_ID = "Group ID";
        public const string ParameterName_Group_Name = "Group Name";

        /// <summary>
        /// Type and Zone Name are the field names that NordeMex.Global.GlobalConstants gives.
        /// </summary>
        public static string ColumnName_Type = global::NordeMex.Global.GlobalConstants.ParameterName_Type;
        public const string ColumnName_Document = ParameterName_Document;
        public const string ColumnName_Id = ParameterName_Id;
        public const string ColumnName_Family = ParameterName_Family;
        public const string ColumnName_Level = ParameterName_Level;
        public const string ColumnName_Phase = ParameterName_Phase;
        public const string ColumnName_Type_Mark = ParameterName_Type_Mark;
        public const string ColumnName_NestLevel = ParameterName_NestLevel;
        public const string ColumnName_Department = ParameterName_Department;
        public const string ColumnName_Room_Name = ParameterName_Room_Name;
        public const string ColumnName_Room_Number = ParameterName_Room_Number;
        public const string ColumnName_Space_Name = ParameterName_Space_Name;
        public const string ColumnName_Space_Number = ParameterName_Space_Number;
        public const string ColumnName_System_Name = ParameterName_System_Name;
        public const string ColumnName_System_Type = ParameterName_System_Type;
        public static string ColumnName_Zone_Name = global::NordeMex.Global.GlobalConstants.ParameterName_Zone_Name;
        public const string ColumnName_Functionality = ParameterName_Functionality;
        public const string ColumnName_Host_Category = ParameterName_Host_Category;
        public const string ColumnName_Host_Family = ParameterName_Host_Family;
        public const string ColumnName_Host_Type = ParameterName_Host_Type;
        public const string ColumnName_Host_Mark = ParameterName_Host_Mark;
        public const string ColumnName_Host_Type_Mark = ParameterName_Host_Type_Mark;
        public const string ColumnName_Host_Keynote = ParameterName_Host_Keynote;
        public const string ColumnName_Host_Comments = ParameterName_Host_Comments;
        public const string ColumnName_Host_ID = ParameterName_Host_ID;
        public const string ColumnName_Host_Type_Description = "Host Type Description";
        public const string ColumnName_Host_Type_FireRating = "Host Type Fire Rating";
        public const string ColumnName_Host_Type_AssemblyCode = "Host Type Assembly Code";
        public const string ColumnName_Host_Type_AssemblyDescription = "Host Type Assembly Description";
        public const string ColumnName_Host_Type_Manufacturer = "Host Type Manufacturer";
        public const string ColumnName_Assembly_Category = ParameterName_Assembly_Category;
        public const string ColumnName_Assembly_ID = ParameterName_Assembly_ID;
        public const string ColumnName_Assembly_Mark = ParameterName_Assembly_Mark;
        public const string ColumnName_Assembly_Family = ParameterName_Assembly_Family;
        public const string ColumnName_Assembly_Type = ParameterName_Assembly_Type;
        public const string ColumnName_Group_ID = ParameterName_Group_ID;
        public const string ColumnName_Group_Name = ParameterName_Group_Name;
        /// <summary>
        /// The field lists name these two by the literal texts BID_Phase and BID_Keynote.
        /// </summary>
        public const string ColumnName_BID_Phase = "BID_Phase";
        public const string ColumnName_BID_Keynote = "BID_Keynote";

        /// <summary>
        /// The grouping columns that ElementsToDataTable and TableBuilder fill from ElementInfoCS;
        /// a model parameter of the same name is not read into them again.
        /// </summary>
        public static List<string> BidGroupingParameters = new List<string>
        {
            ColumnName_Type, ColumnName_Document, ColumnName_Id, ColumnName_Category, ColumnName_Phase,
            ColumnName_Family, ColumnName_Type_Mark, ColumnName_Level, ColumnName_Department,
            ColumnName_Room_Name, ColumnName_Room_Number, ColumnName_Functionality,
            ColumnName_Host_Category, ColumnName_Host_Family, ColumnName_Host_Type, ColumnName_Host_Mark,
            ColumnName_Host_Type_Mark, ColumnName_Host_Keynote, ColumnName_Host_Comments, ColumnName_Host_ID,
            ColumnName_Host_Type_Description, ColumnName_Host_Type_FireRating, ColumnName_Host_Type_AssemblyCode,
            ColumnName_Host_Type_AssemblyDescription, ColumnName_Host_Type_Manufacturer,
            ColumnName_System_Name, ColumnName_System_Type, ColumnName_Space_Name, ColumnName_Space_Number,
            ColumnName_Zone_Name, ColumnName_Assembly_Category, ColumnName_Assembly_ID, ColumnName_Assembly_Mark,
            ColumnName_Assembly_Family, ColumnName_Assembly_Type, ColumnName_BID_Keynote, ColumnName_BID_Phase,
            ColumnName_NestLevel, ColumnName_Group_ID, ColumnName_Group_Name,
        };

        /// <summary>
        /// Built-in parameter ids (as ParameterInfo.ParameterId) that a schedule lists but cannot
        /// filter by. No such parameter is known to the project's files, so the list starts empty.
        /// </summary>
        public static List<int> ScheduleNoFiltersparameters = new List<int>();

        // Grouping groups (the texts ElementFilterControlModify2 compares with)
        public const string GroupingCategory_Common = "Common";
        public const string GroupingCategory_Architectural = "Architectural";
        public const string GroupingCategory_Mechanical = "Mechanical";
        public const string GroupingCategory_Host = "Host";
        public const string GroupingCategory_Costs = "Costs";
        /// <summary>
        /// The older browser compares with this name the group that its controller names
        /// GroupingCategory_Costs.
        /// </summary>
        public const string GroupingCategory_Cost = GroupingCategory_Costs;
        public const string GroupingCategory_Assembly = "Assembly";
        public const string GroupingCategory_Selected_Parameters = "Selected Parameters";
        public const string GroupingCategory_Structural = "Structural";
        public const string GroupingCategory_RoomNumber = "RoomNumber";
        public const string GroupingCategory_Group = "Group";

        // Default grouping fields
        public const string GroupingParameter_Category = ParameterName_Category;
        public const string GroupingParameter_Level = ParameterName_Level;
        public const string GroupingParameter_Family = ParameterName_Family;
        public static string GroupingParameter_Type = ColumnName_Type;
        public const string GroupingParameter_OpeningUID = ColumnName_OpeningUID;
        public const string GroupingParameter_DamperUID = "DamperUID";

        // Files and folders
        /// <summary>
        /// The category name used when several categories are chosen: "sp_" + Default_Global +
        /// ".xml" is File_sp_Default, and "sp_" + File_Default is the same file.
        /// </summary>
        public const string Default_Global = "Default";
        public const string File_Default = Default_Global + ".xml";
        public const string File_sp_Default = "sp_" + File_Default;
        public const string File_grouping_Default = "grouping_" + File_sp_Default;
        public const string File_SelectedParameters = "SelectedParameters.xml";
        public const string File_CreateSharedParametersOptionsFile = "CreateSharedParametersOptions.xml";
        public const string File_I_FormulaCheckFamily = "FormulaCheckFamily_I.rfa";
        public const string File_M_FormulaCheckFamily = "FormulaCheckFamily_M.rfa";
        public const string GLOBAL_CONSTANT_BidLibraryFolderName = "BidLibrary";
        public const string Global_Normatives = "Normatives";
        public const string Filter_XML = "XML files (*.xml)|*.xml";

        // Texts
        public const string FormCaptionSeparator = " - ";
        /// <summary>
        /// As bool.ToString gives them, so that bool.TryParse reads them back.
        /// </summary>
        public const string Bool_true = "True";
        public const string Bool_false = "False";
        /// <summary>
        /// Prefixes of parameter names whose column header drops them: the browser cuts 3 and 8
        /// characters, the lengths of these texts.
        /// </summary>
        public const string Prefix_CCS = "CCS";
        public const string Prefix_CCSSpace = "CCSSpace";
        public const string Prefix_PV_M = "PV_M";
        public const string FamilyHostingBehavior_ParameterName = "FamilyHostingBehavior";
    }
}
