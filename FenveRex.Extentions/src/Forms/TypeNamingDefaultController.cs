using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// The category browser's own type naming: a new naming for any symbol, with nothing to ask.
    /// </summary>
    public class TypeNamingDefaultController : ITypeNamingController
    {
        public NewTypeNaming ShowForm(FamilySymbol familySymbol)
        {
            return familySymbol == null ? null : new NewTypeNaming();
        }
    }
}
