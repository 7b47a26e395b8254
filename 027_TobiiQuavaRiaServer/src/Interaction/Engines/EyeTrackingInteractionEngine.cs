/*
 * Turns eye tracker gaze samples into gaze-driven interaction. The constructor attaches a handler
 * and three filter sets to the eye tracker manager's GazeDataReceived event: blink detection,
 * bad-gaze-data removal and gaze interaction. The interaction set's coordinates go to the
 * interaction manager and are mapped to a region, which a stabilizer smooths before it becomes the
 * focused object. The stabilizer's slowness is retuned from the noise in the bad-data-filtered
 * stream, and the noise adjuster's screen size comes from the calibration plane. The interaction
 * set runs only while both Enabled and TrackingEnabled are true, and most handlers return early
 * once _disposed is set.
 */
using System;
using System.Linq;
using System.Windows;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceContracts;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.Platform;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters;

namespace Tobii.QuavaRia.Server.Interaction.Engines
{
    /// <summary>
    /// Interaction engine that drives gaze interaction from the eye tracker's gaze data.
    /// </summary>
    public class EyeTrackingInteractionEngine : IInteractionEngine, IDisposable
    {
        private readonly ServerInteractionManager _interactionManager;
        private readonly EyeTrackingFilterContext _filterContext;
        private readonly EyeTrackingFilterSet _trackingFilterSet;
        private readonly EyeTrackingFilterSet _blinkDetectionFilterSet;
        private readonly EyeTrackingFilterSet _badGazeDataRemovalFilterSet;
        private readonly FilterGToGPresenceDetector _presenceDetector;
        private bool _disposed;
        /// <summary>
        /// Starts false while _trackingEnabled starts true, so neither the interaction set nor
        /// blink detection runs until Enabled is set to true.
        /// </summary>
        private bool _enabled;
        private readonly ITecServerContext _serverContext;
        private readonly IEyeTrackerManager _eyeTrackerManager;
        /// <summary>
        /// Last eye value announced to subscribers; changes are sent as TrackedEye subscription
        /// events.
        /// </summary>
        private Eye _lastTrackedEye = Eye.None;
        private bool _trackingEnabled = true;
        private readonly ScreenSaverDisabler _screenSaverDisabler;
        private readonly WindowsActivityReporter _windowsActivityReporter;
        /// <summary>
        /// Holds the region that currently owns focus and changes it only as its Slowness and the
        /// sample timestamps allow.
        /// </summary>
        private readonly RegionSelectionStabilizer _regionSelectionStabilizer = new RegionSelectionStabilizer();
        /// <summary>
        /// Recommends a stabilizer slowness from gaze noise; its thresholds are set in the
        /// constructor and its ScreenSize whenever the calibration plane changes.
        /// </summary>
        private readonly RegionStabilizerSlownessAdjuster _regionStabilizerSlownessAdjuster = new RegionStabilizerSlownessAdjuster();

        /// <summary>
        /// Constructor.
        /// </summary>
        public EyeTrackingInteractionEngine(ITecServerContext serverContext, ServerInteractionManager interactionManager, IEyeTrackerManager eyeTrackerManager, FilterGToGPresenceDetector presenceDetector)
        {
            // presenceDetector is not null-checked here, so a null value fails later, at the
            // HasStableEyeTrackingChanged subscription.
            if (serverContext == null)
            {
                throw new ArgumentNullException("serverContext");
            }

            if (interactionManager == null)
            {
                throw new ArgumentNullException("interactionManager");
            }

            if (eyeTrackerManager == null)
            {
                throw new ArgumentNullException("eyeTrackerManager");
            }

            _serverContext = serverContext;
            _interactionManager = interactionManager;
            _eyeTrackerManager = eyeTrackerManager;
            // This handler reports the tracked eye and forwards every non-null sample as raw gaze.
            _eyeTrackerManager.GazeDataReceived += EyeTrackerManagerGazeDataReceived;

            _screenSaverDisabler = new ScreenSaverDisabler(_serverContext.ErrorReportingService);
            _windowsActivityReporter = new WindowsActivityReporter(_serverContext.ErrorReportingService);
            _filterContext = new EyeTrackingFilterContext(serverContext.ErrorReportingService);
            // The filter context is seeded from the current settings before the change event is
            // hooked, so later changes overwrite this initial state.
            _filterContext.UpdateFromSettings(_interactionManager.EffectiveInteractionSettings);

            _interactionManager.EffectiveInteractionSettingsChanged += 
                InteractionManager_EffectiveInteractionSettingsChanged;

            _blinkDetectionFilterSet = EyeTrackingFilterSetFactory.Create("BlinkDetection", _filterContext);
            // Kept off until Enabled becomes true, which switches this set together with the
            // engine.
            _blinkDetectionFilterSet.IsEnabled = false; 
            // First throws InvalidOperationException if the "BlinkDetection" set holds no
            // FilterGToGBBlinkDetector, which would abort construction.
            var detector = (FilterGToGBBlinkDetector)_blinkDetectionFilterSet.Filters.First(filter => filter is FilterGToGBBlinkDetector);
            detector.Blink += OnBlink;
                
            _eyeTrackerManager.GazeDataReceived += _blinkDetectionFilterSet.OnNewGazeData;

            // The region filter values are copied once here; nothing in this class reads the
            // server settings again.
            var serverSettings = _interactionManager.SettingsProvider.GetServerSettings();
            _regionStabilizerSlownessAdjuster.TimeWindowInMilliseconds = serverSettings.RegionFilterSettings.TimeWindowInMilliseconds;
            _regionStabilizerSlownessAdjuster.LowNoiseSlowness = serverSettings.RegionFilterSettings.LowNoiseSlowness;
            _regionStabilizerSlownessAdjuster.HighNoiseSlowness = serverSettings.RegionFilterSettings.HighNoiseSlowness;
            _regionStabilizerSlownessAdjuster.LowNoiseThresholdInMillimeters = serverSettings.RegionFilterSettings.LowNoiseThresholdInMillimeters;
            _regionStabilizerSlownessAdjuster.HighNoiseThresholdInMillimeters = serverSettings.RegionFilterSettings.HighNoiseThresholdInMillimeters;

            _eyeTrackerManager.CalibPlaneChanged += CalibPlaneChangedHandler;

            _badGazeDataRemovalFilterSet = EyeTrackingFilterSetFactory.Create("BadGazeDataRemovalOnly", _filterContext);
            // The handler is attached before the set is connected to the gaze stream, so no
            // filtered sample arrives without a listener.
            _badGazeDataRemovalFilterSet.GazeDataReceived += BadGazeDataFilteredHandler;
            _eyeTrackerManager.GazeDataReceived += _badGazeDataRemovalFilterSet.OnNewGazeData;

            _trackingFilterSet = EyeTrackingFilterSetFactory.Create("GazeInteraction", _filterContext);
            _trackingFilterSet.Coordinate += TrackingFilterSet_Coordinate;

            // With _enabled still false this turns the interaction set off and announces Eye.None
            // before the set receives any gaze data.
            OnTrackingEnabledChanged();
            _eyeTrackerManager.GazeDataReceived += _trackingFilterSet.OnNewGazeData;

            _presenceDetector = presenceDetector;
            _presenceDetector.HasStableEyeTrackingChanged += PresenceDetector_HasStableEyeTrackingChanged;

            _eyeTrackerManager.TrackingStopped += EyeTrackerManager_TrackingStopped;
            _eyeTrackerManager.EyeTrackerInfoChanged += EyeTrackerManager_EyeTrackerInfoChanged;
        }

        delegate void RawGazeDataTarget(object sender, RawGazeDataEventArgs e);

        /// <summary>
        /// _disposed is set first so that handlers still running during the detach steps return
        /// early. The screen saver disabler is disposed before the try block, so a timeout while
        /// detaching cannot skip it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                _screenSaverDisabler.Dispose();
                try
                {
                    _eyeTrackerManager.GazeDataReceived -= EyeTrackerManagerGazeDataReceived;
                    _eyeTrackerManager.CalibPlaneChanged -= CalibPlaneChangedHandler;

                    if (_trackingFilterSet != null)
                    {
                        _eyeTrackerManager.GazeDataReceived -= _trackingFilterSet.OnNewGazeData;
                    }
                    if (_blinkDetectionFilterSet != null)
                    {
                        _eyeTrackerManager.GazeDataReceived -= _blinkDetectionFilterSet.OnNewGazeData;
                    }
                    if (_badGazeDataRemovalFilterSet != null)
                    {
                        _eyeTrackerManager.GazeDataReceived -= _badGazeDataRemovalFilterSet.OnNewGazeData;
                        _badGazeDataRemovalFilterSet.GazeDataReceived -= BadGazeDataFilteredHandler;
                    }
                    if (_presenceDetector != null)
                    {
                        _presenceDetector.HasStableEyeTrackingChanged -= PresenceDetector_HasStableEyeTrackingChanged;
                    }
                }
                catch (TimeoutException ex)
                {
                    // A TimeoutException only ends the detach sequence early; it is logged and not
                    // rethrown.
                    _serverContext.ErrorReportingService.LogError("Timeout exception in detatch consumer", ex);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets or sets an indication of whether tracking is enabled.
        /// </summary>
        public bool TrackingEnabled
        {
            get
            {
                return _trackingEnabled;
            }
            set
            {
                // Assigning the current value again does nothing, so no duplicate TrackedEye event
                // is fired.
                if (_trackingEnabled != value)
                {
                    _trackingEnabled = value;
                    OnTrackingEnabledChanged();
                }
            }
        }

        /// <summary>
        /// Gets the currently tracked eye
        /// </summary>
        public Eye TrackedEye
        {
            get
            {
                return _lastTrackedEye;
            }
        }

        public void UpdateBlinkSettings(BlinkSettings settings)
        {
            var detector = (FilterGToGBBlinkDetector)_blinkDetectionFilterSet.Filters.First(filter => filter is FilterGToGBBlinkDetector);
            // The millisecond settings are multiplied by 1000 after the cast to ulong, so 80 ms
            // becomes 80000 in the detector's units.
            detector.MinClosedDuration = (ulong)settings.MinBlinkDurationMs.Value * 1000;
            detector.MaxClosedDuration = (ulong)settings.MaxBlinkDurationMs.Value * 1000;
        }

        private void OnTrackingEnabledChanged()
        {
            // Both switches must be on: Enabled true with TrackingEnabled false gives false, and
            // the interaction set stops producing coordinates.
            bool isFilterSetEnabled = _enabled && _trackingEnabled;

            _trackingFilterSet.IsEnabled = isFilterSetEnabled;

            // Each disable resets the tracked eye and fires a TrackedEye event with Eye.None, even
            // when the value was already None.
            if (!isFilterSetEnabled)
            {
                _lastTrackedEye = Eye.None;
                _interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.TrackedEye, _lastTrackedEye);
            }
        }

        void InteractionManager_EffectiveInteractionSettingsChanged(object sender, InteractionSettingsEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            _filterContext.UpdateFromSettings(e.EffectiveInteractionSettings);
        }

        void PresenceDetector_HasStableEyeTrackingChanged(object sender, StableEyeTrackingChangedEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // When called off the main dispatcher thread, the same method is queued there with the
            // same arguments and then passes this check on that thread.
            if (!_serverContext.MainDispatcher.CheckAccess())
            {
                _serverContext.MainDispatcher.BeginInvoke(new EventHandler<StableEyeTrackingChangedEventArgs>(PresenceDetector_HasStableEyeTrackingChanged), sender, e);
                return;
            }

            // The screen saver is held off only when stable tracking is gained, while activity is
            // reported for both gains and losses.
            if (e.HasStableEyeTracking)
            {
                _screenSaverDisabler.DisableTheScreenSaverForAWhile();
            }

            _windowsActivityReporter.ReportActivity(e.HasStableEyeTracking);
        }

        void EyeTrackerManager_TrackingStopped(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Stopping tracking always resets the eye and notifies subscribers, whatever Enabled
            // and TrackingEnabled are.
            _lastTrackedEye = Eye.None;

            _interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.TrackedEye, _lastTrackedEye);
        }

        void EyeTrackerManager_EyeTrackerInfoChanged(object sender, EyeTrackerInfoEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            _interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.EyeTrackerInfo, e.Info);
        }

        private void TrackingFilterSet_Coordinate(object sender, CoordinateEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Do not update focus during simulating mode
            if (_interactionManager.InteractionMode != InteractionMode.Simulating)
            {
                _interactionManager.Coordinate(e.CoordinateItem);

                // The point is mapped to a region, and focus is set to the stabilizer's Current
                // rather than to this raw region, so each sample's region alone does not decide
                // focus.
                InteractionRegion currentRegion = _interactionManager.RegionFromPoint(e.CoordinateItem.Point);
                _regionSelectionStabilizer.Update(currentRegion, e.CoordinateItem.Timestamp);
                _interactionManager.SetFocusedObject(_regionSelectionStabilizer.Current, this);
            }
        }

        private void BadGazeDataFilteredHandler(object sender, GazeDataEventArgs e)
        {
            // The recommended slowness is cast to int, which drops any fraction: 3.7 becomes 3.
            _regionSelectionStabilizer.Slowness = (int)_regionStabilizerSlownessAdjuster.GetRecommendedSlowness(e.Data);
        }

        private void CalibPlaneChangedHandler(object sender, EventArgs e)
        {
            UpdateRegionStabilizerSlownessAdjusterScreenSize();
        }

        private void UpdateRegionStabilizerSlownessAdjusterScreenSize()
        {
            try
            {
                // If the calibration plane cannot be read, the screen size falls back to zero by
                // zero instead of letting the exception escape the event handler.
                _regionStabilizerSlownessAdjuster.ScreenSize = CalibPlaneHelper.GetScreenSizeFromCalibPlane(_eyeTrackerManager.CalibPlane);
            }
            catch (Tobii.EyeTracking.DranemexException)
            {
                _regionStabilizerSlownessAdjuster.ScreenSize = new Size(0.0, 0.0);
            }
            catch (InvalidOperationException)
            {
                _regionStabilizerSlownessAdjuster.ScreenSize = new Size(0.0, 0.0);
            }
        }

        private void OnBlink(object sender, BlinkEventArgs e)
        {
            // The delegate is copied to a local so that an unsubscribe between the null check and
            // the call cannot cause a NullReferenceException.
            EventHandler<BlinkEventArgs> blink = Blink;
            if (blink != null)
            {
                blink(sender, e);
            }
        }

        public event EventHandler<BlinkEventArgs> Blink;

        /// <summary>
        /// Always Gaze; the engine reports this method whatever its state.
        /// </summary>
        public InteractionMethod Method
        {
            get { return InteractionMethod.Gaze; }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (value != _enabled)
                {
                    _enabled = value;
                    // Blink detection follows Enabled only, so blinks are still raised while
                    // TrackingEnabled is false.
                    _blinkDetectionFilterSet.IsEnabled = value;
                    OnTrackingEnabledChanged();
                }
            }
        }

        private void EyeTrackerManagerGazeDataReceived(object sender, GazeDataEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // The tracked eye is updated only while both switches are on, but raw gaze below is
            // forwarded for every non-null sample regardless of them.
            if (Enabled && TrackingEnabled && e.Data != null)
            {
                ReportTrackedEyeChanged(e.Data);
            }

            if (e.Data != null)
            {
                
                _interactionManager.FireSubscriptionEvent(
                    EyeControlServiceEventId.RawGaze,
                    new RawGazeDataItem(e.Data));
            }

        }


        private void ReportTrackedEyeChanged(IGazeDataItem item)
        {
            var trackedEye = item.TrackedEye;

            // An event is fired only when the eye differs from the last value, so a steady stream
            // of samples for the same eye produces one event.
            if (trackedEye != _lastTrackedEye)
            {
                _lastTrackedEye = trackedEye;

                _interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.TrackedEye, _lastTrackedEye);
            }
        }
    }
}
