namespace FenveRex.Extentions.MEP
{
    /// <summary>
    /// Parameter names and system classification texts that the system walkers read.
    /// </summary>
    public static class SystemGlobalParameters
    {
        public static string PressureDrop_ParameterName = "Pressure Drop";
        /// <summary>
        /// The balancing part of an element's pressure drop, written by the balancing.
        /// </summary>
        public static string PressureDropB_ParameterName = "Pressure Drop B";
        /// <summary>
        /// Yes/No parameter set to 1 on an element once it is balanced.
        /// </summary>
        public static string Balanced_ParameterName = "Balanced";
        public static string CenterRadius_ParameterName = "Center Radius";
        public static string NominalDiameter_ParameterName = "Nominal Diameter";

        /// <summary>
        /// Looked for inside the system classification text (for example Supply Air, Return
        /// Air).
        /// </summary>
        public static string supplyDirection = "Supply";
        public static string returnDirection = "Return";
    }
}
