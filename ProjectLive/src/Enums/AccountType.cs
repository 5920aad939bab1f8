namespace Project_Live.Enums
{
    /// <summary>
    /// The two Twitch accounts the chatbot signs in with: the bot's and the streamer's channel.
    /// </summary>
    public enum AccountType
    {
        Bot,
        Channel
    }
}
