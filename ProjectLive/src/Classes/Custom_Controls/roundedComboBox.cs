using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// A ComboBox with rounded corners; its style is the theme style keyed to this type.
    /// </summary>
    public class roundedComboBox : ComboBox
    {
        static roundedComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(roundedComboBox), new FrameworkPropertyMetadata(typeof(roundedComboBox)));
        }
    }
}
