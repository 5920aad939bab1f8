using System.Windows;
using Microsoft.Win32;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for overlayDialog.xaml.
    /// Edits an overlay's name, size and file. The boxes start from the values given, and the
    /// fields take the edited values on OK.
    /// </summary>
    public partial class overlayDialog : Window
    {
        public string name { get; set; }
        public int sizeX { get; set; }
        public int sizeY { get; set; }

        /// <summary>
        /// Full path of the overlay (.xml) file.
        /// </summary>
        public string filePath { get; set; }

        public overlayDialog(string name, int sizeX, int sizeY, string filePath)
        {
            InitializeComponent();
            NameTextBox.Text = name;
            SizeXSelector.currentValue = sizeX;
            SizeYSelector.currentValue = sizeY;
            PathTextBox.Text = filePath;
        }

        private void BrowseFilePath(object sender, RoutedEventArgs e)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "Overlay files | *.xml";
            fileDialog.FileName = PathTextBox.Text;
            if (fileDialog.ShowDialog() == true)
            {
                PathTextBox.Text = fileDialog.FileName;
            }
        }

        private void DialogOK(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(NameTextBox.Text) || string.IsNullOrEmpty(PathTextBox.Text))
            {
                MessageBox.Show("Please enter the correct information.");
                return;
            }

            name = NameTextBox.Text;
            sizeX = (int)SizeXSelector.currentValue;
            sizeY = (int)SizeYSelector.currentValue;
            filePath = PathTextBox.Text;
            DialogResult = true;
        }
    }
}
