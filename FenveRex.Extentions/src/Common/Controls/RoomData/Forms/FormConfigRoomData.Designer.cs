namespace FenveRex.Extentions.Common.Controls.RoomData.Forms
{
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    [DesignerGenerated]
    internal class FormConfigRoomData : Form
    {
        public FenveRex.Extentions.Common.Controls.RoomData.HellperClasses.RoomsData RoomData;
        private IContainer components;
        internal GroupBox gbRoomData;
        internal GroupBox gbWallSegmentData;
        internal Button gCancel;
        internal Button gOK;
        internal CheckBox RoomUnboundedHeight;
        internal CheckBox RoomNumber;
        internal CheckBox RoomId;
        internal CheckBox AreaBrutto;
        internal CheckBox AreaNetto;
        internal CheckBox Perimeter;
        internal CheckBox Length;
        internal CheckBox CalculatingHeigth;
        internal CheckBox AreaBruttoS;
        internal CheckBox AreaNettoS;
        internal CheckBox Material;
        internal CheckBox WallId;

        public FormConfigRoomData()
        {
            this.InitializeComponent();
        }

        public FormConfigRoomData(FenveRex.Extentions.Common.Controls.RoomData.HellperClasses.RoomsData oRoomData,
            string sFormText)
        {
            this.InitializeComponent();
            FenveRex.Extentions.Common.FormSettings.FormSettingsManager.LoadFormData(this);
            this.RoomData = oRoomData;
            this.Text = sFormText;
            if (oRoomData != null)
            {
                oRoomData.SetCheckBoxes(this, "");
            }
        }

        private void gOK_Click(object sender, EventArgs e)
        {
            this.RoomData = new FenveRex.Extentions.Common.Controls.RoomData.HellperClasses.RoomsData(true);
            this.RoomData.AddRoom("RoomId", "globalCaptionRoomId", RoomId.Checked);
            this.RoomData.AddRoom("RoomNumber", "globalCaptionRoomNumber", RoomNumber.Checked);
            this.RoomData.AddRoom("RoomUnboundedHeight", "RoomUnboundedHeight", RoomUnboundedHeight.Checked);
            this.RoomData.AddRoom("AreaBrutto", "globalCaptionAreaBrutto", AreaBrutto.Checked);
            this.RoomData.AddRoom("AreaNetto", "globalCaptionAreaNetto", AreaNetto.Checked);
            this.RoomData.AddRoom("Perimeter", "globalCaptionPerimeter", Perimeter.Checked);
            this.RoomData.AddWallSegment("Length", "globalCaptionLength", Length.Checked);
            this.RoomData.AddWallSegment("CalculatingHeigth", "CalculatingHeigth", CalculatingHeigth.Checked);
            this.RoomData.AddWallSegment("AreaBruttoS", "globalCaptionAreaBrutto", AreaBruttoS.Checked);
            this.RoomData.AddWallSegment("AreaNettoS", "globalCaptionAreaNetto", AreaNettoS.Checked);
            this.RoomData.AddWallSegment("Material", "globalCaptionMaterial", Material.Checked);
            this.RoomData.AddWallSegment("WallId", "globalCaptionWallId", WallId.Checked);
            this.RoomData.Serialize();
            this.Close();
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.gCancel = new Button();
            this.gOK = new Button();
            this.gbWallSegmentData = new GroupBox();
            this.WallId = new CheckBox();
            this.Material = new CheckBox();
            this.AreaNettoS = new CheckBox();
            this.AreaBruttoS = new CheckBox();
            this.CalculatingHeigth = new CheckBox();
            this.Length = new CheckBox();
            this.gbRoomData = new GroupBox();
            this.Perimeter = new CheckBox();
            this.AreaNetto = new CheckBox();
            this.AreaBrutto = new CheckBox();
            this.RoomUnboundedHeight = new CheckBox();
            this.RoomNumber = new CheckBox();
            this.RoomId = new CheckBox();
            this.gbWallSegmentData.SuspendLayout();
            this.gbRoomData.SuspendLayout();
            this.SuspendLayout();
            this.gCancel.DialogResult = DialogResult.Cancel;
            this.gCancel.Location = new Point(280, 0x102);
            this.gCancel.Name = "gCancel";
            this.gCancel.Size = new Size(0x4b, 0x17);
            this.gCancel.TabIndex = 0x12;
            this.gCancel.Text = "Cancel";
            this.gOK.Location = new Point(0xc7, 0x102);
            this.gOK.Name = "gOK";
            this.gOK.Size = new Size(0x4b, 0x17);
            this.gOK.TabIndex = 0x11;
            this.gOK.Text = "&Run";
            this.gOK.UseVisualStyleBackColor = true;
            this.gOK.Click += new EventHandler(this.gOK_Click);
            this.gbWallSegmentData.Controls.Add(this.WallId);
            this.gbWallSegmentData.Controls.Add(this.Material);
            this.gbWallSegmentData.Controls.Add(this.AreaNettoS);
            this.gbWallSegmentData.Controls.Add(this.AreaBruttoS);
            this.gbWallSegmentData.Controls.Add(this.CalculatingHeigth);
            this.gbWallSegmentData.Controls.Add(this.Length);
            this.gbWallSegmentData.Location = new Point(0xc7, 12);
            this.gbWallSegmentData.Name = "gbWallSegmentData";
            this.gbWallSegmentData.Size = new Size(0x91, 0xc3);
            this.gbWallSegmentData.TabIndex = 0x10;
            this.gbWallSegmentData.TabStop = false;
            this.gbWallSegmentData.Text = "Include Properties";
            this.WallId.AutoSize = true;
            this.WallId.Location = new Point(6, 0x94);
            this.WallId.Name = "WallId";
            this.WallId.Size = new Size(0x38, 0x11);
            this.WallId.TabIndex = 0;
            this.WallId.Text = "WallId";
            this.WallId.UseVisualStyleBackColor = true;
            this.Material.AutoSize = true;
            this.Material.Location = new Point(6, 0x7d);
            this.Material.Name = "Material";
            this.Material.Size = new Size(0x3f, 0x11);
            this.Material.TabIndex = 0;
            this.Material.Text = "Material";
            this.Material.UseVisualStyleBackColor = true;
            this.AreaNettoS.AutoSize = true;
            this.AreaNettoS.Location = new Point(6, 0x66);
            this.AreaNettoS.Name = "AreaNettoS";
            this.AreaNettoS.Size = new Size(0x51, 0x11);
            this.AreaNettoS.TabIndex = 0;
            this.AreaNettoS.Text = "AreaNettoS";
            this.AreaNettoS.UseVisualStyleBackColor = true;
            this.AreaBruttoS.AutoSize = true;
            this.AreaBruttoS.Location = new Point(6, 0x4f);
            this.AreaBruttoS.Name = "AreaBruttoS";
            this.AreaBruttoS.Size = new Size(0x53, 0x11);
            this.AreaBruttoS.TabIndex = 0;
            this.AreaBruttoS.Text = "AreaBruttoS";
            this.AreaBruttoS.UseVisualStyleBackColor = true;
            this.CalculatingHeigth.AutoSize = true;
            this.CalculatingHeigth.Location = new Point(6, 0x38);
            this.CalculatingHeigth.Name = "CalculatingHeigth";
            this.CalculatingHeigth.Size = new Size(0x6d, 0x11);
            this.CalculatingHeigth.TabIndex = 0;
            this.CalculatingHeigth.Text = "CalculatingHeigth";
            this.CalculatingHeigth.UseVisualStyleBackColor = true;
            this.Length.AutoSize = true;
            this.Length.Location = new Point(6, 0x21);
            this.Length.Name = "Length";
            this.Length.Size = new Size(0x3b, 0x11);
            this.Length.TabIndex = 0;
            this.Length.Text = "Length";
            this.Length.UseVisualStyleBackColor = true;
            this.gbRoomData.Controls.Add(this.Perimeter);
            this.gbRoomData.Controls.Add(this.AreaNetto);
            this.gbRoomData.Controls.Add(this.AreaBrutto);
            this.gbRoomData.Controls.Add(this.RoomUnboundedHeight);
            this.gbRoomData.Controls.Add(this.RoomNumber);
            this.gbRoomData.Controls.Add(this.RoomId);
            this.gbRoomData.Location = new Point(12, 12);
            this.gbRoomData.Name = "gbRoomData";
            this.gbRoomData.Size = new Size(0xad, 0xc3);
            this.gbRoomData.TabIndex = 0x10;
            this.gbRoomData.TabStop = false;
            this.gbRoomData.Text = "Include Properties";
            this.Perimeter.AutoSize = true;
            this.Perimeter.Location = new Point(6, 0x94);
            this.Perimeter.Name = "Perimeter";
            this.Perimeter.Size = new Size(0x46, 0x11);
            this.Perimeter.TabIndex = 0;
            this.Perimeter.Text = "Perimeter";
            this.Perimeter.UseVisualStyleBackColor = true;
            this.AreaNetto.AutoSize = true;
            this.AreaNetto.Location = new Point(6, 0x7d);
            this.AreaNetto.Name = "AreaNetto";
            this.AreaNetto.Size = new Size(0x4a, 0x11);
            this.AreaNetto.TabIndex = 0;
            this.AreaNetto.Text = "AreaNetto";
            this.AreaNetto.UseVisualStyleBackColor = true;
            this.AreaBrutto.AutoSize = true;
            this.AreaBrutto.Location = new Point(6, 0x66);
            this.AreaBrutto.Name = "AreaBrutto";
            this.AreaBrutto.Size = new Size(0x4c, 0x11);
            this.AreaBrutto.TabIndex = 0;
            this.AreaBrutto.Text = "AreaBrutto";
            this.AreaBrutto.UseVisualStyleBackColor = true;
            this.RoomUnboundedHeight.AutoSize = true;
            this.RoomUnboundedHeight.Location = new Point(6, 0x4f);
            this.RoomUnboundedHeight.Name = "RoomUnboundedHeight";
            this.RoomUnboundedHeight.Size = new Size(0x8d, 0x11);
            this.RoomUnboundedHeight.TabIndex = 0;
            this.RoomUnboundedHeight.Text = "RoomUnboundedHeight";
            this.RoomUnboundedHeight.UseVisualStyleBackColor = true;
            this.RoomNumber.AutoSize = true;
            this.RoomNumber.Location = new Point(6, 0x38);
            this.RoomNumber.Name = "RoomNumber";
            this.RoomNumber.Size = new Size(0x5b, 0x11);
            this.RoomNumber.TabIndex = 0;
            this.RoomNumber.Text = "RoomNumber";
            this.RoomNumber.UseVisualStyleBackColor = true;
            this.RoomId.AutoSize = true;
            this.RoomId.Location = new Point(6, 0x21);
            this.RoomId.Name = "RoomId";
            this.RoomId.Size = new Size(0x3f, 0x11);
            this.RoomId.TabIndex = 0;
            this.RoomId.Text = "RoomId";
            this.RoomId.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(370, 0x133);
            base.Controls.Add(this.gCancel);
            base.Controls.Add(this.gOK);
            base.Controls.Add(this.gbWallSegmentData);
            base.Controls.Add(this.gbRoomData);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Location = new Point(0x4b, 0x4b);
            base.Name = "FormConfigRoomData";
            base.ShowIcon = false;
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "fConfigRoomData";
            this.gbWallSegmentData.ResumeLayout(false);
            this.gbWallSegmentData.PerformLayout();
            this.gbRoomData.ResumeLayout(false);
            this.gbRoomData.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
