using System.Windows;

namespace Project_Live
{
    /// <summary>
    /// Hosts the flight data, overlay editor, chatbot and settings views and the update box.
    /// Its handle is the one SimConnect posts to.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            OverlayEditorView.sizeChanged(e.NewSize.Width);
        }
    }
}
