using System;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    /// <summary>
    /// Shows the camera-space eye positions scaled to the control size, throttled for the UI.
    /// </summary>
    public class TrackStatusControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Updates are dropped unless more than this many milliseconds have passed since the last
        /// one.
        /// </summary>
        private const int MinimumUpdateIntervalMilliseconds = 100; // An update interval of 100 ms means 10 updates per second
        /// <summary>
        /// MinValue makes the first sample always pass the throttle.
        /// </summary>
        private DateTime _previousUpdateTimestamp = DateTime.MinValue;

        public TrackStatusControlViewModel(IGazeDataProvider gazeDataProvider, IEyeTrackingDeviceStatusProvider deviceStatusProvider) 
        {
            // Either provider may be null; the matching updates are then never received.
            if (gazeDataProvider != null)
            {
                gazeDataProvider.GazeDataChanged += GazeDataChangedHandler;
            }

            if (deviceStatusProvider != null)
            {
                deviceStatusProvider.EyeTrackerConnectedChanged += EyeTrackerConnectedChangedHandler;
            }
        }

        public double ControlWidth { get; set; }

        public double ControlHeight { get; set; }

        public Point LeftEyePosition { get; set; }

        public Point RightEyePosition { get; set; }

        private void GazeDataChangedHandler(object sender, GazeDataChangedEventArgs e)
        {
            DateTime currentUpdateTimestamp = DateTime.UtcNow;

            // To avoid unnecessary GUI updates, update the eye positions only if enough time has elapsed since the previous update
            if (currentUpdateTimestamp.Subtract(_previousUpdateTimestamp).TotalMilliseconds > MinimumUpdateIntervalMilliseconds)
            {
                // Horizontally mirror the Point values to make them compatible with WPF layout
                var widthAndX = ControlWidth;
                // Example: width 200 and camera X 0.25 give an on-screen X of (1 - 0.25) * 200 =
                // 150, while Y is scaled without flipping.
                var heightAndY = ControlHeight;
                LeftEyePosition = new Point((1 - e.CameraLeftEye.X) * widthAndX, e.CameraLeftEye.Y * heightAndY);
                RightEyePosition = new Point((1 - e.CameraRightEye.X) * widthAndX, e.CameraRightEye.Y * heightAndY);

                NotifyPropertyChanged(() => LeftEyePosition);
                NotifyPropertyChanged(() => RightEyePosition);

                // The timestamp moves forward only when an update is shown, so dropped samples
                // never delay the next one.
                _previousUpdateTimestamp = currentUpdateTimestamp;
            }
        }

        private void EyeTrackerConnectedChangedHandler(object sender, EyeTrackerConnectedChangedEventArgs e)
        {
            // Clear the eye tracker positions to prevent old data from being displayed
            // once the eye tracker connection is restored.
            if (!e.IsEyeTrackerConnected)
            {
                // MinValue coordinates place the markers far outside any visible layout area.
                LeftEyePosition = new Point(double.MinValue, double.MinValue);
                RightEyePosition = new Point(double.MinValue, double.MinValue);

                NotifyPropertyChanged(() => LeftEyePosition);
                NotifyPropertyChanged(() => RightEyePosition);
            }
        }
    }
}
