/*
 * Classes of characters: Undefined (0), Numeric, Lower and Upper.
 */
namespace FenveRex.Extentions.Common.Controls.SortGrids
{
    public enum SymbolType
    {
        Undefined = 0,
        Numeric = 1,
        Lower = 2,
        Upper = 3
    }
}
