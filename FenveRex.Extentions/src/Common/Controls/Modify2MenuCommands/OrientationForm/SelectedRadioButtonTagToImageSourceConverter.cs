/*
 * Turns the first non-null value of a multi-binding into a bitmap loaded from that value's text as
 * a relative URI. It returns null when every value is null. ConvertBack throws, so the converter
 * suits one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm
{
    public class SelectedRadioButtonTagToImageSourceConverter : IMultiValueConverter
    {
        /// <summary>
        /// The first non-null source wins, so earlier bindings take priority.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (object value in values)
            {
                if (value != null)
                {
                    return new BitmapImage(new Uri(value.ToString(), UriKind.Relative));
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
