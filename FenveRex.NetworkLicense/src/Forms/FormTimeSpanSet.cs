/*
 * Dialog that edits the user license's release time split into hours and minutes. The constructor
 * loads the stored minutes into the two boxes, and OK adds them back up and saves them in the user
 * license. The runner's ResetTimer reads that value again each time it restarts the release timer.
 */
using System;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Products;
using FenveRex.NetworkLicense.Classes;
using FenveRex.NetworkLicense.SerializableObjects;

namespace FenveRex.NetworkLicense.Forms
{
    /// <summary>
    /// Sets the time without use after which a checked out network license is released
    /// </summary>
    public class FormTimeSpanSet : Form
    {
        /// <summary>
        /// Hours top out at 999 and minutes at 59, so the longest release time is 999 × 60 + 59 =
        /// 59999 minutes.
        /// </summary>
        private readonly NumericUpDown numericHours = new NumericUpDown { Name = "numericHours", Left = 12, Top = 32, Width = 80, Maximum = 999 };
        private readonly NumericUpDown numericMinutes = new NumericUpDown { Name = "numericMinutes", Left = 110, Top = 32, Width = 80, Maximum = 59 };

        public FormTimeSpanSet()
        {
            Text = CurrentComponent.Component.DisplayName;
            ClientSize = new System.Drawing.Size(300, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            var label = new Label { Text = Localization.GetString("labelLicenceReleaseTime"), Left = 12, Top = 10, Width = 280 };
            var ok = new Button { Name = "buttonOK", Text = Localization.GetString("buttonOK"), Left = 132, Top = 64, Width = 75 };
            var cancel = new Button { Name = "buttonCancel", Text = Localization.GetString("buttonCancel"), Left = 213, Top = 64, Width = 75, DialogResult = DialogResult.Cancel };
            // With no stored license, the default of 60 minutes shows as 1 hour 0 minutes.
            UserLicence userLicense = NetworkLicenseManager.OpenUserLicense() ?? new UserLicence();
            // For example, 150 stored minutes show as 2 hours and 30 minutes; hours above 999 are
            // clipped so the box accepts the value.
            numericHours.Value = Math.Min(numericHours.Maximum, userLicense.ReleaseTimeMinutes / 60);
            numericMinutes.Value = userLicense.ReleaseTimeMinutes % 60;
            ok.Click += OkClick;
            Controls.AddRange(new Control[] { label, numericHours, numericMinutes, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        // Keeps the release time in the user license; it must be at least one minute.
        private void OkClick(object sender, EventArgs e)
        {
            // For example, 2 hours 30 gives 150 minutes, while 0 hours 0 is refused below and the
            // dialog stays open because DialogResult stays unset.
            int minutes = (int)numericHours.Value * 60 + (int)numericMinutes.Value;
            if (minutes < 1)
            {
                MessageBox.Show(Localization.GetString("messageReleaseTimeTooShort"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The license is read again at save time and only the release time changes, so the
            // other stored fields are kept; with none stored, a default license is made.
            UserLicence userLicense = NetworkLicenseManager.OpenUserLicense() ?? UserLicence.CreateDefaultUserLicense();
            userLicense.ReleaseTimeMinutes = minutes;
            NetworkLicenseManager.SaveUserLicense(userLicense);
            DialogResult = DialogResult.OK;
        }
    }
}
