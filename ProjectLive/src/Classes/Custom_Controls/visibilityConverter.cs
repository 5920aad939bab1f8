using System;
using System.Windows.Data;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Shows a row while the bound flag is true and collapses it while it is false.
    /// </summary>
    public class visibilityConverter : visibilityValueConverter
    {
    }

    /// <summary>
    /// The reverse of visibilityConverter: shows a row while the bound flag is false, as
    /// visibilityValueConverter does with a parameter other than "0".
    /// </summary>
    public class visibilityConverterOpp : visibilityValueConverter, IValueConverter
    {
        public new object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return base.Convert(value, targetType, "1", culture);
        }
    }
}
