/*
 * Holds the download state of one session for the UI. SessionBindingClass wraps a Session, drives
 * a DownloadState value from an IDownloadTask's events, and raises PropertyChanged plus a Notify
 * callback carrying user-facing messages. StartDownload sets DownloadStarting and starts the task.
 * The task's DownloadStarted event moves the item to Downloading and DownloadComplete moves it to
 * Downloaded. Error moves it to Faulted, records a message and drops the task, while
 * CancelDownload drops the task and returns to Idle. NotifyEventArgs carries the caption and
 * message to whoever handles Notify.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Caliburn.PresentationFramework.ApplicationModel;
using FancyConferenceDownload2011.Domain;
using FancyConferenceDownload2011.Domain.Contracts;

namespace FancyConferenceDownload2011.Modules.Main.ViewModels {
    public class NotifyEventArgs : EventArgs {
        public NotifyEventArgs(string caption, string message) {
            Caption = caption;
            Message = message;
        }

        public string Caption { get; set; }
        public string Message { get; set; }
    }

    public enum DownloadState {
        Idle,
        DownloadStarting,
        Downloading,
        Faulted,
        Downloaded
    };

    public class SessionBindingClass : INotifyPropertyChanged {
        private IDownloadTask _task;
        private DownloadState _state;
        private string _errorMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is a public delegate field rather than an event, so subscribers combine handlers
        /// with += on the field itself.
        /// </summary>
        public EventHandler<NotifyEventArgs> Notify;

        public Session Session { get; set; }

        /// <summary>
        /// The toggle command reads this to choose between cancelling and starting a download.
        /// </summary>
        public bool IsDownloading {
            get { return State == DownloadState.Downloading; }
        }

        public IDownloadTask Task {
            get { return _task; }
            set {
                _task = value;
                FirePropertyChanged("Task");
            }
        }

        public string Source {
            // Uses the first resource's Uri; First throws when the session has no resources.
            get { return Session.Resources.First().Uri;}
        }

        public DownloadState State {
            get { return _state; }
            set {
                // Assigning the current value is ignored, so State and StatusText notifications
                // fire only on real transitions.
                if (_state == value) return;
                _state = value;
                FirePropertyChanged("State");
                // StatusText is computed from State, so its change is announced together with it.
                FirePropertyChanged("StatusText");
            }
        }

        public string StatusText {
            get {
                switch (State) {
                    case DownloadState.Idle:
                        return "Idle";
                    case DownloadState.DownloadStarting:
                        return "Starting download...";
                    case DownloadState.Downloading:
                        return "Downloading...";
                    case DownloadState.Faulted:
                        return "Whoops! We have a problem...";
                    case DownloadState.Downloaded:
                        return "Done.";
                    default:
                        return "WTF?";
                }
            }
        }

        public string ErrorMessage {
            get { return _errorMessage; }
            private set {
                if (_errorMessage == value) return;
                _errorMessage = value;
                FirePropertyChanged("ErrorMessage");
            }
        }

        public void CancelDownload() {
            CloseTask();
            State = DownloadState.Idle;
        }

        /// <summary>
        /// Writes the field directly, so clearing the task raises no Task notification.
        /// </summary>
        private void CloseTask()
        {
          if (Task != null)
          {
            Task.Cancel();
            _task = null;
          }
        }

        public bool CanToggleDownload() {
            // DownloadStarting and Downloaded block toggling; Downloading allows it so the command
            // can cancel.
            return State == DownloadState.Idle || State == DownloadState.Faulted || State == DownloadState.Downloading;
        }

        internal void StartDownload(IDownloadTask task) {
            if (task == null) throw new ArgumentNullException("task");
            // State is set before the handlers are attached and Start is called, so any event
            // raised during Start moves the item on from DownloadStarting.
            State = DownloadState.DownloadStarting;
            Task = task;
            Task.Error += OnTaskError;
            Task.DownloadStarted += OnDownloadStarted;
            Task.DownloadComplete += OnDownloadComplete;
            Task.Start();
        }

        private void OnDownloadStarted(object sender, EventArgs e) {
            State = DownloadState.Downloading;
            FireNotify("Just letting you know...", string.Format("Download of session \"{0}\" has just started", Session.Description));
        }

        private void OnDownloadComplete(object sender, EventArgs e) {
            State = DownloadState.Downloaded;
            FireNotify("Hurraaay!", string.Format("Download of session \"{0}\" has just completed", Session.Description));
        }

        private void OnTaskError(object sender, ErrorEventArgs e) {
            State = DownloadState.Faulted;
            ErrorMessage = String.Format("Whoops... We got an error downloading this file: \"{0}\"", e.GetException().Message);
            FireNotify("Whooops...", string.Format("We seem to have a problem downloading \"{0}\". The error we got is \"{1}\"",Session.Description, e.GetException().Message));
            // The task is released after Faulted is recorded, and because Faulted allows toggling
            // the item can be started again.
            CloseTask();
        }

        private void FireNotify(string caption, string message) {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            var handler = Notify;
            if (handler != null) handler(this, new NotifyEventArgs(caption, message));
        }

        public void FirePropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            if(handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
