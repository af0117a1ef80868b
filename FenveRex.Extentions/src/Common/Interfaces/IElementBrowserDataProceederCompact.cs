using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.Common.Interfaces
{
    /// <summary>
    /// Has the same signature as the non-compact variant. It fills an ElementBrowserCompact, which
    /// is passed by ref and so may be replaced, and returns whether it succeeded.
    /// </summary>
    public interface IElementBrowserDataProceederCompact
    {
        bool InitElementBrowserData(
            Form form,
            UIApplication uiApp,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            ref Controls.ElementBrowserCompact elementBrowser);
    }
}
