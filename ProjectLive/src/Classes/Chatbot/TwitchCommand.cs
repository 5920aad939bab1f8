/*
 * Defines one chat command as a bindable, XML-serializable object with its trigger text, reply,
 * cooldown in seconds, numeric scope, and whisper and enabled flags. Setters raise
 * PropertyChanged, and beginCooldown keeps isCoolingDown set for the cooldown's length.
 */
using Project_Live.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Project_Live.Classes.Chatbot {
	public class twitchCommand:INotifyPropertyChanged {

		private string _activationText = "!command";
		private string _response = "";
		private double _cooldown = 2d;
		private int _scope = 0;
		private bool _isEnabled = true,_replyInWhisper = false;

		[XmlIgnore]
		public bool isNewCommand {get;set;}
		public string activationText {
			get { return _activationText; }
			set { 
				// An empty value keeps the current text, or restores "!command" if that is empty
				// too; the inner set runs again with a non-empty value, so it still raises the
				// notice.
				if(value.Length < 1) {
					if(_activationText.Length < 1) {
						activationText = "!command";
					}
					 else {
						activationText = _activationText;
					}
					return;
				}
				// Spaces are stripped, so "!my cmd" becomes "!mycmd".
				if (value.Contains(" ")) {
					_activationText = value.Replace(" ","");
				} else {
					_activationText = value;
				}
				OnPropertyChanged(nameof(activationText));
			}
		}
		public string response {
			get { return _response; }
			set { _response = value;OnPropertyChanged(nameof(response)); }
		}
		public double cooldown {
			get { return _cooldown; }
			set { _cooldown = value;OnPropertyChanged(nameof(cooldown)); }
		}
		[XmlIgnore]
		public bool isCoolingDown { get; set; } = false;
		/// <summary>
		/// Only a scope of 3 counts as VIP-only; a scope change raises no notice for this property.
		/// </summary>
		public bool isVipOnly { get {return scope == 3 ? true : false; } }

		public int scope {
			get { return _scope; }
			set { _scope = value;OnPropertyChanged(nameof(scope));
			}
		}
		public bool replyInWhisper {
			get { return _replyInWhisper; }
			set { _replyInWhisper = value;OnPropertyChanged(nameof(replyInWhisper)); }
		}
		public bool isEnabled {
			get { return _isEnabled; }
			set { _isEnabled = value;OnPropertyChanged(nameof(isEnabled)); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public async void beginCooldown() {
			isCoolingDown = true;
			// The cooldown is in seconds, so 2.5 gives a 2500 ms wait; isCoolingDown raises no
			// PropertyChanged when it changes.
			await Task.Delay((int)(cooldown * 1000));
			isCoolingDown = false;
		}
	}
}
