/*
 * The kinds of field editor used for rule parameters. Undefined (0) is the default.
 */
namespace FenveRex.Extentions.Common.Serializations.RuleParameters
{
    public enum RuleParameterConfigurationFieldType
    {
        Undefined = 0,

        Text = 1,

        ComboBox = 2,

        Boolean = 3,

        ComboBoxCell = 4
    }
}
