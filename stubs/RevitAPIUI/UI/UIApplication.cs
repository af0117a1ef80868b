// Stand-in for the host's Autodesk.Revit.UI.UIApplication (Revit): the running host, with its
// active document.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
            Running = this;
        }

        // Stand-in only: the host has one running application, which its documents' UIDocuments give.
        internal static UIApplication Running { get; private set; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; private set; }
        // The host (and the stand-in's users) set it; the host's own is read-only.
        public UIDocument ActiveUIDocument { get; set; }

        public UIDocument OpenAndActivateDocument(string fileName)
        {
            ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(fileName));
            return ActiveUIDocument;
        }
    }
}
