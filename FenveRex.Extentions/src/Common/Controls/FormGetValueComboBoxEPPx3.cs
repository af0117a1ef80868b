/*
 * A WinForms dialog that asks for one value of a given type and returns it as text in ReturnValue.
 * Boolean types show a check box; string and numeric types show a label and a text box below the
 * three drop-down lists. The type constructor reveals the matching control and makes the form
 * taller. OK runs CheckField on the text box, then copies the value and closes with
 * DialogResult.OK. Leaving the text box runs the same check without forcing an error message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace FenveRex.Extentions.Common.Controls
{
	/// <summary>
	/// Form to get a value string (or a boolean)
	/// The value can be validated via the Focus leave (assoc. with textbox)
	/// </summary>
    public class FormGetValueComboBoxEPPx3 : System.Windows.Forms.Form, Utilities.F1Help
    {
        //see http://msdn.microsoft.com/en-us/library/system.double.aspx
        //see http://msdn.microsoft.com/en-us/library/system.double.minvalue.aspx
        private const Double DOUBLE_MIN_VALUE = -1000000000000000000;
        /// <summary>
        /// Together with DOUBLE_MIN_VALUE, this gives the ±1e18 range that MyGUI.CheckNumber
        /// enforces when the value type is Double.
        /// </summary>
        private const Double DOUBLE_MAX_VALUE = 1000000000000000000;

        private Type _type;
        /// <summary>
        /// Holds the full type name, e.g. "System.Double", which the switches compare with string
        /// literals. With a type not listed, or after the parameterless constructor, no value
        /// control is shown and OK leaves ReturnValue as "".
        /// </summary>
        private string _typeString;  //these 2 are the same, but the string should not be localized since its used in the code to switch


        /// <summary>
        /// Public properties
        /// </summary>
        public string ReturnValue = "";
        /// <summary>
        /// Used only for Double checks; integer types always pass 0 decimals.
        /// </summary>
        public int digitsAfterDecimal = 2;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        public System.Windows.Forms.ComboBox comboBoxValues;
        public System.Windows.Forms.Label labelValueSelectComboBox;
        public System.Windows.Forms.Label labelValue;
        internal System.Windows.Forms.TextBox tbValue;
        internal System.Windows.Forms.CheckBox checkBoxValue;
        public System.Windows.Forms.ComboBox comboBoxValues1;
        public System.Windows.Forms.Label labelValueSelectComboBox1;
        public System.Windows.Forms.ComboBox comboBoxValues2;
        public System.Windows.Forms.Label labelValueSelectComboBox2;


        /// <summary>
        /// Constructor
        /// </summary>
        public FormGetValueComboBoxEPPx3()
            : base()
        {
            InitializeComponent();

            // In the designer, localization and the help handler are skipped.
            if (!this.DesignMode)
            {
                Mui.Localization.SetControlsText(this);

                this.HelpRequested += new HelpEventHandler(this.OpenHelp);
            }
        }

        /// <summary>
        /// Runs the type constructor first, so the label it reveals gets this caption.
        /// </summary>
        public FormGetValueComboBoxEPPx3(string formCaption, Type valueType, string labelCaption)
            : this(formCaption, valueType)
        {
            labelValue.Text = labelCaption;
        }


        public FormGetValueComboBoxEPPx3(string formCaption, Type valueType)
            : this()
        {
            _type = valueType;
            _typeString = _type.ToString();

            switch (_typeString)
            {
                case "System.Boolean":
                    checkBoxValue.Visible = true;
                    // The designer places the value controls below the buttons, so the form grows
                    // from the bottom of the last combo box down to the control's bottom. For the
                    // check box that is 258 − 147 = 111 pixels. The bottom-anchored OK/Cancel
                    // panel moves down by the same amount, from y 157 to 268.
                    this.Height += checkBoxValue.Bottom - comboBoxValues2.Bottom;
                    checkBoxValue.Focus();
                    checkBoxValue.Select();
                    break;
                case "System.String":
                case "System.Double":
                case "System.Int32":
                case "System.Int16":
                case "System.Integer":
                    labelValue.Visible = true;
                    tbValue.Visible = true;
                    this.Height += tbValue.Bottom - comboBoxValues2.Bottom;
                    tbValue.Focus();
                    tbValue.Select();
                    break;
            }//switch

            this.Text = formCaption;
        }


        /// <summary>
        /// Reads cell.ValueType, so a null cell throws before any setup.
        /// </summary>
        public FormGetValueComboBoxEPPx3(string formCaption, DataGridViewCell cell)
            : this(formCaption, cell.ValueType)
        {
        }


        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Validation with messages forced on; on failure the dialog stays open and
            // DialogResult is not set.
            if (!CheckFields(true))
                return;

            switch (_typeString)
            {
                case "System.Boolean":
                    // Boolean.ToString gives "True" or "False".
                    ReturnValue = checkBoxValue.Checked.ToString();
                    break;
                case "System.String":
                case "System.Double":
                case "System.Int32":
                case "System.Int16":
                case "System.Integer":
                    // Takes the text as it stands after CheckNumber, which receives the box by
                    // ref.
                    ReturnValue = tbValue.Text;
                    break;
            }//switch

            DialogResult = DialogResult.OK;
            Close();
        }


        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }


        /// <summary>
        /// Check all the fields
        /// </summary>
        /// <returns></returns>
        private bool CheckFields(bool showError)
        {
            Boolean allOK = true;

            // Only the text box is validated; the combo box selections are never checked here.
            allOK = allOK && CheckField(tbValue, showError);

            return allOK;
        }


        /// <summary>
        /// Check a single field - visibility etc. - if in error, display error code then change the error code to false.
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="e"></param>
        private bool CheckField(System.Windows.Forms.TextBox ctrl, bool showError)
        {
            Boolean check_old_style = false;  //mod Nov 2013 - Bug 13841 - valuechange event should do the rounding

            // A hidden box, as for Boolean or an unlisted type, always passes.
            if (!ctrl.Visible)
                return true;

            Microsoft.VisualBasic.TriState blnInformUser = Microsoft.VisualBasic.TriState.UseDefault;
            if (check_old_style)
            {
                blnInformUser = Microsoft.VisualBasic.TriState.False;
            }//old_style

            // Forces the user message when called from OK; from the Leave handler the mode stays
            // UseDefault.
            if (showError)
            {
                blnInformUser = Microsoft.VisualBasic.TriState.True;
            }

            //dissecting cases
            switch (ctrl.Name)
            {
                #region dissecting cases
                // For System.String the inner switch matches nothing, so any text is accepted.
                case "tbValue":
                    switch (_typeString)
                    {
                        case "System.Double":
                            return MyGUI.CheckNumber(ref ctrl, DOUBLE_MIN_VALUE, DOUBLE_MAX_VALUE,
                                                        blnInformUser, digitsAfterDecimal);
                        case "System.Int32":
                        case "System.Int16":
                        case "System.Integer":
                            // Integer types allow −100,000,000 to 100,000,000 with no decimals.
                            return MyGUI.CheckNumber(ref ctrl, -100000000, 100000000, blnInformUser, 0);
                    }//switch (_typeString)
                    break;
                    #endregion dissecting cases

                // Reached only for a text box not named "tbValue"; shows a message box and reports
                // failure.
                default:
                    Microsoft.VisualBasic.Interaction.MsgBox("Error: CheckField: field '" +
                                                             ctrl.Name + "' not supported",
                                                                Microsoft.VisualBasic.MsgBoxStyle.Exclamation,
                                                                "CheckFieldError");
                    return false;
            }//dissect cases
            return true;
        }


        /// <summary>
        /// Gets fired any time this control receives a focus leave event.
        /// Checks this specific textbox if text is a number (per web search), if input is out of bounds, set is in err. clr.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbValue_Leave(object sender, EventArgs e)
        {
            TextBox ctrl = sender as TextBox;
            // Runs without forcing an error message.
            CheckField(ctrl, false);
        }


        private void FormGetValue_Load(object sender, EventArgs e)
        {
            // Load runs when the dialog is shown, so callers fill the lists between construction
            // and ShowDialog. Only the first list is disabled when empty.
            if (this.comboBoxValues != null && this.comboBoxValues.Items.Count == 0)
                this.comboBoxValues.Enabled = false;


            // Places the dialog relative to the mouse position.
            MyGUI.SetFormLocationByMouse(this);
        }


        /// <summary>
        /// Opens the help.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="hlpevent"></param>
        public void OpenHelp(Object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on explicit disposal, then the base form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Designer layout: the client area is 193 high, so the value controls at y 217–260 sit
        /// outside it until the type constructor grows the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.comboBoxValues = new System.Windows.Forms.ComboBox();
            this.labelValueSelectComboBox = new System.Windows.Forms.Label();
            this.labelValue = new System.Windows.Forms.Label();
            this.tbValue = new System.Windows.Forms.TextBox();
            this.checkBoxValue = new System.Windows.Forms.CheckBox();
            this.comboBoxValues1 = new System.Windows.Forms.ComboBox();
            this.labelValueSelectComboBox1 = new System.Windows.Forms.Label();
            this.comboBoxValues2 = new System.Windows.Forms.ComboBox();
            this.labelValueSelectComboBox2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(91, 157);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(152, 29);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(70, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(70, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(79, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(70, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(70, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // comboBoxValues
            // 
            this.comboBoxValues.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxValues.DropDownHeight = 200;
            this.comboBoxValues.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxValues.FormattingEnabled = true;
            this.comboBoxValues.IntegralHeight = false;
            this.comboBoxValues.Location = new System.Drawing.Point(16, 32);
            this.comboBoxValues.Name = "comboBoxValues";
            this.comboBoxValues.Size = new System.Drawing.Size(224, 21);
            this.comboBoxValues.TabIndex = 10;
            // 
            // labelValueSelectComboBox
            // 
            this.labelValueSelectComboBox.Location = new System.Drawing.Point(12, 9);
            this.labelValueSelectComboBox.Name = "labelValueSelectComboBox";
            this.labelValueSelectComboBox.Size = new System.Drawing.Size(173, 20);
            this.labelValueSelectComboBox.TabIndex = 11;
            this.labelValueSelectComboBox.Text = "Shared parameter group:";
            this.labelValueSelectComboBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelValue
            // 
            this.labelValue.Location = new System.Drawing.Point(14, 217);
            this.labelValue.Name = "labelValue";
            this.labelValue.Size = new System.Drawing.Size(173, 20);
            this.labelValue.TabIndex = 7;
            this.labelValue.Text = "Label1";
            this.labelValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelValue.Visible = false;
            // 
            // tbValue
            // 
            this.tbValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbValue.Location = new System.Drawing.Point(16, 240);
            this.tbValue.Name = "tbValue";
            this.tbValue.Size = new System.Drawing.Size(226, 20);
            this.tbValue.TabIndex = 8;
            this.tbValue.Visible = false;
            this.tbValue.Leave += new System.EventHandler(this.tbValue_Leave);
            // 
            // checkBoxValue
            // 
            this.checkBoxValue.AutoSize = true;
            this.checkBoxValue.Location = new System.Drawing.Point(18, 241);
            this.checkBoxValue.Name = "checkBoxValue";
            this.checkBoxValue.Size = new System.Drawing.Size(81, 17);
            this.checkBoxValue.TabIndex = 6;
            this.checkBoxValue.Text = "CheckBox1";
            this.checkBoxValue.UseVisualStyleBackColor = true;
            this.checkBoxValue.Visible = false;
            // 
            // comboBoxValues1
            // 
            this.comboBoxValues1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxValues1.DropDownHeight = 200;
            this.comboBoxValues1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxValues1.FormattingEnabled = true;
            this.comboBoxValues1.IntegralHeight = false;
            this.comboBoxValues1.Location = new System.Drawing.Point(16, 80);
            this.comboBoxValues1.Name = "comboBoxValues1";
            this.comboBoxValues1.Size = new System.Drawing.Size(224, 21);
            this.comboBoxValues1.TabIndex = 10;
            // 
            // labelValueSelectComboBox1
            // 
            this.labelValueSelectComboBox1.Location = new System.Drawing.Point(12, 57);
            this.labelValueSelectComboBox1.Name = "labelValueSelectComboBox1";
            this.labelValueSelectComboBox1.Size = new System.Drawing.Size(173, 20);
            this.labelValueSelectComboBox1.TabIndex = 11;
            this.labelValueSelectComboBox1.Text = "Shared parameter group:";
            this.labelValueSelectComboBox1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxValues2
            // 
            this.comboBoxValues2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxValues2.DropDownHeight = 200;
            this.comboBoxValues2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxValues2.FormattingEnabled = true;
            this.comboBoxValues2.IntegralHeight = false;
            this.comboBoxValues2.Location = new System.Drawing.Point(16, 126);
            this.comboBoxValues2.Name = "comboBoxValues2";
            this.comboBoxValues2.Size = new System.Drawing.Size(224, 21);
            this.comboBoxValues2.TabIndex = 10;
            // 
            // labelValueSelectComboBox2
            // 
            this.labelValueSelectComboBox2.Location = new System.Drawing.Point(12, 103);
            this.labelValueSelectComboBox2.Name = "labelValueSelectComboBox2";
            this.labelValueSelectComboBox2.Size = new System.Drawing.Size(173, 20);
            this.labelValueSelectComboBox2.TabIndex = 11;
            this.labelValueSelectComboBox2.Text = "Shared parameter group:";
            this.labelValueSelectComboBox2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FormGetValueComboBoxEPPx3
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(255, 193);
            this.Controls.Add(this.labelValueSelectComboBox2);
            this.Controls.Add(this.labelValueSelectComboBox1);
            this.Controls.Add(this.labelValueSelectComboBox);
            this.Controls.Add(this.comboBoxValues2);
            this.Controls.Add(this.comboBoxValues1);
            this.Controls.Add(this.comboBoxValues);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.checkBoxValue);
            this.Controls.Add(this.tbValue);
            this.Controls.Add(this.labelValue);
            this.Name = "FormGetValueComboBoxEPPx3";
            this.ShowIcon = false;
            this.Text = "FormGetValue";
            this.Load += new System.EventHandler(this.FormGetValue_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
