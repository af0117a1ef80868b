/*
 * Manages named saved configurations by writing copies of the two current working files, a
 * parameters file and a grouping file, to a pair of per-name files. GetFiles supplies the target
 * paths for a name, and ApplicationData supplies the working files used as the source. Before
 * copying, each write stores the chosen name in the working grouping file. Save As and Rename then
 * rebuild the saved-configuration combo with its SelectedIndexChanged handler detached, so the
 * rebuild does not run the selection logic. The combo items are DataRowView rows whose "Value"
 * column holds the saved name, and a DBNull value marks an entry with no saved name.
 */
using System.Data;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Utilities;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class Modless_MulticonfigurationController : MultiConfigurationController2
    {
        public Modless_MulticonfigurationController(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {
        }

        /// <summary>
        /// Reloads the browser configuration, then reapplies sort and filter only when the form's
        /// controller and its SortFilterController both exist. DeleteClick calls this as its last
        /// step.
        /// </summary>
        public override void CloseDataRefresh()
        {
            _elementBrowser.RefreshConfiguration();
            if (_elementBrowser.FormMultiConfigurationController != null && _elementBrowser.FormMultiConfigurationController.SortFilterController != null)
            {
                _elementBrowser.FormMultiConfigurationController.SetSortFilter();
            }
        }

        #region save, rename, delete

        public override void SaveFileAs()
        {
            //Showing the Save Form
            string configurationName = null;
            // The dialog takes its title from the Save As button, asks for a string and is passed
            // by ref to SetSelectedValue before it is shown.
            FormGetValue formGetValueClass = new FormGetValue(_buttonSaveAs.Text, typeof(string), Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref formGetValueClass);
            if (formGetValueClass.ShowDialog() == DialogResult.OK)
            {
                // If the dialog is cancelled, the name stays null and the whole save block below
                // is skipped.
                configurationName = formGetValueClass.ReturnValue;
            }
            //saving ------------------------------------------------------------
            if (!string.IsNullOrEmpty(configurationName))
            {
                string targetParametersData = null;
                string groupingConfigurationData = null;
                GetFiles(configurationName, out targetParametersData, out groupingConfigurationData);
                // Only the parameters file is checked for a name clash. Save As never overwrites:
                // it warns and returns before any file is touched.
                if (File.Exists(targetParametersData))
                {
                    Utilities.MessageBoxUtilities.ShowText(Localization.GetString("messageConfiguration001", configurationName), MessageBoxIcon.Warning);
                    return;
                }
                string sourceParametersData = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string sourceGroupingConfiguration = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                // The name is written into the working grouping file before it is copied, so the
                // copy carries the new name. The in-memory filter gets the same name.
                ElementFilterSelected.SetConfigurationName(sourceGroupingConfiguration, configurationName);
                _elementFilterSelected.ConfigurationName = configurationName;
                InputOutputUtilities.CopyFile(sourceParametersData, targetParametersData);
                InputOutputUtilities.CopyFile(sourceGroupingConfiguration, groupingConfigurationData);
                // Sort and filter state is stored under the new name, and FromSelection is cleared
                // afterwards.
                SerializeSortFilterController(configurationName);
                if (SortFilterController != null)
                {
                    SortFilterController.FromSelection = false;
                }
                // The handler is detached while SetSavedConfiguration and SetConfigurationControls
                // rebuild the list, then attached again.
                _comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;
                SetSavedConfiguration(null, null);
                SetConfigurationControls();
                _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Overwrites the selected configuration in place. With fewer than two combo entries, or a
        /// selected entry with no saved name, it falls back to asking for a new name. Exceptions
        /// are only logged.
        /// </summary>
        public override void SaveClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs();
                    return;
                }
                DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (drv != null)
                {
                    if (drv["Value"] == System.DBNull.Value)
                    {
                        SaveFileAs();
                        return;
                    }
                    string configurationName = drv["Value"].ToString();
                    string targetParametersData = null;
                    string groupingConfigurationData = null;
                    GetFiles(configurationName, out targetParametersData, out groupingConfigurationData);
                    // The existing pair is removed first, then the working files are copied to the
                    // same paths.
                    InputOutputUtilities.DeleteFile(targetParametersData);
                    InputOutputUtilities.DeleteFile(groupingConfigurationData);

                    string sourceParametersData = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string sourceGroupingConfiguration = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationName(sourceGroupingConfiguration, configurationName);

                    InputOutputUtilities.CopyFile(sourceParametersData, targetParametersData);
                    InputOutputUtilities.CopyFile(sourceGroupingConfiguration, groupingConfigurationData);
                    // SelectedValue is the same row's "Value", so state is serialized under
                    // configurationName.
                    SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
                }
            }
            catch (Exception ex)
            { DebugUtils.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex); }
        }

        /// <summary>
        /// Renaming does not move the old files. It deletes them and writes the current working
        /// files under the new name, so the renamed configuration holds the working state at the
        /// time of the rename.
        /// </summary>
        public override void RenameClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    return;
                }
                string oldName = null;
                DataRowView drv = (DataRowView)_comboBoxSavedConfiguration.SelectedItem;
                if (drv["Value"] == System.DBNull.Value )
                { return; }
                oldName = drv["Value"].ToString();
                string configurationName = null;
                FormGetValue formGetValueClass = new FormGetValue(_buttonRename.Text, typeof(string), Localization.GetString("messageEnterConfigurationName"));
                SetSelectedValue(ref formGetValueClass);
                if (formGetValueClass.ShowDialog() == DialogResult.OK)
                {
                    configurationName = formGetValueClass.ReturnValue;
                }
                if (!string.IsNullOrEmpty(configurationName))
                {
                    string targetParametersData = null;
                    string groupingConfigurationData = null;
                    GetFiles(configurationName, out targetParametersData, out groupingConfigurationData);
                    // The clash test is case-insensitive and skips the old name itself. For
                    // example, renaming "Walls" to "walls" passes, while renaming it to the name
                    // of another existing configuration warns and stops.
                    if (!string.Equals(configurationName, oldName, StringComparison.OrdinalIgnoreCase) && File.Exists(targetParametersData))
                    {
                        Utilities.MessageBoxUtilities.ShowText(Localization.GetString("messageConfiguration001", configurationName), MessageBoxIcon.Warning);
                        return;
                    }
                    // The same out variables are reused: first they hold the new-name paths for
                    // the clash test, now the old-name paths for deletion, and they are reloaded
                    // with the new-name paths before copying.
                    GetFiles(oldName, out targetParametersData, out groupingConfigurationData);
                    InputOutputUtilities.DeleteFile(targetParametersData);
                    InputOutputUtilities.DeleteFile(groupingConfigurationData);

                    string sourceParametersData = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string sourceGroupingConfiguration = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationName(sourceGroupingConfiguration, configurationName);
                    GetFiles(configurationName, out targetParametersData, out groupingConfigurationData);
                    InputOutputUtilities.CopyFile(sourceParametersData, targetParametersData);
                    InputOutputUtilities.CopyFile(sourceGroupingConfiguration, groupingConfigurationData);
                    // Sort and filter entries are renamed only when a controller exists and
                    // singleCategory is non-empty.
                    if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                    {

                        SortFilterController.Rename(singleCategory, oldName, configurationName);
                    }
                    _elementFilterSelected.ConfigurationName = configurationName;
                    _comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;
                    SetSavedConfiguration(null, null);
                    SetConfigurationControls();
                    _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
                }
            }
            catch (Exception ex)
            { DebugUtils.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex); }
        }

        /// <summary>
        /// Deletes the selected configuration's two files and its sort and filter entry, then
        /// rebuilds the list and refreshes the browser. Entries whose value is DBNull are ignored.
        /// </summary>
        public override void DeleteClick()
        {
            try
            {
                DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (drv != null)
                {
                    if (drv["Value"] == System.DBNull.Value )
                    {
                        return;
                    }
                }
                // The name is read from the combo's displayed text, not from the row's "Value".
                string configurationName = _comboBoxSavedConfiguration.Text;
                string targetParametersData = null;
                string groupingConfigurationData = null;
                GetFiles(configurationName, out targetParametersData, out groupingConfigurationData);
                // The handler stays attached here, so moving the selection to the first entry can
                // run the selection logic before the files are removed.
                _comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(targetParametersData);
                InputOutputUtilities.DeleteFile(groupingConfigurationData);
                if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                {
                    SortFilterController.Delete(singleCategory, configurationName);
                }
                SetSavedConfiguration(null, null);
                SetConfigurationControls();
                CloseDataRefresh();
            }
            catch (Exception ex)
            { DebugUtils.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex); }
        }
        #endregion
    }
}
