// Stand-in for SoftwarePotentialTools.Forms.CheckoutDialog (not shipped): checks a licence out of the licence
// server. The server's stand-in always refuses, so this dialog can only say so.
using System.Windows.Forms;
using Sp.Agent;

namespace SoftwarePotentialTools.Forms
{
    public class CheckoutDialog : Form
    {
        public CheckoutDialog()
        {
            Text = "Check out licence";
            ClientSize = new System.Drawing.Size(384, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            bool answers = SpAgent.Distributors.CanConnect(SpAgent.Configuration.DistributorBaseUri);
            var label = new Label
            {
                Name = "labelStatus",
                Text = answers ? string.Empty : "The licence server does not answer: no licence can be checked out.",
                Left = 12, Top = 10, Width = 360, Height = 30
            };
            var close = new Button { Name = "buttonClose", Text = "Close", Left = 297, Top = 46, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { label, close });
            CancelButton = close;
        }
    }
}
