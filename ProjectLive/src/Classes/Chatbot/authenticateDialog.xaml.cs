using Project_Live.Enums;
using System;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Navigation;

namespace Project_Live.Classes.Chatbot
{
    /// <summary>
    /// Interaction logic for authenticateDialog.xaml. Signs one Twitch account in through the auth
    /// server and hands back its tokens.
    /// </summary>
    public partial class authenticateDialog : Window
    {
        #region Private Fields

        /// <summary>
        /// The same auth server the chatbot view model refreshes tokens and decodes JWTs with. The
        /// account type picks which account the sign-in is for.
        /// </summary>
        const string signInUrl = "https://ixmerixstudioauth.example/?mode=login&account=";

        #endregion

        #region Public Properties

        /// <summary>
        /// The tokens of the signed-in account; null until the sign-in has ended on the auth
        /// server's token page.
        /// </summary>
        public twitchResponse response { get; private set; }
        public bool authenticated { get; private set; } = false;

        #endregion

        #region Constructors

        public authenticateDialog(AccountType type)
        {
            InitializeComponent();
            Title = type == AccountType.Bot ? "Login bot account" : "Login channel account";
            Browser.Navigated += (object o, NavigationEventArgs e) => {
                browserRequest.SetSilent(Browser, true);
            };
            Browser.LoadCompleted += LoadComplete;
            Browser.Navigate(signInUrl + (type == AccountType.Bot ? "bot" : "channel"));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The Twitch sign-in pages in between are passed over. The sign-in ends on a page of the
        /// auth server whose text is either the token JSON or "error". The token JSON raises
        /// onCredentialsGet, then fills response and raises onCredentialsSuccessful and closes the
        /// dialog with true; "error" closes it with false.
        /// </summary>
        void LoadComplete(object sender, NavigationEventArgs e)
        {
            if (e.Uri == null || e.Uri.Host != new Uri(signInUrl).Host)
            {
                return;
            }
            mshtml.HTMLDocument doc = (mshtml.HTMLDocument)Browser.Document;
            string text = doc.body.innerText ?? "";
            if (text.Trim().ToLower().Equals("error"))
            {
                DialogResult = false;
                return;
            }
            if (!text.Contains("access_token"))
            {
                return;
            }
            onCredentialsGet?.Invoke(this, new EventArgs());
            response = new JavaScriptSerializer().Deserialize<twitchResponse>(text);
            authenticated = true;
            onCredentialsSuccessful?.Invoke(this, new EventArgs());
            DialogResult = true;
        }

        #endregion

        #region Events

        public event EventHandler onCredentialsGet;
        public event EventHandler onCredentialsSuccessful;

        #endregion
    }
}
