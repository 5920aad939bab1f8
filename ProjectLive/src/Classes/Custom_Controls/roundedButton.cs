using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// A Button with rounded corners; its style is the theme style keyed to this type.
    /// </summary>
    public class roundedButton : Button
    {
        static roundedButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(roundedButton), new FrameworkPropertyMetadata(typeof(roundedButton)));
        }
    }
}
