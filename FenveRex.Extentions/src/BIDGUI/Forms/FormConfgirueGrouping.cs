/*
 * Shows a UcConfigureGrouping control in a resizable dialog and keeps the dialog's size and
 * splitter position between openings. The constructors chain, so InitializeComponent always runs
 * before the control receives its filter and selection. Closing stores the size and splitter in
 * static fields, and the next Load reapplies them before marking the control loaded.
 */
using FenveRex.Extentions.Common.Controls;

namespace FenveRex.Extentions.BIDGUI.Forms
{
    using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
    using System;
    using System.Windows.Forms;

    public class FormConfgirueGrouping : Form
    {
        #region Static Fields

        /// <summary>
        /// Static and shared by all instances. A width of 0 means nothing has been saved yet, so
        /// neither size nor splitter is applied.
        /// </summary>
        static int formHeight;
        static int formWidth;
        static int splitterDistance;

        #endregion

        #region Fields

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The grouping control whose Init, splitter and _isLoaded flag this form drives.
        /// </summary>
        private FenveRex.Extentions.BIDGUI.UserControls.UcConfigureGrouping elementFilter;

        private System.Windows.Forms.TableLayoutPanel tableMain;

        #endregion

        #region Constructors and Destructors

        public FormConfgirueGrouping()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the control exists before Init receives the
        /// filter and its selection.
        /// </summary>
        public FormConfgirueGrouping(ElementFilter filter, ElementFilterSelected filterSelected)
            : this()
        {
            this.elementFilter.Init(filter, filterSelected);
        }

        public FormConfgirueGrouping(ElementFilter filter, ElementFilterSelected filterSelected, 
            string caption) : this(filter, filterSelected)
        {
            // Set after the chained constructors, so it replaces the designer's title.
            this.Text = caption;
        }


        #endregion

        #region Methods

        private void FormConfgirueFilter_Load(object sender, EventArgs e)
        {
            // The form is positioned first, and the stored size is applied after that.
            MyGUI.SetFormLocationByMouse(this);

            this.SetSize();

            // Set only after size and splitter are restored, so it is still false while they
            // change.
            this.elementFilter._isLoaded = true;
        }

        private void SetSize()
        {
            if (formWidth != 0)
            {
                // Size goes first so the splitter distance is applied against the restored size.
                this.Size = new System.Drawing.Size(formWidth, formHeight);
                this.elementFilter.splitContainer1.SplitterDistance = splitterDistance;
            }
        }

        private void FormConfgirueFilter_FormClosing(object sender, FormClosingEventArgs e)
        {
            formHeight = this.Height;
            formWidth = this.Width;
            // Saved together with the size so both come back as a pair from the same close.
            splitterDistance = this.elementFilter.splitContainer1.SplitterDistance;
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

        /// <summary>
        /// Load and FormClosing are wired here, so restoring and saving happen only for instances
        /// built through this method.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementFilter = new FenveRex.Extentions.BIDGUI.UserControls.UcConfigureGrouping();
            this.tableMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // elementFilter
            // 
            this.elementFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.elementFilter.Location = new System.Drawing.Point(3, 3);
            this.elementFilter.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
            this.elementFilter.Name = "elementFilter";
            this.elementFilter.Size = new System.Drawing.Size(214, 471);
            this.elementFilter.TabIndex = 0;
            // 
            // tableMain
            // 
            this.tableMain.ColumnCount = 1;
            this.tableMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableMain.Controls.Add(this.elementFilter, 0, 0);
            this.tableMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableMain.Location = new System.Drawing.Point(0, 0);
            this.tableMain.Name = "tableMain";
            this.tableMain.RowCount = 1;
            this.tableMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableMain.Size = new System.Drawing.Size(217, 474);
            this.tableMain.TabIndex = 1;
            // 
            // FormConfgirueFilterModify2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(217, 474);
            this.Controls.Add(this.tableMain);
            this.MinimumSize = new System.Drawing.Size(195, 350);
            this.Name = "FormConfgirueFilterModify2";
            this.ShowIcon = false;
            this.Text = "FormConfgirueFilterModify2";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormConfgirueFilter_FormClosing);
            this.Load += new System.EventHandler(this.FormConfgirueFilter_Load);
            this.tableMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
