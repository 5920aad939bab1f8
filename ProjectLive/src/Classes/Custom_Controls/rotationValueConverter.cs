using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Turns an angle in degrees into a RotateTransform, and a RotateTransform back into its angle.
    /// </summary>
    public class rotationValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new RotateTransform(System.Convert.ToDouble(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((RotateTransform)value).Angle;
        }
    }
}
