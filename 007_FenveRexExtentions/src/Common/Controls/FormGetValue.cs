using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Asks the user for one value of the given type (a name, a number). ReturnValue is empty until
    /// OK is pressed; it then holds the trimmed text, which converts to the type.
    /// </summary>
    public class FormGetValue : Form
    {
        public string ReturnValue = string.Empty;

        private readonly Type _valueType;
        public Label labelValue;
        public TextBox tbValue;
        public Button buttonOK;
        public Button buttonCancel;

        public FormGetValue(string formCaption, Type valueType, string labelCaption)
        {
            _valueType = valueType ?? typeof(string);
            Text = formCaption;
            labelValue = new Label { Name = "labelValue", Text = labelCaption, AutoSize = true, Location = new Point(12, 12) };
            tbValue = new TextBox { Name = "tbValue", Location = new Point(12, 34), Width = 300 };
            buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new Point(156, 66) };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, 66) };
            buttonOK.Click += ButtonOK_Click;
            Controls.AddRange(new Control[] { labelValue, tbValue, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(326, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            Tallenex.Mui.Localization.SetControlsText(this);
        }

        public FormGetValue(string formCaption, Type valueType)
            : this(formCaption, valueType, string.Empty)
        {
        }

        /// <summary>
        /// Asks for a new value of a grid cell: of the cell's type, labelled with its column, starting
        /// from its value.
        /// </summary>
        public FormGetValue(string formCaption, DataGridViewCell cell)
            : this(formCaption, cell.ValueType, cell.OwningColumn.HeaderText)
        {
            SetDefaultValueString(Convert.ToString(cell.Value, CultureInfo.InvariantCulture));
        }

        public void SetDefaultValueString(string value)
        {
            tbValue.Text = value ?? string.Empty;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            string text = tbValue.Text.Trim();
            if (_valueType != typeof(string))
            {
                try
                {
                    Convert.ChangeType(text, _valueType, CultureInfo.InvariantCulture);
                }
                catch
                {
                    tbValue.Focus();
                    return;
                }
            }
            ReturnValue = text;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
