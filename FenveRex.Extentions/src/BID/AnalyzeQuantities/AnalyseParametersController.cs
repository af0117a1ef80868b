/*
 * Connects the element browser to parameter data. When the controller is initialised, it builds
 * the browser's ParameterData from the Revit application and every element category the browser
 * holds.
 */
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.ElementUtils;

using Tallenex.Mui;

using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Enums;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Interfaces;

using FenveRex.UnitUtilities;

namespace FenveRex.Extentions.BID.AnalyzeQuantities
{
    public class AnalyseParametersController : ElementInfoControlerModify2, IModifyElementsController2
    {
        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            // This replaces any ParameterData already set on the browser, so calling it again
            // rebuilds the data from the current categories.
            elementBrowser.bidBrowser.ParameterData = ParameterDataManager.Init(elementBrowser.uiApp, elementBrowser.GetAllElementsCategories());
        }
    }
}
