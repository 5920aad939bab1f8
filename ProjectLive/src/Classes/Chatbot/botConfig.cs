/*
 * Holds the chatbot's settings as one observable object: each setting is a private field with a
 * default, and a property whose setter stores the value and then raises PropertyChanged with that
 * property's name. Listeners attached to PropertyChanged see every change made through a setter.
 * Writing a backing field directly skips that notification. Three ObservableCollection properties
 * hold commands, timers and song requests. Replacing a whole collection raises PropertyChanged,
 * while adding or removing items raises only that collection's own CollectionChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Project_Live.Annotations;

namespace Project_Live.Classes.Chatbot
{
    public class botConfig : INotifyPropertyChanged
    {
        #region Private Members
        /// <summary>
        /// Fields without an initializer start at their type's default. The identity strings are
        /// null, the flags such as _isAuthenticated and _hidePlayer are false, and the entry levels
        /// and _predictionLimitA are 0 until a setter assigns them.
        /// </summary>
        private string _streamerName;
        private string _streamerId;
        private string _botName;
        private string _botId;
        private bool _isAuthenticated;
        private bool _isPasswordEnabled;
        private bool _hidePlayer;
        private int _songRequestEntryLevel;
        private int _competitionEntryLevel;
        private bool _limitToMusicCategory;
        private int _predictionLimitA;
        private bool _forceCompCommandEnabled;
        private bool _endCompCommandEnabled;
        private bool _showDebugConsole;

        // Notifications
        private bool _enableLanding = true;
        /// <summary>
        /// The $(...) tokens in these default templates are literal text; nothing in this class
        /// replaces them, and a setter can store any string, including one that drops or renames a
        /// token.
        /// </summary>
        private string _notificationLanding = "$(channel) just landed with a landing rate of $(landingrate)fpm!";
        private bool _enableSub = true;
        private string _notificationSub = "$(username) just subscribed with a tier $(subtier) sub!";
        private bool _enableResub = true;
        private string _notificationResub = "$(username) just resubscribed for a total of $(submonths)!";
        private bool _enableHost = true;
        private string _notificationHost = "$(username) just hosted with $(viewercount) viewers!";
        /// <summary>
        /// Host and raid notifications both start with a minimum of 3. The two values are
        /// independent, so changing one leaves the other untouched.
        /// </summary>
        private int _minViewersHost = 3;
        private bool _enableRaid = true;
        private string _notificationRaid = "$(username) is raiding with $(viewercount) viewers! PogChamp";
        private int _minViewersRaid = 3;

        // Song Requests
        private bool _songRequestsEnabled = true;
        /// <summary>
        /// These numeric limits are plain ints with defaults of 2, 25, 8, 5 and 10000. The setters
        /// do no range check, so zero or negative values are stored as given.
        /// </summary>
        private int _songRequestCooldown = 2;
        private int _maxQueueLength = 25;
        private int _maxDuration = 8;
        private int _maxRequestsPerUser = 5;
        private int _minimumSongViews = 10000;
        private bool _enableLikeRatioModeration = true;

        // Competition Settings
        private bool _competitionEnabled = true;
        /// <summary>
        /// The default activation text contains the literal command text "!predict
        /// &lt;prediction&gt;". Editing it changes only what this string holds.
        /// </summary>
        private string _competitionActiveMsg = "You can now get your landing rate predictions in! Type !predict <prediction> to add your prediction.";
        private string _competitionMsg = "$(username) won the landing rate competition! They guessed $(prediction)fpm and were $(difference)fpm off!";
        private int _competitionStartThreshold = 5;
        /// <summary>
        /// With no initializer on _predictionLimitA, the default pair is 0 for A and -1000 for B.
        /// No setter keeps the two in any order relative to each other.
        /// </summary>
        private int _predictionLimitB = -1000;
        private bool _limitPredictions = true;

        // Admin Privileges
        private string _adminPermittedUsers = "";
        private bool _setFlightCommandEnabled = true;
        private bool _reverseFlightCommandEnabled = true;
        /// <summary>
        /// Defaults to true, while the debug console flag and the force/end competition command
        /// flags default to false.
        /// </summary>
        private bool _commandsCaseSensitive = true;
        #endregion

        /// <summary>
        /// Raised by every property setter in this class. Collection item changes are not reported
        /// here.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName would supply the caller's name when no argument is passed, but every
        /// setter here passes its property name as a string literal. Renaming a property without
        /// updating its literal makes listeners receive the old name.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call means setting a property with no subscribers does nothing
            // extra instead of throwing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Public Properties

        // User Information
        public string streamerName
        {
            get { return _streamerName; }
            // Every assignment raises the event, even when the new value equals the old one. For
            // example, setting streamerName to its current value still notifies listeners.
            set { _streamerName = value; OnPropertyChanged("streamerName"); }
        }
        public string streamerId
        {
            get { return _streamerId; }
            set { _streamerId = value; OnPropertyChanged("streamerId"); }
        }
        public string botName
        {
            get { return _botName; }
            set { _botName = value; OnPropertyChanged("botName"); }
        }
        public string botId
        {
            get { return _botId; }
            set { _botId = value; OnPropertyChanged("botId"); }
        }
        public bool isAuthenticated
        {
            get { return _isAuthenticated; }
            set { _isAuthenticated = value; OnPropertyChanged("isAuthenticated"); }
        }
        public bool isPasswordEnabled
        {
            get { return _isPasswordEnabled; }
            set { _isPasswordEnabled = value; OnPropertyChanged("isPasswordEnabled"); }
        }

        /// <summary>
        /// The backing field is declared after the property and starts as an empty collection, so
        /// commands is non-null until something assigns null. Assigning a new collection raises
        /// PropertyChanged("commands"); adding an item raises only the collection's
        /// CollectionChanged.
        /// </summary>
        public ObservableCollection<twitchCommand> commands
        {
            get { return _commands; }
            set { _commands = value; OnPropertyChanged("commands"); }
        } ObservableCollection<twitchCommand> _commands = new ObservableCollection<twitchCommand>();
        /// <summary>
        /// Same pattern as commands: starts empty, and only a whole replacement raises
        /// PropertyChanged("timers").
        /// </summary>
        public ObservableCollection<twitchTimer> timers
        {
            get { return _timers; }
            set { _timers = value; OnPropertyChanged("timers"); }
        } ObservableCollection<twitchTimer> _timers = new ObservableCollection<twitchTimer>();


        // Notifications
        public bool enableLanding
        {
            get { return _enableLanding; }
            set { _enableLanding = value; OnPropertyChanged("enableLanding"); }
        }
        public string notificationLanding
        {
            get { return _notificationLanding; }
            set { _notificationLanding = value; OnPropertyChanged("notificationLanding"); }
        }
        
        public bool enableSub
        {
            get { return _enableSub; }
            set { _enableSub = value; OnPropertyChanged("enableSub"); }
        }
        public string notificationSub
        {
            get { return _notificationSub; }
            set { _notificationSub = value; OnPropertyChanged("notificationSub"); }
        }

        public bool enableResub
        {
            get { return _enableResub; }
            set { _enableResub = value; OnPropertyChanged("enableResub"); }
        }
        public string notificationResub
        {
            get { return _notificationResub; }
            set { _notificationResub = value; OnPropertyChanged("notificationResub"); }
        }

        public bool enableHost
        {
            get { return _enableHost; }
            set { _enableHost = value; OnPropertyChanged("enableHost"); }
        }
        public string notificationHost
        {
            get { return _notificationHost; }
            set { _notificationHost = value; OnPropertyChanged("notificationHost"); }
        }
        public int minViewersHost
        {
            get { return _minViewersHost; }
            set { _minViewersHost = value; OnPropertyChanged("minViewersHost"); }
        }

        public bool enableRaid
        {
            get { return _enableRaid; }
            set { _enableRaid = value; OnPropertyChanged("enableRaid"); }
        }
        public string notificationRaid
        {
            get { return _notificationRaid; }
            set { _notificationRaid = value; OnPropertyChanged("notificationRaid"); }
        }
        public int minViewersRaid
        {
            get { return _minViewersRaid; }
            set { _minViewersRaid = value; OnPropertyChanged("minViewersRaid"); }
        }

        // Song Requests
        public bool songRequestsEnabled
        {
            get { return _songRequestsEnabled; }
            set { _songRequestsEnabled = value; OnPropertyChanged("songRequestsEnabled"); }
        }
        public bool hidePlayer
        {
            get { return _hidePlayer; }
            set { _hidePlayer = value; OnPropertyChanged("hidePlayer"); }
        }
        public int songRequestEntryLevel
        {
            get { return _songRequestEntryLevel; }
            set { _songRequestEntryLevel = value; OnPropertyChanged("songRequestEntryLevel"); }
        }
        public int songRequestCooldown
        {
            get { return _songRequestCooldown; }
            set { _songRequestCooldown = value; OnPropertyChanged("songRequestCooldown"); }
        }
        public int maxQueueLength
        {
            get { return _maxQueueLength; }
            set { _maxQueueLength = value; OnPropertyChanged("maxQueueLength"); }
        }
        public int maxDuration
        {
            get { return _maxDuration; }
            set { _maxDuration = value; OnPropertyChanged("maxDuration"); }
        }
        public int maxRequestsPerUser
        {
            get { return _maxRequestsPerUser; }
            set { _maxRequestsPerUser = value; OnPropertyChanged("maxRequestsPerUser"); }
        }
        public int minimumSongViews
        {
            get { return _minimumSongViews; }
            set { _minimumSongViews = value; OnPropertyChanged("minimumSongViews"); }
        }
        public bool enableLikeRatioModeration
        {
            get { return _enableLikeRatioModeration; }
            set { _enableLikeRatioModeration = value; OnPropertyChanged("enableLikeRatioModeration"); }
        }
        public bool limitToMusicCategory
        {
            get { return _limitToMusicCategory; }
            set { _limitToMusicCategory = value; OnPropertyChanged("limitToMusicCategory"); }
        }
        /// <summary>
        /// Same pattern as commands and timers. Listeners to PropertyChanged alone will not see
        /// individual requests added or removed.
        /// </summary>
        public ObservableCollection<songRequest> songRequests
        {
            get { return _songRequests; }
            set { _songRequests = value; OnPropertyChanged("songRequests"); }
        } ObservableCollection<songRequest> _songRequests = new ObservableCollection<songRequest>();

        // Competition Settings
        public bool competitionEnabled
        {
            get { return _competitionEnabled; }
            set { _competitionEnabled = value; OnPropertyChanged("competitionEnabled"); }
        }
        /// <summary>
        /// The default text holds no $(...) tokens, unlike competitionMsg below, which carries
        /// $(username), $(prediction) and $(difference).
        /// </summary>
        public string competitionActiveMsg {
            get { return _competitionActiveMsg; }
            set { _competitionActiveMsg = value; OnPropertyChanged("competitionActiveMsg"); }
        }
        public string competitionMsg
        {
            get { return _competitionMsg; }
            set { _competitionMsg = value; OnPropertyChanged("competitionMsg"); }
        }
        public int competitionEntryLevel
        {
            get { return _competitionEntryLevel; }
            set { _competitionEntryLevel = value; OnPropertyChanged("competitionEntryLevel"); }
        }
        public int competitionStartThreshold
        {
            get { return _competitionStartThreshold; }
            set { _competitionStartThreshold = value; OnPropertyChanged("competitionStartThreshold"); }
        }
        /// <summary>
        /// Stored as given with no bounds check against predictionLimitB. Whether limitPredictions
        /// is true makes no difference to what these setters accept.
        /// </summary>
        public int predictionLimitA
        {
            get { return _predictionLimitA; }
            set { _predictionLimitA = value; OnPropertyChanged("predictionLimitA"); }
        }
        public int predictionLimitB
        {
            get { return _predictionLimitB; }
            set { _predictionLimitB = value; OnPropertyChanged("predictionLimitB"); }
        }
        public bool limitPredictions
        {
            get { return _limitPredictions; }
            set { _limitPredictions = value; OnPropertyChanged("limitPredictions"); }
        }

        // Admin Privileges
        public string adminPermittedUsers
        {
            // Kept as one string rather than a collection, so any splitting into individual names
            // happens outside this property.
            get { return _adminPermittedUsers; }
            set { _adminPermittedUsers = value; OnPropertyChanged("adminPermittedUsers"); }
        }
        public bool setFlightCommandEnabled
        {
            get { return _setFlightCommandEnabled; }
            set { _setFlightCommandEnabled = value; OnPropertyChanged("setFlightCommandEnabled"); }
        }
        public bool reverseFlightCommandEnabled
        {
            get { return _reverseFlightCommandEnabled; }
            set { _reverseFlightCommandEnabled = value; OnPropertyChanged("reverseFlightCommandEnabled"); }
        }
        public bool forceCompCommandEnabled
        {
            get { return _forceCompCommandEnabled; }
            set { _forceCompCommandEnabled = value; OnPropertyChanged("forceCompCommandEnabled"); }
        }
        public bool endCompCommandEnabled
        {
            get { return _endCompCommandEnabled; }
            set { _endCompCommandEnabled = value; OnPropertyChanged("endCompCommandEnabled"); }
        }

        // Other Settings
        public bool commandsCaseSensitive
        {
            get { return _commandsCaseSensitive; }
            set { _commandsCaseSensitive = value; OnPropertyChanged("commandsCaseSensitive"); }
        }
        public bool showDebugConsole
        {
            get { return _showDebugConsole; }
            set { _showDebugConsole = value; OnPropertyChanged("showDebugConsole"); }
        }
        #endregion

    }
}
