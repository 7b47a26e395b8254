using System;
using System.Windows;
using Tobii.EyeTracking.Common;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Utilities;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Wraps gaze data item of type IDranemexGazeData.
    /// </summary>
    public sealed class GazeDataItem : IGazeDataItem
    {
        /// <summary>
        /// Constructor with chosen eye etc
        /// </summary>
        public GazeDataItem(
            UInt64 timestampMicroSec,
            Point leftEyeRelativeGazePoint,
            Point rightEyeRelativeGazePoint,
            Point leftEyeRelativePos,
            Point rightEyeRelativePos,
            Double leftEyePupilDiameter,
            Double rightEyePupilDiameter,
            Double leftEyeDistance,
            Double rightEyeDistance,
            EyeValidity validityLeftEye,
            EyeValidity validityRightEye,
            Eye activeEye, 
            IErrorReportingService errorReportingService,
            bool useWeightedLeftRightAverage)
        {
            Timestamp = timestampMicroSec;
            ScreenLeftEye = leftEyeRelativeGazePoint;
            ScreenRightEye = rightEyeRelativeGazePoint;
            CameraLeftEye = leftEyeRelativePos;
            CameraRightEye = rightEyeRelativePos;
            PupilDiameterLeftEye = leftEyePupilDiameter;
            PupilDiameterRightEye = rightEyePupilDiameter;
            DistanceLeftEye = leftEyeDistance;
            DistanceRightEye = rightEyeDistance;
            ValidityLeftEye = validityLeftEye;
            ValidityRightEye = validityRightEye;

            // The tracked eye must be worked out before the gaze point, since both paths depend on
            // it.
            TrackedEye = GazeDataHelper.CalculateTrackedEye(ValidityLeftEye, ValidityRightEye, activeEye);
            // The weighted path updates the shared variance history on each sample, so building an
            // item is not free of side effects.
            if (useWeightedLeftRightAverage)
            {
                ScreenGazePoint = GazeDataHelper.CalculateLeftRightWeightedScreenGazePoint(ScreenLeftEye, ScreenRightEye, TrackedEye, errorReportingService);
         
            }
            else
            {
                ScreenGazePoint = GazeDataHelper.CalculateScreenGazePoint(ScreenLeftEye, ScreenRightEye, TrackedEye);
            }
        }

        /// <summary>
        /// Constructor, which enriches data with gazepoint etc from DranemexTrackerState
        /// </summary>
        /// <param name="data">DRANEMEX Gaze Data</param>
        /// <param name="activeEye">Active eye</param>
        /// <param name="errorReportingService">Error Reporting Service.</param>
        /// <param name="useWeightedLeftRightAverage"> Average left/right eye gazepoint using a weighted algorithms </param>
        /// <exception cref="NotSupportedException">Thrown if ActiveEye is set to an unknown value</exception>
        internal GazeDataItem(IDranemexGazeData data, Eye activeEye, IErrorReportingService errorReportingService, bool useWeightedLeftRightAverage)
            : this((UInt64)data.TimestampMicroSec, 
            new Point(data.LeftEyeRelativeGazePoint.X, data.LeftEyeRelativeGazePoint.Y),
            new Point(data.RightEyeRelativeGazePoint.X, data.RightEyeRelativeGazePoint.Y),
            new Point(data.LeftEyeRelativePos.X, data.LeftEyeRelativePos.Y),
            new Point(data.RightEyeRelativePos.X, data.RightEyeRelativePos.Y),
            data.LeftEyePupilDiameter,
            data.RightEyePupilDiameter,
            data.LeftEyePos.Z, 
            data.RightEyePos.Z, 
            (EyeValidity)data.ValidityLeftEye, 
            (EyeValidity)data.ValidityRightEye, 
            activeEye, 
            errorReportingService,
            useWeightedLeftRightAverage)
        {
        }

        #region Properties (gaze data)

        /// <value>Read-only. Timestamp in micro seconds of last data update.</value>
        public UInt64 Timestamp { get; private set; }

        /// <value>Read-only. Screen gaze position for left eye. This is normalized unit coordinates of the screen. Valid in ScreenBounds area.</value>
        public Point ScreenLeftEye { get; internal set; }

        /// <value>Read-only. Screen gaze position for right eye. This is normalized unit coordinates of the screen. Valid in ScreenBounds area.</value>
        public Point ScreenRightEye { get; internal set; }

        /// <value>Read-only. Camera position for the left eye. Units normalized (0 - 1) to TrackBox</value>
        public Point CameraLeftEye { get; private set; }

        /// <value>Read-only. Camera position for the right eye. Units normalized (0 - 1) to TrackBox</value>
        public Point CameraRightEye { get; private set; }

        /// <value>Read-only. Pupil diameter for left eye i mm. NaN if not available.</value>
        public Double PupilDiameterLeftEye { get; private set; }

        /// <value>Read-only. Pupil diameter for right eye i mm. NaN if not available. </value>
        public Double PupilDiameterRightEye { get; private set; }

        /// <value>Read-only. Distance from eye tracker to left eye in mm. NaN if not available. </value>
        public Double DistanceLeftEye { get; private set; }

        /// <value>Read-only. Distance from eye tracker to right eye in mm. NaN if not available.</value>
        public Double DistanceRightEye { get; private set; }

        /// <value>Read-only. Left gaze validity</value>
        public EyeValidity ValidityLeftEye { get; private set; }

        /// <value>Read-only. Right gaze validity</value>
        public EyeValidity ValidityRightEye { get; private set; }

        /// <value>Read-only. Tracked eye defined by what the tracker could track.</value>
        public Eye TrackedEye { get; private set; }

        /// <value>Read-only. Screen gaze position for tracked eye. This is normalized unit coordinates of the screen. Valid in ScreenBounds area.</value>
        public Point ScreenGazePoint { get; internal set; }

        #endregion
    }
}
