using System.Windows.Forms;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// The saved configurations of the openings' browser (ModlessInsertUpdate) with one more control at the top: the
    /// check box that shows or hides the walls' (host) rows beside the openings' rows.
    /// </summary>
    public class ShowOpeningHostControl : MultiConfigurationController2
    {
        public CheckBox _checkBoxShowHideHost = new CheckBox();

        public ShowOpeningHostControl(string configurationFolder) : base(configurationFolder)
        {
            _checkBoxShowHideHost.Name = "checkBoxShowHideHost";
            _checkBoxShowHideHost.Text = Localization.GetString("checkBoxShowHideHost");
            _checkBoxShowHideHost.AutoSize = true;
        }

        public override void RefreshControls()
        {
            base.RefreshControls();
            if (_tableLayoutPanelTopControls != null && !_tableLayoutPanelTopControls.Controls.Contains(_checkBoxShowHideHost))
            {
                _tableLayoutPanelTopControls.Controls.Add(_checkBoxShowHideHost);
            }
        }
    }
}
