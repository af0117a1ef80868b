// Stand-in for Autodesk.Revit.DB.DocumentSet (Revit API): a set of documents, such as those open in
// the application (the host document and the linked ones).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> _documents;

        internal DocumentSet(IEnumerable<Document> documents)
        {
            _documents = new List<Document>(documents);
        }

        public IEnumerator GetEnumerator() { return _documents.GetEnumerator(); }
    }
}
