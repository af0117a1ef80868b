/*
 * Builds a sort filter from a DataGridView. Each visible column becomes a Field with its name and
 * header text. The column of each selected cell becomes a selected field name. The grid must be
 * passed to the second constructor before GetFilter runs, because the parameterless one leaves it
 * null.
 */
using System.Windows.Forms;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
	public class BidDataSortControler : ElementInfoController
	{
		private DataGridView _dataGridView;

		public BidDataSortControler()
		{
		}

		public BidDataSortControler(DataGridView dataGridView)
		{
			_dataGridView = dataGridView;
		}

		public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
		{
			filter = new ElementFilter();
			filter.Fields = new System.Collections.Generic.List<Field>();
			filter.SerializationName = "_BidDataSortControler.xml";
			foreach (DataGridViewColumn dataGridViewCulumn in _dataGridView.Columns)
			{
				if (dataGridViewCulumn.Visible)
				{
					Field field = new Field();
					field.Name = dataGridViewCulumn.Name;
					field.Caption = dataGridViewCulumn.HeaderText;
					filter.Fields.Add(field);
				}
			}
			filterSelected = new ElementFilterSelected();
			filterSelected.Fields = new System.Collections.Generic.List<string>();
			filterSelected.Groups = new System.Collections.Generic.List<string>();
			// Many selected cells can share one column, so a name is added only the first time it
			// appears, in the order the cells are enumerated.
			foreach (DataGridViewCell dataGridViewCell in _dataGridView.SelectedCells)
			{
				if (!filterSelected.Fields.Contains(dataGridViewCell.OwningColumn.Name))
					filterSelected.Fields.Add(dataGridViewCell.OwningColumn.Name);
			}
		}
	}
}
