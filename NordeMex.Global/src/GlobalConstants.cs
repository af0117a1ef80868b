/*
 * Gathers the fixed text that the program uses for element parameter names, file extensions,
 * library and folder names, a group name and table columns, and adds StringBool, a small holder
 * that pairs a string with a flag. The class has no behaviour of its own, and callers read its
 * members directly. The first nine names are const, so their values are copied into each calling
 * assembly at compile time. The rest are mutable public static fields, read at run time and set by
 * static initializers in declaration order.
 */
using System;
using NordeMex.Global.StorageClasses;

namespace NordeMex.Global
{
    public class GlobalConstants
    {
        /// <summary>
        /// Because these names are const, a change to them reaches other assemblies only after
        /// those assemblies are rebuilt.
        /// </summary>
        public const string ParameterName_BID_Phase = "BID_Phase";
        public const string ParameterName_BID_Keynote = "BID_Keynote";

        //Dimensions
        public const string ParameterName_HostID = "HostID";
        public const string ParameterName_B_Start = "B_Start";
        public const string ParameterName_B_End = "B_End";
        public const string ParameterName_Sh_Start = "Sh_Start";
        public const string ParameterName_Sh_End = "Sh_End";
        public const string ParameterName_Lengthen_Start = "Lengthen_Start";
        public const string ParameterName_Lengthen_End = "Lengthen_End";
        public const string ParameterName_Lengthen_Start_True = "Lengthen_Start_True";
        public const string ParameterName_Lengthen_End_True = "Lengthen_End_True";

        //File extensions
        public static string FileExtention_XML = ".xml";
        /// <summary>
        /// The extensions keep their leading period, which is the same form that Path.GetExtension
        /// returns.
        /// </summary>
        public static string FileExtention_HTML = ".html";
        public static string FileExtention_HTM = ".htm";

        //Revit Project Libraries
        public static string MetricLibrary = "Metric Library";
        public static string ImperialLibrary = "Imperial Library";

        //Folders
        public static string Folder_SortingFilters = "SortingFilters";
        public static string Folder_MultiConfigurations = "MultiConfigurations";
        /// <summary>
        /// Static initializers run in textual order, so both parts are already set here and the
        /// result is MultiConfigurations\SortingFilters. Moving this line above them would join two
        /// nulls and leave only the backslash. The separator is fixed to the Windows backslash.
        /// </summary>
        public static string Folder_MultiConfigurationSortingFilters = Folder_MultiConfigurations + @"\" + Folder_SortingFilters;

        public static string GroupName_BID_Grouping = "BID Grouping";

        public static string ParameterName_Name = "Name";
        public static string ParameterName_Mark = "Mark";
        public static string ParameterName_Type = "Type";
        public static string ParameterName_Symbol = "Symbol";

        public static string ParameterName_res_Quantity = "res_Quantity";

        public static string ParameterName_RangePipe = "Range Pipe";

        public static string ParameterName_Zone_Name = "Zone Name";

        /// <summary>
        /// A lookup by name matches only the exact characters, so these non-ASCII names with
        /// diacritics rely on the file keeping an encoding that preserves them.
        /// </summary>
        public static string MechaninisVedinimas_ParameterName = "Mechaninis vėdinimas";
        public static string IsPagalbine_ParameterName = "Pagalbinė patalpa";
        public static string BuildingFunctionParamName = "Pastato paskirtis"; //BuildingFunction
        public static string RoomTypeParamName = "Patalpos Tipas"; //RoomType
        public static string Rekuperacija_ParameterName = "Rekuperacija"; //HasRecovery
        public static string IsHeated1_ParameterName = "Šildoma Patalpa";
        public static string IsHeated_ParameterName = "Šilta patalpa"; //IsHeated
        public static string internalTemperatureWinter = "Teta_i_w";
        /// <summary>
        /// The name starts with the Greek letter theta, so it cannot be written in plain ASCII.
        /// </summary>
        public static string Teta_it_ParameterName = "θit"; //WinterTemp

        // Fabrication
        public static string ParameterName_Slope = "Slope";
        public static string ParameterName_Bottom_Slope = "Bottom Slope";
        public static string ParameterName_Top_Slope = "Top Slope";
        public static string ParameterName_FM_HostMemberSortMark = "FM HostMemberSortMark";
        public static string ParameterName_FM_HostMemberSortMarkFallback = "FM HostSortMark";
        public static string ParameterName_FM_SortMark = "FM SortMark";
        public static string ParameterName_Framing_Member_Type = "Framing Member Type";
        public static string ParameterName_Framing_Member_Volume = "Framing Member Volume";
        public static string ParameterName_FM_SortNumber = "FM SortNumber";
        public static string ParameterName_FM_SortSubNumber = "FM SortSubNumber";
        public static string ParameterName_Specification = "Specification";
        public static string ParameterName_Priority = "Priority";
        public static string ParameterName_Pack = "Pack";
        public static string ParameterName_Crown = "Crown";
        public static string ParameterName_Number_In_Crown = "Number in Crown";
        public static string ParameterName_Crown_Name = "Crown Name";

        // CNC MACROS

        public static string ParameterName_Add_Cut_Ends = "Add Cut Ends";
        public static string ParameterName_Cut_Start_End = "Cut Start End";
        public static string ParameterName_Cut_End_End = "Cut End End";
        public static string ParameterName_CNC_Command = "CNC Command";
        public static string ParameterName_Additional_Cut = "Additional Cut";

        // Table Names

        public static string Name_ColumnName = "Name";
        public static string Value_ColumnName = "Value";
        public static string Display_ColumnName = "Display";

        public static string START_FLANGE = "Start Flange";
        public static string END_FLANGE = "End Flange";

    }

    namespace StorageClasses
    {
        /// <summary>
        /// Pairs a string with a flag through public fields. The parameterless constructor leaves
        /// stringValue null and boolValue false.
        /// </summary>
        public class StringBool
        {
            public string stringValue;
            public bool boolValue;
            public StringBool() { }
            public StringBool(string s, bool b)
            {
                stringValue = s;
                boolValue = b;
            }
        }
    }
}
