/*
 * A loading indicator that runs its canvasAnimation storyboard only while visible, starting it
 * when the control becomes visible and stopping and removing it when the control is hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace FancyConferenceDownload2011.Modules.Main.Views {
    /// <summary>
    /// Interaction logic for Spinner.xaml
    /// </summary>
    public partial class Spinner : UserControl {
        private Storyboard _storyboard;

        public Spinner() {
            InitializeComponent();
            IsVisibleChanged +=  OnVisibleChanged;
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if(IsVisible) StartAnimation();
            else StopAnimation();
        }

        private void StartAnimation() {
            _storyboard = (Storyboard)this.FindResource("canvasAnimation");
            // Passing true makes the storyboard controllable, which the later Stop and Remove
            // calls on the same canvas rely on.
            _storyboard.Begin(canvas, true);
        }

        private void StopAnimation() {
            _storyboard.Stop(canvas);
            _storyboard.Remove(canvas);
        }
    }
}
