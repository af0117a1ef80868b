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

        private readonly Dictionary<ElementId, List<string>> _changes = new Dictionary<ElementId, List<string>>();

        // Stand-in only: the registry notes which trigger's kind of change took an element in.
        internal void AddTriggeredChange(ElementId id, string kind)
        {
            List<string> kinds;
            if (!_changes.TryGetValue(id, out kinds))
                _changes[id] = kinds = new List<string>();
            kinds.Add(kind);
        }

        // Whether the element was taken in by a trigger of this kind of change ("Any": by any trigger).
        public bool IsChangeTriggered(ElementId id, ChangeType changeType)
        {
            List<string> kinds;
            return _changes.TryGetValue(id, out kinds) && (changeType.Kind == "Any" || kinds.Contains(changeType.Kind));
        }

        public Document GetDocument() { return _document; }
        public ICollection<ElementId> GetAddedElementIds() { return _added; }
        public ICollection<ElementId> GetDeletedElementIds() { return _deleted; }
        public ICollection<ElementId> GetModifiedElementIds() { return _modified; }
    }
}
