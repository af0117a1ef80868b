using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Controls.DefineConnections
{
    /// <summary>
    /// Asks how the framing pieces' support loads are written onto the selected beams (Modify2BidCntroller's
    /// "Define connections"): the standard they follow and whether the beam and slab cooperate well.
    /// Written from its caller; SetLoad writes the loads with the chosen values when the dialog returns OK.
    /// </summary>
    public class DefineConnectionsForm : Form
    {
        public ComboBox cbAccordingTo;
        public CheckBox checkBoxGoodCooperation;

        public DefineConnectionsForm(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(300, 110);

            cbAccordingTo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 10, Top = 10, Width = 280 };
            cbAccordingTo.DataSource = new[] { "EN 1992-1-1" };
            checkBoxGoodCooperation = new CheckBox { Text = "Good cooperation", Left = 10, Top = 40, Width = 280 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 130, Top = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 215, Top = 75 };
            Controls.AddRange(new Control[] { cbAccordingTo, checkBoxGoodCooperation, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
