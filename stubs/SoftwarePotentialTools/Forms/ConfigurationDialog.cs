// Stand-in for SoftwarePotentialTools.Forms.ConfigurationDialog (not shipped): sets the licence server's address.
using System;
using System.Windows.Forms;
using Sp.Agent;

namespace SoftwarePotentialTools.Forms
{
    public class ConfigurationDialog : Form
    {
        private readonly TextBox textBoxAddress = new TextBox { Name = "textBoxAddress", Left = 12, Top = 32, Width = 360 };
        private readonly Label labelStatus = new Label { Name = "labelStatus", Left = 12, Top = 60, Width = 360 };

        public ConfigurationDialog()
        {
            Text = "Licence server";
            ClientSize = new System.Drawing.Size(384, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            var label = new Label { Text = "Licence server address:", Left = 12, Top = 10, Width = 360 };
            var ok = new Button { Name = "buttonOK", Text = "OK", Left = 216, Top = 92, Width = 75 };
            var cancel = new Button { Name = "buttonCancel", Text = "Cancel", Left = 297, Top = 92, Width = 75, DialogResult = DialogResult.Cancel };
            Uri current = Hellper.GetDistributorURI();
            textBoxAddress.Text = current == null ? string.Empty : current.OriginalString;
            ok.Click += OkClick;
            Controls.AddRange(new Control[] { label, textBoxAddress, labelStatus, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        // Keeps the address and says whether the licence server answers there (the stand-in never does).
        private void OkClick(object sender, EventArgs e)
        {
            Uri uri;
            if (!Uri.TryCreate(textBoxAddress.Text.Trim(), UriKind.Absolute, out uri))
            {
                labelStatus.Text = "Not a valid address.";
                return;
            }
            SpAgent.Configuration.DistributorBaseUri = uri;
            if (!SpAgent.Distributors.CanConnect(uri))
            {
                labelStatus.Text = "The licence server does not answer.";
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
