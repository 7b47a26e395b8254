/*
 * Turns raw gaze samples from the eye tracking engine client into GazeDataChanged events on the UI
 * dispatcher, blanking the gaze point while the engine is paused or the mouse has moved recently.
 * Adding the first handler attaches to the client's RawGazeData, and removing the last handler
 * detaches it. Each sample goes through the eye position filter for camera positions. Each eye's
 * validity is combined with whether the client tracks that eye, and the sample is marshalled to
 * the dispatcher thread before handlers run. Mouse moves from the low-level hook set an override
 * flag, which a repeating timer clears once a full interval passes with no move.
 */
namespace Tobii.GazeSelection.TecSuiteInteraction
{
    using System;
    using System.Timers;
    using System.Windows;
    using System.Windows.Threading;
    using Common.EyeTracking;
    using Common.LowLevelHooks;
    using ZalreRia.SharedComponents.Utilities;

    public class GazeDataProvider : DisposableBase, IGazeDataProvider
    {
        private readonly Dispatcher _dispatcher;

        private readonly IEyeTrackingEngineClient _tecSuiteClient;

        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;

        private readonly IEyePositionFilter _eyePositionFilter;

        /// <summary>
        /// Repeating timer whose interval is the constructor's mouseOverrideTimeout in
        /// milliseconds. Only a mouse move starts it, and each later move restarts it.
        /// </summary>
        private readonly Timer _mouseOverrideIdleTimer;

        /// <summary>
        /// True from a mouse move until a timer tick later than that move. While it is true,
        /// emitted gaze points are NaN.
        /// </summary>
        private bool _mouseOverrideEnabled;

        private readonly object _mouseOverrideLock = new object();

        /// <summary>
        /// Written only under _mouseOverrideLock together with the flag, so the timer thread and
        /// the hook callback update them as a pair.
        /// </summary>
        private DateTime _lastMouseMoveTime;

        private EventHandler<GazeDataChangedEventArgs> _gazeDataChanged;

        public GazeDataProvider(Dispatcher dispatcher, IEyeTrackingEngineClient tecSuiteClient, ILowLevelHooksWrapper lowLevelHooksWrapper, IEyePositionFilter eyePositionFilter, int mouseOverrideTimeout)
        {
            // Only the dispatcher is null-checked here.
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            _dispatcher = dispatcher;
            _tecSuiteClient = tecSuiteClient;
            _lowLevelHooksWrapper = lowLevelHooksWrapper;
            _lowLevelHooksWrapper.MouseMoved += LowLevelHooksWrapperOnMouseMoved;
            _mouseOverrideIdleTimer = new Timer { AutoReset = true, Interval = mouseOverrideTimeout };
            _mouseOverrideIdleTimer.Elapsed += (sender, args) =>
            {
                lock (_mouseOverrideLock)
                {
                    // A signal raised before the latest mouse move leaves the flag set.
                    if (args.SignalTime > _lastMouseMoveTime)
                    {
                        _mouseOverrideEnabled = false;
                    }
                }
            };
            _eyePositionFilter = eyePositionFilter;
        }

        public event EventHandler<GazeDataChangedEventArgs> GazeDataChanged
        {
            add
            {
                // The client is attached only when the first subscriber arrives, so samples are
                // not filtered when nobody listens. The remove accessor mirrors this after the
                // last subscriber leaves.
                if (_gazeDataChanged == null)
                {
                    _tecSuiteClient.RawGazeData += RawGazeDataHandler;
                }

                _gazeDataChanged += value;
            }

            remove
            {
                _gazeDataChanged -= value;
                if (_gazeDataChanged == null)
                {
                    _tecSuiteClient.RawGazeData -= RawGazeDataHandler;
                }
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                // The client event is detached without checking for subscribers, so disposing
                // stops delivery even while GazeDataChanged still has handlers.
                _tecSuiteClient.RawGazeData -= RawGazeDataHandler;
                _lowLevelHooksWrapper.MouseMoved -= LowLevelHooksWrapperOnMouseMoved;
                _mouseOverrideIdleTimer.Stop();
                _mouseOverrideIdleTimer.Dispose();
            }
        }

        protected virtual void OnGazeDataChanged(GazeDataChangedEventArgs e)
        {
            // When called from the client's thread, the method queues itself on the dispatcher at
            // Send priority and returns. The queued call then passes this check and raises the
            // event on the UI thread.
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Send, (Action<GazeDataChangedEventArgs>)OnGazeDataChanged, e);
                return;
            }

            // Copying the delegate stops a handler removed on another thread from nulling the
            // field between the check and the call.
            var gazeDataChangedCopy = _gazeDataChanged;
            if (gazeDataChangedCopy != null)
            {
                gazeDataChangedCopy(this, e);
            }
        }

        private void RawGazeDataHandler(object sender, RawGazeCoordinateEventArgs e)
        {
            // The filter returns a pair: Item1 is the left eye camera position and Item2 the
            // right. Distances are taken unfiltered from the raw event.
            var filteredEyeDistances = _eyePositionFilter.Filter(e);
            var gazeCoordinate = e.GazePointData;
            // An eye is valid only if its validity is not the do-not-use value and the current
            // profile tracks that eye. For example, with a Left-only profile, isRightEyeValid is
            // false for every sample.
            var isLeftEyeValid = e.ValidityLeftEye != EyeValidity.ValidityInvalidUnknownToTrackingSystemDoNotUse &&
                                 _tecSuiteClient.IsTrackingLeftEye;
            var isRightEyeValid = e.ValidityRightEye != EyeValidity.ValidityInvalidUnknownToTrackingSystemDoNotUse &&
                                  _tecSuiteClient.IsTrackingRightEye;
            var cameraLeftEye = filteredEyeDistances.Item1;
            var cameraRightEye = filteredEyeDistances.Item2;
            var distanceLeftEye = e.DistanceLeftEye;
            var distanceRightEye = e.DistanceRightEye;

            // NaN coordinates mark "no usable gaze point" but keep the eye data. The check runs
            // before marshalling, so it uses the mode and flag from the moment of the sample.
            if (_tecSuiteClient.EyeControlInteractionMode == EyeControlInteractionMode.Paused || _mouseOverrideEnabled)
            {
                gazeCoordinate = new Point(Double.NaN, Double.NaN);
            }

            var gazeDataChangedEventArgs = new GazeDataChangedEventArgs(gazeCoordinate, isLeftEyeValid, isRightEyeValid, cameraLeftEye, cameraRightEye, distanceLeftEye, distanceRightEye, DateTime.UtcNow, useEyeX: false);
            OnGazeDataChanged(gazeDataChangedEventArgs);
        }

        private void LowLevelHooksWrapperOnMouseMoved(object sender, LowLevelMouseEventArgs mouseClientEventArgs)
        {
            lock (_mouseOverrideLock)
            {
                // Stopping and restarting resets the interval, so the flag clears only after
                // mouseOverrideTimeout ms with no movement. For example, with 500 ms and moves at
                // 0 and 300 ms, the first tick that clears it comes near 800 ms.
                _mouseOverrideIdleTimer.Stop();
                _lastMouseMoveTime = DateTime.Now;
                _mouseOverrideEnabled = true;
                _mouseOverrideIdleTimer.Start();
            }
        }
    }
}
