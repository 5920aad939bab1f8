/*
 * WPF binding converter that takes 36 off a double on the way to the target and adds 30 on the way
 * back; null passes through both ways.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Project_Live.Classes.ValueConverters
{
    public class propertyPanelValueConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The value must be a boxed double; any other type throws InvalidCastException.
                return (Double)value - 36;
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
                return (Double)value + 30;
            }
            else
            {
                return value;
            }
        }
    }
}
