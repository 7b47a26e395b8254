/*
 * Activates the focused interaction object once gaze or mouse input has stayed on it for that
 * object's dwell time. Focus changes from the interaction manager bank the time spent on the
 * object being left and pick up any banked time for the new one. Each gaze or mouse sample then
 * checks for lost gaze, timeouts or a reached dwell time. Every handler is marshalled onto the
 * constructing thread's dispatcher, so the timing state and accumulation table are touched on one
 * thread. Calibration starting, disabling the engine or an activation discards all banked time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Interaction.Engines;

namespace Tobii.QuavaRia.Server.Interaction.Activation
{
    public class DwellActivationEngine : IActivationEngine
    {
        #region Construction

        /// <summary>
        /// Subscribes to focus, gaze, calibration and mouse events at once. The handlers themselves
        /// check Enabled or _disposed, so events arriving before the engine is enabled are ignored
        /// or only timestamped.
        /// </summary>
        public DwellActivationEngine(ServerInteractionManager interactionManager, IEyeTrackerManager eyeTrackerManager, MouseInteractionEngine mouseInteractionEngine)
        {
            if (interactionManager == null)
            {
                throw new ArgumentNullException("interactionManager");
            }

            _interactionManager = interactionManager;
            _interactionManager.FocusedObjectChanged += InteractionManager_FocusedObjectChanged;

            _eyeTrackerManager = eyeTrackerManager;
            _eyeTrackerManager.GazeDataReceived += EyeTrackerManager_GazeDataReceived;
            _eyeTrackerManager.CalibrationStarted += EyeTrackerManager_CalibrationStarted;

            _mouseInteractionEngine = mouseInteractionEngine;
            _mouseInteractionEngine.MouseDataReceived += MouseInteractionEngineOnMouseDataReceived;
        }

        #endregion

        #region Members

        /// <summary>
        /// Time banked for one object. AccumulatedTime grows while the object is focused and
        /// shrinks by the time spent away when focus returns. LeaveTime stays at DateTime.MaxValue
        /// until the object is first left, so a fresh entry can never look expired.
        /// </summary>
        private class DwellAccumulation
        {
            public TimeSpan AccumulatedTime
            {
                get { return _accumulatedTime; }
                set { _accumulatedTime = value; }
            }

            public DateTime LeaveTime
            {
                get { return _leaveTime; }
                set { _leaveTime = value; }
            }

            private TimeSpan _accumulatedTime = TimeSpan.Zero;
            private DateTime _leaveTime = DateTime.MaxValue;
        }

        private ServerInteractionManager _interactionManager;
        private bool _disposed;
        private bool _enabled;
        /// <summary>
        /// Captured at construction, so the engine must be created on the thread whose dispatcher
        /// should run all handlers.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Keyed by the focused object; entries survive focus moving elsewhere until the time away
        /// exceeds their banked time.
        /// </summary>
        private readonly Dictionary<IInteractionProperties, DwellAccumulation> _dwellAccumulations = new Dictionary<IInteractionProperties, DwellAccumulation>();
        /// <summary>
        /// Moment the current focus began or was reset; the time since then is added to the banked
        /// time to decide activation.
        /// </summary>
        private DateTime _focusChangeTime;
        private ClientInteractionObject _focusedObject;
        private IEyeTrackerManager _eyeTrackerManager;
        private DateTime _lastValidGazeDataItemReceivedAt;
        private DateTime _lastGazeDataReceivedAt;

        /// <summary>
        /// If no gazedata is received for this time the focused object will be forgotten and the feedback 
        /// will be hidden.
        /// </summary>
        private readonly TimeSpan _noGazeDataTimeoutMs = TimeSpan.FromMilliseconds(110);
        /// <summary>
        /// Resets on lost gaze only happen for dwell times above this.
        /// </summary>
        private readonly TimeSpan _minimumDwellTime = TimeSpan.FromMilliseconds(80);
        private readonly MouseInteractionEngine _mouseInteractionEngine;

        #endregion

        #region Event handling

        protected virtual void Dispose(bool disposing)
        {
            // Set first and unconditionally, so any call already queued on the dispatcher returns
            // early when it runs.
            _disposed = true;

            if (disposing)
            {
                if (_interactionManager != null)
                {
                    _interactionManager.FocusedObjectChanged -= InteractionManager_FocusedObjectChanged;
                    _interactionManager = null;
                }

                if (_eyeTrackerManager != null)
                {
                    _eyeTrackerManager.GazeDataReceived -= EyeTrackerManager_GazeDataReceived;
                    _eyeTrackerManager.CalibrationStarted -= EyeTrackerManager_CalibrationStarted;
                    _eyeTrackerManager = null;
                }

                if (_mouseInteractionEngine != null)
                {
                    _mouseInteractionEngine.MouseDataReceived -= MouseInteractionEngineOnMouseDataReceived;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void InteractionManager_FocusedObjectChanged(object sender, EventArgs e)
        {
            if (_disposed || !Enabled)
            {
                return;
            }

            if (!_dispatcher.CheckAccess())
            {
                // Re-posts this handler on the dispatcher thread with the same arguments; the
                // queued call re-checks _disposed and Enabled when it runs.
                _dispatcher.BeginInvoke(new EventHandler(InteractionManager_FocusedObjectChanged), new object[] { sender, e });
            }
            else
            {
                var now = DateTime.UtcNow;
                if (_focusedObject != null)
                {
                    // Must also check DwellActivationEngine.DwellAccumulation, will take care of the issue of the same 
                    // RegionFeedbackReceiver receiving a new interaction object.
                    var dwellAccumulation = GetDwellAccumulation(_focusedObject);
                    if (dwellAccumulation != null)
                    {
                        // Accumulate the time spent inside this object.
                        dwellAccumulation.AccumulatedTime += now - _focusChangeTime;
                        // Marks when focus left, so a later return can subtract the time spent
                        // away.
                        dwellAccumulation.LeaveTime = now;
                    }
                }

                var forgottenKeys = new List<IInteractionProperties>();
                foreach (var accumulation in _dwellAccumulations)
                {
                    // An entry is forgotten once the time since leaving exceeds its banked time;
                    // for example, 200 ms banked and 250 ms away drops it, so a return starts from
                    // zero.
                    if (accumulation.Value.AccumulatedTime < now - accumulation.Value.LeaveTime)
                    {
                        forgottenKeys.Add(accumulation.Key);
                    }
                }
                foreach (var key in forgottenKeys)
                {
                    _dwellAccumulations.Remove(key);
                }

                _focusChangeTime = now;
                var newFocusedObject = _interactionManager.FocusedObject;

                // Objects whose CanActivate is false get no accumulation and leave the engine
                // without a focused object.
                if (newFocusedObject != null && newFocusedObject.CanActivate != false)
                {
                    // Set up a new DwellAccumulation or use an old one.
                    var dwellAccumulation = GetDwellAccumulation(newFocusedObject);
                    if (dwellAccumulation == null)
                    {
                        dwellAccumulation = new DwellAccumulation();
                        _dwellAccumulations.Add(newFocusedObject, dwellAccumulation);
                    }
                    else
                    {
                        // Returning within the banked time costs the time away one for one: 200 ms
                        // banked and 50 ms away leaves 150 ms. The expiry loop above keeps the
                        // result from going negative.
                        dwellAccumulation.AccumulatedTime -= now - dwellAccumulation.LeaveTime;
                    }

                    if (newFocusedObject.DwellTime != null && newFocusedObject.DwellTime.Value.TotalMilliseconds > 0)
                    {
                        // Calculate the progress of the motion.
                        var dwellTime = newFocusedObject.DwellTime.Value;
                        // The value sent is the fraction of dwell time still to go. With a 1000 ms
                        // dwell time and 250 ms banked it is 0.75, and it is clamped to 0 once
                        // banked time exceeds the dwell time.
                        var motion = (dwellTime - dwellAccumulation.AccumulatedTime).TotalMilliseconds / dwellTime.TotalMilliseconds;
                        _interactionManager.RegionFeedbackWindow.SetDwellProgress( motion < 0 ? 0 : motion, newFocusedObject );
                    }

                    _focusedObject = newFocusedObject;
                }
                else
                {
                    _focusedObject = null;
                }
            }
        }

        private void EyeTrackerManager_GazeDataReceived(object sender, GazeDataEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke(new EventHandler<GazeDataEventArgs>(EyeTrackerManager_GazeDataReceived),
                                        new object[] { sender, e });
            }
            else
            {
                // Samples whose tracked eye is Unknown count as invalid gaze, but they still drive
                // the timeout checks.
                CheckDwellAccumulatorsForActivationOrTimeout(e.Data.TrackedEye != Eye.Unknown);
            }
        }

        private void EyeTrackerManager_CalibrationStarted(object sender, EventArgs e)
        {
            if (_disposed || !Enabled)
            {
                return;
            }

            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke(new EventHandler(EyeTrackerManager_CalibrationStarted), new object[] { sender, e });
            }
            else
            {
                // Drops every banked accumulation and the focus, so dwelling restarts from zero
                // after calibration begins.
                Reset();
            }
        }

        private void MouseInteractionEngineOnMouseDataReceived(object sender, MouseDataEventArgs mouseDataEventArgs)
        {
            if (_disposed)
            {
                return;
            }

            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke(new EventHandler<MouseDataEventArgs>(MouseInteractionEngineOnMouseDataReceived), sender, mouseDataEventArgs);
            }
            else
            {
                // Mouse data always counts as valid input, so the lost-gaze timeouts do not fire
                // while mouse samples keep arriving.
                CheckDwellAccumulatorsForActivationOrTimeout(true);
            }
        }

        /// <summary>
        /// Checks whether any dwell time accumulators are ready to activate or has timed out
        /// </summary>
        /// <param name="validGazeDataReceived">True if valid gaze (or mouse) data has been received in this iteration, false if not.</param>
        private void CheckDwellAccumulatorsForActivationOrTimeout(bool validGazeDataReceived)
        {
            var receivedGazeDataAt = DateTime.UtcNow;
            // Measured before the timestamp below is overwritten, so this is the gap between this
            // sample and the previous one from either source.
            var timeSinceLastGazedataItem = receivedGazeDataAt - _lastGazeDataReceivedAt;
            
            //If dwellActivation is not enabled or the focused object doesnt have dwelltime dwelling is impossible. But we still need to store timestamps for when we get valid gaze data.
            _lastGazeDataReceivedAt = receivedGazeDataAt;
            if (!Enabled)
            {
                return;
            }
            
            if (validGazeDataReceived)
            {
                // The last valid timestamp only advances while the engine is enabled.
                _lastValidGazeDataItemReceivedAt = receivedGazeDataAt;
            }

            if (_focusedObject == null)
            {
                return;
            }

            TimeSpan timeSinceValidGazeDataItem = receivedGazeDataAt - _lastValidGazeDataItemReceivedAt;
            // Takes the larger of the gap since the previous sample and the time since the last
            // valid one. A stalled data stream therefore counts as lost gaze even if its last
            // sample was valid.
            timeSinceValidGazeDataItem = timeSinceLastGazedataItem > timeSinceValidGazeDataItem ? timeSinceLastGazedataItem : timeSinceValidGazeDataItem;
            var totalNotLookingAtObjectTime = timeSinceValidGazeDataItem;
            // Worked cases: with a 500 ms dwell time and 120 ms without valid gaze, this test
            // fails and the 110 ms timeout below applies instead. With a 100 ms dwell time and 105
            // ms lost, everything is reset.
            if (_focusedObject.DwellTime != null && totalNotLookingAtObjectTime > _focusedObject.DwellTime.Value)
            {
                //Only reset if the dwelltime is higher than the minimum dwelltime.
                //If we reset for every dwelltime we experience fickering for very short dwelltimes.
                if (_focusedObject.DwellTime.Value > _minimumDwellTime)
                {
                    Reset();
                    return;
                }
            }
            
            // Hide the window if we haven't seen gaze data for a long time, or we might dwell an object unintentionally.
            if (timeSinceValidGazeDataItem > _noGazeDataTimeoutMs)
            {
                // Hides feedback and clears the manager's focused object but keeps banked
                // accumulations, unlike Reset.
                _interactionManager.RegionFeedbackWindow.HideFeedback();
                _interactionManager.ClearFocusedObject();
                return;
            }

            var timeSinceFocusChanged = receivedGazeDataAt - _focusChangeTime;
            var dwellAccumulation = GetDwellAccumulation(_focusedObject);
            if (dwellAccumulation != null)
            {
                // Banked time plus time since focus began. With a 600 ms dwell time, 200 ms banked
                // from an earlier visit and 400 ms since focusing, the object activates on this
                // sample. A null dwell time never activates.
                var totalAccumulatedTime = dwellAccumulation.AccumulatedTime + timeSinceFocusChanged;
                if (_focusedObject.DwellTime != null && totalAccumulatedTime >= _focusedObject.DwellTime.Value)
                {
                    // Ready to activate!

                    // Reset the changed time, to avoid a possible second activation until the focus changes.
                    _focusChangeTime = receivedGazeDataAt;

                    // Clearing every accumulation and dropping the local focus makes later samples
                    // return early until focus changes again, so one dwell activates once.
                    _dwellAccumulations.Clear();
                    _interactionManager.Activate(this);
                    _focusedObject = null;
                }
            }            
        }

        /// <summary>
        /// Returns null when the target has no entry or is null; a null key makes TryGetValue
        /// throw, which is swallowed here.
        /// </summary>
        private DwellAccumulation GetDwellAccumulation(IInteractionProperties target)
        {
            DwellAccumulation dwellAccumulation = null;
            try
            {
                _dwellAccumulations.TryGetValue(target, out dwellAccumulation);
            }
            catch (ArgumentNullException)
            {
                //This is just to keep some coverity warning away. :)
            }
            
            return dwellAccumulation;
        }

        

        /// <summary>
        /// Resets the engine as if it lost tracking of the items, and resets all timers.
        /// </summary>
        private void Reset()
        {
            // Also restarts the focus clock, so time before the reset never counts toward a later
            // activation.
            _dwellAccumulations.Clear();
            _interactionManager.RegionFeedbackWindow.HideFeedback();
            _focusedObject = null;
            _focusChangeTime = DateTime.UtcNow;
        }

        #endregion

        #region IActivationEngine members

        public ActivationMethod Method
        {
            get { return ActivationMethod.Dwell; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (value != _enabled)
                {
                    _enabled = value;

                    // Disabling drops the focus and all banked time but does not touch the
                    // feedback window. Enabling does nothing until the next focus change sets a
                    // focused object.
                    if (!_enabled)
                    {
                        _focusedObject = null;
                        _dwellAccumulations.Clear();
                    }
                }
            }
        }

        #endregion
    }
}
