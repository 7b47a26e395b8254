/*
 * Declares the operations of a connected eye tracker: challenge authorization, frame rate, low
 * blink mode, diagnostics, unit name and info, pay-per-use info, calibration, gaze tracking, track
 * box, extensions, X configuration and illumination mode. Some calibration steps pair a blocking
 * call with an Async variant that returns nothing and reports through a matching Completed event
 * carrying AsyncCompletedEventArgs. Changes to frame rate, track box and X configuration,
 * calibration start and stop, gaze samples and connection errors reach the caller only as events.
 * The interface extends IDisposable, so each tracker object has a Dispose call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Operations and events of a connected eye tracker.
    /// </summary>
    public interface IEyeTracker : IDisposable
    {
        /// <summary>
        /// Gets or sets whether gaze data is delivered in real time.
        /// </summary>
        bool RealTimeGazeData { get; set; }

        /// <summary>
        /// Pairs with ValidateChallengeResponse, which takes the same kind of realm id, one chosen
        /// algorithm and the response bytes.
        /// </summary>
        AuthorizeChallenge GetAuthorizeChallenge(int realmId, IList<int> algorithms);

        void ValidateChallengeResponse(int realmId, int algorithm, byte[] responseData);

        IList<float> EnumerateFrameRates();

        void SetFrameRate(float frameRate);

        float GetFrameRate();

        event EventHandler<FrameRateChangedEventArgs> FrameRateChanged;

        bool GetLowBlinkMode();

        void SetLowBlinkMode(bool enabled);

        void DumpImages(int count, int frequency);

        byte[] GetDiagnosticReport(int includeImages);

        void SetUnitName(string name);

        string GetUnitName();

        UnitInfo GetUnitInfo();

        PayPerUseInfo GetPayPerUseInfo();

        void StartCalibration();

        void StartCalibration(bool forceClearCalibration);

        void StopCalibration();

        void ClearCalibration();

        void AddCalibrationPoint(Point2D pt);

        /// <summary>
        /// Because this returns nothing, its outcome and any error reach the caller through
        /// AddCalibrationPointCompleted, whose AsyncCompletedEventArgs carries an Error property.
        /// </summary>
        void AddCalibrationPointAsync(Point2D pt);

        event EventHandler<AsyncCompletedEventArgs> AddCalibrationPointCompleted;

        void RemoveCalibrationPoint(Point2D pt);

        void ComputeCalibration();

        /// <summary>
        /// Like AddCalibrationPointAsync, this returns nothing and reports through
        /// ComputeCalibrationCompleted.
        /// </summary>
        void ComputeCalibrationAsync();

        event EventHandler<AsyncCompletedEventArgs> ComputeCalibrationCompleted;

        Calibration GetCalibration();

        void SetCalibration(Calibration calibration);

        event EventHandler<CalibrationStartedEventArgs> CalibrationStarted;

        event EventHandler<CalibrationStoppedEventArgs> CalibrationStopped;

        void StartTracking();

        void StopTracking();

        event EventHandler<GazeDataEventArgs> GazeDataReceived;

        TrackBox GetTrackBox();

        event EventHandler<TrackBoxChangedEventArgs> TrackBoxChanged;

        void EnableExtension(int extensionId);

        IList<Extension> GetAvailableExtensions();

        IList<Extension> GetEnabledExtensions();

        void SetXConfiguration(XConfiguration configuration);

        XConfiguration GetXConfiguration();

        event EventHandler<XConfigurationChangedEventArgs> XConfigurationChanged;

        event EventHandler<ConnectionErrorEventArgs> ConnectionError;

        string GetIlluminationMode();

        void SetIlluminationMode(string illuminationMode);

        IList<string> EnumerateIlluminationModes();
    }
}
