using System;
using System.Windows;
using System.Windows.Data;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm
{
    /// <summary>
    /// Defines an enum boolean converter used for data binding in user interface.
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        #region IValueConverter Members ---------------------------------------
        /// <summary>
        /// Converts the specified enum value to a boolean.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use which must be a string having the same value as the enum member name.
        /// For example : IncludeCompass="{Binding Path=Compass, Converter={StaticResource enumBooleanConverter}, ConverterParameter=c8Point}"</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>True if enum value is same as value of the passed parameter otherwise false.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be the enum member name as text, e.g. "c8Point".
            string parameterString = parameter as string;

            if (parameterString == null)
                return DependencyProperty.UnsetValue;


            // value must be non-null; null throws on GetType, and undefined values leave the radio
            // button state unset.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;


            // A parameter naming no member of the enum makes Enum.Parse throw.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);

        }//object Convert

        /// <summary>
        /// Converts the boolean value to its corresponding enum value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use. For example: IncludeCompass="{Binding Path=Compass, Converter={StaticResource enumBooleanConverter}, ConverterParameter=c8Point}"</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Corresponding enum value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a checked radio button writes its member back; unchecking one leaves the source.
            string parameterString = parameter as string;

            if (parameterString == null)
                return DependencyProperty.UnsetValue;


            return true.Equals(value) ? Enum.Parse(targetType, parameterString) : Binding.DoNothing;
        }
        #endregion
    }//class EnumBooleanConverter
}//namespace
