/*
 * Pairs a session with the task that downloads it and a progress value that notifies bound
 * listeners through INotifyPropertyChanged.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace FancyConferenceDownload2011.Domain
{
    public class SessionDownload : INotifyPropertyChanged
    {
        private int _progress;

        public Session Session { get; set; }
        public Task ConcurrentTask { get; set; }
        public int Progress
        {
            get { return _progress; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // The null check skips raising the event when no listener is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
