namespace FenveRex.Extentions.UniformatClasificationReader
{
    /// <summary>
    /// Names the element grid uses for the Uniformat classification.
    /// </summary>
    public static class GlobalParameters
    {
        /// <summary>
        /// The grid column holding an element's Uniformat code: Revit's Assembly Code parameter.
        /// </summary>
        public static string Column_Code = "Assembly Code";

        /// <summary>
        /// Hidden parameters whose names start with this text are still shown in the grid: the
        /// result parameters the tools write (res_Quantity, res_NestLevel, ...).
        /// </summary>
        public static string column_MakeVisibleParamStartingString = "res_";
    }
}
