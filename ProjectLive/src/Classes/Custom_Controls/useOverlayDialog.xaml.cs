using System.Windows;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for useOverlayDialog.xaml.
    /// Tells how the streaming software takes the overlay: the local server's /overlay/ address,
    /// or the exported page.
    /// </summary>
    public partial class useOverlayDialog : Window
    {
        public useOverlayDialog()
        {
            InitializeComponent();
            // The trailing slash lets the page's relative assets/ paths reach overlay/assets/.
            AddressTextBox.Text = globalFields.getServerIP() + "/overlay/";
        }

        private void CopyAddress(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(AddressTextBox.Text);
        }
    }
}
