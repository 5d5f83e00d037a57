// A plain stand-in for Hardcodet.Wpf.TaskbarNotification (the WPF NotifyIcon), which no registry here serves:
// an element that puts the application's icon in the tray and shows balloon tips through Windows Forms' NotifyIcon.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    public class TaskbarIcon : FrameworkElement
    {
        private readonly NotifyIcon _notifyIcon = new NotifyIcon { Icon = SystemIcons.Application, Visible = true };

        public TaskbarIcon()
        {
            Dispatcher.ShutdownStarted += (sender, e) => _notifyIcon.Dispose();
        }

        /// <summary>Shows a balloon tip; callable from any thread.</summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            Dispatcher.BeginInvoke(new Action(() => _notifyIcon.ShowBalloonTip(5000, title, message, (ToolTipIcon)symbol)));
        }
    }
}
