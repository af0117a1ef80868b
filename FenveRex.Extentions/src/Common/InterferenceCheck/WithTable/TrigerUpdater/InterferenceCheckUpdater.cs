/*
 * A Revit dynamic model updater that hands every triggered change to the callbackRefresh delegate.
 * Its updater id combines the add-in id with a fixed Guid, so the static register and unregister
 * helpers and any instance created for the same add-in address the same registered updater. The
 * instance RegisterUpdater needs _document and elementIds assigned first, since it builds its
 * triggers from them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveRex.Extentions.Utilities.TrigerUpdater
{
    public class InterferenceCheckUpdater : IUpdater
    {
        public static bool m_updateActive = false;

        private AddInId addinID;
        private UpdaterId updaterID;

        public Document _document = null;

        public ICollection<ElementId> elementIds = null;
        public EventHandler callbackRefresh = null;
        private UIDocument _uidoc = null;

        public InterferenceCheckUpdater(AddInId id)
        {
            addinID = id;
            // The Guid is constant, so two instances made from the same add-in id count as the
            // same updater in UpdaterRegistry.
            updaterID = new UpdaterId(addinID, new Guid("11f884cd-3e8e-4d90-b077-e82120f2dcd5"));
        }

        public string GetAdditionalInformation()
        {
            return "Automatically call interference check update";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.MEPSystems;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }

        public string GetUpdaterName()
        {
            return "Interference Check Updater";
        }

        public static void RegisterUpdater(AddInId addInId)
        {
            IUpdater updater = new InterferenceCheckUpdater(addInId);

            // Registers only once. The second argument marks the updater as optional, and no
            // triggers are added here.
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }

        public void RegisterUpdater(Autodesk.Revit.DB.IUpdater updater)
        {
            // An updater registered before (by the static method or for other elements) is
            // replaced, so this instance gets the triggers for _document and elementIds.
            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            // Registration must come before AddTrigger, which needs a registered updater id. The
            // geometry and deletion triggers cover only the ids in elementIds.
            UpdaterRegistry.RegisterUpdater(updater, true);
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementIds, Element.GetChangeTypeGeometry());
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementIds, Element.GetChangeTypeElementDeletion());
            // A new element has an id that elementIds cannot hold, so additions are watched over
            // the document's elements.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, new ElementIsElementTypeFilter(true), Element.GetChangeTypeElementAddition());
        }
        public static void UnregisterUpdater(AddInId addInId)
        {
            IUpdater updater = new InterferenceCheckUpdater(addInId);

            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }

        /// <summary>
        /// Runs during Revit's change processing and passes the UpdaterData as sender. An unset
        /// callbackRefresh, or any exception thrown by it, is swallowed.
        /// </summary>
        public void Execute(UpdaterData data)
        {
            try
            {
                callbackRefresh(data, null);
            }
            catch
            { }
        }
    }
}
