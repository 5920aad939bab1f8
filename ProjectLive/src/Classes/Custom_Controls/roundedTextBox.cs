using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// A TextBox with rounded corners; its style is the theme style keyed to this type.
    /// </summary>
    public class roundedTextBox : TextBox
    {
        static roundedTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(roundedTextBox), new FrameworkPropertyMetadata(typeof(roundedTextBox)));
        }
    }
}
