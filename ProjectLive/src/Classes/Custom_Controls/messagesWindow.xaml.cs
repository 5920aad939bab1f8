using System.Collections.Generic;
using System.Windows;
using Project_Live.Classes.Types;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for messagesWindow.xaml.
    /// Lists, like a status log, the message of each overlay argument for the given argument list:
    /// its present or missing message, whichever applies and is set.
    /// </summary>
    public partial class messagesWindow : Window
    {
        public messagesWindow(string arguments)
        {
            InitializeComponent();

            List<string> messages = new List<string>();
            foreach (overlayArgument argument in overlayArguments.arguments)
            {
                string message = argument.generateMessage(arguments);
                if (message != null)
                {
                    messages.Add("> " + argument.title + ": " + message);
                }
            }
            if (messages.Count == 0)
            {
                messages.Add("> No messages.");
            }
            MessagesItemsControl.ItemsSource = messages;
        }
    }
}
