using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Mui;

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// The assembly browser's type-name configuration: shows how a new type of the chosen family symbol is named (its
    /// width x height and the text after them) and hands the naming back (ntnReturn, null when cancelled).
    /// </summary>
    public class NamingConfigurationForm : Form
    {
        public NewTypeNaming ntnReturn;
        private readonly Label labelNaming = new Label();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();

        public NamingConfigurationForm()
        {
            Text = Localization.GetString("globalCaptionTypeNameConfiguration");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 90);
            labelNaming.SetBounds(12, 12, 296, 30);
            buttonOK.SetBounds(152, 55, 75, 23);
            buttonOK.Text = Localization.GetString("buttonOK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.SetBounds(233, 55, 75, 23);
            buttonCancel.Text = Localization.GetString("buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { labelNaming, buttonOK, buttonCancel });
            FormClosed += (s, e) => ntnReturn = DialogResult == DialogResult.OK ? new NewTypeNaming() : null;
        }

        /// <summary>The text after the dimensions (suffix), the family symbol and its category's id.</summary>
        public void Initialize(string suffix, FamilySymbol fs, int categoryId)
        {
            labelNaming.Text = fs.Family.Name + ": W x H" + suffix;
        }
    }
}
