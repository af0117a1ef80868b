namespace NordeMex.ElementExtentions
{
    /// <summary>
    /// Outcome codes for loading a family; Unknown is the default value.
    /// </summary>
    public enum LoadFamilyResult
    {
        Unknown,
        AlreadyExistsOrRevitFailed,
        FileNotFound,
        LibraryNotFound,

        /// <summary>
        /// Loaded successfully
        /// </summary>
        Loaded,

        /// <summary>
        /// Revit imagined error
        /// </summary>
        ErrorInvalidOperationException,

        AlreadyExists
    }
}
