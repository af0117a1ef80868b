/*
 * Small fixed dialog built in code, with one message label and an OK button. FormRate shows it
 * modally after a review is sent, and the button closes it through its DialogResult.
 */
using System.Windows.Forms;
using FenveRex.RatingControl.Resources.FenveRex.RatingControl;

namespace FenveRex.RatingControl
{
  /// <summary>
  /// Shown once a review is sent; OK closes it.
  /// </summary>
  public class FormThankYou : Form
  {
    private Label labelMessage;
    private Button buttonOk;

    public FormThankYou()
    {
      this.labelMessage = new Label();
      this.buttonOk = new Button();
      // Layout is suspended while the controls are set up and resumed at the end, so it runs once.
      this.SuspendLayout();

      this.labelMessage.AutoSize = true;
      this.labelMessage.Location = new System.Drawing.Point(12, 15);
      this.labelMessage.Name = "labelMessage";
      this.labelMessage.Text = Ac_Revit_RatingControl_MuiResource.message003;

      // DialogResult OK closes the modal dialog without a click handler; AcceptButton lets Enter
      // do the same.
      this.buttonOk.DialogResult = DialogResult.OK;
      this.buttonOk.Location = new System.Drawing.Point(197, 50);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Size = new System.Drawing.Size(75, 25);
      this.buttonOk.Text = Ac_Revit_RatingControl_MuiResource.buttonOk;

      this.AcceptButton = this.buttonOk;
      this.ClientSize = new System.Drawing.Size(284, 87);
      this.Controls.Add(this.labelMessage);
      this.Controls.Add(this.buttonOk);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormThankYou";
      // The dialog is centred over FormRate, which passes itself as owner to ShowDialog.
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = Ac_Revit_RatingControl_MuiResource.FormThankYou;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
