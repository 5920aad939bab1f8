using System;
using System.Windows.Data;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Turns the stored text alignment, in any case, into exactly "Left", "Center" or "Right", the
    /// strings the alignment combo box holds. Any other value gives null, which selects nothing.
    /// </summary>
    public class textAlignValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value?.ToString().ToLower())
            {
                case "left":
                    return "Left";
                case "center":
                    return "Center";
                case "right":
                    return "Right";
            }
            return null;
        }

        /// <summary>
        /// The chosen string goes back as it is, or as the enum member of that name when the bound
        /// property is an enum.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && targetType.IsEnum)
            {
                return Enum.Parse(targetType, value.ToString());
            }
            return value;
        }
    }
}
