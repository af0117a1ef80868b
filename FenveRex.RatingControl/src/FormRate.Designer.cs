using FenveRex.RatingControl.Resources.FenveRex.RatingControl;

namespace FenveRex.RatingControl
{
  partial class FormRate
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.labelFirstName = new System.Windows.Forms.Label();
      this.textBoxFirstName = new System.Windows.Forms.TextBox();
      this.labelLastName = new System.Windows.Forms.Label();
      this.textBoxLastName = new System.Windows.Forms.TextBox();
      this.labelEmail = new System.Windows.Forms.Label();
      this.textBoxEmail = new System.Windows.Forms.TextBox();
      this.labelRate = new System.Windows.Forms.Label();
      this.rantingControl = new FenveRex.RatingControl.RantingControl();
      this.labelOpinion = new System.Windows.Forms.Label();
      this.textBoxOpinion = new System.Windows.Forms.TextBox();
      this.buttonSendReview = new System.Windows.Forms.Button();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // labelFirstName
      // 
      this.labelFirstName.AutoSize = true;
      this.labelFirstName.Location = new System.Drawing.Point(12, 15);
      this.labelFirstName.Name = "labelFirstName";
      this.labelFirstName.Text = Ac_Revit_RatingControl_MuiResource.labelFirstName;
      // 
      // textBoxFirstName
      // 
      this.textBoxFirstName.Location = new System.Drawing.Point(110, 12);
      this.textBoxFirstName.Name = "textBoxFirstName";
      this.textBoxFirstName.Size = new System.Drawing.Size(260, 20);
      // 
      // labelLastName
      // 
      this.labelLastName.AutoSize = true;
      this.labelLastName.Location = new System.Drawing.Point(12, 41);
      this.labelLastName.Name = "labelLastName";
      this.labelLastName.Text = Ac_Revit_RatingControl_MuiResource.labelLastName;
      // 
      // textBoxLastName
      // 
      this.textBoxLastName.Location = new System.Drawing.Point(110, 38);
      this.textBoxLastName.Name = "textBoxLastName";
      this.textBoxLastName.Size = new System.Drawing.Size(260, 20);
      // 
      // labelEmail
      // 
      this.labelEmail.AutoSize = true;
      this.labelEmail.Location = new System.Drawing.Point(12, 67);
      this.labelEmail.Name = "labelEmail";
      this.labelEmail.Text = Ac_Revit_RatingControl_MuiResource.labelEmail;
      // 
      // textBoxEmail
      // 
      this.textBoxEmail.Location = new System.Drawing.Point(110, 64);
      this.textBoxEmail.Name = "textBoxEmail";
      this.textBoxEmail.Size = new System.Drawing.Size(260, 20);
      // 
      // labelRate
      // 
      this.labelRate.AutoSize = true;
      this.labelRate.Location = new System.Drawing.Point(12, 93);
      this.labelRate.Name = "labelRate";
      this.labelRate.Text = Ac_Revit_RatingControl_MuiResource.labelRate;
      // 
      // rantingControl
      // 
      this.rantingControl.Location = new System.Drawing.Point(110, 90);
      this.rantingControl.Name = "rantingControl";
      this.rantingControl.Size = new System.Drawing.Size(120, 18);
      this.rantingControl.HoveredItemIndexChanged += new System.EventHandler(this.rantingControl_HoveredItemIndexChanged);
      // 
      // labelOpinion
      // 
      this.labelOpinion.AutoSize = true;
      this.labelOpinion.Location = new System.Drawing.Point(12, 119);
      this.labelOpinion.Name = "labelOpinion";
      this.labelOpinion.Text = Ac_Revit_RatingControl_MuiResource.labelOpinion;
      // 
      // textBoxOpinion
      // 
      this.textBoxOpinion.Location = new System.Drawing.Point(15, 138);
      this.textBoxOpinion.Multiline = true;
      this.textBoxOpinion.Name = "textBoxOpinion";
      this.textBoxOpinion.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.textBoxOpinion.Size = new System.Drawing.Size(355, 100);
      // 
      // buttonSendReview
      // 
      this.buttonSendReview.Location = new System.Drawing.Point(250, 248);
      this.buttonSendReview.Name = "buttonSendReview";
      this.buttonSendReview.Size = new System.Drawing.Size(120, 25);
      this.buttonSendReview.Text = Ac_Revit_RatingControl_MuiResource.buttonSendReview;
      this.buttonSendReview.Click += new System.EventHandler(this.buttonSendReview_Click);
      // 
      // FormRate
      // 
      this.ClientSize = new System.Drawing.Size(384, 285);
      this.Controls.Add(this.labelFirstName);
      this.Controls.Add(this.textBoxFirstName);
      this.Controls.Add(this.labelLastName);
      this.Controls.Add(this.textBoxLastName);
      this.Controls.Add(this.labelEmail);
      this.Controls.Add(this.textBoxEmail);
      this.Controls.Add(this.labelRate);
      this.Controls.Add(this.rantingControl);
      this.Controls.Add(this.labelOpinion);
      this.Controls.Add(this.textBoxOpinion);
      this.Controls.Add(this.buttonSendReview);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormRate";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = Ac_Revit_RatingControl_MuiResource.FormRate;
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Label labelFirstName;
    private System.Windows.Forms.TextBox textBoxFirstName;
    private System.Windows.Forms.Label labelLastName;
    private System.Windows.Forms.TextBox textBoxLastName;
    private System.Windows.Forms.Label labelEmail;
    private System.Windows.Forms.TextBox textBoxEmail;
    private System.Windows.Forms.Label labelRate;
    private FenveRex.RatingControl.RantingControl rantingControl;
    private System.Windows.Forms.Label labelOpinion;
    private System.Windows.Forms.TextBox textBoxOpinion;
    private System.Windows.Forms.Button buttonSendReview;
    private System.Windows.Forms.ToolTip toolTip;
  }
}
