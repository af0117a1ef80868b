namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Names of the type parameters that mark a family as a virtual-grid part and tell what it
    /// is, the values those parameters take, and the grid's size limit.
    /// </summary>
    public static class GlobalParametersVG
    {
        /// <summary>
        /// Type parameter whose text says what kind of sub component a family is.
        /// </summary>
        public static string VirtualGridSubComponentParameter = "VirtualGridSubComponent";
        public static string VirtualGridSubComponentParameterValue = "Diffuser";
        public static string VirtualGridSubComponentParameterValueSprinkler = "Sprinkler";

        /// <summary>
        /// Type parameter of a grid family whose text is Supply or Return.
        /// </summary>
        public static string VirtualGridClassificationTypeParameter = "VirtualGridClassificationType";
        public static string VirtualGridSubComponentParameterValueSupply = "Supply";
        public static string VirtualGridSubComponentParameterValueReturn = "Return";

        /// <summary>
        /// Type parameters of a grid family whose texts name its throw parameters and give their
        /// captions.
        /// </summary>
        public static string VirtualGridThrowParameter = "VirtualGridThrowParameter";
        public static string VirtualGridThrowParameterDisplayName = "VirtualGridThrowParameterDisplayName";
        public static string VirtualGridCalculatedThrowParameter = "VirtualGridCalculatedThrowParameter";
        public static string VirtualGridCalculatedThrowParameterDisplayName = "VirtualGridCalculatedThrowParameterDisplayName";

        /// <summary>
        /// Largest number of grid elements along X and along Y.
        /// </summary>
        public static int VirtualGridMaxXYCount = 100;
    }
}
