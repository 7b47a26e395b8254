/*
 * Tracks two presence states from the gaze stream, whether an eye is tracked and whether gaze
 * falls on the screen, and raises a change event when either flips; each sample is then forwarded
 * unchanged. Each state uses a hysteresis counter of consecutive samples that disagree with the
 * current state. Three such samples switch a state on, twenty switch it off, and any agreeing
 * sample resets the count. Both states are updated before the sample is forwarded, so change
 * events come before the sample that caused them.
 */
using System;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Filters;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    public class FilterGToGPresenceDetector : IInteractionFilter, IGazeDataFilter, IGazeDataProvider
    {
        private IGazeDataProvider _gazeDataProvider;
        private bool _hasStableEyeTracking;
        private int _stableEyeTrackingCount;
        /// <summary>
        /// Consecutive valid samples needed to switch a state on.
        /// </summary>
        private int PresenceThreshold = 3;
        /// <summary>
        /// Consecutive invalid samples needed to switch a state off.
        /// </summary>
        private int AwayThreshold = 20;
        private bool _hasGazeOnScreen;
        private int _gazeOnScreenCount;

        #region IGazeDataFilter Members

        public bool HasStableEyeTracking
        {
            get { return _hasStableEyeTracking; }
        }

        public bool HasGazeOnScreen
        {
            get { return _hasGazeOnScreen; }
        }

        public event EventHandler<StableEyeTrackingChangedEventArgs> HasStableEyeTrackingChanged;

        public event EventHandler<GazeOnScreenChangedEventArgs> HasGazeOnScreenChanged;

        public event EventHandler<GazeDataEventArgs> GazeDataReceived;

        #endregion

        #region IGazeDataProvider Members

        public IGazeDataProvider GazeDataProvider
        {
            set
            {
                if (_gazeDataProvider != null)
                {
                    _gazeDataProvider.GazeDataReceived -= NewGazeData;
                }
                _gazeDataProvider = value;
                if (_gazeDataProvider != null)
                {
                    // Attaching a provider resets both states to absent and raises no change event
                    // for this reset; setting null leaves the states as they were.
                    _hasStableEyeTracking = false;
                    _stableEyeTrackingCount = 0;
                    _hasGazeOnScreen = false;
                    _gazeOnScreenCount = 0;
                    _gazeDataProvider.GazeDataReceived += NewGazeData;
                }
            }
        }

        #endregion

        #region IGazeDataFilter Members

        public void NewGazeData(object sender, GazeDataEventArgs e)
        {
            CheckStableEyeTracking(e);
            CheckGazeOnScreen(e);
            OnGazeDataReceived(e);
        }

        public bool GazePointIsOnScreen(IGazeDataItem gazeData)
        {
            // Bounds are exclusive, so points exactly on an edge, outside the screen or NaN (where
            // every comparison is false) count as off screen.
            return (0 < gazeData.ScreenGazePoint.X) && (1 > gazeData.ScreenGazePoint.X) &&
                   (0 < gazeData.ScreenGazePoint.Y) && (1 > gazeData.ScreenGazePoint.Y);
        }

        private void CheckStableEyeTracking(GazeDataEventArgs e)
        {
            const Eye noEyeTracking = Eye.Unknown;
            bool validEyeTracking = e.Data.TrackedEye != noEyeTracking;

            // While tracking, the count measures consecutive lost samples; while not tracking, it
            // counts consecutive tracked ones.
            if (_hasStableEyeTracking)
            {
                if (validEyeTracking)
                {
                    _stableEyeTrackingCount = 0;
                }
                else
                {
                    _stableEyeTrackingCount++;
                }
            }
            else
            {
                if (!validEyeTracking)
                {
                    _stableEyeTrackingCount = 0;
                }
                else
                {
                    _stableEyeTrackingCount++;
                }
            }

            // Equality suffices because the count rises by exactly one per sample from 0 after
            // each switch. Example: when away, three tracked samples in a row give count 3 and
            // switch the state on, while a lost sample in between resets the count to 0.
            if ((_hasStableEyeTracking && (_stableEyeTrackingCount == AwayThreshold))
             || (!_hasStableEyeTracking && (_stableEyeTrackingCount == PresenceThreshold)))
            {
                _hasStableEyeTracking = !_hasStableEyeTracking;
                _stableEyeTrackingCount = 0;
                OnHasStableEyeTrackingChanged(_hasStableEyeTracking);
            }
        }

        private void CheckGazeOnScreen(GazeDataEventArgs e)
        {
            const Eye noEyeTracking = Eye.Unknown;
            bool validEyeTracking = e.Data.TrackedEye != noEyeTracking;
            bool onScreen = GazePointIsOnScreen(e.Data);
            // Gaze counts as valid only with a tracked eye and an on-screen point.
            bool validGaze = validEyeTracking && onScreen;

            if (_hasGazeOnScreen)
            {
                if (validGaze)
                {
                    _gazeOnScreenCount = 0;
                }
                else
                {
                    _gazeOnScreenCount++;
                }
            }
            else
            {
                if (!validGaze)
                {
                    _gazeOnScreenCount = 0;
                }
                else
                {
                    _gazeOnScreenCount++;
                }
            }

            if ((_hasGazeOnScreen && (_gazeOnScreenCount == AwayThreshold))
             || (!_hasGazeOnScreen && (_gazeOnScreenCount == PresenceThreshold)))
            {
                // Resetting the count makes the new state start a fresh run toward the opposite
                // threshold.
                _hasGazeOnScreen = !_hasGazeOnScreen;
                _gazeOnScreenCount = 0;
                OnGazeOnScreenChanged(_hasGazeOnScreen);
            }
        }

        #endregion

        private void OnGazeDataReceived(GazeDataEventArgs e)
        {
            if (GazeDataReceived != null)
            {
                GazeDataReceived(this, e);
            }
        }

        private void OnHasStableEyeTrackingChanged(bool hasStableEyeTracking)
        {
            if (HasStableEyeTrackingChanged != null)
            {
                HasStableEyeTrackingChanged(this, new StableEyeTrackingChangedEventArgs(hasStableEyeTracking));
            }
        }

        private void OnGazeOnScreenChanged(bool hasGazeOnScreen)
        {
            if (HasGazeOnScreenChanged != null)
            {
                HasGazeOnScreenChanged(this, new GazeOnScreenChangedEventArgs(hasGazeOnScreen));
            }
        }
    }
}
