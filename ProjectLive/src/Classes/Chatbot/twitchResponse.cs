using Project_Live.Enums;

namespace Project_Live.Classes.Chatbot
{
    /// <summary>
    /// The credentials of one signed-in account, written to and read from XML by the chatbot view
    /// model. The auth server hands out the tokens as strings (access_token, refresh_token,
    /// id_token); once stored, the access and refresh tokens are kept as bytes in accessToken and
    /// refreshToken and the strings are cleared.
    /// </summary>
    public class twitchResponse
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string id_token { get; set; }
        public byte[] accessToken { get; set; }
        public byte[] refreshToken { get; set; }
        public AccountType accountType { get; set; }
    }
}
