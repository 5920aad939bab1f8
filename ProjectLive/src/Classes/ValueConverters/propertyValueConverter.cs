/*
 * WPF binding converter that takes 53 off a double for the target and adds 50 on the way back, so
 * 200 becomes 147 and 147 returns as 197; null passes through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System.Globalization;

namespace Project_Live.Classes.ValueConverters
{
    public class propertyValueConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Any value that is not a double throws InvalidCastException on this cast.
                return (Double)value - 53;
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                return (Double)value + 50;
            }
            else
            {
                return value;
            }
        }
    }
}
