// Stand-in for Autodesk.Revit.DB.LabelUtils: the labels users see for built-in parameters and
// parameter groups, unit types and parameter types, made readable from their names (PG_IDENTITY_DATA is
// "Identity Data"; ROOM_NUMBER is "Number", as in the host).
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class LabelUtils
    {
        // The labels that the host does not make from the names.
        private static readonly System.Collections.Generic.Dictionary<BuiltInParameter, string> Labels =
            new System.Collections.Generic.Dictionary<BuiltInParameter, string> { { BuiltInParameter.ROOM_NUMBER, "Number" } };

        public static string GetLabelFor(BuiltInParameter parameterId)
        {
            string label;
            return Labels.TryGetValue(parameterId, out label) ? label : Label(parameterId.ToString());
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
