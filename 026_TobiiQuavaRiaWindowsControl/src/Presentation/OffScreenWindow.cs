/*
 * A topmost, borderless tool window that does not activate when shown. When its view model reports
 * it opened, it slides in from a docked screen edge to the centre of the primary screen. When the
 * view model reports it closed, it slides back off screen and hides. A dispatcher timer, started
 * and stopped by view model events and by interaction focus leaving and entering, closes the menu
 * through the view model on timeout. Whether focus entered since the last slide-in decides between
 * a normal animated close and an accidental activation that hides at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Tobii.QuavaRia.WindowsControl.PresentationLogic;
using Tobii.QuavaRia.Client.Interaction.Wpf;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.WindowsControl.Presentation
{
    /// <summary>
    /// A WPF Window with special off screen animation behavior and recurring
    /// visibility tests.
    /// </summary>
    public class OffScreenWindow : Window
    {
        /// <summary>
        /// First-open timeout in milliseconds, applied once the slide-in finishes. The look-away
        /// timeout is used instead after focus leaves the window.
        /// </summary>
        public const int OffScreenMenuFirstTimeCloseTimeout = 1250;
        public const int OffScreenMenuLookAwayCloseTimeout = 750;
        /// <summary>
        /// Serves as the deceleration ratio when sliding in and the acceleration ratio when sliding
        /// out, so 70% of each animation's duration is spent easing.
        /// </summary>
        public const double OffScreenMenuAnimationInertia = 0.7;

        public static readonly Duration OffScreenMenuSlideInDuration = new Duration(TimeSpan.FromMilliseconds(175));
        /// <summary>
        /// Delay before the slide-in animations begin, so the full slide takes 75 ms plus 175 ms.
        /// </summary>
        public static readonly TimeSpan OffScreenMenuPreSlideInTimeSpan = TimeSpan.FromMilliseconds(75);
        
        private readonly OffScreenWindowViewModel _viewModel;
        private readonly System.Windows.Threading.DispatcherTimer _closeTimer;
        /// <summary>
        /// Set when interaction focus enters and reset when a slide-in completes. The timeout
        /// handler reads it to pick the close reason.
        /// </summary>
        private bool _everGotFocus;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="viewModel">OffScreenWindowViewModel.</param>
        public OffScreenWindow(OffScreenWindowViewModel viewModel)
        {
            DataContext = _viewModel = viewModel;
            // This DispatcherTimer constructor starts the timer immediately, so the timer is
            // disabled right afterwards until the view model or a focus leave starts it.
            _closeTimer = new System.Windows.Threading.DispatcherTimer(
                TimeSpan.FromMilliseconds(OffScreenMenuLookAwayCloseTimeout),
                System.Windows.Threading.DispatcherPriority.Normal,
                OnCloseTimerTimeout, Dispatcher);
            _closeTimer.IsEnabled = false;

            // The window subscribes to the view model's events and disposes the view model when it
            // closes, so the window owns the view model's lifetime.
            _viewModel.OffScreenWindowOpened += (sender, e) => OnOffScreenWindowOpened();
            _viewModel.OffScreenWindowClosed += (sender, e) => OnOffScreenWindowClosed(e.Value);
            _viewModel.StartTimer += (sender, e) => _closeTimer.Start();
            _viewModel.StopTimer += (sender, e) => _closeTimer.Stop();

            Topmost = true;
            ShowInTaskbar = false;
            Loaded += (o, e) => NativeMethods.SetHiddenOwnerTopmost(this);
            // Together with CanActivate set to false below, this keeps showing the window from
            // taking activation from the current foreground window.
            ShowActivated = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            // WPF requires WindowStyle None whenever AllowsTransparency is true, and that style is
            // set on the next line, before the window is shown.
            AllowsTransparency = true;
            WindowStyle = WindowStyle.None;

            //Interaction settings
            WindowBoundInteraction.SetIsInteractionRegion(this, true);
            WindowBoundInteraction.SetCanActivate(this, false); // you never need focus, use SuspendCloseTimer
            WindowBoundInteraction.AddFocusEnterHandler(this, OnFocusEnter);
            WindowBoundInteraction.AddFocusLeaveHandler(this, OnFocusLeave);

            // Styles on the window. 
            // There are numerous other ways to set this style, some that also cause some challenges
            // like playing nicelike with call to Show() etc.
            // http://www.pinvoke.net/default.aspx/Constants.WS_EX
            SourceInitialized += (sender, eventargs) =>
            {
                var handle = this.GetHandle();
                var exStyle = this.GetExStyle(handle);
                exStyle = exStyle | 0x80; // WS_EX_TOOLWINDOW
                this.SetExStyle(handle, exStyle);
            };
        }

        public OffScreenWindowViewModel ViewModel
        {
            get { return _viewModel; }
        }

        protected void SuspendCloseTimer()
        {
            _everGotFocus = true; // allow instant close after a look-away
            _closeTimer.Stop();
        }

        /// <summary>
        /// Restarts the countdown with the shorter look-away interval, replacing the first-open
        /// interval that was set after the slide-in.
        /// </summary>
        protected void ResumeCloseTimer()
        {
            _closeTimer.Interval = TimeSpan.FromMilliseconds(OffScreenMenuLookAwayCloseTimeout);
            _closeTimer.Start();
        }

        /// <summary>
        /// Calculated the point that defines the window's target position when it is completely outside the screen.
        /// </summary>
        /// <returns>Point.</returns>
        protected virtual Point GetAnimationTargetCenterPoint()
        {
            // Returns the window's centre when it sits just past the docked edge, keeping the
            // origin's coordinate on the other axis. For example, docked right with a screen width
            // of 1920 and a window width of 200 gives x 2020, so after the half-size offset Left
            // is 1920, flush against the right edge. A null or unlisted dock side gives (0,0).
            switch (_viewModel.DockSide)
            {
                case null:
                    return default(Point);
                case Dock.Left:
                    return new Point(-ActualWidth/2, _viewModel.Origin.Y);
                case Dock.Right:
                    return
                        new Point(SystemParameters.PrimaryScreenWidth + (ActualWidth/2),
                            _viewModel.Origin.Y);
                case Dock.Top:
                    return new Point(_viewModel.Origin.X, (ActualHeight/2)*-1);
                case Dock.Bottom:
                    return new Point(_viewModel.Origin.X, SystemParameters.PrimaryScreenHeight + (ActualHeight/2));
                default:
                    return default(Point);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            ViewModel.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Without a dock side, only the timer stops; the window is neither animated nor hidden.
        /// Interaction disabled here is only turned back on when a later slide-in completes.
        /// </summary>
        protected virtual void OnOffScreenWindowClosed(OffScreenMenuCloseReason reason)
        {
            _closeTimer.Stop();

            if (_viewModel.DockSide != null)
            {
                //Prevent any external interaction while animating.
                WindowBoundInteraction.SetIsEnabled(this, false);

                //If the activation was just an accidental flicker of the menu
                //bypass further animation and just roll back into position.
                if (reason == OffScreenMenuCloseReason.AccidentalActivation)
                {
                    Hide();
                    // Removing the animations returns Left and Top to their base values, which are
                    // the off-screen start set when opening, ready for the next slide-in.
                    BeginAnimation(LeftProperty, null);
                    BeginAnimation(TopProperty, null);
                    return;
                }

                //Move the window to an equal position that off screen
                Point point = GetAnimationTargetCenterPoint();
                // Converts the centre point into the top-left position that Left and Top expect.
                point.Offset(-ActualWidth/2, -ActualHeight/2);

                var slideInLeft = new DoubleAnimation(point.X, OffScreenMenuSlideInDuration);
                var slideInTop = new DoubleAnimation(point.Y, OffScreenMenuSlideInDuration);
                // Only the horizontal animation's completion hides the window; both animations
                // share the same duration. Removing the animations afterwards restores the
                // off-screen base position.
                slideInLeft.Completed += (animationSender, args) =>
                {
                    Hide();
                    BeginAnimation(LeftProperty, null);
                    BeginAnimation(TopProperty, null);
                };
                slideInTop.Completed += (animationSender, args) => BeginAnimation(TopProperty, null);

                //Less bounce effect
                slideInLeft.AccelerationRatio = OffScreenMenuAnimationInertia;
                slideInTop.AccelerationRatio = OffScreenMenuAnimationInertia;

                BeginAnimation(LeftProperty, slideInLeft);
                BeginAnimation(TopProperty, slideInTop);
            }
        }

        protected virtual void OnOffScreenWindowOpened()
        {
            // Opening may be raised off the UI thread, so the call is re-posted to the window's
            // dispatcher before the window is touched.
            if (!this.Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((Action)OnOffScreenWindowOpened);
                return;
            }

            if (_viewModel.DockSide != null)
            {
                _closeTimer.Stop();
                //Prevent any external interaction while animating.
                WindowBoundInteraction.SetIsEnabled(this, false);

                // The window is shown before the positions are computed, because those
                // calculations use ActualWidth and ActualHeight.
                Show();

                //This is the animation told where to go
                var slideInLeft = new DoubleAnimation(
                    SystemParameters.PrimaryScreenWidth/2 - ActualWidth/2,
                    OffScreenMenuSlideInDuration);
                // The targets centre the window on the primary screen: a screen width of 1920 and
                // a window width of 200 give a Left of 860. Neither animation has a From value, so
                // both start from the Left and Top assigned below.
                var slideInTop = new DoubleAnimation(
                    SystemParameters.PrimaryScreenHeight/2 - ActualHeight/2,
                    OffScreenMenuSlideInDuration);

                // Once the slide-in finishes, interaction is re-enabled and the focus flag is
                // cleared. The timer gets the longer first-open interval but is not started here.
                slideInLeft.Completed += (animationSender, args) =>
                {
                    _everGotFocus = false;
                    WindowBoundInteraction.SetIsEnabled(this, true);
                    _closeTimer.Interval = TimeSpan.FromMilliseconds(OffScreenMenuFirstTimeCloseTimeout);
                };

                //For smooth and interquiles effect
                slideInLeft.BeginTime = OffScreenMenuPreSlideInTimeSpan;
                slideInLeft.DecelerationRatio = OffScreenMenuAnimationInertia;

                //For smooth and interquiles effect
                slideInTop.BeginTime = OffScreenMenuPreSlideInTimeSpan;
                slideInTop.DecelerationRatio = OffScreenMenuAnimationInertia;

                //Move the window to an equal position that off screen
                Point point = GetAnimationTargetCenterPoint();
                point.Offset(-ActualWidth/2, -ActualHeight/2);
                // Assigning these base values before the animations start makes the slide begin
                // off screen at the docked edge.
                Left = point.X;
                Top = point.Y;

                //gooo!
                BeginAnimation(LeftProperty, slideInLeft);
                BeginAnimation(TopProperty, slideInTop);
            }
        }

        /// <summary>
        /// A menu that has not received interaction focus since its slide-in is closed as an
        /// accidental activation, which hides it without the slide-out.
        /// </summary>
        private void OnCloseTimerTimeout(object sender, EventArgs e)
        {
            if (_everGotFocus)
            {
                _viewModel.CloseOffScreenWindow(OffScreenMenuCloseReason.Normal);
            }
            else
            {
                _viewModel.CloseOffScreenWindow(OffScreenMenuCloseReason.AccidentalActivation);
            }
            _closeTimer.Stop();
        }

        /// <summary>
        /// Restarts the countdown only while the window is open, and only when focus moved to no
        /// region or to a region whose visual lies outside this window. Moving focus between the
        /// menu's own elements therefore keeps it open.
        /// </summary>
        private void OnFocusLeave(object sender, RoutedEventArgs e)
        {
            if (_viewModel.IsWindowOpen)
            {
                var regionFocusEventArgs = (RoutedRegionFocusEventArgs)e;
                var window = regionFocusEventArgs.FeedbackApplicable as WindowBoundWpfInteractionRegion;
                if (window == null || window.RegionIdentifier == null ||
                    !IsAncestorOf(window.RegionIdentifier.Visual))
                {
                    // we are looking away to something that is not part of this window
                    ResumeCloseTimer();
                }
            }
        }

        private void OnFocusEnter(object sender, RoutedEventArgs e)
        {
            SuspendCloseTimer();
        }
    }
}
