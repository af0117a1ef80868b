/*
 * Initializes a controller with an ElementBrowserCompact, which is passed by ref.
 */
using FenveRex.Extentions.Common.Controls;

namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IFormModifyElementsGroupingByParametersController
    {
        void InitController(ref ElementBrowserCompact elementBrowser);
    }
}
