/*
 * Runs a menu window that slides from an off-screen area toward the primary screen's center when
 * that region is activated, and slides back when an auto-hide timer fires. After the slide-in the
 * timer runs with the longer first-time timeout; focus entering the window stops it and switches
 * it to the shorter look-away timeout, and focus leaving starts it again. The view model's
 * AllowShow gates showing and, on becoming false, hides the window at once, as does a menu button
 * click.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Tobii.QuavaRia.Client.Interaction.Wpf;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.Server.Presentation
{
    public partial class SystemControlWindow : Window
    {
        /// <summary>
        /// Created disabled; its interval switches between the first-time and look-away timeouts.
        /// </summary>
        private readonly DispatcherTimer _autoHideTimer;

        /// <summary>
        /// Both slide-in and slide-out take 175 ms; slide-in starts after a further 75 ms delay.
        /// </summary>
        public static readonly Duration OffScreenMenuSlideInDuration = new Duration(TimeSpan.FromMilliseconds(175));
        public static readonly TimeSpan OffScreenMenuPreSlideInTimeSpan = TimeSpan.FromMilliseconds(75);

        private const int OffScreenMenuFirstTimeCloseTimeout = 1250;
        private const int OffScreenMenuLookAwayCloseTimeout = 750;
        /// <summary>
        /// Used as DecelerationRatio on slide-in and AccelerationRatio on slide-out, so 70% of each
        /// slide eases.
        /// </summary>
        private const double OffScreenMenuAnimationInertia = 0.7;

        private PresentationLogic.SystemControlWindowViewModel _viewModel { get; set; }

        public SystemControlWindow(PresentationLogic.SystemControlWindowViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;

            // Enable topmost support after window has been loaded
            Loaded += (s, e) => NativeMethods.SetHiddenOwnerTopmost(this);

            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            DataContext = _viewModel;

            // Bound to the window's Dispatcher, so ticks run on the UI thread; it does nothing
            // until started.
            _autoHideTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(OffScreenMenuLookAwayCloseTimeout), DispatcherPriority.Normal, OnAutoHideTimerTick, Dispatcher);
            _autoHideTimer.IsEnabled = false;
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AllowShow":
                    OnAllowShowChanged();
                    break;
            }
        }

        private void OnAllowShowChanged()
        {
            // Only a change to false acts here; a change to true does not show the window by
            // itself.
            if (_viewModel.AllowShow == false)
            {
                HideWindow(animate: false);
            }
        }

        private void ShowWindow()
        {
            // The window is shown before the offset below, so ActualWidth and ActualHeight are
            // read after the window is shown.
            Show();

            var screenCoordinates = _viewModel.GetOffScreenAreaCenterPoint();

            var dpiScaleFactor = ScreenUtilities.GetScreenDpiScaleFactor();
            // Example: a center point of (100, 540) at scale 1.25 becomes (125, 675); a 200×100
            // window then starts at top-left (25, 625) and on a 1920×1080 primary screen ends at
            // (860, 490).
            screenCoordinates = new Point(screenCoordinates.X * dpiScaleFactor, screenCoordinates.Y * dpiScaleFactor);
            screenCoordinates.Offset(-ActualWidth / 2, -ActualHeight / 2);

            // Update window's position. This it done to avoid first animation frame
            // showing the window at its previous location.
            Left = screenCoordinates.X;
            Top = screenCoordinates.Y;

            var animateShowX = new DoubleAnimation(screenCoordinates.X, (SystemParameters.PrimaryScreenWidth / 2.0) - (ActualWidth / 2.0), OffScreenMenuSlideInDuration);
            var animateShowY = new DoubleAnimation(screenCoordinates.Y, (SystemParameters.PrimaryScreenHeight / 2.0) - (ActualHeight / 2.0), OffScreenMenuSlideInDuration);
            // Both slides finish together; once X completes, the timer runs with the 1250 ms
            // timeout so an unfocused menu closes by itself.
            animateShowX.Completed += (s, a) =>
            {
                _autoHideTimer.Interval = TimeSpan.FromMilliseconds(OffScreenMenuFirstTimeCloseTimeout);
                _autoHideTimer.Start();
            };

            animateShowX.BeginTime = OffScreenMenuPreSlideInTimeSpan;
            animateShowX.DecelerationRatio = OffScreenMenuAnimationInertia;
            animateShowY.BeginTime = OffScreenMenuPreSlideInTimeSpan;
            animateShowY.DecelerationRatio = OffScreenMenuAnimationInertia;

            BeginAnimation(LeftProperty, animateShowX);
            BeginAnimation(TopProperty, animateShowY);
        }

        private void HideWindow(bool animate)
        {
            // Stopped first so no tick can start another hide during this one.
            _autoHideTimer.Stop();

            if (animate)
            {
                var screenCoordinates = _viewModel.GetOffScreenAreaCenterPoint();

                var dpiScaleFactor = ScreenUtilities.GetScreenDpiScaleFactor();
                screenCoordinates = new Point(screenCoordinates.X * dpiScaleFactor, screenCoordinates.Y * dpiScaleFactor);
                screenCoordinates.Offset(-ActualWidth / 2, -ActualHeight / 2);

                // These animations set only a target, so they start from the current, possibly
                // mid-slide, position and end at the off-screen point, where the window is hidden.
                var animateHideX = new DoubleAnimation(screenCoordinates.X, OffScreenMenuSlideInDuration);
                var animateHideY = new DoubleAnimation(screenCoordinates.Y, OffScreenMenuSlideInDuration);
                animateHideX.Completed += (s, a) => Hide();

                animateHideX.AccelerationRatio = OffScreenMenuAnimationInertia;
                animateHideY.AccelerationRatio = OffScreenMenuAnimationInertia;

                BeginAnimation(LeftProperty, animateHideX);
                BeginAnimation(TopProperty, animateHideY);
            }
            else
            {
                // Removes any running slide animations from Left and Top, then hides at once with
                // no slide.
                BeginAnimation(LeftProperty, null, HandoffBehavior.SnapshotAndReplace);
                BeginAnimation(TopProperty, null, HandoffBehavior.SnapshotAndReplace);
                Hide();
            }
        }

        private void OnOffScreenRegionActivate(object sender, RoutedActivateEventArgs activateEventArgs)
        {
            if (_viewModel.AllowShow == false)
            {
                return;
            }

            // A repeated activation while visible is ignored, so a slide already running is not
            // restarted.
            if (!IsVisible)
            {
                // Show window
                ShowWindow();
            }
        }

        private void OnAutoHideTimerTick(object sender, EventArgs e)
        {
            HideWindow(animate: true);
            _autoHideTimer.Stop();
        }

        private void OnWindowFocusEnter(object sender, RoutedEventArgs e)
        {
            _autoHideTimer.Stop();
            // Resetting to 750 ms here means the countdown after focus leaves uses the shorter
            // look-away timeout.
            _autoHideTimer.Interval = TimeSpan.FromMilliseconds(OffScreenMenuLookAwayCloseTimeout);
        }

        private void OnWindowFocusLeave(object sender, RoutedEventArgs e)
        {
            // The timer is stopped on focus entry, so this starts a full countdown.
            _autoHideTimer.Start();
        }

        private void OnMenuButtonClick(object sender, RoutedEventArgs e)
        {
            // A menu choice hides the window immediately, without the slide-out.
            HideWindow(animate: false);
        }
    }
}
