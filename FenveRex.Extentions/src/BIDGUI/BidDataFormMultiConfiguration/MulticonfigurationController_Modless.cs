/*
 * Manages named, saved configurations for a modeless form: save as, save over, rename and delete.
 * Each configuration is a pair of files, a parameters file and a grouping file, whose paths
 * GetFiles derives from the configuration name. Saving copies the current working files from
 * ApplicationData to those paths, after first writing the configuration name into the working
 * grouping file. The sort/filter controller's state is serialized, renamed or deleted to match.
 * After a save as or rename, the saved-configuration combo box is rebuilt with its
 * SelectedIndexChanged handler detached, so repopulating it does not run that handler.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;

using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using NordeMex.ElementExtentions;

using FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.BIDGUI.BidDataFormMultiConfiguration
{
    public class MulticonfigurationController_Modless : MultiConfigurationController
    {
        //===================================================================
        public MulticonfigurationController_Modless(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {

        }

        //===================================================================
        public override void CloseDataRefresh()
        {
            // The form's sort filter is reapplied only when both the form's multi-configuration
            // controller and its SortFilterController exist; otherwise nothing happens.
            if (_bidData.FormMultiConfigurationController != null &&
                _bidData.FormMultiConfigurationController.SortFilterController != null)
            {
                _bidData.FormMultiConfigurationController.SetSortFilter();
            }
        }
        //===================================================================
        /// <summary>
        /// save dialog and controls
        /// </summary>
        public override void SaveFileAs()
        {
            string saveName = null;
            // The dialog asks for a string value and is titled with the Save As button's text;
            // SetSelectedValue receives it by ref before it is shown.
            FormGetValue dlg = new FormGetValue(_buttonSaveAs.Text, typeof(string), Mui.Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref dlg);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                saveName = dlg.ReturnValue;
            }

            // A cancelled dialog leaves saveName null, and an empty entry also lands here, so in
            // both cases no file is written and the controls are not refreshed.
            if (!string.IsNullOrEmpty(saveName))
            {
                string paramFile = null;
                string grouFile = null;
                GetFiles(saveName, out paramFile, out grouFile);
                // Only the parameters file is checked: if it exists, the name counts as taken and
                // the user is warned instead of the files being overwritten.
                if (System.IO.File.Exists(paramFile))
                {
                    MessageBoxUtilities.ShowText(Mui.Localization.GetString("messageConfiguration001", saveName), MessageBoxIcon.Warning);
                }
                else
                {
                    // These are the current working files whose contents become the saved
                    // configuration.
                    string selectedParametersFileName = 
                        ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string groupingFileName = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    // The name is stamped into the working grouping file before the copy, so the
                    // saved grouping file carries its own configuration name.
                    ElementFilterSelected.SetConfigurationName(groupingFileName, saveName);
                   
                    _elementFilterSelected.ConfigurationName = saveName;                    

                    //copy files to the selected name
                    InputOutputUtilities.CopyFile(selectedParametersFileName, paramFile);
                    InputOutputUtilities.CopyFile(groupingFileName, grouFile);

                    // The sort/filter state is stored under the new name. FromSelection is then
                    // cleared so the controller no longer treats its state as coming from a
                    // selection.
                    SerializeSortFilterController(saveName);
                    if (SortFilterController != null)
                    {
                        SortFilterController.FromSelection = false;
                    }
                    // The handler is detached while SetSavedConfiguration and
                    // SetConfigurationControls rebuild the combo box, and it is reattached
                    // afterwards.
                    _comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;
                    SetSavedConfiguration(null, null);
                    SetConfigurationControls();
                    _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
                }
            }
        }

        //=============================================================
        public override void SaveClick()
        {
            try
            {
                // With fewer than two items, the combo box can hold at most the placeholder entry,
                // so there is nothing to overwrite and the user is sent to Save As.
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs();
                    return;
                }
                DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (dataRowView != null)
                {
                    // A DBNull value marks the placeholder row, which has no configuration files
                    // behind it.
                    if (dataRowView["Value"] is System.DBNull)
                    {//first position 'Select a Configuration'
                        SaveFileAs();
                        return;
                    }
                    else
                    {
                        string paramFile = null;
                        string grouFile = null;
                        string configurationName = dataRowView["Value"].ToString();
                        GetFiles(configurationName, out paramFile, out grouFile);
                        //delete selected configuration files
                        InputOutputUtilities.DeleteFile(paramFile);
                        InputOutputUtilities.DeleteFile(grouFile);

                        //save to selected configuration name
                        string selectedParametersFileName =
                               ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                        string groupingFileName = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                        ElementFilterSelected.SetConfigurationName(groupingFileName, configurationName);
                        InputOutputUtilities.CopyFile(selectedParametersFileName, paramFile);
                        InputOutputUtilities.CopyFile(groupingFileName, grouFile);

                        // The sort/filter state is keyed by the combo box's SelectedValue, taken
                        // from the same selection as configurationName.
                        SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed, so a failed save leaves the form open with
                // no message shown to the user.
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", exc);
            }
        }

        //=============================================================
        public override void RenameClick()
        {
            try
            {
                // Rename needs a real saved configuration; with only the placeholder present there
                // is nothing to rename.
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    return;
                }
                string paramFile = null;
                string grouFile = null;
                string configurationName = null;
                DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (dataRowView["Value"] is System.DBNull)
                {
                    return;
                }
                // The old name is kept so its files can be deleted and its sort/filter entry
                // renamed below.
                configurationName = dataRowView["Value"].ToString();

                string newConfigurationName = null;
                FormGetValue dlg = new FormGetValue(_buttonRename.Text, typeof(string), Mui.Localization.GetString("messageEnterConfigurationName"));
                SetSelectedValue(ref dlg);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    newConfigurationName = dlg.ReturnValue;
                }

                if (!string.IsNullOrEmpty(newConfigurationName))
                {
                    GetFiles(newConfigurationName, out paramFile, out grouFile);
                    // The comparison ignores case, so a name that differs only in casing (for
                    // example "Walls" to "WALLS") passes without a conflict warning and goes on to
                    // replace its own files.
                    if (!string.Equals(newConfigurationName, configurationName, StringComparison.OrdinalIgnoreCase) &&
                        System.IO.File.Exists(paramFile))
                    {
                        MessageBoxUtilities.ShowText(Mui.Localization.GetString("messageConfiguration001", newConfigurationName), MessageBoxIcon.Warning);
                        return;
                    }

                    //delete old files
                    GetFiles(configurationName, out paramFile, out grouFile);
                    InputOutputUtilities.DeleteFile(paramFile);
                    InputOutputUtilities.DeleteFile(grouFile);

                    //save new files
                    string selectedParametersFileName =
                        ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string groupingFileName = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationName(groupingFileName, newConfigurationName);
                    GetFiles(newConfigurationName, out paramFile, out grouFile);
                    InputOutputUtilities.CopyFile(selectedParametersFileName, paramFile);
                    InputOutputUtilities.CopyFile(groupingFileName, grouFile);

                    // The sort/filter entry is renamed only when singleCategory is set; otherwise
                    // its stored state stays under the old name.
                    if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                    {
                        SortFilterController.Rename(singleCategory, configurationName, newConfigurationName);
                    }

                    // The name held by the in-memory filter is updated so it matches the renamed
                    // files.
                    _elementFilterSelected.ConfigurationName = newConfigurationName;
                    _comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;
                    SetSavedConfiguration(null, null);
                    SetConfigurationControls();
                    _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
                }
            }
            catch (Exception exc)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", exc);
            }
        }
        //===================================================================
        public override void DeleteClick()
        {
            try
            {
                DataRowView dataRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                // The placeholder row aborts the delete. If the selected item is not a
                // DataRowView, the method carries on and uses the combo box's text.
                if (dataRowView != null && dataRowView["Value"] is System.DBNull)
                {
                    return;
                }

                // The name comes from the combo box's displayed text, not the row's Value column.
                string name = _comboBoxSavedConfiguration.Text;
                string paramFile = null;
                string grouFile = null;

                GetFiles(name, out paramFile, out grouFile);
                // The selection moves to the first entry before the files go. The
                // SelectedIndexChanged handler is still attached here, so it runs for this change.
                _comboBoxSavedConfiguration.SelectedIndex = 0;

                InputOutputUtilities.DeleteFile(paramFile);
                InputOutputUtilities.DeleteFile(grouFile);
                // Sort/filter state for the deleted name is removed only when singleCategory is
                // set.
                if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                {
                    SortFilterController.Delete(singleCategory, name);
                }
                SetSavedConfiguration(null, null);
                SetConfigurationControls();

                // The sort filter is reapplied on the form, so the view reflects the state left
                // after the deletion.
                CloseDataRefresh();
            }
            catch (Exception exc)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", exc);
            }
        }

        //===================================================================
        //===================================================================
    }
}
