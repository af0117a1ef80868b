namespace FenveRex.Extentions.Resources.ML
{
    /// <summary>
    /// Message keys of the IFC elements to native (IFC/IfcInsertElements).
    /// </summary>
    public static class Ifc
    {
        public const string message001 = "message001";
        public const string message002 = "message002";
        public const string message003 = "message003";
        public const string message004 = "message004";
        public const string message005 = "message005";
        public const string message006 = "message006";
        public const string message007 = "message007";
        public const string message008 = "message008";
        public const string message009 = "message009";
        public const string messageDeleteElements = "messageDeleteElements";
        public const string messageWrongSize = "messageWrongSize";
    }
}
