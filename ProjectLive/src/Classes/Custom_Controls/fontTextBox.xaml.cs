using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for fontTextBox.xaml.
    /// Shows a font as fontSelector writes it, "style weight family stretch" (for example
    /// "Normal 400 Arial Normal"), and opens fontSelector on it when clicked.
    /// </summary>
    public partial class fontTextBox : UserControl
    {
        /// <summary>
        /// Registered under the CLR property name so bindings line up with selectedFont.
        /// </summary>
        public static readonly DependencyProperty SelectedFontProperty = DependencyProperty.Register(
            "selectedFont", typeof(string), typeof(fontTextBox), new PropertyMetadata(null));

        public string selectedFont
        {
            get { return (string)GetValue(SelectedFontProperty); }
            set { SetValue(SelectedFontProperty, value); }
        }

        public fontTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chosen font is taken only on OK; closing or cancelling the dialog keeps the current
        /// one.
        /// </summary>
        private void SelectFont(object sender, MouseButtonEventArgs e)
        {
            fontSelector dialog = new fontSelector(selectedFont);
            if (dialog.ShowDialog() == true)
            {
                selectedFont = dialog.fontCssFormat;
            }
        }
    }
}
