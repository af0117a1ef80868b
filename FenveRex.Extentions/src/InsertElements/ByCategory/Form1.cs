/*
 * A Windows Forms window that places one FamilySymbolManagementControl at (12, 12), sized 104×187,
 * inside a 292×273 client area.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenveRex.Extentions.InsertElements.ByCategory
{
    public class Form1 : Form
    {
        private System.ComponentModel.IContainer components;
        private FamilySymbolManagementControl familySymbolManagementControl1;

        public Form1()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.familySymbolManagementControl1 = new FamilySymbolManagementControl();
            this.SuspendLayout();

            this.familySymbolManagementControl1.Location = new System.Drawing.Point(12, 12);
            this.familySymbolManagementControl1.Name = "familySymbolManagementControl1";
            this.familySymbolManagementControl1.Size = new System.Drawing.Size(104, 187);
            this.familySymbolManagementControl1.TabIndex = 0;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.familySymbolManagementControl1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
        }
    }
}
