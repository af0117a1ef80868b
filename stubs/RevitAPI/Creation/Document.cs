// Stand-in for Autodesk.Revit.Creation.Document: the creation methods of a project document; what
// they create goes into the document's store.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document document;

        internal Document(Autodesk.Revit.DB.Document document)
        {
            this.document = document;
        }
    }
}
