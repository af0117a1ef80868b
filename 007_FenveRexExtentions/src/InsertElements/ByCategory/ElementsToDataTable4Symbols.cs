using FenveRex.Extentions.Common.Controls;

namespace FenveRex.Extentions.InsertElements.ByCategory
{
    /// <summary>
    /// Builds the insertion browser's table of family types, as the element browser builds its
    /// tables.
    /// </summary>
    public class ElementsToDataTable4Symbols : ElementsToDataTable
    {
        public ElementsToDataTable4Symbols(bool showProgressBar) : base(showProgressBar)
        {
        }
    }
}
