namespace Tobii.EyeTracking.Extension.Dranemex2 {
    using System;
    using System.Runtime.InteropServices;
    using Common;
    using DranemexComp;
    using Utilities;

    /// <summary>
    /// Connection, calibration point and cleanup part of the Dranemex2 proxy: the COM client lives
    /// in its own apartment and reports gaze and tracking state through its client events.
    /// </summary>
    public sealed partial class Dranemex2Proxy {
        /// <summary>
        /// Samples the COM server collects for a calibration point before it counts as processed.
        /// </summary>
        private const int NumGoodSamplesPerPoint = 12;

        public void Connect(DranemexHostName hostName) {
            if (hostName == null) {
                throw new ArgumentNullException("hostName");
            }

            if (_apartment == null) {
                _apartment = CreateApartment();
                var events = (_IDranemexClientEvents_Event)_apartment.InnerObject;
                events.OnGazeData += OnGazeData;
                events.OnTrackingStarted += OnTrackingStarted;
                events.OnTrackingStopped += OnTrackingStopped;
            }

            try {
                _apartment.InnerObject.Connect(hostName.Address, hostName.Port, DranemexSynchronizationMode.DranemexSynchronizationMode_None);
            }
            catch (COMException ex) {
                throw new DranemexException(string.Format("Could not connect to {0}", hostName), ex);
            }
        }

        public void Disconnect() {
            try {
                if (_apartment != null) {
                    _apartment.InnerObject.Disconnect();
                }
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        public void AddCalibrationPoint(Point2D calibPoint) {
            if (calibPoint == null) {
                throw new ArgumentNullException("calibPoint");
            }

            try {
                _apartment.InnerObject.AddCalibrationPoint((float)calibPoint.X, (float)calibPoint.Y, NumGoodSamplesPerPoint, true);
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        private void Dispose(bool disposing) {
            if (_apartment == null) {
                return;
            }

            if (disposing) {
                var events = (_IDranemexClientEvents_Event)_apartment.InnerObject;
                events.OnGazeData -= OnGazeData;
                events.OnTrackingStarted -= OnTrackingStarted;
                events.OnTrackingStopped -= OnTrackingStopped;
                _apartment.Dispose();
            }
            _apartment = null;
        }
    }
}
