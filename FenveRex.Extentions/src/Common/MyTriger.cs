/*
 * Holds a Revit updater's id together with the document, application and a modeless form. The id
 * is built from the add-in id and a Guid the caller supplies. The static helpers register or
 * unregister by add-in id and Guid. The instance RegisterUpdater taking a UIApplication fills the
 * fields from the active add-in and document, then registers this instance without adding any
 * triggers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using FenveRex.Extentions.Common;

namespace FenveRex.Extentions.Common
{
    public class MyTriger : IUpdater
    {
        public static bool m_updateActive = false;

        private AddInId addinID;
        private UpdaterId updaterID;


        public Document _document = null;
        public UIApplication _uiApp = null;
        public ICollection<ElementId> elementIds = null;
        public EventHandler callbackRefresh = null;
        public System.Windows.Forms.Form modifyFormModless = null;

        /// <summary>
        /// Leaves addinID and updaterID null, so GetUpdaterId returns null until the UIApplication
        /// overload of RegisterUpdater assigns them.
        /// </summary>
        public MyTriger() { }
        public MyTriger(AddInId id, Guid updaterIDGuid)
        {
            addinID = id;
            updaterID = new UpdaterId(addinID, updaterIDGuid);
        }

        public string GetAdditionalInformation()
        {
            return Localization.GetString("messageElemetsStateUpdaterAdditionalInformation");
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
            return Localization.GetString("globalCaptionElemetsStateUpdater");
        }

        /// <summary>
        /// The same add-in id and Guid give the same updater id, so UnregisterUpdater with those
        /// values removes it; an existing registration is kept.
        /// </summary>
        public static void RegisterUpdater(AddInId addInId, Guid updaterIDGuid)
        {
            IUpdater updater = new MyTriger(addInId, updaterIDGuid);

            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }

        /// <summary>
        /// Only stores the form reference; the ref parameter is never assigned, so the caller's
        /// variable is unchanged.
        /// </summary>
        public void SetModifyForm(ref System.Windows.Forms.Form modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }



        /// <summary>
        /// Unlike InterferenceCheckUpdater, an existing registration is left as it is instead of
        /// being replaced.
        /// </summary>
        public void RegisterUpdater(Autodesk.Revit.DB.IUpdater updater)
        {
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }

        /// <summary>
        /// Failures from the registry are logged rather than thrown.
        /// </summary>
        public static void UnregisterUpdater(AddInId addInId, Guid updaterIDGuid)
        {
            try
            {
                IUpdater updater = new MyTriger(addInId, updaterIDGuid);

                if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                {
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" UnregisterUpdater(AddInId addInId)  ", ex);
            }

        }
        public void Execute(UpdaterData data)
        {
            
        }

        public void RegisterUpdater(UIApplication uiApp, Guid updaterIDGuid, System.Windows.Forms.Form formModless)
        {
            if (uiApp != null)
            {
                try
                {
                    // Fields are assigned in order. If ActiveUIDocument is null, addinID and
                    // updaterID are already replaced when the exception is swallowed, while
                    // _document, _uiApp and the form keep their old values.
                    addinID = uiApp.ActiveAddInId;
                    if (addinID != null)
                    {
                        updaterID = new UpdaterId(addinID, updaterIDGuid);
                        _document = uiApp.ActiveUIDocument.Document;
                        _uiApp = uiApp;
                        this.modifyFormModless = formModless;
                        RegisterUpdater(this);
                    }
                }
                catch
                { }
            }
        }
    }
}
