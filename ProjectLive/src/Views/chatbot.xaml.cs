/*
 * Drives the chatbot screen by binding to the shared view model in globalFields.globalChatVM and
 * choosing the starting tab from its saved auth and password state. It handles view-model events
 * (re-auth requests, finished songs or playlists, unlinking, decrypt results, a failed moderator
 * check, all accounts authed) by switching tabs, reloading the song-request browser or showing
 * messages. Most user actions are passed on to view-model commands, each run only when CanExecute
 * allows it. Expanding and collapsing items works by retargeting shared storyboards from resources
 * before starting them. A small converter at the end maps the integer zero to Visible.
 */
using CefSharp;
using Project_Live.Classes;
using Project_Live.Classes.Chatbot;
using Project_Live.Classes.Custom_Controls;
using Project_Live.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading.Tasks;

namespace Project_Live.Views
{
	/// <summary>
	/// Interaction logic for chatbot.xaml
	/// </summary>
	public partial class chatbot : UserControl
	{
		/// <summary>
		/// Holds the commandContainer currently expanded for editing, or null when none is;
		/// CommandContainerEditPressed keeps at most one expanded at a time.
		/// </summary>
		private object expandedCommandContainer;
		/// <summary>
		/// Same role as expandedCommandContainer, but for timerContainer instances in
		/// TimerContainerEditPressed.
		/// </summary>
		private object expandedTimerContainer;
		/// <summary>
		/// Each flag decides whether the next click on its section runs the ExpandItem or the
		/// CollapseItem storyboard; false matches the 48 collapsed height set in the constructor.
		/// </summary>
		private bool isLandingRateConfigExpanded = false;
		private bool isSongRequestConfigExpanded = false;
		private bool isAdminCommandsConfigExpanded = false;
		public chatbot()
		{
			InitializeComponent();
			// Puts the three config sections in the collapsed state their false flags assume;
			// expanding grows each to its stack panel's ActualHeight.
			LandingConfigContainer.Height = 48;
			SongRequestConfigContainer.Height = 48;
			AdminCommandsConfigContainer.Height = 48;
			SongRequestBrowser.Address = globalFields.getServerIP() + "/songrequest/";
			// Every binding in this view reads and writes the one shared view model, so changes
			// made here are seen by all other users of globalFields.globalChatVM.
			DataContext = globalFields.globalChatVM;
			// With saved auth, index 1 is the password prompt and index 2 the bot screen; without
			// auth the tab control keeps its default selection.
			if (globalFields.globalChatVM.config.isAuthenticated)
			{
				if (globalFields.globalChatVM.config.isPasswordEnabled)
				{
					MasterTabControl.SelectedIndex = 1;
				}
				else
				{
					MasterTabControl.SelectedIndex = 2;
				}
			}
			// The message box goes through Dispatcher because the event may be raised off the UI
			// thread; reAuthenticate does its own dispatching.
			globalFields.globalChatVM.RequestReAuth += (o, e) =>
			{
				Dispatcher.Invoke(() => MessageBox.Show("We could not re-authenticate your account. You'll be sent to the login screen again."));
				reAuthenticate(e.accountType);
			};
			// Restores the reduced player height when hidePlayer was saved as true;
			// TogglePlayerVisibility flips the same flag.
			if (globalFields.globalChatVM.config.hidePlayer)
			{
				PlayerContainer.Height = 60;
			}
			// Reloading the browser makes the song-request page show the queue after a song or
			// playlist ends.
			globalFields.globalChatVM.songFinished += (o, e) =>
			{
				SongRequestBrowser.Reload();
			};
			globalFields.globalChatVM.playlistFinished += (o, e) =>
			{
				SongRequestBrowser.Reload();
			};
			// Resets to the first login step and re-enables both login buttons, which BotLogin and
			// ChannelLogin leave disabled after a successful dialog.
			globalFields.globalChatVM.Unlinked += (o, e) =>
			{
				MasterTabControl.SelectedIndex = 0;
				LoginTabControl.SelectedIndex = 0;
				BotLoginButton.IsEnabled = true;
				ChannelLoginButton.IsEnabled = true;
			};
			globalFields.globalChatVM.DecryptFail += (o, e) =>
			{
				MessageBox.Show("Incorrect password!");
			};
			globalFields.globalChatVM.DecryptSuccessful += (o, e) =>
			{
				MasterTabControl.SelectedIndex = 2;
			};
			// The flag is checked as well as the event so that a failure reported before this view
			// was built still shows the warning; allAuthed below follows the same pattern.
			if (globalFields.globalChatVM.HasModeratorCheckFailed)
			{
				moderatorCheckFailed();
			}
			globalFields.globalChatVM.ModeratorCheckFailed += (o, e) =>
				{
					moderatorCheckFailed();
				};
			globalFields.globalChatVM.OnAllAuthed += (o, e) =>
							{
								hideAuthStatus();
							};
			if (globalFields.globalChatVM.allAuthed) {
				hideAuthStatus();
			}
		}

		/// <summary>
		/// Fills the warning with the bot name and the "/mod" command text for the user to copy. If
		/// the dispatcher call is cancelled with TaskCanceledException, for example during
		/// shutdown, the warning is skipped.
		/// </summary>
		private void moderatorCheckFailed()
		{
			try
			{
				Dispatcher.Invoke(() =>
				{
					botConfig config = globalFields.globalChatVM.config;
					AddModTextBlock.Text = "Please add \"" + config.botName + "\" as a moderator using the following command:";
					AddModTextBox.Text = "/mod " + config.botName;
					ModWarningContainer.Visibility = Visibility.Visible;
				});
			}
			catch (TaskCanceledException) { }
		}

		/// <summary>
		/// Keeps the auth status visible for 3000 ms and then plays the HideAuthStatus storyboard;
		/// a cancelled dispatcher call is ignored.
		/// </summary>
		private async void hideAuthStatus()
		{
			await Task.Delay(3000);
			try
			{
				Dispatcher.Invoke(() => {
					BeginStoryboard((Storyboard)BotScreenGrid.Resources["HideAuthStatus"]);
				});
			}
			catch (TaskCanceledException) { }
		}

		/// <summary>
		/// Shows a modal login dialog for the given account type and saves its credentials when
		/// they succeed. If the user declines to retry, the view goes back to tab 0. A Yes answer
		/// calls this method again, so each retry opens a fresh dialog.
		/// </summary>
		private void reAuthenticate(AccountType type)
		{
			Dispatcher.Invoke(() =>
			{
				authenticateDialog dialog = new authenticateDialog(type);
				dialog.onCredentialsSuccessful += (o, ev) =>
				{
					Dispatcher.Invoke(() => {
						// The account type is set before saving so the view model knows which
						// account the credentials belong to.
						dialog.response.accountType = type;
						chatbotViewModel chatVM = globalFields.globalChatVM;
						if (chatVM.saveAuthDetailsCommand.CanExecute(dialog.response))
						{
							chatVM.saveAuthDetailsCommand.Execute(dialog.response);
						}
					});
				};
				// Both tests are needed, because a dialog that returns false with authenticated
				// true still counts as success.
				if (dialog.ShowDialog() == false && dialog.authenticated == false)
				{
					if (MessageBox.Show("Could not re-authenticate " + (type == AccountType.Bot ? "bot" : "channel") + " account. Would you like to try again?", "Could not re-authenticate", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
					{
						reAuthenticate(type);
					}
					else
					{
						MasterTabControl.SelectedIndex = 0;
					}
				}
			});
		}

		/// <summary>
		/// The bot button stays disabled while its dialog is open; onCredentialsGet disables it
		/// again through Dispatcher. ShowDialog returns bool?, so only an explicit false re-enables
		/// the button; true or null leaves it disabled until Unlinked.
		/// </summary>
		private void BotLogin(object sender, RoutedEventArgs e)
		{
			authenticateDialog dialog = new authenticateDialog(AccountType.Bot);
			BotLoginButton.IsEnabled = false;
			dialog.onCredentialsGet += (o, ev) => Dispatcher.Invoke(() => { BotLoginButton.IsEnabled = false; });
			dialog.onCredentialsSuccessful += (o, ev) => Dispatcher.Invoke(() =>
			{
				dialog.response.accountType = AccountType.Bot;
				chatbotViewModel chatVM = globalFields.globalChatVM;
				if (chatVM.saveAuthDetailsCommand.CanExecute(dialog.response))
				{
					chatVM.saveAuthDetailsCommand.Execute(dialog.response);
				}
				// Moves to the next login step only after the credentials have been handed to the
				// save command.
				++LoginTabControl.SelectedIndex;
			});
			if (dialog.ShowDialog() == false)
			{
				BotLoginButton.IsEnabled = true;
			}
		}

		/// <summary>
		/// Mirrors BotLogin for the channel account, except that the login tab advances before the
		/// credentials are saved.
		/// </summary>
		private void ChannelLogin(object sender, RoutedEventArgs e)
		{
			authenticateDialog dialog = new authenticateDialog(AccountType.Channel);
			ChannelLoginButton.IsEnabled = false;
			dialog.onCredentialsGet += (o, ev) => Dispatcher.Invoke(() => { ChannelLoginButton.IsEnabled = false; });
			dialog.onCredentialsSuccessful += (o, ev) => Dispatcher.Invoke(() =>
			{
				++LoginTabControl.SelectedIndex;
				dialog.response.accountType = AccountType.Channel;
				chatbotViewModel chatVM = globalFields.globalChatVM;
				if (chatVM.saveAuthDetailsCommand.CanExecute(dialog.response))
				{
					chatVM.saveAuthDetailsCommand.Execute(dialog.response);
				}
			});
			if (dialog.ShowDialog() == false)
			{
				ChannelLoginButton.IsEnabled = true;
			}
		}


		/// <summary>
		/// Moves to the next login step; there is no upper-bound check, so the tab control itself
		/// decides what an index past the end does.
		/// </summary>
		private void NextTab(object sender, RoutedEventArgs e)
		{
			++LoginTabControl.SelectedIndex;
		}

		/// <summary>
		/// Three cases: nothing expanded expands the sender, pressing the expanded one collapses
		/// it, and anything else swaps them. For example, with A expanded, pressing B clears A's
		/// isEditMode, collapses A, expands B and records B. In every case propertyUpdatedCommand
		/// then runs.
		/// </summary>
		private void CommandContainerEditPressed(object sender, EventArgs e)
		{
			if (expandedCommandContainer == null)
			{
				expandContainer(sender);
				expandedCommandContainer = sender;
			}
			else if (sender.Equals(expandedCommandContainer))
			{
				collapseContainer(sender);
				expandedCommandContainer = null;
			}
			else
			{
				((commandContainer)expandedCommandContainer).isEditMode = false;
				collapseContainer(expandedCommandContainer);
				expandContainer(sender);
				expandedCommandContainer = sender;
			}
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.propertyUpdatedCommand.CanExecute(null))
			{
				chatVM.propertyUpdatedCommand.Execute(null);
			}
		}

		/// <summary>
		/// The sender must be a commandContainer; its botCommand is the item handed to the delete
		/// command.
		/// </summary>
		private void CommandContainer_RequestDelete(object sender, EventArgs e)
		{
			twitchCommand commandToDelete = ((commandContainer)sender).botCommand;
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.deleteCommandCommand.CanExecute(commandToDelete))
			{
				chatVM.deleteCommandCommand.Execute(commandToDelete);
			}
		}

		/// <summary>
		/// Same expand, collapse and swap logic as CommandContainerEditPressed, but it clears
		/// isEditModeTimer on the timer container it replaces.
		/// </summary>
		private void TimerContainerEditPressed(object sender, EventArgs e)
		{
			if (expandedTimerContainer == null)
			{
				expandContainer(sender);
				expandedTimerContainer = sender;
			}
			else if (sender.Equals(expandedTimerContainer))
			{
				collapseContainer(sender);
				expandedTimerContainer = null;
			}
			else
			{
				((timerContainer)expandedTimerContainer).isEditModeTimer = false;
				collapseContainer(expandedTimerContainer);
				expandContainer(sender);
				expandedTimerContainer = sender;
			}
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.propertyUpdatedCommand.CanExecute(null))
			{
				chatVM.propertyUpdatedCommand.Execute(null);
			}
		}

		private void TimerContainer_RequestDelete(object sender, EventArgs e)
		{
			twitchTimer timerToDelete = ((timerContainer)sender).botTimer;
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.deleteTimerCommand.CanExecute(timerToDelete))
			{
				chatVM.deleteTimerCommand.Execute(timerToDelete);
			}
		}

		/// <summary>
		/// Points the first child of the shared ExpandContainer storyboard, which must be a
		/// DoubleAnimation, at the given container and starts it. The target stays set on the
		/// shared resource until the next retarget.
		/// </summary>
		private void expandContainer(object o)
		{
			DependencyObject dObj = (DependencyObject)o;
			Storyboard s = (Storyboard)BotTabControl.Resources["ExpandContainer"];
			Storyboard.SetTarget((DoubleAnimation)s.Children[0], dObj);
			BeginStoryboard(s);
		}

		/// <summary>
		/// Counterpart of expandContainer, using the CollapseContainer storyboard the same way.
		/// </summary>
		private void collapseContainer(object o)
		{
			DependencyObject dObj = (DependencyObject)o;
			Storyboard s = (Storyboard)BotTabControl.Resources["CollapseContainer"];
			Storyboard.SetTarget((DoubleAnimation)s.Children[0], dObj);
			BeginStoryboard(s);
		}

		/// <summary>
		/// Flips the saved hidePlayer flag. When hiding, it waits 200 ms after starting the
		/// storyboard before collapsing the browser, so the animation stays visible; when showing,
		/// the browser becomes visible at once.
		/// </summary>
		private async void TogglePlayerVisibility(object sender, RoutedEventArgs e)
		{
			globalFields.globalChatVM.config.hidePlayer = !globalFields.globalChatVM.config.hidePlayer;
			if (globalFields.globalChatVM.config.hidePlayer)
			{
				BeginStoryboard((Storyboard)SongRequestGrid.Resources["HidePlayerStoryboard"]);
				await Task.Delay(200);
				SongRequestBrowser.Visibility = Visibility.Collapsed;
			}
			else
			{
				BeginStoryboard((Storyboard)SongRequestGrid.Resources["ShowPlayerStoryboard"]);
				SongRequestBrowser.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Each song-request button carries its songRequest in CommandParameter; this handler and
		/// the two below cast it and pass it to the matching command.
		/// </summary>
		private void MoveUpSr(object sender, RoutedEventArgs e)
		{
			songRequest s = (songRequest)((Button)sender).CommandParameter;
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.moveUpSongRequestCommand.CanExecute(s))
			{
				chatVM.moveUpSongRequestCommand.Execute(s);
			}
		}

		private void MoveDownSr(object sender, RoutedEventArgs e)
		{
			songRequest s = (songRequest)((Button)sender).CommandParameter;
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.moveDownSongRequestCommand.CanExecute(s))
			{
				chatVM.moveDownSongRequestCommand.Execute(s);
			}
		}

		private void DeleteSr(object sender, RoutedEventArgs e)
		{
			songRequest s = (songRequest)((Button)sender).CommandParameter;
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.deleteSongRequestCommand.CanExecute(s))
			{
				chatVM.deleteSongRequestCommand.Execute(s);
			}
		}

		/// <summary>
		/// Expanding sets the animation's To value to the stack panel's ActualHeight, measured at
		/// click time. Collapsing sets From to the container's current ActualHeight, and the end
		/// value comes from the CollapseItem resource.
		/// </summary>
		private void ToggleLandingRateConfig(object sender, RoutedEventArgs e)
		{
			isLandingRateConfigExpanded = !isLandingRateConfigExpanded;
			if (isLandingRateConfigExpanded)
			{
				Storyboard s = (Storyboard)BotTabControl.Resources["ExpandItem"];
				DoubleAnimation da = (DoubleAnimation)s.Children[0];
				Storyboard.SetTarget(da, LandingConfigContainer);
				da.To = LandingConfigStackPanel.ActualHeight;
				BeginStoryboard(s);
			}
			else
			{
				Storyboard s = (Storyboard)BotTabControl.Resources["CollapseItem"];
				DoubleAnimation da = (DoubleAnimation)s.Children[0];
				Storyboard.SetTarget(da, LandingConfigContainer);
				da.From = LandingConfigContainer.ActualHeight;
				BeginStoryboard(s);
			}
		}

		/// <summary>
		/// Same toggle pattern as ToggleLandingRateConfig, applied to the song-request section with
		/// the same shared storyboards.
		/// </summary>
		private void ToggleSongRequestConfig(object sender, RoutedEventArgs e)
		{
			isSongRequestConfigExpanded = !isSongRequestConfigExpanded;
			if (isSongRequestConfigExpanded)
			{
				Storyboard s = (Storyboard)BotTabControl.Resources["ExpandItem"];
				DoubleAnimation da = (DoubleAnimation)s.Children[0];
				Storyboard.SetTarget(da, SongRequestConfigContainer);
				da.To = SongRequestConfigStackPanel.ActualHeight;
				BeginStoryboard(s);
			}
			else
			{
				Storyboard s = (Storyboard)BotTabControl.Resources["CollapseItem"];
				DoubleAnimation da = (DoubleAnimation)s.Children[0];
				Storyboard.SetTarget(da, SongRequestConfigContainer);
				da.From = SongRequestConfigContainer.ActualHeight;
				BeginStoryboard(s);
			}
		}

		/// <summary>
		/// Same toggle pattern again, for the admin-commands section.
		/// </summary>
		private void ToggleAdminCommandsConfig(object sender, RoutedEventArgs e)
		{
			isAdminCommandsConfigExpanded = !isAdminCommandsConfigExpanded;
			if (isAdminCommandsConfigExpanded)
			{
				Storyboard s = (Storyboard)BotTabControl.Resources["ExpandItem"];
				DoubleAnimation da = (DoubleAnimation)s.Children[0];
				Storyboard.SetTarget(da, AdminCommandsConfigContainer);
				da.To = AdminCommandsConfigStackPanel.ActualHeight;
				BeginStoryboard(s);
			}
			else
			{
				Storyboard s = (Storyboard)BotTabControl.Resources["CollapseItem"];
				DoubleAnimation da = (DoubleAnimation)s.Children[0];
				Storyboard.SetTarget(da, AdminCommandsConfigContainer);
				da.From = AdminCommandsConfigContainer.ActualHeight;
				BeginStoryboard(s);
			}
		}

		private void HideModWarning(object sender, RoutedEventArgs e)
		{
			ModWarningContainer.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Unlinks only after a Yes answer; the view model's Unlinked event then sends the view
		/// back to the login tab.
		/// </summary>
		private void UnlinkAccountsClick(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show("Are you sure you want to unlink all accounts?", "Unlink Accounts?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				chatbotViewModel chatVM = globalFields.globalChatVM;
				if (chatVM.unlinkAuthCommand.CanExecute(null))
				{
					chatVM.unlinkAuthCommand.Execute(null);
				}
			}
		}

		/// <summary>
		/// Resets only after the user answers Yes.
		/// </summary>
		private void ResetConfigClick(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show("Are you sure you want to reset the chatbot?", "Reset Chatbot?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				chatbotViewModel chatVM = globalFields.globalChatVM;
				if (chatVM.resetConfigCommand.CanExecute(null))
				{
					chatVM.resetConfigCommand.Execute(null);
				}
			}
		}

		/// <summary>
		/// Used by both the Return key and the button. The result comes back through the
		/// DecryptFail or DecryptSuccessful handlers subscribed in the constructor.
		/// </summary>
		private void invokeDecryptPasswordAuth()
		{
			string passwordAttempt = PasswordCheckTextBox.Password;
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.decryptPasswordAuthCommand.CanExecute(passwordAttempt))
			{
				chatVM.decryptPasswordAuthCommand.Execute(passwordAttempt);
			}
		}

		private void PasswordCheckTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				invokeDecryptPasswordAuth();
			}
		}

		private void SetPassword(object sender, RoutedEventArgs e)
		{
			// Because of the short-circuit, a non-empty password skips the prompt; an empty one
			// goes on only if the user answers Yes.
			if (string.IsNullOrEmpty(PasswordTextBox.Password) && MessageBox.Show("Setting a password is highly recommended as it further safeguards your account access tokens! Are you sure you want to continue without a password?", "Continue without a password?", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
			{
				return;
			}
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.passwordSetCommand.CanExecute(PasswordTextBox.Password))
			{
				chatVM.passwordSetCommand.Execute(PasswordTextBox.Password);
			}
		}

		private void decryptPasswordAuth(object sender, RoutedEventArgs e)
		{
			invokeDecryptPasswordAuth();
		}

		/// <summary>
		/// Unlinks without asking for confirmation; the Unlinked handler then resets the login tabs
		/// and buttons.
		/// </summary>
		private void ForgotPassword(object sender, MouseButtonEventArgs e)
		{
			MessageBox.Show("You will be sent back to your login screen to login again. Your chatbot configuration will not be affected.");
			chatbotViewModel chatVM = globalFields.globalChatVM;
			if (chatVM.unlinkAuthCommand.CanExecute(null))
			{
				chatVM.unlinkAuthCommand.Execute(null);
			}
		}
	}

	/// <summary>
	/// Maps 0 to Visible and any other int to Collapsed, so a bound 0 shows the element and 3 hides
	/// it. The value must be a boxed int, or the cast throws.
	/// </summary>
	public class intToVisibilityValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ((int)value == 0) ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// The converter is one-way only; any binding that writes back gets NotSupportedException.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
