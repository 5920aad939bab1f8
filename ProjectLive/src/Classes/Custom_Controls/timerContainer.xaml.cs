using Project_Live.Classes.Chatbot;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Project_Live.Classes.Custom_Controls
{
    /// <summary>
    /// Interaction logic for timerContainer.xaml. One row of the chatbot's timer list, built like
    /// commandContainer: 48 high collapsed, 300 high with the edit fields for botTimer.
    /// </summary>
    public partial class timerContainer : UserControl
    {
        public timerContainer()
        {
            InitializeComponent();
            // A row the chatbot just added opens for editing once.
            Loaded += (sender, e) =>
            {
                if (botTimer != null && botTimer.isNewTimer)
                {
                    botTimer.isNewTimer = false;
                    EditClick(this, e);
                }
            };
        }

        public static readonly DependencyProperty BotTimerProperty = DependencyProperty.Register(
            "botTimer", typeof(twitchTimer), typeof(timerContainer), new PropertyMetadata(null));

        public twitchTimer botTimer
        {
            get { return (twitchTimer)GetValue(BotTimerProperty); }
            set { SetValue(BotTimerProperty, value); }
        }

        public static readonly DependencyProperty IsEditModeTimerProperty = DependencyProperty.Register(
            "isEditModeTimer", typeof(bool), typeof(timerContainer), new PropertyMetadata(false));

        /// <summary>
        /// Toggled by the edit button. The chatbot view sets it back to false when it collapses this
        /// row to expand another.
        /// </summary>
        public bool isEditModeTimer
        {
            get { return (bool)GetValue(IsEditModeTimerProperty); }
            set { SetValue(IsEditModeTimerProperty, value); }
        }

        /// <summary>
        /// Raised after the edit button has toggled edit mode. The sender is this container, which
        /// the chatbot view expands or collapses.
        /// </summary>
        public event EventHandler EditPressed;

        /// <summary>
        /// Raised by the delete button. The chatbot view removes botTimer from the config.
        /// </summary>
        public event EventHandler RequestDelete;

        private void EditClick(object sender, RoutedEventArgs e)
        {
            isEditModeTimer = !isEditModeTimer;
            EditPressed?.Invoke(this, new EventArgs());
        }

        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            RequestDelete?.Invoke(this, new EventArgs());
        }
    }
}
