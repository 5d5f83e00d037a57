/*
 * Presenter for the shell window: it keeps the ShellView it was loaded with and forwards
 * notification requests to it.
 */
using Caliburn.PresentationFramework.ApplicationModel;
using FancyConferenceDownload2011.Views;
using FancyConferenceDownload2011.Domain.Contracts;

namespace FancyConferenceDownload2011.Presenters
{
    public class ShellPresenter : MultiPresenter, IShellPresenter, IShowNotification
    {
        public override void ViewLoaded(object view, object context)
        {
            base.ViewLoaded(view, context);

            View = view as ShellView;
        }

        protected ShellView View
        {
            get;
            set;
        }

        /// <summary>
        /// View stays null until ViewLoaded runs, so this throws if called before the view loads.
        /// </summary>
        public void ShowNotification(string title, string message)
        {
            View.ShowNotification(title, message);
        }
    }
}
