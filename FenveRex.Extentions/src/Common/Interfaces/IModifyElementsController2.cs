/*
 * Initializes a controller with an ElementBrowserModify2 that is passed by ref.
 */
using FenveRex.Extentions.Common.Controls;

namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IModifyElementsController2
    {
        void InitController(ref ElementBrowserModify2 elementBrowser);
    }
}
