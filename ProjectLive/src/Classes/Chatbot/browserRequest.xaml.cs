/*
 * Opens a window hosting a WebBrowser, navigates it to a URL and captures the page body's text
 * once loading completes. Callers get that text in one of two ways. They can await GetResponse,
 * which polls until LoadComplete stores the text and then closes the window, or they can subscribe
 * to DownloadCompleted, which LoadComplete raises with the same text. After each navigation,
 * SetSilent reaches the underlying browser through COM.
 */
using mshtml;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Chatbot
{
    /// <summary>
    /// Interaction logic for browserRequest.xaml
    /// </summary>
    public partial class browserRequest : Window
    {
        #region Private Fields

        /// <summary>
        /// When true, LoadComplete closes the window itself. The second constructor sets this after
        /// init has already started navigation, and LoadComplete reads it when the load event
        /// arrives.
        /// </summary>
        bool usingEventArgs = false;
        /// <summary>
        /// Null means no page has finished loading; GetResponse keeps waiting while it stays null.
        /// </summary>
        string response = null;

        #endregion

        #region Constructors

        public browserRequest(string url)
        {
            init(url);
        }
        public browserRequest(string url, bool usingEventArgs)
        {
            init(url);
            this.usingEventArgs = usingEventArgs;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks every 50 ms, so the text is returned up to about 50 ms after LoadComplete stores
        /// it. If the page never finishes loading, the returned task never completes.
        /// </summary>
        public async Task<string> GetResponse()
        {
            while (response == null)
            {
                await Task.Delay(50);
            }
            Close();
            return response;
        }

        #region Setting Silent

        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }
        /// <summary>
        /// Asks the document's service provider for the IWebBrowser2 behind the control and sets
        /// its Silent property through an IDispatch property put, which suppresses the browser's
        /// dialog boxes. When the document is not a service provider, for example before any
        /// navigation, the method returns without effect, so it is hooked to Navigated.
        /// </summary>
        public static void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null) throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            if (sp != null)
            {

                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    webBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }

        #endregion

        #endregion

        #region Private Methods

        private void init(string url)
        {
            InitializeComponent();
            Show();
            Browser.Navigate(url);
            Browser.Navigated += (object o, System.Windows.Navigation.NavigationEventArgs e) => {
                SetSilent(Browser, true);
            };
            Browser.LoadCompleted += LoadComplete;
        }

        #region Browsers

        void LoadComplete(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            mshtml.HTMLDocument doc = (mshtml.HTMLDocument)Browser.Document;
            // An empty body gives null, which GetResponse would wait on forever.
            response = doc.body.innerText ?? "";
            DownloadCompleted?.Invoke(this, new DownloadCompletedEventArgs(response));
            // In event mode the window closes here. Otherwise it is only hidden, and GetResponse
            // closes it once it sees the stored text.
            if (usingEventArgs)
            {
                Close();
            }
            Hide();
        }

        #endregion

        #endregion

        #region EventArgs

        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;

        #endregion
    }

    #region EventArgs Classes

    /// <summary>
    /// Carries the page body text read in LoadComplete to DownloadCompleted subscribers.
    /// </summary>
    public class DownloadCompletedEventArgs : EventArgs
    {
        public string Result { get; set; }

        public DownloadCompletedEventArgs(string result)
        {
            Result = result;
        }
    }

    #endregion
}
