/*
 * Loads one conference's session list on a background thread as soon as the view model is
 * constructed, then publishes it as a bindable collection. The constructor starts a
 * BackgroundWorker. Its DoWork runs the scraper and wraps each session in a SessionBindingClass
 * whose Notify forwards to the notification service. RunWorkerCompleted sets IsLoaded, then either
 * shows an error box or replaces Sessions. The three subclasses differ only in the display name
 * they expose and return from ToString.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Caliburn.Core;
using Caliburn.PresentationFramework.ApplicationModel;
using FancyConferenceDownload2011.Domain.Contracts;

namespace FancyConferenceDownload2011.Modules.Main.ViewModels {
    public class DownloadsViewModel : Presenter {
        private ObservableCollection<SessionBindingClass> _sessions;
        /// <summary>
        /// Becomes true once loading ends, whether it succeeded or failed.
        /// </summary>
        private bool _isLoaded = false;

        public DownloadsViewModel(ISessionScraper sessionScraper, IShowNotification showNotification) {
            SessionScraper = sessionScraper;
            ShowNotification = showNotification;
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += LoadSessions;
            backgroundWorker.RunWorkerCompleted += LoadSessionsIntoUI;
            // Work starts inside the constructor, which is why SessionScraper and ShowNotification
            // must be assigned before this point.
            backgroundWorker.RunWorkerAsync();
        }

        public  ObservableCollection<SessionBindingClass> Sessions {
            get { return _sessions; }
            set {
                _sessions = value;
                // Each set replaces the whole collection and raises the change even when the same
                // instance is assigned again.
                RaisePropertyChangedEventImmediately("Sessions");
            }
        }

        public bool IsLoaded {
            get { return _isLoaded; }
            set {
                if(value == _isLoaded) return;
                _isLoaded = value;
                RaisePropertyChangedEventImmediately("IsLoaded");
            }
        }

        private IShowNotification ShowNotification {
            get; set; }
        private ISessionScraper SessionScraper { get; set; }

        private void LoadSessionsIntoUI(object sender, RunWorkerCompletedEventArgs e) {
            // Set before the error check so the flag turns true on failure as well.
            IsLoaded = true;

            // This check must come first, because reading e.Result throws when Error is set; on
            // failure Sessions keeps its previous value.
            if(e.Error != null) {
                MessageBox.Show("Failed to download list of sessions. Error message: " + e.Error.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if(e.Result != null) {
                var sessions = (IEnumerable<SessionBindingClass>) e.Result;
                Sessions = new ObservableCollection<SessionBindingClass>(sessions);
            }
        }
        
        private void LoadSessions(object sender, DoWorkEventArgs e) {
            // ToList forces scraping and wrapping to run here on the worker thread instead of
            // being deferred to the completion handler.
            e.Result = SessionScraper.GetAllSessions().Select(ConvertToSessionBindingClass).ToList();
        }

        private SessionBindingClass ConvertToSessionBindingClass(Domain.Session session) {
            var bindingClass = new SessionBindingClass {Session = session};
            bindingClass.Notify += OnNotify;
            return bindingClass;
        }

        private void OnNotify(object sender, NotifyEventArgs args) {
            ShowNotification.ShowNotification(args.Caption, args.Message);
        }
    }

    public class MixDownloadsViewModel : DownloadsViewModel {
        public MixDownloadsViewModel(ISessionScraper sessionScraper, IShowNotification showNotification)
            : base(sessionScraper, showNotification) {
        }

        /// <summary>
        /// ToString returns this same text, so any control that displays the item by its string
        /// form shows this name.
        /// </summary>
        public string ViewName {
            get {
                return "Mix 2010";
            }
        }

        public override string ToString() {
            return ViewName;
        }
    }

    public class PdcDownloadsViewModel : DownloadsViewModel {
        public PdcDownloadsViewModel(ISessionScraper sessionScraper, IShowNotification showNotification)
            :base(sessionScraper, showNotification) {
        }

        public string ViewName {
            get { return "Pdc 2009"; }
        }
        public override string ToString() {
            return ViewName;
        }
    }

    public class BuildDownloadsViewModel : DownloadsViewModel {
        public BuildDownloadsViewModel(ISessionScraper sessionScraper, IShowNotification showNotification)
            : base(sessionScraper, showNotification) {}

        public string ViewName { get { return "BUILD Windows"; } }
        public override string ToString() {
            return ViewName;
        }
    }
}
