/*
 * Drives a saved-configuration picker. Choosing an entry in the combo box opens that
 * configuration, or the default one when the entry has no value. Save as copies the current
 * parameter and grouping files under a new name. Both paths end by refreshing: selection refreshes
 * the controls, and SaveFileAs goes through the overridden CloseDataRefresh, which clears
 * SortFilterController.FromSelection before reloading the element browser.
 */
using System;
using System.IO;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Common.Controls.Modify2;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Utilities;
using Tallenex.Mui;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using NordeMex.Utilities;

namespace FenveRex.Extentions.Common.InterferenceCheck.WithTable
{
    public class Modify2MultiConfigurationControllerForInterference : MultiConfigurationController2
    {
        public Modify2MultiConfigurationControllerForInterference(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {
        }

        public override void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Selection changes before IsLoaded is true are ignored entirely, including
                // SetConfigurationControls.
                if (IsLoaded)
                {
                    // A SelectedValue that is the bound DataRowView itself, rather than a column
                    // value, carries no path, so the handler leaves without touching the controls.
                    if (_comboBoxSavedConfiguration.SelectedValue is System.Data.DataRowView)
                    {
                        return;
                    }
                    // A null SelectedValue throws on ToString and lands in the catch, which only
                    // logs; an empty string instead falls to the default-row branch.
                    if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    }
                    else
                    {
                        // The default entry is recognised by its IsDefault column, and its file is
                        // taken from FullPath rather than from SelectedValue.
                        System.Data.DataRowView rv = _comboBoxSavedConfiguration.SelectedItem as System.Data.DataRowView;
                        if (rv != null && DataSetUtilities.GetValueBool(rv.Row, "IsDefault"))
                        {
                            OpenConfigurationDefault(rv["FullPath"].ToString());
                        }
                    }

                    // Runs after either branch, even when no configuration was opened.
                    SetConfigurationControls();
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", ex);
            }
        }

        public override void SaveFileAs()
        {
            string fileName = null;
            FormGetValue fg = new FormGetValue(_buttonSaveAs.Text, typeof(string),
                Localization.GetString("messageEnterConfigurationName"));

            SetSelectedValue(ref fg);

            // Cancelling the dialog or returning an empty name leaves fileName null or empty, and
            // the whole save is skipped.
            if (fg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                fileName = (string)fg.ReturnValue;
            }
            if (!string.IsNullOrEmpty(fileName))
            {
                string nfn;
                string nfnGrouping;
                GetFiles(fileName, out nfn, out nfnGrouping);

                // Only the parameter file's target is checked; when it already exists the user is
                // warned and nothing is copied or serialized.
                if (System.IO.File.Exists(nfn))
                {
                    MessageBoxUtilities.ShowText(
                        Localization.GetString("messageConfiguration001", new object[] { fileName }),
                        System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }

                string fn = ApplicationData.GetFileName(this._selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string fnGrouping = ApplicationData.GetFileName(this._groupingFileName, ApplicationData.FileExistsAction.None);

                // The new name is written into the current grouping file before it is copied, so
                // the copy at nfnGrouping carries that name.
                ElementFilterSelected.SetConfigurationName(fnGrouping, fileName);

                InputOutputUtilities.CopyFile(fn, nfn);
                InputOutputUtilities.CopyFile(fnGrouping, nfnGrouping);
                SerializeSortFilterController(fileName);



                if (SortFilterController != null)
                {
                    SortFilterController.FromSelection = false;
                }

                CloseDataRefresh();
            }

        }
        /// <summary>
        /// Clears FromSelection and reloads the selected parameters into the browser; SaveFileAs
        /// calls it as its last step.
        /// </summary>
        public override void CloseDataRefresh()
        {
            if (SortFilterController != null)
            {
                SortFilterController.FromSelection = false;
            }
            _elementBrowser.ReloadSelectedParameterAndRefreshBidBrowser();
        }
    }
}
