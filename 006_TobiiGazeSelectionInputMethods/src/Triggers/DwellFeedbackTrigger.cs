/*
 * Turns a steady gaze into a dwell activation and shows progress feedback around the gaze point.
 * While Triggered has handlers, each gaze coordinate is converted to pixels, smoothed by
 * _kalmanFilter and fed to _dwellClick. Samples are skipped while the feedback provider reports
 * region interaction feedback or a focused taskbar restore icon, or while the mouse is moving.
 * _dwellClick reports back through DwellStateChanged: a partial dwell starts the feedback
 * animation, which then follows the smoothed point. A full dwell hides the animation, stops gaze
 * processing and raises Triggered on the dispatcher 100 ms later with the point in DIUs.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.EyeAssist.RegionInteraction.Models.Region;
using ZalreRia.EyeAssist.RegionInteraction.ViewModels.Feedback;
using ZalreRia.EyeAssist.RegionInteraction.Views.Feedback;
using ZalreRia.SharedComponents;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Feedback.Dwell;
using ZalreRia.SharedComponents.IO.EyeTracking.Filter;
using ZalreRia.SharedComponents.Utilities;
using ZalreRia.SharedComponents.Utilities.Mouse;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    /// <summary>
    /// Exported to MEF as an ITrigger under the id ActivationFeedbackTrigger, which differs from
    /// the class name, so lookups by metadata id must use that string.
    /// </summary>
    [Export(typeof(ITrigger))]
    [ExportMetadata("Id", "ActivationFeedbackTrigger")]
    public class DwellFeedbackTrigger : DisposableBase, ITrigger
    {
        /// <summary>
        /// Half the side of the square feedback area: a partial dwell at (500, 300) animates in the
        /// rect from (400, 200) to (600, 400), which is 200 by 200.
        /// </summary>
        private const int RectMarginFromPoint = 100;
        /// <summary>
        /// Wait between a full dwell and raising Triggered; the dwell point is captured before this
        /// wait starts.
        /// </summary>
        private const int DelayBeforeFeedbackIsHiddenInMs = 100;

        private readonly IEyeTrackedScreenProvider _eyeTrackedScreenProvider;
        private readonly IActivationFeedbackProvider _activationFeedbackProvider;
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly ISettingsStore _settingsStore;
        private readonly Dispatcher _dispatcher;
        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;

        private FeedbackViewModel _feedbackViewModel;
        private DwellClick _dwellClick;
        private KalmanFilter _kalmanFilter;
        /// <summary>
        /// Last state reported by _dwellClick; the coordinate handler recentres the feedback only
        /// while this is PartlyDwell.
        /// </summary>
        private DwellState _currentDwellState = DwellState.NoDwell;
        /// <summary>
        /// Backing delegate for Triggered; going from null to non-null starts gaze processing, and
        /// going back to null stops it.
        /// </summary>
        private EventHandler<TriggeredEventArgs> _triggered;
        /// <summary>
        /// Cached result of the feedback provider check, so _dwellClick is switched only when that
        /// result changes, not on every sample.
        /// </summary>
        private bool _disableDwell;
        /// <summary>
        /// True while the low-level hooks report mouse movement; gaze samples are ignored during
        /// that time.
        /// </summary>
        private bool _isMouseOverride;
        /// <summary>
        /// Most recent filtered pixel point; reset to (0, 0) whenever dwelling restarts, and copied
        /// when a full dwell completes.
        /// </summary>
        private Point _latestPoint;

        [ImportingConstructor]
        public DwellFeedbackTrigger(
            IEyeTrackedScreenProvider eyeTrackedScreenProvider,
            IActivationFeedbackProvider activationFeedbackProvider,
            ICoordinateProvider coordinateProvider,
            ISettingsStore settingsStore,
            ILowLevelHooksWrapper lowLevelHooksWrapper,
            Dispatcher dispatcher)
        {
            _eyeTrackedScreenProvider = eyeTrackedScreenProvider;
            _activationFeedbackProvider = activationFeedbackProvider;
            _coordinateProvider = coordinateProvider;
            _settingsStore = settingsStore;
            _dispatcher = dispatcher;
            _lowLevelHooksWrapper = lowLevelHooksWrapper;

            _kalmanFilter = new KalmanFilter();
            _feedbackViewModel = new FeedbackViewModel(_eyeTrackedScreenProvider);
            var feedbackWindow = new FeedbackWindow
            {
                DataContext = _feedbackViewModel,
                Title = "GazeSelectionStickyDwellFeedbackWindow",
            };

            // Starts with the provider's current feedback; DwellClickOnDwellStateChanged swaps it
            // in later if the provider's feedback has changed.
            _feedbackViewModel.FocusFeedback = _activationFeedbackProvider.CurrentFeedback;

            // Dwell time is read from settings only once here; later changes reach _dwellClick
            // through OnInteractionDwellTimeChanged.
            _dwellClick = new DwellClick(settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.InteractionDwellTime), false);
            _dwellClick.DwellStateChanged += DwellClickOnDwellStateChanged;
            _lowLevelHooksWrapper.MouseOverrideActiveChanged += LowLevelHooksWrapperOnMouseOverrideActiveChanged;
            _activationFeedbackProvider.UserPresenceChanged += ActivationFeedbackProviderOnUserPresenceChanged;

            // Runs before the screen events are hooked, so pixels per degree is computed from the
            // screen that exists at construction; it reads EyeTrackedScreen.Bounds, so that screen
            // must be non-null here.
            UpdateFilterContext();

            _eyeTrackedScreenProvider.EyeTrackedScreenChanged += EyeTrackedScreenProviderOnEyeTrackedScreenChanged;
            _eyeTrackedScreenProvider.DisplaySizeChanged += EyeTrackedScreenProviderOnDisplaySizeChanged;

            settingsStore.RegisterSettingsChangedListener<int>(GazeSelectionSettings.InteractionDwellTime, OnInteractionDwellTimeChanged);
        }

        public event EventHandler<TriggeredEventArgs> Triggered
        {
            add
            {
                // The first handler starts gaze processing; later handlers only join the delegate.
                if (_triggered == null)
                {
                    StartDwellProcess();
                }

                _triggered += value;
            }

            remove
            {
                _triggered -= value;

                // Stops gaze processing once the last handler is gone.
                if (_triggered == null)
                {
                    StopActivationProcess();
                }
            }
        }

        /// <summary>
        /// Unhooks every handler the constructor attached, and the coordinate handler if it is
        /// still attached.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _settingsStore?.UnregisterSettingsChangedListener<int>(GazeSelectionSettings.InteractionDwellTime, OnInteractionDwellTimeChanged);

                if (_activationFeedbackProvider != null)
                {
                    _activationFeedbackProvider.UserPresenceChanged -= ActivationFeedbackProviderOnUserPresenceChanged;
                }

                if (_lowLevelHooksWrapper != null)
                {
                    _lowLevelHooksWrapper.MouseOverrideActiveChanged -= LowLevelHooksWrapperOnMouseOverrideActiveChanged;
                }

                if (_eyeTrackedScreenProvider != null)
                {
                    _eyeTrackedScreenProvider.EyeTrackedScreenChanged -= EyeTrackedScreenProviderOnEyeTrackedScreenChanged;
                    _eyeTrackedScreenProvider.DisplaySizeChanged -= EyeTrackedScreenProviderOnDisplaySizeChanged;
                }

                if (_coordinateProvider != null)
                {
                    _coordinateProvider.CoordinateChanged -= CoordinateProviderOnCoordinateChanged;
                }

                if (_dwellClick != null)
                {
                    _dwellClick.DwellStateChanged -= DwellClickOnDwellStateChanged;
                    _dwellClick.Dispose();
                    _dwellClick = null;
                }

                if (_feedbackViewModel != null)
                {
                    _feedbackViewModel.Dispose();
                    _feedbackViewModel = null;
                }
            }
        }

        /// <summary>
        /// Builds the square of side 2 × RectMarginFromPoint centred on point; see the worked
        /// example at that constant.
        /// </summary>
        private static Rect GetFeedbackRectAroundPoint(Point point)
        {
            return new Rect(
                new Point(point.X - RectMarginFromPoint, point.Y - RectMarginFromPoint),
                new Point(point.X + RectMarginFromPoint, point.Y + RectMarginFromPoint));
        }

        /// <summary>
        /// Replaces the point and filter so a new session starts from a fresh filter, then hooks
        /// gaze samples and enables dwelling.
        /// </summary>
        private void StartDwellProcess()
        {
            _latestPoint = new Point();
            _kalmanFilter = new KalmanFilter();
            _coordinateProvider.CoordinateChanged += CoordinateProviderOnCoordinateChanged;
            _dwellClick.IsEnabled = true;
        }

        /// <summary>
        /// Disables dwelling and unhooks gaze samples; removing a handler that isn't attached has
        /// no effect in C#.
        /// </summary>
        private void StopActivationProcess()
        {
            if (_dwellClick.IsEnabled)
            {
                _dwellClick.IsEnabled = false;
            }

            _coordinateProvider.CoordinateChanged -= CoordinateProviderOnCoordinateChanged;
        }

        private void NotifyActivationIsPerformed()
        {
            // Gaze processing stops before the delay, so no later sample can change the reported
            // point. It resumes only through StartDwellProcess, which runs when a handler is added
            // while none are attached.
            StopActivationProcess();
            var dwellPoint = _latestPoint;

            // The continuation isn't tied to the UI thread, so raising the event is posted to
            // _dispatcher.
            Task.Delay(DelayBeforeFeedbackIsHiddenInMs).ContinueWith(_ =>
            {
                // The point is taken when the dwell completed, not when the delayed action runs.
                // It is converted from pixels to DIUs for subscribers.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => _triggered.Raise(this, new TriggeredEventArgs(new PixelPoint(dwellPoint).ToDiuPoint()))));
            });
        }

        private void LowLevelHooksWrapperOnMouseOverrideActiveChanged(object sender, MouseMovementEventArgs eventArgs)
        {
            // _dwellClick is null after Dispose, so a late hook event does nothing.
            if (_dwellClick == null)
            {
                return;
            }

            _isMouseOverride = eventArgs.IsMoving;
            // Movement disables dwelling; when movement stops, the point and filter are replaced
            // so the next dwell starts from a fresh filter, and dwelling is re-enabled.
            if (_isMouseOverride)
            {
                if (_dwellClick.IsEnabled)
                {
                    _dwellClick.IsEnabled = false;
                }
            }
            else
            {
                _latestPoint = new Point();
                _kalmanFilter = new KalmanFilter();
                _dwellClick.IsEnabled = true;
            }
        }

        private void CoordinateProviderOnCoordinateChanged(object sender, CoordinateChangedEventArgs e)
        {
            // Dwelling is suppressed while region interaction feedback is shown or the taskbar
            // restore icon is focused.
            var disable = _activationFeedbackProvider.IsRegionInteractionFeedbackShown || _activationFeedbackProvider.IsTaskbarRestoreIconFocused;
            if (_disableDwell != disable)
            {
                _disableDwell = disable;

                if (_disableDwell)
                {
                    if (_dwellClick.IsEnabled)
                    {
                        _dwellClick.IsEnabled = false;
                    }
                }
                else
                {
                    // On re-enable only the point is reset; the filter keeps its state.
                    _latestPoint = new Point();
                    _dwellClick.IsEnabled = true;
                }
            }

            // Either flag drops the sample entirely, so neither the filter nor _dwellClick sees
            // it.
            if (_disableDwell || _isMouseOverride)
            {
                return;
            }

            var latestPixelPoint = e.Coordinate.ToPixelPoint();
            var latestPoint = new Point(latestPixelPoint.X, latestPixelPoint.Y);

            // The smoothed point, not the raw one, drives both the dwell and the feedback
            // position.
            _latestPoint = _kalmanFilter.HandleCoordinate(latestPoint);

            _dwellClick.ProcessGazeData(_latestPoint);

            if (_currentDwellState == DwellState.PartlyDwell)
            {
                // _dwellClick works in pixels while the feedback is positioned in DIUs, hence the
                // conversion before recentring.
                var diuPoint = new PixelPoint(_latestPoint).ToDiuPoint();
                _feedbackViewModel.FocusFeedback.CenterAroundWithinCanvas(new Point(diuPoint.X, diuPoint.Y));
            }
        }

        private void DwellClickOnDwellStateChanged(object sender, DwellStateChangedEventArgs dwellStateChangedEventArgs)
        {
            // Without a focus feedback there is nothing to animate; the new state isn't recorded
            // either, so _currentDwellState keeps its previous value.
            if (_feedbackViewModel.FocusFeedback == null)
            {
                return;
            }

            _currentDwellState = dwellStateChangedEventArgs.NewState;

            switch (_currentDwellState)
            {
                case DwellState.PartlyDwell:
                    // Picks up a feedback the provider has switched to since the last dwell.
                    if (!_activationFeedbackProvider.CurrentFeedback.Equals(_feedbackViewModel.FocusFeedback))
                    {
                        _feedbackViewModel.FocusFeedback = _activationFeedbackProvider.CurrentFeedback;
                    }

                    var rect = GetFeedbackRectAroundPoint(new Point(dwellStateChangedEventArgs.X, dwellStateChangedEventArgs.Y));
                    // Dwell time is read from settings on each partial dwell, so the animation
                    // length follows setting changes.
                    var properties = new RegionDwellProperties(_settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.InteractionDwellTime));
                    _feedbackViewModel.FocusFeedback.StartAnimation(rect, properties);
                    _feedbackViewModel.FocusFeedback.ShowAnimation();

                    break;
                case DwellState.FullDwell:
                    // The feedback is hidden first, then NotifyActivationIsPerformed stops gaze
                    // processing and schedules the Triggered event.
                    _feedbackViewModel.FocusFeedback.StopAnimation();
                    _feedbackViewModel.FocusFeedback.HideAnimation();

                    NotifyActivationIsPerformed();

                    break;
                case DwellState.NoDwell:
                    // Only this case goes through the thread check; the other two cases touch the
                    // feedback directly.
                    StopAnimationOnDispatcherThread();
                    break;

                default:
                    // Any state beyond the three handled ones throws.
                    throw new ArgumentOutOfRangeException(nameof(dwellStateChangedEventArgs), "There is no implementation for such dwell state.");
            }
        }

        private void StopAnimationOnDispatcherThread()
        {
            // Uses the application's dispatcher, not _dispatcher. Off that thread the method
            // re-posts itself and returns; on that thread, or with no Application at all, it stops
            // and hides the animation directly.
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(StopAnimationOnDispatcherThread));
                return;
            }

            _feedbackViewModel.FocusFeedback.StopAnimation();
            _feedbackViewModel.FocusFeedback.HideAnimation();
        }

        private void OnInteractionDwellTimeChanged(object sender, SettingsChangedEventArgs<int> settingsChangedEventArgs)
        {
            // Only _dwellClick is updated here; the animation reads the setting itself on each
            // partial dwell.
            _dwellClick.DwellTimeMilliseconds = settingsChangedEventArgs.NewValue;
        }

        private void ActivationFeedbackProviderOnUserPresenceChanged(object sender, UserPresenceChangedEventArgs eventArgs)
        {
            // The user's absence cancels a dwell in progress; the user's return does nothing here.
            if (!eventArgs.UserPresent)
            {
                _dwellClick.CancelDwell();
            }
        }

        private void EyeTrackedScreenProviderOnDisplaySizeChanged(object sender, DisplaySizeChangedEventArgs displaySizeChangedEventArgs)
        {
            UpdateFilterContext();
        }

        private void EyeTrackedScreenProviderOnEyeTrackedScreenChanged(object o, ScreenChangedEventArgs screenChangedEventArgs)
        {
            UpdateFilterContext();
        }

        /// <summary>
        /// Replaces the filter and recomputes FilterContext's pixels per degree from the tracked
        /// screen's bounds and the display size. Called from the constructor and on screen or
        /// display-size changes.
        /// </summary>
        private void UpdateFilterContext()
        {
            _kalmanFilter = new KalmanFilter();
            FilterContext.CalculatePixelsPerDegree(_eyeTrackedScreenProvider.EyeTrackedScreen.Bounds, _eyeTrackedScreenProvider.DisplaySize);
        }
    }
}
