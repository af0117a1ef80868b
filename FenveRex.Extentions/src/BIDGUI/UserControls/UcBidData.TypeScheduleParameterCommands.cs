/*
 * Context-menu handlers for the bid data grid that act on the rows selected in dataGridView:
 * change a family type, replace nested types, compute an orientation value, draw area boundaries,
 * create or update a schedule, and create general or shared parameters. Several handlers come in
 * pairs, where the _Click method passes a lambda for the matching _Task method to TaskExecutor
 * with ModelessDomainName, and the task does the work. Task methods clear ExecuteUpdater while
 * they run and set it back at the end. They wrap model edits in StartTransaction/EndTransaction,
 * and most call EndTransaction(true) in a finally block, so it runs on every path. After a
 * committed change the grid is reloaded through one of the RefreshData methods.
 */
using System;
using NordeMex.GlobalConstants;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Data;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.Utilities;

using Tallenex.Mui;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;

using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Common.Normatives;

using FenveRex.Extentions.Forms;
using FenveRex.Extentions.Migrate2013.Schedules;
using FenveRex.Extentions.Utilities;


using FenveRex.Extentions.Common.Controls.Modify2MenuCommands;
using FenveRex.Extentions.Common.Controls.SortMark;

using FenveRex.Extentions.Common.Controls;

using FenveRex.Extentions.Common.Controls.DataReader;
using FenveRex.Extentions.Common.Controls.Modify2;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.BID;

using NordeMex.ElementExtentions.StorageClasses;
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm;
using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
using FenveRex.Extentions.BIDGUI.BidDataFormMultiConfiguration;
using FenveRex.Extentions.BIDGUI.BidDataTableBuilder;
using FenveRex.Extentions.BIDGUI.Utils;

using NordeMex.ElementUtils.StorageClasses;
using Microsoft.VisualBasic;
namespace FenveRex.Extentions.BIDGUI.UserControls
{
    public partial class UcBidData : UserControl
    {
		#region Change Type 

		/// <summary>
		/// Replaces the type of the selected family instances with a symbol the user picks from the
		/// family returned by CheckIfChangeTypeIsAvailable. Nothing happens unless that check
		/// passes and yields a family. The transaction opens only after a valid symbol id is chosen
		/// and is committed only if at least one instance changed.
		/// </summary>
		public void menuItemChangeType_ClickTask(object sender, EventArgs e)
		{
			ExecuteUpdater = false;
			
			try
			{
				List<Element> selectedElements = BidDataUtils.GetSelectedElements(dataGridView);
				if (selectedElements != null && selectedElements.Count > 0)
				{
					Family family = null;
					if (ElementInfoUtils.CheckIfChangeTypeIsAvailable(selectedElements, out family))
					{
						if (family != null)
						{
							// Two-column table with one row per symbol of the family: the display
							// name and its ElementId, which is read back from the chosen row.
							var dt = new DataTable();
							dt.Columns.Add("FamilySymbolName", typeof(string));
							dt.Columns.Add("FamilySymbolId", typeof(ElementId));

							foreach (FamilySymbol fs in family.Symbols)
							{
								dt.Rows.Add(fs.Name, fs.Id);
							}

							if (dt.Rows != null && dt.Rows.Count > 0)
							{
								// The dialog is given the default view, so the name order it shows
								// comes from this sort.
								dt.DefaultView.Sort = "FamilySymbolName";

								var form = new FormShowData(dt.DefaultView, "Change Family Type", DataGridViewSelectionMode.FullRowSelect, new[] { true, false },
															new[] { 300, }, new[] { "Family Type", "", }, 0);
								form.EnableDoubleClick();
								// MultiSelect is off, so at most one type can be chosen; the loop
								// below still reads only the first selected row.
								form.dataGrid.MultiSelect = false;
								if (form.ShowDialog() == DialogResult.OK)
								{
									var selectedRows = form.dataGrid.SelectedRows;

									if (selectedRows != null && selectedRows.Count > 0)
									{
										ElementId familySymbolId = null;

										foreach (DataGridViewRow row in selectedRows)
										{
											familySymbolId = (ElementId)row.Cells["FamilySymbolId"].Value;
											break;
										}

										bool hasModification = false;

										if (familySymbolId != null && familySymbolId != ElementId.InvalidElementId)
										{
											StartTransaction(sender.ToString());

											foreach (Element el in selectedElements)
											{
												var fInstance = el as FamilyInstance;
												// An instance that already uses the chosen symbol is
												// skipped, so picking the current type of every
												// selected instance leaves hasModification false and
												// nothing is committed.
												if (fInstance != null && fInstance.Symbol.Id != familySymbolId)
												{
													el.ChangeTypeId(familySymbolId);
													hasModification = true;
												}


											}
										}

										// Commit and refresh happen only when some instance
										// changed; otherwise only the EndTransaction(true) in
										// finally runs.
										if (hasModification)
										{
											EndTransaction();

											RefreshDataLightByUpdatingInfoAndSavedParameters(selectedElements);


											ProgressUtilities.Hide();
										}
									}
								}
							}
						}
					}
				}
			}
			catch(Exception err)
			{
				// Errors are written to the debug log and not shown; the finally block and the
				// ExecuteUpdater reset still run.
				DebugUtils.WriteLine(" ReplaceFamilyType()  ", err);
			}
			finally
			{
				EndTransaction(true);
			}

			// Runs on every path that leaves the try, so on the modified path Hide is called
			// twice.
			ProgressUtilities.Hide();

			ExecuteUpdater = true;


		}

		#endregion

		#region Replace Nested Type 

		/// <summary>
		/// Runs the task method through TaskExecutor under ModelessDomainName; the other _Click
		/// wrappers below follow the same pattern.
		/// </summary>
		public void menuItemReplaceNestedType_Click(object sender, EventArgs e)
		{
			Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => menuItemReplaceNestedType_Click_Task(sender, e), ModelessDomainName);
		}

		public void menuItemReplaceNestedType_Click_Task(object sender, EventArgs e)
		{
			ExecuteUpdater = false;

			try
			{
				// The transaction name is the localized menu text when the sender's string
				// contains "datagrid" in any letter case; otherwise it is the sender's own string.
				StartTransaction(sender.ToString().ToLower().Contains("datagrid") ? Localization.GetString("menuItemReplaceNestedType") : sender.ToString());

				// The command works on the grid selection and reports whether anything changed.
				// Only true commits and triggers the full data refresh; false calls
				// EndTransaction(true).
				bool hasChange = ReplaceNestedTypeCommand.ReplaceNestedType(DocumentHolder.UiApp, dataGridView);

				if (hasChange)
				{
					EndTransaction();

					RefreshAllDataByUpdatingInfoAndSavedParameters();
				}
				else
				{
					EndTransaction(true);
				}
			}
			finally
			{
				// With no catch here, an exception from the command reaches the caller, but only
				// after this call and the ExecuteUpdater reset in finally.
				EndTransaction(true);

				ExecuteUpdater = true;
			}

		}

		#endregion


		public void menuItemCalculateOrientationConf_Click(object sender, EventArgs e)
		{
			Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateOrientationConf_ClickTask(sender, e), ModelessDomainName);
		}

		/// <summary>
		/// Writes an orientation value into a text parameter of the elements, using settings edited
		/// in CalculateOrientationForm. The data-grid helper supplies the category, the parameter
		/// name, the elements and whether the name must be picked now. If it returns false, only
		/// the ExecuteUpdater reset runs.
		/// </summary>
		public void menuItemCalculateOrientationConf_ClickTask(object sender, EventArgs e)
		{
			ExecuteUpdater = false;

			string propertyParameterName = null;

			List<Element> selectedElements = null;
			var view = dataGridView;

			bool placeNameOnSelection = false;
			Category category = null;
			if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out placeNameOnSelection, ref category, ref propertyParameterName, ref selectedElements, ref view, DocumentHolder.CurrentProjectDocument))
			{
				try
				{
					StartTransaction(sender.ToString());

					if (placeNameOnSelection)
					{
						// With placeNameOnSelection set, the name from the helper is replaced by a
						// text parameter of the category chosen through
						// InstaceTextParametersGetter; a blank result stops the command.
						propertyParameterName = InstaceTextParametersGetter.GetParameter(DocumentHolder.CurrentProjectDocument, category, "", ParameterType.Text, "");
					}

					if (!string.IsNullOrWhiteSpace(propertyParameterName))
					{
						// A single selected row widens the scope to every element of that category
						// held by BidDataHolder. For example, one selected wall becomes all walls,
						// while two or more selected elements are processed as they are.
						if (selectedElements.Count == 1)
						{
							selectedElements = BidDataHolder.GetAllElementsAsElementsForCategory(category.Id.IntegerValue);
						}

						if (selectedElements != null && selectedElements.Count > 0)
						{
							// The configuration object is the form's DataContext, so the values
							// edited in the dialog are read from the same instance passed to
							// CalculateElementOrientation.
							var propertySetter = CalculateOrientationConfig.GetConfiguration();
							var form = new CalculateOrientationForm { Title = Localization.GetString("menuItemCalculateOrientationConf"), DataContext = propertySetter };

							var result = form.ShowDialog();

							if (result.Value)
							{
								List<Element> processedElements = new List<Element>();
								foreach (Element element in selectedElements)
								{
									// Only elements for which CalculateElementOrientation reports
									// success are kept; they alone are committed, added to the
									// parameter lists and refreshed.
									if (OrientationServices.CalculateElementOrientation(element, propertySetter, propertyParameterName))
									{
										processedElements.Add(element);
									}
								}

								if (processedElements != null && processedElements.Count > 0)
								{
									EndTransaction();

									// The result of adding the parameter to the selected and all
									// parameter lists is passed as isNew to a light refresh of
									// just the processed elements and this one parameter.
									var isNew = AddToSelectedAndAllParametersIfNotExist(propertyParameterName, processedElements);
									RefreshDataLIGHT(processedElements, new List<string> { propertyParameterName }, isNew);
								}
							}

						}
					}
				}
				catch
				{
				}
				finally
				{
					EndTransaction(true);
				}
			}

			ExecuteUpdater = true;
		}




		public void menuItemDrawAreaBoundaries_Click(object sender, EventArgs e)
		{
			Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => menuItemDrawAreaBoundaries_Click_Task(sender, e), ModelessDomainName);
		}

		/// <summary>
		/// Draws area boundary curves for the selected grid elements through AreaManager in one
		/// transaction, committed only when DrawAreaBoundaryCurves returns Result.Succeeded. Other
		/// results and swallowed exceptions leave only the EndTransaction(true) in finally.
		/// </summary>
		public void menuItemDrawAreaBoundaries_Click_Task(object sender, EventArgs e)
		{
			ExecuteUpdater = false;

			try
			{
				var areaManager = new AreaManager(DocumentHolder.CurrentProjectDocument);

				List<Element> selectedElements = BidDataUtils.GetSelectedElements(dataGridView);
				if (selectedElements != null && selectedElements.Count > 0)
				{

					StartTransaction(sender.ToString());

					var result = areaManager.DrawAreaBoundaryCurves(selectedElements);
					if (result == Result.Succeeded)
					{
						EndTransaction();
					}
				}
			}
			catch
			{
			}
			finally
			{
				EndTransaction(true);
			}

			ExecuteUpdater = true;


		}

		public void menuItemCreateSchedule_Click(object sender, EventArgs e)
		{
			Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCreateSchedule_ClickTask(sender, e), ModelessDomainName);
		}

		/// <summary>
		/// Creates or updates a schedule for the grid selection, linked to the active saved
		/// configuration by a UID stored on the schedule.
		/// </summary>
		public void menuItemCreateSchedule_ClickTask(object sender, EventArgs e)
		{
			ExecuteUpdater = false;

			List<Element> selectedElements = BidDataUtils.GetSelectedElements(dataGridView);
			if (selectedElements != null && selectedElements.Count > 0)
			{
				// The schedule category comes from the categories in BidDataHolder; a null or
				// invalid id ends the command without a message.
				var catId = ScheduleUtils.GetCategoryIdForSchedule(BidDataHolder.Categories);

				if (catId != null && catId != ElementId.InvalidElementId)
				{
					// Selected parameters are loaded from saved form content only when the
					// holder's list is empty. They are then combined with the grouping fields to
					// give the parameter ids used as schedule fields.
					if (BidDataHolder.SelectedParameters.Count == 0)
					{
						BidDataHolder.SelectedParameters = FormContentController.LoadSelectedParameters();
					}
					List<ElementId> selectedParameters = ParameterInfo.GetFieldsParametrIds(_groupFields, BidDataBidGroupingConstants.GetBidGroupingParameterInfos(true), BidDataHolder.SelectedParameters, BidDataHolder.AllParameters);

					var selectedNode = treeView.SelectedNode;
					List<BidBrowserTreeViewTag> tags = new List<BidBrowserTreeViewTag>();
					// The filter of the selected tree node becomes key/value pairs, from which
					// GetElementsAndPars picks the parameters that carry the filter into the
					// schedule.
					FilterAndSortControl.SetRowFilter(selectedNode, ref tags);

					List<KeyValue> kvps = DataSetUtilities.GetKeyValueList4RowFilter(tags);

					List<ElementAndParameter> elAndPar = new List<ElementAndParameter>();
					GetElementsAndPars(selectedElements, kvps, elAndPar);

					var uid = "";
					// Reading the active configuration UID and name may fail or find no
					// controller; either value then stays an empty string.
					try
					{
						if (FormMultiConfigurationController != null)
						{
							uid = FormMultiConfigurationController.GetActiveConfigurationUID();
						}
					}
					catch 
					{

					}

					var configurationName = "";
					try
					{
						if (FormMultiConfigurationController != null)
						{
							configurationName = FormMultiConfigurationController.GetActiveConfigurationName();
						}
					}
					catch
					{

					}

					// Without a saved configuration name the user is warned and the method returns
					// early. It resets ExecuteUpdater itself because this exit skips the reset at
					// the end.
					if (string.IsNullOrWhiteSpace(configurationName))
					{
						MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoScheduleSavedConf"), MessageBoxIcon.Warning);
						ExecuteUpdater = true;
						return;
					}

					ViewSchedule viewSchedule = null;

					if (!string.IsNullOrWhiteSpace(configurationName))
					{
						// An existing schedule is looked up by the configuration UID stored on it;
						// if none is found a new one is created, otherwise the found one is
						// updated.
						viewSchedule = ScheduleInfoDataPersistance.GetScheduleByExtendedDataScheduleInfo(DocumentHolder.CurrentProjectDocument, uid);
					}

					var scheduleManager = new ScheduleManager();
					try
					{
						if (viewSchedule == null)
						{
							// CreateShedule runs before this method starts any transaction and
							// receives IsModeless; the transaction opened below only stamps the
							// UID on the new schedule.
							var createdViewSchedule = scheduleManager.CreateShedule(DocumentHolder.CurrentProjectDocument, catId, selectedParameters, elAndPar,
																  configurationName, IsModeless);

							if (!string.IsNullOrWhiteSpace(configurationName))
							{

								// A configuration without a UID gets a new GUID. It is written to
								// the configuration controller and, through ScheduleInfo, onto the
								// created schedule, so the next run finds and updates that
								// schedule instead of creating another.
								if (string.IsNullOrWhiteSpace(uid))
								{
									uid = Guid.NewGuid().ToString();
								}

								if (createdViewSchedule != null && !string.IsNullOrWhiteSpace(uid))
								{

									StartTransaction(Localization.GetString("menuItemCreateUpdateSchedule"));
									FormMultiConfigurationController.SetConfigurationUID(uid);
									var scheduleInfo = new ScheduleInfo(uid);
									scheduleInfo.PersistOn(createdViewSchedule);

									DocumentRefreshUtils.RegenerateWithRefreshActiveView(DocumentHolder.CurrentProjectDocument);

									EndTransaction();
								}
							}

						}
						else
						{
							StartTransaction(Localization.GetString("menuItemCreateUpdateSchedule"));
							// An existing schedule is updated in its own transaction with the same
							// category, fields and filter data as creation, followed by a
							// regeneration that refreshes the active view.
							scheduleManager.UpdateSchedule(DocumentHolder.CurrentProjectDocument, catId, selectedParameters, elAndPar, viewSchedule);
							DocumentRefreshUtils.RegenerateWithRefreshActiveView(DocumentHolder.CurrentProjectDocument);
							EndTransaction();
						}
					}
					catch
					{
					}
					finally
					{
						EndTransaction(true);
					}
				}
			}

			ExecuteUpdater = true;
		}

		/// <summary>
		/// Fills elAndPar with at most one entry per filter key, pairing a parameter id with the
		/// first element of selectedElements. Grouping parameters are searched first, and
		/// BidDataHolder.SelectedParameters only when no grouping parameter gave an entry.
		/// Parameters that are not built-in never give one. For example, a key matched by a
		/// grouping parameter that three selected elements carry adds one entry, not three.
		/// </summary>
		private void GetElementsAndPars(
			List<Element> selectedElements, List<KeyValue> kvps, List<ElementAndParameter> elAndPar)
		{
			foreach (var filterItem in kvps)
			{
				var contains = false;
				foreach (var pi in BidDataBidGroupingConstants.GetBidGroupingParameterInfos(true))
				{
					if (filterItem.Key == ParameterInfo.GetParameterInfoName(pi))
					{
						foreach (var el in selectedElements)
						{
							// The parameter is looked up on the instance and, if missing, on its
							// type element; the first selected element that has it adds the entry
							// and ends the element loop.
							if (el != null && pi.IsBuiltinParameter)
							{
								Parameter p = ParameterUtils.GetParameter(el, (BuiltInParameter) pi.ParameterId);
								if (p == null)
								{
									p = ParameterUtils.GetParameter(
										ElementInfoUtils.GetObjectTypeAsElement(el, null),
										(BuiltInParameter) pi.ParameterId);
								}
								if (p != null)
								{
									contains = true;
									elAndPar.Add(
										new ElementAndParameter(selectedElements.First(),
																new ElementId(pi.ParameterId),
																false));
									break;
								}
							}
						}
						

						// Once a grouping parameter matched, the remaining grouping infos are
						// skipped for this filter key.
						if (contains)
						{
							break;
						}
					}
				}

				if (!contains)
				{
					// Fallback: the first selected parameter whose name equals the key is checked
					// on instance or type. The break below stops after that first name match even
					// if no element carried it.
					foreach (var pi in BidDataHolder.SelectedParameters)
					{
						if (ParameterInfo.GetParameterInfoName(pi) == filterItem.Key)
						{
							foreach (var el in selectedElements)
							{
								if (el != null && pi.IsBuiltinParameter)
								{
									Parameter p = ParameterUtils.GetParameter_InstanceOrType(el,
																				(BuiltInParameter)pi.ParameterId);
									if (p != null)
									{
										contains = true;
										elAndPar.Add(
											new ElementAndParameter(selectedElements.First(),
																	new ElementId(pi.ParameterId),
																	false));
										break;
									}
								}
							}

							break;
						}
					}
				}
			}
		}



		/// <summary>
		/// Opens parameter creation for selected elements that must share one category. With
		/// LibraryLocation set, NormativeData works inside a transaction and subtransaction, both
		/// committed only on Result.Succeeded. Otherwise GeneralParameterCreatorForm is shown and
		/// its dialog result decides the refresh. This handler is called directly and does not
		/// change ExecuteUpdater.
		/// </summary>
		public void menuItemShowGeneralParameterCreationForm_Click(object sender, EventArgs e)
		{
			List<Element> selectedElements = BidDataUtils.GetSelectedElements(dataGridView);
			if (selectedElements != null && selectedElements.Count > 0)
			{
				// The set keeps each valid category id once; elements without a category or with
				// an invalid id add nothing. For example, three walls and a door give two ids, and
				// the command stops with a message.
				var elementCategoryIds = new HashSet<int>();

				foreach (Element element in selectedElements)
				{
					if (element != null && element.Category != null && element.Category.Id != null && element.Category.Id != ElementId.InvalidElementId &&
						!elementCategoryIds.Contains(element.Category.Id.IntegerValue))
					{
						elementCategoryIds.Add(element.Category.Id.IntegerValue);
					}
				}

				if (elementCategoryIds.Count > 1)
				{
					MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneCartegory"),
						Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}

				if (!string.IsNullOrWhiteSpace(LibraryLocation))
				{
					StartTransaction(sender.ToString());
					StartSubTransaction();
					try
					{
						var normativeData = new NormativeData(DocumentHolder.UiApp, LibraryLocation);
						// ElementAt(0) is the single category id left after the check above.
						normativeData.CategoryId = elementCategoryIds.ElementAt(0);
						normativeData.Elements = selectedElements;

						var transactionName = Localization.GetString("menuItemShowGeneralParameterCreationForm");
						var result = normativeData.ManageData(GlobalConstantsBid.Prefix_PV_M, transactionName);

						if (result == Result.Succeeded)
						{
							// The document is regenerated before and after the full refresh. The
							// subtransaction is then committed ahead of the outer transaction, the
							// reverse of the order in which they were started.
							DocumentRefreshUtils.RegenerateDocument(DocumentHolder.CurrentProjectDocument);

							RefreshAllDataByUpdatingInfoAndSavedParameters();

							DocumentRefreshUtils.RegenerateDocument(DocumentHolder.CurrentProjectDocument);

							EndSubTransaction();
							EndTransaction();
						}
						else
						{
							// A failed result or an exception ends both levels with true, again
							// inner before outer.
							EndSubTransaction(true);
							EndTransaction(true);
						}
					}
					catch
					{
						EndSubTransaction(true);
						EndTransaction(true);
					}
				}
				else
				{
					var form = new GeneralParameterCreatorForm(DocumentHolder.UiApp, Localization.GetString("commandCreateParametes"), selectedElements, true);
					var dlgRes = form.ShowDialog();

					if (dlgRes == DialogResult.OK)
					{
						RefreshAllDataByUpdatingInfoAndSavedParameters();
					}
				}
			}
			else
			{
				MessageBox.Show(Localization.GetString("messagePleaseSelectOneDataRow"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}


		public void menuItemCreateSharedParameters_Click(object sender, EventArgs e)
		{
			Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCreateSharedParameters_Click_Task(sender, e), ModelessDomainName);
		}



		/// <summary>
		/// Creates one shared parameter defined in FormAddSharedParameter and binds it to the
		/// categories of the selected elements that allow binding. By default it goes to the
		/// tools4RevitSharedFile file under a group named after the component, with createSepFile
		/// set. Valid custom settings switch to their own file and group.
		/// </summary>
		public void menuItemCreateSharedParameters_Click_Task(object sender, EventArgs e)
		{
			ExecuteUpdater = false;
			var selectedElements = BidDataUtils.GetSelectedElements(dataGridView);
			if (selectedElements != null && selectedElements.Count > 0)
			{
				var categories = CategoryUtils.ExtractAvailableCategoriesFromElements(selectedElements);
				// Categories that do not allow binding are dropped; if none remain, no form is
				// shown.
				categories = CategoryUtils.FilterOutCategoriesWHichDoNotAllowBounding(categories);
				if (categories != null && categories.Count > 0)
				{
					try
					{
						var dictUnitGroupsFiltered = UnitTypeEnumerator.GetGroupedParameterTypesByUnitGroup(DocumentHolder.CurrentProjectDocument);
						var spInfo = SharedParameterInfo.GetExistingSharedParameters(DocumentHolder.CurrentProjectDocument, false);

						var form = new FormAddSharedParameter(DocumentHolder.CurrentProjectDocument, spInfo, dictUnitGroupsFiltered);

						if (form.ShowDialog() == DialogResult.OK)
						{
							if (form.ParameterForCreation != null)
							{
								StartTransaction(sender.ToString());

								string sharedParametersFileName = SharedParameters.tools4RevitSharedFile;
								string groupName = ConfigAppDomain.GetComponentDisplayName();
								bool createSepFile = true;
								bool createFileNotRel = false;

								try
								{
									// Custom settings apply only when UseGeneral is off, file and
									// group are both given and the file exists; an exception
									// during this check keeps the defaults.
									if (form.Settings != null && !form.Settings.UseGeneral && !string.IsNullOrWhiteSpace(form.Settings.File) && !string.IsNullOrWhiteSpace(form.Settings.Group) && File.Exists(form.Settings.File))
									{
										sharedParametersFileName = form.Settings.File;
										groupName = form.Settings.Group;
										createSepFile = false;
										createFileNotRel = true;
									}
								}
								catch { }

								var sharepars = new Dictionary<string, SharedParameters.Definition>();

								CategorySet cSet = new CategorySet();
								foreach (var cat in categories)
								{
									cSet.Insert(cat);
								}

								// A single definition keyed by the parameter name; the last
								// argument negates Instance, so an instance parameter passes
								// false.
								sharepars[form.ParameterForCreation.Name] = new SharedParameters.Definition(form.ParameterForCreation.Name, form.ParameterForCreation.ParameterType, cSet, form.ParameterForCreation.ParameterGroup, true, !form.ParameterForCreation.Instance);

								SharedParameters.CreateSharedParametersNew(DocumentHolder.CurrentProjectDocument, sharedParametersFileName, groupName, sharepars, false, createSepFile, createFileNotRel, true, false);

								// The storage type is worked out from all elements in
								// BidDataHolder after creation and stored on the parameter object
								// used by the refresh below.
								form.ParameterForCreation.StorageType = ParameterInfo.GetStorageType(BidDataHolder.AllElements, form.ParameterForCreation);
								// CreatedParameters and ExistingParameters are read from
								// SharedParameters after the creation call; when both are blank
								// the transaction is not committed and the grid is not refreshed.
								var createdParameters = SharedParameters.CreatedParameters;
								var existingParameters = SharedParameters.ExistingParameters;

								if (!string.IsNullOrWhiteSpace(createdParameters) || !string.IsNullOrWhiteSpace(existingParameters))
								{
									var message = string.Empty;

									// An empty list is shown as " - " followed by a line break, so
									// both sections of the message appear.
									if (string.IsNullOrEmpty(existingParameters))
									{
										existingParameters = existingParameters + " - " + "\n";
									}

									message += String.Format(Localization.GetString("messageSharedParametersExist"), existingParameters);
									message += "\n";

									if (string.IsNullOrEmpty(createdParameters))
									{
										createdParameters = createdParameters + " - " + "\n";
									}

									message += String.Format(Localization.GetString("messageSharedParametersCreatedNew"),
										createdParameters);

									if (!string.IsNullOrEmpty(message))
									{
										MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK,
											MessageBoxIcon.Information);
									}

									EndTransaction();

									// The refresh covers all elements in BidDataHolder, not just
									// the selection, limited to the new parameter's name.
									var isNew = AddToSelectedAndAllParametersIfNotExist(form.ParameterForCreation);
									RefreshDataLIGHT(BidDataHolder.AllElementsAsElements, new List<string> { form.ParameterForCreation.Name }, isNew);
								}
							}
						}
					}
					catch
					{
					}
					finally
					{
						EndTransaction(true);
					}
				}
			}

			ExecuteUpdater = true;
		}
	}
}
