/*
 * Shows a BID data user control docked in a dialog whose handlers close it with an OK or Cancel
 * result. Window position, size and splitter distance sit in static fields, so every instance in
 * the process shares them: they are saved while closing and restored on load. When first shown,
 * the form clears element selection in the project view, turns on coloring, and then either
 * recalculates all formulas through the task executor or just colors the cells.
 */
using FenveRex.Extentions.Common;

namespace FenveRex.Extentions.BIDGUI.Forms
{
    using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
    using ModifyModlessFormControls = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
    using FenveRex.Extentions.Utilities;
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Form for calling BID Data events
    /// </summary>
    public class FormBidData : Form, F1Help
    {
        #region Static Fields

        /// <summary>
        /// A zero locationX means no position has been saved yet; a window saved at exactly X = 0
        /// is therefore treated as unsaved too.
        /// </summary>
        private static int locationX = 0, locationY = 0;
        public static int height, width;

        private static int splitterDistance;//to save

        #endregion

        #region Fields

        private System.ComponentModel.IContainer components;

        public FenveRex.Extentions.BIDGUI.UserControls.UcBidData bidData;

        #endregion

        #region Constructors

        public FormBidData()
        {
            this.InitializeComponent();

            // Only Cancel is subscribed here; the designer skips the subscription.
            if (!DesignMode)
                this.bidData.CancelClick += this.bidData_CancelClick;
        }


        #endregion

        #region Public Methods and Operators

        public virtual void bidData_OKClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        public virtual void bidData_RefreshClick(object sender, EventArgs e)
        {
            this.bidData.RefreshBidControllWithData();
        }

        public void bidData_CancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion

        #region Methods

        private void FormBidData_Load(object sender, EventArgs e)
        {
            this.SetPosition();
        }

        private void FormBidData_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SavePosition();
        }

        private void SavePosition()
        {
            // When maximized or minimized, Bounds describes that state, so RestoreBounds is used
            // to keep the normal-state rectangle.
            System.Drawing.Rectangle bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            locationX = bounds.X;
            locationY = bounds.Y;
            
            height = bounds.Height;
            width = bounds.Width;

            // If reading the splitter throws, the previously saved distance is kept.
            try
            {
                splitterDistance = this.bidData.splitContainerTreeAndDataGridView.SplitterDistance;
            }
            catch
            {
            }
        }

        private void SetPosition()
        {
            // On the first open, locationX is 0, so the form goes to (100, 100) and keeps its
            // designer size of 931 x 352 client pixels.
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
                // Setting the splitter can throw, for example when the saved distance does not fit
                // the current size; the error is ignored so the form still opens.
                try
                {
                    this.bidData.splitContainerTreeAndDataGridView.SplitterDistance = splitterDistance;
                }
                catch
                {
                    
                }
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        #endregion

        protected virtual void FormBidData_Shown(object sender, EventArgs e)
        {
            // A failure while clearing the selection is ignored and does not stop the steps below.
            try
            {
                if (this.bidData._elementViewControl != null)
                {
                    this.bidData._elementViewControl.SelectElementsInProject(false);
                }
            }
            catch
            {
            }
            
            this.bidData.performColoring = true;

            // When recalculation is available, the early return means ColorCells is not called
            // here.
            if (bidData.RecalculateAvailable())
            {
                ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() =>
                {
                    this.bidData.RecalculateAllFormulas();
                }, this.bidData.ModelessDomainName);

                return;
            }

            this.bidData.ColorCells();
         
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBidData));
            this.bidData = new FenveRex.Extentions.BIDGUI.UserControls.UcBidData();
            this.SuspendLayout();
            // 
            // bidData
            // 
            this.bidData.AllowMultiCategory = true;
            this.bidData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bidData.DocumentHolder = null;
            this.bidData.Location = new System.Drawing.Point(6, 6);
            this.bidData.Margin = new System.Windows.Forms.Padding(15);
            this.bidData.Name = "bidData";
            this.bidData.Size = new System.Drawing.Size(919, 340);
            this.bidData.TabIndex = 0;
            this.bidData.TreeViewRootName = null;
            // 
            // FormBidData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(931, 352);
            this.Controls.Add(this.bidData);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point( 100, 100);
            this.MinimumSize = new System.Drawing.Size(603, 184);
            this.Name = "FormBidData";
            this.Padding = new System.Windows.Forms.Padding(6);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "BID Data";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormBidData_FormClosing);
            this.Load += new System.EventHandler(this.FormBidData_Load);
            this.Shown += new System.EventHandler(this.FormBidData_Shown);
            this.ResumeLayout(false);
        }
    }
}
