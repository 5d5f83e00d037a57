/*
 * A singleton view model for the sessions screen that exposes the download folder and two lazily
 * created commands. SetDownloadLocationCommand opens a folder picker and stores the choice in the
 * configuration service. ToggleDownloadCommand either cancels a running download and offers to
 * delete the file, or builds a task from the factory and starts it. Both are UpdateableCommands,
 * so WPF re-queries CanToggleDownload on its own, and that check needs a valid target path and a
 * session that can be toggled.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Caliburn.Core.Metadata;
using Caliburn.PresentationFramework.ApplicationModel;
using System.Windows.Forms;
using FancyConferenceDownload2011.Domain.Contracts;
using FancyConferenceDownload2011.Modules.Main.Commands;

namespace FancyConferenceDownload2011.Modules.Main.ViewModels {
    [Singleton(typeof(ISessionsViewModel))]
    public class SessionsViewModel : Presenter, ISessionsViewModel {
        private ICommand _setDownloadLocationCommand;
        private UpdateableCommand<SessionBindingClass> _toggleDownloadCommand;

        private const string PleaseSelectADownloadLocationMessage = "Please select a download location.";

        public SessionsViewModel(IDownloaderConfiguration configurationService, IDownloadTaskFactory taskFactory) {
            ConfigurationService = configurationService;
            TaskFactory = taskFactory;
        }


        public IDownloaderConfiguration ConfigurationService { get; set; }

        public string DownloadDirectory {
            get {
                // While no directory is configured, the getter returns a prompt text instead of a
                // path.
                return ConfigurationService.TargetDirectory ?? PleaseSelectADownloadLocationMessage; }
            set {
                ConfigurationService.TargetDirectory = value;
                RaisePropertyChangedEventImmediately("DownloadDirectory");
            }
        }

        protected IDownloadTaskFactory TaskFactory { get; set; }

        public ICommand SetDownloadLocationCommand{get{
            if (_setDownloadLocationCommand == null) {
                _setDownloadLocationCommand = new UpdateableCommand<object>(SetDownloadLocation);
            }
            return _setDownloadLocationCommand;
        }}

        private void SetDownloadLocation(object obj) {
            var dialog = new FolderBrowserDialog();
            var result = dialog.ShowDialog();

            switch (result) {
                // OK and Yes both accept the chosen folder, and any other result leaves the
                // directory unchanged.
                case DialogResult.OK:
                case DialogResult.Yes:
                    DownloadDirectory = dialog.SelectedPath;
                    return;
            }
        }

        public ICommand ToggleDownloadCommand {get {
            if (_toggleDownloadCommand == null) {
                _toggleDownloadCommand = new UpdateableCommand<SessionBindingClass>(ToggleDownload, CanToggleDownload);
            }
            return _toggleDownloadCommand;
        }}

        private void ToggleDownload(SessionBindingClass session)
        {
          // The path is computed before branching so that cancel and start refer to the same file
          // name.
          var targetLocation = GetDownloadLocation(session.Session.Description, session.Session.Code);
          // Only Downloading cancels; Idle and Faulted go on to start a new task.
          if (session.IsDownloading) {
            session.CancelDownload();
            DeleteTargetFile(targetLocation);
            return;
          }

          var downloadTask = TaskFactory.CreateDownloadTask(session.Source, targetLocation);
          session.StartDownload(downloadTask);
        }

        private bool CanToggleDownload(SessionBindingClass session) {
          return ConfigurationService.HasValidTargetPath && session.CanToggleDownload();
        }

        private void DeleteTargetFile(string targetLocation) {
            var result = System.Windows.MessageBox.Show("Would you like to delete downloaded file?", "Cancel Download", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Declining keeps the partly downloaded file on disk.
            if (result != MessageBoxResult.Yes)
                return;
            try {
                File.Delete(targetLocation);
            } catch(Exception ex) {
                System.Windows.MessageBox.Show("Failed to delete file: " + ex.Message, "File Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private string GetDownloadLocation(string safeDescription, string code)
        {
          // Every invalid file-name and path character in the description becomes an underscore;
          // for example, "Q&A: C#/F#" becomes "Q&A_ C#_F#".
          Array.ForEach(Path.GetInvalidFileNameChars(), c => safeDescription = safeDescription.Replace(c.ToString(), "_"));
          Array.ForEach(Path.GetInvalidPathChars(), c => safeDescription = safeDescription.Replace(c.ToString(), "_"));
          // Builds TargetDirectory\code_description.wmv; for example, code "PC01" and description
          // "Intro" give "...\PC01_Intro.wmv".
          return string.Format("{0}\\{1}_{2}.wmv",
                               ConfigurationService.TargetDirectory, code, safeDescription);
    }
  }
}
