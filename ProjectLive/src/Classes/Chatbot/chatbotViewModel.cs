/*
 * Runs a Twitch chat bot for a WPF view. It loads and saves an XML settings object, keeps two
 * account token sets encrypted with the Windows data protection API, and holds two TLS IRC
 * connections: one for a bot account that reads and answers chat, and one for the channel account
 * that receives host notices. A single 10 ms timer polls both sockets. Each line read passes
 * through keep-alive, login and PING checks before it is routed to chat-command, subscription,
 * raid or host handling, whose replies are templates filled from flight data and the viewer's
 * words. Song requests are looked up, checked and queued in the config and played through a shared
 * controller, and a landing-prediction competition is started and scored from flightDataChanged
 * calls. Login flags, disconnect tokens and the encryption entropy are shared fields, so login,
 * unlink and reset depend on the order in which they set and clear them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using Project_Live.Properties;
using System.Xml.Serialization;
using System.Threading;
using System.Web;
using System.Security.Cryptography;
using System.Linq;
using System.Net;
using Project_Live.ViewModels;
using System.Windows.Media;
using Timer = System.Timers.Timer;
using System.Collections.ObjectModel;
using CefSharp;
using CefSharp.Wpf;
using Project_Live.Enums;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Collections;
using System.Net.Security;
using Microsoft.Win32;
using System.Windows.Markup;
using System.Collections.Specialized;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using Project_Live.Annotations;

namespace Project_Live.Classes.Chatbot
{
    /// <summary>
    /// Bound by the chatbot page. Bound values raise PropertyChanged, and the public EventHandler
    /// fields are set by the view so it can react to unlinking, password checks, moderator checks
    /// and the end of the playlist.
    /// </summary>
    public class chatbotViewModel : INotifyPropertyChanged
    {

        // IRC config / data
        private byte[] botCredsEnc;
        private byte[] chnlCredsEnc;
        /// <summary>
        /// Fixed absolute path shared by serializeConfig and deSerializeConfig. At startup the
        /// constructor treats a missing file as a first run and deletes any credential folder left
        /// behind.
        /// </summary>
        private const string configPath = "C:\\TORVOLIA Software\\IxmeRix Studio\\botconfig.xml";
        private ObservableCollection<twitchCommand> _commands = new ObservableCollection<twitchCommand>();
        private ObservableCollection<twitchTimer> _timers = new ObservableCollection<twitchTimer>();
        /// <summary>
        /// Starts with the four built-in commands, so a first run with no settings file still
        /// answers them.
        /// </summary>
        private botConfig _config = new botConfig { commands = defaultCommands };
        private string _commandSearchText = "";
        private string _timerSearchText = "";
        private bool firstFollowHappened = false;
        private int lastFollowCount = 0;
        private string prevFollow = "";
        /// <summary>
        /// True once playback has been started through toggleSongPlayback. addSongRequest reads it
        /// to start the first song that enters an empty queue. It differs from isSongPlaying, which
        /// flips on every pause and resume.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// Set for songRequestCooldown seconds after a successful add. While it is set, every
        /// viewer's !sr is ignored, not only the last requester's.
        /// </summary>
        private bool isSongRequestCoolingDown = false;
        private int _volume = 100;
        private bool _isSongPlaying;
        /// <summary>
        /// Every RelayCommand below uses this field as its can-execute test, so all of them are
        /// enabled or disabled together.
        /// </summary>
        private bool _canExecute = true;
        public EventHandler songFinished;
        public EventHandler playlistFinished;

        #region Commands

        private RelayCommand _unlinkAuthCommand;
        private RelayCommand _resetConfigCommand;
        private RelayCommand _saveAuthDetailsCommand;
        private RelayCommand _loginToChatCommand;
        private RelayCommand _addCommandCommand;
        private RelayCommand _deleteCommandCommand;
        private RelayCommand _addTimerCommand;
        private RelayCommand _deleteTimerCommand;
        private RelayCommand _propertyUpdatedCommand;
        private RelayCommand _toggleSongPlaybackCommand;
        private RelayCommand _deleteSongRequestCommand;
        private RelayCommand _moveUpSongRequestCommand;
        private RelayCommand _moveDownSongRequestCommand;
        private RelayCommand _nextSongCommand;
        private RelayCommand _stopSongCommand;
        private RelayCommand _forceStartCompetitionCommand;
        private RelayCommand _passwordSetCommand;
        private RelayCommand _decryptPasswordAuthCommand;

        #endregion

        WebClient client = new WebClient();

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds the credential folder path, loads the settings file if present, works out whether
        /// the stored accounts are usable, binds the config and logs in when no password is needed.
        /// </summary>
        public chatbotViewModel()
        {
            // Credentials are kept per Windows user under LocalApplicationData, apart from the
            // settings file, which sits at a fixed machine-wide path.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Project_Live\\data";
            credDirectory = path;

            // Load config
            if (File.Exists(configPath))
            {
                // Loading replaces config through its setter, so bindings see the loaded object.
                // isAuthenticated is then recomputed below rather than taken from the file.
                deSerializeConfig();
                if (!config.isPasswordEnabled)
                {
                    // Without a password, the accounts count as authenticated only if both files
                    // decrypt with the default entropy. decrypt returns null for a missing or
                    // unreadable file.
                    config.isAuthenticated = botCredentials != null && channelCredentials != null;
                }
                else
                {
                    // With a password set, the files cannot be decrypted yet, so only their
                    // presence is checked. decryptPasswordAuth later tests the password and starts
                    // the login.
                    config.isAuthenticated = File.Exists(botCredsUri) && File.Exists(channelCredsUri);
                }
            }
            else
            {
                if (Directory.Exists(credDirectory))
                {
                    // No settings file means no known account names, so leftover credential files
                    // are removed to match.
                    ForceDeleteDirectory(credDirectory);
                }
            }

            // bindConfig must run once config is final, because it attaches handlers to that
            // instance.
            bindConfig();
            if (config.isAuthenticated && !config.isPasswordEnabled)
            {
                // Password-protected credentials wait for decryptPasswordAuth, which calls
                // loginToChat itself after a successful decrypt.
                loginToChat();
            }

        }

        /// <summary>
        /// Shows the current config's lists, hooks its timers and saves it on every change; run for
        /// the loaded config and again for the one Reset makes.
        /// </summary>
        private void bindConfig()
        {
            // Bind config events
            commands = config.commands;
            // With no search text active, commands and timers are the config's own collections, so
            // the rows shown are the ones edited and saved.
            timers = config.timers;
            // Timers read from XML have no handler yet. Timers added later are hooked in
            // timers_CollectionChanged.
            addTimerFireEventHandlers();
            config.timers.CollectionChanged += timers_CollectionChanged;
            // Any property change on the config object rewrites the whole file. Collection edits
            // are saved where the add and delete methods call serializeConfig.
            config.PropertyChanged += (o, e) =>
            {
                serializeConfig();
            };
        }

        /// <summary>
        /// Resets attributes on the folder and on everything below it before the recursive delete.
        /// setCreds marks the credential files read-only and hidden, and Directory.Delete fails on
        /// read-only files. The path must exist.
        /// </summary>
        public static void ForceDeleteDirectory(string path)
        {
            var directory = new DirectoryInfo(path) { Attributes = FileAttributes.Normal };

            foreach (var info in directory.GetFileSystemInfos("*", SearchOption.AllDirectories))
            {
                info.Attributes = FileAttributes.Normal;
            }

            directory.Delete(true);
        }

        /// <summary>
        /// Each read decrypts the cached bytes again with the current entropy and parses a new
        /// object, so changing entropy changes what this returns. Edits to the returned object are
        /// not stored unless it is passed to encrypt. Returns null when the file is missing or
        /// decryption fails.
        /// </summary>
        private twitchResponse botCredentials
        {
            get
            {
                return decrypt(AccountType.Bot);
            }
        }
        private twitchResponse channelCredentials
        {
            get
            {
                return decrypt(AccountType.Channel);
            }
        }


        /// <summary>
        /// The command list the view shows: the config's own collection when no filter is active,
        /// otherwise a separate copy rebuilt by filterCommands. Assigning it raises the change
        /// event, so the view switches lists.
        /// </summary>
        public ObservableCollection<twitchCommand> commands
        {
            get
            {
                return _commands;
            }
            set
            {
                _commands = value;
                OnPropertyChanged("commands");
            }
        }
        public ObservableCollection<twitchTimer> timers
        {
            get
            {
                return _timers;
            }
            set
            {
                _timers = value;
                OnPropertyChanged("timers");
            }
        }
        /// <summary>
        /// Hooks timerFired to each configured timer. A timer whose TimerFired already holds any
        /// handler is skipped, so timerFired is attached at most once per timer.
        /// </summary>
        void addTimerFireEventHandlers()
        {
            foreach (var timer in config.timers)
            {
                if (timer.TimerFired == null)
                {
                    timer.TimerFired += timerFired;
                }
            }
        }
        /// <summary>
        /// Timer messages are dropped, not queued, while the bot is not logged in. The response is
        /// filled with live flight values at the moment the timer fires, so repeated posts show
        /// current data.
        /// </summary>
        void timerFired(object sender, EventArgs e)
        {
            if (!isLoggedIn)
                return;
            var timer = (twitchTimer)sender;
            string message = timer.response;
            sendChat(populateMessageArgs(message));

        }
        private void propertyUpdated()
        {
            serializeConfig();
        }
        public botConfig config
        {
            get
            {
                return _config;
            }
            set
            {
                _config = value;
                OnPropertyChanged("config");
            }
        }
        /// <summary>
        /// Serializes the whole config to a string first and then writes the file in one call, so
        /// the file is replaced whole rather than edited.
        /// </summary>
        public async void serializeConfig()
        {
            StringWriter sw = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(botConfig));
            serializer.Serialize(sw, config);
            try
            {
                File.WriteAllText(configPath, sw.ToString());
            }
            catch(Exception e)
            {
                
            }
           
        }
        /// <summary>
        /// Assigns through the config setter so PropertyChanged fires. Handlers are not carried
        /// over; the constructor's bindConfig attaches them to this new instance.
        /// </summary>
        private void deSerializeConfig()
        {
            if (!File.Exists(configPath))
                return;
            TextReader reader = new StringReader(File.ReadAllText(configPath));
            XmlSerializer serializer = new XmlSerializer(typeof(botConfig));
            config = (botConfig)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Setting the text filters at once. This setter raises no change event itself, but
        /// filterCommands replaces commands, which does.
        /// </summary>
        public string commandSearchText
        {
            get
            {
                return _commandSearchText;
            }
            set
            {
                _commandSearchText = value;
                filterCommands(value);
            }
        }

        /// <summary>
        /// Case-insensitive substring match on trigger or response. Example: "ETA" becomes "eta"
        /// and keeps "!flight", whose response contains "ETA:". Empty text restores the config's
        /// own collection. A filtered list is a separate collection, so items added to it would not
        /// be saved, which is why addCommand inserts into config.commands and then filters again.
        /// </summary>
        private void filterCommands(string searchText)
        {
            if (searchText == "")
            {
                commands = config.commands;
                return;
            }
            searchText = searchText.ToLower();
            commands = new ObservableCollection<twitchCommand>();
            foreach (var command in config.commands)
            {
                if (command.activationText.ToLower().Contains(searchText) || command.response.ToLower().Contains(searchText))
                {
                    commands.Add(command);
                }
            }
        }

        public string timerSearchText
        {
            get
            {
                return _timerSearchText;
            }
            set
            {
                _timerSearchText = value;
                filterTimers(value);
            }
        }

        /// <summary>
        /// Same filter as filterCommands, but matching on the timer's name instead of a trigger.
        /// </summary>
        private void filterTimers(string searchText)
        {
            if (searchText == "")
            {
                timers = config.timers;
                return;
            }
            searchText = searchText.ToLower();
            timers = new ObservableCollection<twitchTimer>();
            foreach (var timer in config.timers)
            {
                if (timer.name.ToLower().Contains(searchText) || timer.response.ToLower().Contains(searchText))
                {
                    timers.Add(timer);
                }
            }
        }

        /// <summary>
        /// Keeps timerFired in step with config.timers. Removed timers are unhooked so a deleted
        /// timer stops posting to chat. Added timers are hooked unless they already carry a
        /// handler.
        /// </summary>
        private void timers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((twitchTimer)item).TimerFired -= timerFired;
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    if (((twitchTimer)item).TimerFired == null)
                    {
                        ((twitchTimer)item).TimerFired += timerFired;
                    }
                }
            }
        }

        /// <summary>
        /// New commands go to the top of the list. The search is run again only when one is active,
        /// so a filtered view stays in step with the config.
        /// </summary>
        private void addCommand()
        {
            twitchCommand command = new twitchCommand
            {
                isNewCommand = true
            };
            config.commands.Insert(0, command);
            if (!string.IsNullOrEmpty(commandSearchText))
            {
                filterCommands(commandSearchText);
            }
            serializeConfig();
        }
        /// <summary>
        /// The parameter is the row the delete button belongs to. Removing an item that is not in
        /// the list changes nothing, and the file is still rewritten.
        /// </summary>
        private void deleteCommand(object param)
        {
            twitchCommand command = (twitchCommand)param;
            config.commands.Remove(command);
            serializeConfig();
            if (!string.IsNullOrEmpty(commandSearchText))
            {
                filterCommands(commandSearchText);
            }
        }
        /// <summary>
        /// Mirrors addCommand for timers. The insert raises CollectionChanged, so the new timer is
        /// hooked before it is saved.
        /// </summary>
        private void addTimer()
        {
            twitchTimer timer = new twitchTimer
            {
                isNewTimer = true
            };
            config.timers.Insert(0, timer);
            if (!string.IsNullOrEmpty(timerSearchText))
            {
                filterTimers(timerSearchText);
            }
            serializeConfig();
        }
        private void deleteTimer(object param)
        {
            twitchTimer timer = (twitchTimer)param;
            config.timers.Remove(timer);
            serializeConfig();
            if (!string.IsNullOrEmpty(timerSearchText))
            {
                filterTimers(timerSearchText);
            }
        }

        /// <summary>
        /// $(landingrate) is filled before the general placeholders, so a template can use it
        /// alongside flight values. The caller passes the rate already rounded to a whole number.
        /// </summary>
        private void landingNotification(int landingRate)
        {
            if (!config.enableLanding)
                return;
            string message = config.notificationLanding;
            message = message.Replace("$(landingrate)", landingRate.ToString());
            message = populateMessageArgs(message);
            sendChat(message);
        }

        /// <summary>
        /// tier arrives as 0, 1 or 2 from handleIncomingMessage and is shown 1-based. Example: plan
        /// 2000 gives subTier 1, so $(subtier) becomes 2. The viewer's message passes through
        /// viewerText first, so its text cannot add placeholders for populateMessageArgs to expand.
        /// </summary>
        private void incomingSub(string username, int tier, string message)
        {
            if (!config.enableSub)
                return;
            tier++;
            string notificationMessage = config.notificationSub;
            notificationMessage = notificationMessage.Replace("$(username)", username);
            notificationMessage = notificationMessage.Replace("$(subtier)", tier.ToString());
            notificationMessage = notificationMessage.Replace("$(submessage)", viewerText(message));
            notificationMessage = populateMessageArgs(notificationMessage);
            sendChat(notificationMessage);
        }
        /// <summary>
        /// Same as incomingSub plus $(submonths), which comes from the cumulative-months tag. A
        /// missing tag leaves 0.
        /// </summary>
        private void incomingResub(string username, int tier, int months, string message)
        {
            if (!config.enableResub)
                return;
            tier++;
            string notificationMessage = config.notificationResub;
            notificationMessage = notificationMessage.Replace("$(username)", username);
            notificationMessage = notificationMessage.Replace("$(subtier)", tier.ToString());
            notificationMessage = notificationMessage.Replace("$(submonths)", months.ToString());
            notificationMessage = notificationMessage.Replace("$(submessage)", viewerText(message));
            notificationMessage = populateMessageArgs(notificationMessage);
            sendChat(notificationMessage);
        }
        /// <summary>
        /// Hosts below minViewersHost are ignored. Example: with minViewersHost 5, a host with 3
        /// viewers sends nothing and one with 5 or more sends the message. A host notice without a
        /// viewer count arrives as 0.
        /// </summary>
        private void incomingHost(string username, int viewerCount)
        {
            if (!config.enableHost)
                return;
            if (viewerCount < config.minViewersHost)
                return;
            string notificationMessage = config.notificationHost;
            notificationMessage = notificationMessage.Replace("$(username)", username);
            notificationMessage = notificationMessage.Replace("$(viewercount)", viewerCount.ToString());
            notificationMessage = populateMessageArgs(notificationMessage);
            sendChat(notificationMessage);
        }
        /// <summary>
        /// Same threshold rule as hosts, using minViewersRaid and the raid's viewer-count tag.
        /// </summary>
        private void incomingRaid(string username, int viewerCount)
        {
            if (!config.enableRaid)
                return;
            if (viewerCount < config.minViewersRaid)
                return;
            string notificationMessage = config.notificationRaid;
            notificationMessage = notificationMessage.Replace("$(username)", username);
            notificationMessage = notificationMessage.Replace("$(viewercount)", viewerCount.ToString());
            notificationMessage = populateMessageArgs(notificationMessage);
            sendChat(notificationMessage);
        }
        private void incomingFollow(string username)
        {
            Console.WriteLine("{0} just followed.", username);
        }

        async void updateLatestFollower(object sender, ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// Also pushes the value to the shared player controller, so the volume takes effect on
        /// playback right away.
        /// </summary>
        public int volume
        {
            get
            {
                return _volume;
            }
            set
            {
                _volume = value;
                OnPropertyChanged("volume");
                globalFields._controller.songVolume = value;
            }
        }

        /// <summary>
        /// Reads the video's details from the YouTube video-info endpoint. The reply is URL-encoded
        /// form data whose player_response field holds JSON, and each value is cut out with
        /// getJsonValue, which takes the first occurrence of a key anywhere in that JSON. Any parse
        /// or network failure throws to addSongRequest, which drops the request.
        /// </summary>
        private async Task<songRequest> GetSongRequestAsync(string videoId, string user)
        {
            string videoTitle = "";
            int videoDuration = 0;
            long viewCount = 0;
            string category = "";
            bool hasMoreLikesThanDislikes = false;

            // The embed address is URL-encoded so its own ':' and '/' stay inside the eurl
            // parameter of the query string.
            string url = HttpUtility
             .UrlEncode("https://youtube.googleapis.com/v/" + videoId);

            string constructedURL = $"https://youtube.com/get_video_info?video_id={videoId}&el=embedded&eurl={url}&hl=en";

            // A client of its own: one WebClient runs one request at a time, and requests overlap.
            var info = HttpUtility.ParseQueryString(await new WebClient().DownloadStringTaskAsync(constructedURL));

            var player_response = info.Get("player_response");

            videoTitle = getJsonValue(player_response, "title");
            // Convert throws on text that is not a number, which ends the lookup with an
            // exception.
            videoDuration = Convert.ToInt32(getJsonValue(player_response, "lengthSeconds"));
            category = getJsonValue(player_response, "category");
            viewCount = Convert.ToInt64(getJsonValue(player_response, "viewCount"));

            // When ratings are disabled, hasMoreLikesThanDislikes stays false, so the like-ratio
            // check in addSongRequest rejects such videos when it is turned on.
            if (getJsonValue(player_response, "allowRatings").Equals("true"))
            {
                // InvariantCulture lets a value such as "4.5" parse on systems that use a comma as
                // the decimal separator. An average of 3 or more counts as more likes than
                // dislikes.
                double averageRating = Convert.ToDouble(getJsonValue(player_response, "averageRating"), CultureInfo.InvariantCulture);
                hasMoreLikesThanDislikes = averageRating >= 3;
            }

            return new songRequest()
            {
                id = videoId,
                name = videoTitle,
                requester = user,
                category = category,
                duration = videoDuration,
                hasMoreLikesThanDislikes = hasMoreLikesThanDislikes,
                viewCount = viewCount
            };


        }

        /// <summary>
        /// Removes only this viewer's latest request; LastOrDefault follows queue order. The queue
        /// is bound to the view and this runs on a timer thread, so the removal is made on the UI
        /// thread. A viewer with nothing queued gets no reply.
        /// </summary>
        private void removeLastSongRequest(string username)
        {
            var request = config.songRequests.LastOrDefault(x => x.requester == username);
            if (request == null)
                return;
            sendChat("@" + username + ", removed the song \"" + request.name + "\" from the playlist.");
            Application.Current.Dispatcher.Invoke(() =>
            {
                config.songRequests.Remove(request);
            });
        }

        /// <summary>
        /// The queue's first entry is the current song; playSong reads index 0 and nextSong removes
        /// index 0.
        /// </summary>
        private void sendCurrentSong()
        {
            if (isSongPlaying)
            {
                sendChat("Current song is \"" + config.songRequests[0].name + "\" requested by @" + config.songRequests[0].requester + ".");
                return;
            }
            sendChat("No song is currently playing.");
        }

        /// <summary>
        /// Checks queue limits, turns the text into a video id (from a link or through a search
        /// service), reads the video's details, applies the moderation settings, then queues the
        /// song and starts the request cooldown. Each rejection tells the viewer why in chat,
        /// except failed lookups, which end silently.
        /// </summary>
        private async void addSongRequest(string searchTerm, string username)
        {
            // check for song request limit
            if (config.songRequests.Count >= config.maxQueueLength)
            {
                sendChat("@" + username + ", the playlist is currently full.");
                return;
            }

            // check for max requests per user
            if (config.songRequests.Where(x => x.requester == username).Count() >= config.maxRequestsPerUser)
            {
                sendChat("@" + username + ", you have requested the maximum amount of songs you are allowed to request. Please try again later.");
                return;
            }


            // Starts true and is cleared when the text is not a YouTube link or the link does not
            // answer. Either way the text is then used as a search term.
            bool isUrl = true;
            Uri songUri;

            // Only a link to YouTube itself is requested; any other text is searched for.
            if ((searchTerm.Contains(@"youtube.com/watch?v=") || searchTerm.Contains("youtu.be/"))
                && Uri.TryCreate(searchTerm, UriKind.Absolute, out songUri)
                && (songUri.Scheme == Uri.UriSchemeHttps || songUri.Scheme == Uri.UriSchemeHttp)
                && (songUri.Host == "youtu.be" || songUri.Host == "youtube.com" || songUri.Host.EndsWith(".youtube.com")))
            {
                // A HEAD request checks that the link answers before its id is taken. Any failure,
                // including an error status or timeout, sends the text to the search path instead.
                // Proxy is null, so the system proxy is not used.
                try
                {
                    WebRequest theRequest = WebRequest.Create(searchTerm);
                    theRequest.Method = "HEAD";
                    theRequest.Proxy = null;
                    WebResponse response = theRequest.GetResponse();
                    response.Dispose();
                }
                catch (Exception)
                {
                    isUrl = false;
                }

            }
            else
            {
                isUrl = false;
            }
            string id;
            if (!isUrl)
            {
                using (WebClient client = new WebClient())
                {
                    try
                    {
                        // The search service answers with the id as plain text. The term is
                        // escaped so spaces and '&' stay inside the one parameter.
                        id = client.DownloadString("https://decapi.me/youtube/videoid?search=" + Uri.EscapeDataString(searchTerm));
                    }
                    catch (WebException)
                    {
                        // The search could not be made, so nothing is added.
                        return;
                    }
                }
            }
            else
            {
                string watchPrefix = "watch?v=";
                string shortLinkPrefix = "be/";
                if (searchTerm.Contains(watchPrefix))
                {
                    // Example: ".../watch?v=abc123&t=30" gives "abc123&t=30" after the prefix and
                    // "abc123" after the split.
                    int startPos = searchTerm.IndexOf(watchPrefix) + watchPrefix.Length;
                    // The id ends where further parameters such as a timestamp begin.
                    id = searchTerm.Substring(startPos).Split('&', '?', '#')[0];
                }
                else
                {
                    // Example: ".../youtu.be/abc123?t=30" gives "abc123" after "be/" and the
                    // split.
                    int startPos = searchTerm.IndexOf(shortLinkPrefix) + shortLinkPrefix.Length;
                    id = searchTerm.Substring(startPos).Split('&', '?', '#')[0];
                }
            }
            // check for same song in playlist
            if (config.songRequests.Where(x => x.id == id).Count() > 0)
            {
                sendChat("@" + username + ", that song is already in the playlist.");
                return;
            }

            songRequest song;
            try
            {
                song = await GetSongRequestAsync(id, username);
            }
            catch (Exception)
            {
                // A video whose details cannot be read is not added.
                return;
            }
            // The category is compared case-insensitively, and only when limitToMusicCategory is
            // set.
            if (!song.category.ToLower().Equals("music") && config.limitToMusicCategory)
            {
                sendChat("@" + username + " Invalid Request! (The requested video is not in the music category)");
                return;
            }
            if (song.viewCount < config.minimumSongViews)
            {
                sendChat("@" + username + " Invalid Request! (The requested video does not have enough views)");
                return;
            }
            // maxDuration is in minutes and duration in seconds. Example: maxDuration 6 allows 360
            // s, so a 361 s video is rejected and a 360 s one passes.
            if (song.duration > config.maxDuration * 60)
            {
                sendChat("@" + username + " Invalid Request! (The video is too long)");
                return;
            }
            if (!song.hasMoreLikesThanDislikes && config.enableLikeRatioModeration)
            {
                sendChat("@" + username + " Invalid Request! (The video has more dislikes than likes)");
                return;
            }
            sendChat("@" + username + ", added \"" + song.name + "\" to the playlist.");
            // Dispatcher.Invoke waits for the add to finish, so the count checked below already
            // includes the new song.
            Application.Current.Dispatcher.Invoke(() =>
            {
                config.songRequests.Add(song);
            });
            // A count of 1 means the queue was empty before this add. With playback switched on,
            // the song starts now; otherwise it waits for toggleSongPlayback.
            if (config.songRequests.Count == 1 && isPlaying)
            {
                playSong();
            }
            // The cooldown starts only after a successful add; rejected and duplicate requests do
            // not start it. Example: songRequestCooldown 10 ignores all !sr for 10 s, after which
            // the continuation clears the flag.
            isSongRequestCoolingDown = true;
            await Task.Delay(config.songRequestCooldown * 1000);
            isSongRequestCoolingDown = false;
        }

        public bool isSongPlaying
        {
            get
            {
                return _isSongPlaying;
            }
            set
            {
                _isSongPlaying = value;
                OnPropertyChanged("isSongPlaying");
            }
        }
        /// <summary>
        /// The first press with a non-empty queue starts the first song and sets isPlaying. Every
        /// press then flips isSongPlaying and sends 1 or 0 to the controller. Trace with two songs
        /// queued: first press plays, isSongPlaying true, controller 1; second press gives false
        /// and 0. An empty queue resets both flags without telling the controller.
        /// </summary>
        private void toggleSongPlayback()
        {
            if (config.songRequests.Count == 0)
            {
                isSongPlaying = false;
                isPlaying = false;
                return;
            }
            if (!isPlaying)
            {
                playSong();
                isPlaying = true;
            }
            isSongPlaying = !isSongPlaying;
            globalFields._controller.songPlaying = isSongPlaying ? 1 : 0;
        }
        private void deleteSongRequest(object param)
        {
            songRequest request = (songRequest)param;
            config.songRequests.Remove(request);
        }
        /// <summary>
        /// Swaps through the indexer. On an ObservableCollection each assignment raises a Replace
        /// notification, so the view sees two changes.
        /// </summary>
        public static void Swap<T>(IList<T> list, int indexA, int indexB)
        {
            T tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
        }
        private void moveUpSongRequest(object param)
        {
            songRequest request = (songRequest)param;
            int index = config.songRequests.IndexOf(request);
            // The first entry cannot move up. Moving the second entry up puts it at index 0, the
            // slot that playSong and sendCurrentSong read.
            if (index == 0)
            {
                return;
            }
            Swap(config.songRequests, index, index - 1);
        }
        private void moveDownSongRequest(object param)
        {
            songRequest request = (songRequest)param;
            int index = config.songRequests.IndexOf(request);
            // The last entry cannot move down. The check compares against Count - 1 after looking
            // up the item's position.
            if (index == config.songRequests.Count - 1)
            {
                return;
            }
            Swap(config.songRequests, index, index + 1);
        }
        /// <summary>
        /// Drops the current song (index 0) on the UI thread. Then it plays the new first song or,
        /// if the queue is now empty, stops and raises playlistFinished.
        /// </summary>
        public void nextSong()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (config.songRequests.Count != 0)
                    {
                        config.songRequests.RemoveAt(0);
                    }
                });
            }
            catch (Exception)
            {

            }
            // Read after Invoke has returned, so the count reflects the removal.
            if (config.songRequests.Count != 0)
            {
                playSong();
                return;
            }
            stopSong();
        }
        private async void playSong()
        {
            // Playback is started only by handing the first queued id to the shared controller.
            globalFields._controller.songId = config.songRequests[0].id;
            await Task.Delay(500);

        }
        /// <summary>
        /// An empty id clears the controller's song. playlistFinished is invoked without a null
        /// check, so the view must set it before a stop or the end of the queue.
        /// </summary>
        private void stopSong()
        {
            globalFields._controller.songId = "";
            playlistFinished(this, new EventArgs());
            isSongPlaying = false;
            isPlaying = false;
        }

        /// <summary>
        /// Reads each account's file once and caches the bytes. Each call then unprotects them with
        /// the current entropy and parses the XML. Any failure gives null, including a wrong
        /// password, where Unprotect returns null and GetString throws; decryptPasswordAuth relies
        /// on this null.
        /// </summary>
        private twitchResponse decrypt(AccountType type)
        {
            try
            {
                if (!File.Exists(type == AccountType.Bot ? botCredsUri : channelCredsUri))
                {
                    return null;
                }
                if (type == AccountType.Bot && botCredsEnc == null)
                {
                    botCredsEnc = readCreds(botCredsUri);
                }
                else if (type == AccountType.Channel && chnlCredsEnc == null)
                {
                    chnlCredsEnc = readCreds(channelCredsUri);
                }
                byte[] decrypted = Unprotect(type == AccountType.Bot ? botCredsEnc : chnlCredsEnc);
                string xml = Encoding.ASCII.GetString(decrypted);
                return deSerializeCreds(xml);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Serializes, protects with the current entropy and writes through setCreds. Returns false
        /// only when the write throws. The folder is created again and hidden first because
        /// unlinkAuth may have deleted it.
        /// </summary>
        private bool encrypt(twitchResponse details, AccountType type)
        {
            string xml = serializeCreds(details);
            byte[] encrypted = Protect(Encoding.ASCII.GetBytes(xml));
            var di = Directory.CreateDirectory(credDirectory);
            di.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            try
            {
                setCreds(encrypted, type);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each command below is created on first read and reused after that. The execute lambda
        /// forwards the bound parameter where the target method takes one.
        /// </summary>
        public ICommand unlinkAuthCommand
        {
            get
            {
                if (_unlinkAuthCommand == null)
                {
                    _unlinkAuthCommand = new RelayCommand(param => unlinkAuth(),
                        param => this._canExecute
                    );
                }
                return _unlinkAuthCommand;
            }
        }
        public ICommand resetConfigCommand
        {
            get
            {
                if (_resetConfigCommand == null)
                {
                    _resetConfigCommand = new RelayCommand(param => resetConfig(),
                        param => this._canExecute
                    );
                }
                return _resetConfigCommand;
            }
        }
        public ICommand saveAuthDetailsCommand
        {
            get
            {
                if (_saveAuthDetailsCommand == null)
                {
                    _saveAuthDetailsCommand = new RelayCommand(param => saveAuthDetails(param),
                        param => this._canExecute
                    );
                }
                return _saveAuthDetailsCommand;
            }
        }
        public ICommand loginToChatCommand
        {
            get
            {
                if (_loginToChatCommand == null)
                {
                    _loginToChatCommand = new RelayCommand(param => loginToChat(),
                        param => this._canExecute
                    );
                }
                return _loginToChatCommand;
            }
        }
        public ICommand addCommandCommand
        {
            get
            {
                if (_addCommandCommand == null)
                {
                    _addCommandCommand = new RelayCommand(param => addCommand(),
                        param => this._canExecute
                    );
                }
                return _addCommandCommand;
            }
        }
        public ICommand deleteCommandCommand
        {
            get
            {
                if (_deleteCommandCommand == null)
                {
                    _deleteCommandCommand = new RelayCommand(param => deleteCommand(param),
                        param => this._canExecute
                    );
                }
                return _deleteCommandCommand;
            }
        }
        public ICommand addTimerCommand
        {
            get
            {
                if (_addTimerCommand == null)
                {
                    _addTimerCommand = new RelayCommand(param => addTimer(),
                        param => this._canExecute
                    );
                }
                return _addTimerCommand;
            }
        }
        public ICommand deleteTimerCommand
        {
            get
            {
                if (_deleteTimerCommand == null)
                {
                    _deleteTimerCommand = new RelayCommand(param => deleteTimer(param),
                        param => this._canExecute
                    );
                }
                return _deleteTimerCommand;
            }
        }

        public ICommand propertyUpdatedCommand
        {
            get
            {
                if (_propertyUpdatedCommand == null)
                {
                    _propertyUpdatedCommand = new RelayCommand(param => propertyUpdated(),
                        param => this._canExecute
                    );
                }
                return _propertyUpdatedCommand;
            }
        }
        public ICommand toggleSongPlaybackCommand
        {
            get
            {
                if (_toggleSongPlaybackCommand == null)
                {
                    _toggleSongPlaybackCommand = new RelayCommand(param => toggleSongPlayback(),
                        param => this._canExecute
                    );
                }
                return _toggleSongPlaybackCommand;
            }
        }
        public ICommand deleteSongRequestCommand
        {
            get
            {
                if (_deleteSongRequestCommand == null)
                {
                    _deleteSongRequestCommand = new RelayCommand(param => deleteSongRequest(param),
                        param => this._canExecute
                    );
                }
                return _deleteSongRequestCommand;
            }
        }
        public ICommand moveUpSongRequestCommand
        {
            get
            {
                if (_moveUpSongRequestCommand == null)
                {
                    _moveUpSongRequestCommand = new RelayCommand(param => moveUpSongRequest(param),
                        param => this._canExecute
                    );
                }
                return _moveUpSongRequestCommand;
            }
        }
        public ICommand moveDownSongRequestCommand
        {
            get
            {
                if (_moveDownSongRequestCommand == null)
                {
                    _moveDownSongRequestCommand = new RelayCommand(param => moveDownSongRequest(param),
                        param => this._canExecute
                    );
                }
                return _moveDownSongRequestCommand;
            }
        }
        public ICommand nextSongCommand
        {
            get
            {
                if (_nextSongCommand == null)
                {
                    _nextSongCommand = new RelayCommand(param => nextSong(),
                        param => this._canExecute
                    );
                }
                return _nextSongCommand;
            }
        }
        public ICommand stopSongCommand
        {
            get
            {
                if (_stopSongCommand == null)
                {
                    _stopSongCommand = new RelayCommand(param => stopSong(),
                        param => this._canExecute
                    );
                }
                return _stopSongCommand;
            }
        }
        public ICommand forceStartCompetitionCommand
        {
            get
            {
                if (_forceStartCompetitionCommand == null)
                {
                    // Does the same as the chat command !fc: it only marks the competition forced,
                    // and the next flightDataChanged call starts it.
                    _forceStartCompetitionCommand = new RelayCommand(param => forceStartCompetition(),
                        param => this._canExecute
                    );
                }
                return _forceStartCompetitionCommand;
            }
        }
        public ICommand passwordSetCommand
        {
            get
            {
                if (_passwordSetCommand == null)
                {
                    _passwordSetCommand = new RelayCommand(param => passwordSet(param),
                        param => this._canExecute
                    );
                }
                return _passwordSetCommand;
            }
        }
        public ICommand decryptPasswordAuthCommand
        {
            get
            {
                if (_decryptPasswordAuthCommand == null)
                {
                    _decryptPasswordAuthCommand = new RelayCommand(param => decryptPasswordAuth(param),
                        param => this._canExecute
                    );
                }
                return _decryptPasswordAuthCommand;
            }
        }

        /// <summary>
        /// Extra bytes mixed into the data protection key when no password is set. With a password,
        /// the password's ASCII bytes take their place. Static, so it is shared by every instance
        /// and by the static Protect and Unprotect.
        /// </summary>
        private static readonly byte[] defaultEntropy = Encoding.ASCII.GetBytes("ENTROPY_PLACEHOLDER");
        /// <summary>
        /// The entropy currently in use. passwordSet compares it with defaultEntropy by reference
        /// to tell whether a password is active.
        /// </summary>
        private static byte[] entropy = defaultEntropy;


        /// <summary>
        /// An empty password turns protection off and a non-empty one re-encrypts both token sets
        /// under it. In both cases login follows and DecryptSuccessful tells the view to close its
        /// prompt.
        /// </summary>
        private async void passwordSet(object param)
        {
            string pass = (string)param;
            if (String.IsNullOrEmpty(pass))
            {
                // If entropy is already the default, the files are already stored without a
                // password and nothing is rewritten.
                if (entropy != defaultEntropy)
                {
                    // Credentials saved under an earlier password are saved again without it, as
                    // the next start reads them with the default.
                    twitchResponse botCreds = botCredentials;
                    twitchResponse channelCreds = channelCredentials;
                    entropy = defaultEntropy;
                    encrypt(botCreds, AccountType.Bot);
                    encrypt(channelCreds, AccountType.Channel);
                }
                config.isPasswordEnabled = false;
                config.isAuthenticated = true;
                DecryptSuccessful?.Invoke(this, new EventArgs());
                loginToChat();
                return;
            }
            config.isPasswordEnabled = true;
            // The tokens are read before entropy changes, because they can only be decrypted with
            // the entropy they were saved under.
            twitchResponse botDetails = botCredentials;
            twitchResponse channelDetails = channelCredentials;
            entropy = Encoding.ASCII.GetBytes(pass);
            // Reuses the sign-in save path, which writes the file with the new entropy and also
            // reloads the account name and id from the token.
            saveAuthDetails(botDetails);
            saveAuthDetails(channelDetails);
            DecryptSuccessful?.Invoke(this, new EventArgs());
            loginToChat();
        }
        /// <summary>
        /// Sets the entered password as the entropy and tests it by decrypting both files. A wrong
        /// password makes a property null, so DecryptFail fires and entropy keeps the wrong value
        /// until the next attempt replaces it.
        /// </summary>
        private void decryptPasswordAuth(object param)
        {
            string pass = (string)param;
            entropy = Encoding.ASCII.GetBytes(pass);
            if (botCredentials == null || channelCredentials == null)
            {
                DecryptFail?.Invoke(this, new EventArgs());
                return;
            }
            DecryptSuccessful?.Invoke(this, new EventArgs());
            loginToChat();
        }
        public EventHandler DecryptFail;
        public EventHandler DecryptSuccessful;
        private string botCredsUri
        {
            get
            {
                // The two accounts are told apart only by these two file names inside
                // credDirectory.
                return credDirectory + "\\01.dat";
            }
        }
        private string channelCredsUri
        {
            get
            {
                return credDirectory + "\\02.dat";
            }
        }
        private string credDirectory;

        #region Server/Messaging Data and methods

        // IRC Details
        const string server = "irc.chat.twitch.tv";
        /// <summary>
        /// TLS port of Twitch chat, which is why both connections wrap the socket in an SslStream.
        /// </summary>
        const int port = 6697;

        // Bot client connection
        TcpClient irc;
        SslStream stream;
        StreamReader reader;
        StreamWriter writer;

        // Streamer connection
        TcpClient ircStreamer;
        SslStream streamStreamer;
        StreamReader readerStreamer;
        StreamWriter writerStreamer;

        bool isLoggedIn = false;
        bool isLoggedInStreamer = false;
        bool hasReceivedJoinConfirmationBot = false;
        bool hasReceivedJoinConfirmationStreamer = false;

        /// <summary>
        /// One 10 ms polling timer serves both connections; ReadStream and ReadStreamStreamer are
        /// attached to Elapsed at login and detached on errors. System.Timers.Timer raises Elapsed
        /// on pool threads, so reading and all chat handling run off the UI thread, which is why
        /// bound collections are changed through the dispatcher.
        /// </summary>
        Timer timer = new Timer(10);

        public EventHandler Unlinked;

        /// <summary>
        /// Blocks a second unlink or reset while the first awaits token revocation. reconnect also
        /// checks it, so no reconnect starts during an unlink.
        /// </summary>
        bool unlinking = false;

        public SolidColorBrush channelStatusBrush
        {
            get
            {
                return _channelStatusBrush;
            }
            set
            {
                _channelStatusBrush = value;
                OnPropertyChanged("channelStatusBrush");
            }
        }
        public string channelStatusText
        {
            get
            {
                return _channelStatusText;
            }
            set
            {
                _channelStatusText = value;
                OnPropertyChanged("channelStatusText");
            }
        }
        public SolidColorBrush botStatusBrush
        {
            get
            {
                return _botStatusBrush;
            }
            set
            {
                _botStatusBrush = value;
                OnPropertyChanged("botStatusBrush");
            }
        }
        public string botStatusText
        {
            get
            {
                return _botStatusText;
            }
            set
            {
                _botStatusText = value;
                OnPropertyChanged("botStatusText");
            }
        }

        /// <summary>
        /// Status starts gold ("Logging in"), turns dark green when the account's welcome line
        /// arrives and red on connection or re-authentication errors.
        /// </summary>
        SolidColorBrush _channelStatusBrush = Brushes.Gold;
        string _channelStatusText = "Logging in channel account";
        SolidColorBrush _botStatusBrush = Brushes.Gold;
        string _botStatusText = "Logging in bot account";

        /// <summary>
        /// Set by a TLS failure to end the login retry loop and refuse further logins. loginToChat
        /// clears it when its loop ends, so a later login can try again.
        /// </summary>
        bool connectionKilled = false;

        /// <summary>
        /// Revokes both tokens, deletes the local copies, clears account details and login state,
        /// closes both connections and replaces the timer, then raises Unlinked.
        /// </summary>
        private async void unlinkAuth()
        {
            if (unlinking)
                return;
            unlinking = true;

            // Read before the folder is deleted: decrypt checks for the file first, so afterwards
            // these would be null even though the bytes are still cached.
            twitchResponse botCreds = botCredentials;
            twitchResponse channelCreds = channelCredentials;
            ForceDeleteDirectory(credDirectory);
            // The next sign-in is saved without the old password until one is set again.
            entropy = defaultEntropy;

            // Remove authenticated status
            config.isAuthenticated = false;
            config.streamerId = null;
            config.streamerName = null;
            config.botId = null;
            config.botName = null;
            // Login flags are cleared so a later login connects from scratch.
            isLoggedIn = false;
            hasReceivedJoinConfirmationBot = false;
            isLoggedInStreamer = false;
            hasReceivedJoinConfirmationStreamer = false;

            // Both tokens are revoked with Twitch after the local copies are gone. Each request is
            // awaited in turn.
            string revokeURL = "https://id.twitch.tv/oauth2/revoke?client_id=YOUR_TWITCH_CLIENT_ID&token=";
            HttpClient client = new HttpClient();
            if (botCreds != null)
                await client.PostAsync(revokeURL + Encoding.ASCII.GetString(botCreds.accessToken), null);
            if (channelCreds != null)
                await client.PostAsync(revokeURL + Encoding.ASCII.GetString(channelCreds.accessToken), null);

            // The logs are emptied so the next account starts with clean logs.
            log = "";
            logStreamer = "";

            // The timer is stopped before the streams are closed, so no poll runs against a
            // closing stream.
            timer.Stop();
            try
            {
                irc?.Close();
                ircStreamer?.Close();
                stream?.Dispose();
                streamStreamer?.Dispose();
                reader?.Dispose();
                readerStreamer?.Dispose();
                writer?.Dispose();
                timer?.Dispose();
            }
            catch (NullReferenceException)
            {

            }
            // A disposed timer cannot start again; the next login attaches its handlers to this one.
            timer = new Timer(10);
            // Keep-alive checks started before the unlink are no longer current, so none logs in again.
            botDisconnectToken += 1;
            streamerDisconnectToken += 1;
            // No files remain, so password protection is switched off as well.
            config.isPasswordEnabled = false;
            Unlinked?.Invoke(this, new EventArgs());
            unlinking = false;
        }
        /// <summary>
        /// Unlinks first (unlinkAuth is async void, so its revocation runs on in the background).
        /// The discarded config's timers are unhooked so they stop posting to chat, then a fresh
        /// config with new default command objects is bound and saved.
        /// </summary>
        private async void resetConfig()
        {
            if (unlinking)
                return;
            unlinkAuth();

            foreach (var timer in config.timers)
            {
                timer.TimerFired -= timerFired;
            }
            config = new botConfig();
            config.commands = defaultCommands;
            bindConfig();
            serializeConfig();
        }

        /// <summary>
        /// Starts polling, opens both connections and then retries whichever account has not yet
        /// seen its welcome line, waiting 8 s, 16 s, 32 s and so on between rounds. Example: the
        /// bot joins at once but the channel never does, so channel retries come 8, 24 and 56 s
        /// after the start. The loop also ends once a connection error sets connectionKilled.
        /// </summary>
        private async void loginToChat([CallerMemberName] string propertyName = null)
        {
            if (connectionKilled)
                return;
            // A missing timer is recreated so polling can start.
            if (timer == null)
                timer = new Timer(10);
            timer.Start();

            loginBot();
            loginStreamer();

            int delay = 8000;
            while (!connectionKilled && (!hasReceivedJoinConfirmationStreamer || !hasReceivedJoinConfirmationBot))
            {
                await Task.Delay(delay);
                delay *= 2;
                // An authentication failure also sets the join flag, so a rejected token is not
                // retried here; reAuthThenRelog takes over instead.
                if (!hasReceivedJoinConfirmationBot)
                {
                    writeLog("WARNING: Not yet logged in to chat. Trying again!");
                    isLoggedIn = false;
                    loginBot();
                }
                if (!hasReceivedJoinConfirmationStreamer)
                {
                    isLoggedInStreamer = false;
                    writeLogStreamer("WARNING: Not yet logged in to chat. Trying again!");
                    loginStreamer();
                }
            }
            // A connection error stops this login only; the next login or reconnect tries again.
            connectionKilled = false;
        }

        /// <summary>
        /// Disposes only when the object exists, so first-time logins can call it on null fields.
        /// </summary>
        void dispose(IDisposable obj)
        {
            if (obj != null)
                obj.Dispose();
        }

        /// <summary>
        /// connectionKilled is shared, so a bot TLS failure also stops the channel account's
        /// retries.
        /// </summary>
        void showBotConnectionError()
        {
            connectionKilled = true;
            botStatusBrush = Brushes.Red;
            botStatusText = "Could not connect to Twitch";
        }
        void showChannelConnectionError()
        {
            connectionKilled = true;
            channelStatusBrush = Brushes.Red;
            channelStatusText = "Could not connect to Twitch";
        }

        private async void loginBot()
        {
            // When this flag is false, the token is refreshed first and reAuthThenRelog calls back
            // into loginBot once it succeeds. The flag is set before the refresh so that call
            // connects instead of refreshing again.
            if (!botTokenRefreshed)
            {
                botTokenRefreshed = true;
                reAuthThenRelog(AccountType.Bot);
                return;
            }
            if (connectionKilled)
                return;
            // isLoggedIn is set when connecting starts, not after success, so the retry loop's
            // overlapping calls do not open a second socket. reconnect and a failed login clear it
            // again.
            if (!isLoggedIn)
            {
                isLoggedIn = true;
                hasReceivedJoinConfirmationBot = false;

                if (irc != null)
                    dispose(irc);
                try
                {
                    irc = new TcpClient(server, port);
                }
                catch (Exception e)
                {
                    writeLog("ERROR: Could not connect to Twitch! Trying again in 5s.");
                    await Task.Delay(5000);
                    loginBot();
                    return;
                }

                // The old SslStream is disposed before a new one wraps the new socket.
                dispose(stream);
                await Task.Delay(300);
                try
                {
                    stream = new SslStream(irc.GetStream());
                    // The server name is the host the certificate is validated against. A failure
                    // here is treated as fatal for this login: status turns red, a message box is
                    // shown on the UI thread and retries stop.
                    await stream.AuthenticateAsClientAsync(server);
                }
                catch (Exception e)
                {
                    showBotConnectionError();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        return MessageBox.Show("Could not log in to Twitch! Please check your network and try again.");
                    });
                    return;
                }

                // Reader and writer are rebuilt on the new stream, since the old ones wrap the
                // disposed one.
                dispose(reader);
                reader = new StreamReader(stream);
                dispose(writer);
                writer = new StreamWriter(stream);
                // A retry must not add a second reader of the same stream.
                timer.Elapsed -= ReadStream;
                timer.Elapsed += ReadStream;
                Console.WriteLine("bot:");
                Console.WriteLine(botCredsEnc);
                // PASS and NICK go out in one write with a line break between them and are flushed
                // together. The log line hides the token. The nick is sent in lower case.
                writer.WriteLine("PASS oauth:" + Encoding.ASCII.GetString(botCredentials.accessToken) + Environment.NewLine +
                                              "NICK " + config.botName.ToLower());
                writer.Flush();
                writeLog("< PASS oauth:<credentials hidden>" + Environment.NewLine +
                                              "NICK " + config.botName.ToLower());
                // Waits for the server's answer. If ReadStream saw an authentication failure in
                // the meantime, it cleared isLoggedIn and this stops before joining.
                await Task.Delay(1000);

                if (!isLoggedIn)
                    return;

                // Joins the streamer's channel. The CAP request asks for tags and commands, which
                // provide the badges, user-id and USERNOTICE lines parsed in handleChatMessage and
                // handleIncomingMessage.
                send("JOIN #" + config.streamerName.ToLower(), true);
                send("CAP REQ :twitch.tv/tags twitch.tv/commands", true);
                await Task.Delay(500);
                // The reply to /mods is checked by checkMod, which raises ModeratorCheckFailed
                // when the bot is not listed.
                sendChat("/mods");
            }
        }

        bool botTokenRefreshed = true;
        bool streamerTokenRefreshed = true;

        /// <summary>
        /// Mirrors loginBot for the channel account. On a TLS failure it only turns the status red,
        /// with no message box, and it sends no /mods after joining.
        /// </summary>
        private async void loginStreamer()
        {
            if (!streamerTokenRefreshed)
            {
                streamerTokenRefreshed = true;
                reAuthThenRelog(AccountType.Channel);
                return;
            }
            if (connectionKilled)
                return;
            if (!isLoggedInStreamer)
            {
                isLoggedInStreamer = true;
                hasReceivedJoinConfirmationStreamer = false;

                if (ircStreamer != null)
                    dispose(ircStreamer);
                try
                {
                    ircStreamer = new TcpClient(server, port);
                }
                catch (Exception e)
                {
                    writeLogStreamer("ERROR: Could not connect to Twitch! Trying again in 5s.");
                    await Task.Delay(5000);
                    loginStreamer();
                    return;
                }

                dispose(streamStreamer);
                await Task.Delay(300);
                try
                {
                    streamStreamer = new SslStream(ircStreamer.GetStream());
                    await streamStreamer.AuthenticateAsClientAsync(server);
                }
                catch (Exception e)
                {
                    showChannelConnectionError();
                    return;
                }

                dispose(readerStreamer);
                readerStreamer = new StreamReader(streamStreamer);
                dispose(writerStreamer);
                writerStreamer = new StreamWriter(streamStreamer);
                timer.Elapsed -= ReadStreamStreamer;
                timer.Elapsed += ReadStreamStreamer;
                writerStreamer.WriteLine("PASS oauth:" + Encoding.ASCII.GetString(channelCredentials.accessToken) + Environment.NewLine +
                                              "NICK " + config.streamerName.ToLower());
                writerStreamer.Flush();
                writeLogStreamer("< PASS oauth:<credentials hidden>" + Environment.NewLine +
                                              "NICK " + config.streamerName.ToLower());
                await Task.Delay(1000);

                if (!isLoggedInStreamer)
                    return;

                // The channel account joins its own channel; host notices come in on this
                // connection.
                sendStreamer("JOIN #" + config.streamerName.ToLower(), true);

                sendStreamer("CAP REQ :twitch.tv/tags twitch.tv/commands", true);
            }
        }
        /// <summary>
        /// Dropped without notice when the bot is not logged in or the text is blank. Sent as
        /// PRIVMSG to the channel named after the streamer, in lower case.
        /// </summary>
        private void sendChat(string message)
        {
            if (!isLoggedIn)
                return;
            if (!string.IsNullOrWhiteSpace(message))
            {
                send("PRIVMSG #" + config.streamerName.ToLower() + " :" + message, true);
            }
        }
        /// <summary>
        /// A whisper is sent as a /w command inside a channel PRIVMSG. It is not gated on
        /// isLoggedIn, only on the socket check in send.
        /// </summary>
        private void sendWhisper(string message, string username)
        {
            if (!string.IsNullOrWhiteSpace(message))
            {
                send("PRIVMSG #" + config.streamerName.ToLower() + " :/w " + username + " " + message, true);
            }
        }

        public bool allAuthed { get; set; }
        bool botAuthed = false;
        bool channelAuthed = false;
        public EventHandler OnAllAuthed;
        private string _log = "";
        private string _logStreamer = "";

        /// <summary>
        /// Raises OnAllAuthed once both accounts have seen their welcome line. The flags stay true
        /// once set, so every later welcome line, such as after a reconnect, raises it again.
        /// </summary>
        void updateAuthenticated(AccountType type)
        {
            if (type == AccountType.Bot)
                botAuthed = true;
            else
                channelAuthed = true;
            if (botAuthed && channelAuthed)
            {
                allAuthed = true;
                OnAllAuthed?.Invoke(this, new EventArgs());
            }
        }

        public EventHandler ModeratorCheckFailed;
        public bool HasModeratorCheckFailed = false;

        void checkMod(string message)
        {
            // Example: a line ending "...NOTICE #chan :The moderators of this channel are: modone,
            // mybot" splits on ": " to give "modone, mybot", which is then split on ", " and
            // searched for the bot's lower-case name.
            bool isMod = message.Split(new[] { ": " }, StringSplitOptions.None)[1].Split(new[] { ", " }, StringSplitOptions.None)
            .Contains(config.botName.ToLower());
            if (!isMod)
            {
                ModeratorCheckFailed?.Invoke(this, new EventArgs());
                HasModeratorCheckFailed = true;
            }
        }
        /// <summary>
        /// Pong flags and disconnect tokens drive the keep-alive checks below. Any new line bumps a
        /// token, so only the newest check may act, and unlinkAuth bumps both to cancel pending
        /// checks.
        /// </summary>
        bool receivedPongBot = false;
        bool receivedPongStreamer = false;
        int botDisconnectToken = 0;
        int streamerDisconnectToken = 0;

        /// <summary>
        /// Started for every line read. Trace: a line at t=0 takes token 5, another at t=30 takes
        /// 6. The t=0 check wakes at 60, sees 5 is stale and stops. The t=30 check sends PING at 90
        /// s and reconnects at 92 s if no PONG and no newer line arrived. The PONG line itself also
        /// bumps the token.
        /// </summary>
        private async void beginCheckDisconnectBot()
        {
            botDisconnectToken += 1;
            int myToken = botDisconnectToken;
            await Task.Delay(60000);
            if (myToken == botDisconnectToken)
            {
                send("PING :tmi.twitch.tv", true);
                receivedPongBot = false;

                await Task.Delay(2000);

                if (!receivedPongBot && myToken == botDisconnectToken)
                {
                    reconnect(AccountType.Bot);
                }
            }
        }
        /// <summary>
        /// Same keep-alive check for the channel connection, using its own token and pong flag.
        /// </summary>
        private async void beginCheckDisconnectStreamer()
        {
            streamerDisconnectToken += 1;
            int myToken = streamerDisconnectToken;
            await Task.Delay(60000);
            if (myToken == streamerDisconnectToken)
            {
                sendStreamer("PING :tmi.twitch.tv", true);
                receivedPongStreamer = false;

                await Task.Delay(2000);

                if (!receivedPongStreamer && myToken == streamerDisconnectToken)
                {
                    reconnect(AccountType.Channel);
                }
            }
        }

        /// <summary>
        /// Runs on every 10 ms tick and reads at most one line per tick, only when the socket
        /// reports waiting bytes. Each line is logged, restarts the keep-alive check and passes
        /// through welcome, moderator, login-failure and PING checks before chat handling.
        /// </summary>
        void ReadStream(object sender, ElapsedEventArgs e)
        {
            if (irc == null)
                return;
            int avail;
            try
            {
                // Available throws once the client has been closed by unlink or reconnect; that
                // tick is skipped.
                avail = irc.Available;
            }
            catch (ObjectDisposedException odEx)
            {
                return;
            }
            if (avail > 0)
            {
                if (reader == null)
                    return;

                string message = null;
                try
                {
                    message = reader.ReadLine();
                }
                catch (Exception except)
                {
                    // A read error detaches this reader. The keep-alive check started by the last
                    // line then sends a PING or reconnects within about a minute.
                    timer.Elapsed -= ReadStream;
                    return;
                }
                if (message == null)
                    return;

                writeLog("> " + message);
                beginCheckDisconnectBot();

                // The welcome reply after a good login contains GLHF. It confirms the join for
                // loginToChat, turns the status green and is not handled as chat.
                if (message.Contains("GLHF"))
                {
                    hasReceivedJoinConfirmationBot = true;
                    botStatusBrush = Brushes.DarkGreen;
                    botStatusText = "Bot account authenticated";
                    updateAuthenticated(AccountType.Bot);
                    return;
                }
                if (message.StartsWith("@msg-id=room_mods :tmi.twitch.tv NOTICE #") && message.Contains("The moderators"))
                {
                    checkMod(message);
                }
                if (message.StartsWith(":tmi.twitch.tv NOTICE * :Login authentication failed"))
                {
                    // The join flag is set as well so loginToChat stops retrying with the rejected
                    // token. The reader is detached because the relogin after the refresh attaches
                    // it again.
                    isLoggedIn = false;
                    hasReceivedJoinConfirmationBot = true;
                    writeLog("OAuth token expired. Reauthenticating.");
                    reAuthThenRelog(AccountType.Bot);
                    timer.Elapsed -= ReadStream;
                    return;
                }
                // PING is answered at once and goes no further.
                if (message.StartsWith("PING :tmi.twitch.tv"))
                {
                    send("PONG :tmi.twitch.tv", true);
                    return;
                }
                // Any line containing PONG counts as the reply to the keep-alive PING, and it
                // still goes on to handleIncomingMessage.
                if (message.Contains("PONG"))
                {
                    receivedPongBot = true;
                }
                handleIncomingMessage(message);
            }
        }
        /// <summary>
        /// Same polling as ReadStream for the channel connection. Unlike ReadStream, a read error
        /// does not detach it, and lines other than the welcome, login-failure and PING lines go to
        /// handleStreamerMessage, not to chat handling.
        /// </summary>
        void ReadStreamStreamer(object sender, ElapsedEventArgs e)
        {
            if (ircStreamer == null)
                return;
            int avail;
            try
            {
                avail = ircStreamer.Available;
            }
            catch (ObjectDisposedException odEx)
            {
                return;
            }
            if (avail > 0)
            {
                string message = null;
                try
                {
                    message = readerStreamer.ReadLine();
                    if (message == null)
                        return;
                }
                catch (Exception except)
                {
                    return;
                }
                writeLogStreamer("> " + message);
                beginCheckDisconnectStreamer();
                if (message.Contains("GLHF"))
                {
                    hasReceivedJoinConfirmationStreamer = true;
                    channelStatusBrush = Brushes.DarkGreen;
                    channelStatusText = "Channel account authenticated";
                    updateAuthenticated(AccountType.Channel);
                    return;
                }
                if (message.StartsWith(":tmi.twitch.tv NOTICE * :Login authentication failed"))
                {
                    isLoggedInStreamer = false;
                    hasReceivedJoinConfirmationStreamer = true;
                    writeLogStreamer("OAuth token expired. Reauthenticating.");
                    reAuthThenRelog(AccountType.Channel);
                    timer.Elapsed -= ReadStreamStreamer;
                    return;
                }
                if (message.StartsWith("PING :tmi.twitch.tv"))
                {
                    sendStreamer("PONG :tmi.twitch.tv", true);
                    return;
                }
                if (message.Contains("PONG"))
                {
                    receivedPongStreamer = true;
                }
                handleStreamerMessage(message);
            }
        }
        private void handleStreamerMessage(string message)
        {
            if (message.StartsWith(":jtv!jtv@jtv.tmi.twitch.tv PRIVMSG") && message.Contains("is now hosting you"))
            {
                string text = message.Split(new[] { " :" }, StringSplitOptions.None)[1];
                string hoster = text.Substring(0, text.IndexOf(" "));
                int count = 0;
                if (message.Contains("viewers"))
                {
                    // The hoster's name is removed first so its digits do not join the count. In
                    // the example, "12" remains. Without "viewers" in the line the count stays 0.
                    count = Convert.ToInt32(new string(message.Replace(hoster, "").Where(c => char.IsDigit(c)).ToArray()));
                }
                incomingHost(hoster, count);
            }
        }

        private void handleIncomingMessage(string message)
        {
            //if chatbot receives private message
            if (message.StartsWith(":jtv!jtv@jtv.tmi.twitch.tv PRIVMSG"))
            {
                return;
            }
            if (message.Contains("PRIVMSG"))
            {
                handleChatMessage(message);
                return;
            }
            if (message.Contains("USERNOTICE"))
            {
                // Splits into at most three parts: tags, prefix with command, and the viewer's
                // text, which keeps any " :" inside it. A notice without a message has two parts,
                // so subMsg stays empty.
                string[] parts = message.Split(new[] { " :" }, 3, StringSplitOptions.None);
                string[] tagInfo = parts[0].Split(';');
                bool isRaid = false;
                bool isSub = false;
                bool isResub = false;
                string displayName = "";
                int monthCount = 0;
                string subMsg = "";
                int subTier = 0;
                if (parts.Length > 2)
                {
                    subMsg = parts[2];
                }
                string raider = "";
                int raiderSize = 0;

                // Example:
                // "...display-name=Viewer;msg-id=resub;msg-param-cumulative-months=5;msg-param-sub-plan=2000
                // :tmi.twitch.tv USERNOTICE #chan :Great stream" gives a resub by Viewer, 5
                // months, subTier 1 (shown as tier 2) and the message "Great stream".
                foreach (string part in tagInfo)
                {
                    if (part.Contains("display-name"))
                    {
                        displayName = getPartInfo(part);
                    }
                    if (part.Contains("msg-id"))
                    {
                        string msgId = getPartInfo(part);
                        if (msgId.Equals("sub"))
                        {
                            isSub = true;
                        }
                        else if (msgId.Equals("resub"))
                        {
                            isResub = true;
                        }
                        else if (msgId.Equals("raid"))
                        {
                            isRaid = true;
                        }
                    }
                    if (part.Contains("msg-param-cumulative-months"))
                    {
                        monthCount = Convert.ToInt32(getPartInfo(part));
                    }
                    if (part.Contains("msg-param-sub-plan"))
                    {
                        string tier = getPartInfo(part);
                        // Plan 3000 maps to 2 and 2000 to 1. Any other plan value leaves 0, which
                        // is shown as tier 1.
                        if (tier.Equals("3000"))
                        {
                            subTier = 2;
                        }
                        else if (tier.Equals("2000"))
                        {
                            subTier = 1;
                        }
                    }
                    if (part.Contains("msg-param-login"))
                    {
                        raider = getPartInfo(part);
                    }
                    if (part.Contains("msg-param-viewerCount"))
                    {
                        raiderSize = Convert.ToInt32(getPartInfo(part));
                    }
                }
                // Notices other than sub, resub and raid fall through with nothing sent.
                if (isSub)
                {
                    incomingSub(displayName, subTier, subMsg);
                    return;
                }
                else if (isResub)
                {
                    incomingResub(displayName, subTier, monthCount, subMsg);
                    return;
                }
                else if (isRaid)
                {
                    incomingRaid(raider, raiderSize);
                    return;
                }
            }
        }

        string getPartInfo(string part)
        {
            // Everything after the first '='. Example: "msg-id=resub" gives "resub". With no '='
            // at all, IndexOf gives -1, so the whole part is returned.
            return part.Substring(part.IndexOf('=') + 1);
        }

        public event EventHandler<RequestReAuthEventArgs> RequestReAuth;

        /// <summary>
        /// Acts on refreshCreds's three results. 1 logs that account in again. 0 marks the config
        /// unauthenticated, turns the account red and raises RequestReAuth so the view can ask for
        /// a new sign-in. -1 turns both accounts red and reports the outage.
        /// </summary>
        private async void reAuthThenRelog(AccountType type)
        {
            int reauthSuccess = await refreshCreds(type);
            if (reauthSuccess == 1)
            {
                if (type == AccountType.Bot)
                {
                    writeLog("-----------------------------------------------");
                    writeLog("Reauthenticated. Relogging.");
                    writeLog("-----------------------------------------------");
                    loginBot();
                }
                else
                {
                    writeLogStreamer("-----------------------------------------------");
                    writeLogStreamer("Reauthenticated. Relogging.");
                    writeLogStreamer("-----------------------------------------------");
                    loginStreamer();
                }
            }
            else if (reauthSuccess == 0)
            {
                config.isAuthenticated = false;
                if (type == AccountType.Bot)
                {
                    botStatusBrush = Brushes.Red;
                    botStatusText = "Could not re-authenticate bot";
                }
                else
                {
                    channelStatusBrush = Brushes.Red;
                    channelStatusText = "Could not re-authenticate channel";
                }
                RequestReAuth?.Invoke(this, new RequestReAuthEventArgs(type));
            }
            else if (reauthSuccess == -1)
            {
                botStatusBrush = Brushes.Red;
                botStatusText = "Authentication servers down";
                channelStatusBrush = Brushes.Red;
                channelStatusText = "Authentication servers down";
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return MessageBox.Show("The chatbot authentication servers are currently down. The chatbot cannot function at this time.");
                });
            }
        }


        /// <summary>
        /// Detaches the account's reader and clears its login flag, so its login method opens a new
        /// connection. loginToChat calls both login methods, but the other account still has its
        /// flag set and is left connected.
        /// </summary>
        private async void reconnect(AccountType type)
        {
            if (unlinking)
                return;
            if (type == AccountType.Bot)
            {
                timer.Elapsed -= ReadStream;
                isLoggedIn = false;
                writeLog("-----------------------------------------------");
                writeLog("ERROR: Not connected to chat! Reconnecting.");
                writeLog("-----------------------------------------------");
            }
            else
            {
                timer.Elapsed -= ReadStreamStreamer;
                isLoggedInStreamer = false;
                writeLogStreamer("-----------------------------------------------");
                writeLogStreamer("ERROR: Not connected to chat! Reconnecting.");
                writeLogStreamer("-----------------------------------------------");
            }
            loginToChat();
        }

        /// <summary>
        /// Writes without flushing; the two-argument overload flushes. It is silently skipped when
        /// there is no connected socket.
        /// </summary>
        private void send(string message)
        {
            if (irc != null && irc.Connected)
            {
                writer.WriteLine(message);

                writeLog("< " + message);
            }
        }
        private void sendStreamer(string message)
        {
            if (ircStreamer != null && ircStreamer.Connected)
            {
                writerStreamer.WriteLine(message);
                writeLogStreamer("< " + message);
            }
        }

        public string log
        {
            get
            {
                return _log;
            }
            set
            {
                _log = value;
                OnPropertyChanged("log");
            }
        }
        public string logStreamer
        {
            get
            {
                return _logStreamer;
            }
            set
            {
                _logStreamer = value;
                OnPropertyChanged("logStreamer");
            }
        }
        /// <summary>
        /// Appends a timestamped line. The log only grows during a session, is cleared only by
        /// unlinkAuth, and each append raises PropertyChanged for the whole text.
        /// </summary>
        void writeLog(string text)
        {
            DateTime date = DateTime.Now;
            log += date.ToString("MM/dd/yyyy HH:mm:ss") + " " + text + Environment.NewLine;
        }
        void writeLogStreamer(string text)
        {
            DateTime date = DateTime.Now;
            logStreamer += date.ToString("MM/dd/yyyy HH:mm:ss") + " " + text + Environment.NewLine;
        }

        /// <summary>
        /// Any write error, such as a closed stream or disposed writer, starts a bot reconnect
        /// instead of reaching the caller.
        /// </summary>
        private void send(string message, bool flush)
        {
            try
            {
                send(message);
                if (flush)
                {
                    writer.Flush();
                }
            }
            catch (Exception e)
            {
                reconnect(AccountType.Bot);
                return;
            }
        }
        /// <summary>
        /// Same as the bot overload, but a write error reconnects the channel account.
        /// </summary>
        private void sendStreamer(string message, bool flush)
        {
            try
            {
                sendStreamer(message);
                if (flush)
                {
                    writerStreamer.Flush();
                }
            }
            catch (Exception e)
            {
                reconnect(AccountType.Channel);
                return;
            }
        }
        #endregion

        #region Chat / Command Handling
        private void handleChatMessage(string message)
        {
            if (!message.Contains("PRIVMSG"))
            {
                return;
            }
            string[] parts = message.Split(new[] { " :" }, 3, StringSplitOptions.None);
            string user;
            string commandStr;
            try
            {
                user = parts[1].Substring(0, parts[1].IndexOf("!"));
                commandStr = parts[2];
            }
            catch (Exception e)
            {
                return;
            }
            string[] tagInfo = parts[0].Split(';');
            string uid = "";
            int accessLevel = 0;
            bool isVip = false;
            foreach (string part in tagInfo)
            {
                // Access levels: 0 for anyone, 1 for followers (set later through the API check),
                // 3 for VIP, 4 for subscriber, 5 for moderator and 6 for broadcaster, with the
                // highest badge winning. Example: "subscriber/12,vip/1" gives level 4 with isVip
                // true.
                if (part.Contains("badges"))
                {
                    string badges = part.ToLower();
                    // A VIP who also subscribes or moderates still counts as a VIP.
                    isVip = badges.Contains("vip");
                    if (badges.Contains("broadcaster"))
                        accessLevel = 6;
                    else if (badges.Contains("moderator"))
                        accessLevel = 5;
                    else if (badges.Contains("subscriber"))
                        accessLevel = 4;
                    else if (badges.Contains("vip"))
                        accessLevel = 3;
                }
                if (part.Contains("user-id"))
                {
                    // The user id from the tags lets the follower checks skip the name-to-id
                    // lookup.
                    uid = part.Replace("user-id=", "");
                }
            }
            string[] words = commandStr.Split(' ');
            string initial = words[0].ToLower();



            //adminPermittedUsers
            var adminPerUsers = config.adminPermittedUsers.Split(' ').ToList();
            adminPerUsers = adminPerUsers.ConvertAll(c => c.ToLower());
            bool isAdmin = adminPerUsers.Contains(user.ToLower()) || user.ToLower().Equals(config.streamerName.ToLower());

            #region flight controls

            var flightVM = globalFields.globalFlightVM;

            if (isAdmin)
            {
                if (config.setFlightCommandEnabled)
                {
                    // Usage: "!sf dep arr callsign"; all three words are upper-cased. Missing
                    // words raise IndexOutOfRangeException, which sends a reply about missing
                    // arguments.
                    if (initial.Equals("!setflight") || initial.Equals("!sf"))
                    {
                        try
                        {
                            flightVM.preDep = words[1].ToUpper();
                            flightVM.preArr = words[2].ToUpper();
                            flightVM.preCallsign = words[3].ToUpper();
                            var result = flightVM.setFlight();
                            if (!result.Item1)
                            {
                                sendChat($"@{user}, there was an error setting the flight. The error is as follows: {result.Item2}");
                            }
                            else
                            {
                                sendChat($"@{user}, the flight from {flightVM.dep} to {flightVM.arr} with the callsign {flightVM.callsign} has been successfully set.");
                            }
                        }
                        catch (IndexOutOfRangeException e)
                        {
                            sendChat($"@{user}, one or more arguments were missing.");
                        }
                        catch (Exception)
                        {
                            sendChat($"@{user}, an unknown error occured.");
                        }
                    }
                }
                if (config.reverseFlightCommandEnabled)
                {
                    // Swaps the current departure and arrival and takes a new callsign as the only
                    // argument, for a return leg.
                    if (initial.Equals("!reverseflight") || initial.Equals("!rf"))
                    {
                        if (!flightVM.isFlightSet)
                        {
                            sendChat($"@{user}, there isn't a flight currently set.");
                        }
                        else
                        {
                            try
                            {
                                string arrival = flightVM.arr;
                                flightVM.preArr = flightVM.dep;
                                flightVM.preDep = arrival;
                                flightVM.preCallsign = words[1].ToUpper();
                                var result = flightVM.setFlight();
                                if (!result.Item1)
                                {
                                    sendChat($"@{user}, there was an error setting the flight. The error is as follows: {result.Item2}");
                                }
                                else
                                {
                                    sendChat($"@{user}, the flight from {flightVM.dep} to {flightVM.arr} with the callsign {flightVM.callsign} has been successfully set.");
                                }
                            }
                            catch (IndexOutOfRangeException e)
                            {
                                sendChat($"@{user}, one or more arguments were missing.");
                            }
                            catch (Exception)
                            {
                                sendChat($"@{user}, an unknown error occured.");
                            }
                        }
                    }
                }

                if (config.forceCompCommandEnabled)
                {
                    if (initial.Equals("!forcecompetition") || initial.Equals("!fc"))
                    {
                        forceStartCompetition();
                    }

                }

                if (config.endCompCommandEnabled)
                {
                    if (initial.Equals("!forceendcompetition") || initial.Equals("!fec"))
                    {
                        try
                        {
                            // Example: "!fec -240" scores the competition as if the aircraft had
                            // landed at -240. The number is parsed with the current culture.
                            double landing = Convert.ToDouble(words[1]);
                            onLand(landing);
                        }
                        catch (IndexOutOfRangeException)
                        {
                            sendChat($"@{user}, one or more arguments were missing.");
                        }
                        catch (Exception)
                        {
                            sendChat($"@{user}, an unknown error occured.");
                        }
                    }
                }
            }
            // Splits only at the first space, so the argument keeps its spaces. Example: "!sr some
            // song title" gives "!sr" and "some song title".
            string[] commandAndArgument = commandStr.Split(new char[] { ' ' }, 2);

            #endregion

            if (config.songRequestsEnabled)
            {
                if (initial.Equals("!songrequest") || initial.Equals("!sr"))
                {
                    if (isSongRequestCoolingDown)
                    {
                        return;
                    }
                    // With entry level 1, the follower lookup runs only for viewers who have no
                    // badge level. A failed lookup (-1) or a non-follower (0) keeps level 0.
                    // Example: entry level 4 admits subscribers, moderators and the broadcaster.
                    if (config.songRequestEntryLevel == 1 && accessLevel == 0)
                    {
                        int followerCheck = uid == "" ? isUserFollowing(user): isUserFollowingById(uid);
                        if (followerCheck == 1)
                        {
                            accessLevel = 1;
                        }
                    }
                    // !sr without an argument does nothing.
                    if (accessLevel >= config.songRequestEntryLevel && commandAndArgument.Length > 1)
                    {
                        addSongRequest(commandAndArgument[1], user);
                    }
                    return;

                }
                // These two answer only while song requests are enabled. They do not return, so a
                // custom command with the same trigger also runs.
                if (initial.Equals("!wrongsong"))
                {
                    removeLastSongRequest(user);
                }
                else if (initial.Equals("!currentsong"))
                {
                    sendCurrentSong();
                }
            }

            // !predict is handled whether or not song requests are enabled; the competition checks
            // are in addLandingPrediction.
            if (initial.Equals("!predict"))
            {
                if (config.competitionEntryLevel == 1 && accessLevel == 0)
                {
                    int followerCheck = uid == "" ? isUserFollowing(user) : isUserFollowingById(uid);
                    if (followerCheck == 1)
                    {
                        accessLevel = 1;
                    }
                }
                if (accessLevel >= config.competitionEntryLevel && commandAndArgument.Length > 1)
                    addLandingPrediction(commandAndArgument[1], user);
                return;
            }
            // The match has already started the command's cooldown, before the access checks
            // below.
            twitchCommand commandToExecute = findCommandToExecute(commandStr);
            if (commandToExecute == null)
                return;

            // scope is the minimum access level on the same scale as above, with 1 resolved
            // through the follower lookup.
            if (commandToExecute.scope == 1 && accessLevel == 0)
            {
                int followerCheck = uid == "" ? isUserFollowing(user) : isUserFollowingById(uid);
                if (followerCheck == 1)
                {
                    accessLevel = 1;
                }
            }
            // VIP-only commands admit VIPs and the broadcaster. A moderator without the VIP badge
            // is refused.
            if (commandToExecute.isVipOnly && (!isVip && accessLevel != 6))
            {
                return;
            }
            if (accessLevel < commandToExecute.scope)
            {
                return;
            }
            // Fills numbered arguments, $(query) and $(user), then channel and flight values,
            // before sending the reply as a whisper or in chat.
            string finalResponse = populateMessageArgs(commandStr, commandToExecute.response, user, commandToExecute.activationText);
            if (commandToExecute.replyInWhisper)
            {
                sendWhisper(finalResponse, user);
                return;
            }
            sendChat(finalResponse);
        }

        /// <summary>
        /// The first enabled command in list order whose trigger equals the first word wins. One
        /// that is cooling down is skipped, so a later entry with the same trigger can still match.
        /// Example with case-insensitive commands: "!Flight" matches "!flight".
        /// </summary>
        private twitchCommand findCommandToExecute(string message)
        {
            foreach (twitchCommand command in config.commands)
            {
                string inputCommand = message.Split(' ')[0];
                inputCommand = !config.commandsCaseSensitive ? inputCommand.ToLower() : inputCommand;
                string commandString = !config.commandsCaseSensitive ? command.activationText.ToLower() : command.activationText;
                if (command.isEnabled && inputCommand.Equals(commandString))
                {
                    if (!command.isCoolingDown)
                    {
                        command.beginCooldown();
                        return command;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the channel and flight placeholders from the shared flight view model, then
        /// expands one $(urlfetch). Numbers are cut to whole values by the int cast. Example:
        /// altitude 3500.9 gives "3500" and latitude 51.47 gives "51".
        /// </summary>
        private string populateMessageArgs(string response)
        {
            string finalResponse = response;
            finalResponse = finalResponse.Replace("$(channel)", config.streamerName);
            flightDataViewModel VM = globalFields.globalFlightVM;
            finalResponse = finalResponse.Replace("$(altitude)", ((int)VM.data.altitude).ToString());
            finalResponse = finalResponse.Replace("$(heading)", ((int)VM.data.heading).ToString());
            finalResponse = finalResponse.Replace("$(groundspeed)", ((int)VM.data.groundSpeed).ToString());
            finalResponse = finalResponse.Replace("$(airspeed)", ((int)VM.data.airSpeed).ToString());
            finalResponse = finalResponse.Replace("$(verticalspeed)", ((int)VM.data.vSpeed).ToString());
            finalResponse = finalResponse.Replace("$(latitude)", ((int)VM.data.planeLat).ToString());
            finalResponse = finalResponse.Replace("$(longitude)", ((int)VM.data.planeLong).ToString());
            finalResponse = finalResponse.Replace("$(departure)", VM.dep);
            finalResponse = finalResponse.Replace("$(departurename)", VM.depName);
            finalResponse = finalResponse.Replace("$(arrival)", VM.arr);
            finalResponse = finalResponse.Replace("$(arrivalname)", VM.arrName);
            finalResponse = finalResponse.Replace("$(callsign)", VM.callsign);
            finalResponse = finalResponse.Replace("$(dtg)", ((int)VM.dtgNm).ToString());
            finalResponse = finalResponse.Replace("$(flightdistance)", ((int)VM.distanceNm).ToString());
            finalResponse = finalResponse.Replace("$(flightpercent)", VM.flightPercent);
            finalResponse = finalResponse.Replace("$(eta)", VM.eta);
            finalResponse = finalResponse.Replace("$(ttg)", VM.ttg);
            finalResponse = finalResponse.Replace("$(simzulu)", VM.simTime);
            finalResponse = finalResponse.Replace("$(realzulu)", VM.realTime);
            // Only the first $(urlfetch ...) is expanded. The address runs to the first ')' after
            // it, and the downloaded text, with line breaks turned into spaces, replaces the whole
            // placeholder. Example: "Wx: $(urlfetch X) ok" becomes "Wx: " plus the text of X plus
            // " ok". $(query) is filled before this runs, so its ')' cannot end the address early.
            if (finalResponse.Contains("$(urlfetch"))
            {
                string urlCommand = "$(urlfetch ";
                var firstCommandPos = finalResponse.IndexOf(urlCommand) + urlCommand.Length;
                var textAfter = finalResponse.Substring(firstCommandPos);
                if (textAfter.Contains(")"))
                {
                    var firstSlice = finalResponse.IndexOf(")", firstCommandPos);
                    var urlToFetch = finalResponse.Substring(firstCommandPos, firstSlice - firstCommandPos);
                    var dataReturned = new WebClient().DownloadString(urlToFetch);
                    dataReturned = dataReturned.Replace(Environment.NewLine, " ");
                    finalResponse = finalResponse.Substring(0, firstCommandPos - urlCommand.Length) + dataReturned + finalResponse.Substring(firstSlice + 1, finalResponse.Length - firstSlice - 1);
                }
            }

            return finalResponse;
        }

        /// <summary>
        /// Text a viewer wrote, with every "$(" broken up, so that it cannot form a placeholder
        /// such as $(urlfetch ...) once it is in a message.
        /// </summary>
        private static string viewerText(string text)
        {
            return text.Replace("$(", "$ (");
        }

        /// <summary>
        /// Viewer words after the trigger fill $(0) to $(9); unused numbers are removed. Example:
        /// trigger "!metar" with message "!metar abcd" gives arguments ["abcd"], so $(0) and
        /// $(query) become "abcd" and $(1) to $(9) become empty. The message equal to the trigger
        /// alone gives no arguments.
        /// </summary>
        private string populateMessageArgs(string message, string response, string username, string activationText)
        {
            string[] arguments;
            if (message.Equals(activationText))
            {
                arguments = new string[0];
            }
            else
            {
                arguments = message.Replace(activationText + " ", "").Split(' ');
            }
            string finalResponse = response;
            int i;
            for (i = 0; i < 10; i++)
            {
                string tag = "$(" + i.ToString() + ")";
                if (i < arguments.Length)
                {
                    // Arguments pass through viewerText so a viewer cannot insert placeholders
                    // that the later steps would expand.
                    finalResponse = finalResponse.Replace(tag, viewerText(arguments[i]));
                }
                else
                {
                    finalResponse = finalResponse.Replace(tag, "");
                }
            }
            if (arguments.Length < 1)
            {
                finalResponse = finalResponse.Replace("$(query)", "");
            }
            else
            {
                // $(query) takes only the first argument, escaped for use inside an address such
                // as a urlfetch target.
                finalResponse = finalResponse.Replace("$(query)", Uri.EscapeDataString(arguments[0]));
            }

            finalResponse = finalResponse.Replace("$(user)", username);

            return populateMessageArgs(finalResponse);
        }

        #endregion

        /// <summary>
        /// Asks the authentication service to decode the sign-in token into its JSON claims.
        /// Dispatcher.Invoke returns the lambda's Task, which is awaited here, so the result comes
        /// after the request finishes. A reply of "error" or any exception gives null.
        /// </summary>
        private async Task<string> decodeJwt(string jwt)
        {
            return await Application.Current.Dispatcher.Invoke(async () =>
            {
                try
                {
                    browserRequest request = new browserRequest("http://ixmerixstudioauth.example/?mode=decodeJWT&jwt=" + jwt);
                    var response = await request.GetResponse();
                    if (response.ToLower().Equals("error"))
                    {
                        return null;
                    }
                    return response;
                }
                catch (Exception)
                {
                    return null;
                }
            });

        }

        #region Respond to Event Functions

        /// <summary>
        /// Finds the first "key": in the text, ignoring nesting, removes every quote from the rest
        /// and returns the text up to the next comma, or up to the next '}' when no comma follows.
        /// Example: {"id":"42","login":"x"} with key id leaves 42,login:x} and returns "42". A
        /// value that contains a comma is cut at that comma.
        /// </summary>
        private string getJsonValue(string json, string id)
        {
            string search = "\"" + id + "\":";
            var startPos = json.IndexOf(search) + search.Length;
            var remainder = json.Substring(startPos);
            remainder = remainder.Replace("\"", "");
            string found_data;
            try
            {
                found_data = remainder.Substring(0, remainder.IndexOf(","));
            }
            catch (Exception)
            {
                found_data = remainder.Substring(0, remainder.IndexOf("}"));
            }
            return found_data.Replace("\"", "");
        }
        #endregion

        #region Encrypting/decrypting, network methods

        private string serializeCreds(twitchResponse creds)
        {
            StringWriter sw = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(twitchResponse));
            serializer.Serialize(sw, creds);
            return sw.ToString();
        }
        /// <summary>
        /// XML that holds the tokens only in the string fields is converted to the byte fields and
        /// the strings are cleared, so the rest of the class reads only accessToken and
        /// refreshToken.
        /// </summary>
        private twitchResponse deSerializeCreds(string xml)
        {
            TextReader reader = new StringReader(xml);
            XmlSerializer serializer = new XmlSerializer(typeof(twitchResponse));
            twitchResponse output = (twitchResponse)serializer.Deserialize(reader);
            if (output.accessToken == null)
            {
                output.accessToken = Encoding.ASCII.GetBytes(output.access_token);
                output.refreshToken = Encoding.ASCII.GetBytes(output.refresh_token);
                output.access_token = null;
                output.refresh_token = null;
            }
            return output;
        }

        private byte[] readCreds(string uri)
        {
            return File.ReadAllBytes(uri);
        }
        /// <summary>
        /// Updates the cached bytes first, then writes the file. The read-only and hidden
        /// attributes are cleared before writing, because WriteAllBytes fails on a read-only file,
        /// and set again afterwards.
        /// </summary>
        private void setCreds(byte[] data, AccountType type)
        {
            string uri = type == AccountType.Bot ? botCredsUri : channelCredsUri;

            if (type == AccountType.Bot)
            {
                botCredsEnc = data;
            }
            else
            {
                chnlCredsEnc = data;
            }
            Console.WriteLine(data == botCredsEnc);
            if (File.Exists(uri))
            {
                // Clear the read-only and hidden attributes so the file can be overwritten
                File.SetAttributes(uri, File.GetAttributes(uri) & ~(FileAttributes.ReadOnly | FileAttributes.Hidden));
            }
            File.WriteAllBytes(uri, data);
            File.SetAttributes(uri, FileAttributes.ReadOnly | FileAttributes.Hidden);
        }

        /// <summary>
        /// Uses the data protection API with CurrentUser scope, so only the same Windows user with
        /// the same entropy can read the data back. Returns null when protection fails.
        /// </summary>
        public static byte[] Protect(byte[] data)
        {
            try
            {
                return ProtectedData.Protect(data, entropy, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException e)
            {
                Console.WriteLine("Data was not encrypted. An error occurred.");
                Console.WriteLine(e.ToString());
                return null;
            }
        }
        /// <summary>
        /// Needs exactly the entropy used by Protect; a different password makes it fail and return
        /// null.
        /// </summary>
        public static byte[] Unprotect(byte[] data)
        {
            try
            {
                return ProtectedData.Unprotect(data, entropy, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException e)
            {
                Console.WriteLine("Data was not decrypted. An error occurred.");
                Console.WriteLine(e.ToString());
                return null;
            }
        }



        /// <summary>
        /// Exchanges the stored refresh token for new tokens through the authentication service,
        /// stores them encrypted and returns 1. It returns -1 when the service cannot be reached or
        /// answers with an HTML page, and 0 when the service replies "error" or the new tokens
        /// cannot be written.
        /// </summary>
        private async Task<int> refreshCreds(AccountType type)
        {
            //(val)=1 success
            //(val)=0 failure
            //(val)=-1 down
            twitchResponse creds = type == AccountType.Bot ? botCredentials : channelCredentials;
            byte[] token = creds.refreshToken;

            // Dispatcher.Invoke returns the async lambda's Task, and awaiting it gives the int the
            // lambda returns.
            return await Application.Current.Dispatcher.Invoke(async () =>
            {
                string response;
                try
                {
                    response = await new browserRequest("https://ixmerixstudioauth.example/?mode=refresh&refresh_token=" + Encoding.ASCII.GetString(token)).GetResponse();
                }
                catch (Exception)
                {
                    MessageBox.Show("The authentication servers are currently down due to an outage with the server host. The chatbot is unable to function at this time.");
                    if (type == AccountType.Bot)
                        writeLog("ERROR! AUTHENTICATION SERVERS DOWN.");
                    else
                        writeLogStreamer("ERROR! AUTHENTICATION SERVERS DOWN.");
                    return -1;
                }
                if (response.Contains("<html>"))
                {
                    MessageBox.Show("The authentication servers are currently down due to an outage with the server host. The chatbot is unable to function at this time.");
                    if (type == AccountType.Bot)
                        writeLog("ERROR! AUTHENTICATION SERVERS DOWN.");
                    else
                        writeLogStreamer("ERROR! AUTHENTICATION SERVERS DOWN.");
                    return -1;
                }
                if (response == "error")
                {

                    if (type == AccountType.Bot)
                        writeLog("ERROR! COULD NOT REAUTHENTICATE.");
                    else
                        writeLogStreamer("ERROR! COULD NOT REAUTHENTICATE.");
                    return 0;
                }
                // The new tokens go into the decrypted object, the string fields are cleared and
                // the object is encrypted again with the current entropy.
                creds.accessToken = Encoding.ASCII.GetBytes(getJsonValue(response, "access_token"));
                creds.refreshToken = Encoding.ASCII.GetBytes(getJsonValue(response, "refresh_token"));
                creds.access_token = null; creds.refresh_token = null;
                bool success = encrypt(creds, type);
                // Retries the write up to three more times, 1 s apart. After four failed writes it
                // gives 0, and the new tokens are not stored.
                int count = 0;
                while (!success)
                {
                    if (count == 3)
                        return 0;
                    await Task.Delay(1000);
                    success = encrypt(creds, type);
                    count++;
                }
                var x = channelCredentials;
                var y = botCredentials;
                return 1;
            });
        }

        /// <summary>
        /// Takes a sign-in's token reply, encrypts it with the current entropy and asks the service
        /// to decode the id token for the account name and id. The credential file and config are
        /// changed only when that decode succeeds. Login starts once both accounts decrypt.
        /// </summary>
        private async void saveAuthDetails(object param)
        {
            twitchResponse details = (twitchResponse)param;
            string xml = serializeCreds(details);
            var encrypted = Protect(Encoding.ASCII.GetBytes(xml));
            var di = Directory.CreateDirectory(credDirectory);
            di.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            string json = await decodeJwt(details.id_token);
            if (json==null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    return MessageBox.Show("The authentication servers are currently down. Please try again later.");
                });
                return;
            }
            // "preferred_username" gives the login name used for NICK and JOIN, and "sub" gives
            // the numeric id used in follower checks.
            string name = getJsonValue(json, "preferred_username");
            string id = getJsonValue(json, "sub");
            if (details.accountType == AccountType.Bot)
            {
                setCreds(encrypted, details.accountType);
                config.botName = name;
                config.botId = id;
            }
            else
            {
                setCreds(encrypted, details.accountType);
                config.streamerName = name;
                config.streamerId = id;
                botStatusBrush = Brushes.DarkGreen;
                botStatusText = "Bot account authenticated";
            }
            // Authenticated only when both files now decrypt with the current entropy, so saving
            // the first account alone does not log in.
            config.isAuthenticated = botCredentials != null && channelCredentials != null;
            serializeConfig();
            if (config.isAuthenticated)
                loginToChat();
        }

        #endregion

        #region UserFollow Api Methods

        /// <summary>
        /// Both headers decrypt the stored token again on every read. The API calls below use the
        /// bot's token.
        /// </summary>
        private string[] botAuthHeader => new[] { "Authorization: Bearer " + Encoding.ASCII.GetString(botCredentials.accessToken) };
        private string[] channelAuthHeader => new[] { "Authorization: Bearer " + Encoding.ASCII.GetString(channelCredentials.accessToken) };

        private string getUserId(string username)
        {
            string content = makeGetRequest("https://api.twitch.tv/helix/users?login=" + username, botAuthHeader);
            return getJsonValue(content, "id");
        }
        /// <summary>
        /// Returns 1 for a follower, 0 for a non-follower and -1 when any lookup fails. Callers
        /// raise the access level only on 1.
        /// </summary>
        private int isUserFollowing(string username) {
            try
            {
                var uid = getUserId(username);
                return isUserFollowingById(uid);
            }
            catch (Exception)
            {
                return -1;
            }
        }
        private int isUserFollowingById(string userId)
        {
            try
            {
                string URI = "https://api.twitch.tv/helix/users/follows?from_id=" + userId + "&to_id=" + config.streamerId;
                string response = makeGetRequest(URI, botAuthHeader);
                // A reply starting with a total of 0 means no follow; any other successful reply
                // counts as a follow.
                if (response.StartsWith("{\"total\":0"))
                {
                    return 0;
                }
                return 1;
            }
            catch(Exception)
            {
                return -1;
            }
        }

        private async Task<string> makeGetRequestAsync(string uri, string[] headers)
        {
            var client = new WebClient();
            foreach (var header in headers)
            {
                client.Headers.Add(header);
            }
            return await client.DownloadStringTaskAsync(uri);
        }
        /// <summary>
        /// Headers are passed as "Name: value" strings, which WebHeaderCollection.Add accepts. The
        /// download is synchronous, so the calling timer thread waits for it.
        /// </summary>
        private string makeGetRequest(string uri, string[] headers)
        {
            var client = new WebClient();
            client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
            foreach (var header in headers)
            {
                client.Headers.Add(header);
            }
            return client.DownloadString(uri);
        }
        #endregion


        #region Entering Landing Rate
        public bool isCompetitionActive
        {
            get
            {
                return _isCompetitionActive;
            }
            set
            {
                _isCompetitionActive = value;
                OnPropertyChanged("isCompetitionActive");
            }
        }

        private bool _isCompetitionActive = false;

        private double _averagePrediction;
        private int _latestPrediction;
        private int _maxPrediction;
        private int _minPrediction;
        private int _predictionCount;

        public double landingRate
        {
            get
            {
                return _landingRate;
            }
            set
            {
                _landingRate = value;
                OnPropertyChanged("landingRate");
                OnPropertyChanged("landingRateStr");
            }
        }
        public string landingRateStr
        {
            get
            {
                // A landing rate of 1 marks "no result yet", both at start and after
                // resetCompetition, and is shown as NotConnectedText. Otherwise the rate is
                // rounded and given the speed suffix, e.g. -182.6 becomes "-183".
                if (landingRate != 1)
                    return Math.Round(landingRate).ToString() + Settings.Default.VSpeedSuffix;
                return Settings.Default.NotConnectedText;
            }
        }

        public double averagePrediction
        {
            get
            {
                return _averagePrediction;
            }
            set
            {
                _averagePrediction = value;
                OnPropertyChanged("averagePredictionStr");
            }
        }
        public string averagePredictionStr
        {
            get
            {
                // 0 marks no predictions. Otherwise the average is rounded to one decimal, e.g.
                // -150.33 becomes "-150.3".
                if (averagePrediction != 0)
                    return Math.Round(_averagePrediction, 1).ToString() + Settings.Default.VSpeedSuffix;
                return Settings.Default.NotConnectedText;
            }
        }

        public int latestPrediction
        {
            get
            {
                return _latestPrediction;
            }
            set
            {
                _latestPrediction = value;
                OnPropertyChanged("latestPredictionStr");
            }
        }
        public string latestPredictionStr
        {
            get
            {
                if (latestPrediction != 0)
                    return _latestPrediction.ToString() + Settings.Default.VSpeedSuffix;
                return Settings.Default.NotConnectedText;
            }
        }

        public int maxPrediction
        {
            get
            {
                return _maxPrediction;
            }
            set
            {
                _maxPrediction = value;
                OnPropertyChanged("maxPredictionStr");
            }
        }
        public string maxPredictionStr
        {
            get
            {
                if (maxPrediction != 0)
                    return _maxPrediction.ToString() + Settings.Default.VSpeedSuffix;
                return Settings.Default.NotConnectedText;
            }
        }

        public int minPrediction
        {
            get
            {
                return _minPrediction;
            }
            set
            {
                _minPrediction = value;
                OnPropertyChanged("minPredictionStr");
            }
        }
        public string minPredictionStr
        {
            get
            {
                if (minPrediction != 0)
                    return _minPrediction.ToString() + Settings.Default.VSpeedSuffix;
                return Settings.Default.NotConnectedText;
            }
        }

        public int predictionCount
        {
            get
            {
                return _predictionCount;
            }
            set
            {
                _predictionCount = value;
                OnPropertyChanged("predictionCount");
            }
        }
        public landingPrediction winningPrediction
        {
            get
            {
                return _winningPrediction;
            }
            set
            {
                _winningPrediction = value;
                OnPropertyChanged("winningPrediction");
            }
        }

        /// <summary>
        /// Adds one viewer's guess while a competition runs or has been forced, then recomputes the
        /// average, latest, extremes and count shown in the view.
        /// </summary>
        private void addLandingPrediction(string predictionStr, string username)
        {
            // A forced competition accepts predictions even when competitions are disabled or not
            // yet active.
            if (!competitionForced)
            {
                if (!config.competitionEnabled)
                {
                    return;
                }
                if (!isCompetitionActive)
                {
                    return;
                }


            }

            if (config.limitPredictions)
            {
                // With limitPredictions, a viewer's older guess is removed before the new one is
                // checked, so an invalid new guess still drops the old one.
                landingPrediction remove = predictions.FirstOrDefault(x => x.user == username);
                if (remove != null)
                {
                    predictions.Remove(remove);
                }
            }



            // Only digits are kept and the sign is ignored. "-250", "250fpm" and "2 5 0" all
            // become 250, stored as -250. Text without digits is ignored.
            string predictionDigits = new String(predictionStr.Where(c => Char.IsDigit(c)).ToArray());
            if (string.IsNullOrEmpty(predictionDigits))
                return;
            //prediction value is VSpeed, not a measurement of height
            int prediction = -Convert.ToInt32(predictionDigits);
            // The limits may be given in either order. Example: A = -50 and B = -1000 give the
            // range -1000 to -50, so "1200" (-1200) is rejected and "300" (-300) accepted.
            int maxLimit = Math.Max(config.predictionLimitA, config.predictionLimitB);
            int minLimit = Math.Min(config.predictionLimitA, config.predictionLimitB);
            if (minLimit > prediction || prediction > maxLimit)
                return;
            predictions.Add(new landingPrediction { prediction = prediction, user = username });
            averagePrediction = predictions.Average(x => x.prediction);
            latestPrediction = prediction;
            // The values are negative, so the most negative guess is shown as the maximum.
            // Example: guesses -100 and -300 give maxPrediction -300 and minPrediction -100.
            maxPrediction = predictions.Min(x => x.prediction);
            minPrediction = predictions.Max(x => x.prediction);
            predictionCount = predictions.Count;
        }
        #endregion

        #region Competition
        /// <summary>
        /// Starts at 1, the "no result" value that landingRateStr checks for.
        /// </summary>
        double _landingRate = 1;
        /// <summary>
        /// Set while a landing is handled and for 10 s after it; during that time flightDataChanged
        /// leaves the competition state unchanged.
        /// </summary>
        bool landingLock = false;
        /// <summary>
        /// Starts true, so the first update while already on the ground does not count as a
        /// landing.
        /// </summary>
        bool prevOnGnd = true;
        bool prevIsCompetitionActive = false;
        /// <summary>
        /// Set by !fc or the view command. It is also set when any competition starts, which keeps
        /// the competition active until the landing clears it.
        /// </summary>
        bool competitionForced = false;

        Collection<landingPrediction> predictions = new Collection<landingPrediction>();
        landingPrediction _winningPrediction = new landingPrediction();

        /// <summary>
        /// Announces the landing, picks the guess closest to the actual rate and posts the winner.
        /// Ties go to the earliest guess, since OrderBy keeps order. Example: landing -180 with
        /// guesses -150 and -200 gives differences 30 and 20, so -200 wins and $(difference) is 20.
        /// </summary>
        private async void onLand(double landingRate)
        {
            landingLock = true;

            // A forced or running competition ends on this landing.
            if (competitionForced)
            {
                competitionForced = false;
                isCompetitionActive = false;
            }
            landingNotification((int)Math.Round(landingRate));
            if (predictions.Count != 0)
            {
                var sortedPredictions = predictions.ToArray().OrderBy(x => (Math.Abs(x.prediction - landingRate)));
                winningPrediction = sortedPredictions.First();
                string winnerMessage = config.competitionMsg;
                winnerMessage = winnerMessage.Replace("$(username)", winningPrediction.user);
                winnerMessage = winnerMessage.Replace("$(landingrate)", Math.Round(landingRate).ToString());
                winnerMessage = winnerMessage.Replace("$(prediction)", winningPrediction.prediction.ToString());
                winnerMessage = winnerMessage.Replace("$(difference)", (Math.Round(Math.Abs(landingRate - winningPrediction.prediction))).ToString());
                winnerMessage = populateMessageArgs(winnerMessage);
                this.landingRate = landingRate;
                sendChat(winnerMessage);
            }
            // The lock is released 10 s after the landing.
            await Task.Delay(10000);
            landingLock = false;
        }

        /// <summary>
        /// A new collection replaces the old guesses, and every display goes back to its "no value"
        /// marker.
        /// </summary>
        private void resetCompetition()
        {
            predictions = new Collection<landingPrediction>();
            winningPrediction = new landingPrediction();
            landingRate = 1;
            predictionCount = 0;
            averagePrediction = 0;
            latestPrediction = 0;
            maxPrediction = 0;
            minPrediction = 0;

        }

        /// <summary>
        /// Called on flight updates; does nothing until the bot is logged in. It keeps
        /// isCompetitionActive current, announces a start, and detects a landing as the ground flag
        /// changing from false to true.
        /// </summary>
        public void flightDataChanged()
        {
            if (!isLoggedIn)
                return;
            flightDataViewModel flightVM = globalFields.globalFlightVM;
            if (config.competitionEnabled)
            {
                if (!competitionForced)
                {
                    if (landingLock)
                        return;
                    // On the ground or disconnected, the competition is inactive. Without a
                    // connection or frame-rate data, landing detection is also skipped for this
                    // update.
                    if (prevOnGnd || !flightVM.isConnected || !config.competitionEnabled)
                    {
                        isCompetitionActive = false;
                        if (!flightVM.isConnected || !flightVM.data.canGetFramerate)
                            return;
                    }
                    else
                    {
                        if (flightVM.ttgInt == -1)
                        {
                            isCompetitionActive = false;
                        }
                        else
                        {
                            // Active once time-to-go is known and at or below the threshold.
                            // Example: threshold 10 gives active at 8 and inactive at 12; -1 means
                            // unknown and counts as inactive.
                            isCompetitionActive = flightVM.ttgInt <= config.competitionStartThreshold;
                        }
                    }
                }
                else
                {
                    isCompetitionActive = true;
                }
            }
            else
            {
                competitionForced = false;
                isCompetitionActive = false;
            }

            // On the change from inactive to active, the old guesses are cleared and the start is
            // announced. competitionForced is set so the competition stays active until the
            // landing, even if time-to-go rises again.
            if (prevIsCompetitionActive != isCompetitionActive && isCompetitionActive == true)
            {
                resetCompetition();
                sendChat(populateMessageArgs(config.competitionActiveMsg));
                competitionForced = true;
            }

            bool currentOnGnd = flightVM.data.onGround;
            // Only the change from airborne to ground counts, and the simulator's landing rate is
            // scored. Takeoffs do nothing.
            if (currentOnGnd != prevOnGnd)
            {
                if (currentOnGnd)
                {
                    onLand(flightVM.data.landingrate);
                }
            }
            // The current states are kept for the next update's edge checks.
            prevOnGnd = currentOnGnd;
            prevIsCompetitionActive = isCompetitionActive;
        }

        private void forceStartCompetition()
        {
            competitionForced = true;
        }

        /// <summary>
        /// Each built-in command property makes a new instance on every read, so a reset never
        /// shares command objects with the config it replaces.
        /// </summary>
        private static twitchCommand flightCommand => new twitchCommand()
        {
            activationText = "!flight",
            response = "$(departure) - $(arrival) | Distance to $(arrival): $(dtg)nm | ETA: $(eta) | Total distance: $(flightdistance)nm",
        };
        private static twitchCommand statusCommand => new twitchCommand()
        {
            activationText = "!status",
            response = "$(altitude)ft $(heading)° $(groundspeed)kts",
        };
        /// <summary>
        /// $(query) sits inside the urlfetch address and is filled first, so the viewer's first
        /// word becomes part of the address. The cooldown is set in twitchCommand's own unit.
        /// </summary>
        private static twitchCommand metarCommand => new twitchCommand()
        {
            activationText = "!metar",
            response = "$(urlfetch http://metar.vatsim.net/?id=$(query))",
            cooldown = 5
        };
        private static twitchCommand chatbotCommand => new twitchCommand()
        {
            activationText = "!chatbot",
            response = "IxmeRix Studio chatbot created by LorraDor (@soldetro). https://lorrador.example/",
        };

        /// <summary>
        /// Makes a new collection of new command objects on every read; the field initializer and
        /// resetConfig each get their own.
        /// </summary>
        public static ObservableCollection<twitchCommand> defaultCommands => new ObservableCollection<twitchCommand>
            {
                flightCommand,
                statusCommand,
                metarCommand,
                chatbotCommand
            };
        #endregion
    }

}
