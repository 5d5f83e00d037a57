using System.Windows.Controls;

namespace FancyConferenceDownload2011.Modules.Main.Views
{
  /// <summary>
  /// Interaction logic for SessionItem.xaml
  /// </summary>
  public partial class SessionItem : UserControl
  {
    /// <summary>
    /// InitializeComponent loads the XAML; this control has no code-behind logic.
    /// </summary>
    public SessionItem()
    {
      InitializeComponent();
    }
  }
}
