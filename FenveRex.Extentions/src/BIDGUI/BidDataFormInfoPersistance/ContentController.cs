/*
 * Turns the fields selected in a filter into a sort string and a field array. Subclasses supply
 * the filter by overriding GetFilter. When a DataTable is given, selected fields that are not
 * among its columns are removed, and the shorter selection is saved back through the filter.
 */
using System;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NordeMex.Utilities;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using File = System.IO.File;

namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
	public class ContentController
	{
		public virtual void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
		{
			filter = new ElementFilter();
			filterSelected = new ElementFilterSelected();
		}

		public string[] GetFilterSelectedFields(out string sortString, DataTable dataTable = null)
		{
			sortString = "";
			try
			{
				ElementFilter filter;
				ElementFilterSelected filterSelected;
				GetFilter(out filter, out filterSelected);
				bool changed = false;
				// Removing an item inside a foreach breaks the running enumerator, so each removal
				// jumps back here and starts a fresh pass over the list.
				fors:
				foreach (var field in filterSelected.Fields)
				{
					if (dataTable != null && !dataTable.Columns.Contains(field))
					{
						filterSelected.Fields.Remove(field);
						changed = true;
						goto fors;
					}
				}
				if (changed)
				{
					filter.SerializeSelected(filterSelected);
				}
				foreach (string field in filterSelected.Fields)
				{
					sortString += ", [" + field + "]";
				}
				// Drops the leading ", " left by the loop: fields A and B give ", [A], [B]", which
				// becomes "[A], [B]". With no fields Substring throws, and the method returns
				// null.
				sortString = sortString.Substring(2);
				return filterSelected.Fields.ToArray();
			}
			catch
			{
			}
			return null;
		}

	}
}
