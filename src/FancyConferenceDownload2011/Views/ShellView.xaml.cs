/*
 * Shell window code-behind that shows notifications as balloon tips on its taskbar icon.
 */
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using FancyConferenceDownload2011.Domain.Contracts;

namespace FancyConferenceDownload2011.Views
{
    public partial class ShellView : Window, IShellView, IShowNotification
    {
        public ShellView()
        {
            InitializeComponent();
        }

        public void ShowNotification(string title, string message)
        {
            // taskbarIcon comes from the window's XAML, and BalloonIcon.None shows the balloon
            // without a standard icon.
            taskbarIcon.ShowBalloonTip(title, message, BalloonIcon.None);
        }
    }
}
