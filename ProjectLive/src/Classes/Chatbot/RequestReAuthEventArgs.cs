using System;
using Project_Live.Enums;

namespace Project_Live.Classes.Chatbot
{
    /// <summary>
    /// Raised by the chatbot view model when an account's tokens could not be refreshed and the
    /// user has to sign in to that account again.
    /// </summary>
    public class RequestReAuthEventArgs : EventArgs
    {
        public AccountType accountType { get; set; }

        public RequestReAuthEventArgs(AccountType accountType)
        {
            this.accountType = accountType;
        }
    }
}
