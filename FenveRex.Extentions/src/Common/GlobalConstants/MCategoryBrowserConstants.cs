namespace NordeMex.GlobalConstants
{
    /// <summary>
    /// Columns of the category browser's table of open documents, which its documents combo box
    /// shows by title and keys by the document's hash code.
    /// </summary>
    public class MCategoryBrowserConstants
    {
        public const string ColumnName_Title = "Title";
        public const string ColumnName_HashCode = "HashCode";
    }
}
