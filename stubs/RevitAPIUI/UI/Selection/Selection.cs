// Stand-in for the host's Autodesk.Revit.UI.Selection.Selection (Revit): the selected elements and
// the user's picks. There is no user here: the host fills a queue of picks (the host example takes
// them from its command line) and each pick takes the next one, in order; when none is left the pick
// is cancelled, as when the user presses Esc.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private readonly Document _document;
        private readonly Queue<ElementId> _picks = new Queue<ElementId>();
        private List<ElementId> _selected = new List<ElementId>();

        public Selection(Document document) { _document = document; }

        // Stand-in only: the host queues the element ids that the next picks return.
        public void QueuePick(ElementId elementId) { _picks.Enqueue(elementId); }

        public ICollection<ElementId> GetElementIds() { return _selected.ToList(); }

        public void SetElementIds(ICollection<ElementId> elementIds) { _selected = elementIds.ToList(); }

        public Reference PickObject(ObjectType objectType) { return PickObject(objectType, null); }

        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            Prompt(statusPrompt);
            if (_picks.Count == 0)
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            var element = _document.GetElement(_picks.Dequeue());
            if (element == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The picked element is not in the document.");
            return new Reference(element);
        }

        public IList<Reference> PickObjects(ObjectType objectType) { return PickObjects(objectType, null); }

        // Takes every pick left in the queue (the user clicks Finish after them).
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt)
        {
            Prompt(statusPrompt);
            var picked = new List<Reference>();
            while (_picks.Count > 0)
                picked.Add(PickObject(objectType));
            return picked;
        }

        public IList<Element> PickElementsByRectangle() { return PickElementsByRectangle(null); }

        public IList<Element> PickElementsByRectangle(string statusPrompt)
        {
            return PickObjects(ObjectType.Element, statusPrompt).Select(r => _document.GetElement(r)).ToList();
        }

        private static void Prompt(string statusPrompt)
        {
            if (!string.IsNullOrEmpty(statusPrompt))
                System.Console.WriteLine("[host] " + statusPrompt);
        }
    }
}
