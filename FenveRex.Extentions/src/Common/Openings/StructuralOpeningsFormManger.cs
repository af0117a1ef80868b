using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// Collects and compares the window openings (OpeningsManagerWALL) of the active document with the windows and
    /// doors of its linked models (or, without links, of its own), and hands the rows to the openings' browser
    /// (ModlessInsertUpdate): on the first check it opens the browser, on a refresh it fills the open one again.
    /// </summary>
    public class StructuralOpeningsFormManger
    {
        // The browser's saved columns and grouping of the openings.
        public static string CategorySelectedParametersXmlFile = "OPNS01";

        private UIApplication _uiApp;

        public StructuralOpeningsFormManger(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        /// <summary>
        /// The linked models of the document (null without links: the document's own windows are used).
        /// </summary>
        public static List<DocumentInfo> GetLinkedDocuments(Document document)
        {
            List<DocumentInfo> linked = DocumentInfo.GetLinkedDocumentsInformation(document);
            return linked != null && linked.Count > 0 ? linked : null;
        }

        private List<Tuple<ElementInfoCS, DataRow>> Collect(out List<DocumentInfo> linked, out List<Document> allDocuments,
            out List<OpeningInfo> allOpenings, out DataTable elementRelations, out DataTable aditionalInfo)
        {
            Document document = _uiApp.ActiveUIDocument.Document;
            linked = GetLinkedDocuments(document);
            allDocuments = new List<Document> { document };
            if (linked != null)
                allDocuments.AddRange(linked.Select(x => x.document).Distinct());
            OpeningsManagerWALL manager = new OpeningsManagerWALL(document);
            return manager.CollectInitailDataComareWithReal(linked, out allOpenings, out elementRelations, out aditionalInfo);
        }

        /// <summary>
        /// Collects and compares, and opens the browser over the rows (the elements of the rows are selected).
        /// </summary>
        public Result RecheckWithLikedFile(ModlessInsertUpdate modlessInsertUpdate, out HashSet<ElementInfoCS> selectedElements, bool showOpeningHost)
        {
            List<DocumentInfo> linked;
            List<Document> allDocuments;
            List<OpeningInfo> allOpenings;
            DataTable elementRelations, aditionalInfo;
            List<Tuple<ElementInfoCS, DataRow>> tuples = Collect(out linked, out allDocuments, out allOpenings, out elementRelations, out aditionalInfo);
            List<ElementInfoCS> elements = tuples.Where(x => x.Item1 != null).Select(x => x.Item1).ToList();
            selectedElements = new HashSet<ElementInfoCS>(elements);
            return modlessInsertUpdate.ModifyElementsModless(tuples, allDocuments, elements, selectedElements, CategorySelectedParametersXmlFile,
                linked, allOpenings, elementRelations, aditionalInfo, null, showOpeningHost);
        }

        /// <summary>
        /// Collects and compares again and fills the open browser with the new rows.
        /// </summary>
        public void RecheckWithLikedFileRefresh(ModlessInsertUpdate modlessInsertUpdate)
        {
            if (modlessInsertUpdate.modifyFormModless == null)
                return;
            List<DocumentInfo> linked;
            List<Document> allDocuments;
            List<OpeningInfo> allOpenings;
            DataTable elementRelations, aditionalInfo;
            List<Tuple<ElementInfoCS, DataRow>> tuples = Collect(out linked, out allDocuments, out allOpenings, out elementRelations, out aditionalInfo);
            List<ElementInfoCS> elements = tuples.Where(x => x.Item1 != null).Select(x => x.Item1).ToList();
            string selectedCategory = null;
            modlessInsertUpdate.modifyFormModless.elementBrowser.InitOpenings2(_uiApp, allDocuments, elements, new HashSet<ElementInfoCS>(elements),
                null, tuples, ref selectedCategory, linked, allOpenings, elementRelations, aditionalInfo, true);
        }
    }
}
