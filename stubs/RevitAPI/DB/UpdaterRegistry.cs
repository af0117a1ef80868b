// Stand-in for the host's Autodesk.Revit.DB.UpdaterRegistry (Revit): the updaters that add-ins
// register and the triggers (document, elements, change type) each waits on. The stand-in keeps
// the register; it runs no updater on changes.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class UpdaterRegistry
    {
        private class Trigger
        {
            public Document Document;
            public ElementFilter Filter;
            public ICollection<ElementId> ElementIds;
            public ChangeType Change;
        }

        private static readonly Dictionary<UpdaterId, IUpdater> _updaters = new Dictionary<UpdaterId, IUpdater>();
        private static readonly Dictionary<UpdaterId, List<Trigger>> _triggers = new Dictionary<UpdaterId, List<Trigger>>();

        public static bool IsUpdaterRegistered(UpdaterId id) { return _updaters.ContainsKey(id); }

        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            UpdaterId id = updater.GetUpdaterId();
            if (_updaters.ContainsKey(id))
                throw new ArgumentException("The updater is already registered.");
            _updaters[id] = updater;
            _triggers[id] = new List<Trigger>();
        }

        public static void RegisterUpdater(IUpdater updater) { RegisterUpdater(updater, false); }

        public static void UnregisterUpdater(UpdaterId id)
        {
            if (!_updaters.Remove(id))
                throw new ArgumentException("The updater is not registered.");
            _triggers.Remove(id);
        }

        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change)
        {
            TriggersOf(id).Add(new Trigger { Document = document, Filter = filter, Change = change });
        }

        public static void AddTrigger(UpdaterId id, Document document, ICollection<ElementId> elementIds, ChangeType change)
        {
            TriggersOf(id).Add(new Trigger { Document = document, ElementIds = new List<ElementId>(elementIds), Change = change });
        }

        public static void RemoveDocumentTriggers(UpdaterId id, Document document)
        {
            TriggersOf(id).RemoveAll(t => t.Document == document);
        }

        private static List<Trigger> TriggersOf(UpdaterId id)
        {
            List<Trigger> triggers;
            if (!_triggers.TryGetValue(id, out triggers))
                throw new ArgumentException("The updater is not registered.");
            return triggers;
        }
    }
}
