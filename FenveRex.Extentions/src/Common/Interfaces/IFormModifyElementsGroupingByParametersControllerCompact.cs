/*
 * The compact variant: it initializes a controller with an ElementBrowserCompact passed by ref.
 */
using FenveRex.Extentions.Common.Controls;

namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IFormModifyElementsGroupingByParametersControllerCompact
    {
        void InitController(ref ElementBrowserCompact elementBrowser);
    }
}
