using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// A ListBox with rounded corners; its style is the theme style keyed to this type.
    /// </summary>
    public class roundedListBox : ListBox
    {
        static roundedListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(roundedListBox), new FrameworkPropertyMetadata(typeof(roundedListBox)));
        }
    }
}
