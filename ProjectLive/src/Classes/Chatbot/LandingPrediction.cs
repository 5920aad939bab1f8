/*
 * Holds a user name and a predicted number as a bindable object that raises PropertyChanged on
 * each set; predictionStr is computed from prediction, so the prediction setter announces both.
 */
using Project_Live.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Project_Live.Classes.Chatbot {
	public class landingPrediction:INotifyPropertyChanged {

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private string _user = Properties.Settings.Default.NotConnectedText;
		private int _prediction = 1;

		public string user {
			get => _user;
			set {
				_user = value;
				OnPropertyChanged(nameof(user));
			}
		}
		public int prediction {
			get => _prediction;
			set {
				_prediction = value;
				OnPropertyChanged(nameof(prediction));
				OnPropertyChanged(nameof(predictionStr));
			}
		}
		public string predictionStr {
			get {
				// A prediction of 1, the starting value, shows the not-connected text; any other
				// value, such as 250, shows as the number followed by the speed suffix.
				return prediction == 1 ? Properties.Settings.Default.NotConnectedText : prediction + Properties.Settings.Default.VSpeedSuffix;
			}
		}
	}
}
