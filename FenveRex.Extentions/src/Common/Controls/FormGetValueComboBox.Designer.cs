namespace FenveRex.Extentions.Common.Controls
{
  partial class FormGetValueComboBox
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.checkBoxValue = new System.Windows.Forms.CheckBox();
      this.tbValue = new System.Windows.Forms.TextBox();
      this.labelValue = new System.Windows.Forms.Label();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.comboBoxValues = new System.Windows.Forms.ComboBox();
      this.labelValueSelectComboBox = new System.Windows.Forms.Label();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // checkBoxValue
      // 
      this.checkBoxValue.AutoSize = true;
      this.checkBoxValue.Location = new System.Drawing.Point(16, 33);
      this.checkBoxValue.Name = "checkBoxValue";
      this.checkBoxValue.Size = new System.Drawing.Size(81, 17);
      this.checkBoxValue.TabIndex = 1;
      this.checkBoxValue.Text = "CheckBox1";
      this.checkBoxValue.UseVisualStyleBackColor = true;
      this.checkBoxValue.Visible = false;
      // 
      // tbValue
      // 
      this.tbValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.tbValue.Location = new System.Drawing.Point(14, 32);
      this.tbValue.Name = "tbValue";
      this.tbValue.Size = new System.Drawing.Size(173, 20);
      this.tbValue.TabIndex = 0;
      this.tbValue.Visible = false;
      this.tbValue.Leave += new System.EventHandler(this.tbValue_Leave);
      // 
      // labelValue
      // 
      this.labelValue.Location = new System.Drawing.Point(12, 9);
      this.labelValue.Name = "labelValue";
      this.labelValue.Size = new System.Drawing.Size(173, 20);
      this.labelValue.TabIndex = 7;
      this.labelValue.Text = "Label1";
      this.labelValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.labelValue.Visible = false;
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel1.AutoSize = true;
      this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tableLayoutPanel1.ColumnCount = 2;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.Controls.Add(this.buttonOK, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 0);
      this.tableLayoutPanel1.Location = new System.Drawing.Point(38, 105);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 1;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.Size = new System.Drawing.Size(152, 29);
      this.tableLayoutPanel1.TabIndex = 20;
      // 
      // buttonOK
      // 
      this.buttonOK.AutoSize = true;
      this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.buttonOK.Location = new System.Drawing.Point(3, 3);
      this.buttonOK.MinimumSize = new System.Drawing.Size(70, 23);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(70, 23);
      this.buttonOK.TabIndex = 21;
      this.buttonOK.Text = "OK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.AutoSize = true;
      this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(79, 3);
      this.buttonCancel.MinimumSize = new System.Drawing.Size(70, 23);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(70, 23);
      this.buttonCancel.TabIndex = 22;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // comboBoxValues
      // 
      this.comboBoxValues.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.comboBoxValues.DropDownHeight = 200;
      this.comboBoxValues.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxValues.FormattingEnabled = true;
      this.comboBoxValues.IntegralHeight = false;
      this.comboBoxValues.Location = new System.Drawing.Point(16, 78);
      this.comboBoxValues.Name = "comboBoxValues";
      this.comboBoxValues.Size = new System.Drawing.Size(171, 21);
      this.comboBoxValues.TabIndex = 10;
      // 
      // labelValueSelectComboBox
      // 
      this.labelValueSelectComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.labelValueSelectComboBox.Location = new System.Drawing.Point(12, 55);
      this.labelValueSelectComboBox.Name = "labelValueSelectComboBox";
      this.labelValueSelectComboBox.Size = new System.Drawing.Size(173, 20);
      this.labelValueSelectComboBox.TabIndex = 11;
      this.labelValueSelectComboBox.Text = "Shared parameter group:";
      this.labelValueSelectComboBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // FormGetValueComboBox
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(202, 141);
      this.Controls.Add(this.labelValueSelectComboBox);
      this.Controls.Add(this.comboBoxValues);
      this.Controls.Add(this.tableLayoutPanel1);
      this.Controls.Add(this.checkBoxValue);
      this.Controls.Add(this.tbValue);
      this.Controls.Add(this.labelValue);
      this.Name = "FormGetValueComboBox";
      this.ShowIcon = false;
      this.Text = "FormGetValue";
      this.Load += new System.EventHandler(this.FormGetValue_Load);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    public System.Windows.Forms.Label labelValue;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    public System.Windows.Forms.ComboBox comboBoxValues;
    public System.Windows.Forms.Label labelValueSelectComboBox;
    public System.Windows.Forms.CheckBox checkBoxValue;
    public System.Windows.Forms.TextBox tbValue;
  }
}
