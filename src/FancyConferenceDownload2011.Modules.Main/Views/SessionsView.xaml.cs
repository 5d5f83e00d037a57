/*
 * Code-behind for the sessions view, which only loads its XAML markup.
 */
using System.Windows.Controls;

namespace FancyConferenceDownload2011.Modules.Main.Views {
    public partial class SessionsView : UserControl {
        public SessionsView() {
            InitializeComponent();
        }
    }
}
