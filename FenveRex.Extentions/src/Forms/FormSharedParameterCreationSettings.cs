using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// Where the new shared parameter (FormAddSharedParameter's Settings button) is written: the add-in's general
    /// shared-parameter file and group, or a file and group of the user's. Written from its caller.
    /// </summary>
    public class FormSharedParameterCreationSettings : Form
    {
        readonly CheckBox checkBoxUseGeneral = new CheckBox { Text = "General file and group", Left = 10, Top = 10, Width = 300 };
        readonly TextBox textBoxFile = new TextBox { Left = 10, Top = 40, Width = 230 };
        readonly Button buttonBrowse = new Button { Text = "...", Left = 245, Top = 39, Width = 65 };
        readonly TextBox textBoxGroup = new TextBox { Left = 10, Top = 70, Width = 300 };

        public SharedParametersSettings Settings { get; private set; }

        public FormSharedParameterCreationSettings(SharedParametersSettings settings, Document document)
        {
            Text = "Shared parameters";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(320, 135);
            Settings = settings ?? new SharedParametersSettings();
            checkBoxUseGeneral.Checked = Settings.UseGeneral;
            textBoxFile.Text = string.IsNullOrEmpty(Settings.File) && document != null ? document.Application.SharedParametersFilename : Settings.File;
            textBoxGroup.Text = Settings.Group;
            checkBoxUseGeneral.CheckedChanged += (s, e) => textBoxFile.Enabled = buttonBrowse.Enabled = textBoxGroup.Enabled = !checkBoxUseGeneral.Checked;
            textBoxFile.Enabled = buttonBrowse.Enabled = textBoxGroup.Enabled = !checkBoxUseGeneral.Checked;
            buttonBrowse.Click += (s, e) =>
            {
                using (OpenFileDialog ofd = new OpenFileDialog { Filter = "*.txt|*.txt", FileName = textBoxFile.Text })
                    if (ofd.ShowDialog(this) == DialogResult.OK)
                        textBoxFile.Text = ofd.FileName;
            };
            Button ok = new Button { Text = "OK", Left = 150, Top = 100 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 235, Top = 100 };
            ok.Click += (s, e) =>
            {
                Settings = new SharedParametersSettings(checkBoxUseGeneral.Checked, textBoxFile.Text.Trim(), textBoxGroup.Text.Trim());
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { checkBoxUseGeneral, textBoxFile, buttonBrowse, textBoxGroup, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
