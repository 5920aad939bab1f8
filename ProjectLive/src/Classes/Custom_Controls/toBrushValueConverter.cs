/*
 * Converts a Color into a new SolidColorBrush for bindings and a brush back into its Color,
 * passing null through unchanged both ways; an input of any other type fails its cast with
 * InvalidCastException.
 */
using System;
using System.Media;
using System.Net.Mime;
using System.Windows;
using System.Windows.Controls;
using Color = System.Windows.Media.Color;
using System.Windows.Data;
using System.Windows.Media;

namespace Project_Live.Classes.Custom_Controls
{
    public class toBrushValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) { return null; }

            var color = (Color)value;
            return new SolidColorBrush(color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) { return null; }

            // Only Color is returned, so the brush's Opacity is not carried back.
            var brush = (SolidColorBrush)value;
            return brush.Color;
        }
    }
}
