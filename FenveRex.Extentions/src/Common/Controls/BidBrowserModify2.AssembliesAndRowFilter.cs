/*
 * Turns grid rows or element records into Revit assemblies, one per host, and holds the grid's
 * row-filter checks and selection helpers. Both creation paths follow the same order: group the
 * inputs by HostID, ask the user for one host parameter, then build each assembly inside one
 * Transaction object. That parameter's value on each host is passed to AssemblyCreationController
 * for naming. The transaction commits the creation, then restarts to apply the collected type
 * names. The sort helpers work as a pair: the first one suspends the grid's sort and the second
 * restores it, and both reselect the same DataRow objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls.Modify2;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.CalculateValue;
using FenveRex.Extentions;
using Tallenex.Mui;
using FenveRex.UnitUtilities;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
	public partial class BidBrowserModify2 : UserControl
	{
		/// <summary>
		/// Builds one assembly per distinct HostID from the given records, using the host plus its
		/// members, then renames the new assemblies from the names the controller recorded.
		/// </summary>
		private void GroupByHostIdAndCreateAssemblystFromElementInfo(List<ElementInfoCS> elementsForAssemblies, string nameTemplate)
		{
			AssemblyCreationController assemblyCreationController = new AssemblyCreationController();
			// Each record is paired with itself, and the group key is the record's HostID string.
			// The keys are sorted as strings, so "100" comes before "20".
			IEnumerable<IGrouping<string, ElementInfoCS>> hostGroups = from p in
				from row in elementsForAssemblies
				select new
				{
					HostID = row,
					Val = row
				}
			group p.Val by p.HostID.HostID into g
			orderby g.Key
			select g;
			int lastNamingIndex = 1;
			// The user is prompted before any transaction starts, so cancelling the dialog or
			// giving an unparseable first HostID changes nothing in the document.
			Definition definition = this.FindHostElementsParameters(elementsForAssemblies);
			if (definition == null)
			{
				return;
			}
			int createdCount = 0;
			Dictionary<AssemblyInstance, string> dictionary = new Dictionary<AssemblyInstance, string>();
			Transaction transaction = new Transaction(this._uiApp.ActiveUIDocument.Document);
			transaction.SetName("Create Assembly Instance");
			FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
			// The preprocessor and the clear-after-rollback option must be set on the transaction
			// before Start so that they apply to failures raised while assemblies are created.
			failureHandlingOptions.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
			failureHandlingOptions.SetClearAfterRollback(clearAfterRollback: true);
			transaction.SetFailureHandlingOptions(failureHandlingOptions);
			transaction.Start();
			using (IEnumerator<IGrouping<string, ElementInfoCS>> enumerator = hostGroups.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IGrouping<string, ElementInfoCS> hostGroup = enumerator.Current;
					ElementId categoryId = null;
					List<ElementId> assemblyElementIds = new List<ElementId>();
					int hostIdValue;
					// When the key does not parse, for example a null HostID, the group is still
					// assembled from its members alone, with a null category and an empty host
					// value.
					bool hostIdParsed = int.TryParse(hostGroup.Key, out hostIdValue);
					string hostParameterValue = "";
					if (hostIdParsed)
					{
						ElementId hostId = new ElementId(hostIdValue);
						Element hostElement = CollectorUtils.GetElement(this._uiApp.ActiveUIDocument.Document, hostId);
						if (definition != null)
						{
							Parameter parameter = ParameterUtils.GetParameter(hostElement, definition);
							// A null parameter, or a storage type not listed here, leaves
							// hostParameterValue as "".
							switch (parameter?.StorageType)
							{
								case StorageType.Integer:
									if (parameter.Definition.ParameterType == ParameterType.YesNo)
									{
										hostParameterValue = ((parameter.AsInteger() > 0) ? GlobalConstantsBid.Bool_true : GlobalConstantsBid.Bool_false);
									}
									else
									{
										hostParameterValue = parameter.AsInteger().ToString();
									}
									break;
								case StorageType.Double:
									{
										// The converted number is formatted with the current
										// culture's ToString.
										double value = MyUnit.CovertFromApiWithRounding(parameter);
										hostParameterValue = value.ToString();
										break;
									}
								case StorageType.String:
									hostParameterValue = parameter.AsString();
									break;
								case StorageType.ElementId:
									{
										ElementId valueId = parameter.AsElementId();
										// Negative ids, such as an unset reference, give an empty
										// value instead of an element lookup.
										if (valueId != null && valueId.IntegerValue >= 0)
										{
											Element valueElement = CollectorUtils.GetElement(this._uiApp.ActiveUIDocument.Document, valueId);
											hostParameterValue = valueElement.Name;
										}
										else
										{
											hostParameterValue = "";
										}
										break;
									}
							}
						}
						if (hostElement != null && hostElement.Category != null)
						{
							categoryId = hostElement.Category.Id;
						}
						// A host id of -1 skips the whole group, so its members get no assembly
						// either.
						if (hostId == null || hostId.IntegerValue == -1)
						{
							continue;
						}
						// The host is added first, ahead of its members.
						assemblyElementIds.Add(hostId);
					}
					foreach (ElementInfoCS item in hostGroup)
					{
						int id = -1;
						// A record whose Id getter throws is left out, and the rest of the group
						// is still assembled.
						try
						{
							id = item.Id;
						}
						catch
						{
							continue;
						}
						ElementId memberId = new ElementId(id);
						if (memberId != null && memberId.IntegerValue != -1)
						{
							assemblyElementIds.Add(memberId);
						}
					}
					// CreateAssembly receives lastNamingIndex and the dictionary by reference. It can advance
					// the counter and records each new instance with the name it should get.
					if (assemblyCreationController.CreateAssembly(assemblyElementIds, categoryId, this._uiApp.ActiveUIDocument.Document, hostParameterValue, ref lastNamingIndex, ref dictionary))
					{
						createdCount++;
					}
				}
			}
			// Creation is committed first, so the assemblies already made stay in place even if
			// the renaming transaction fails.
			transaction.Commit();
			transaction.Start();
			// firstSuffix never changes, so the numeric suffix always starts at 1. For a duplicate name
			// "W1" the attempts are "W11", "W12", and so on.
			int firstSuffix = 1;
			foreach (KeyValuePair<AssemblyInstance, string> namedAssembly in dictionary)
			{
				string typeName = namedAssembly.Value;
				int suffix = 1;
				if (firstSuffix > 1)
				{
					suffix = firstSuffix;
				}
				bool renamed = false;
				// A blank recorded name keeps the assembly's current name and counts as done. If
				// setting the name throws and no assembly in the document already uses it
				// (ignoring case), the loop gives up and the assembly keeps its current name.
				while (!renamed)
				{
					try
					{
						if (!string.IsNullOrWhiteSpace(typeName))
						{
							namedAssembly.Key.AssemblyTypeName = typeName;
						}
						renamed = true;
					}
					catch (Exception ex)
					{
						DebugUtils.WriteLine(ex);
						if (!this.IsAssemblyTypeNameInUse(typeName))
						{
							break;
						}
						typeName = namedAssembly.Value + suffix;
						suffix++;
					}
				}
			}
			transaction.Commit();
			// The count reflects only the groups for which CreateAssembly returned true.
			if (createdCount != 0)
			{
				MessageBox.Show(createdCount + " assembly(-s) created.", Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
			}
		}

		/// <summary>
		/// Finds the host parameter chosen by the user, looking only at the first record's host. An
		/// empty list makes First throw.
		/// </summary>
		private Definition FindHostElementsParameters(List<ElementInfoCS> elementsForAssemblies)
		{
			if (elementsForAssemblies.First().HostID != null && int.TryParse(elementsForAssemblies.First().HostID, out int intValue))
			{
				ElementId id = new ElementId(intValue);
				Element element = CollectorUtils.GetElement(this._uiApp.ActiveUIDocument.Document, id);
				List<string> list = new List<string>();
				foreach (Parameter hostParameter in ParameterUtils.ParametersSet(element))
				{
					if (hostParameter != null && hostParameter.Definition != null)
					{
						list.Add(hostParameter.Definition.Name);
					}
				}
				list.Sort();
				// The dialog shows the names in sorted order, and SelectedId indexes that same
				// sorted list.
				SelectParameterListForm2 selectParameterListForm = new SelectParameterListForm2(list, string.Format(Localization.GetString("globalCaptionSelectParameterForCategory"), element.Category.Name));
				if (selectParameterListForm.ShowDialog() == DialogResult.OK && selectParameterListForm.SelectedId >= 0)
				{
					string text = "";
					try
					{
						// An out-of-range index is logged and leaves text as "", which matches no
						// parameter, so the method returns null.
						text = list[selectParameterListForm.SelectedId];
					}
					catch (Exception ex)
					{
						DebugUtils.WriteLine(ex);
					}
					// When several parameters share the chosen name, the first one returned by
					// ParametersSet wins.
					foreach (Parameter parameter in ParameterUtils.ParametersSet(element))
					{
						if (parameter != null && parameter.Definition != null && parameter.Definition.Name == text)
						{
							return parameter.Definition;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Does the same job as the record-based overload, with DataTable rows as input. Members
		/// come from the Id column, and a name is set only when the controller's check on the
		/// current name returns false.
		/// </summary>
		private void GroubByHostIdAndCreateAssemblies(DataTable dt, string nameTemplate)
		{
			AssemblyCreationController assemblyCreationController = new AssemblyCreationController();
			IOrderedEnumerable<IGrouping<string, DataRow>> hostGroups = from p in
				from row in dt.AsEnumerable()
				select new
				{
					// Field<string> requires the HostID column to hold strings, and DBNull becomes
					// a null key.
					HostID = row.Field<string>("HostID"),
					Val = row
				}
			group p.Val by p.HostID into g
			orderby g.Key
			select g;
			int lastNamingIndex = 1;
			// A null result, from a cancelled dialog or no parseable HostID, returns before the
			// transaction starts.
			Definition definition = this.FindHostElementsParameters(dt);
			if (definition == null)
			{
				return;
			}
			int createdCount = 0;
			Dictionary<AssemblyInstance, string> dictionary = new Dictionary<AssemblyInstance, string>();
			Transaction transaction = new Transaction(this._uiApp.ActiveUIDocument.Document);
			transaction.SetName("Create Assembly Instance");
			FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
			failureHandlingOptions.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
			failureHandlingOptions.SetClearAfterRollback(clearAfterRollback: true);
			transaction.SetFailureHandlingOptions(failureHandlingOptions);
			transaction.Start();
			foreach (IGrouping<string, DataRow> hostGroup in hostGroups)
			{
				ElementId categoryId = null;
				List<ElementId> assemblyElementIds = new List<ElementId>();
				int hostIdValue;
				bool hostIdParsed = int.TryParse(hostGroup.Key, out hostIdValue);
				string hostParameterValue = "";
				if (hostIdParsed)
				{
					ElementId hostId = new ElementId(hostIdValue);
					Element hostElement = CollectorUtils.GetElement(this._uiApp.ActiveUIDocument.Document, hostId);
					if (definition != null)
					{
						Parameter parameter = ParameterUtils.GetParameter(hostElement, definition);
						switch (parameter?.StorageType)
						{
							case StorageType.Integer:
								if (parameter.Definition.ParameterType == ParameterType.YesNo)
								{
									hostParameterValue = ((parameter.AsInteger() > 0) ? GlobalConstantsBid.Bool_true : GlobalConstantsBid.Bool_false);
								}
								else
								{
									hostParameterValue = parameter.AsInteger().ToString();
								}
								break;
							case StorageType.Double:
								{
									double value = MyUnit.CovertFromApiWithRounding(parameter);
									hostParameterValue = value.ToString();
									break;
								}
							case StorageType.String:
								hostParameterValue = parameter.AsString();
								break;
							case StorageType.ElementId:
								{
									ElementId valueId = parameter.AsElementId();
									if (valueId != null && valueId.IntegerValue >= 0)
									{
										Element valueElement = CollectorUtils.GetElement(this._uiApp.ActiveUIDocument.Document, valueId);
										hostParameterValue = valueElement.Name;
									}
									else
									{
										hostParameterValue = "";
									}
									break;
								}
						}
					}
					if (hostElement != null && hostElement.Category != null)
					{
						categoryId = hostElement.Category.Id;
					}
					if (hostId == null || hostId.IntegerValue == -1)
					{
						continue;
					}
					assemblyElementIds.Add(hostId);
				}
				foreach (DataRow row in hostGroup)
				{
					object idValue = row[GlobalConstantsBid.ColumnName_Id];
					int id = -1;
					try
					{
						// This unboxing cast succeeds only for a boxed int. A long, a string or
						// DBNull throws, and that row is skipped.
						id = (int)idValue;
					}
					catch
					{
						continue;
					}
					ElementId memberId = new ElementId(id);
					if (memberId != null && memberId.IntegerValue != -1)
					{
						assemblyElementIds.Add(memberId);
					}
				}
				if (assemblyCreationController.CreateAssembly(assemblyElementIds, categoryId, this._uiApp.ActiveUIDocument.Document, hostParameterValue, ref lastNamingIndex, ref dictionary))
				{
					createdCount++;
				}
			}
			transaction.Commit();
			transaction.Start();
			int firstSuffix = 1;
			foreach (KeyValuePair<AssemblyInstance, string> namedAssembly in dictionary)
			{
				string typeName = namedAssembly.Value;
				int suffix = 1;
				if (firstSuffix > 1)
				{
					suffix = firstSuffix;
				}
				bool renamed = false;
				while (!renamed)
				{
					try
					{
						// AssemblyCreationController.IsAssemblyTypeNameStartingWithString is given
						// the current type name and the recorded name. Only a false result leads
						// to the assignment.
						if (!AssemblyCreationController.IsAssemblyTypeNameStartingWithString(namedAssembly.Key.AssemblyTypeName, typeName))
						{
							namedAssembly.Key.AssemblyTypeName = typeName;
						}
						renamed = true;
					}
					catch (Exception ex)
					{
						DebugUtils.WriteLine(ex);
						if (!this.IsAssemblyTypeNameInUse(typeName))
						{
							break;
						}
						typeName = namedAssembly.Value + suffix;
						suffix++;
					}
				}
			}
			transaction.Commit();
			if (createdCount != 0)
			{
				// The caption here is the fixed text "Message", not a localized string.
				MessageBox.Show(createdCount + " assembly(-s) created.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
			}
		}

		/// <summary>
		/// Walks the hosts in sorted key order and prompts for the first one whose key parses. If
		/// the user cancels there, the next parseable host is prompted, and null comes back only
		/// after every host has been tried.
		/// </summary>
		private Definition FindHostElementsParameters(DataTable dt)
		{
			IOrderedEnumerable<IGrouping<string, DataRow>> groups = from p in
				from row in dt.AsEnumerable()
				select new
				{
					HostID = row.Field<string>("HostID"),
					Val = row
				}
			group p.Val by p.HostID into g
			orderby g.Key
			select g;
			foreach (IGrouping<string, DataRow> hostGroup in groups)
			{
				if (int.TryParse(hostGroup.Key, out int intValue))
				{
					ElementId id = new ElementId(intValue);
					Element element = CollectorUtils.GetElement(this._uiApp.ActiveUIDocument.Document, id);
					List<string> list = new List<string>();
					foreach (Parameter hostParameter in ParameterUtils.ParametersSet(element))
					{
						if (hostParameter != null && hostParameter.Definition != null)
						{
							list.Add(hostParameter.Definition.Name);
						}
					}
					list.Sort();
					SelectParameterListForm2 selectParameterListForm = new SelectParameterListForm2(list, "Select " + element.Category.Name + " Parameter");
					if (selectParameterListForm.ShowDialog() == DialogResult.OK && selectParameterListForm.SelectedId >= 0)
					{
						string text = "";
						try
						{
							text = list[selectParameterListForm.SelectedId];
						}
						catch (Exception ex)
						{
							DebugUtils.WriteLine(ex);
						}
						foreach (Parameter parameter in ParameterUtils.ParametersSet(element))
						{
							if (parameter != null && parameter.Definition != null && parameter.Definition.Name == text)
							{
								return parameter.Definition;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A row passes only if it matches both RowFilter and RowFilterGrid. A grid not bound to a
		/// DataTable, or any exception, counts as no match.
		/// </summary>
		internal bool CheckRowFilter(DataRow row)
		{
			try
			{
				DataTable dataTable = this.dataGridView.DataSource as DataTable;
				if (dataTable == null)
				{
					return false;
				}
				bool flag = this.CheckRowFilter(this.RowFilter, dataTable, row);
				if (!flag)
				{
					return false;
				}
				flag = this.CheckRowFilter(this.RowFilterGrid, dataTable, row);
				if (!flag)
				{
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" CheckRowFilter(DataRow row)  ", ex);
			}
			return false;
		}

		/// <summary>
		/// A null list matches every row. A key naming a column the table lacks rejects the row.
		/// Values are compared as exact, case-sensitive strings, so a filter of ("Level", "L1")
		/// passes "L1" but rejects "l1".
		/// </summary>
		private bool CheckRowFilter(List<KeyValue> list, DataTable dt, DataRow row)
		{
			try
			{
				if (list != null)
				{
					foreach (KeyValue item in list)
					{
						if (!dt.Columns.Contains(item.Key))
						{
							return false;
						}
						if (row[item.Key].ToString() != item.Value)
						{
							return false;
						}
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", ex);
			}
			return false;
		}

		/// <summary>
		/// Scans every AssemblyInstance in the active document and ignores case, so "Wall" and
		/// "WALL" count as the same name.
		/// </summary>
		private bool IsAssemblyTypeNameInUse(string name)
		{
			return new FilteredElementCollector(this._uiApp.ActiveUIDocument.Document).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().Any((AssemblyInstance a) => string.Equals(a.AssemblyTypeName, name, StringComparison.OrdinalIgnoreCase));
		}

		private void dataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			// Every user attempt to delete a grid row is cancelled.
			e.Cancel = true;
		}

		public void SelectFirstCellOfGrid()
		{
			// Errors such as a grid with rows but no columns are swallowed, and the selection is
			// left as it was.
			try
			{
				if (this.dataGridView != null && this.dataGridView.Rows != null && this.dataGridView.Rows.Count > 0)
				{
					this.dataGridView.ClearSelection();
					this.dataGridView.Rows[0].Cells[0].Selected = true;
				}
			}
			catch
			{
			}
		}

		public DataGridView GetDataGridView()
		{
			return this.dataGridView;
		}

		/// <summary>
		/// Call this before editing a cell in the sorted column, and pass its outputs to
		/// IfColumnSortedAfterChange. An empty sort string means nothing was suspended.
		/// </summary>
		public static void IfColumnSortedBeforeChange(DataGridView dataGridView, out string sort, out List<Tuple<DataRow, string>> selectedPrior)
		{
			sort = "";
			selectedPrior = new List<Tuple<DataRow, string>>();
			try
			{
				// This acts only when the grid is sorted by the column of the first selected cell.
				// With no selection, SelectedCells[0] throws and the catch leaves sort as "".
				if (dataGridView.SortedColumn != null && dataGridView.SortedColumn.Name == dataGridView.SelectedCells[0].OwningColumn.Name)
				{
					foreach (DataGridViewCell selectedCell in dataGridView.SelectedCells)
					{
						// Every record stores the column of the first selected cell, not the
						// cell's own column, so only that column is reselected later.
						selectedPrior.Add(new Tuple<DataRow, string>(((DataRowView)selectedCell.OwningRow.DataBoundItem).Row, dataGridView.SelectedCells[0].OwningColumn.Name));
					}
					sort = (dataGridView.DataSource as DataTable).DefaultView.Sort;
					(dataGridView.DataSource as DataTable).DefaultView.Sort = "";
					dataGridView.Refresh();
					dataGridView.ClearSelection();
					List<Tuple<DataRow, string>> prior = selectedPrior;
					foreach (DataGridViewRow row in dataGridView.Rows)
					{
						Tuple<DataRow, string> tuple = prior.Find((Tuple<DataRow, string> p) => p.Item1 == ((DataRowView)row.DataBoundItem).Row);
						if (tuple != null)
						{
							row.Cells[tuple.Item2].Selected = true;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reapplies the saved sort and reselects the recorded rows. It does nothing when sort is
		/// "".
		/// </summary>
		public static void IfColumnSortedAfterChange(DataGridView dataGridView, string sort, List<Tuple<DataRow, string>> selectedPrior)
		{
			try
			{
				if (sort != "")
				{
					(dataGridView.DataSource as DataTable).DefaultView.Sort = sort;
					try
					{
						(dataGridView.DataSource as DataTable).DefaultView.Table.AcceptChanges();
					}
					catch
					{
					}
					dataGridView.Refresh();
					dataGridView.ClearSelection();
					foreach (DataGridViewRow row in dataGridView.Rows)
					{
						Tuple<DataRow, string> tuple = selectedPrior.Find((Tuple<DataRow, string> p) => p.Item1 == ((DataRowView)row.DataBoundItem).Row);
						if (tuple != null)
						{
							row.Cells[tuple.Item2].Selected = true;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Disposes the designer's component container, then lets the base control release its own
		/// resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
