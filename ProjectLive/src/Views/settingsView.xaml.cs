using System.Windows.Controls;

namespace Project_Live.Views
{
    /// <summary>
    /// The settings the studio reads while running, bound to Settings.Default.
    /// </summary>
    public partial class settingsView : UserControl
    {
        public settingsView()
        {
            InitializeComponent();
        }
    }
}
