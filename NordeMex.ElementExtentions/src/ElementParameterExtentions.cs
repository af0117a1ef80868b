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

        public static object GetParameterValue(this Element element, BuiltInParameter parameter)
        {
            return ParameterUtils.GetParameterValue(element, parameter);
        }

        public static double? GetParameterValueAsDoubleNullable(this Element element, BuiltInParameter parameter)
        {
            return ParameterUtils.GetParameterValueAsDoubleNullable(element, parameter);
        }

        public static double GetParameterValueAsDoubleNotNullable(this Element element, BuiltInParameter parameter)
        {
            return ParameterUtils.GetParameterValueAsDoubleNotNullable(element, parameter);
        }

        /// <summary>
        /// The value as text; an empty string where the element has no such parameter or it holds no value.
        /// </summary>
        public static string GetParameterValueAsStringNotNullable(this Element element, string parameterName)
        {
            return ParameterUtils.GetParameterValueString(element, parameterName) ?? "";
        }

        /// <summary>
        /// The named parameter of the element (or of its type) as a ParameterInfo; where there is none, a
        /// ParameterInfo of that name with no value.
        /// </summary>
        public static ParameterInfo Parameter(this Element element, string parameterName)
        {
            Parameter parameter = ParameterUtils.GetParameter(element, parameterName);
            return parameter != null ? new ParameterInfo(parameter) : new ParameterInfo(parameterName, StorageType.None);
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
