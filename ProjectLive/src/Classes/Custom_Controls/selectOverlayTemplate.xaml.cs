using System.Windows;
using Microsoft.Win32;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for selectOverlayTemplate.xaml.
    /// Asks for a new overlay's name, size and file, and whether it starts blank or from a
    /// downloaded template file. The fields are filled on OK.
    /// </summary>
    public partial class selectOverlayTemplate : Window
    {
        public string overlayName { get; set; }
        public int overlaySizeX { get; set; }
        public int overlaySizeY { get; set; }

        /// <summary>
        /// Full path of the overlay (.xml) file to create.
        /// </summary>
        public string overlayPath { get; set; }
        public bool usingBlankTemplate { get; set; }
        public string templatePath { get; set; }

        public selectOverlayTemplate()
        {
            InitializeComponent();
        }

        private void BrowseOverlayPath(object sender, RoutedEventArgs e)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "Overlay files | *.xml";
            fileDialog.FileName = NameTextBox.Text;
            if (fileDialog.ShowDialog() == true)
            {
                PathTextBox.Text = fileDialog.FileName;
            }
        }

        private void BrowseTemplatePath(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Overlay files | *.xml";
            if (fileDialog.ShowDialog() == true)
            {
                TemplatePathTextBox.Text = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Name and file are needed, and a template file unless the overlay starts blank.
        /// </summary>
        private void DialogOK(object sender, RoutedEventArgs e)
        {
            bool blank = BlankTemplateCheckbox.IsChecked == true;
            if (string.IsNullOrEmpty(NameTextBox.Text) || string.IsNullOrEmpty(PathTextBox.Text) || (!blank && string.IsNullOrEmpty(TemplatePathTextBox.Text)))
            {
                MessageBox.Show("Please enter the correct information.");
                return;
            }

            overlayName = NameTextBox.Text;
            overlaySizeX = (int)SizeXSelector.currentValue;
            overlaySizeY = (int)SizeYSelector.currentValue;
            overlayPath = PathTextBox.Text;
            usingBlankTemplate = blank;
            templatePath = TemplatePathTextBox.Text;
            DialogResult = true;
        }
    }
}
