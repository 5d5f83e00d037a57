/*
 * Shows the user a notification made of a title and a message.
 */
namespace FancyConferenceDownload2011.Domain.Contracts
{
    public interface IShowNotification
    {
        void ShowNotification(string title, string message);
    }
}
