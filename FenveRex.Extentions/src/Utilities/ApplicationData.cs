namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// The add-in's files in the user's application data folder. The class is part 006's
    /// ApplicationData (FenveRex.NetworkLicense.ExtentionFunctions), named here as this part's
    /// files call it; its static members are reached through this name.
    /// </summary>
    public class ApplicationData : FenveRex.NetworkLicense.ExtentionFunctions.ApplicationData
    {
        /// <summary>
        /// Reads the file of the user's settings folder as part 006's DeserializeXml does, through a file stream
        /// when useFileStreamForDeserializer (as the wall join configuration reads it); null when it is missing.
        /// </summary>
        public static object DeserializeXml(System.Type oSerializationClass, string sFileName, bool useFileStreamForDeserializer)
        {
            string path = GetFileName(sFileName, false);
            if (!System.IO.File.Exists(path))
                return null;
            return NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(oSerializationClass, path, useFileStreamForDeserializer);
        }
    }
}
