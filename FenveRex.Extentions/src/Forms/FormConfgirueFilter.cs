/*
 * Dialog that hosts an ElementFilterControl, started with a filter and its selected entries and
 * optionally a caption. On load it calls MyGUI.SetFormLocationByMouse and then applies the size
 * saved when an earlier instance closed. That size is kept in static fields, so it is shared by
 * every instance in the process.
 */
using System;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DataSerializations;

namespace FenveRex.Extentions.Forms
{
    public partial class FormConfgirueFilter : Form
    {

        /// <summary>
        /// Zero means no instance has closed yet, so the designer size is used.
        /// </summary>
        private static int formHeight = 0;
        private static int formWidth = 0;

        public FormConfgirueFilter()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Runs after this() has called InitializeComponent, so elementFilter already exists when
        /// Init is called.
        /// </summary>
        public FormConfgirueFilter(ElementFilter filter, ElementFilterSelected filterSelected)
            : this()
        {
            elementFilter.Init(filter, filterSelected);
        }

        public FormConfgirueFilter(ElementFilter filter, ElementFilterSelected filterSelected, string caption)
            : this(filter, filterSelected)
        {
            // Replaces the designer title with the supplied caption.
            Text = caption;
        }

        private void FormConfgirueFilter_Load(object sender, EventArgs e)
        {
            MyGUI.SetFormLocationByMouse(this);
            SetSize();
        }

        private void SetSize()
        {

            if (formWidth != 0)
            {
                Size = new System.Drawing.Size(formWidth, formHeight);
            }

        }

        /// <summary>
        /// Records the size on every close for the next instance to reuse.
        /// </summary>
        private void FormConfgirueFilter_FormClosing(object sender, FormClosingEventArgs e)
        {

            formHeight = Height;
            formWidth = Width;
        }
        

    }
}
