using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FenveRex.Extentions.BIDGUI.Forms;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.BIDGUI.UpdateTriggers
{
    /// <summary>
    /// The updater of the modeless BID data form: the element browser's updater (same updater id,
    /// registration and triggers, so ModifyModlessTriger.UnregisterUpdater removes it) that mirrors
    /// additions, deletions and changes of the form's categories into the form instead of the
    /// browser. Nothing is done while the form has its updater turned off (its own edits).
    /// </summary>
    public class BidDataFormModlessTriger : ModifyModlessTriger, IUpdater
    {
        public FormBidData formBidData;

        public BidDataFormModlessTriger(AddInId id)
            : base(id)
        {
        }

        public void SetModifyForm(ref FormBidData formBidData)
        {
            this.formBidData = formBidData;
        }

        public new void Execute(UpdaterData data)
        {
            try
            {
                if (formBidData == null || formBidData.IsDisposed || !formBidData.bidData.ExecuteUpdater)
                    return;
                var bidData = formBidData.bidData;
                // Added elements of the form's categories: the data is collected again.
                List<Element> added = data.GetAddedElementIds().Select(id => CollectorUtils.GetElement(_document, id))
                    .Where(e => bidData.BidDataHolder.Check(e)).ToList();
                if (added.Count > 0)
                {
                    bidData.RefreshBidControllWithData();
                    return;
                }
                if (data.GetDeletedElementIds().Count > 0)
                {
                    bidData.RefreshTreeByEliminatingDestryedElementsInMainTable();
                }
                List<Element> modified = data.GetModifiedElementIds().Select(id => CollectorUtils.GetElement(_document, id))
                    .Where(e => bidData.BidDataHolder.Check(e)).ToList();
                if (modified.Count > 0)
                {
                    bidData.RefreshDataLightByUpdatingInfoAndSavedParameters(modified);
                }
            }
            catch
            {
            }
        }
    }
}
