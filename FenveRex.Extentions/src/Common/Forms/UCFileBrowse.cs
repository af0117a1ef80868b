/*
 * Hosts a path field and a Browse button that opens a file dialog. It writes the chosen file into
 * whichever of the text box or the combo box is visible.
 */
using System;
using System.Windows.Forms;

using Tallenex.Mui;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Forms
{
    public partial class UCFileBrowse : UserControl
    {
        public UCFileBrowse()
        {
            InitializeComponent();

            // Localized text is applied only at run time, not in the designer.
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
            }
        }

        /// <summary>
        /// Dialog filter string, in the "description|pattern" format; callers may replace it before
        /// browsing.
        /// </summary>
        public string Filter = "XML files (*.xml)|*.xml";

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (textBoxPath.Visible)
            {
                string sNewPath = BrowseUtilities.BrowseForFilePath(textBoxPath.Text.Trim(), Filter , false, true);
                // A path is accepted only if the file exists; a cancelled dialog leaves the text
                // unchanged.
                if (!string.IsNullOrWhiteSpace(sNewPath) && System.IO.File.Exists(sNewPath))
                {
                    textBoxPath.Text = sNewPath;
                }
            }
            if (comboBoxPath.Visible)
            {
                string sNewPath = BrowseUtilities.BrowseForFilePath(comboBoxPath.SelectedText.Trim(), Filter, false, true);
                if (!string.IsNullOrWhiteSpace(sNewPath) && System.IO.File.Exists(sNewPath))
                {
                    // The path is added to the list only once, then selected whether it was new or
                    // already listed.
                    if (!comboBoxPath.Items.Contains(sNewPath))
                    {
                        comboBoxPath.Items.Add(sNewPath);    
                    }
                    comboBoxPath.SelectedItem = sNewPath;
                }
            }
        }
    }
}
