/*
 * Holds static, reassignable strings naming shared parameter files, a parameter group, category
 * identifiers and one parameter name.
 */
namespace FenveRex.Extentions.Common.Controls.DataReader
{
    public class RoomSpaceGlobalParameters
    {
        public static string ProjectSharedParametersFile = "ProjectParametes.txt";
        public static string ProjectSharedParametersGroupName = "GeneralParameter";
        public static string tools4RevitSharedFile = "T4R_SharedParameters.txt";
        public static string wordMEPSpaces = "OST_MEPSpaces";
        public static string wordRooms = "OST_Rooms";
        /// <summary>
        /// This prefix starts both category strings above.
        /// </summary>
        public static string wordOST = "OST_";
        public static string parameterName_HVACId = "HVAC ID";
    }
}
