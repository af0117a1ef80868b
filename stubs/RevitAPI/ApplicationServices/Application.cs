// Stand-in for the host's Autodesk.Revit.ApplicationServices.Application (Revit): the application
// the documents belong to; OpenDocumentFile opens a stand-in model file (see DB/ModelFile).
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        private readonly List<Document> _documents = new List<Document>();

        public string VersionName { get { return "Autodesk Revit 2019"; } }

        public ProductType Product { get { return ProductType.Revit; } }

        // The factory of geometry objects.
        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();

        // Revit's shortest allowed curve: 1/32 inch, in feet.
        public double ShortCurveTolerance { get { return Line.ShortCurveTolerance; } }

        // Stand-in only: the documents opened so far.
        public IList<Document> OpenDocuments { get { return _documents; } }

        public DocumentSet Documents
        {
            get
            {
                var set = new DocumentSet();
                foreach (var document in _documents) set.Insert(document);
                return set;
            }
        }

        // The id of the add-in whose code runs now; the host sets it (from the manifest's AddInId)
        // before it calls the add-in.
        public AddInId ActiveAddInId { get; set; }

        public string SharedParametersFilename { get; set; }

        // Raised by Document.Close before and after the document closes.
        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentClosingEventArgs> DocumentClosing;
        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentClosedEventArgs> DocumentClosed;

        internal void RaiseDocumentClosing() { DocumentClosing?.Invoke(this, new Autodesk.Revit.DB.Events.DocumentClosingEventArgs()); }

        internal void RaiseDocumentClosed() { DocumentClosed?.Invoke(this, new Autodesk.Revit.DB.Events.DocumentClosedEventArgs()); }

        public DefinitionFile OpenSharedParameterFile() { return DefinitionFile.Open(SharedParametersFilename); }

        // A new, unsaved project holding what the template (a stand-in model file) holds.
        public Document NewProjectDocument(string templateFileName)
        {
            Document document = OpenDocumentFile(templateFileName);
            document.PathName = string.Empty;
            return document;
        }

        public Document OpenDocumentFile(string modelPathName)
        {
            var document = ModelFile.Read(modelPathName);
            document.Application = this;
            _documents.Add(document);
            // The models that the file links open with it, as the host loads a model's links.
            foreach (string link in document.LinkFiles)
                if (!_documents.Exists(d => d.PathName == link))
                    OpenDocumentFile(link);
            return document;
        }
    }
}
