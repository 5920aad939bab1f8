using Project_Live.Properties;
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Net.NetworkInformation;
using System.Timers;
using System.Diagnostics;
using Microsoft.Win32;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for UpdateBox.xaml
    /// </summary>
    public partial class UpdateBox : UserControl
    {
        /// <summary>
        /// Raised by StartInstaller just before the installer runs and the app shuts down.
        /// </summary>
        public EventHandler UpdatingApp;

        private Uri VersionUri = new Uri("https://updates.example/ixmerixstudioversion.txt"),
            InstallerUri = new Uri("https://updates.example/ixmerixstudioinstaller.exe");

        /// <summary>
        /// Read once at construction; StartInstaller checks and runs this same path, so a later
        /// settings change has no effect on this instance.
        /// </summary>
        private string DownloadPath = Settings.Default.UpdatePath;

        public bool DownloadCompleted { get; set; }
        public bool DownloadFailed { get; set; }
        public bool NoUpdates { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Elapsed fires every 600 ms on a thread-pool thread, which is why Rotate goes through the
        /// Dispatcher.
        /// </summary>
        private System.Timers.Timer rotateIconTimer = new System.Timers.Timer(600);

        public UpdateBox()
        {
            // With the legacy updater setting on, this returns before InitializeComponent, so no
            // named elements exist, the timer never starts and no check runs.
            if (Settings.Default.UseLegacyUpdater) return;

            InitializeComponent();

            rotateIconTimer.Elapsed += new ElapsedEventHandler(Rotate);
            rotateIconTimer.Start();

            //if we have network access, check for updates
            if (NetworkInterface.GetIsNetworkAvailable()) CheckForUpdates();
        }

        private void Rotate(Object sender, ElapsedEventArgs e)
        {
            // Dispatcher.Invoke throws TaskCanceledException if the call is aborted, e.g. while
            // the app shuts down; it is swallowed so the timer thread does not crash.
            try
            {
                //have to do this to get back onto the main UI thread, otherwise it crashes when animates
                Dispatcher.Invoke(() =>
                {
                    BeginStoryboard((Storyboard)Resources["RotateIcon"]);
                });
            }
            catch(TaskCanceledException)
            {

            }
        }

        /// <summary>
        /// Touches UI elements directly, so it must run on the UI thread.
        /// </summary>
        private async void failedCheckUpdate()
        {
            StatusTextBlock.Text = "Failed to check for updates";

            rotateIconTimer.Stop();

            // Set even on failure so that hover shows the box and a click re-checks through
            // ReCheckUpdates.
            NoUpdates = true;

            //show text on screen for 2.5 seconds
            await Task.Delay(2500);

            //hiding the box now we don't have mouse over button
            if (!this.IsMouseOver)
                BeginStoryboard((Storyboard)Resources["HideBox"]);

            ToolTip = "Check for updates";
        }

        
        public void CheckForUpdates()
        {
            //set the rotating icon
            try
            {
                //have to do this to get back onto the main UI thread, otherwise it crashes when animates
                Dispatcher.Invoke(() =>
                {
                    BeginStoryboard((Storyboard)Resources["RotateIcon"]);
                });
            }
            catch(TaskCanceledException)
            {

            }

            //if no internet, return
            if(!NetworkInterface.GetIsNetworkAvailable())
            {
                failedCheckUpdate();

                return;
            }

            //check for version
            WebClient client = new WebClient();
            client.DownloadStringAsync(VersionUri);
            client.DownloadStringCompleted += async (o, e) =>
            {
                try
                {
                    // Reading Result throws if the download failed or was cancelled, which routes
                    // every error to the failure message.
                    Version = e.Result;
                }
                catch(Exception)
                {
                    failedCheckUpdate();

                    return;
                }

                //check if its a new version
                if (e.Result != Settings.Default.ApplicationVersion)
                {
                    // The installer download starts at once, without asking the user.
                    DownloadInstaller();
                }
                else
                {
                    //there are no updates
                    StatusTextBlock.Text = "No updates found";

                    //stop the rotating icon
                    rotateIconTimer.Stop();

                    NoUpdates = true;

                    //show text on screen for 2.5 seconds
                    await Task.Delay(2500);

                    //hiding the box now we don't have mouse over button
                    if (!this.IsMouseOver)
                        BeginStoryboard((Storyboard)Resources["HideBox"]);

                    ToolTip = "Check for updates";
                }
            };
        }

        public void ReCheckUpdates()
        {
            //reset the style of the background box
            ((SolidColorBrush)MainContainer.Background).Color = Color.FromArgb(10, 255, 255, 255);

            // Cleared so the mouse handlers do nothing again while this check runs.
            NoUpdates = false;

            ToolTip = null;

            StatusTextBlock.Text = "Checking for updates";

            rotateIconTimer.Start();

            BeginStoryboard((Storyboard)Resources["ShowBox"]);

            CheckForUpdates();
        }

        /// <summary>
        /// Calling this method will start downloading the latest update to a default directory
        /// </summary>
        public void DownloadInstaller()
        {
            double percentageDouble = 0;

            //create the directories if they are not there
            tryCreateDirectory(@"C:\TORVOLIA Software");
            // Failures are ignored here; the download itself then fails and shows the retry state.
            tryCreateDirectory(@"C:\TORVOLIA Software\Installer Temporary Files");

            //try to download the installer
            WebClient client = new WebClient();
            client.DownloadFileAsync(InstallerUri, DownloadPath);

            client.DownloadProgressChanged += (o, e) =>
            {
                // Avoids dividing by zero when no total size is reported.
                if (e.TotalBytesToReceive != 0)
                {
                    percentageDouble = (double)e.BytesReceived / e.TotalBytesToReceive;

                    // E.g. 512 of 2048 bytes gives "25%" and a bar width of 62.5 out of 250.
                    string percentage = Math.Round(Convert.ToDecimal(((double)e.BytesReceived) / e.TotalBytesToReceive * 100)) + "%";

                    StatusTextBlock.Text = "Updating to " + Version + " (" + percentage + ")";

                    // 250 is the width of a full bar.
                    ProgressBarGrid.Width = (((double)e.BytesReceived) / e.TotalBytesToReceive) * 250;
                }
            };

            client.DownloadFileCompleted += (o, e) =>
            {
                rotateIconTimer.Stop();

                // The bar is filled whether the download succeeded or failed.
                ProgressBarGrid.Width = 250;

                //an error occured or the download was cancelled, show cross
                if (e.Error != null || e.Cancelled)
                {
                    //animate to show the cross icon, and hide tick
                    BeginStoryboard((Storyboard)Resources["UpdateFailed"]);

                    // From now on a click calls RetryInstall instead of doing nothing.
                    DownloadFailed = true;

                    StatusTextBlock.Text = "Update failed. Click to retry.";

                    return;
                }

                StatusTextBlock.Text = "Update ready! Click to install.";

                try
                {
                    //see above
                    Dispatcher.Invoke(() =>
                    {
                        //animate to show greeny colour, and tick icon
                        BeginStoryboard((Storyboard)Resources["UpdateReady"]);

                        // From now on a click starts the installer.
                        DownloadCompleted = true;
                        globalFields.updatePending = true;
                    });
                }
                catch (TaskCanceledException)
                {

                }
            };
        }

        /// <summary>
        /// After calling this the program will be shut down.
        /// Application will be installed silently.
        /// No way to stop this.
        /// </summary>
        public void StartInstaller()
        {
            //firstly, check that the installer exists
            if (!File.Exists(DownloadPath))
                throw new Exception("Tried to start update installer but could not find it");

            //invoke update started event handler
            UpdatingApp?.Invoke(this, new EventArgs());

            //setting isUpdating to true avoids apps crashing when closed & new update is waiting
            Settings.Default.IsUpdating = true;

            //then run it
            Process.Start(DownloadPath, "instantInstall");

            //now close it
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Retrys the download
        /// </summary>
        public void RetryInstall()
        {
            rotateIconTimer.Start();
            BeginStoryboard((Storyboard)Resources["RetryUpdate"]);
            DownloadInstaller();

            // Cleared only after the new download has been started.
            DownloadFailed = false;
        }

        /// <summary>
        /// Tries to create the directory with specified path, 
        /// but will do nothing if it already exists or doesn't have permission
        /// </summary>
        /// <param name="newDirectory">File path on computer</param>
        private void tryCreateDirectory(string newDirectory)
        {
            if (Directory.Exists(newDirectory)) return;

            try
            {
                Directory.CreateDirectory(newDirectory);
            }
            catch (Exception)
            {
                //wasn't able to create directory
            }
        }

        /// <summary>
        /// NoUpdates takes priority here; the other states only tint the button background.
        /// </summary>
        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            //no update ready, just checking for update / latest version
            if (!DownloadCompleted && !DownloadFailed && !NoUpdates) return;

            if(NoUpdates)
            {
                ((SolidColorBrush)MainContainer.Background).Color = Color.FromArgb(20, 255, 255, 255);

                BeginStoryboard((Storyboard)Resources["ShowBox"]);

                return;
            }

            ((SolidColorBrush)ButtonBackground.Background).Color = Color.FromArgb(20, 255, 255, 255);
        }

        private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //no update ready, just checking for update / latest version
            if (!DownloadCompleted && !DownloadFailed && !NoUpdates) return;

            if (NoUpdates)
            {
                ((SolidColorBrush)MainContainer.Background).Color = Color.FromArgb(30, 255, 255, 255);

                return;
            }

            ((SolidColorBrush)ButtonBackground.Background).Color = Color.FromArgb(40, 255, 255, 255);
        }

        private void UserControl_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //no update ready, just checking for update / latest version
            if (!DownloadCompleted && !DownloadFailed && !NoUpdates) return;

            //reset the style of the background box
            if (NoUpdates)
            {
                ((SolidColorBrush)MainContainer.Background).Color = Color.FromArgb(20, 255, 255, 255);
            } else
            {
                ((SolidColorBrush)ButtonBackground.Background).Color = Color.FromArgb(20, 255, 255, 255);
            }

            //if update is ready, start installer
            if (DownloadCompleted)
            {
                // Checked first, so a completed download wins over any other flag that is also
                // set.
                StartInstaller();

                return;
            }

            //if update failed
            if (DownloadFailed)
            {
                // Only reached when no download has completed.
                RetryInstall();

                return;
            }

            //if there were no updates, re-check for updates
            if(NoUpdates)
            {
                ReCheckUpdates();
            }
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            //no update ready, just checking for update / latest version
            if (!DownloadCompleted && !DownloadFailed && !NoUpdates) return;

            //reset the style of the background box
            if(NoUpdates)
            {
                ((SolidColorBrush)MainContainer.Background).Color = Color.FromArgb(10, 255, 255, 255);

                //hide the entire box because we aren't showing loading anymore
                BeginStoryboard((Storyboard)Resources["HideBox"]);

                return;
            }
            ((SolidColorBrush)ButtonBackground.Background).Color = Color.FromArgb(00, 255, 255, 255);
        }
    }
}
