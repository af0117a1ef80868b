/*
 * A modal dialog asks the user for one value of a given type and returns it as a string in
 * ReturnValue. The type given to the constructor picks the visible input: Boolean shows the
 * checkbox, while string and the listed numeric types show the label and text box. On OK, the text
 * box is validated through MyGUI according to that type. If the check passes, the value is trimmed
 * and stored, and the dialog closes with DialogResult.OK. Leaving the text box runs the same check
 * with showError false, and at load an empty combo box is disabled and the form is placed by the
 * mouse.
 */
using System;
using System.Windows.Forms;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Controls
{
  public partial class FormGetValueComboBox : Form, F1Help
  {
    #region Constants
    /// <summary>
    /// Bounds handed to MyGUI.CheckNumber for Double input only; integer types use ±100000000 with
    /// zero decimals instead.
    /// </summary>
    private const double DOUBLE_MIN_VALUE = -1000000000000000000;
    private const double DOUBLE_MAX_VALUE = +1000000000000000000;
    #endregion

    #region Fields
    /// <summary>
    /// Written only by buttonOK_Click after validation passes; on Cancel it keeps the "" set in the
    /// constructor.
    /// </summary>
    public string ReturnValue;

    private System.Type _type;
    private string _typeString;

    /// <summary>
    /// Decimal places allowed for Double input, passed to CheckNumber; integer input always passes
    /// 0.
    /// </summary>
    public int digitsAfterDecimal;

    /// <summary>
    /// Use it carefully. An empty string is valid. This flag forces empty strings to 
    /// not be considered is she's turned on.
    /// </summary>
    public bool ForceTextNotNull;
    #endregion

    #region Constructors

    public FormGetValueComboBox()
    {
      ReturnValue = "";
      digitsAfterDecimal = 2;

      InitializeComponent();

      // Under the designer the localization lookups and the extra help handler below are skipped.
      if (this.DesignMode)
      {
        return;
      }

      Tallenex.Mui.Localization.SetControlsText(this);
      // Runs after SetControlsText so this caption is not overwritten by the generic localization
      // pass.
      labelValueSelectComboBox.Text = Tallenex.Mui.Localization.GetString("globalCaptionSharedParameterGroup");

      this.HelpRequested += new HelpEventHandler(this.OpenHelp);
    }


    public FormGetValueComboBox(string formCaption, System.Type valueType, string labelCaption) : this(formCaption, valueType)
    {
      labelValue.Text = labelCaption;
    }

    /// <summary>
    /// valueType must not be null, since ToString is called on it. A type outside both lists leaves
    /// every input hidden; OK then passes validation (hidden box) and returns "".
    /// </summary>
    public FormGetValueComboBox(string formCaption, System.Type valueType) : this()
    {
      this._type = valueType;
      this._typeString = this._type.ToString();

      var typeString = this._typeString;
      if (typeString == "System.Boolean")
      {
        this.checkBoxValue.Visible = true;
        this.checkBoxValue.Focus();
        this.checkBoxValue.Select();
      }
      else if (typeString == "System.String" || typeString == "System.Double" || typeString == "System.Int32" || typeString == "System.Int16" || typeString == "System.Integer")
      {
        this.labelValue.Visible = true;
        this.tbValue.Visible = true;
        this.tbValue.Focus();
        this.tbValue.Select();
      }

      this.Text = formCaption;
    }

    /// <summary>
    /// Will use controls: labelValue and tbValue.
    /// </summary>
    /// <param name="formCaption"></param>
    /// <param name="cell"></param>
    public FormGetValueComboBox(string formCaption, DataGridViewCell cell) : this(formCaption, cell.ValueType)
    {
    }
    #endregion

    #region Manual methods

    private void buttonOK_Click(object sender, EventArgs e)
    {
      // showError true makes validation report problems; on failure the dialog simply stays open.
      if (CheckFields(true) == false)
      {
        return;
      }

      var typeString = this._typeString;
      if (typeString == "System.Boolean")
      {
        this.ReturnValue = this.checkBoxValue.Checked.ToString();
      }
      else if (typeString == "System.String")
      {
        this.ReturnValue = this.tbValue.Text;
      }
      else if (typeString == "System.Double")
      {
        this.ReturnValue = this.tbValue.Text;
      }
      else if (typeString == "System.Int32" || typeString == "System.Int16" || typeString == "System.Integer")
      {
        this.ReturnValue = this.tbValue.Text;
      }

      if (ReturnValue != null)
      {
        try
        {
          ReturnValue = ReturnValue.Trim();
        }catch
        {
        }
      }

      // Setting DialogResult before Close is what ShowDialog callers see as the outcome.
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// Only tbValue is validated; the checkbox value needs no check.
    /// </summary>
    private bool CheckFields(bool showError)
    {
      bool ret = true;
      ret = ret & CheckField(this.tbValue, showError);

      return ret;
    }

    /// <param name="showError">If true, shows an error MessageBox</param>
    private bool CheckField(TextBox ctrl, bool showError)
    {
      bool onlyValidate = false;

      if (ctrl.Visible == false)
      {
        return true;
      }

      // With showError true the check runs as TriState.True; otherwise it stays UseDefault.
      Microsoft.VisualBasic.TriState validate = Microsoft.VisualBasic.TriState.UseDefault;
      if (onlyValidate == true)
      {
        validate = Microsoft.VisualBasic.TriState.False;
      }
      if (showError == true)
      {
        validate = Microsoft.VisualBasic.TriState.True;
      }

      var controlName = ctrl.Name;
      if (controlName == "tbValue")
      {
        var typeString = this._typeString;
        if (typeString == "System.Double")
        {
          // Example: Double with digitsAfterDecimal 2 accepts values between -1e18 and +1e18 with
          // two decimals.
          return MyGUI.CheckNumber(ref ctrl, DOUBLE_MIN_VALUE, DOUBLE_MAX_VALUE, validate, this.digitsAfterDecimal);
        }
        else if (typeString == "System.Int32" || typeString == "System.Int16" || typeString == "System.Integer")
        {
          return MyGUI.CheckNumber(ref ctrl, -100000000, 100000000, validate, 0);
        }
        else if (typeString == "System.String")
        {
          return MyGUI.CheckText(ref ctrl, validate, this.ForceTextNotNull);
        }
        else
        {
          return true; //without checking
        }
      }
      else
      {
        // Any control other than tbValue is rejected with a message box and fails validation.
        Microsoft.VisualBasic.Interaction.MsgBox("Error: CheckField: field '" + ctrl.Name + "' not supported", Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "CheckFieldError");
        return false;
      }
    }

    private void tbValue_Leave(object sender, EventArgs e)
    {
      TextBox ctrl = sender as TextBox;
      // The result is ignored, so leaving an invalid field never blocks focus; OK re-checks it.
      this.CheckField(ctrl, false);
    }

    private void FormGetValue_Load(object sender, EventArgs e)
    {

      if (this.comboBoxValues != null)
      {
        // Items must be added before the form loads, or the combo stays disabled.
        if (this.comboBoxValues.Items.Count == 0)
        {
          this.comboBoxValues.Enabled = false;
        }
      }

      MyGUI.SetFormLocationByMouse(this);
    }

    #endregion


    #region F1 Region
    /// For more information, read this:
    /// http://www.codeproject.com/Articles/4924/Add-Help-Support-to-Your-NET-Applications
    /// 
    public void OpenHelp(System.Object sender, System.Windows.Forms.HelpEventArgs hlpevent)
    {
      ConfigAppDomain.ShowHelp();
    }
    #endregion
  }
}
