using System.Drawing;
using System.Windows.Forms;
using NordeMex.Global;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The host form of the compact element browser (ElementBrowserCompact). ExitCode tells the caller
    /// why the form closed (e.g. AnotherElementGroping: build the browser again with the new columns).
    /// Its size, place and the browser's splitter are kept between sessions (FormSettingsManager).
    /// </summary>
    public class FormModifyElementsGroupingByParametersCompact : Form
    {
        public FormExitCodes ExitCode;
        public ElementBrowserCompact elementBrowser;

        public FormModifyElementsGroupingByParametersCompact()
        {
            elementBrowser = new ElementBrowserCompact { Name = "elementBrowser", Dock = DockStyle.Fill };
            Controls.Add(elementBrowser);
            Name = "FormModifyElementsGroupingByParametersCompact";
            ClientSize = new Size(900, 500);
            StartPosition = FormStartPosition.CenterScreen;
            Tallenex.Mui.Localization.SetControlsText(this);
            Load += (s, e) => FormSettings.FormSettingsManager.LoadFormData(this);
            FormClosing += (s, e) => FormSettings.FormSettingsManager.SaveFormData(this);
        }
    }
}
