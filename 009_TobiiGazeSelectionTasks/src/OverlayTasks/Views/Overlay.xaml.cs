/*
 * Top-level overlay window that refuses every close request and turns itself into a tool window
 * once loaded. The first time its content renders, its main panel fades from transparent to opaque
 * over 50 ms.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Views;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.Views
{
    public partial class Overlay : TopmostBugFixWindow
    {
        public Overlay()
        {
            InitializeComponent();

            // Starts the panel at zero opacity so nothing is visible before the fade-in begins.
            _mainPanel.Opacity = 0;

            Title = "GazeSelectionOverlayWindow";

            ContentRendered += ContentRenderedHandler;
            Loaded += (sender, args) => this.SetAsToolWindow();
            // Close requests are always cancelled, so calling Close leaves the window open.
            Closing += (sender, args) => args.Cancel = true; // We are not going to close it
        }

        private void ContentRenderedHandler(object sender, System.EventArgs e)
        {
            // Unsubscribing first makes the fade run only on the first render.
            ContentRendered -= ContentRenderedHandler;

            DoubleAnimation fadeIn = new DoubleAnimation();
            Storyboard storyBoard = new Storyboard();
            fadeIn.From = 0.0;
            fadeIn.To = 1.0;
            fadeIn.Duration = new Duration(System.TimeSpan.FromMilliseconds(50));

            storyBoard.Children.Add(fadeIn);

            Storyboard.SetTarget(fadeIn, _mainPanel);
            Storyboard.SetTargetProperty(fadeIn, new PropertyPath(OpacityProperty));
            storyBoard.Begin(this);
        }
    }
}
