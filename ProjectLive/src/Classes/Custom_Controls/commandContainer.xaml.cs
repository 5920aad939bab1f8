using Project_Live.Classes.Chatbot;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for commandContainer.xaml. One row of the chatbot's command list: 48 high
    /// with only the header showing, and 300 high with the edit fields once the chatbot view expands
    /// it. The fields edit botCommand directly and can be typed in only in edit mode.
    /// </summary>
    public partial class commandContainer : UserControl
    {
        public commandContainer()
        {
            InitializeComponent();
            // A row the chatbot just added opens for editing once.
            Loaded += (sender, e) =>
            {
                if (botCommand != null && botCommand.isNewCommand)
                {
                    botCommand.isNewCommand = false;
                    EditClick(this, e);
                }
            };
        }

        public static readonly DependencyProperty BotCommandProperty = DependencyProperty.Register(
            "botCommand", typeof(twitchCommand), typeof(commandContainer), new PropertyMetadata(null));

        public twitchCommand botCommand
        {
            get { return (twitchCommand)GetValue(BotCommandProperty); }
            set { SetValue(BotCommandProperty, value); }
        }

        public static readonly DependencyProperty IsEditModeProperty = DependencyProperty.Register(
            "isEditMode", typeof(bool), typeof(commandContainer), new PropertyMetadata(false));

        /// <summary>
        /// Toggled by the edit button. The chatbot view sets it back to false when it collapses this
        /// row to expand another.
        /// </summary>
        public bool isEditMode
        {
            get { return (bool)GetValue(IsEditModeProperty); }
            set { SetValue(IsEditModeProperty, value); }
        }

        /// <summary>
        /// Raised after the edit button has toggled edit mode. The sender is this container, which
        /// the chatbot view expands or collapses.
        /// </summary>
        public event EventHandler EditPressed;

        /// <summary>
        /// Raised by the delete button. The chatbot view removes botCommand from the config.
        /// </summary>
        public event EventHandler RequestDelete;

        private void EditClick(object sender, RoutedEventArgs e)
        {
            isEditMode = !isEditMode;
            EditPressed?.Invoke(this, new EventArgs());
        }

        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            RequestDelete?.Invoke(this, new EventArgs());
        }
    }
}
