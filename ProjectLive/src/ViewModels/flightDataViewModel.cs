/*
 * Holds the live flight state that bound views show and that is pushed onward as one text record.
 * A timer polls the selected simulator data getter. setData turns each sample into formatted
 * strings, and sendDataToLocalHost joins them into a delimited record for
 * globalFields._controller. A flight is entered through preDep, preArr and preCallsign, whose
 * setters look the codes up in an airport dictionary built from a local CSV; setFlight or
 * applyFlightData then copies them into the active dep, arr and coordinates. Text files in the
 * AppLink folder carry the flight out and, when sharing is on, bring one in, while a second timer
 * refreshes the METAR text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Project_Live.Annotations;
using Project_Live.Classes;
using Project_Live.Classes.SimDataGetters;
using Project_Live.Classes.Types;
using Project_Live.Models;
using Project_Live.Properties;

namespace Project_Live.ViewModels
{
    /// <summary>
    /// Every bindable property raises PropertyChanged from its setter, even when the value is
    /// unchanged. Many setters run on the updateTimer's thread-pool thread as well as on the UI
    /// thread.
    /// </summary>
    public class flightDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Calls updateData on a thread-pool thread every Settings.Default.FlightDataInterval
        /// milliseconds. SettingsChanged keeps the interval in step with that setting.
        /// </summary>
        public Timer updateTimer;
        /// <summary>
        /// Static, so all instances share one field; it refreshes the METAR every 7,200,000 ms,
        /// which is two hours.
        /// </summary>
        private static Timer metarTimer;
        private static Timer connectTimer;

        private string _altitude;
        private string _heading;
        private string _groundSpeed;
        private string _airSpeed;
        private string _vSpeed;
        private string _planeLat;
        private string _planeLong;
        private string _preDep;
        private string _preArr;
        private string _preCallsign;
        private string _dep;
        private string _arr;
        /// <summary>
        /// Fraction of the route already covered, from 0 to 1, as returned by getFlightPercent and
        /// used by setMetar to pick an airport.
        /// </summary>
        private double _flightPercentDouble;
        private string _depName;
        private string _arrName;
        /// <summary>
        /// Great-circle length of the whole route in nautical miles, set by setFlight; 0 marks
        /// departure and arrival at the same place.
        /// </summary>
        private double _distanceNm;
        /// <summary>
        /// Great-circle distance from the aircraft's latest position straight to the arrival
        /// airport, recomputed on every connected tick.
        /// </summary>
        private double _dtgNm;
        private string _distance;
        private string _dtg;
        private string _flightPercent;
        private string _eta;
        private string _ttg;
        private string _fps;
        private string _vas;
        private string _simTime;
        private string _realTime;
        private string _metar;
        private string _aircraftType;
        private bool _isConnected;
        private bool _isFlightSet;
        /// <summary>
        /// Raised by setFlight once a new flight has been copied into dep, arr and the coordinates.
        /// </summary>
        public EventHandler UpdateFlight;
        /// <summary>
        /// Raised on each connected tick while a flight is set, before that tick's distance and
        /// percentage are worked out.
        /// </summary>
        public EventHandler FlightProgressChanged;
        private ISimDataGetter _dataGetter;
        private int _preCruise = 2000;
        /// <summary>
        /// Read once at construction, so a later change to the NotConnectedText setting does not
        /// change this starting value.
        /// </summary>
        private string _callsign = Settings.Default.NotConnectedText;
        /// <summary>
        /// Latest values read from the shared AppLink files; the prev copies below let updateData
        /// react only when one of them changes.
        /// </summary>
        private string sharedDep = "";
        private string sharedArr = "";
        private string sharedCallsign = "";
        private string flyChronoActive = "false";
        private string prevSharedDep = "";
        private string prevSharedArr = "";
        private string prevSharedCallsign = "";
        private string prevFlyChronoActive = "false";
        private RelayCommand _applyFlightDataCommand;
        private RelayCommand _updateAirportsCommand;
        /// <summary>
        /// Nothing here changes it, so both commands always report that they can run.
        /// </summary>
        private bool _canExecute = true;
        /// <summary>
        /// Button text that updateAirports replaces with download progress and the final result.
        /// </summary>
        private string _dataPercentText = "Update Airport Database";
        /// <summary>
        /// Downloaded whole by updateAirports. Its rows must keep the column order that buildDict
        /// reads: code at index 1, name at 3, latitude at 4 and longitude at 5.
        /// </summary>
        private const string dataUrl = "https://ourairports.com/data/airports.csv";
        /// <summary>
        /// Latched true by setData once the aircraft is above cruise and airborne, so the ETA keeps
        /// showing after it descends below cruise. setFlight clears it only when the current
        /// altitude is below cruise.
        /// </summary>
        public bool hasReachedCruise;
        /// <summary>
        /// Read by buildDict from the constructor, so this file must exist before the view model is
        /// built; StreamReader throws on a missing file.
        /// </summary>
        private const string airportDbLoc = "C:\\TORVOLIA Software\\IxmeRix Studio\\airports.csv";
        // Airports the installer adds to the downloaded list.
        private const string airportExtraLoc = "C:\\TORVOLIA Software\\IxmeRix Studio\\airportsExtra.csv";
        /// <summary>
        /// Used only by updateAirports, which disposes it and makes a new one per download;
        /// setMetar makes its own local client.
        /// </summary>
        private WebClient wc = new WebClient();
        /// <summary>
        /// Keys are upper-cased codes from the CSV's second column. A later row with the same code
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<string, airport> airports = new Dictionary<string, airport>();
        /// <summary>
        /// Checks the disk on every read and is true only when both SimConnect DLLs are in the
        /// application's base folder.
        /// </summary>
        public bool isMsfsSetup
        {
            get
            {
                string ixmeRixPath = AppDomain.CurrentDomain.BaseDirectory; 
                bool ManagedHasInterface = File.Exists(ixmeRixPath + "Microsoft.FlightSimulator.SimConnect.dll");
                bool MSFSHasInterface = File.Exists(ixmeRixPath + "SimConnect.dll");
                return ManagedHasInterface && MSFSHasInterface;
            }
        }

        /// <summary>
        /// Sets up MSFS stuff
        /// </summary>
        /// <param name="SDKDirectory">SDK directory for MSFS stuff</param>
        /// <returns>True is completed, false if failed.</returns>
        public bool setUpMsfs(string SDKDirectory)
        {
            string ixmeRixPath = AppDomain.CurrentDomain.BaseDirectory; 
            // The native DLL comes from lib and the managed wrapper from lib\managed under the
            // given SDK folder.
            string MSFSInterfacePath = SDKDirectory + "\\lib\\";
            string MSFSInterfaceFilePath = MSFSInterfacePath + "SimConnect.dll";
            string ManagedInterfaceFilePath = MSFSInterfacePath + "managed\\Microsoft.FlightSimulator.SimConnect.dll";

            // Both copies are tried even when the first fails. Either one failing makes the whole
            // setup report false.
            bool MSFSCopy = copyFile(MSFSInterfaceFilePath, ixmeRixPath);
            bool ManagedCopy = copyFile(ManagedInterfaceFilePath, ixmeRixPath);
            if (!MSFSCopy || !ManagedCopy)
            {
                return false;
            }
            // Tells bindings to read isMsfsSetup again; its getter then finds the copied files.
            OnPropertyChanged("isMsfsSetup");
            return true;
        }

        /// <summary>
        /// Copies a file from its directory to a new directory
        /// </summary>
        /// <param name="ogFileName">Original FULL file path INCLUDING FILE EXTENSIONS</param>
        /// <param name="toDirec">New directory (without file name)</param>
        /// <returns>True or false depending on success</returns>
        private static bool copyFile(string ogFileName, string toDirec)
        {
            try
            {
                // Adds the separator so the file name can be appended directly.
                if (!toDirec.EndsWith("\\"))
                { toDirec += "\\"; }
                string fileName = Path.GetFileName(ogFileName);
                // The two-argument File.Copy throws when the target already exists. The catch
                // turns that and every other error into false, so running setUpMsfs again after it
                // worked returns false.
                File.Copy(ogFileName, toDirec + fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Order matters: dataGetter is chosen before the timers start, and buildDict fills the
        /// dictionary before any preDep or preArr setter can look an airport up.
        /// </summary>
        public flightDataViewModel()
        {
            // 0 selects FSUIPCDataGetter and 1 selects MSFSDataGetter once setUpMsfs has put the
            // SimConnect files beside the exe (it takes effect after a restart). Any other value, or
            // 1 before that setup, leaves dataGetter null, and every tick then ends in the catch in
            // updateData.
            switch (Settings.Default.ConnectionType)
            {
                case 0:
                    dataGetter = new FSUIPCDataGetter();
                    break;
                case 1:
                    if (isMsfsSetup)
                        dataGetter = newMsfsDataGetter();
                    break;
            }
            Directory.CreateDirectory("C:\\TORVOLIA Software\\AppLink");
            // Writes "true" to the active flag in the AppLink folder; writeClosedText writes
            // "false" there on shutdown.
            System.IO.File.WriteAllText("C:\\TORVOLIA Software\\AppLink\\flyliveactive.txt", "true");
            buildDict();
            //gets the flight data from the simulator and sends it to the server.
            updateTimer = new System.Timers.Timer(Settings.Default.FlightDataInterval);
            updateTimer.Elapsed += updateData;
            updateTimer.AutoReset = true;
            // Setting Enabled starts the timer; the first tick comes one full interval later.
            updateTimer.Enabled = true;

            //update metar ever 2 hours
            metarTimer = new System.Timers.Timer(7200000);
            metarTimer.Elapsed += getMetar;
            metarTimer.AutoReset = true;
            metarTimer.Enabled = true;
            metarTimer.Start();
            // Sets the text once now instead of waiting two hours. With no flight set yet, it
            // becomes "METAR NOT AVAILABLE".
            setMetar();
            // Any settings change from now on saves every setting and reapplies the interval and
            // the distance text; see SettingsChanged.
            Settings.Default.PropertyChanged += SettingsChanged;

            // Empties the outgoing dep, arr and callsign files, so a reader does not see a flight
            // from an earlier run.
            clearDepArrText();
        }

        /// <summary>
        /// Adds a list of airports to the local airport database.
        /// </summary>
        /// <param name="airports">Airports to add</param>
        private void AddToDatabase(string[] airports)
        {
            try
            {
                // Changes the file on disk only, not the dictionary. buildDict must run afterwards
                // before the new rows can be looked up. The added rows need the same column layout
                // as the downloaded file.
                List<string> ogLines = File.ReadAllLines(airportDbLoc).ToList();
                foreach (string line in airports)
                {
                    // Rows containing the text DATABASE-REVISION are left out.
                    if (!line.Contains("DATABASE-REVISION"))
                    {
                        ogLines.Add(line);
                    }
                }
                File.WriteAllLines(airportDbLoc, ogLines);
            }
            catch (Exception)
            {
                // Any read or write error, including a missing database file, ends in this one
                // message box.
                MessageBox.Show("Failed to update airport database. If you notice any missing airports, please re-install IxmeRix.");
            }
        }

        /// <summary>
        /// Loads saved flight into text boxes
        /// </summary>
        public void LoadSavedFlight()
        {
            // Restores only when IsUpdating is set. An empty value or "----" counts as no saved
            // flight; setData puts "----" into dep while no flight is set, and SaveFlight can save
            // that.
            if (Settings.Default.IsUpdating)
            {
                if (string.IsNullOrEmpty(Settings.Default.PreviousDep) || Settings.Default.PreviousDep == "----")
                { return; }
                // The preDep and preArr setters run the airport lookups, so isValidDep and
                // isValidArr are up to date before applyFlightData checks them.
                preDep = Settings.Default.PreviousDep;
                preArr = Settings.Default.PreviousArr;
                preCallsign = Settings.Default.PreviousCallsign;
                applyFlightData();
            }
        }

        /// <summary>
        /// Saves which flight the user has loaded, in case the application is suddenly closed.
        /// </summary>
        public void SaveFlight()
        {
            // Each assignment raises Settings.PropertyChanged, which SettingsChanged answers with
            // Settings.Default.Save(), so the values are saved at once.
            Settings.Default.PreviousDep = dep;
            Settings.Default.PreviousArr = arr;
            Settings.Default.PreviousCallsign = callsign;
        }

        /// <summary>
        /// Writes to the ixmerix data so that data server can read when close
        /// </summary>
        public void writeClosedText()
        {
            // Creating the folder first lets the write succeed even if the folder was removed
            // while the app ran.
            Directory.CreateDirectory("C:\\TORVOLIA Software\\AppLink");
            try
            {
                System.IO.File.WriteAllText("C:\\TORVOLIA Software\\AppLink\\flyliveactive.txt", "false");
            }
            catch (Exception)
            {
                //cant do nuttin
            }
            // Also empties the outgoing flight files, so a closed session leaves no flight behind.
            clearDepArrText();
        }

        /// <summary>
        /// Writes empty strings rather than deleting the files, so readers still find them. Any
        /// failure is ignored.
        /// </summary>
        private void clearDepArrText()
        {
            try
            {
                System.IO.File.WriteAllText("C:\\TORVOLIA Software\\AppLink\\flylivedep.txt", "");
                System.IO.File.WriteAllText("C:\\TORVOLIA Software\\AppLink\\flylivearr.txt", "");
                System.IO.File.WriteAllText("C:\\TORVOLIA Software\\AppLink\\flylivecallsign.txt", "");
            }
            catch (Exception)
            {
                //cant do nuttin
            }
        }

        /// <summary>
        /// When settings are changed, run this function (event is initiated in the constructor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Saving here means every setting change is stored right away, including those made by
            // this class, such as cruise or SaveFlight.
            Settings.Default.Save();
            // Assigning Interval changes the period of the running timer without restarting the
            // view model.
            updateTimer.Interval = Settings.Default.FlightDataInterval;
            // As in setFlight, the same airport at both ends shows the not-connected text.
            distance = depSameAsArrival ? notConnected : (Math.Round(distanceNm).ToString() + dtgSuffix);
        }
        /// <summary>
        /// Latest sample from dataGetter. It is null until the first successful poll;
        /// sendDataToLocalHost checks for that, and setFlight's catch covers it.
        /// </summary>
        public flightDataModel data { get; set; }

        /// <summary>
        /// Coordinates of the codes being entered, filled by updatedDep and updatedArr. setFlight
        /// copies them into depLat to arrLong, which drive all the distance maths.
        /// </summary>
        public double preDepLat { get; set; }
        public double preDepLong { get; set; }
        public double preArrLat { get; set; }
        public double preArrLong { get; set; }
        public double depLat { get; set; }
        public double depLong { get; set; }
        public double arrLat { get; set; }
        public double arrLong { get; set; }

        /// <summary>
        /// Raises its own change notice so views can bind a progress bar to the raw fraction as
        /// well as to the text.
        /// </summary>
        public double flightPercentDouble
        {
            get { return _flightPercentDouble; }
            set
            {
                _flightPercentDouble = value;
                OnPropertyChanged("flightPercentDouble");
            }
        }
        public string altitude
        {
            get
            {
                return _altitude;
            }
            set
            {
                _altitude = value;
                OnPropertyChanged("altitude");
            }
        }
        public string heading
        {
            get
            {
                return _heading;
            }
            set
            {
                _heading = value;
                OnPropertyChanged("heading");
            }
        }

        public string groundSpeed
        {
            get
            {
                return _groundSpeed;
            }
            set
            {
                _groundSpeed = value;
                OnPropertyChanged("groundSpeed");
            }
        }

        public string airSpeed
        {
            get
            {
                return _airSpeed;
            }
            set
            {
                _airSpeed = value;
                OnPropertyChanged("airSpeed");
            }
        }

        public string vSpeed
        {
            get
            {
                return _vSpeed;
            }
            set
            {
                _vSpeed = value;
                OnPropertyChanged("vSpeed");
            }
        }

        public string planeLat
        {
            get
            {
                return _planeLat;
            }
            set
            {
                _planeLat = value;
                OnPropertyChanged("planeLat");
            }
        }

        public string planeLong
        {
            get
            {
                return _planeLong;
            }
            set
            {
                _planeLong = value;
                OnPropertyChanged("planeLong");
            }
        }

        /// <summary>
        /// The setter runs updatedDep, so assigning a code validates it at once and fills depName.
        /// The value must not be null, because updatedDep reads its Length.
        /// </summary>
        public string preDep
        {
            get
            {
                return _preDep;
            }
            set
            {
                _preDep = value;
                OnPropertyChanged("preDep");
                updatedDep();
            }
        }

        /// <summary>
        /// Same as preDep, but for the arrival side through updatedArr; null must not be assigned
        /// here either.
        /// </summary>
        public string preArr
        {
            get
            {
                return _preArr;
            }
            set
            {
                _preArr = value;
                OnPropertyChanged("preArr");
                updatedArr();
            }
        }

        public string preCallsign
        {
            get
            {
                return _preCallsign;
            }
            set
            {
                _preCallsign = value;
                OnPropertyChanged("preCallsign");
            }
        }

        /// <summary>
        /// Active departure code, set by setFlight, or "----" from setData while connected with no
        /// flight set.
        /// </summary>
        public string dep
        {
            get
            {
                return _dep;
            }
            set
            {
                _dep = value;
                OnPropertyChanged("dep");
            }
        }

        public string arr
        {
            get
            {
                return _arr;
            }
            set
            {
                _arr = value;
                OnPropertyChanged("arr");
            }
        }
        /// <summary>
        /// Stored straight in the ShowETAAlt setting and compared directly with data.altitude.
        /// setData shows an ETA only once the altitude goes above it.
        /// </summary>
        public int cruise
        {
            get { return Settings.Default.ShowETAAlt; }
            set { Settings.Default.ShowETAAlt = value; OnPropertyChanged("cruise"); }
        }

        /// <summary>
        /// Shows the not-connected text until setFlight sets a callsign, and again if the entered
        /// callsign is empty.
        /// </summary>
        public string callsign
        {
            get
            {
                return _callsign;
            }
            set
            {
                _callsign = value;
                OnPropertyChanged("callsign");
            }
        }

        public string fps
        {
            get
            {
                return _fps;
            }
            set
            {
                _fps = value;
                OnPropertyChanged("fps");
            }
        }

        public string vas
        {
            get
            {
                return _vas;
            }
            set
            {
                _vas = value;
                OnPropertyChanged("vas");
            }
        }

        public string depName
        {
            get
            {
                return _depName;
            }
            set
            {
                _depName = value;
                OnPropertyChanged("depName");
            }
        }

        public string arrName
        {
            get
            {
                return _arrName;
            }
            set
            {
                _arrName = value;
                OnPropertyChanged("arrName");
            }
        }

        public string distance
        {
            get
            {
                return _distance;
            }
            set
            {
                _distance = value;
                OnPropertyChanged("distance");
            }
        }
        public string dtg
        {
            get
            {
                return _dtg;
            }
            set
            {
                _dtg = value;
                OnPropertyChanged("dtg");
            }
        }

        public string flightPercent
        {
            get
            {
                return _flightPercent;
            }
            set
            {
                _flightPercent = value;
                OnPropertyChanged("flightPercent");
            }
        }

        public double distanceNm
        {
            get
            {
                return _distanceNm;
            }
            set
            {
                _distanceNm = value;
                OnPropertyChanged("distanceNm");
            }
        }

        public double dtgNm
        {
            get
            {
                return _dtgNm;
            }
            set
            {
                _dtgNm = value;
                OnPropertyChanged("dtgNm");
            }
        }

        public string eta
        {
            get
            {
                return _eta;
            }
            set
            {
                _eta = value;
                OnPropertyChanged("eta");
            }
        }
        public string ttg
        {
            get
            {
                return _ttg;
            }
            set
            {
                _ttg = value;
                OnPropertyChanged("ttg");
            }
        }

        /// <summary>
        /// Whole minutes still to fly, or -1 whenever no ETA is shown.
        /// </summary>
        public int ttgInt { get; set; }

        public string simTime
        {
            get
            {
                return _simTime;
            }
            set
            {
                _simTime = value;
                OnPropertyChanged("simTime");
            }
        }

        public string realTime
        {
            get
            {
                return _realTime;
            }
            set
            {
                _realTime = value;
                OnPropertyChanged("realTime");
            }
        }

        public string metar
        {
            get
            {
                return _metar;
            }
            set
            {
                _metar = value;
                OnPropertyChanged("metar");
            }
        }

        public string aircraftType
        {
            get
            {
                return _aircraftType;
            }
            set
            {
                _aircraftType = value;
                OnPropertyChanged("aircraftType");
            }
        }
        /// <summary>
        /// Sample's type string, or the not-connected text when the sample's is empty;
        /// updateAircraftType turns it into aircraftType.
        /// </summary>
        public string rawAircraftType { get; set; }
        public string prevAircraftType { get; set; }
        public bool onGround { get; set; }
        public bool isValidDep { get; set; }
        public bool isValidArr { get; set; }
        /// <summary>
        /// Set by setFlight when the route distance is exactly 0. It turns off distance-to-go,
        /// distance and ETA.
        /// </summary>
        public bool depSameAsArrival { get; set; }
        public bool isFlightSet
        {
            get { return _isFlightSet; }
            set
            {
                _isFlightSet = value;
                OnPropertyChanged("isFlightSet");
            }
        }
        /// <summary>
        /// These read the settings on every access, so a changed text or suffix shows up on the
        /// next tick.
        /// </summary>
        public string notConnected => Settings.Default.NotConnectedText;
        public string zuluSuffix => Settings.Default.ZuluSuffix;
        public bool showColon => Settings.Default.TimeShowColon;

        public string altitudeSuffix => Settings.Default.AltitudeSuffix;
        public string headingSuffix => Settings.Default.HeadingSuffix;
        public string speedsSuffix => Settings.Default.SpeedsSuffix;
        public string vSpeedSuffix => Settings.Default.VSpeedSuffix;
        public string vasSuffix => Settings.Default.VASSuffix;
        public string dtgSuffix => Settings.Default.DTGSuffix;
        public string percentageSuffix => Settings.Default.PercentageSuffix;

        public bool isConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                _isConnected = value;
                OnPropertyChanged("isConnected");
            }
        }

        /// <summary>
        /// Can stay null when no getter fits the connection setting; updateData then ends each tick
        /// in its catch.
        /// </summary>
        public ISimDataGetter dataGetter
        {
            get
            {
                return _dataGetter;
            }
            set
            {
                _dataGetter = value;
                OnPropertyChanged("dataGetter");
            }
        }

        /// <summary>
        /// Kept out of the constructor: compiling a method that names MSFSDataGetter loads the
        /// SimConnect assembly, which is only beside the exe after setUpMsfs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ISimDataGetter newMsfsDataGetter()
        {
            return new MSFSDataGetter();
        }

        /// <summary>
        /// Runs on a timer thread every two hours and just fetches the report again.
        /// </summary>
        private void getMetar(object sender, ElapsedEventArgs e)
        {
            setMetar();
        }

        /// <summary>
        /// Reads dep, arr and flightPercentDouble at the time of the call. setFlight calls it too,
        /// so a new flight gets its report at once.
        /// </summary>
        private async void setMetar()
        {
            string metarData = "METAR NOT AVAILABLE";
            if (isFlightSet)
            {
                // A local client for each call, separate from the wc field used for airport
                // downloads.
                WebClient wc = new WebClient();
                // Before the halfway point the departure report is fetched, and from halfway on
                // the arrival report. Without a flight set, or when the request fails, the text
                // stays "METAR NOT AVAILABLE".
                try
                {
                    // Example: at 0.49 of the route the departure report is fetched; at 0.5 the
                    // arrival report is fetched.
                    if (flightPercentDouble < 0.5)
                    {
                        metarData = await wc.DownloadStringTaskAsync(new Uri("http://metar.vatsim.net/metar.php?id=" + dep));
                    }
                    else
                    {
                        metarData = await wc.DownloadStringTaskAsync(new Uri("http://metar.vatsim.net/metar.php?id=" + arr));
                    }
                }
                catch (WebException)
                {
                }
            }
            // On success this is the downloaded text as it came; otherwise it is the not-available
            // text.
            metar = metarData;
        }

        /// <summary>
        /// On each tick it takes a sample, formats it, publishes it and then checks the shared
        /// flight files.
        /// </summary>
        private async void updateData(object sender, ElapsedEventArgs e)
        {
            try
            {
                // If dataGetter is null or the getter fails, the tick ends here and every shown
                // value keeps its previous text.
                data = dataGetter.getFlightData();
            }
            catch (Exception)
            {
                return;
            }

            // Placeholders passed in: the not-connected text, "----" for airports, and "--:--" or
            // "----" for times, depending on showColon.
            setData(notConnected, "----", showColon ? "--:--" : "----");
            // Runs after setData, so the record carries this tick's strings.
            sendDataToLocalHost();
            if (Settings.Default.ShareFlight)
            {
                try
                {
                    // Any missing or unreadable file resets all four values to empty and "false".
                    // The prev values then become empty too, so the files reappearing later counts
                    // as a change.
                    sharedDep = File.ReadAllText("C:\\TORVOLIA Software\\AppLink\\flychronodep.txt");
                    sharedArr = File.ReadAllText("C:\\TORVOLIA Software\\AppLink\\flychronoarr.txt");
                    sharedCallsign = File.ReadAllText("C:\\TORVOLIA Software\\AppLink\\flychronocallsign.txt");
                    flyChronoActive = File.ReadAllText("C:\\TORVOLIA Software\\AppLink\\flychronoactive.txt");
                }
                catch (Exception)
                {
                    sharedDep = "";
                    sharedArr = "";
                    sharedCallsign = "";
                    flyChronoActive = "false";
                }

                // A dep or arr change counts only when the new value is a real code, not empty and
                // not "----". A callsign change counts even when the new value is empty. Example:
                // dep going from EGLL to empty does nothing, but a callsign going from ABC to
                // empty does.
                if ((sharedDep != prevSharedDep && sharedDep != "" && sharedDep != "----") || (sharedArr != prevSharedArr && sharedArr != "" && sharedArr != "----") || sharedCallsign != prevSharedCallsign)
                {
                    setFlightFromSharedData();
                }
                // The prev values are updated on every tick, whether or not a flight was set from
                // them.
                prevSharedDep = sharedDep;
                prevSharedArr = sharedArr;
                prevSharedCallsign = sharedCallsign;
                prevFlyChronoActive = flyChronoActive;
            }
        }

        /// <summary>
        /// Does nothing while IsUpdating is true.
        /// </summary>
        private void setFlightFromSharedData()
        {
            if (Settings.Default.IsUpdating)
            { return; }
            // The setters validate the codes. If either code is unknown, setFlight returns before
            // copying anything, so the current flight stays as it was.
            preDep = sharedDep;
            preArr = sharedArr;
            preCallsign = sharedCallsign;
            setFlight();
        }

        /// <summary>
        /// Created once on first read. The execute delegate calls applyFlightData, and CanExecute
        /// reads _canExecute each time.
        /// </summary>
        public ICommand applyFlightDataCommand
        {
            get
            {
                if (_applyFlightDataCommand == null)
                {
                    _applyFlightDataCommand = new RelayCommand(
                        param => { applyFlightData(); },
                        param => _canExecute
                    );
                }
                return _applyFlightDataCommand;
            }
        }
        public ICommand updateAirportsCommand
        {
            get
            {
                if (_updateAirportsCommand == null)
                {
                    _updateAirportsCommand = new RelayCommand(
                        param => { updateAirports(); },
                        param => _canExecute
                    );
                }
                return _updateAirportsCommand;
            }
        }

        public string dataPercentText
        {
            get { return _dataPercentText; }
            set
            {
                _dataPercentText = value;
                OnPropertyChanged("dataPercentText");
            }
        }

        /// <summary>
        /// Updates the airport database from the online airport list.
        /// </summary>
        private void updateAirports()
        {
            // Clicking again while a download is running does nothing.
            if (wc.IsBusy)
            { return; }
            // A fresh client, so the handlers added below are the only ones on it.
            wc.Dispose();
            // A new client, so the handlers added below are the only ones on it.
            wc = new WebClient();
            try
            {
                // Starts the download and returns at once; the handlers attached below report
                // progress and handle completion.
                wc.DownloadStringAsync(new Uri(dataUrl));
                dataPercentText = "0%";
                wc.DownloadProgressChanged += delegate (object o, DownloadProgressChangedEventArgs e)
                {
                    dataPercentText = "Downloading (" + e.ProgressPercentage + "%)...";
                };
                wc.DownloadStringCompleted += delegate (object o, DownloadStringCompletedEventArgs e)
                {
                    // A failed or cancelled download has no Result and leaves the file as it was.
                    if (e.Error != null || e.Cancelled)
                    {
                        dataPercentText = "Database update failed";
                        return;
                    }
                    // Overwrites the local database with the downloaded text, then appends the
                    // extra airports and rebuilds the dictionary. This order matters because
                    // buildDict reads only the file.
                    File.WriteAllText(airportDbLoc, e.Result);
                    // The extra file starts with a column header like the downloaded one.
                    AddToDatabase(File.ReadAllLines(airportExtraLoc).Skip(1).ToArray());
                    buildDict();
                    dataPercentText = "Database Updated";
                };
            }
            catch (Exception)
            {
                // Only errors thrown while starting the download land here. Errors raised later
                // inside the handlers are not caught by this block.
                dataPercentText = "Database update failed";
            }
        }

        /// <summary>
        /// Sets the departure and arrival airports.
        /// </summary>
        /// <returns>Tuple that determines if successful (bool) and a message (string)</returns>
        public Tuple<bool, string> setFlight()
        {
            // Validity comes from the last updatedDep or updatedArr run. A code shorter than three
            // characters keeps the old result: changing preDep from EGLL to EG leaves isValidDep
            // true and EGLL's coordinates in place.
            if (!isValidDep)
            {
                return new Tuple<bool, string>(false, "The ICAO " + preDep + " is not valid.");
            }
            if (!isValidArr)
            {
                return new Tuple<bool, string>(false, "The ICAO " + preArr + " is not valid.");
            }
            dep = preDep;
            arr = preArr;
            depLat = preDepLat;
            depLong = preDepLong;
            arrLat = preArrLat;
            arrLong = preArrLong;

            // An empty entered callsign shows the not-connected text.
            callsign = string.IsNullOrEmpty(preCallsign) ? notConnected : preCallsign;

            // Example: airports about 100 nm apart give a distance of "100" plus the distance
            // suffix. Identical coordinates give exactly 0, which sets depSameAsArrival.
            distanceNm = getDistance(depLat, depLong, arrLat, arrLong);
            depSameAsArrival = distanceNm == 0;
            distance = depSameAsArrival ? notConnected : (Math.Round(distanceNm).ToString() + dtgSuffix);
            isFlightSet = true;

            // data is null before the first sample, and the catch treats that as below cruise.
            // When the aircraft is already above cruise, the flag keeps its old value.
            try
            {
                if (data.altitude < cruise)
                {
                    hasReachedCruise = false;
                }
            }
            catch (Exception)
            {
                hasReachedCruise = false;
            }
            // Subscribers hear of the new flight before the METAR request starts.
            UpdateFlight?.Invoke(this, new EventArgs());
            setMetar();
            return new Tuple<bool, string>(true, "OK");
        }

        public void applyFlightData()
        {
            if (isValidDep && isValidArr)
            {
                // Both codes are already known to be valid here, so setFlight's result tuple is
                // not needed.
                setFlight();
                Directory.CreateDirectory("C:\\TORVOLIA Software\\AppLink");

                //only load callsign and dep/arr if the user wants to share the flight
                if (Settings.Default.ShareFlight)
                {
                    Directory.CreateDirectory("C:\\TORVOLIA Software\\AppLink");
                    try
                    {
                        System.IO.File.WriteAllText("C:\\TORVOLIA Software\\AppLink\\flylivedep.txt", dep);
                        System.IO.File.WriteAllText("C:\\TORVOLIA Software\\AppLink\\flylivearr.txt", arr);
                        // The file gets preCallsign as typed, which may be empty, while callsign
                        // shows the not-connected text in that case.
                        System.IO.File.WriteAllText("C:\\TORVOLIA Software\\AppLink\\flylivecallsign.txt", preCallsign);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (depSameAsArrival)
                {
                    MessageBox.Show("You have set the departure airport to be the same as the arrival airport. " +
                                    "ETA and distance calculations will not be available.");
                }
            }
            else
            {

                MessageBox.Show("Please fill in the required data.");
            }
        }

        /// <summary>
        /// Example: 250 nm left of a 1000 nm route gives 1 - 0.25 = 0.75. Being 1200 nm away on
        /// that route gives -0.2, which is raised to 0. The result never goes above 1, because the
        /// remaining distance cannot be negative.
        /// </summary>
        public double getFlightPercent(double currentDist, double finalDist)
        {
            double percentLeft = currentDist / finalDist;
            double percentDone = 1 - percentLeft;
            if (percentDone >= 0)
            { return percentDone; }
            return 0;
        }

        /// <summary>
        /// Codes under three characters are ignored, so partial typing neither passes nor fails;
        /// for longer codes the dictionary decides.
        /// </summary>
        public void updatedDep()
        {
            if (preDep.Length < 3)
            { return; }
            airport ap = getAirport(preDep);
            // The not-found result from getAirport is recognised by its null airportName, and the
            // old coordinates are left in place.
            if (ap.airportName == null)
            {
                //set flight failed
                isValidDep = false;
                depName = "";
                return;
            }
            isValidDep = true;
            depName = ap.airportName;
            preDepLat = ap.latitude;
            preDepLong = ap.longitude;
        }

        public void updatedArr()
        {
            if (preArr.Length < 3)
            { return; }
            airport ap = getAirport(preArr);
            if (ap.airportName == null)
            {
                //set flight failed
                isValidArr = false;
                arrName = "";
                return;
            }
            isValidArr = true;
            arrName = ap.airportName;
            preArrLat = ap.latitude;
            preArrLong = ap.longitude;
        }

        /// <summary>
        /// Strips simulator wrappers, then maps substrings to type codes. The tests run in order
        /// and each one sees the value left by the earlier tests: "777-300ER" becomes B77W at the
        /// 300ER test, and no later 777 test matches B77W. Text that matches no test stays as
        /// stripped.
        /// </summary>
        private void updateAircraftType()
        {
            //remove all the unnecessary stuff that XPlane or Msfs adds
            aircraftType = rawAircraftType;
            // Each Replace removes a fixed piece of wrapper text wherever it appears in the raw
            // string.
            aircraftType = aircraftType.Replace("TT:ATCCOM.AC_MODEL_", "");
            aircraftType = aircraftType.Replace("TT:ATCCOM.AC_MODEL ", "");
            aircraftType = aircraftType.Replace(".0.text", "");

            if (aircraftType.Contains("737-9"))
            { aircraftType = "B739"; }
            if (aircraftType.Contains("737-8"))
            { aircraftType = "B738"; }
            if (aircraftType.Contains("737-7"))
            { aircraftType = "B737"; }
            if (aircraftType.Contains("737-6"))
            { aircraftType = "B736"; }
            if (aircraftType.Contains("737-5"))
            { aircraftType = "B735"; }
            if (aircraftType.Contains("737-4"))
            { aircraftType = "B734"; }
            if (aircraftType.Contains("737-3"))
            { aircraftType = "B733"; }
            if (aircraftType.Contains("737-2"))
            { aircraftType = "B732"; }
            if (aircraftType.Contains("747-1"))
            { aircraftType = "B741"; }
            if (aircraftType.Contains("747-2"))
            { aircraftType = "B742"; }
            if (aircraftType.Contains("747-3"))
            { aircraftType = "B743"; }
            if (aircraftType.Contains("747-4"))
            { aircraftType = "B744"; }
            if (aircraftType.Contains("747-8"))
            { aircraftType = "B748"; }
            if (aircraftType.Contains("757-2"))
            { aircraftType = "B752"; }
            if (aircraftType.Contains("757-3"))
            { aircraftType = "B753"; }
            if (aircraftType.Contains("767-2"))
            { aircraftType = "B762"; }
            if (aircraftType.Contains("767-3"))
            { aircraftType = "B763"; }
            if (aircraftType.Contains("767-4"))
            { aircraftType = "B764"; }
            if (aircraftType.Contains("200LR"))
            { aircraftType = "B77L"; }
            if (aircraftType.Contains("300ER"))
            { aircraftType = "B77W"; }
            if (aircraftType.Contains("777-2"))
            { aircraftType = "B772"; }
            if (aircraftType.Contains("777-3"))
            { aircraftType = "B773"; }
            if (aircraftType.Contains("787-8"))
            { aircraftType = "B788"; }
            if (aircraftType.Contains("787-9"))
            { aircraftType = "B789"; }
            if (aircraftType.Contains("787-10"))
            { aircraftType = "B78X"; }
            if (aircraftType.Contains("A318"))
            { aircraftType = "A318"; }
            if (aircraftType.Contains("A319"))
            { aircraftType = "A319"; }
            if (aircraftType.Contains("A320"))
            { aircraftType = "A320"; }
            if (aircraftType.Contains("A321"))
            { aircraftType = "A321"; }
            if (aircraftType.Contains("A330-2"))
            { aircraftType = "A332"; }
            if (aircraftType.Contains("A330-3"))
            { aircraftType = "A333"; }
            if (aircraftType.Contains("A340-2"))
            { aircraftType = "A342"; }
            if (aircraftType.Contains("A340-3"))
            { aircraftType = "A343"; }
            if (aircraftType.Contains("A340-4"))
            { aircraftType = "A344"; }
            if (aircraftType.Contains("A340-5"))
            { aircraftType = "A345"; }
            if (aircraftType.Contains("A340-6"))
            { aircraftType = "A346"; }
            if (aircraftType.Contains("A350-8"))
            { aircraftType = "A358"; }
            if (aircraftType.Contains("A350-9"))
            { aircraftType = "A359"; }
            if (aircraftType.Contains("A350-10"))
            { aircraftType = "A35X"; }
            if (aircraftType.Contains("A380"))
            { aircraftType = "A380"; }
            if (aircraftType.Contains("Q400"))
            { aircraftType = "DH8D"; }
            if (aircraftType.Contains("DH8D"))
            { aircraftType = "DH8D"; }
            if (aircraftType.Contains("Dash 8"))
            { aircraftType = "DH8D"; }
            if (aircraftType.Contains("E145"))
            { aircraftType = "E145"; }
            if (aircraftType.Contains("E175"))
            { aircraftType = "E175"; }
            // The digit tests also see the current value, so "CRJ-900" matches only "9" and
            // becomes "CRJ8". After that, no later digit test matches "CRJ8". "CRJ-1000" skips
            // the "1" test, which would leave "CRJ1" for the "10" test.
            if (aircraftType.Contains("CRJ"))
            {
                if (aircraftType.Contains("1") && !aircraftType.Contains("1000"))
                { aircraftType = "CRJ1"; }
                if (aircraftType.Contains("2"))
                { aircraftType = "CRJ2"; }
                if (aircraftType.Contains("4"))
                { aircraftType = "CRJ4"; }
                if (aircraftType.Contains("7"))
                { aircraftType = "CRJ7"; }
                if (aircraftType.Contains("9"))
                { aircraftType = "CRJ8"; }
                if (aircraftType.Contains("10"))
                { aircraftType = "CRJX"; }
            }
        }

        /// <summary>
        /// The three arguments are the placeholders for a lost connection, an unset airport and an
        /// unknown time.
        /// </summary>
        public void setData(string nullConnect, string nullAirport, string nullTime)
        {
            // The connection is checked on every tick, so isConnected follows the simulator at
            // each interval.
            if (dataGetter.tryConnect())
            {
                isConnected = true;
                if (isFlightSet)
                {
                    FlightProgressChanged?.Invoke(this, new EventArgs()); //run the excuted function from subscriber class.
                    if (!depSameAsArrival)
                    {
                        // Straight-line distance from the latest position to the arrival airport,
                        // not along any route.
                        dtgNm = getDistance(data.planeLat, data.planeLong, arrLat, arrLong);
                        dtg = Math.Round(dtgNm).ToString() + dtgSuffix;
                    }
                    else
                    {
                        dtgNm = 0;
                        dtg = notConnected;
                    }

                    // The ETA appears once the aircraft is above cruise and then stays through the
                    // latch. On the ground, or with the same airport at both ends, the
                    // placeholders show and the latch keeps its value.
                    if (data.altitude > cruise || hasReachedCruise)
                    {
                        if (!data.onGround && !depSameAsArrival)
                        {
                            hasReachedCruise = true;
                            // Combines the sim clock's hour, minute and second with the local
                            // calendar date. With UseSimETA the ETA counts from that time;
                            // otherwise it counts from UTC now.
                            DateTime currentDateTime =
                                new DateTime(
                                    DateTime.Now.Year,
                                    DateTime.Now.Month,
                                    DateTime.Now.Day,
                                    data.simHour, data.simMinute, data.simSecond);
                            // Example: 300 nm to go at a ground speed of 450 gives 40 minutes.
                            // From 12:30 the ETA reads 13:10 and the time to go 00:40, with colons
                            // on.
                            ttgInt = distanceToMinutes();
                            DateTime calculatedEta = getEta(Settings.Default.UseSimETA ? currentDateTime : DateTime.UtcNow, ttgInt);
                            eta = showColon ? calculatedEta.ToString("HH:mm") + zuluSuffix : calculatedEta.ToString("HHmm") + zuluSuffix;
                            TimeSpan ts = TimeSpan.FromMinutes(ttgInt);
                            // The hh format shows only the hours part of the TimeSpan, so 1500
                            // minutes (25 hours) shows as 01:00.
                            ttg = showColon ? ts.ToString(@"hh\:mm") : ts.ToString("hhmm");
                        }
                        else
                        {
                            eta = nullTime + zuluSuffix;
                            ttg = nullTime;
                            ttgInt = -1;
                        }
                    }
                    else
                    {
                        eta = nullTime + zuluSuffix;
                        ttg = nullTime;
                        ttgInt = -1;
                    }
                    flightPercentDouble = getFlightPercent(dtgNm, distanceNm);
                    // Example: 0.756 becomes 75.6, which rounds to 76, and the percentage suffix
                    // is added.
                    int percent = (int)Math.Round(flightPercentDouble * 100);
                    flightPercent = percent.ToString() + percentageSuffix;
                }
                else
                {
                    // With no flight set, the airports show "----" and distance shows the
                    // not-connected text.
                    eta = nullTime + zuluSuffix;
                    ttg = nullTime;
                    ttgInt = -1;
                    dtg = nullConnect;
                    distance = nullConnect;
                    dep = nullAirport;
                    arr = nullAirport;
                    flightPercentDouble = 0;
                    flightPercent = "0" + percentageSuffix;
                }
                altitude = Math.Round(data.altitude) + altitudeSuffix;
                // Pads to three digits: a heading of 5.4 rounds to 5 and shows as 005.
                heading = Math.Round(data.heading).ToString().PadLeft(3, '0') + headingSuffix;
                groundSpeed = Math.Round(data.groundSpeed) + speedsSuffix;
                airSpeed = Math.Round(data.airSpeed) + speedsSuffix;
                vSpeed = Math.Round(data.vSpeed) + vSpeedSuffix;
                // Keeps two decimals; ToString uses the current culture's decimal separator.
                planeLat = Math.Round(data.planeLat, 2).ToString("###0.00");
                planeLong = Math.Round(data.planeLong, 2).ToString("###0.00");
                // A reading of exactly 4.096 shows the not-connected text; any other value is
                // rounded to two places and given its suffix.
                vas = data.simVAS != 4.096 ? Math.Round(data.simVAS, 2) + vasSuffix : nullConnect;
                // An empty type from the sample is replaced by the placeholder before mapping.
                rawAircraftType = string.IsNullOrEmpty(data.aircraftType) ? nullConnect : data.aircraftType;
                if (aircraftType != prevAircraftType)
                { updateAircraftType(); }
                prevAircraftType = data.aircraftType;
                // Shows the frame rate only when the sample says it can be read; otherwise it
                // shows the placeholder.
                fps = data.canGetFramerate ? data.simFrameRate.ToString() : nullConnect;

                // Shows the sim's hour and minute, each padded to two digits, with an optional
                // colon and the zulu suffix.
                simTime = data.simHour.ToString().PadLeft(2, '0') + (showColon ? ":" : "") +
                                data.simMinute.ToString().PadLeft(2, '0') + zuluSuffix;
            }
            else
            {
                // With no connection every live value shows the placeholder. A set flight keeps
                // its dep, arr and distance on screen.
                isConnected = false;
                altitude = nullConnect;
                heading = nullConnect;
                groundSpeed = nullConnect;
                airSpeed = nullConnect;
                vSpeed = nullConnect;
                planeLat = nullConnect;
                planeLong = nullConnect;
                simTime = nullConnect;
                eta = nullConnect;
                ttg = nullConnect;
                dtg = nullConnect;
                fps = nullConnect;
                vas = nullConnect;
                aircraftType = nullConnect;
                flightPercentDouble = 0;
                flightPercent = "0" + percentageSuffix;

                if (!isFlightSet)
                {
                    distance = nullConnect;
                    dep = nullAirport;
                    arr = nullAirport;
                }
            }
            // UTC wall-clock time is refreshed on every tick, connected or not.
            realTime = showColon ? DateTime.UtcNow.ToString("HH:mm") + zuluSuffix : DateTime.UtcNow.ToString("HHmm") + zuluSuffix;
            // Called at the end of every tick, after all properties have their new values.
            Project_Live.Classes.globalFields.globalChatVM.flightDataChanged();
        }

        /// <summary>
        /// Joins 24 fields with the separator "; nextDataSource :" in a fixed order. The fields
        /// have no names, only positions, so the order of this concatenation defines the record.
        /// </summary>
        public async void sendDataToLocalHost()
        {
            string fpsToSend = fps;
            // The frame rate is sent blank only when it shows the not-connected text and
            // HideFPSIfNotUsed is on.
            if (fps == Settings.Default.NotConnectedText && Settings.Default.HideFPSIfNotUsed)
            {
                fpsToSend = "";
            }
            // A dot separator keeps flightPercentDouble the same on any machine culture, for
            // example 0.5 and not 0,5.
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            string nextDataSource = "; nextDataSource :";
            // Before the first sample there is nothing to send.
            if (data == null)
            { return; }
            string dataToSend = altitude + nextDataSource + heading + nextDataSource + groundSpeed +
                                nextDataSource + airSpeed + nextDataSource + vSpeed + nextDataSource + planeLat +
                                nextDataSource + planeLong + nextDataSource + dep + nextDataSource + arr +
                                nextDataSource + callsign + nextDataSource + dtg + nextDataSource + distance + nextDataSource +
                                flightPercent + nextDataSource + eta + nextDataSource + ttg + nextDataSource +
                                simTime + nextDataSource + realTime + nextDataSource + isConnected.ToString().ToLower() + nextDataSource
                                + flightPercentDouble.ToString(nfi) + nextDataSource + data.onGround.ToString().ToLower() + nextDataSource
                                + Math.Round(data.landingrate) + nextDataSource + metar + nextDataSource + fpsToSend + nextDataSource + aircraftType;
            // The string is built before the wait, so the value published after DataLatency
            // milliseconds is this tick's snapshot even if properties change in the meantime.
            await Task.Delay(Settings.Default.DataLatency);

            globalFields._controller.flightData = dataToSend;
        }

        /// <summary>
        /// Gets the distance between two latitudinal and longitudinal coordinates
        /// </summary>
        /// <param name="lat1">Start latitude</param>
        /// <param name="lon1">Start Longitude</param>
        /// <param name="lat2">End Latitude</param>
        /// <param name="lon2">End Longitude</param>
        /// <returns>Distance between the two points in NM (nautical miles)</returns>
        public static double getDistance(double lat1, double lon1, double lat2, double lon2)
        {
            // Haversine formula
            double earthradius = 3440.065; //nm

            // Example: one degree of latitude along a meridian gives c = 0.017453 rad, so about
            // 3440.065 × 0.017453 = 60.04 nm.
            double dlat = toRadians(lat2 - lat1);
            double dlon = toRadians(lon2 - lon1);
            lat1 = toRadians(lat1);
            lat2 = toRadians(lat2);

            double a = Math.Sin(dlat / 2) * Math.Sin(dlat / 2) + Math.Sin(dlon / 2) * Math.Sin(dlon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
            // The arcsine form of haversine; a lies between 0 and 1, so c runs from 0 to π.
            double c = 2 * Math.Asin(Math.Sqrt(a));
            return earthradius * c;
        }

        /// <summary>
        /// Converts from a angle system to radians.
        /// </summary>
        /// <param name="angle">Double value of angle</param>
        /// <returns>Radian conversion</returns>
        public static double toRadians(double angle)
        {

            // Example: 180 gives π and 90 gives π/2.
            return Math.PI * angle / 180.0;
        }

        /// <summary>
        /// Gets the estimated time to destination in minutes.
        /// </summary>
        /// <returns></returns>
        public int distanceToMinutes()
        {
            // A ground speed of zero gives 0 minutes, so the ETA equals the current time.
            if (data.groundSpeed == 0)
            { return 0; }
            // Distance over ground speed gives hours when the ground speed is in nautical miles
            // per hour; multiplying by 60 turns it into minutes.
            double hoursRemaining = dtgNm / data.groundSpeed;
            hoursRemaining *= 60;
            return (int)Math.Round(hoursRemaining);
        }

        public DateTime getEta(DateTime currentDateTime, int minutes)
        {
            return currentDateTime.AddMinutes(minutes);
        }

        private void buildDict()
        {
            // Starts from an empty dictionary, so rows removed from the file disappear when the
            // dictionary is rebuilt.
            airports = new Dictionary<string, airport>();
            var sr = new StreamReader(airportDbLoc);
            // The first line is the column header and is skipped.
            var firstline = sr.ReadLine();
            string line;
            // A row that throws still closes the file.
            try
            {
                while ((line = sr.ReadLine()) != null)
                {
                    // Splits only at commas followed by an even number of double quotes, which
                    // means commas outside quoted fields. A name such as "Field, North" stays one
                    // field.
                    List<string> list = Regex.Split(line, ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))").ToList();
                    string icaoStr = list[1].Replace("\"", "").ToUpper();
                    string latStr = list[4].Replace("\"", "");
                    string longStr = list[5].Replace("\"", "");
                    // Turns the name's characters back into code page 1252 bytes and reads those
                    // bytes again as UTF-8.
                    string airportName = Encoding.UTF8.GetString(Encoding.GetEncoding(1252).GetBytes(list[3].Replace("\"", "")));
                    // A dot separator makes the coordinates parse the same way under any machine
                    // culture. A row that fails to parse throws and stops the loop.
                    var numFormatInfo = new NumberFormatInfo() { NumberDecimalSeparator = "." };
                    double lat = Convert.ToDouble(latStr, numFormatInfo);
                    double lon = Convert.ToDouble(longStr, numFormatInfo);
                    airport newApt = new airport(lat, lon, airportName);
                    // The last row with a given code wins.
                    if (airports.ContainsKey(icaoStr)) { airports[icaoStr] = newApt; }
                    else { airports.Add(icaoStr, newApt); }
                }
            }
            finally
            {
                // Closes the reader whether the loop ends normally or throws.
                sr.Close();
            }
        }

        public airport getAirport(string icaoStr)
        {
            // Codes of two characters or fewer return the not-found result. Longer codes are
            // upper-cased, so lookup ignores case.
            if (icaoStr.Length <= 2)
            { return new airport(); }
            if (airports.ContainsKey(icaoStr.ToUpper()))
            {
                return airports[icaoStr.ToUpper()];
            }
            else
            {
                return new airport();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the property name when a setter calls this without an
            // argument.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
