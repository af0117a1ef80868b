using System;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DataSerializations;

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// The element browser's grouping dialog (BidBrowserModify2's grouping button): hosts the grouping control
    /// ElementFilterControlModify2, as the BID form's FormConfgirueGrouping (whose designer keeps this name) hosts its
    /// UcConfigureGrouping; the last closed size and splitter carry over to the next dialog.
    /// </summary>
    public class FormConfgirueFilterModify2 : Form
    {
        static int formHeight;
        static int formWidth;
        static int splitterDistance;

        private ElementFilterControlModify2 elementFilter;

        public FormConfgirueFilterModify2()
        {
            InitializeComponent();
        }

        public FormConfgirueFilterModify2(ElementFilter filter, ElementFilterSelected filterSelected, string caption)
            : this()
        {
            elementFilter.Init(filter, filterSelected);
            Text = caption;
        }

        private void FormConfgirueFilter_Load(object sender, EventArgs e)
        {
            MyGUI.SetFormLocationByMouse(this);
            if (formWidth != 0)
            {
                Size = new System.Drawing.Size(formWidth, formHeight);
                elementFilter.splitContainer1.SplitterDistance = splitterDistance;
            }
            // The check handlers act from here on, after the lists were filled.
            elementFilter._isLoaded = true;
        }

        private void FormConfgirueFilter_FormClosing(object sender, FormClosingEventArgs e)
        {
            formHeight = Height;
            formWidth = Width;
            splitterDistance = elementFilter.splitContainer1.SplitterDistance;
        }

        private void InitializeComponent()
        {
            elementFilter = new ElementFilterControlModify2();
            SuspendLayout();
            elementFilter.Dock = DockStyle.Fill;
            elementFilter.Name = "elementFilter";
            elementFilter.TabIndex = 0;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(217, 474);
            Controls.Add(elementFilter);
            MinimumSize = new System.Drawing.Size(195, 350);
            Name = "FormConfgirueFilterModify2";
            ShowIcon = false;
            Text = "FormConfgirueFilterModify2";
            FormClosing += new FormClosingEventHandler(FormConfgirueFilter_FormClosing);
            Load += new EventHandler(FormConfgirueFilter_Load);
            ResumeLayout(false);
        }
    }
}
