namespace FenveRex.Extentions.Common.Forms
{
    partial class UCFileBrowse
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tableLayoutPanelBrowsingControls = new System.Windows.Forms.TableLayoutPanel();
            this.labelFile = new System.Windows.Forms.Label();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.comboBoxPath = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanelBrowsingControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelBrowsingControls
            // 
            this.tableLayoutPanelBrowsingControls.AutoSize = true;
            this.tableLayoutPanelBrowsingControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelBrowsingControls.ColumnCount = 3;
            this.tableLayoutPanelBrowsingControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelBrowsingControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelBrowsingControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelBrowsingControls.Controls.Add(this.labelFile, 0, 0);
            this.tableLayoutPanelBrowsingControls.Controls.Add(this.textBoxPath, 1, 0);
            this.tableLayoutPanelBrowsingControls.Controls.Add(this.comboBoxPath, 1, 0);
            this.tableLayoutPanelBrowsingControls.Controls.Add(this.buttonBrowse, 2, 0);
            this.tableLayoutPanelBrowsingControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelBrowsingControls.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelBrowsingControls.Name = "tableLayoutPanelBrowsingControls";
            this.tableLayoutPanelBrowsingControls.RowCount = 1;
            this.tableLayoutPanelBrowsingControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelBrowsingControls.Size = new System.Drawing.Size(479, 29);
            this.tableLayoutPanelBrowsingControls.TabIndex = 0;
            // 
            // labelFile
            // 
            this.labelFile.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelFile.AutoSize = true;
            this.labelFile.Location = new System.Drawing.Point(3, 8);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(29, 13);
            this.labelFile.TabIndex = 0;
            this.labelFile.Text = "File :";
            // 
            // textBoxPath
            // 
            this.textBoxPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPath.Location = new System.Drawing.Point(38, 4);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(357, 20);
            this.textBoxPath.Text = "";
            this.textBoxPath.TabIndex = 1;
            // 
            // comboBoxPath
            // 
            this.comboBoxPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxPath.Location = new System.Drawing.Point(38, 4);
            this.comboBoxPath.Name = "comboBoxPath";
            this.comboBoxPath.Size = new System.Drawing.Size(357, 20);
            this.comboBoxPath.Text = "";
            this.comboBoxPath.TabIndex = 1;
            this.comboBoxPath.Visible = false;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonBrowse.Location = new System.Drawing.Point(401, 3);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Browse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // UCFileBrowse
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanelBrowsingControls);
            this.Name = "UCFileBrowse";
            this.Size = new System.Drawing.Size(479, 29);
            this.tableLayoutPanelBrowsingControls.ResumeLayout(false);
            this.tableLayoutPanelBrowsingControls.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelBrowsingControls;
        public System.Windows.Forms.Label labelFile;
        public System.Windows.Forms.TextBox textBoxPath;
        public System.Windows.Forms.Button buttonBrowse;
        public System.Windows.Forms.ComboBox comboBoxPath;
    }
}
