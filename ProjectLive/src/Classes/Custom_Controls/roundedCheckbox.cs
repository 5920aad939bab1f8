using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// A CheckBox with rounded corners; its style is the theme style keyed to this type.
    /// </summary>
    public class roundedCheckbox : CheckBox
    {
        static roundedCheckbox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(roundedCheckbox), new FrameworkPropertyMetadata(typeof(roundedCheckbox)));
        }
    }
}
