/*
 * The contract for filling an ElementBrowserCompact from documents, elements and a selection. The
 * browser is passed by ref, so an implementation may replace the instance. The bool result reports
 * whether initialization succeeded.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IElementBrowserDataProceeder
    {
        bool InitElementBrowserData(
            Form                           form,
            UIApplication                  uiApp,
            List<Document>                 allDocuments,
            List<ElementInfoCS>            elements,
            HashSet<ElementInfoCS>         selectedElements,
            ref Controls.ElementBrowserCompact elementBrowser);
    }
}
