using System;
using System.ComponentModel;
using System.Reflection;

namespace FenveRex.Extentions.Common.Enums
{
    /// <summary>
    /// The text shown for an enum value: its Description attribute (a Localized one gives the
    /// localized caption), else the member's name.
    /// </summary>
    public static class EnumHelper
    {
        public static string GetDescription(this Enum value)
        {
            if (value == null)
                return string.Empty;
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            DescriptionAttribute attribute = field != null ? (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) : null;
            return attribute != null ? attribute.Description : name;
        }
    }
}
