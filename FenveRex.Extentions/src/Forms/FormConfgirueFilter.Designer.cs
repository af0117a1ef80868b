namespace FenveRex.Extentions.Forms
{
    partial class FormConfgirueFilter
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

        private void InitializeComponent()
        {
            this.elementFilter = new FenveRex.Extentions.Common.Controls.ElementFilterControl();
            this.SuspendLayout();
            // 
            // elementFilter
            // 
            this.elementFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.elementFilter.Location = new System.Drawing.Point(2, 12);
            this.elementFilter.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
            this.elementFilter.Name = "elementFilter";
            this.elementFilter.Size = new System.Drawing.Size(168, 384);
            this.elementFilter.TabIndex = 0;
            // 
            // FormConfgirueFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(169, 409);
            this.Controls.Add(this.elementFilter);
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(170, 290);
            this.Name = "FormConfgirueFilter";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "FormConfgirueFilter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormConfgirueFilter_FormClosing);
            this.Load += new System.EventHandler(this.FormConfgirueFilter_Load);
            this.ResumeLayout(false);

        }

        private FenveRex.Extentions.Common.Controls.ElementFilterControl elementFilter;
    }
}
