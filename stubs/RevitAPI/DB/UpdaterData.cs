// Stand-in for the host's Autodesk.Revit.DB.UpdaterData (Revit): what an updater is handed, the
// document and the ids of the elements added, deleted and changed.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class UpdaterData
    {
        private readonly Document _document;
        private readonly ICollection<ElementId> _added, _deleted, _modified;

        public UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> deleted, ICollection<ElementId> modified)
        {
            _document = document;
            _added = added ?? new List<ElementId>();
            _deleted = deleted ?? new List<ElementId>();
            _modified = modified ?? new List<ElementId>();
        }

        public Document GetDocument() { return _document; }
        public ICollection<ElementId> GetAddedElementIds() { return _added; }
        public ICollection<ElementId> GetDeletedElementIds() { return _deleted; }
        public ICollection<ElementId> GetModifiedElementIds() { return _modified; }
    }
}
