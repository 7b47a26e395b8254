/*
 * Detects blinks from per-eye validity in the gaze stream and raises Blink events, while
 * forwarding every gaze sample unchanged. Each eye runs the same state machine: a missing eye
 * records when it closed and becomes armed once closed longer than MinClosedDuration. On
 * reopening, the eye fires only if armed and its closed time lies strictly between the minimum and
 * MaxClosedDuration. Pending per-eye events are then combined, so eyes that reopen on the same
 * sample give one Both blink. Blink events are raised before that sample is forwarded.
 */
using System;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Filters;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    internal class FilterGToGBBlinkDetector : IInteractionFilter, IGazeDataFilter, IGazeDataProvider
    {

        #region Private Variables 

        private IGazeDataProvider _gazeDataProvider;
        private bool _leftEyeClosed = false;
        private bool _rightEyeClosed = false;

        /// <summary>
        /// Compared against timestamp differences; the coordinate filters treat timestamps as
        /// microseconds, which makes these 0.25 s and 0.75 s.
        /// </summary>
        private ulong _minClosedDuration = 250000;
        private ulong _maxClosedDuration = 750000;

        private ulong _leftEyeClosedStartTimestamp = 0;
        private ulong _rightEyeClosedStartTimestamp = 0;

        /// <summary>
        /// Armed flag, set once the eye has been closed past the minimum and cleared when the
        /// closure exceeds the maximum or the eye reopens.
        /// </summary>
        private bool _sendReleasedWhenEyesOpenLeft = false;
        private bool _sendReleasedWhenEyesOpenRight = false;

        /// <summary>
        /// Pending event for the eye, set on a qualifying reopen and cleared once reported.
        /// </summary>
        private bool _sendEventLeft = false;
        private bool _sendEventRight = false;

        /// <summary>
        /// True after a qualifying reopen and reset only when the eye is next armed, so it can
        /// remain true after its event has been sent.
        /// </summary>
        private bool _leftEyeStateReleased = false;
        private bool _rightEyeStateReleased = false;

        #endregion 

        #region Public Properties

        public ulong MinClosedDuration
        {
            get { return _minClosedDuration; }
            set { _minClosedDuration = value; }
        }

        public ulong MaxClosedDuration
        {
            get { return _maxClosedDuration; }
            set { _maxClosedDuration = value; }
        }

        #endregion 

        #region Private Methods

        private void NewGazeData(object sender, GazeDataEventArgs e) 
        {
            //Check for the minimum duration

            if (e.Data.ValidityLeftEye == EyeValidity.EyeMissing)
            {
                // The first missing sample starts the closure timer.
                if (!_leftEyeClosed)
                {
                    _leftEyeClosed = true;
                    _leftEyeClosedStartTimestamp = e.Data.Timestamp;
                }
                else if (!_sendReleasedWhenEyesOpenLeft && e.Data.Timestamp - _leftEyeClosedStartTimestamp > _minClosedDuration)
                {
                    _sendReleasedWhenEyesOpenLeft = true;
                    _leftEyeStateReleased = false;
                }
                else if (e.Data.Timestamp - _leftEyeClosedStartTimestamp > _maxClosedDuration)
                {
                    // Past the maximum the closure is too long to count as a blink, so the arm is
                    // dropped.
                    _sendReleasedWhenEyesOpenLeft = false;
                    _leftEyeStateReleased = false;
                }
            }
            else if (_leftEyeClosed) 
            {
                if (_sendReleasedWhenEyesOpenLeft)
                {
                    // Example: missing from 1,000,000 to a reopen at 1,400,000 gives 400,000,
                    // inside 250,000..750,000, so a blink is queued.
                    if (e.Data.Timestamp - _leftEyeClosedStartTimestamp > _minClosedDuration
                        && e.Data.Timestamp - _leftEyeClosedStartTimestamp < _maxClosedDuration)
                    {
                        _leftEyeStateReleased = true;
                        _sendEventLeft = true;
                    }
                    _sendReleasedWhenEyesOpenLeft = false;
                }
                // Reopening always ends the closure, whether or not a blink was queued.
                _leftEyeClosed = false;
            }

            if (e.Data.ValidityRightEye == EyeValidity.EyeMissing)
            {
                if (!_rightEyeClosed)
                {
                    _rightEyeClosed = true;
                    _rightEyeClosedStartTimestamp = e.Data.Timestamp;
                }
                else if (!_sendReleasedWhenEyesOpenRight && e.Data.Timestamp - _rightEyeClosedStartTimestamp > _minClosedDuration)
                {
                    _sendReleasedWhenEyesOpenRight = true;
                    _rightEyeStateReleased = false;
                }
                else if (e.Data.Timestamp - _rightEyeClosedStartTimestamp > _maxClosedDuration)
                {
                    _sendReleasedWhenEyesOpenRight = false;
                    _rightEyeStateReleased = false;
                }
            }
            else if (_rightEyeClosed)
            {
                if (_sendReleasedWhenEyesOpenRight)
                {
                    if (e.Data.Timestamp - _rightEyeClosedStartTimestamp > _minClosedDuration
                        && e.Data.Timestamp - _rightEyeClosedStartTimestamp < _maxClosedDuration)
                    {
                        _rightEyeStateReleased = true;
                        _sendEventRight = true;
                    }
                    _sendReleasedWhenEyesOpenRight = false;
                }
                _rightEyeClosed = false;
            }
            
            if (_sendEventLeft || _sendEventRight)
            {
                  // Both is reported only when both eyes have a queued event on this same sample;
                  // an eye that reopens one sample earlier is reported alone on that sample.
                  if (_leftEyeStateReleased || _rightEyeStateReleased)
                  {
                      if (_sendEventLeft && _sendEventRight && _leftEyeStateReleased == _rightEyeStateReleased)
                      {
                          OnBlink(Eye.Both);
                      }
                      else
                      {
                          if (_sendEventLeft && _leftEyeStateReleased)
                          {
                              OnBlink(Eye.Left);
                          }
                          if (_sendEventRight && _rightEyeStateReleased)
                          {
                              OnBlink(Eye.Right);
                          }
                      }
                      // Pending events are cleared only here, so a reported blink is not repeated
                      // on later samples.
                      _sendEventLeft = false;
                      _sendEventRight = false;
                  }
            }

            // Every sample is forwarded, blink or not.
            if (GazeDataReceived != null)
            {
                GazeDataReceived(this, e);
            }
        }

        #endregion 

        #region IInteractionEngineListener Members 

        public event EventHandler<BlinkEventArgs> Blink;

        /// <summary>
        /// Public, so a Blink can also be raised directly, outside gaze processing.
        /// </summary>
        public void OnBlink(Eye eye)
        {
            // establish the argument we are going to pass
            BlinkEventArgs BlinkMessage = new BlinkEventArgs(eye);

            // assuming there are any connections
            if (Blink != null)
            {
                // broadcast the message
                Blink(this, BlinkMessage);
            }
        }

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
                    _gazeDataProvider.GazeDataReceived += NewGazeData;
                }
            }
        }

        public event EventHandler<GazeDataEventArgs> GazeDataReceived;

        #endregion
    }
}
