using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Runtime.CompilerServices;
using Tobii.EyeTracking;
using Tobii.EyeTracking.Utilities;
using Tobii.QuavaRia.Common.Data;
using Timer = System.Timers.Timer;
using Rect = System.Windows.Rect;
using System.Timers;


namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// Model class for the ServerPositioningGuide, which is used to 
    /// provide visual feedback to the user.
    /// </summary>
    public sealed class UserPositioningGuideViewModel : INotifyPropertyChanged
    {
        private Rect _trackBox;
        private Rect _guideBox;
        private Rect _guideDistanceBox;
        private long _startTime;
        private long _elapsedTime;
        private bool _isUserPresent;
        private bool _isUserPositioned;
        private int _screenRotation;
        private readonly Timer _gazeTimeoutTimer = new Timer { AutoReset = true, Interval = 2000 };
        private readonly IDranemexClientEvents _dataProvider;
        private readonly DranemexTrackStatusDataConverter _converter;
        private readonly TimeSpan _guidTimeout;
        private readonly EyeTrackerInfo _eyeTrackerInfo;
        private readonly Queue<DranemexTrackStatusDataItem> _buffer;
        private DateTime _lastGazeDataTime;
        private const long UndefinedTime = -1;
        private const int BufferSize = 32;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserPositioningGuideViewModel"/> class.
        /// </summary>
        /// <param name="eyeTrackerInfo">Info about the eye tracker.</param>
        /// <param name="dataProvider">The track status data provider.</param>
        /// <param name="preferredBoxWidth">Preferred guide box width.</param>
        /// <param name="preferredBoxHeight">Preferred guide box height.</param>
        /// <param name="preferredBoxDepth">Preferred guide box depth.</param>
        /// <param name="guideTimeout">The guide timeout.</param>
        public UserPositioningGuideViewModel(EyeTrackerInfo eyeTrackerInfo, IDranemexClientEvents dataProvider, double preferredBoxWidth, double preferredBoxHeight, double preferredBoxDepth, TimeSpan guideTimeout)
        {
            if (eyeTrackerInfo == null) throw new ArgumentNullException("eyeTrackerInfo");
            if (dataProvider == null) throw new ArgumentNullException("dataProvider");
            if (guideTimeout < TimeSpan.Zero) throw new ArgumentException("Invalid timeout.", "guideTimeout");
            if (preferredBoxWidth < 0.0 || preferredBoxWidth > 1.0) throw new ArgumentException("Invalid width.", "preferredBoxWidth");
            if (preferredBoxHeight < 0.0 || preferredBoxHeight > 1.0) throw new ArgumentException("Invalid height.", "preferredBoxHeight");
            if (preferredBoxDepth < 0.0 || preferredBoxDepth > 1.0) throw new ArgumentException("Invalid depth.", "preferredBoxDepth");

            _eyeTrackerInfo = eyeTrackerInfo;
            _startTime = UndefinedTime;
            _dataProvider = dataProvider;
            _guidTimeout = guideTimeout;
            _converter = new DranemexTrackStatusDataConverter();
            _buffer = new Queue<DranemexTrackStatusDataItem>(BufferSize);
            _lastGazeDataTime = DateTime.Now;

            PreferredBoxWidth = preferredBoxWidth;
            PreferredBoxHeight = preferredBoxHeight;
            PreferredBoxDepth = preferredBoxDepth;

            _gazeTimeoutTimer.Elapsed += GazeTimeoutTimerOnElapsed;
            _gazeTimeoutTimer.Start();
        }

        /// <summary>
        /// Occurs when the guide has completed.
        /// </summary>
        public event EventHandler<EventArgs> GuideCompleted;  

        /// <summary>
        /// Attaches events. Needs to be called when this instance is used.
        /// </summary>
        public void AttachEvents()
        {
            _dataProvider.GazeData += OnGazeData;
            _gazeTimeoutTimer.Start();
        }

        /// <summary>
        /// Detaches events. Needs to be called when this instance is done being used.
        /// </summary>
        public void DetachEvents()
        {
            _dataProvider.GazeData -= OnGazeData;
            _gazeTimeoutTimer.Stop();
        }

        /// <summary>
        /// Gets the eye tracker info.
        /// </summary>
        public EyeTrackerInfo EyeTrackerInfo
        {
            get { return _eyeTrackerInfo; }
        }

        /// <summary>
        /// Gets the data provider.
        /// </summary>
        public IDranemexClientEvents DataProvider
        {
            get { return _dataProvider; }
        }

        /// <summary>
        /// Gets the PreferredBoxWidth.
        /// </summary>
        public double PreferredBoxWidth { get; private set; }

        /// <summary>
        /// Gets the PreferredBoxHeight.
        /// </summary>
        public double PreferredBoxHeight { get; private set; }

        /// <summary>
        /// Gets the PreferredBoxDepth.
        /// </summary>
        public double PreferredBoxDepth { get; private set; }

        /// <summary>
        /// Gets the position of the face in terms of the screen. The TrackBox Width+Height corresponds to the 
        /// overview feedback indicator on the screen in the rotated coordinate system.
        /// </summary>
        public Rect TrackBox
        {
            get { return _trackBox; }
            internal set
            {
                _trackBox = value;
                OnPropertyChanged("TrackBox");
            }
        }

        /// <summary>
        /// Gets the guide box in screen coordinates.
        /// </summary>
        public Rect GuideBox
        {
            get { return _guideBox; }
            internal set
            {
                _guideBox = value;
                OnPropertyChanged("GuideBox");
            }
        }

        /// <summary>
        /// Gets the guide distance box in screen coordinates.
        /// </summary>
        public Rect GuideDistanceBox
        {
            get { return _guideDistanceBox; }
            internal set
            {
                _guideDistanceBox = value;
                OnPropertyChanged("GuideDistanceBox");
            }
        }

        /// <summary>
        /// Gets the screen rotation.
        /// </summary>
        public int ScreenRotation
        {
            get { return _screenRotation; }
            private set
            {
                if (_screenRotation != value)
                {
                    _screenRotation = value;
                    OnPropertyChanged("ScreenRotation");
                }
            }
        }
 
        #region Gaze handling

        /// <summary>
        /// Tracking status event handler.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Gaze data event arguments.</param>
        private void OnGazeData(object sender, DranemexGazeDataEventArgs e)
        {

            bool isCompleted = false;
            long timestampMicroSec = e.Data.TimestampMicroSec;
            DranemexTrackStatusDataItem status = BufferAndGetAverage(_converter.Convert(e.Data));
            bool isUserPresent = (status.EyesFound == DranemexEye.Both);
            bool isUserPositioned = (isUserPresent && IsUserPositioned(status));

            // Just keep track of that stuff
            _lastGazeDataTime = DateTime.Now;

            if (_startTime == UndefinedTime) // waiting to start
            {
                _startTime = timestampMicroSec;
                _elapsedTime = 0;
            }
            else // Started
            {
                _elapsedTime = _startTime <= timestampMicroSec ? timestampMicroSec - _startTime : long.MaxValue - _startTime + timestampMicroSec;
            }

            if (isUserPresent != _isUserPresent) // User presence changed
            {
                _isUserPresent = isUserPresent;
                _startTime = UndefinedTime; // Start over
            }
            else if (_isUserPresent) // User is present
            {
                if (isUserPositioned != _isUserPositioned) // user positioned changed
                {
                    _isUserPositioned = isUserPositioned;
                    _startTime = UndefinedTime; // Start over
                }
                else if (_isUserPositioned) // and she is positioned
                {
                    // Check if she's stable enough
                    if (_elapsedTime >= TimeSpan.FromSeconds(2).TotalMilliseconds * 1000)
                    {
                        isCompleted = true;
                    }
                }
                else 
                {
                    // Check if user takes too long to position herself
                    if (_elapsedTime >= _guidTimeout.TotalMilliseconds * 1000)
                    {
                        isCompleted = true;
                    }                    
                }         
            }
            else // User is missing
            {
                // Check if users is missing and guidance should timeout
                if (_elapsedTime >= _guidTimeout.TotalMilliseconds * 1000) 
                {
                    isCompleted = true;
                }
            }

            // Complete
            if (!isCompleted) return;
            var handler = GuideCompleted;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gaze timeout timer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="elapsedEventArgs"></param>
        private void GazeTimeoutTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Check if the status is for more then X seconds old
            if (DateTime.Now.Subtract(_lastGazeDataTime).TotalSeconds > _guidTimeout.TotalSeconds)
            {         
                // Complete the guide
                EventHandler<EventArgs> handler = GuideCompleted;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Buffers the status item and returns an average of the buffered ones.
        /// </summary>
        /// <param name="status">
        /// The status.
        /// </param>
        /// <returns>
        /// The average <see cref="DranemexTrackStatusDataItem"/> over the buffer.
        /// </returns>
        private DranemexTrackStatusDataItem BufferAndGetAverage(DranemexTrackStatusDataItem status)
        {
            _buffer.Enqueue(status);
            while (_buffer.Count > BufferSize) _buffer.Dequeue();

            // Calculate the average value for the detected eye rel positions and distance
            int count = 0;
            Double x1 = 0, y1 = 0, x2 = 0, y2 = 0, distance = 0;
            foreach (var state in _buffer)
            {
                if (state.EyesFound == DranemexEye.Both)
                {
                    x1 += state.LeftEyeRelativePos.X;
                    y1 += state.LeftEyeRelativePos.Y;
                    x2 += state.RightEyeRelativePos.X;
                    y2 += state.RightEyeRelativePos.Y;
                    distance += state.Distance;
                    count++;
                }
            }

            DranemexEye eyes = (count <= 0) ? DranemexEye.None : DranemexEye.Both;
            if (count > 0)
            {
                x1 /= count;
                y1 /= count;
                x2 /= count;
                y2 /= count;
                distance /= count;
            }

            return new DranemexTrackStatusDataItem(eyes, new Point2D(x1, y1), new Point2D(x2, y2), distance, status.MinDistance, status.MaxDistance);
        }    

        /// <summary>
        /// Called to determine if the user is positioned correct.
        /// </summary>
        /// <param name="status">Current track status.</param>
        /// <returns>True if the user is positioned correct.</returns>
        private bool IsUserPositioned(DranemexTrackStatusDataItem status)
        {
            // Calculate if the above status is inside the guide box
            var newDepth = _eyeTrackerInfo.DistanceToFarLimitOfBox - _eyeTrackerInfo.DynamicMinDistance;
            double preferredCenterDistance = newDepth / 2 + _eyeTrackerInfo.DynamicMinDistance;
            double preferredLimit = newDepth * PreferredBoxDepth / 2;
            double distanceMin = preferredCenterDistance - preferredLimit;
            double distanceMax = preferredCenterDistance + preferredLimit;

            // First check distance
            var withinGuideDistance = (distanceMin <= status.Distance && status.Distance <= distanceMax);

            // Now check if eyes are within the guide box
            var eye1X = status.LeftEyeRelativePos.X * _trackBox.Width;
            var eye1Y = status.LeftEyeRelativePos.Y * _trackBox.Height;
            var eye2X = status.RightEyeRelativePos.X * _trackBox.Width;
            var eye2Y = status.RightEyeRelativePos.Y * _trackBox.Height;
            bool withinGuideBox = _guideBox.Contains(eye1X, eye1Y) && _guideBox.Contains(eye2X, eye2Y);

            // Return true if the user passes both
            return (withinGuideDistance && withinGuideBox);
        }
        #endregion

        #region PropertyChanged

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises our PropertyChanged event for any listners.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) 
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
