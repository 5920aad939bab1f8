using System.Windows;

namespace IxmeRixStudioInstallerNew {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        /// <summary>
        /// Reads the command-line arguments before MainWindow opens: "instantInstall" (given by the studio's
        /// updater) installs without showing the window, "doNotLaunch" keeps the studio from starting afterwards.
        /// </summary>
        private void ApplicationStartup(object sender, StartupEventArgs e) {
            foreach (string arg in e.Args) {
                if (arg == "instantInstall") { globalVariables.instantInstallBool = true; }
                if (arg == "doNotLaunch") { globalVariables.doNotLaunchBool = true; }
            }
        }
    }
}
