namespace NordeMex.ElementExtentions
{
    using System;
    using Autodesk.Revit.DB;
    using NordeMex.ElementUtils;

    /// <summary>
    /// Parameter values read and written on the element itself, by parameter name (the forms that
    /// 007 calls; the work is ParameterUtils').
    /// </summary>
    public static class ElementParameterExtentions
    {
        public static object GetParameterValue(this Element element, string parameterName)
        {
            return ParameterUtils.GetParameterValue(element, parameterName);
        }

        public static string GetParameterValueString(this Element element, string parameterName)
        {
            return ParameterUtils.GetParameterValueString(element, parameterName);
        }

        public static double? GetParameterValueAsDoubleNullable(this Element element, string parameterName)
        {
            return ParameterUtils.GetParameterValueAsDoubleNullable(element, parameterName);
        }

        public static double GetParameterValueAsDoubleNotNullable(this Element element, string parameterName)
        {
            return ParameterUtils.GetParameterValueAsDoubleNotNullable(element, parameterName);
        }

        public static bool SetParameterValue(this Element element, string parameterName, object value)
        {
            return ParameterUtils.SetParameterValue(element, parameterName, value);
        }

        /// <summary>
        /// The parameter that the description names, on the element or on its type.
        /// </summary>
        public static Parameter GetParameter(this Element element, ParameterInfoBase parameterInfo)
        {
            return ParameterInfoBase.GetParameter(element, parameterInfo);
        }
    }
}
