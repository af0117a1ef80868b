/*
 * A multiconfiguration controller whose only own behavior runs on close. It turns off
 * FromSelection, calls refreshCallback with an empty string when set, and reapplies the sort
 * filter of the browser's current multiconfiguration controller. Any exception in the refresh
 * steps is ignored.
 */
using System;
using System.Windows.Forms;

using FenveRex.Extentions;
using NordeMex.Utilities;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace FenveRex.Extentions.Common.Openings.Controllers
{
    class CutOpeningStructMultiConfController : FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Modless_MulticonfigurationController
    {
        public Func<String, bool> refreshCallback;

        public CutOpeningStructMultiConfController(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {
            // A null SortFilterController throws here and is ignored, so construction still
            // completes.
            try
            {
                this.SortFilterController.FromSelection = false;
            }
            catch { }
        }

        public override void CloseDataRefresh()
        {
            if (this.SortFilterController != null)
                this.SortFilterController.FromSelection = false;

            try
            {
                if (refreshCallback != null)
                    refreshCallback(String.Empty);

                if (_elementBrowser.FormMultiConfigurationController != null && _elementBrowser.FormMultiConfigurationController.SortFilterController != null)
                    _elementBrowser.FormMultiConfigurationController.SetSortFilter();
            }
            catch { }
        }
    }
}
