using System.Windows;
using System.Windows.Controls;
using Project_Live.Classes;

namespace Project_Live.Views
{
    /// <summary>
    /// Flight entry, live values, airport database update and MSFS setup, bound to the shared
    /// flight data view model.
    /// </summary>
    public partial class flightDataView : UserControl
    {
        public flightDataView()
        {
            InitializeComponent();
            DataContext = globalFields.globalFlightVM;
        }

        /// <summary>
        /// Copies SimConnect from the chosen SDK folder into the application folder.
        /// </summary>
        private void ChooseSdkFolder(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Choose the MSFS SDK folder";
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                if (!globalFields.globalFlightVM.setUpMsfs(dialog.SelectedPath))
                {
                    MessageBox.Show("SimConnect could not be copied from " + dialog.SelectedPath + ". Choose the SDK folder that holds lib\\SimConnect.dll.");
                }
            }
        }
    }
}
