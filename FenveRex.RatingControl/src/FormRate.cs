using System;
using System.Windows.Forms;
using FenveRex.RatingControl.Resources.FenveRex.RatingControl;

namespace FenveRex.RatingControl
{
  /// <summary>
  /// Asks for a rating with the star control, a name, an e-mail and an opinion, and sends them as
  /// one review through ReviewFromAppStore.SendReview. Sending without a rating is refused.
  /// </summary>
  public partial class FormRate : Form
  {
    public FormRate()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// The review text: one line per field, the opinion, then the form's signature line.
    /// </summary>
    public string GetReviewMessage()
    {
      return Ac_Revit_RatingControl_MuiResource.labelFirstName + " " + this.textBoxFirstName.Text + Environment.NewLine
        + Ac_Revit_RatingControl_MuiResource.labelLastName + " " + this.textBoxLastName.Text + Environment.NewLine
        + Ac_Revit_RatingControl_MuiResource.labelEmail + " " + this.textBoxEmail.Text + Environment.NewLine
        + Ac_Revit_RatingControl_MuiResource.labelRate + " " + this.rantingControl.SelectedStar + "/" + this.rantingControl.StarCount + Environment.NewLine
        + Ac_Revit_RatingControl_MuiResource.labelOpinion + Environment.NewLine + this.textBoxOpinion.Text + Environment.NewLine
        + Environment.NewLine + Ac_Revit_RatingControl_MuiResource.linkLabelMessage;
    }

    private void rantingControl_HoveredItemIndexChanged(object sender, EventArgs e)
    {
      string[] tips =
      {
        Ac_Revit_RatingControl_MuiResource.toolTipPoor,
        Ac_Revit_RatingControl_MuiResource.toolTipBad,
        Ac_Revit_RatingControl_MuiResource.toolTipRegular,
        Ac_Revit_RatingControl_MuiResource.toolTipGood,
        Ac_Revit_RatingControl_MuiResource.toolTipGreat
      };
      int index = this.rantingControl.HoveredStar - 1;
      if (index >= 0 && index < tips.Length)
      {
        this.toolTip.SetToolTip(this.rantingControl, tips[index]);
      }
    }

    private void buttonSendReview_Click(object sender, EventArgs e)
    {
      if (this.rantingControl.SelectedStar == 0)
      {
        MessageBox.Show(this, Ac_Revit_RatingControl_MuiResource.messagePleaseRate, Ac_Revit_RatingControl_MuiResource.FormRate);
        return;
      }

      ReviewFromAppStore.SendReview(this.GetReviewMessage());

      using (FormThankYou formThankYou = new FormThankYou())
      {
        formThankYou.ShowDialog(this);
      }
      this.DialogResult = DialogResult.OK;
      this.Close();
    }
  }
}
