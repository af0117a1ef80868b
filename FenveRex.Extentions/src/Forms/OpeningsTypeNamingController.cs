namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// The type naming that the family symbol selection (FamilySymbolSelectionUtils) hands to the category browser
    /// for openings. NewTypeNaming holds no members yet (its readers, the openings' CreateNewType, are not written),
    /// so it names new types as the browser's own naming does.
    /// </summary>
    public class OpeningsTypeNamingController : TypeNamingDefaultController
    {
    }
}
