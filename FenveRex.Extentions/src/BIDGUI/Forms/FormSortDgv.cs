/*
 * Hosts a UcSortDgv control set up from an ElementFilter and ElementFilterSelected pair, with an
 * optional caption as the title. On load the form is placed by SetFormLocationByMouse and then
 * resized to the size the last closed instance stored in the static fields.
 */
using FenveRex.Extentions.Common.Controls;

namespace FenveRex.Extentions.BIDGUI.Forms
{
    using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
    using System;
    using System.Windows.Forms;

    public class FormSortDgv : Form
    {
        #region Static Fields

        /// <summary>
        /// Static, so every instance shares the last closed size. A width of 0 means none has been
        /// saved, and the designer size is kept.
        /// </summary>
        static int formHeight;

        static int formWidth;

        #endregion

        #region Fields

        private System.ComponentModel.IContainer components;

        private FenveRex.Extentions.BIDGUI.UserControls.UcSortDgv elementFilter;

        #endregion

        #region Constructors and Destructors

        public FormSortDgv()
        {
            this.InitializeComponent();
        }

        public FormSortDgv(ElementFilter filter, ElementFilterSelected filterSelected)
            : this()
        {

            // Init runs after InitializeComponent has created the control.
            this.elementFilter.Init(filter, filterSelected);
        }

        /// <summary>
        /// The caption replaces the designer title only after the filter has been initialized.
        /// </summary>
        public FormSortDgv(ElementFilter filter, ElementFilterSelected filterSelected, string caption)
            : this(filter, filterSelected)
        {

            this.Text = caption;
        }


 
        #endregion

        #region Methods

        private void FormConfgirueFilter_Load(object sender, EventArgs e)
        {
            // Only the size is remembered. Placement is left to SetFormLocationByMouse on every
            // open.
            MyGUI.SetFormLocationByMouse(this);

            this.SetSize();
        }

        private void SetSize()
        {
            // formHeight is written together with formWidth on close, so testing the width alone
            // covers both.
            if (formWidth != 0)
            {
                // Set after placement, so the form resizes from the top-left corner chosen there.
                this.Size = new System.Drawing.Size(formWidth, formHeight);
            }
        }

        private void FormConfgirueFilter_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saved on every close, whatever the dialog result.
            formHeight = this.Height;
            // Outer Width and Height are stored, not ClientSize, to match the Size that SetSize
            // assigns.
            formWidth = this.Width;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.elementFilter = new FenveRex.Extentions.BIDGUI.UserControls.UcSortDgv();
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
    }
}
