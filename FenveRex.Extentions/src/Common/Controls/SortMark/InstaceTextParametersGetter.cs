/*
 * Lets a user pick a parameter name from those found on the elements of one or more Revit
 * categories, or create a new shared parameter and return its name. The picker methods follow one
 * path: a GetAllVisible… method scans each element's parameter set into a name-keyed dictionary,
 * PrepareDataTable turns it into a sorted table with an extra "create new" row, and FormShowData
 * shows it modally. Choosing an existing row returns its name, while the "create new" row opens
 * FormGetValueComboBox for a name and group, then CreateNewSharedParamter writes and binds the
 * definition. Cancel, a blank name and any swallowed exception all end as an empty string, so
 * callers must treat "" as "nothing chosen".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;

using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Controls.SortMark
{
    /// <summary>
    /// Stateless helper; every member is static and the only shared state is the file-name field
    /// below, which the creation paths read.
    /// </summary>
    public class InstaceTextParametersGetter
    {
		/// <summary>
		/// Shared parameter file name used by CreateNewSharedParamter when the configuration does
		/// not ask for the application's current shared parameters file, or when that file name is
		/// blank.
		/// </summary>
		public static string tools4RevitSharedFile = "T4R_SharedParameters.txt";

        /// <summary>
        /// Picker limited to writable, visible Text instance parameters of one category. Returns
        /// the chosen or newly created name, or "" on cancel, blank input or error. formWidth and
        /// formHeight only take effect when above zero, and formCaption only when non-empty.
        /// </summary>
        public static string GetTextParameter(Document doc, Category category, string sharedParameterGroup = "SortMark", string formCaption = null, int formWidth = 0, int formHeight = 0)
		{
			sharedParameterGroup = ConfigAppDomain.GetComponentName();
			// Elements sharing a type, assembly, group and parameter count are scanned once, so
			// this stays cheap on categories with many instances.
			Dictionary<string, ParameterInfo> allParameters = InstaceTextParametersGetter.GetAllVisibleInstanceTextParameters(doc, category);
			// Passing true appends the localized "create new shared parameter" row, which the
			// selection loop below detects by its text.
			DataTable dataSource = InstaceTextParametersGetter.PrepareDataTable(allParameters, true);
			string str = Localization.GetString("SelectParameterForm");
			// The first column header shows the fixed type, e.g. the localized parameter-name
			// caption followed by " [Text] ".
			FormShowData formShowData = new FormShowData(dataSource.DefaultView, str, DataGridViewSelectionMode.FullRowSelect, new bool[] { true, false }, new int[] { 300 }, new string[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", ParameterType.Text.ToString(), "] "), Localization.GetString("globalCaptionParameter") }, (double)0);
			// Double-clicking a row closes the dialog with OK, so it behaves like pressing OK on
			// the current selection.
			formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(InstaceTextParametersGetter.FormShowData_CellDoubleClick);
			// With a single selected row, the loop below returns on its first row.
			formShowData.dataGrid.MultiSelect = false;
			// The message control is hidden here; GetParameter hides it through its MultiSelect
			// check instead.
			formShowData._msg.Visible = false;
			if (!string.IsNullOrEmpty(formCaption))
			{
				formShowData.Text = formCaption;
			}
			if (formWidth > 0)
			{
				formShowData.Width = formWidth;
			}
			if (formHeight > 0)
			{
				formShowData.Height = formHeight;
			}
			// Any result other than OK, including closing the window, means nothing was chosen.
			if (formShowData.ShowDialog() != DialogResult.OK)
			{
				return "";
			}
			DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
			// The loop exists only to reach the single selected row; if that row throws, the catch
			// moves on, the loop ends and "" is returned.
			foreach (DataGridViewRow current in selectedRows)
			{
				try
				{
					// The column name must match the one created in PrepareDataTable, or every
					// lookup throws and the method returns "".
					string value = current.Cells["Parameter Name"].Value.ToString();
					// Any name other than the localized "create new" caption is returned as is; a
					// real parameter carrying that exact caption as its name could not be picked.
					if (value != Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
					{
						return value;
					}
					// The group list comes from GetArchitecturalParametersGroup, so only those
					// four groups can be chosen for a new parameter.
					DataTable parameterGroupNames = InstaceTextParametersGetter.GetParameterGroupNames(InstaceTextParametersGetter.GetArchitecturalParametersGroup());
					FormGetValueComboBox formGetValueComboBox = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string))
					{
						comboBoxValues = {
											 DataSource = parameterGroupNames.DefaultView
										 }
					};
					// Sorting the view after binding reorders the combo box items by label, not by
					// enum value.
					parameterGroupNames.DefaultView.Sort = "groupName";
					formGetValueComboBox.comboBoxValues.DisplayMember = "groupName";
					formGetValueComboBox.comboBoxValues.ValueMember = "group";
					// Preselects one fixed group, which is also in the list from
					// GetArchitecturalParametersGroup, so the cast at creation gets a valid group
					// even if the user changes nothing.
					formGetValueComboBox.comboBoxValues.SelectedValue = (BuiltInParameterGroup)(-5000100);
					formGetValueComboBox.Width = 250;
					formGetValueComboBox.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
					// Extra guard on the dialog itself; the empty check below still catches a
					// blank result.
					formGetValueComboBox.ForceTextNotNull = true;
					if (formGetValueComboBox.ShowDialog() != DialogResult.OK)
					{
						return "";
					}
					string returnValue = formGetValueComboBox.ReturnValue;
					if (string.IsNullOrEmpty(returnValue))
					{
						return "";
					}
					// The selected value is the "group" column, typed BuiltInParameterGroup in
					// GetParameterGroupNames, so the cast is valid. If creation throws, the catch
					// swallows it and the method returns "" instead of the new name.
					InstaceTextParametersGetter.CreateNewSharedParamter(doc, returnValue, (BuiltInParameterGroup)formGetValueComboBox.comboBoxValues.SelectedValue, sharedParameterGroup, ParameterType.Text, category);
					return returnValue;
				}
				catch
				{
				}
			}
			// Reached when no row was selected or the selected row's handling threw.
			return "";
		}


		/// <summary>
		/// Same flow as GetTextParameter, but lists writable visible instance parameters of any
		/// type, and the caption and type in the header come from the arguments. A blank
		/// sharedParameterGroup falls back to the component name from ConfigAppDomain.
		/// </summary>
		public static string GetAllVisibleNotReadOnlyParameters(Document doc, Category category, string sharedParameterGroup = "", ParameterType parameterType = ParameterType.Text, string caption = "")
		{
			if (string.IsNullOrWhiteSpace(sharedParameterGroup))
			{
				sharedParameterGroup = ConfigAppDomain.GetComponentName();
			}
			// This overload has no type filter and no duplicate-element skipping, so every element
			// of the category is scanned.
			Dictionary<string, ParameterInfo> allParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(doc, category);
			DataTable dataSource = InstaceTextParametersGetter.PrepareDataTable(allParameters, true);
			string str = string.Empty;
			if (string.IsNullOrWhiteSpace(caption))
			{
				str = Localization.GetString("SelectParameterForm");
			}
			else
			{
				str = caption;
			}
			// The header shows the requested type, e.g. "... [Integer]", although the list itself
			// is not filtered by it.
			FormShowData formShowData = new FormShowData(dataSource.DefaultView, str, DataGridViewSelectionMode.FullRowSelect, new bool[] { true, false }, new int[] { 300 }, new string[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", parameterType, "]"), Localization.GetString("globalCaptionParameter") }, (double)0);
			formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(InstaceTextParametersGetter.FormShowData_CellDoubleClick);
			formShowData.dataGrid.MultiSelect = false;
			// Unlike the other pickers, no size, TopMost or message handling is applied before
			// showing.
			if (formShowData.ShowDialog() != DialogResult.OK)
			{
				return "";
			}
			DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
			foreach (DataGridViewRow current in selectedRows)
			{
				try
				{
					string value = current.Cells["Parameter Name"].Value.ToString();
					if (value != Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
					{
						return value;
					}
					DataTable parameterGroupNames = InstaceTextParametersGetter.GetParameterGroupNames(InstaceTextParametersGetter.GetArchitecturalParametersGroup());
					FormGetValueComboBox formGetValueComboBox = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string))
					{
						comboBoxValues = {
											 DataSource = parameterGroupNames.DefaultView
										 }
					};
					parameterGroupNames.DefaultView.Sort = "groupName";
					formGetValueComboBox.comboBoxValues.DisplayMember = "groupName";
					formGetValueComboBox.comboBoxValues.ValueMember = "group";
					formGetValueComboBox.comboBoxValues.SelectedValue = (BuiltInParameterGroup)(-5000100);
					formGetValueComboBox.Width = 250;
					formGetValueComboBox.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
					// No ForceTextNotNull here, so a blank entry can come back and is turned into
					// "" just below.
					if (formGetValueComboBox.ShowDialog() != DialogResult.OK)
					{
						return "";
					}
					string returnValue = formGetValueComboBox.ReturnValue;
					if (string.IsNullOrEmpty(returnValue))
					{
						return "";
					}
                    // The requested parameterType is passed here, so a new parameter is
                    // created with the type the caller asked for.
                    InstaceTextParametersGetter.CreateNewSharedParamter(doc, returnValue, (BuiltInParameterGroup)formGetValueComboBox.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, category);
					return returnValue;
				}
				catch
				{
				}
			}
			return "";
		}

        /// <summary>
        /// Shows the picker through GetParameter, then scans the category again with the same type
        /// filter and search flag to turn the chosen name into a ParameterInfo. Returns null on
        /// cancel, and also when the name is not among the rescanned parameters.
        /// </summary>
        public static ParameterInfo GetParameterInfo(Document doc, Category category, string sharedParameterGroup = "", ParameterType parameterType = ParameterType.Text, string caption = "", int formWidth = 0, int formHeight = 0, bool topMost = false, bool includeSearchForShared = false)
        {
            ParameterInfo parameterInfo = null;
            // The dialog may create a shared parameter, so the scan runs after it rather than
            // reusing the list shown to the user.
            string parameter = InstaceTextParametersGetter.GetParameter(doc, category, sharedParameterGroup, parameterType, caption, formWidth, formHeight, topMost, includeSearchForShared);
            if (!string.IsNullOrWhiteSpace(parameter))
            {
                Dictionary<string, ParameterInfo> allVisibleInstanceParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(doc, category, parameterType, false, false, includeSearchForShared);
                // A missing key returns null instead of throwing.
                if (allVisibleInstanceParameters.ContainsKey(parameter))
                {
                    parameterInfo = allVisibleInstanceParameters[parameter];
                }
            }
            return parameterInfo;
        }

        /// <summary>
        /// The most configurable picker: it filters by parameterType, can add shared parameter file
        /// entries when includeSearchForShared is set, and lets the caller set the size and
        /// TopMost. A blank sharedParameterGroup falls back to the component name.
        /// </summary>
        public static string GetParameter(Document doc, Category category, string sharedParameterGroup = "", ParameterType parameterType = ParameterType.Text, string caption = "", int formWidth = 0, int formHeight = 0, bool topMost = false, bool includeSearchForShared = false)
		{
			if (string.IsNullOrWhiteSpace(sharedParameterGroup))
			{
				sharedParameterGroup = ConfigAppDomain.GetComponentName();
			}
            // Both trailing flags are false: all sources are listed, built-in parameters included.
            Dictionary<string, ParameterInfo> allVisibleInstanceParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(doc, category, parameterType, false, false, includeSearchForShared);
            
            DataTable dataSource = InstaceTextParametersGetter.PrepareDataTable(allVisibleInstanceParameters, true);
			string str;
			if (string.IsNullOrWhiteSpace(caption))
			{
				str = Localization.GetString("SelectParameterForm");
			}
			else
			{
				str = caption;
			}
			FormShowData formShowData = new FormShowData(dataSource.DefaultView, str, DataGridViewSelectionMode.FullRowSelect, new bool[] { true, false }, new int[] { 300 }, new string[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", parameterType, "]"), Localization.GetString("globalCaptionParameter") }, (double)0);
			formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(InstaceTextParametersGetter.FormShowData_CellDoubleClick);
			formShowData.dataGrid.MultiSelect = false;
			// Sizes apply only when positive, so 0 keeps the form's own size.
			if (formWidth > 0)
			{
				formShowData.Width = formWidth;
			}
			if (formHeight > 0)
			{
				formShowData.Height = formHeight;
			}
			// MultiSelect was set to false just above, so this always hides the message control.
			if (!formShowData.dataGrid.MultiSelect)
			{
				formShowData._msg.Visible = false;
			}
			// TopMost is only ever switched on here, never off.
			if (topMost)
			{
				formShowData.TopMost = true;
			}
			if (formShowData.ShowDialog() != DialogResult.OK)
			{
				return "";
			}
			DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
			foreach (DataGridViewRow current in selectedRows)
			{
				try
				{
					string value = current.Cells["Parameter Name"].Value.ToString();
					if (value != Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
					{
						return value;
					}
					DataTable parameterGroupNames = InstaceTextParametersGetter.GetParameterGroupNames(InstaceTextParametersGetter.GetArchitecturalParametersGroup());
					FormGetValueComboBox formGetValueComboBox = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string))
					{
						comboBoxValues = {
											 DataSource = parameterGroupNames.DefaultView
										 }
					};
					parameterGroupNames.DefaultView.Sort = "groupName";
					formGetValueComboBox.comboBoxValues.DisplayMember = "groupName";
					formGetValueComboBox.comboBoxValues.ValueMember = "group";
					formGetValueComboBox.comboBoxValues.SelectedValue = (BuiltInParameterGroup)(-5000100);
					formGetValueComboBox.Width = 250;
					formGetValueComboBox.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
					formGetValueComboBox.ForceTextNotNull = true;
					if (formGetValueComboBox.ShowDialog() != DialogResult.OK)
					{
						return "";
					}
					string returnValue = formGetValueComboBox.ReturnValue;
					if (string.IsNullOrEmpty(returnValue))
					{
						return "";
					}
					// As in GetAllVisibleNotReadOnlyParameters, the requested parameterType is
					// passed on, so the new parameter matches the listed type.
					InstaceTextParametersGetter.CreateNewSharedParamter(doc, returnValue, (BuiltInParameterGroup)formGetValueComboBox.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, category);
					return returnValue;
				}
				catch
				{
				}
			}
			return "";
		}

        /// <summary>
        /// Multi-category version of GetParameter. It lists writable visible parameters from every
        /// category in the list and binds a new shared parameter to the categories in that list
        /// that allow bound parameters.
        /// </summary>
        public static string GetParameter(Document doc, List<Category> categorys, string sharedParameterGroup = "", ParameterType parameterType = ParameterType.Text, string caption = "", int formWidth = 0, int formHeight = 0)
        {
            if (string.IsNullOrWhiteSpace(sharedParameterGroup))
            {
                sharedParameterGroup = ConfigAppDomain.GetComponentName();
            }
            // Parameters are merged across categories by name, so a name found in several
            // categories appears once, with the first one found kept.
            Dictionary<string, ParameterInfo> allParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(doc, categorys);
            DataTable dataSource = InstaceTextParametersGetter.PrepareDataTable(allParameters, true);
            string str;
            if (string.IsNullOrWhiteSpace(caption))
            {
                str = Localization.GetString("SelectParameterForm");
            }
            else
            {
                str = caption;
            }
            // As in GetAllVisibleNotReadOnlyParameters, the type in the header is not used to
            // filter the rows.
            FormShowData formShowData = new FormShowData(dataSource.DefaultView, str, DataGridViewSelectionMode.FullRowSelect, new bool[] { true, false }, new int[] { 300 }, new string[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", parameterType, "]"), Localization.GetString("globalCaptionParameter") }, (double)0);
            formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(InstaceTextParametersGetter.FormShowData_CellDoubleClick);
            formShowData.dataGrid.MultiSelect = false;
            if (formWidth > 0)
            {
                formShowData.Width = formWidth;
            }
            if (formHeight > 0)
            {
                formShowData.Height = formHeight;
            }
            if (!formShowData.dataGrid.MultiSelect)
            {
                formShowData._msg.Visible = false;
            }
            if (formShowData.ShowDialog() != DialogResult.OK)
            {
                return "";
            }
            DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
            foreach (DataGridViewRow current in selectedRows)
            {
                try
                {
                    string value = current.Cells["Parameter Name"].Value.ToString();
                    if (value != Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                    {
                        return value;
                    }
                    DataTable parameterGroupNames = InstaceTextParametersGetter.GetParameterGroupNames(InstaceTextParametersGetter.GetArchitecturalParametersGroup());
                    FormGetValueComboBox formGetValueComboBox = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string))
                    {
                        comboBoxValues = {
											 DataSource = parameterGroupNames.DefaultView
										 }
                    };
                    parameterGroupNames.DefaultView.Sort = "groupName";
                    formGetValueComboBox.comboBoxValues.DisplayMember = "groupName";
                    formGetValueComboBox.comboBoxValues.ValueMember = "group";
                    formGetValueComboBox.comboBoxValues.SelectedValue = (BuiltInParameterGroup)(-5000100);
                    formGetValueComboBox.Width = 250;
                    formGetValueComboBox.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
                    formGetValueComboBox.ForceTextNotNull = true;
                    if (formGetValueComboBox.ShowDialog() != DialogResult.OK)
                    {
                        return "";
                    }
                    string returnValue = formGetValueComboBox.ReturnValue;
                    if (string.IsNullOrEmpty(returnValue))
                    {
                        return "";
                    }
                    // Resolves to the List<Category> overload of CreateNewSharedParamter, which
                    // drops categories that are null or cannot take bound parameters.
                    InstaceTextParametersGetter.CreateNewSharedParamter(doc, returnValue, (BuiltInParameterGroup)formGetValueComboBox.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, categorys);
                    return returnValue;
                }
                catch
                {
                }
            }
            return "";
        }

        /// <summary>
        /// Picker restricted to shared parameters of the requested type: the scan below is always
        /// called with onlyShared set to true.
        /// </summary>
        public static string GetParameterOnlyShared(Document doc, Category category, string sharedParameterGroup = "", ParameterType parameterType = ParameterType.Text, string caption = "", bool onlyShared = false)
        {
            if (string.IsNullOrWhiteSpace(sharedParameterGroup))
            {
                sharedParameterGroup = ConfigAppDomain.GetComponentName();
            }
            // The onlyShared argument is true here, so non-shared parameters never reach the list.
            Dictionary<string, ParameterInfo> allParameters = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(doc, category, parameterType, true);
            DataTable dataSource = InstaceTextParametersGetter.PrepareDataTable(allParameters, true);
            string str;
            if (string.IsNullOrWhiteSpace(caption))
            {
                str = Localization.GetString("SelectParameterForm");
            }
            else
            {
                str = caption;
            }
            FormShowData formShowData = new FormShowData(dataSource.DefaultView, str, DataGridViewSelectionMode.FullRowSelect, new bool[] { true, false }, new int[] { 300 }, new string[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", parameterType, "]"), Localization.GetString("globalCaptionParameter") }, (double)0);
            formShowData.ShowDataCellDoubleClick += new DataGridViewCellEventHandler(InstaceTextParametersGetter.FormShowData_CellDoubleClick);
            formShowData.dataGrid.MultiSelect = false;
            if (formShowData.ShowDialog() != DialogResult.OK)
            {
                return "";
            }
            DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
            foreach (DataGridViewRow current in selectedRows)
            {
                try
                {
                    string value = current.Cells["Parameter Name"].Value.ToString();
                    if (value != Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                    {
                        return value;
                    }
                    DataTable parameterGroupNames = InstaceTextParametersGetter.GetParameterGroupNames(InstaceTextParametersGetter.GetArchitecturalParametersGroup());
                    FormGetValueComboBox formGetValueComboBox = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string))
                    {
                        comboBoxValues = {
											 DataSource = parameterGroupNames.DefaultView
										 }
                    };
                    parameterGroupNames.DefaultView.Sort = "groupName";
                    formGetValueComboBox.comboBoxValues.DisplayMember = "groupName";
                    formGetValueComboBox.comboBoxValues.ValueMember = "group";
                    formGetValueComboBox.comboBoxValues.SelectedValue = (BuiltInParameterGroup)(-5000100);
                    formGetValueComboBox.Width = 250;
                    formGetValueComboBox.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
                    if (formGetValueComboBox.ShowDialog() != DialogResult.OK)
                    {
                        return "";
                    }
                    string returnValue = formGetValueComboBox.ReturnValue;
                    if (string.IsNullOrEmpty(returnValue))
                    {
                        return "";
                    }
                    InstaceTextParametersGetter.CreateNewSharedParamter(doc, returnValue, (BuiltInParameterGroup)formGetValueComboBox.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, category);
                    return returnValue;
                }
                catch
                {
                }
            }
            return "";
        }

        /// <summary>
        /// Shared double-click handler for every picker. Setting DialogResult before Close makes
        /// ShowDialog in the caller return OK. The sender is cast with as, so it is meant to be
        /// attached to a DataGridView event.
        /// </summary>
        public static void FormShowData_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			DataGridView dataGridView = sender as DataGridView;
			dataGridView.FindForm().DialogResult = DialogResult.OK;
			dataGridView.FindForm().Close();
		}

        /// <summary>
        /// Creates a shared parameter definition with one name and binds it through
        /// SharedParameters.CreateSharedParametersNew. A null defaultCategory binds it to every
        /// built-in category that allows bound parameters; otherwise it binds only that category,
        /// without checking AllowsBoundParameters.
        /// </summary>
        private static void CreateNewSharedParamter(Document doc, string parameterName, BuiltInParameterGroup parameterGroup, string sharedParameterGroup = "SortMark", ParameterType parameterType = ParameterType.Text, Category defaultCategory = null)
		{
            Categories categories = doc.Settings.Categories;
            CategorySet categorySet = new CategorySet();
			if (defaultCategory == null)
			{
                // Walks every BuiltInCategory enum value; values the document's Categories cannot
                // resolve throw and are skipped by the catch.
                foreach (object o in Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInCategory)))
                {
                    try
                    {
                        BuiltInCategory builtInCategory = (BuiltInCategory)o;
                        Category category = categories[builtInCategory];
                        // Only categories that accept bound parameters are added, so the set
                        // passed on holds no category that would fail to bind.
                        if ((object)category != null && category.AllowsBoundParameters)
                        {
                            categorySet.Insert(category);
                        }
                    }
                    catch
                    {
                    }
                }
			}
			else
			{
				categorySet.Insert(defaultCategory);
			}
            // A dictionary with one entry, keyed by the new name, as CreateSharedParametersNew
            // expects.
            Dictionary<string, SharedParameters.Definition> definitions = new Dictionary<string, SharedParameters.Definition>();
			definitions[parameterName] = new SharedParameters.Definition(parameterName, parameterType, categorySet, parameterGroup, true, false);
			// File choice: flag off or unreadable means the fixed file; flag on but the
			// application has no shared parameters file set also means the fixed file; otherwise
			// the current file, with a different pattern of boolean options.
			if (!InstaceTextParametersGetter.IfToUseCurrentSharedFile())
			{
				SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, definitions, false, true, false, false, false, false);
				return;
			}
			string sharedParametersFilename = doc.Application.SharedParametersFilename;
			if (string.IsNullOrWhiteSpace(sharedParametersFilename))
			{
                SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, definitions, false, true, false, false, false, false);
				return;
			}
            SharedParameters.CreateSharedParametersNew(doc, sharedParametersFilename, sharedParameterGroup, definitions, false, false, true, false, false, false);
		}

        /// <summary>
        /// Reads the "FenveRex.Extentions.UseCurrentSharedFile" setting with "false" as default.
        /// bool.Parse accepts "true" or "false" in any case; any other text, e.g. "yes", throws and
        /// gives false.
        /// </summary>
        private static bool IfToUseCurrentSharedFile()
        {
            bool useCurrentSharedFile;
            try
            {
                useCurrentSharedFile = bool.Parse(ConfigAppDomain.GetValue("FenveRex.Extentions.UseCurrentSharedFile", "false"));
            }
            catch
            {
                return false;
            }
            return useCurrentSharedFile;
        }


        /// <summary>
        /// List overload of CreateNewSharedParamter. It differs only in filtering the given
        /// categories through the null and AllowsBoundParameters check; if none pass, the
        /// definition gets an empty category set.
        /// </summary>
        private static void CreateNewSharedParamter(Document doc, string parameterName, BuiltInParameterGroup parameterGroup, string sharedParameterGroup = "SortMark", ParameterType parameterType = ParameterType.Text, List<Category> defaultCategorys = null)
		{
			Categories categories = doc.Settings.Categories;
			CategorySet categorySet = new CategorySet();
			if (defaultCategorys == null)
			{
                foreach (object o in Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInCategory))) {
                    try {
                        BuiltInCategory builtInCategory = (BuiltInCategory)o;
                        Category category = categories[builtInCategory];
                        if ((object)category != null && category.AllowsBoundParameters) {
                            categorySet.Insert(category);
                        }
                    }
                    catch {
                    }
                }
			}
			else
			{
				// Categories that are null or cannot take bound parameters are dropped quietly.
				foreach (Category category2 in defaultCategorys)
				{
					if ((object)category2 != null && category2.AllowsBoundParameters)
					{
						categorySet.Insert(category2);
					}
				}
			}
			Dictionary<string, SharedParameters.Definition> definitions = new Dictionary<string, SharedParameters.Definition>();
			definitions[parameterName] = new SharedParameters.Definition(parameterName, parameterType, categorySet, parameterGroup, true, false);
			if (!InstaceTextParametersGetter.IfToUseCurrentSharedFile())
			{
				SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, definitions, false, true, false, false, false, false);
				return;
			}
			string sharedParametersFilename = doc.Application.SharedParametersFilename;
			if (string.IsNullOrWhiteSpace(sharedParametersFilename))
			{
                SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, definitions, false, true, false, false, false, false);
				return;
			}
            SharedParameters.CreateSharedParametersNew(doc, sharedParametersFilename, sharedParameterGroup, definitions, false, false, true, false, false, false);
		}

        /// <summary>
        /// Builds the picker's data source: one row per dictionary entry, holding the parameter's
        /// own Name, not the key. The "NewParameterName" column is left empty on every row.
        /// </summary>
        public static DataTable PrepareDataTable(Dictionary<string, ParameterInfo> allParameters, bool addCreateShared = true)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Parameter Name", typeof(string));
            dataTable.Columns.Add("NewParameterName", typeof(string));
            // The explicit enumerator and try/finally do what a foreach would do, including
            // disposal of the enumerator.
            Dictionary<string, ParameterInfo>.Enumerator enumerator = allParameters.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, ParameterInfo> current = enumerator.Current;
                    dataTable.Rows.Add(new object[] { current.Value.Name });
                }
            }
            finally
            {
                enumerator.Dispose();
            }
            // The localized "create new" row is what the selection loops compare against to start
            // the creation dialog.
            if (addCreateShared)
            {
                dataTable.Rows.Add(new object[] { Localization.GetString("globalCaptionCreateNewSharedParameterItem") });
            }
            // The sort is on the view, so the "create new" row is placed alphabetically among the
            // names, not pinned last. Callers bind DefaultView, so they see this order.
            dataTable.DefaultView.Sort = "Parameter Name";
            return dataTable;
        }

        /// <summary>
        /// Collects writable, visible Text instance parameters from the category's elements, keyed
        /// by definition name. Elements whose type, assembly, group and parameter count match an
        /// element already seen are skipped.
        /// </summary>
        private static Dictionary<string, ParameterInfo> GetAllVisibleInstanceTextParameters(Document doc, Category category)
		{
			Dictionary<string, ParameterInfo> stringAndParameters = new Dictionary<string, ParameterInfo>();
			List<Element> elementsOfCategory = CollectorUtils.GetElementsOfCategory(doc, category, null);
			HashSet<string> strings = new HashSet<string>();
			foreach (Element element in elementsOfCategory)
			{
				if ((object)element != null)
				{
					string str;
					try
					{
						ElementId typeId = element.GetTypeId();
						// Elements without a type fall back to their own id, so each of them gets
						// its own key.
						if (typeId == ElementId.InvalidElementId)
						{
							typeId = element.Id;
						}
						// Key example: type id 1234, no assembly (-1) and no group (-1) give
						// "1234-1-1"; with 57 parameters below it becomes "1234-1-157".
						str = string.Concat(new string[] { typeId.IntegerValue.ToString(), element.AssemblyInstanceId.IntegerValue.ToString(), GroupUtils.GetGroupID(element).IntegerValue.ToString() });
						try
						{
							// If the parameter count cannot be read, the key is kept without it.
							str = str + ParameterUtils.ParametersSet(element).Size.ToString();
						}
						catch
						{
						}
						// A matching key means an element with the same type, assembly, group and
						// count was already scanned, so it is skipped.
						if (strings.Contains(str))
						{
							continue;
						}
						strings.Add(str);
					}
					catch
					{
                    }
                    // If building the key threw, no skip happened and the element is still scanned
                    // here.
                    foreach (Parameter parameter in ParameterUtils.ParametersSet(element))
                    {
                        try
                        {
							// The first parameter found with a name wins; later ones with the same
							// name are ignored even if they would pass the filter.
							if (!stringAndParameters.ContainsKey(parameter.Definition.Name) && !parameter.IsReadOnly && parameter.Definition.ParameterType == ParameterType.Text)
							{
								// Internal and external definitions are kept only when visible;
								// any other definition kind is kept without a visibility check.
								if (parameter.Definition is InternalDefinition)
								{
									if (((InternalDefinition)(object)parameter.Definition).Visible)
									{
										stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
									}
								}
								else if (parameter.Definition is ExternalDefinition)
								{
									if (((ExternalDefinition)(object)parameter.Definition).Visible)
									{
										stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
									}
								}
								else
								{
									stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
								}
							}
							continue;
						}
						catch (Exception)
						{
							continue;
						}
					}
				}
			}
			return stringAndParameters;
		}

        /// <summary>
        /// Same visibility and writability filter as the Text version, but with any parameter type
        /// and no skipping of matching elements, so every element is scanned.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, Category category)
		{
			Dictionary<string, ParameterInfo> stringAndParameters = new Dictionary<string, ParameterInfo>();
			List<Element> elementsOfCategory = CollectorUtils.GetElementsOfCategory(doc, category, null);
			foreach (Element element in elementsOfCategory)
			{
				if ((object)element != null)
				{
                    foreach (Parameter parameter in ParameterUtils.ParametersSet(element))
					{
						try
						{
							if (!stringAndParameters.ContainsKey(parameter.Definition.Name) && !parameter.IsReadOnly)
							{
								if (parameter.Definition is InternalDefinition)
								{
									if (((InternalDefinition)(object)parameter.Definition).Visible)
									{
										stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
									}
								}
								else if (parameter.Definition is ExternalDefinition)
								{
									if (((ExternalDefinition)(object)parameter.Definition).Visible)
									{
										stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
									}
								}
								else
								{
									stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
								}
							}
							continue;
						}
						catch (Exception)
						{
							continue;
						}
					}
				}
			}
			return stringAndParameters;
		}

        /// <summary>
        /// Typed scan used by the pickers. onlyShared keeps shared parameters only; notEnumerated
        /// drops parameters with negative ids, which Revit uses for built-in parameters;
        /// includeSharedParametersSearch also adds entries from GetSharedParametersAsParameterInfo
        /// for this category.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, Category category, ParameterType parameterType, bool onlyShared = false, bool notEnumerated = false, bool includeSharedParametersSearch = false)
        {
            Dictionary<string, ParameterInfo> stringAndParameters = new Dictionary<string, ParameterInfo>();
            List<Element> elementsOfCategory = CollectorUtils.GetElementsOfCategory(doc, category, null);
            // A null or empty element list skips the scan, but the shared parameter search below
            // still runs.
            if (elementsOfCategory != null && elementsOfCategory.Count > 0)
            {
                HashSet<string> strings = new HashSet<string>();
                foreach (Element element in elementsOfCategory)
                {
                    if ((object)element != null)
                    {
                        // The key uses the element's own id, along with its assembly id, group id
                        // and parameter count.
                        string str = element.Id.IntegerValue.ToString() + element.AssemblyInstanceId.IntegerValue.ToString() + GroupUtils.GetGroupID(element).IntegerValue.ToString();
                        try
                        {
                            str = str + ParameterUtils.ParametersSet(element).Size.ToString();
                        }
                        catch { }
                        if (!strings.Contains(str))
                        {
                            strings.Add(str);
                            foreach (Autodesk.Revit.DB.Parameter parameter in ParameterUtils.ParametersSet(element))
                            {
                                try
                                {
                                    // Built-in parameters have negative ids, so this keeps only
                                    // project and shared parameters when notEnumerated is set.
                                    if (notEnumerated && parameter.Id.IntegerValue < 0)
                                    {
                                        continue;
                                    }
                                    // Type must equal parameterType exactly, so a Text request
                                    // lists only Text parameters.
                                    if (!stringAndParameters.ContainsKey(parameter.Definition.Name) && !parameter.IsReadOnly && parameter.Definition.ParameterType == parameterType && !parameter.IsReadOnly)
                                    {
                                        
                                        if (parameter.Definition is InternalDefinition)
                                        {
                                            if (((InternalDefinition)(object)parameter.Definition).Visible)
                                            {
                                                if (!onlyShared)
                                                {
                                                    stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
                                                }
                                                else if (parameter.IsShared)
                                                {
                                                    stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
                                                }
                                            }                                            
                                        }
                                        else if (parameter.Definition is ExternalDefinition)
                                        {
                                            if (((ExternalDefinition)(object)parameter.Definition).Visible)
                                            {
                                                if (!onlyShared)
                                                {
                                                    stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
                                                }
                                                else if (parameter.IsShared)
                                                {
                                                    stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
                                                }
                                            }                                           
                                        }
                                        else if (!onlyShared)
                                        {
                                            stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
                                        }
                                        else if (parameter.IsShared)
                                        {
                                            stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }                
            }
            // Names already found on elements take precedence; shared parameter file entries only
            // fill in names not yet present.
            if (includeSharedParametersSearch)
            {
                try
                {
                    // category.Id is read here, so a null category throws and the catch leaves the
                    // element results unchanged.
                    List<ParameterInfo> paramsInfo = ParameterInfo.GetSharedParametersAsParameterInfo(doc, category.Id.IntegerValue, parameterType, true);
                    if (paramsInfo != null)
                    {
                        foreach (ParameterInfo item in paramsInfo)
                        {
                            if (item != null && (!stringAndParameters.ContainsKey(item.Name)))
                            {
                                stringAndParameters.Add(item.Name, item);
                            }
                        }
                    }
                }catch { }
               
            }
			return stringAndParameters;
		}

		/// <summary>
		/// Multi-category scan: elements of all categories are gathered into one list before any
		/// parameter is read, so for a repeated name the earliest category in the list wins. No
		/// type filter and no skipping of matching elements.
		/// </summary>
		public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, List<Category> categorys, bool onlyShared = false, bool notEnumerated = false)
		{
			Dictionary<string, ParameterInfo> stringAndParameters = new Dictionary<string, ParameterInfo>();
			List<Element> elements = new List<Element>();
			foreach (Category category in categorys)
			{
				// Gathers elements from all categories first, so one element list is scanned after
				// the loop.
				elements.AddRange(CollectorUtils.GetElementsOfCategory(doc, category, null));
			}
			foreach (Element element in elements)
			{
				if ((object)element != null)
				{
					foreach (Parameter parameter in ParameterUtils.ParametersSet(element))
					{
						try
						{
							if (notEnumerated && parameter.Id.IntegerValue < 0)
							{
								continue;
							}
							if (!stringAndParameters.ContainsKey(parameter.Definition.Name) && !parameter.IsReadOnly)
							{
								if (parameter.Definition is InternalDefinition)
								{
									if (((InternalDefinition)(object)parameter.Definition).Visible)
									{
										if (!onlyShared)
										{
											stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
										}
										else if (parameter.IsShared)
										{
											stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
										}
									}                                    
								}
								else if (parameter.Definition is ExternalDefinition)
								{
									if (((ExternalDefinition)(object)parameter.Definition).Visible)
									{
										if (!onlyShared)
										{
											stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
										}
										else if (parameter.IsShared)
										{
											stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
										}
									}                                   
								}
								else if (!onlyShared)
								{
									stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
								}
								else if (parameter.IsShared)
								{
									stringAndParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
								}
							}
							continue;
						}
						catch (Exception)
						{
							continue;
						}
					}
				}
			}
			return stringAndParameters;
		}

        /// <summary>
        /// Collects visible parameters whose storage fits storageType, as name and raw Parameter
        /// pairs, for value calculations. Double and Integer storage are treated as matching each
        /// other; other types must match exactly. Read-only parameters are included.
        /// </summary>
        public static List<KeyValuePair<string, object>> GetAllVisibleInstanceParametersCalculateValue(Document doc, Category category, StorageType storageType, bool includeSearchForTypeParameters = false)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            List<Element> ls = CollectorUtils.GetElementsOfCategory(doc, category, null);
            foreach (Element el in ls)
            {
                if (el != null)
                {
                    foreach (Parameter parameter in ParameterUtils.ParametersSet(el))
                    {
                        try
                        {
                            if (!dictionary.ContainsKey(parameter.Definition.Name))
                            {
                                // Example: storageType Double accepts Double and Integer
                                // parameters, Integer accepts Integer and Double, and String
                                // accepts only String.
                                if (parameter.StorageType == storageType || (storageType == StorageType.Double && parameter.StorageType == StorageType.Integer) || storageType == StorageType.Integer && parameter.StorageType == StorageType.Double)
                                {
                                    if (parameter.Definition is InternalDefinition)
                                    {
                                        if (((InternalDefinition)(object)parameter.Definition).Visible)
                                        {
                                            dictionary.Add(parameter.Definition.Name, parameter);
                                        }
                                    }
                                    else if (parameter.Definition is ExternalDefinition)
                                    {
                                        if (((ExternalDefinition)(object)parameter.Definition).Visible)
                                        {
                                            dictionary.Add(parameter.Definition.Name, parameter);
                                        }
                                    }
                                    else
                                    {
                                        dictionary.Add(parameter.Definition.Name, parameter);
                                    }
                                }
                            }
                            continue;
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }

                    // Type parameters are read after each element's own parameters, so a name
                    // already taken by an instance parameter is not replaced by a type parameter
                    // of the same name.
                    if (includeSearchForTypeParameters)
                    {
                        try
                        {
                            // Failure to resolve the type element, or to read its parameters, is
                            // swallowed by the outer catch and only skips the type search for this
                            // element.
                            Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(el, null);
                            if (typeElement != null && ParameterUtils.ParametersSet(typeElement).Size > 0)
                            {
                                foreach (Parameter parameter in ParameterUtils.ParametersSet(typeElement))
                                {
                                    try
                                    {
                                        if (!dictionary.ContainsKey(parameter.Definition.Name))
                                        {
                                            if (parameter.StorageType == storageType || (storageType == StorageType.Double && parameter.StorageType == StorageType.Integer) || storageType == StorageType.Integer && parameter.StorageType == StorageType.Double)
                                            {
                                                if (parameter.Definition is InternalDefinition)
                                                {
                                                    if (((InternalDefinition)(object)parameter.Definition).Visible)
                                                    {
                                                        dictionary.Add(parameter.Definition.Name, parameter);
                                                    }
                                                }
                                                else if (parameter.Definition is ExternalDefinition)
                                                {
                                                    if (((ExternalDefinition)(object)parameter.Definition).Visible)
                                                    {
                                                        dictionary.Add(parameter.Definition.Name, parameter);
                                                    }
                                                }
                                                else
                                                {
                                                    dictionary.Add(parameter.Definition.Name, parameter);
                                                }
                                            }
                                        }
                                        continue;
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }catch { }
                    }
                }
            }
            // The dictionary is turned into a list of pairs;
            // ConvertToSimpleDictionaryOfParameterInfo turns such a list back into ParameterInfo
            // entries.
            return dictionary.ToList();
        }

        /// <summary>
        /// ParameterInfo version of the value-calculation scan, with the same storage matching.
        /// Instance parameters are built with true and type parameters with false as the second
        /// ParameterInfo argument, so the two sources stay distinguishable.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleParametersInfoForCalculateValue(Document doc, Category category, StorageType storageType, bool includeSearchForTypeParameters = false)
        {
            Dictionary<string, ParameterInfo> dictionary = new Dictionary<string, ParameterInfo>();
            List<Element> ls = CollectorUtils.GetElementsOfCategory(doc, category, null);
            foreach (Element el in ls)
            {
                if (el != null)
                {
                    foreach (Parameter parameter in ParameterUtils.ParametersSet(el))
                    {
                        try
						{
							// Instance parameters with an Invalid ParameterType are dropped; the
							// type-parameter pass below has no such check.
							if (parameter.Definition.ParameterType == ParameterType.Invalid)
							{
								continue;
							}
							if (!dictionary.ContainsKey(parameter.Definition.Name))
							{
								if (parameter.StorageType == storageType || (storageType == StorageType.Double && parameter.StorageType == StorageType.Integer) || storageType == StorageType.Integer && parameter.StorageType == StorageType.Double)
								{
									if (parameter.Definition is InternalDefinition)
									{
										if (((InternalDefinition)(object)parameter.Definition).Visible)
										{
											dictionary.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
										}
									}
									else if (parameter.Definition is ExternalDefinition)
									{
										if (((ExternalDefinition)(object)parameter.Definition).Visible)
										{
											dictionary.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
										}
									}
									else
									{
										dictionary.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
									}
								}
							}
							continue;
						}
						catch (Exception)
						{
							continue;
						}
					}
                    if (includeSearchForTypeParameters)
                    {
                        try
                        {
                            Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(el, null);
                            if (typeElement != null && ParameterUtils.ParametersSet(typeElement).Size > 0)
                            {
                                foreach (Parameter parameter in ParameterUtils.ParametersSet(typeElement))
                                {
                                    try
                                    {
                                        if (!dictionary.ContainsKey(parameter.Definition.Name))
                                        {
                                            if (parameter.StorageType == storageType || (storageType == StorageType.Double && parameter.StorageType == StorageType.Integer) || storageType == StorageType.Integer && parameter.StorageType == StorageType.Double)
                                            {
                                                if (parameter.Definition is InternalDefinition)
                                                {
                                                    if (((InternalDefinition)(object)parameter.Definition).Visible)
                                                    {
                                                        // The false argument marks entries that come from
                                                        // the type element instead of the instance.
                                                        dictionary.Add(parameter.Definition.Name, new ParameterInfo(parameter, false));
                                                    }
                                                }
                                                else if (parameter.Definition is ExternalDefinition)
                                                {
                                                    if (((ExternalDefinition)(object)parameter.Definition).Visible)
                                                    {
                                                        dictionary.Add(parameter.Definition.Name, new ParameterInfo(parameter, false));
                                                    }
                                                }
                                                else
                                                {
                                                    dictionary.Add(parameter.Definition.Name, new ParameterInfo(parameter, false));
                                                }
                                            }
                                        }
                                        continue;
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Builds the combo box source for the creation dialog: "groupName" holds Revit's display
        /// label for each group and "group" holds the enum value, which callers cast back after
        /// selection. Row order follows the input list; callers sort the view.
        /// </summary>
        public static DataTable GetParameterGroupNames(List<BuiltInParameterGroup> parameterGroups)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("groupName", typeof(string));
            dataTable.Columns.Add("group", typeof(Autodesk.Revit.DB.BuiltInParameterGroup));
            foreach (Autodesk.Revit.DB.BuiltInParameterGroup parameterGroup in parameterGroups)
            {
                dataTable.Rows.Add(new object[] { LabelUtils.GetLabelFor(parameterGroup), parameterGroup });
            }
            return dataTable;
        }

        /// <summary>
        /// Fixed list of four groups offered when creating a shared parameter. It includes the
        /// value preselected in the creation dialogs, so that preselection always matches a row.
        /// </summary>
        public static List<Autodesk.Revit.DB.BuiltInParameterGroup> GetArchitecturalParametersGroup()
        {
            return new List<Autodesk.Revit.DB.BuiltInParameterGroup>()
            {
                (Autodesk.Revit.DB.BuiltInParameterGroup)(-5000175),
                (Autodesk.Revit.DB.BuiltInParameterGroup)(-5000173),
                (Autodesk.Revit.DB.BuiltInParameterGroup)(-5000100),
                (Autodesk.Revit.DB.BuiltInParameterGroup)(-1)
            };
        }
        /// <summary>
        /// Returns ParameterInfo entries for the visible parameters of the given element that
        /// belong to parameterGroup. Unlike the other scans, definitions that are neither internal
        /// nor external are skipped, and read-only parameters are kept.
        /// </summary>
        public static List<ParameterInfo> GetAllTypeParameters(Document doc, Element element, BuiltInParameterGroup parameterGroup)
        {
            List<ParameterInfo> parameterInfoList = new List<ParameterInfo>();
            try
            {
                foreach (Parameter para in ParameterUtils.ParametersSet(element))
                {
                    try
                    {
                        // Null parameters and definitions are filtered first, so only a throwing
                        // Definition or Visible getter reaches the catch.
                        if ((object)para != null && (object)para.Definition != null && para.Definition.ParameterGroup == parameterGroup)
                        {
                            if (para.Definition is InternalDefinition)
                            {
                                if (((InternalDefinition)(object)para.Definition).Visible)
                                {
                                    parameterInfoList.Add(new ParameterInfo(para, true));
                                }
                            }
                            else if (para.Definition is ExternalDefinition)
                            {
                                if (((ExternalDefinition)(object)para.Definition).Visible)
                                {
                                    parameterInfoList.Add(new ParameterInfo(para, true));
                                }
                            }
                        }
                        continue;
                    }
                    catch (Exception)
                    { }
                }
            }
            catch
            { }
            return parameterInfoList;
        }

        /// <summary>
        /// Turns name and object pairs, such as those from
        /// GetAllVisibleInstanceParametersCalculateValue, into ParameterInfo entries. Values that
        /// are not Parameter objects and repeated keys are skipped, the first key winning.
        /// </summary>
        internal static Dictionary<string, ParameterInfo> ConvertToSimpleDictionaryOfParameterInfo(List<KeyValuePair<string, object>> parameters)
        {
            Dictionary<string, ParameterInfo> infos = new Dictionary<string, ParameterInfo>();
            if (parameters != null && parameters.Count > 0)
            {
                foreach (KeyValuePair<string, object> param in parameters)
                {
                    if (param.Value != null && !infos.ContainsKey(param.Key))
                    {
                        Parameter par = param.Value as Parameter;
                        if(par != null) infos.Add(param.Key, new ParameterInfo(par, true));
                    }
                }
            }
            // An empty result, from a null list or from no usable Parameter values, comes back as
            // null, not as an empty dictionary, so callers must check for null.
            if (infos.Count == 0) { infos = null; }
            return infos;
        }
    }
}
