/*
 * Holds one requested song's id, name, requester and length in seconds as a bindable object whose
 * notifying setters raise PropertyChanged. durationStr is computed from duration rather than
 * stored, so the duration setter announces both. viewCount, category and hasMoreLikesThanDislikes
 * are plain auto-properties that raise no notice.
 */
using Project_Live.Annotations;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Project_Live.Classes.Chatbot {
	public class songRequest:INotifyPropertyChanged {

		private string _id;
		private string _name;
		private string _requester;
		private int _duration;

		public event PropertyChangedEventHandler PropertyChanged;

		public string id {
			get { return _id; }
			set { _id = value; OnPropertyChanged(nameof(id));  }
		}
		public string name {
			get { return _name; }
			set { _name = value;OnPropertyChanged(nameof(name));}
		}
		public string requester {
			get { return _requester; }
			set { _requester = value;OnPropertyChanged(nameof(requester)); }
		}
		public int duration {
			get { return _duration; }
			set { _duration = value;OnPropertyChanged(nameof(duration));OnPropertyChanged(nameof(durationStr)); }
		}
		public string durationStr {
			get {
				// Formats the length in seconds as minutes and two-digit seconds, so 125 shows as
				// "2:05".
				return new TimeSpan(0, 0, duration).ToString("m\\:ss");
			}
		}

		public long viewCount { get; set; }
		public string category { get; set; }
		public bool hasMoreLikesThanDislikes { get; set; }

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

	}
}
