using Application = Autodesk.Revit.Creation.Application;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using System.Linq;

namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// Tracks the active project document together with every other document returned by
    /// DocumentInfo.GetAllDocumentsInformation for it.
    /// </summary>
    public class CutDocumentManager
    {
        private UIApplication _uiApp;
        private Application appCreate;
        private UIDocument uiDocument;
        private Document currentProjectDocument;

        public UIApplication uiApp { get { return _uiApp; } set { _uiApp = value; } }
        public Application AppCreate { get { return appCreate; } set { appCreate = value; } }
        public UIDocument UIDocument { get { return uiDocument; } set { uiDocument = value; } }
        public Document CurrentProjectDocument { get { return currentProjectDocument; } set { currentProjectDocument = value; } }
        public List<Document> AllDocuments => allDocumentsInfo.Select(x => x.document).ToList();

        private List<DocumentInfo> allDocumentsInfo = new List<DocumentInfo>();

        public List<DocumentInfo> AllDocumentsInfo { get { return allDocumentsInfo; } set { allDocumentsInfo = value; } }
        /// <summary>
        /// Selects entries whose instance is null, the opposite filter from LinkedDocuments, so the
        /// two lists do not describe the same entries.
        /// </summary>
        public List<DocumentInfo> LinkedDocumentsInfo => allDocumentsInfo.Where(x => x.instance == null).Select(y => y).ToList();
        public List<Document> LinkedDocuments => allDocumentsInfo.Where(x => x.instance != null).Select(y => y.document).ToList();


        public CutDocumentManager(UIApplication uiApp)
        {
            this.uiApp = uiApp;
            appCreate = uiApp.Application.Create;
            uiDocument = uiApp.ActiveUIDocument;
            // Reads ActiveUIDocument twice, so this throws if no document is open in the UI.
            currentProjectDocument = uiApp.ActiveUIDocument.Document;
            allDocumentsInfo = DocumentInfo.GetAllDocumentsInformation(currentProjectDocument, false, false, true);
        }

        public Element GetElement(int id)
        {
            // Looks the id up across all tracked documents, so the same integer id may match an
            // element in more than one of them.
            return CollectorUtils.GetElement(AllDocuments, id);
        }

        /// <summary>
        /// Treats an element as linked when its document path differs from the project path; any
        /// exception, or a null element, gives false.
        /// </summary>
        public bool IsElementLinked(Element element)
        {
            try
            {
                if (element != null && (element.Document != null && element.Document.PathName != this.CurrentProjectDocument.PathName))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
    }
}
