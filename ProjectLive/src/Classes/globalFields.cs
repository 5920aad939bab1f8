/*
 * Runs a local HTTP server that answers overlay and song-request requests, and holds app-wide
 * shared objects. globalFields keeps one serverController and single view-model instances. Other
 * code writes strings such as flightData and currentOverlay into the controller, and
 * ResponseThread reads them as each request arrives. StartServer must run first: it needs
 * administrator rights, picks a custom address or the first free localhost port from the saved one
 * upward, saves that port and starts ResponseThread, which StopServer ends.
 */
using CefSharp;
using CefSharp.Wpf;
using Microsoft.FlightSimulator.SimConnect;
using Project_Live.ViewModels;
using Project_Live.Views;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Microsoft.Win32;
using System.Security.Principal;
using System.Windows;
using Project_Live.Classes.Chatbot;

namespace Project_Live.Classes
{
    public static class globalFields
    {
        /// <summary>
        /// Matches where StartServer listens, since a failed custom address turns UseCustomServer
        /// off and the port chosen is saved to CurrentPort.
        /// </summary>
        public static string getServerIP()
        {
            if (Properties.Settings.Default.UseCustomServer)
                return Properties.Settings.Default.CustomServer;
            else
                return "http://localhost:" + Properties.Settings.Default.CurrentPort;
        }
        /// <summary>
        /// Built during globalFields' static initialization, so songrequestData's file read runs
        /// then, and a missing file makes that initialization throw.
        /// </summary>
        public static serverController _controller = new serverController();
        public static bool isUpdatingFromSettings = false;
        public static bool updatePending = false;

        public static chatbotViewModel globalChatVM = new chatbotViewModel();
        public static flightDataViewModel globalFlightVM = new flightDataViewModel();
        public static overlayViewModel overlayVM = new overlayViewModel();


    }



    public class serverController
    {
        //Variables
        public string currentOverlay = "No overlay loaded";
        public string songId = "";
        public int songVolume = 100;
        /// <summary>
        /// Served as text at overlay/refreshkey; setNewOverlay replaces it along with the overlay.
        /// </summary>
        private string refresh = "0";
        /// <summary>
        /// Read once at construction and served unchanged at songrequest, so later edits to the
        /// file are not seen by this instance.
        /// </summary>
        string songrequestData = System.IO.File.ReadAllText("C:\\TORVOLIA Software\\IxmeRix Studio\\Songrequest\\index.html");
        public string ServerData = "Test Server Data";
        public string flightData;
        public string customTextTexts;
        public string customTextIds;
        public string transformData;
        public bool testLandingRate;


        /// <summary>
        /// Both values take effect on the next overlay or overlay/refreshkey request; refreshKey is
        /// stored as its decimal text.
        /// </summary>
        public void setNewOverlay(string overlay, int refreshKey)
        {
            this.currentOverlay = overlay;
            refresh = refreshKey.ToString();
        }

        /// <summary>
        /// Sent as numbers in the songrequest/data reply; a request whose second query value is 1
        /// sets songPlaying to 1.
        /// </summary>
        public int songPlaying;
        public int songSkip;

        //HTTP
        private bool _stopThread = false;
        private Thread _responseThread;
        private HttpListener _httpListener = new HttpListener();

        public void StartServer()
        {
            bool isAdmin;
            using (var identity = WindowsIdentity.GetCurrent())
            {
                var principal = new WindowsPrincipal(identity);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            if (!isAdmin)
            {
                MessageBox.Show("Please restart the application with administrator permissions.");
                App.Current.Shutdown();
                return;
            }

            var settings = Properties.Settings.Default;
            var succeeded = false;
            // Starts at the saved port and moves up by one per failed attempt until Start
            // succeeds.
            var tryPort = settings.CurrentPort;
            while (!succeeded)
            {
                try
                {
                    if (Properties.Settings.Default.UseCustomServer)
                    {
                        try
                        {
                            _httpListener.Prefixes.Add(Properties.Settings.Default.CustomServer + "/");
                            // Started here too, so an address that cannot be listened on also
                            // switches to localhost. Start again below does nothing.
                            _httpListener.Start();
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show($"Could not start the server on the custom address {Properties.Settings.Default.CustomServer}. Switching to localhost.");
                            // Offsets the outer catch's increment so the retry on localhost uses
                            // the original port: with CurrentPort 8080 this gives 8079, then 8080
                            // again.
                            tryPort--;
                            Properties.Settings.Default.UseCustomServer = false;
                            throw e;
                        }
                    }
                    else
                    {
                        _httpListener.Prefixes.Add("http://localhost:" + tryPort + "/");
                    }
                    _httpListener.Start();
                    succeeded = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    tryPort++;
                    // A new listener drops the failed prefix, so the next attempt registers only
                    // its own address.
                    _httpListener = new HttpListener();
                }
            }


            // Only a moved localhost port triggers this; a working custom address keeps tryPort
            // equal to the saved port.
            if (tryPort != settings.CurrentPort)
            {
                MessageBox.Show("IxmeRix Studio has detected that localhost:" + settings.CurrentPort + " is already in use. If you have already made an overlay, you have to re-export it." + Environment.NewLine + "Technical details: The new port is " + tryPort + ".");
            }
            settings.CurrentPort = tryPort;
            settings.Save();
            _responseThread = new Thread(ResponseThread);
            _responseThread.Start();
        }

        public void StopServer()
        {
            try
            {
                // All three steps share one try, so an exception in an earlier step skips the
                // later ones and is discarded; before StartServer has run, _responseThread is
                // null.
                _responseThread.Abort();
                _stopThread = true;
                _httpListener.Close();
            }
            catch (Exception exception)
            {

            }

        }

        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        private void ResponseThread()
        {
            while (true)
            {

                // Blocks until a request arrives; _stopThread is checked only after a request has
                // been answered, so a flag set while waiting takes effect after the next request.
                var context = _httpListener.GetContext();
                // Becomes the last of five sections joined by a fixed marker text; a null field
                // adds nothing, so a null flightData gives an empty first section.
                int testLandingRateHelper = testLandingRate ? 1 : 0;
                // Built once the request has come, so a reply carries the values as they stand
                // now.
                var totalString = flightData + "@!!!!NEWLINEDONOTPUTTHISINTEXT!!!!@" + customTextIds + "@!!!!NEWLINEDONOTPUTTHISINTEXT!!!!@" + customTextTexts + "@!!!!NEWLINEDONOTPUTTHISINTEXT!!!!@" + transformData + "@!!!!NEWLINEDONOTPUTTHISINTEXT!!!!@" + testLandingRateHelper;
                var response = context.Response;
                // These CORS headers let pages from any origin read the reply with GET or POST.
                response.Headers.Add("Access-Control-Allow-Origin", "*");
                response.Headers.Add("Access-Control-Allow-Methods", "POST, GET");
                var returnByteGeneral = new byte[] { };

                // The path and query without the leading slash, lower-cased, so matching ignores
                // case and asset names reach the file system in lower case.
                var request = context.Request.Url.PathAndQuery.Substring(1).ToLower();
                //selector
                if (request.StartsWith("songrequest/data"))
                {
                    // Built before the query is acted on, so the reply carries the values from
                    // before it, for example "abc;0;0;100".
                    returnByteGeneral = Encoding.UTF8.GetBytes(songId + ";" + songPlaying + ";" + songSkip + ";" + songVolume);
                    var chatVM = globalFields.globalChatVM;
                    var count = context.Request.QueryString.Count;
                    if (count > 0)
                    {
                        // Query values are read by position, not by name: a first value of 1 calls
                        // nextSong, and a second value of 1 marks the song playing, as in
                        // ?a=1&b=1.
                        if (context.Request.QueryString[0] == "1")
                        {
                            chatVM.nextSong();
                        }
                        if (count > 1)
                        {
                            if (context.Request.QueryString[1] == "1")
                            {
                                chatVM.isSongPlaying = true;
                                songPlaying = 1;
                            }
                        }
                    }
                }
                else if (request.StartsWith("songrequest"))
                {
                    returnByteGeneral = Encoding.UTF8.GetBytes(songrequestData);

                }
                else if (request.StartsWith("overlay/assets/"))
                {
                    // The trailing backslash keeps the prefix test below from matching a sibling
                    // folder such as assets2 when the root is assets.
                    var assetsRoot = globalFields.overlayVM.instantAssetsPath + "\\";
                    var assetPath = assetsRoot + HttpUtility.UrlDecode(request.Replace("overlay/assets/", ""));
                    var isInsideAssets = false;
                    try
                    {
                        // GetFullPath resolves ..\ segments, so a decoded name like ..\x.txt lands
                        // outside the root and fails the test; a path it cannot parse throws and
                        // counts as outside.
                        var fullAssetsRoot = Path.GetFullPath(assetsRoot);
                        var fullAssetPath = Path.GetFullPath(assetPath);
                        isInsideAssets = fullAssetPath.StartsWith(fullAssetsRoot, StringComparison.OrdinalIgnoreCase);
                    }
                    catch (Exception)
                    {
                        isInsideAssets = false;
                    }
                    if (isInsideAssets && File.Exists(assetPath))
                    {
                        // A client that disconnects while the file is sent makes the copy or close
                        // throw; as with the write below, this is ignored so the loop goes on.
                        try
                        {
                            using (var fileStream = File.OpenRead(assetPath))
                            {
                                response.ContentType = "application/octet-stream";
                                response.ContentLength64 = new FileInfo(assetPath).Length;
                                response.AddHeader("Content-Disposition", "Attachment; filename=\"" + Path.GetFileName(assetPath) + "\"");
                                fileStream.CopyTo(response.OutputStream);
                            }
                            response.OutputStream.Close();
                            response.Close();
                        }
                        catch (Exception)
                        {
                        }
                        // The response is answered, or its client is gone, so the shared write and
                        // close below are skipped.
                        continue;
                    }
                    else
                    {
                        returnByteGeneral = Encoding.UTF8.GetBytes("404 not found");
                    }
                }
                else if (request.StartsWith("overlay/refreshkey"))
                {
                    returnByteGeneral = Encoding.UTF8.GetBytes(refresh);
                }
                else if (request.StartsWith("overlay"))
                {
                    returnByteGeneral = Encoding.UTF8.GetBytes(currentOverlay);

                }
                else
                {
                    returnByteGeneral = Encoding.UTF8.GetBytes(totalString);
                }

                // Write and close failures, for example from a client that has left, are discarded
                // so the loop keeps serving.
                try
                {
                    response.OutputStream.Write(returnByteGeneral, 0, returnByteGeneral.Length);
                }
                catch (Exception e)
                {
                }

                response.KeepAlive = false;
                try
                {
                    response.Close();
                }
                catch (Exception e)
                {
                }
                if (_stopThread)
                {
                    break;
                }
            }
        }
    }

}
