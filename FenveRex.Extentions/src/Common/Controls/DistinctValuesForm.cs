/*
 * Modal dialog that shows a DataTable in a read-only grid and returns the cells the user selected.
 * The parameterless constructor builds and localizes the controls, the table constructor binds the
 * data, and the caption constructor then renames headers. Clicking Apply Filter copies the grid's
 * current selection into SelectedCells and sets DialogResult to OK, which closes a dialog opened
 * with ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls
{
    public partial class DistinctValuesForm : Form
    {
        /// <summary>
        /// Null until Apply Filter is clicked, so a dialog closed any other way leaves it null.
        /// </summary>
        private List<DataGridViewCell> selectedCells;
        public List<DataGridViewCell> SelectedCells
        {
            get { return selectedCells; }
        }
        
        public DistinctValuesForm()
        {
            this.InitializeComponent();
            if (!this.DesignMode)
            {
                Localization.SetControlsText(this);
            }
            
        }

        public DistinctValuesForm(DataTable t) : this()
        {
            this.dataGridView.DataSource = t;
                        
        }

        public DistinctValuesForm(DataTable t, Dictionary<string, string> columnCaptions) : this(t)
        {
            foreach (DataGridViewColumn c in this.dataGridView.Columns)
            {
                // Columns with no entry in columnCaptions keep their default header.
                if (columnCaptions.ContainsKey(c.Name))
                {
                    c.HeaderText = columnCaptions[c.Name];
                }
            }
            
        }

        private void btApplyFilter_Click(object sender, EventArgs e)
        {
            this.selectedCells = new List<DataGridViewCell>();
            foreach (DataGridViewCell c in this.dataGridView.SelectedCells)
            {
                this.selectedCells.Add(c);
            }

            this.DialogResult = DialogResult.OK;
        }

        private void DistinctValuesForm_Load(object sender, EventArgs e)
        {
            Tallenex.Gui.MyGUI.SetFormLocationByMouse(this);                
        }
       
    }
}
