namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// The naming of a new type chosen in the type-naming dialog, which the category browser's controller keeps
    /// (CategoryBrowserController.ntn) for the types it creates. Its readers (the openings' CreateNewType) are not
    /// written yet, so it holds no members.
    /// </summary>
    public class NewTypeNaming
    {
    }
}
