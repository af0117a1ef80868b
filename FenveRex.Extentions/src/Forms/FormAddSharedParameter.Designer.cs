namespace FenveRex.Extentions.Forms
{
    partial class FormAddSharedParameter
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.comboBoxParameterType = new System.Windows.Forms.ComboBox();
            this.comboBoxParameterGroup = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanelName = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.labelParameterName = new System.Windows.Forms.Label();
            this.labelDiscipline = new System.Windows.Forms.Label();
            this.comboBoxDiscipline = new System.Windows.Forms.ComboBox();
            this.labelParameterType = new System.Windows.Forms.Label();
            this.labelParameterGroup = new System.Windows.Forms.Label();
            this.tableLayoutPanelInfo = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxInstanse = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelName.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelInfo.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelSuper.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxName
            // 
            this.textBoxName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBoxName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxName.Location = new System.Drawing.Point(6, 3);
            this.textBoxName.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(114, 20);
            this.textBoxName.TabIndex = 1;
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            // 
            // comboBoxParameterType
            // 
            this.comboBoxParameterType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxParameterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxParameterType.FormattingEnabled = true;
            this.comboBoxParameterType.Location = new System.Drawing.Point(6, 113);
            this.comboBoxParameterType.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.comboBoxParameterType.Name = "comboBoxParameterType";
            this.comboBoxParameterType.Size = new System.Drawing.Size(303, 21);
            this.comboBoxParameterType.TabIndex = 3;
            // 
            // comboBoxParameterGroup
            // 
            this.comboBoxParameterGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxParameterGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxParameterGroup.FormattingEnabled = true;
            this.comboBoxParameterGroup.Location = new System.Drawing.Point(6, 157);
            this.comboBoxParameterGroup.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.comboBoxParameterGroup.Name = "comboBoxParameterGroup";
            this.comboBoxParameterGroup.Size = new System.Drawing.Size(303, 21);
            this.comboBoxParameterGroup.TabIndex = 4;
            // 
            // tableLayoutPanelName
            // 
            this.tableLayoutPanelName.AutoSize = true;
            this.tableLayoutPanelName.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelName.ColumnCount = 2;
            this.tableLayoutPanelName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelName.Controls.Add(this.textBoxName, 0, 0);
            this.tableLayoutPanelName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelName.Location = new System.Drawing.Point(0, 20);
            this.tableLayoutPanelName.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.tableLayoutPanelName.Name = "tableLayoutPanelName";
            this.tableLayoutPanelName.RowCount = 1;
            this.tableLayoutPanelName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelName.Size = new System.Drawing.Size(312, 26);
            this.tableLayoutPanelName.TabIndex = 5;
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.AutoSize = true;
            this.tableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.labelParameterName, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelName, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.labelDiscipline, 0, 2);
            this.tableLayoutPanelMain.Controls.Add(this.comboBoxDiscipline, 0, 3);
            this.tableLayoutPanelMain.Controls.Add(this.labelParameterType, 0, 4);
            this.tableLayoutPanelMain.Controls.Add(this.comboBoxParameterType, 0, 5);
            this.tableLayoutPanelMain.Controls.Add(this.labelParameterGroup, 0, 6);
            this.tableLayoutPanelMain.Controls.Add(this.comboBoxParameterGroup, 0, 7);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelInfo, 0, 8);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanel1, 0, 9);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(9, 9);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 10;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(312, 252);
            this.tableLayoutPanelMain.TabIndex = 7;
            // 
            // labelParameterName
            // 
            this.labelParameterName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelParameterName.AutoSize = true;
            this.labelParameterName.Location = new System.Drawing.Point(3, 4);
            this.labelParameterName.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
            this.labelParameterName.Name = "labelParameterName";
            this.labelParameterName.Size = new System.Drawing.Size(86, 13);
            this.labelParameterName.TabIndex = 9;
            this.labelParameterName.Text = "Parameter Name";
            // 
            // labelDiscipline
            // 
            this.labelDiscipline.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelDiscipline.AutoSize = true;
            this.labelDiscipline.Location = new System.Drawing.Point(3, 53);
            this.labelDiscipline.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
            this.labelDiscipline.Name = "labelDiscipline";
            this.labelDiscipline.Size = new System.Drawing.Size(52, 13);
            this.labelDiscipline.TabIndex = 12;
            this.labelDiscipline.Text = "Discipline";
            // 
            // comboBoxDiscipline
            // 
            this.comboBoxDiscipline.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxDiscipline.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDiscipline.FormattingEnabled = true;
            this.comboBoxDiscipline.Location = new System.Drawing.Point(6, 69);
            this.comboBoxDiscipline.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.comboBoxDiscipline.Name = "comboBoxDiscipline";
            this.comboBoxDiscipline.Size = new System.Drawing.Size(303, 21);
            this.comboBoxDiscipline.TabIndex = 13;
            this.comboBoxDiscipline.SelectedIndexChanged += new System.EventHandler(this.comboBoxDiscipline_SelectedIndexChanged);
            // 
            // labelParameterType
            // 
            this.labelParameterType.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelParameterType.AutoSize = true;
            this.labelParameterType.Location = new System.Drawing.Point(3, 97);
            this.labelParameterType.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
            this.labelParameterType.Name = "labelParameterType";
            this.labelParameterType.Size = new System.Drawing.Size(82, 13);
            this.labelParameterType.TabIndex = 11;
            this.labelParameterType.Text = "Parameter Type";
            // 
            // labelParameterGroup
            // 
            this.labelParameterGroup.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelParameterGroup.AutoSize = true;
            this.labelParameterGroup.Location = new System.Drawing.Point(3, 141);
            this.labelParameterGroup.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
            this.labelParameterGroup.Name = "labelParameterGroup";
            this.labelParameterGroup.Size = new System.Drawing.Size(87, 13);
            this.labelParameterGroup.TabIndex = 10;
            this.labelParameterGroup.Text = "Parameter Group";
            // 
            // tableLayoutPanelInfo
            // 
            this.tableLayoutPanelInfo.AutoSize = true;
            this.tableLayoutPanelInfo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelInfo.ColumnCount = 2;
            this.tableLayoutPanelInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelInfo.Controls.Add(this.checkBoxInstanse, 0, 0);
            this.tableLayoutPanelInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelInfo.Location = new System.Drawing.Point(0, 184);
            this.tableLayoutPanelInfo.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.tableLayoutPanelInfo.Name = "tableLayoutPanelInfo";
            this.tableLayoutPanelInfo.RowCount = 1;
            this.tableLayoutPanelInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelInfo.Size = new System.Drawing.Size(312, 29);
            this.tableLayoutPanelInfo.TabIndex = 10;
            // 
            // checkBoxInstanse
            // 
            this.checkBoxInstanse.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxInstanse.AutoSize = true;
            this.checkBoxInstanse.Location = new System.Drawing.Point(7, 6);
            this.checkBoxInstanse.Margin = new System.Windows.Forms.Padding(7, 6, 3, 6);
            this.checkBoxInstanse.Name = "checkBoxInstanse";
            this.checkBoxInstanse.Size = new System.Drawing.Size(78, 17);
            this.checkBoxInstanse.TabIndex = 12;
            this.checkBoxInstanse.Text = "Is Instance";
            this.checkBoxInstanse.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.buttonSettings, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonOk, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 2, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 219);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(306, 30);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // buttonSettings
            // 
            this.buttonSettings.AutoSize = true;
            this.buttonSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSettings.Location = new System.Drawing.Point(3, 3);
            this.buttonSettings.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(80, 23);
            this.buttonSettings.TabIndex = 2;
            this.buttonSettings.Text = "Settings";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.AutoSize = true;
            this.buttonOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOk.Location = new System.Drawing.Point(137, 3);
            this.buttonOk.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(80, 23);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(223, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // tableLayoutPanelSuper
            // 
            this.tableLayoutPanelSuper.AutoSize = true;
            this.tableLayoutPanelSuper.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Controls.Add(this.tableLayoutPanelMain, 0, 0);
            this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSuper.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.Padding = new System.Windows.Forms.Padding(6);
            this.tableLayoutPanelSuper.RowCount = 1;
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Size = new System.Drawing.Size(330, 270);
            this.tableLayoutPanelSuper.TabIndex = 8;
            // 
            // FormAddSharedParameter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(330, 270);
            this.Controls.Add(this.tableLayoutPanelSuper);
            this.Location = new System.Drawing.Point(100, 100);
            this.Name = "FormAddSharedParameter";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Add Shared Parameter";
            this.Load += new System.EventHandler(this.FormAddParameter_Load);
            this.Shown += new System.EventHandler(this.FormAddSharedParameter_Shown);
            this.tableLayoutPanelName.ResumeLayout(false);
            this.tableLayoutPanelName.PerformLayout();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.tableLayoutPanelInfo.ResumeLayout(false);
            this.tableLayoutPanelInfo.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelSuper.ResumeLayout(false);
            this.tableLayoutPanelSuper.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.ComboBox comboBoxParameterType;
        private System.Windows.Forms.ComboBox comboBoxParameterGroup;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelName;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private System.Windows.Forms.Label labelParameterType;
        private System.Windows.Forms.Label labelParameterGroup;
        private System.Windows.Forms.Label labelParameterName;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSuper;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.CheckBox checkBoxInstanse;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelInfo;
        private System.Windows.Forms.Button buttonSettings;
        private System.Windows.Forms.Label labelDiscipline;
        private System.Windows.Forms.ComboBox comboBoxDiscipline;
    }
}
