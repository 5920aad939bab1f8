/*
 * Runs a WPF installer window that downloads a library archive, unpacks it into the fixed install
 * folder, writes the program files from embedded resources, creates shortcuts and an uninstall
 * registry entry, then launches the app or offers to. A fresh install starts from the Install
 * button. CheckIfInstalled may instead take the instant path, which compares the version in a
 * signature file with requiredLibVersion. On a match it rewrites the program files and launches at
 * once; otherwise it sets isUpdatingLibs and reruns the same download. That flag changes how
 * downloadLibs handles failure and success, and progress is reported through statusText, which
 * raises PropertyChanged.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.IO.Compression;

using System.Net;
using System.IO;

using System.Windows.Threading;

using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using IxmeRixStudioInstallerNew.Annotations;

namespace IxmeRixStudioInstallerNew {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged {
        /// <summary>
        /// Library version this installer expects; instantInstall compares it with the number
        /// stored at libSignaturePath and starts a library update on any mismatch, higher or lower.
        /// </summary>
        public const int requiredLibVersion = 5;
        private string _statusText ="Install size: 299MB";
        /// <summary>
        /// Set only by updateLibs; once true, downloadLibs launches the app on success and calls
        /// updateLibFailed on failure, instead of shutting down or showing the finished panel.
        /// </summary>
        private bool isUpdatingLibs = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setter passes its name explicitly to OnPropertyChanged, so each assignment from the
        /// download callbacks raises one change notification.
        /// </summary>
        public string statusText {
            get { return _statusText; }
            set { _statusText = value; OnPropertyChanged("statusText"); }
        }



        /// <summary>
        /// Fallback total for progress when the server reports no size, in the same thousand-byte
        /// units as the received count in downloadLibs.
        /// </summary>
        public double givenDownloadSize {
            get {return 83962; }
        }
        public string downloadUri {
            get { return "https://downloads.example/libs/studiolibs.zip?dl=1"; }
        }
        public string downloadPath {
            get { return @"C:\TORVOLIA Software\Installer Temporary Files\studiolibs.zip"; }
        }
        public string installPath {
            get { return @"C:\TORVOLIA Software\IxmeRix Studio"; }
        }
        public string exePath {
            get { return installPath + @"\ixmerixstudio.exe"; }
        }
        public string icoPath {
            get { return installPath + @"\projectliveicon.ico"; }
        }
        public string uninstallPath {
            get { return @"C:\TORVOLIA Software\Uninstalls\ixmerixstudiouninstaller.exe"; }
        }
        public string manualPath {
            get { return installPath + @"\User Manual.pdf"; }
        }
        public string landingRatePath {
            get { return installPath + @"\landing.png"; }
        }
        public string songRequestPath {
            get { return installPath + @"\Songrequest"; }
        }
        public string songRequestSitePath {
            get { return installPath + @"\Songrequest\index.html"; }
        }
        public string appVersion {
            get { return "0.1.9.3.3"; }
        }


        public string scriptPath {
            get {return installPath + @"\Preview\projectlive.js"; }
        }
        public string airportsPath {
            get { return installPath + @"\airportsExtra.csv"; }
        }
        public string managedDllPath {
            get { return installPath + @"\Microsoft.FlightSimulator.SimConnect.dll"; }
        }
        public string simconnectPath {
            get { return installPath + @"\SimConnect.dll"; }
        }



        public MainWindow() {
            InitializeComponent();
            // The license resource is a string, so it is turned into bytes with the system default
            // encoding and then loaded into the rich text box as RTF.
            MemoryStream stream = new MemoryStream(System.Text.Encoding.Default.GetBytes(IxmeRixStudioInstallerNew.Properties.Resources.studiolicense));
            LicenseRichTextBox.Selection.Load(stream, System.Windows.DataFormats.Rtf);
        }
        private void MoveWindow(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            DragMove();
        }
        private void ClickClose(object sender, RoutedEventArgs e) {
            Application.Current.Shutdown();
        }
        private void ClickMinimize(object sender, RoutedEventArgs e) {
            WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Starts the library download and returns at once; extraction, copying, extractExe and the
        /// final launch or finished panel all run later in the DownloadFileCompleted handler.
        /// </summary>
        private void downloadLibs() {
            if (isUpdatingLibs) { InstallText.Text = "Downloading update - please wait..."; }
            
            InstallButton.Visibility = Visibility.Hidden;

            statusText = "Initializing Libraries Download";
            tryCreateDirectory(@"C:\TORVOLIA Software\Installer Temporary Files");
            var tempFolder = @"C:\TORVOLIA Software\Installer Temporary Files\ProjectLiveLibs";
            // A leftover extraction folder from an earlier run is removed first, since
            // ExtractToDirectory throws when a target file already exists.
            if (System.IO.Directory.Exists(tempFolder)) {
               Directory.Delete(tempFolder, true);
            }

            tryCreateDirectory(tempFolder);
            WebClient client = new WebClient();
            client.DownloadFileAsync(new Uri(downloadUri), downloadPath);
            client.DownloadProgressChanged += (o, e) => {
                // Both counts are divided by 1000, so they are in thousands of bytes; 2,500,000 of
                // 5,000,000 bytes gives 2500 and 5000, shown as "2.5MB of 5MB ... (50%)".
                var bytesIn = (e.BytesReceived/1000);
                var totalBytes = (e.TotalBytesToReceive/1000);
                string percentage;
                // This local shadows the property, so the final assignment goes through
                // this.statusText to raise the notification once per progress event.
                string statusText;
                if (e.TotalBytesToReceive > 1) { // Some hosts don't give us a total-size..
                    percentage = (Math.Round((double)bytesIn/totalBytes*100)).ToString() + "%";
                    statusText = ((Math.Round(bytesIn/1000.0, 1)).ToString() + "MB of " + (Math.Round(totalBytes / 1000.0, 1)).ToString() + "MB of libraries downloaded (" +  percentage + ")");
                } else {
                    // Without a total, givenDownloadSize is the denominator; 41981 received gives
                    // 50% and "42MB of 84MB" after rounding to one decimal.
                    percentage = (Math.Round(bytesIn / givenDownloadSize * 100)).ToString() + "%";
                    statusText = ((Math.Round(bytesIn / 1000.0, 1)).ToString() + "MB of " + (Math.Round(givenDownloadSize / 1000.0, 1)).ToString() + "MB of libraries downloaded (" + percentage + ")");
                }
                this.statusText = statusText;
            };
            client.DownloadFileCompleted += (o, e) => {
                // The client is disposed whether the download succeeded, failed or was cancelled.
                client.Dispose();
                if (e.Cancelled || e.Error != null) {
                    statusText = "Download failed";
                    InstallButton.Visibility = Visibility.Hidden;

                    // For a first install a failed download only changes the status text; during
                    // an update the failure panel is also shown.
                    if (isUpdatingLibs) { updateLibFailed(); }
                } else {
                
                    statusText = "Extracting libraries (this may take some time)";
                    System.Threading.Thread.Sleep(1);
                    try {
                        // The archive is unzipped into the temp folder, merged into the install
                        // folder, and the temp copy is removed. Any exception here shuts down a
                        // first install or reports a failed update, and the later steps are
                        // skipped.
                        ZipFile.ExtractToDirectory(downloadPath, tempFolder);
                        Copy(tempFolder, installPath);
                        Directory.Delete(tempFolder, true);
                    } catch (Exception) {
                        MessageBox.Show("Unable to extract the necessary libraries. Please restart your computer, preferably disable your antivirus and retry the installation.");
                        if (!isUpdatingLibs) {
                            Application.Current.Shutdown();
                        } else {
                            updateLibFailed();
                        }
                        return;
                    }
                    // Program files, shortcuts and the registry entry are written only after the
                    // libraries are in place.
                    extractExe();
                    statusText = "Successfully Installed";
                    // An update launches the app and exits; a first install shows the finished
                    // panel and leaves the choice to the user.
                    if (isUpdatingLibs) { 
                        Launch(); 
                    } else {
                        InstallButton.Visibility = Visibility.Collapsed;
                        FinishedStackPanel.Visibility = Visibility.Visible;
                    }
                }
            };
        }
        /// <summary>
        /// Recursively mirrors sourceDir into targetDir, creating folders as needed and overwriting
        /// same-named files; files found only in targetDir are left alone.
        /// </summary>
        private void Copy(string sourceDir, string targetDir) {
            Directory.CreateDirectory(targetDir);

            foreach (var file in Directory.GetFiles(sourceDir))
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);

            foreach (var directory in Directory.GetDirectories(sourceDir))
                Copy(directory, Path.Combine(targetDir, Path.GetFileName(directory)));
        }
        /// <summary>
        /// Creates the folder if it is missing and ignores any failure, so a problem only shows up
        /// when a later write into that folder throws.
        /// </summary>
        private void tryCreateDirectory(string newDirectory) {
            if (!Directory.Exists(newDirectory)) {
                try { Directory.CreateDirectory(newDirectory); } catch (Exception) { }
            }
        }
        #region OnPropertyChanged
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        private void GoToPreInstall(object sender, RoutedEventArgs e) {
            MasterTabControl.SelectedIndex = 1;
        }
        /// <summary>
        /// Hides the failed-update panel so a retry starts from a clean view, then begins the
        /// download.
        /// </summary>
        private void Install(object sender, RoutedEventArgs e) {
            FailedUpdateStackPanel.Visibility = Visibility.Hidden;
            downloadLibs();
        }

        /// <summary>
        /// Writes each embedded resource to its fixed path, overwriting any existing files. It then
        /// creates desktop and Start Menu shortcuts through the Windows Script Host and registers
        /// the uninstall entry. The instant path calls this directly, so program files are
        /// refreshed without touching the libraries.
        /// </summary>
        private void extractExe() {
            InstallButton.Visibility = Visibility.Hidden;

            tryCreateDirectory(@"C:\TORVOLIA Software");
            tryCreateDirectory(installPath);
            tryCreateDirectory(@"C:\TORVOLIA Software\Uninstalls");
            tryCreateDirectory(installPath + @"\Preview");
            tryCreateDirectory(songRequestPath);

            File.WriteAllBytes(exePath, IxmeRixStudioInstallerNew.Properties.Resources.Project_Live);
            File.WriteAllText(scriptPath, IxmeRixStudioInstallerNew.Properties.Resources.projectlive);
            File.WriteAllText(airportsPath, IxmeRixStudioInstallerNew.Properties.Resources.airportsExtra);
            File.WriteAllBytes(uninstallPath, IxmeRixStudioInstallerNew.Properties.Resources.IxmeRixStudioUninstaller);
            File.WriteAllBytes(manualPath, IxmeRixStudioInstallerNew.Properties.Resources.User_Manual);
            File.WriteAllText(songRequestSitePath, IxmeRixStudioInstallerNew.Properties.Resources.index);
            IxmeRixStudioInstallerNew.Properties.Resources.landing.Save(landingRatePath);

            IWshRuntimeLibrary.WshShell windowsShell = new IWshRuntimeLibrary.WshShell();
            var desktopLocation = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // CreateShortcut only builds the shortcut object; nothing is written until Save, which
            // creates or replaces the .lnk file.
            IWshRuntimeLibrary.IWshShortcut desktopShortcut = (IWshRuntimeLibrary.IWshShortcut)windowsShell.CreateShortcut(desktopLocation + @"\IxmeRix Studio.lnk");
            desktopShortcut.TargetPath = exePath;
            desktopShortcut.WorkingDirectory = installPath;
            desktopShortcut.Save();

            var startMenuLocation = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
            IWshRuntimeLibrary.IWshShortcut startMenuShortcut = (IWshRuntimeLibrary.IWshShortcut)windowsShell.CreateShortcut(startMenuLocation + @"\IxmeRix Studio.lnk");
            startMenuShortcut.TargetPath = exePath;
            startMenuShortcut.WorkingDirectory = installPath;
            startMenuShortcut.Save();

            // The registry entry only stores icoPath; the icon file itself is written right after
            // this call.
            finishInstallation();

            using (var fs = new FileStream(icoPath, FileMode.Create)) {
                IxmeRixStudioInstallerNew.Properties.Resources.projectliveicon.Save(fs);

            }
        }
        public static byte[] ImageToByte(System.Windows.Controls.Image img) {
            System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }
        /// <summary>
        /// Creates or opens the product's key under the machine-wide Uninstall list, so Windows
        /// shows the app among installed programs with its version, location and uninstaller.
        /// Opening the parent key for writing needs administrator rights.
        /// </summary>
        private void finishInstallation() {
            string keyName = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
            string subKeyName = "IxmeRix Studio";
            RegistryKey key;
            key = Registry.LocalMachine.OpenSubKey(keyName, true);
            RegistryKey sk;
            sk = key.CreateSubKey(subKeyName);
            sk.SetValue("DisplayName", subKeyName, RegistryValueKind.String);
            sk.SetValue("Publisher", "LorraDor", RegistryValueKind.String);
            sk.SetValue("DisplayIcon", icoPath, RegistryValueKind.String);
            sk.SetValue("DisplayVersion", appVersion, RegistryValueKind.String);
            // InstallDate is stored as a yyyyMMdd string, the form Windows reads for this value.
            sk.SetValue("InstallDate", DateTime.Now.ToString("yyyyMMdd"), RegistryValueKind.String);
            sk.SetValue("InstallLocation", installPath, RegistryValueKind.String);
            sk.SetValue("UninstallString", uninstallPath, RegistryValueKind.String);
            sk.Close();
            key.Close();
            tryCreateDirectory(installPath + @"\Preview");
            tryCreateDirectory(installPath + @"\Overlays");
        }


        private void LaunchApp(object sender, RoutedEventArgs e) {
            Launch();
        }
        /// <summary>
        /// The global flag can suppress the launch, but the installer shuts down in either case.
        /// </summary>
        private void Launch() {

            if (!globalVariables.doNotLaunchBool) {
                Process.Start(new ProcessStartInfo() { WorkingDirectory = installPath, FileName = exePath});
            }
            Application.Current.Shutdown();
        }

        private void ExitApp(object sender, RoutedEventArgs e) {
            Application.Current.Shutdown();
        }


        /* Below is for instant installation */
        private void CheckIfInstalled(object sender, RoutedEventArgs e) {

            // Either the instant-install flag or an existing executable skips the wizard and goes
            // to instantInstall; otherwise ShowInTaskbar is set for a normal install.
            if (globalVariables.instantInstallBool  || File.Exists(exePath)) {
                instantInstall();
            } else {
                this.ShowInTaskbar = true;
            }
        }
        public string libSignaturePath {
            get { return installPath + @"\libsignature.txt"; }
        }
        public void instantInstall() {
            // First check if libraries are installed..
            int installedLibVersion = 1;
            // Without a signature file the version counts as 1, which differs from
            // requiredLibVersion and forces a library download. The file must hold a plain
            // integer, or Convert.ToInt32 throws.
            if (File.Exists(libSignaturePath)) {
                installedLibVersion = Convert.ToInt32(File.ReadAllText(libSignaturePath));
            }

            if ((requiredLibVersion != installedLibVersion)) {
                updateLibs();
            } else {
                // With current libraries, the window hides, the program files are rewritten and
                // the app starts, all on the calling thread with short pauses between steps.
                this.Hide();
                System.Threading.Thread.Sleep(100);
                extractExe();
                System.Threading.Thread.Sleep(100);
                Launch();
                System.Threading.Thread.Sleep(100);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Puts downloadLibs into update mode and switches to the install tab before starting, so
        /// the progress text is visible.
        /// </summary>
        public void updateLibs() {
            isUpdatingLibs = true;
            ShowInTaskbar = true;
            MasterTabControl.SelectedIndex = 1;
            downloadLibs();
        }

        /// <summary>
        /// Replaces the install button with the failure panel; Install hides this panel again when
        /// the user retries.
        /// </summary>
        public void updateLibFailed() {
            statusText = "Failed to extract libaries (your current version has not been affected)";
            InstallText.Text = "Failed to update";
            InstallButton.Visibility = Visibility.Collapsed;
            FailedUpdateStackPanel.Visibility = Visibility.Visible;
        }
    }
}
