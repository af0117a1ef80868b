/*
 * Builds the element browser's data table from Revit elements and keeps its grid and tree in step
 * when the user changes categories, columns or copied cells. Init and InitNew take the elements
 * passed in. When that list is empty, they ask the user for categories first. The table is then
 * built through ElementsToDataTable and handed to bidBrowser.Init with selectedParameters and the
 * controller. The methods share allParameters, commonParameters, hiddenColumns, _dataTable,
 * _allElements and _selectedCategories. InitNew and GenericButton1_Click set _allElements and
 * _allDocuments before InitData reads them, and RegenerateTree rebuilds the whole table from
 * bidBrowser.ElementsDictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using NordeMex.DebugUtilities;
using NordeMex.Global;

using FenveRex.Extentions.Common.Forms;
using NordeMex.ElementExtentions;
using NordeMex.Utilities;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;

using Tallenex.Mui;
using NordeMex.GlobalConstants;
using ModifyModlessFormControls = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace FenveRex.Extentions.Common.Controls
{
	public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Passes a null category form, so the full overload creates its own SelectCategoryModify2
		/// if the element list is empty.
		/// </summary>
		virtual public bool Init(System.Windows.Forms.Form form,
						 Autodesk.Revit.UI.UIApplication uiApp,
						 List<Autodesk.Revit.DB.Document> allDocuments,
						 List<ElementInfoCS> elements,
						 HashSet<ElementInfoCS> selectedElements)
		{
			return Init(form, uiApp, allDocuments, elements, selectedElements, null);
		}

		/// <summary>
		/// Returns false if the user cancels the category dialog or BuildTable returns null, and
		/// true once bidBrowser is initialized. Elements from the dialog replace only the local
		/// parameter, because it is not passed by ref. They are also added to the caller's
		/// selectedElements set.
		/// </summary>
		virtual public bool Init(System.Windows.Forms.Form form,
						 Autodesk.Revit.UI.UIApplication uiApp,
						 List<Autodesk.Revit.DB.Document> allDocuments,
						 List<ElementInfoCS> elements,
						 HashSet<ElementInfoCS> selectedElements,
						 FenveRex.Extentions.Common.Forms.SelectCategoryModify2 formSelectCategory)
		{
			this.uiApp = uiApp;
			this.selectedElements = selectedElements;

			allParameters = new Dictionary<string, NordeMex.ElementExtentions.ParameterInfo>();

			hiddenColumns = new HashSet<string>();
			// Copies the freshly created empty allParameters, so both dictionaries start empty,
			// and BuildTable fills them through ref.
			commonParameters = new Dictionary<string, NordeMex.ElementExtentions.ParameterInfo>(allParameters);

			ElementsToDataTable etdt = new ElementsToDataTable(false);

			// With no elements given, the user picks categories. Every element of those categories
			// is then marked selected.
			if (elements.Count == 0)
			{
				if (formSelectCategory == null)
				{
					formSelectCategory = new SelectCategoryModify2(uiApp);
				}
				formSelectCategory.ShowDialog();
				if (formSelectCategory.DialogResult == DialogResult.OK)
				{
					elements = formSelectCategory.CategoryElements;

					foreach (ElementInfoCS eici in elements)
					{
						selectedElements.Add(eici);
					}
				}
				else
				{
					return false;
				}
			}

			// BuildTable is given this set, so a missing set is replaced by an empty one.
			if (this.HiddenParameters == null)
			{
				this.HiddenParameters = new HashSet<string>();
			}

			_dataTable = etdt.BuildTable(elements,
										 hiddenColumns,
										 HiddenParameters,
										 ref allParameters,
										 ref commonParameters,
										 allDocuments,
										 AddBidGoupingParameters);

			if (_dataTable == null)
			{
				return false;
			}

			try
			{
				// The controller can optionally implement IBidBrowserDataProceeder to adjust the
				// table and parameters before display. Any exception is only logged, and the
				// browser is still initialized with the unchanged table.
				FenveRex.Extentions.Common.Interfaces.IBidBrowserDataProceeder il = (this.controler as FenveRex.Extentions.Common.Interfaces.IBidBrowserDataProceeder);
				if (il != null)
				{
					il.PrepareBidBrowserData(_dataTable, ref this.allParameters);
				}
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" public virtual bool Init(System.Windows.Forms.Form form ", ex);
			}

			bidBrowser.Init(uiApp, _dataTable, selectedParameters, controler);
			return true;
		}

		/// <summary>
		/// Requires _allElements and _allDocuments to be set already. The flag chooses between
		/// extracting every parameter and building only the selected parameter columns while still
		/// collecting all parameters. Both paths update groupingParameters by ref. Returns false
		/// without touching bidBrowser if no table comes back.
		/// </summary>
		protected bool InitData()
		{
			ElementsToDataTable etdt = new ElementsToDataTable(false);
			if (!useCreateTableBySelectedParameters)
			{
				_dataTable = etdt.BuildTable(_allElements, hiddenColumns, ref allParameters, ref commonParameters, _allDocuments, false, true, ref this.groupingParameters);
			}
			else
			{
				_dataTable = etdt.BuildTableBySelectedParametersWithAllParametersExtraction(_allElements,
																							 _selectedParametersInfoList,
																							 hiddenColumns,
																							 new HashSet<string>(),
																			ref allParameters, ref commonParameters, _allDocuments,
																							 false,
																							 true,
																							 ref this.groupingParameters);
			}

			if (_dataTable == null)
			{
				return false;
			}

			bidBrowser.Init(uiApp, _dataTable, selectedParameters, controler);
			return true;
		}

		/// <summary>
		/// Prompts with the current _selectedCategories preselected. On OK it replaces
		/// _selectedCategories and the caller's element list with new lists, and it returns true
		/// even when no category was chosen, leaving the elements empty. The progress display is
		/// hidden on both the OK and cancel paths.
		/// </summary>
		virtual protected bool InitFromEmptySelection(List<Autodesk.Revit.DB.Document> allDocuments, ref List<ElementInfoCS> elements)
		{
			System.GC.Collect();

			BID.ModifyElementsCategories mec = new BID.ModifyElementsCategories(uiApp.ActiveUIDocument.Document, null, _selectedCategories);
			mec.multiSelect = true;

			bool res = mec.PromptSelectCategoryWithCategoryGroupingTabs();

			if (res)
			{
				List<Category> cats = mec.selectedCategories;
				_selectedCategories = new List<Category>();
				elements = new List<ElementInfoCS>();
				if (cats != null && cats.Count > 0)
				{
					selectedCategories.Clear();
					foreach (var item in cats)
					{
						try
						{
							_selectedCategories.Add(item);
							try
							{
								// Dictionary.Add throws on a repeated category name. The catch
								// keeps that category in _selectedCategories but leaves it out of
								// the name dictionary.
								selectedCategories.Add(item.Name, item);
							}
							catch (Exception ex)
							{
								DebugUtils.WriteLine(ex);
							}
						}
						catch { }
					}
					// With exactly one category, the settings file is named per category:
					// selectedParametersFilePreffix + category name + the XML extension. The
					// grouping file puts groupingFilePreffix in front of that name. Subscribers
					// get the category name. With several categories, the default file is used and
					// subscribers get an empty string.
					if (_selectedCategories.Count == 1)
					{
						_isMultipleCategories = false;
						string filepart = selectedParametersFilePreffix + _selectedCategories[0].Name + GlobalConstants.FileExtention_XML;
						this.controler = new ElementInfoControlerModify2(groupingFilePreffix + filepart, filepart);
						// The browser must reference the same new controller, or it would keep the
						// previous category's settings.
						bidBrowser._controler = this.controler;
						_specifiedParametersFileName = filepart;
						RefreshSelectedParameters(filepart);
						this.SelectedCategoriesChanged?.Invoke(_selectedCategories[0].Name, null);
					}
					else
					{
						_isMultipleCategories = true;
						string filepart = selectedParametersFilePreffix + GlobalConstantsBid.File_Default;
						this.controler = new ElementInfoControlerModify2(groupingFilePreffix + filepart, filepart);
						bidBrowser._controler = this.controler;
						_specifiedParametersFileName = filepart;
						RefreshSelectedParameters(filepart);
						this.SelectedCategoriesChanged?.Invoke("", null);
					}
					// Groups are read only after the controller is swapped and the parameters
					// refreshed, and the same groups are used to load the elements of every
					// category.
					ElementFieldGroups groups = bidBrowser.GetSelectedGroups();
					foreach (var item in _selectedCategories)
					{
						ElementInfoCS.GetCategoryPartialElementInfoCS(allDocuments, item, ref elements, groups);
					}
				}
				ProgressUtilities.Hide();
				return true;
			}

			ProgressUtilities.Hide();
			return false;
		}

		/// <summary>
		/// Unlike Init, this stores _allDocuments and resets _selectedCategories. The category
		/// prompt replaces the element list through ref, and the table is then built by InitData.
		/// </summary>
		virtual public bool InitNew(Autodesk.Revit.UI.UIApplication uiApp,
									List<Autodesk.Revit.DB.Document> allDocuments,
									List<ElementInfoCS> elements,
									HashSet<ElementInfoCS> selectedElements)
		{
			this.uiApp = uiApp;
			this.selectedElements = selectedElements;
			_allDocuments = allDocuments;
			_selectedCategories = new List<Autodesk.Revit.DB.Category>();

			allParameters = new Dictionary<string, NordeMex.ElementExtentions.ParameterInfo>();

			hiddenColumns = new HashSet<string>();
			commonParameters = new Dictionary<string, NordeMex.ElementExtentions.ParameterInfo>(allParameters);

			if (elements.Count == 0)
			{
				if (!InitFromEmptySelection(allDocuments, ref elements))
				{
					return false;
				}
			}

			_allElements = elements;
			return InitData();
		}

		/// <summary>
		/// Marks rows as selected when the Category in the category column has the same Name as any
		/// entry of _selectedCategories. Rows with another category are deselected. Rows without a
		/// Category value are left as they are. The width is set only when categories exist and the
		/// sender is a FormShowData.
		/// </summary>
		virtual protected void FormShowData_FormAfterShown(object sender, EventArgs e)
		{
			if (_selectedCategories != null && _selectedCategories.Count > 0)
			{
				FormShowData fsd = sender as FormShowData;
				if (fsd != null)
				{
					foreach (DataGridViewRow item in fsd.dataGrid.Rows)
					{
						Category cat = item.Cells[GlobalConstantsBid.ColumnName_CategoryElement].Value as Category;
						if (cat != null)
						{
							bool selected = false;
							foreach (Category c in _selectedCategories)
							{
								if (c.Name == cat.Name)
								{
									selected = true;
									break;
								}
							}
							if (selected)
							{
								item.Selected = true;
							}
							else
							{
								item.Selected = false;
							}
						}
					}
					fsd.Width = 300;
				}
			}
		}

		/// <summary>
		/// Works with bidBrowser_BeforeConfigure. Rows captured before configuring are used to
		/// filter the new grid, keeping each row that matches any captured row. If filtering
		/// throws, the grid stays unfiltered.
		/// </summary>
		virtual protected void bidBrowser_AfterConfigure(object sender, EventArgs e)
		{
			if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
			{
				try
				{
					this.bidBrowser.FilterRows((dRow, currDt) => (from rw in selectedElementsFromCurrentGridView select rw).Any(flt => CurrentBidBrowserSelectionPredicate(flt, dRow, currDt)));
				}
				catch { }
			}
		}

		private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
		{
			selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
		}

		/// <summary>
		/// Compares every cell with the first cell's row index. For rows 3, 3, 5 it returns false
		/// at the third cell. An empty collection returns true.
		/// </summary>
		private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
		{
			int rowIndex = -1;
			foreach (DataGridViewCell item in dataGridViewSelectedCellCollection)
			{
				if (rowIndex != -1)
				{
					if (item.RowIndex == rowIndex)
					{
						continue;
					}
					else
					{
						return false;
					}
				}
				else
				{
					rowIndex = item.RowIndex;
				}
			}
			return true;
		}

		/// <summary>
		/// Needs exactly one selected cell as the anchor and a prior copy. Each copied cell keeps
		/// its offset from the copied block's top-left corner. Example: cells copied at (row 4, col
		/// 2) and (5, 3) have minimum (4, 2), so with the anchor at (10, 1) they land on (10, 1)
		/// and (11, 2).
		/// </summary>
		private void miPaste_Click(object sender, EventArgs e)
		{
			if (bidBrowser.DataGridView.SelectedCells.Count == 1 && cells != null)
			{
				DataGridViewCell from = bidBrowser.DataGridView.SelectedCells[0];
				foreach (var item in cells)
				{
					int col = from.ColumnIndex + item.ColumnIndex - minColumnIndex;
					int row = from.RowIndex + item.RowIndex - minRowIndex;
					// Targets outside the grid and read-only cells are skipped silently, so a
					// partial paste is possible.
					if (col >= 0 && col < bidBrowser.DataGridView.ColumnCount &&
						row < bidBrowser.DataGridView.RowCount && row >= 0)
					{
						var to = bidBrowser.DataGridView.Rows[row].Cells[col];
						if (!to.ReadOnly)
						{
							// The value is read now from the stored cell object, so edits made to
							// that cell after copying are what get pasted.
							to.Value = item.Value;
						}
					}
				}
			}
		}

		private void miCopy_Click(object sender, EventArgs e)
		{
			// Stores the selected cell objects and the smallest row and column index for paste
			// offsets. Both minimums start at int.MaxValue so the first cell sets them. With
			// nothing selected they stay at int.MaxValue and the list is empty.
			cells = new List<DataGridViewCell>();
			minRowIndex = int.MaxValue;
			minColumnIndex = int.MaxValue;
			foreach (DataGridViewCell item in bidBrowser.DataGridView.SelectedCells)
			{
				if (item.ColumnIndex < minColumnIndex)
				{
					minColumnIndex = item.ColumnIndex;
				}
				if (item.RowIndex < minRowIndex)
				{
					minRowIndex = item.RowIndex;
				}
				cells.Add(item);
			}
		}

		/// <summary>
		/// Re-picks categories into _allElements. If the user cancels, nothing changes.
		/// </summary>
		public virtual void GenericButton1_Click(object sender, EventArgs e)
		{
			if (InitFromEmptySelection(_allDocuments, ref _allElements))
			{
				MODIFY2_TEST f = FindForm() as MODIFY2_TEST;
				if (f != null)
				{
					// A modal MODIFY2_TEST host selects the category elements in the document,
					// sets a Retry exit code and closes without rebuilding the browser. A modeless
					// host runs the selection through the task executor and then goes on to
					// rebuild.
					if (f.Modal)
					{
						SelectionUtils.SelectElementsInDocument(uiApp.ActiveUIDocument, _selectedCategories, true);
						f.ExitCode = FormExitCodes.Retry;
						f.Close();
						return;
					}
					else
					{
						Action action = () => { SelectionUtils.SelectElementsInDocument(uiApp.ActiveUIDocument, _selectedCategories, true); };
						ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(action);
					}
				}
				// After rebuilding the table, the multi-configuration controller is re-initialized
				// against this control, and any failure there is ignored.
				InitData();
				try
				{
					if (this.FormMultiConfigurationController != null)
					{
						ElementBrowserModify2 eb = this;
						this.FormMultiConfigurationController.InitController(ref eb, false);
						if (this.FormMultiConfigurationController.SortFilterController != null)
						{
							this.FormMultiConfigurationController.CloseDataRefresh();
						}
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Opens the parameter selection dialog with the saved choice. On OK it saves the new
		/// choice and rebuilds selectedParameters from each parameter's select string. wasInit
		/// records whether the browser already had elements before the dialog.
		/// </summary>
		public virtual void GenericButton_Click(object sender, EventArgs e)
		{
			_selectedParametersInfoList = null;
			var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
			bool wasInit = false;
			if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
			{
				wasInit = true;
			}

			SelectElementsForm form = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
			DgvUtils dgu = new DgvUtils();
			dgu.KeyFieldName = GlobalConstantsBid.ColumnName_Description;
			// Key presses in the available-parameters grid move the current cell using the
			// description column as the key.
			form.dgAvailable.KeyPress += new KeyPressEventHandler(dgu.DataGridView_SetCurrentCell);
			form.ShowDialog();
			if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				this.SaveSelectedParameters(form.SelectedParameters);
				_selectedParametersInfoList = form.SelectedParameters;
				this.selectedParameters = new List<string>(form.SelectedParameters.Select(p => p.GetSelectString()));
				AddSpecialColumns();
				// When AfterSelectParameters is set, it takes over the whole refresh and the grid is not rebuilt
				// here.
				if (AfterSelectParameters == null)
				{
					bidBrowser.CollectUiData();
					// A table built from selected parameters only lacks the newly chosen columns,
					// so their values are added to the existing table instead of rebuilding it.
					if (useCreateTableBySelectedParameters)
					{
						ElementsToDataTable.AddMissingValues(_selectedParametersInfoList, ref _dataTable);
					}

					// Both branches initialize the browser the same way. Only when there is no
					// tree controller and the browser had elements before is the tree also
					// regenerated. CollectUiData before and SetUiData after bracket the
					// reinitialization.
					if (bidBrowser.treeViewController != null && bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
					{
						bidBrowser.Init(uiApp, _dataTable, selectedParameters, controler);
					}
					else
					{
						bidBrowser.Init(uiApp, _dataTable, selectedParameters, controler);
						if (wasInit)
						{
							RegenerateTree(wasInit);
						}
					}
					bidBrowser.SetUiData();
				}
				else
				{
					AfterSelectParameters(null, null);
				}
			}
		}

		/// <summary>
		/// Same flow as GenericButton_Click, without the key handler, CollectUiData or
		/// AddMissingValues. Outside the tree-controller branch, it refilters the grid to the rows
		/// captured before the dialog.
		/// </summary>
		protected virtual void GenericButtonReadElements_Clickxx(object sender, EventArgs e)
		{
			_selectedParametersInfoList = null;
			var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
			bool wasInit = false;
			if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
			{
				wasInit = true;
			}

			SelectElementsForm form = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
			form.ShowDialog();
			if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				this.SaveSelectedParameters(form.SelectedParameters);
				_selectedParametersInfoList = form.SelectedParameters;
				this.selectedParameters = new List<string>(form.SelectedParameters.Select(p => p.GetSelectString()));
				AddSpecialColumns();
				bool refreshFilters = true;
				if (AfterSelectParameters == null)
				{
					if (bidBrowser.treeViewController != null && bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
					{
						bidBrowser.Init(uiApp, _dataTable, selectedParameters, controler);
						refreshFilters = false;
					}
					else
					{
						bidBrowser.Init(uiApp, _dataTable, selectedParameters, controler);
						if (wasInit)
						{
							RegenerateTree(wasInit);
						}
					}
					if (refreshFilters)
					{
						if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
						{
							this.bidBrowser.FilterRows((dRow, currDt) => (from rw in selectedElementsFromCurrentGridView select rw).Any(flt => CurrentBidBrowserSelectionPredicate(flt, dRow, currDt)));
						}
					}
				}
				else
				{
					AfterSelectParameters(null, null);
				}
			}
		}

		/// <summary>
		/// Loads the saved parameter choice. If none exists, a default set is built and saved
		/// first. The browser is then reinitialized and filtered to the rows that were in the grid
		/// beforehand.
		/// </summary>
		public void ReloadSelectedParameterAndRefreshBidBrowser()
		{
			_selectedParametersInfoList = null;
			var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();
			_selectedParametersInfoList = LoadSelectedParameters();
			if (_selectedParametersInfoList != null)
			{
				this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.GetSelectString()));
			}
			else
			{
				_selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
				this.SaveSelectedParameters(_selectedParametersInfoList);
				this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(p => p.GetSelectString()));
			}
			AddSpecialColumns();
			bidBrowser.Init(uiApp, _dataTable, selectedParameters, controler);
			if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
			{
				this.bidBrowser.FilterRows((dRow, currDt) => (from rw in selectedElementsFromCurrentGridView select rw).Any(flt => CurrentBidBrowserSelectionPredicate(flt, dRow, currDt)));
			}
		}

		/// <summary>
		/// Rebuilds the table from the keys and value lists of bidBrowser.ElementsDictionary, and
		/// replaces allElements, selectedElements and the parameter dictionaries along the way.
		/// </summary>
		public void RegenerateTree(bool reselectTreeNode = false)
		{
			if (bidBrowser.ElementsDictionary != null && bidBrowser.ElementsDictionary.Count > 0)
			{
				allParameters = new Dictionary<string, ParameterInfo>();
				hiddenColumns = new HashSet<string>();
				commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
				ElementsToDataTable etdt = new ElementsToDataTable(false);

				allElements = new List<ElementInfoCS>();
				selectedElements = new HashSet<ElementInfoCS>();

				foreach (var item in bidBrowser.ElementsDictionary)
				{
					try
					{

						if (item.Key != null)
						{
							if (item.Key.Category != null)
							{
								if (item.Key.Category.Id != null)
								{
									// A key element with a category Id is added to both
									// allElements and selectedElements, so every rebuilt element
									// starts selected.
									var currentelem = new ElementInfoCS(item.Key, true);
									selectedElements.Add(currentelem);
									allElements.Add(currentelem);
									if (item.Value != null && item.Value.Count > 0)
									{
										foreach (var el in item.Value)
										{
											try
											{
												if (el != null)
												{
													if (el.Category != null)
													{
														if (el.Category.Id != null)
														{
															bool gotId = true;
															// Elements whose Id access throws are skipped, and
															// so is any item whose processing throws, so one
															// failing element does not stop the rebuild.
															try
															{
																var tmp = el.Id;
															}
															catch
															{
																gotId = false;
															}
															if (gotId)
															{
																var elementInfo = new ElementInfoCS(el, true);
																selectedElements.Add(elementInfo);
																allElements.Add(elementInfo);
															}
														}
													}
												}
											}
											catch
											{
											}
										}
									}
								}
							}
						}
					}
					catch
					{
					}
				}

				var currentSelectedNode = bidBrowser.TreeView.SelectedNode;
				List<int> currentSelectedNodeIndexChain = new List<int>();
				if (currentSelectedNode != null)
				{
					currentSelectedNodeIndexChain = new List<int>();

					// The selected node's position is stored as a chain of indexes. It is reversed
					// so the first entry matches a top-level node, as the reselect loop below
					// expects.
					FindAllParentNodes(currentSelectedNode, ref currentSelectedNodeIndexChain);
					try
					{
						currentSelectedNodeIndexChain.Reverse(0, currentSelectedNodeIndexChain.Count);
					}
					catch { }
				}

				DataTable dtTmp = etdt.BuildTable(allElements, hiddenColumns, ref allParameters, ref commonParameters, _allDocuments, false, true, ref this.groupingParameters);
				// A null or empty table leaves the current grid and tree untouched.
				if (dtTmp != null && dtTmp.Rows.Count > 0)
				{
					// Layout is suspended while the tree rows and nodes are cleared and the
					// browser reloads, then resumed on both controls.
					bidBrowser.dataGridView.SuspendLayout();
					bidBrowser.treeView.SuspendLayout();
					_dataTable = dtTmp;
					bidBrowser._treeRows.Clear();
					bidBrowser.TreeView.Nodes.Clear();
					bidBrowser.Init(uiApp, _dataTable, selectedParameters, controler);
					bidBrowser.dataGridView.ResumeLayout();
					bidBrowser.treeView.ResumeLayout();
					try
					{
						// Only runs if reselection was asked for and a node was selected before.
						// For a chain [2, 0, 3], top-level node 2 is expanded and selected, and
						// ReselectTreeViewNode continues from depth 1. Any exception leaves the
						// tree as rebuilt.
						if (reselectTreeNode && currentSelectedNode != null && currentSelectedNodeIndexChain != null && currentSelectedNodeIndexChain.Count > 0)
						{
							foreach (TreeNode item in bidBrowser.treeView.Nodes)
							{
								if (currentSelectedNodeIndexChain[0] == item.Index)
								{
									item.Expand();
									bidBrowser.treeView.SelectedNode = item;
									if (currentSelectedNodeIndexChain.Count > 1 && item.Nodes != null && item.Nodes.Count > 0)
									{
										ReselectTreeViewNode(item, 1, currentSelectedNodeIndexChain);
									}
									break;
								}
							}
						}
					}
					catch
					{
					}
				}
			}
			else
			{
				// With no elements left, the grid and tree are emptied and a message is shown, but
				// only if a parent form is found.
				var thisForm = this.Parent.FindForm();
				if (thisForm != null)
				{
					bidBrowser.dataGridView.DataSource = null;
					bidBrowser.TreeView.Nodes.Clear();
					System.Windows.Forms.MessageBox.Show(Localization.GetString("messageNoInterference"), Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
	}
}
