// Stand-in for Autodesk.Revit.DB.LabelUtils: the labels users see for built-in parameters and
// parameter groups, unit types and parameter types, made readable from their names (PG_IDENTITY_DATA is
// "Identity Data").
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class LabelUtils
    {
        public static string GetLabelFor(BuiltInParameter parameterId)
        {
            return Label(parameterId.ToString());
        }

        public static string GetLabelFor(BuiltInParameterGroup parameterGroup)
        {
            string name = parameterGroup.ToString();
            return Label(name.StartsWith("PG_") ? name.Substring(3) : name);
        }

        public static string GetLabelFor(UnitType unitType)
        {
            string name = unitType.ToString();
            return Label(name.StartsWith("UT_") ? name.Substring(3) : name);
        }

        // HVACDensity is "HVAC Density", YesNo "Yes No".
        public static string GetLabelFor(ParameterType parameterType)
        {
            return System.Text.RegularExpressions.Regex.Replace(parameterType.ToString(), "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }

        private static string Label(string name)
        {
            TextInfo text = CultureInfo.InvariantCulture.TextInfo;
            return string.Join(" ", name.Split('_').Where(w => w.Length > 0).Select(w => text.ToTitleCase(w.ToLowerInvariant())));
        }
    }
}
