namespace FenveRex.Extentions.Properties
{
    /// <summary>
    /// The add-in's plain resource values.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Folder under the user's application data that holds the suite's files.
        /// </summary>
        public static string ApplicationData_Product
        {
            get { return "FenveRex"; }
        }

        /// <summary>
        /// Folder under ApplicationData_Product that holds this add-in's files.
        /// </summary>
        public static string ApplicationData_SubProduct
        {
            get { return "Extentions"; }
        }
    }
}
