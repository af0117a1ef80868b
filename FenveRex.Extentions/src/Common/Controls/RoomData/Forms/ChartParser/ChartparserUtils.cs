using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    class ChartparserUtils
    {
        public ChartparserUtils()
        {
        }
    }

   

    /// <summary>
    /// These are the parameter names
    /// </summary>
    public static class GlobalParameters
    {
        /// <summary>
        /// Noise data parameter name      
        /// </summary>
        public static string ALParameterName = "Al";
        public static string BLParameterName = "Bl";

        /// <summary>
        /// noise chart parameters
        /// </summary>
        public static string AParameterName = "a";
        public static string BParameterName = "b";
        public static string BFormulaParameterName = "b_formula";

        /// <summary>
        /// important parameter in database and main autodesk revit standard family parameters
        /// </summary>
        public static string ductWidthParameterName = "Duct Width";
        public static string PressureHelpParameterName = "Pressure Help";
        public static string LengthHelpParameterName = "Length Help";
        public static string FlowHelpParameterName = "Flow Help";
        public static string AirFlowParameterName = "Air Flow";
        public static string AirPreassureDrop = "Air Pressure Drop";
        public static string chartInformationFamilyDocParametrName = "ChartReader_XML";
        public static string chartInformationFileName = "xmlFileName";
    }
}
