using System;
using System.Windows.Forms;

namespace FenveRex.Extentions.Forms
{
    partial class CategoryBrowserFormAssemblyForm
    {
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button button1;
        internal Panel topPanel;
        private FenveRex.Extentions.Common.Controls.CategoryBrowserControl1 catBrowser;
        private TableLayoutPanel tableLayoutPanel4;
        private CheckBox checkBoxKeepOldDimensions;
        private Button buttonOK;
        private Button buttonEditFamily;
        private Button buttonCancel;
        private Button buttonTypeNameConfiguration;
        private FenveRex.Extentions.Common.Controls.FamilySearchControl1 familySearchControl;
        private TableLayoutPanel tableLayoutPanelMain;
        private TableLayoutPanel tableLayoutPanelSuper;
        private TableLayoutPanel tableLayoutPanel3;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.catBrowser = new FenveRex.Extentions.Common.Controls.CategoryBrowserControl1();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonTypeNameConfiguration = new System.Windows.Forms.Button();
            this.buttonEditFamily = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkBoxKeepOldDimensions = new System.Windows.Forms.CheckBox();
            this.familySearchControl = new FenveRex.Extentions.Common.Controls.FamilySearchControl1();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelSuper.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // catBrowser
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.catBrowser, 2);
            this.catBrowser.DataTable = null;
            this.catBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.catBrowser.Location = new System.Drawing.Point(3, 26);
            this.catBrowser.Name = "catBrowser";
            this.catBrowser.ShowAllFamilySymbols = false;
            this.catBrowser.Size = new System.Drawing.Size(669, 421);
            this.catBrowser.TabIndex = 0;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel4.AutoSize = true;
            this.tableLayoutPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel4.ColumnCount = 4;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.Controls.Add(this.buttonTypeNameConfiguration, 3, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonEditFamily, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonCancel, 0, 0);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(286, 552);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(3, 3, 3, 9);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(386, 29);
            this.tableLayoutPanel4.TabIndex = 1;
            // 
            // buttonTypeNameConfiguration
            // 
            this.buttonTypeNameConfiguration.AutoSize = true;
            this.buttonTypeNameConfiguration.Enabled = false;
            this.buttonTypeNameConfiguration.Location = new System.Drawing.Point(3, 3);
            this.buttonTypeNameConfiguration.Name = "buttonTypeNameConfiguration";
            this.buttonTypeNameConfiguration.Size = new System.Drawing.Size(137, 23);
            this.buttonTypeNameConfiguration.TabIndex = 42;
            this.buttonTypeNameConfiguration.Text = "Type Name Configuration";
            this.buttonTypeNameConfiguration.UseVisualStyleBackColor = true;
            this.buttonTypeNameConfiguration.Click += new System.EventHandler(this.buttonTypeNameConfiguration_Click);
            // 
            // buttonEditFamily
            // 
            this.buttonEditFamily.Enabled = false;
            this.buttonEditFamily.Location = new System.Drawing.Point(146, 3);
            this.buttonEditFamily.Name = "buttonEditFamily";
            this.buttonEditFamily.Size = new System.Drawing.Size(75, 23);
            this.buttonEditFamily.TabIndex = 1;
            this.buttonEditFamily.Text = "Edit Family";
            this.buttonEditFamily.UseVisualStyleBackColor = true;
            this.buttonEditFamily.Visible = false;
            this.buttonEditFamily.Click += new System.EventHandler(this.buttonEditFamily_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(227, 3);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "Ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.okButton_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(308, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // checkBoxKeepOldDimensions
            // 
            this.checkBoxKeepOldDimensions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxKeepOldDimensions.AutoSize = true;
            this.checkBoxKeepOldDimensions.Checked = true;
            this.checkBoxKeepOldDimensions.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tableLayoutPanelMain.SetColumnSpan(this.checkBoxKeepOldDimensions, 2);
            this.checkBoxKeepOldDimensions.Location = new System.Drawing.Point(6, 3);
            this.checkBoxKeepOldDimensions.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.checkBoxKeepOldDimensions.Name = "checkBoxKeepOldDimensions";
            this.checkBoxKeepOldDimensions.Size = new System.Drawing.Size(123, 17);
            this.checkBoxKeepOldDimensions.TabIndex = 0;
            this.checkBoxKeepOldDimensions.Text = "Keep old dimensions";
            this.checkBoxKeepOldDimensions.UseVisualStyleBackColor = true;
            this.checkBoxKeepOldDimensions.CheckedChanged += new System.EventHandler(this.cbKeepOldDimensions_CheckedChanged);
            // 
            // familySearchControl
            // 
            this.familySearchControl.AutoSize = true;
            this.familySearchControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.familySearchControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.familySearchControl.FilterAssemblys = false;
            this.familySearchControl.Location = new System.Drawing.Point(3, 3);
            this.familySearchControl.Name = "familySearchControl";
            this.familySearchControl.SearchCondition = null;
            this.familySearchControl.SearchTypes = null;
            this.familySearchControl.Size = new System.Drawing.Size(212, 128);
            this.familySearchControl.TabIndex = 42;
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 2;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanelMain.Controls.Add(this.checkBoxKeepOldDimensions, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.catBrowser, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanel4, 1, 2);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(11, 11);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(675, 590);
            this.tableLayoutPanelMain.TabIndex = 43;
            // 
            // tableLayoutPanelSuper
            // 
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSuper.Controls.Add(this.tableLayoutPanelMain, 0, 0);
            this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSuper.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.Padding = new System.Windows.Forms.Padding(8, 8, 8, 4);
            this.tableLayoutPanelSuper.RowCount = 1;
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSuper.Size = new System.Drawing.Size(697, 608);
            this.tableLayoutPanelSuper.TabIndex = 44;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.familySearchControl, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 453);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(218, 134);
            this.tableLayoutPanel3.TabIndex = 45;
            // 
            // CategoryBrowserFormAssemblyForm
            // 
            this.ClientSize = new System.Drawing.Size(697, 608);
            this.Controls.Add(this.tableLayoutPanelSuper);
            this.Name = "CategoryBrowserFormAssemblyForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Modify Window";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form2_FormClosing);
            this.Load += new System.EventHandler(this.CategoryBrowserFormAssembly_Load);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.tableLayoutPanelSuper.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
