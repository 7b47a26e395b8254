/*
 * Code-behind for a topmost keyboard window. Whenever the window moves or becomes visible, it
 * brings itself to the top and re-applies its position from the Bindable values. On load it keeps
 * itself from taking focus and excludes itself from Aero Peek.
 */
namespace Tobii.GazeSelection.Keyboard.Views
{
    using System.Windows;
    using Common;
    using Common.Views;

    public partial class DockedKeyboardWindow : TopmostBugFixWindow
    {
        public DockedKeyboardWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            IsVisibleChanged += IsVisibleChangedHandler;
            LocationChanged += LocationChangedHandler;
            SourceInitialized += (sender, args) => this.ExcludeFromAeroPeek();
            Title = "GazeSelectionKeyboardWindow";
        }

        private static void LocationChangedHandler(object sender, System.EventArgs e)
        {
            PositionWindow(sender as Window);
        }

        private static void IsVisibleChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler repositions only when the window turns visible, not when it hides.
            if ((bool)e.NewValue)
            {
                PositionWindow(sender as Window);
            }
        }

        /// <summary>
        /// Resets Left and Top to the Bindable values, so a move away from them is undone as soon
        /// as LocationChanged fires. The window passed in must not be null.
        /// </summary>
        private static void PositionWindow(Window win)
        {
            win.BringToTop();
            win.Left = Bindable.GetLeft(win);
            win.Top = Bindable.GetTop(win);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((Window)sender).PreventFocus();
            this.ExcludeFromAeroPeek();
        }
    }
}
