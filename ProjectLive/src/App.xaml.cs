using System.Diagnostics;
using System.Windows;
using Project_Live.Classes;
using Project_Live.Properties;

// The custom controls' default styles are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Project_Live
{
    /// <summary>
    /// Starts the server and restores the flight before the main window opens, and closes them
    /// down on exit.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The server settles the port here, before the views that read getServerIP are made
            // from StartupUri. Without administrator rights it shuts the app down.
            globalFields._controller.StartServer();
            // A flight is only restored after an update, which set IsUpdating before closing.
            globalFields.globalFlightVM.LoadSavedFlight();
            Settings.Default.IsUpdating = false;
        }

        /// <summary>
        /// Runs on every shutdown, including the one the updater starts.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            var flightVM = globalFields.globalFlightVM;
            flightVM.SaveFlight();
            flightVM.writeClosedText();
            flightVM.dataGetter?.closeConnection();
            globalFields._controller.StopServer();
            // An update downloaded by the update box but not started from it is installed now,
            // without starting the studio again.
            if (globalFields.updatePending && !Settings.Default.IsUpdating)
                Process.Start(Settings.Default.UpdatePath, "instantInstall doNotLaunch");
            base.OnExit(e);
        }
    }
}
