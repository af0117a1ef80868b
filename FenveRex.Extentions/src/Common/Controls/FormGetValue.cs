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

        /// <summary>
        /// Asks for a new value of a parameter shown in a grid cell; ReturnValueObject gives the
        /// value in the parameter's storage type (a number in the display units of the cell).
        /// </summary>
        public FormGetValue(string formCaption, DataGridViewCell cell, Autodesk.Revit.DB.StorageType storageType, Autodesk.Revit.DB.Units units, Autodesk.Revit.DB.UnitType unitType)
            : this(formCaption, cell)
        {
            _storageType = storageType;
        }

        private readonly Autodesk.Revit.DB.StorageType _storageType = Autodesk.Revit.DB.StorageType.String;

        /// <summary>
        /// The entered value as the parameter stores it: an integer, a number, or the text.
        /// </summary>
        public object ReturnValueObject
        {
            get
            {
                double number;
                if (_storageType == Autodesk.Revit.DB.StorageType.Integer && double.TryParse(ReturnValue, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return (int)number;
                if (_storageType == Autodesk.Revit.DB.StorageType.Double && double.TryParse(ReturnValue, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return number;
                return ReturnValue;
            }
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
