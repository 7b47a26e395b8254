using System;
using System.Windows;
using System.Windows.Media.Animation;
using Tobii.QuavaRia.Common; // IFeedbackWindow
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.Server.Presentation
{

    /// <summary>
    /// Window that appears during mouse dwell actions
    /// </summary>
    public partial class MouseControlFeedbackWindow : Window, IFeedbackWindow
    {
        private readonly Storyboard _activateStoryboard;

        /// <summary>
        /// Creates a new instance
        /// </summary>
        public MouseControlFeedbackWindow()
        {
            InitializeComponent();

            // use a hidden topmost owner to be on top of task bar
            Loaded += (s, e) => NativeMethods.SetHiddenOwnerTopmost(this);

            // unregister from storyboard to be able to re-use same window for multiple animations
            _activateStoryboard = (Storyboard)FindResource("ActivateStoryboard");
            _activateStoryboard.FillBehavior = FillBehavior.Stop;
            // FillBehavior.Stop releases animated values on completion, so the same window can
            // replay the storyboard; completion always hides the window.
            _activateStoryboard.Completed += (sender, e) => { Hide(); };

            // make the window non-activating and transparent to mouse input
            SourceInitialized += (sender, args) =>
            {
                var handle = this.GetHandle();
                var exstyle = this.GetExStyle(handle);
                exstyle |= NativeMethods.WS_EX_NOACTIVATE;
                // Together with no-activate, the ring never takes focus and mouse clicks pass
                // through to the window beneath it.
                exstyle |= 0x20; // WS_EX_TRANSPARENT
                this.SetExStyle(handle, exstyle);

                // make sure this window doesn't appear in windows aero peek.
                this.ExcludeFromAeroPeek();
            };
        }

        #region IFeedbackWindow Members

        /// <summary>
        /// Hides the feedback window
        /// </summary>
        public new void Hide()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Asynchronous so a caller on another thread never blocks on the UI thread.
                Dispatcher.BeginInvoke(new Action(() => Hide()));
                return;
            }

            base.Hide();
        }

        /// <summary>
        /// Sets new values on feedback window settings
        /// </summary>
        /// <param name="settings">New settings</param>
        public void SetFeedbackSettings(FeedbackSettings settings)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Synchronous, unlike the other members, so size and template are applied before
                // the caller continues.
                Dispatcher.Invoke(new Action<FeedbackSettings>(SetFeedbackSettings), settings);
                return;
            }
            _feedbackIndicator.FeedbackSettings = settings;
            _feedbackIndicator.SelectDwellTemplate();
            var size = settings.FeedbackSize;

            // The window is square; the indicator size sets both dimensions.
            Width = size.Value;
            Height = size.Value;
        }

        /// <summary>
        /// Moves widow to the point, centered
        /// </summary>
        /// <param name="diuPoint">New position</param>
        public void CenterAround(Point diuPoint)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<Point>(CenterAround), diuPoint);
                return;
            }

            // Showing here means every dwell start makes the window visible again after an
            // activation hid it.
            Visibility = Visibility.Visible;
            // Uses the current Width and Height, so settings must be applied first for true
            // centring; a size of 40 puts the top-left 20 units up and left of the point.
            Top = diuPoint.Y - Height / 2;
            Left = diuPoint.X - Width / 2;
        }

        /// <summary>
        /// Centers around the given point, and starts dwell animation
        /// </summary>
        /// <param name="diuPoint">New center</param>
        /// <param name="dwellTime">Animation time</param>
        public void StartDwell(Point diuPoint, TimeSpan dwellTime)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<Point, TimeSpan>(StartDwell), diuPoint, dwellTime);
                return;
            }

            // Stopping first restarts the countdown from zero when a new dwell begins before the
            // previous one ends.
            _feedbackIndicator.StopDwellAnimation();
            CenterAround(diuPoint);
            _feedbackIndicator.BeginDwellAnimation(dwellTime);
        }

        /// <summary>
        /// Animates the feedback indicator (the inner ring circle animation).
        /// </summary>
        /// <remarks>
        /// The activation storyboard will hide the window again when it´s finnished.
        /// </remarks>
        public void AnimateActivate()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(AnimateActivate));
                return;
            }
            // Controllable begin on this window, so a restart replaces a running activation.
            _activateStoryboard.Begin(this, true);
        }

        /// <summary>
        /// Bring window to top. (Retain focus)
        /// </summary>
        public void BringToTop()
        {
            WindowExtensions.BringToTop(this);
        }

        #endregion
    }
}
