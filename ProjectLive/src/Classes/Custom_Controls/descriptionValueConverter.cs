/*
 * Maps an element-type name to a fixed description for WPF binding: Convert casts the bound value
 * to string and returns the text for that name. ConvertBack throws, so bindings that use it must
 * be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Project_Live.Classes.Custom_Controls
{
    public class descriptionValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is a non-string object; a null value matches no
            // case and reaches the final return.
            switch((string)value)
            {
                // Matching is exact and case-sensitive, so the labels must match the bound names
                // character for character, including the space in "Landing Rate" and its absence
                // in "BrowserSource".
                case "Text":
                    // The two Environment.NewLine values leave a blank line between the two
                    // paragraphs.
                    return "This element displays a given series of characters within a set boundary. " + Environment.NewLine + Environment.NewLine 
                        + "The series of characters of characters is given by data received from the simulator, read by a specified file or from the user's own input.";
                case "Image":
                    return "This element displays an image within a set boundary. The image is given by a specified file by the user." 
                        + Environment.NewLine + Environment.NewLine 
                        + "NOTE: If you change the image file after exporting the overlay and want the updated image to appear on the it, you will have to export the overlay again.";
                case "BrowserSource":
                    return "This element displays data from a webpage within a set boundary where the former's URL is given by the user. It can be used to add alert boxes and widgets from third-party services.";
                case "Landing Rate":
                    return "This element displays the landing rate for a specified duration of time when the plane has touched down. " + Environment.NewLine + Environment.NewLine 
                        + "Its background is styled with a specified image, and its text is styled with basic text styles.";
                case "Progress Bar":
                    return "This element displays the progress of the flight in a progress bar whose colors are specified by the user.";
            }

            // Unknown names and null yield an empty string rather than null.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            // A two-way binding would hit this whenever the target pushes a value back.
            throw new NotImplementedException();
        }
    }
}
