/*
 * Turns a bool binding value into Visibility: true shows and false collapses, or the reverse when
 * the converter parameter is anything but "0".
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Project_Live.Classes.Custom_Controls
{
    public class visibilityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null counts as false; a non-null value that is not a bool makes the cast throw.
            bool state = value != null && (bool)value;

            if(parameter == null || parameter.ToString() == "0")
            {
                return state ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return !state ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
