using System.Collections.Generic;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Controls.DataSerializations;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The sort dialog's controller of the browsers: the grid's visible columns are the fields to
    /// sort by, the columns of the selected cells the chosen ones (as BIDGUI's BidDataSortControler
    /// does for the BID data form).
    /// </summary>
    public class BidBrowserSortControler : BidBrowserControler
    {
        private DataGridView _dataGridView;

        public BidBrowserSortControler(DataGridView dataGridView)
        {
            _dataGridView = dataGridView;
        }

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filter.Fields = new List<Field>();
            filter.SerializationName = "_BidBrowserSortControler.xml";
            foreach (DataGridViewColumn column in _dataGridView.Columns)
            {
                if (column.Visible)
                {
                    Field field = new Field();
                    field.Name = column.Name;
                    field.Caption = column.HeaderText;
                    filter.Fields.Add(field);
                }
            }
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();
            foreach (DataGridViewCell cell in _dataGridView.SelectedCells)
            {
                if (!filterSelected.Fields.Contains(cell.OwningColumn.Name))
                    filterSelected.Fields.Add(cell.OwningColumn.Name);
            }
        }
    }
}
