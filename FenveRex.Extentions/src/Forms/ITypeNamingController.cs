using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// Asks how a new type of the given family symbol is named (the browser's type-name configuration button).
    /// </summary>
    public interface ITypeNamingController
    {
        NewTypeNaming ShowForm(FamilySymbol familySymbol);
    }
}
