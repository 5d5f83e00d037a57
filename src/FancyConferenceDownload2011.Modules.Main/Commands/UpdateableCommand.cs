/*
 * A delegate command whose CanExecute is re-checked whenever WPF's CommandManager suggests a
 * requery.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace FancyConferenceDownload2011.Modules.Main.Commands {
    internal class UpdateableCommand<T> : DelegateCommand<T>, ICommand {
        public UpdateableCommand(Action<T> executeMethod) : base(executeMethod) {}
        public UpdateableCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod) : base(executeMethod, canExecuteMethod) {}
        /// <summary>
        /// WPF subscribes through ICommand, so its handlers are attached to
        /// CommandManager.RequerySuggested rather than to the base class's own event.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
