/*
 * Defines a Button subclass that takes its default look from a style keyed to its own type instead
 * of Button's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Custom_Controls
{
    public class circleButton : Button
    {
        static circleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(circleButton), new FrameworkPropertyMetadata(typeof(circleButton)));
        }
    }
}
