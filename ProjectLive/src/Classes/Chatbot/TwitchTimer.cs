using Project_Live.Annotations;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Xml.Serialization;

namespace Project_Live.Classes.Chatbot {
	public class twitchTimer:INotifyPropertyChanged {
		private bool _isEnabled = true;
		private double _frequency = 5, _delay;
		private string _response = "", _name = "New Timer";
		[XmlIgnore]
		private Timer timer = new Timer(), delayTimer = new Timer();
		[XmlIgnore]
		private bool handlerAdded = false;
		[XmlIgnore]
		public bool isNewTimer {get;set;}
		[XmlIgnore]
		public EventHandler TimerFired;
		public bool isEnabled {
			get { return _isEnabled; }
			set { 
				// Enabling starts the countdown again. Disabling stops both timers so a pending
				// delay can't start the main timer later.
				if (value) { initiateTimer(); } 
				else {
					delayTimer.Stop();
					timer.Stop();
				}
				_isEnabled = value;OnPropertyChanged(nameof(isEnabled));
			}
		}
		public double frequency {
			get {return _frequency; }
			set {
				// Anything under 0.1 minute is refused. The previous value is kept, or 5 if that
				// was also too small. Going through the setter keeps the interval in step.
				if(value < 0.1) {
					frequency = _frequency < 0.1 ? 5d : _frequency;
				} else {
					_frequency = value;
					// Minutes to milliseconds: 5 becomes 300000.
					timer.Interval = value * 60 * 1000;
				}
				OnPropertyChanged(nameof(frequency));
			}
		}
		public double delay {
			get {return _delay; }
			set {
				_delay = value;
				// An enabled timer counts down again so the new delay applies; a loaded timer is
				// enabled before its delay is read.
				if (_isEnabled) { initiateTimer(); }
				OnPropertyChanged(nameof(delay));
			}
		}
		public string response {
			get { return _response; }
			set { _response = value;OnPropertyChanged(nameof(response)); }
		}
		public string name {
			get { return _name; }
			set { _name = value;OnPropertyChanged(nameof(name)); }
		}
		

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public twitchTimer() {
			// Timers default to enabled, so a new timer starts right away with the 5-minute
			// default.
			timer.Interval = frequency * 60 * 1000;
			initiateTimer();
		}

		void initiateTimer() {
			
			if (delay != 0) {
				// delay is in minutes. When it is set, the main timer waits until the delay timer
				// elapses once.
				timer.Stop();
				delayTimer.Interval = delay * 60 * 1000;
				delayTimer.Start();
			} else {
				timer.Start();
			}
			if (!handlerAdded) {//Prevent the timer from firing an TimerFired event for every event handler added to it
				handlerAdded = true;
				delayTimer.Elapsed += (o, e) => { //On Delay Timer Tick
					delayTimer.Stop();
					timer.Start();
				};
				timer.Elapsed += (o, e) => {//On Timer Tick
					TimerFired?.Invoke(this, new EventArgs());//Begin Timer Fired Event
				};
			}
		}
	}
}
