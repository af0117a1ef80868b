/*
 * Dialog for the shared folder that holds the license file. The text box starts from the location
 * NetworkLicenseLocationManager reports and can be filled from a folder browser. OK saves the
 * trimmed text, checks the user license read after the save, warns when the check fails, and
 * closes with OK either way.
 */
using System;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Products;
using FenveRex.NetworkLicense.Classes;

namespace FenveRex.NetworkLicense.Forms
{
    /// <summary>
    /// Sets the shared folder that holds the network license file
    /// </summary>
    public class LicenseLocationForm : Form
    {
        private readonly TextBox textBoxLocation = new TextBox { Name = "textBoxLocation", Left = 12, Top = 32, Width = 330 };

        public LicenseLocationForm()
        {
            Text = CurrentComponent.Component.DisplayName;
            ClientSize = new System.Drawing.Size(384, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            var label = new Label { Text = Localization.GetString("labelLicenceLocation"), Left = 12, Top = 10, Width = 360 };
            var browse = new Button { Name = "buttonBrowse", Text = "...", Left = 348, Top = 31, Width = 24 };
            var ok = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), Left = 216, Top = 64, Width = 75 };
            var cancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), Left = 297, Top = 64, Width = 75, DialogResult = DialogResult.Cancel };
            textBoxLocation.Text = new NetworkLicenseLocationManager().GetNetworkLicenceLocation();
            browse.Click += BrowseClick;
            ok.Click += OkClick;
            Controls.AddRange(new Control[] { label, textBoxLocation, browse, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void BrowseClick(object sender, EventArgs e)
        {
            // The browser opens at the folder already typed; on cancel the text box keeps its
            // text.
            using (var dialog = new FolderBrowserDialog { SelectedPath = textBoxLocation.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    textBoxLocation.Text = dialog.SelectedPath;
            }
        }

        // Saves the folder and tells the user when the license file is not found there.
        private void OkClick(object sender, EventArgs e)
        {
            // The save comes first because the check below reads the user license afresh, and it
            // only sees the new location after it is stored.
            new NetworkLicenseLocationManager().SetNetworkLicenceLocation(textBoxLocation.Text.Trim());
            string message;
            // This overload takes the whole user license, while the runner checks its LicensePath
            // string.
            if (!NetworkLicenseLocationManager.CheckLicensePath(NetworkLicenseManager.OpenUserLicense(), out message))
                MessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // OK is set even after a warning, so the dialog closes and nothing undoes the location
            // already saved.
            DialogResult = DialogResult.OK;
        }
    }
}
