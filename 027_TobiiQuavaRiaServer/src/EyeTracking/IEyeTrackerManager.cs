namespace Tobii.QuavaRia.Server.EyeTracking
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;

    using Tobii.EyeTracking;
    using Tobii.EyeTracking.Common;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.Common.Data;
    using Tobii.QuavaRia.Common.Settings;
    using Tobii.QuavaRia.PlatformServices.Power;

    /// <summary>
    /// Interface for managing connection and collecting data from gaze data provider.
    /// </summary>
    public interface IEyeTrackerManager : INotifyPropertyChanged, IGazeDataProvider, IDisposable, ISystemSuspendStateAware
    {
        /// <summary>
        /// Occurs when connection to control server is refused.
        /// </summary>
        event EventHandler<EventArgs> ConnectionRefused;

        /// <summary>
        /// Occurs when connection state changed.
        /// </summary>
        event EventHandler<EventArgs> ConnectionStateChanged;

        /// <summary>
        /// Occurs when tracking started.
        /// </summary>
        event EventHandler<EventArgs> TrackingStarted;

        /// <summary>
        /// Occurs when tracking stopped.
        /// </summary>
        event EventHandler<EventArgs> TrackingStopped;

        /// <summary>
        /// Occurs when EyeTracker Info changed.
        /// </summary>
        event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerInfoChanged;

        /// <summary>
        /// Occurs when active eye changed.
        /// </summary>
        event EventHandler<ActiveEyeChangedEventArgs> ActiveEyeChanged;

        /// <summary>
        /// Occurs when calibration result dialog should be shown
        /// </summary>
        event EventHandler<CalibResultDialogEventArgs> ShowCalibResultDialog;

        /// <summary>
        /// Occurs when calibration state changed.
        /// </summary>
        event EventHandler<CalibrationStateChangedEventArgs> CalibrationStateChanged;

        /// <summary>
        /// Occurs when calibration started.
        /// </summary>
        event EventHandler<EventArgs> CalibrationStarted;

        /// <summary>
        /// Occurs when calibration calculation started.
        /// </summary>
        event EventHandler<EventArgs> CalibrationCalculationStarted;

        /// <summary>
        /// Occurs when calibration move to next point.
        /// </summary>
        event EventHandler<CalibrationNextPointEventArgs> CalibrationMoveToNextPoint;

        /// <summary>
        /// Occurs when calibration finished.
        /// </summary>
        event EventHandler<CalibrationFinishedEventArgs> CalibrationFinished;

        /// <summary>
        /// Occurs when calibration changed.
        /// </summary>
        event EventHandler<CalibrationChangedEventArgs> CalibrationChanged;

        /// <summary>
        /// Occurs when calibration was saved.
        /// </summary>
        event EventHandler<CalibrationFileEventArgs> CalibrationSaved;

        /// <summary>
        /// Occurs when calibration was loaded.
        /// </summary>
        event EventHandler<CalibrationFileEventArgs> CalibrationLoaded;

        /// <summary>
        /// Occurs when calibration plane changed.
        /// </summary>
        event EventHandler<EventArgs> CalibPlaneChanged;

        /// <summary>
        /// Occurs when firmware upgrade has started.
        /// </summary>
        event EventHandler<FirmwareUpgradeStartedEventArgs> FirmwareUpgradeStarted;

        /// <summary>
        /// Occurs when firmware upgrade has progress.
        /// </summary>
        event EventHandler<FirmwareUpgradeProgressEventArgs> FirmwareUpgradeProgress;

        /// <summary>
        /// Occurs when firmware upgrade has ended.
        /// </summary>
        event EventHandler<FirmwareUpgradeEndedEventArgs> FirmwareUpgradeEnded;

        /// <summary>
        /// Occurs when an immediate shutdown request has been broadcasted from the server.
        /// </summary>
        event EventHandler<EventArgs> ImmediateShutdownRequest;

        /// <summary>
        /// Provides event classes for IDranemexClient.
        /// </summary>
        IDranemexClientEvents DranemexProxy { get; }

        /// <summary>
        /// Serial number of connection.
        /// </summary>
        string EyeTrackerSerialNumber { get; }

        /// <summary>
        /// Is connected to a eye tracker.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Is connected to an eye tracker and authorized for streams.
        /// </summary>
        bool IsConnectedAndAuthorized { get; }
        
        /// <summary>
        /// Current calibration plane.
        /// </summary>
        CalibPlane CalibPlane { get; }

        /// <summary>
        /// Sets the calibration plane.
        /// </summary>
        /// <param name="calibPlaneParameters">The calibration plane parameters.</param>
        void SetCalibrationPlane(CalibPlaneParameters calibPlaneParameters);

        /// <summary>
        /// EyeTrackerInfo used in connection attempt.
        /// </summary>
        EyeTrackerInfo EyeTrackerInfo { get; set; }

        /// <summary>
        /// Ignore connection attempts to iView X ET servers found via discovery
        /// </summary>
        /// <remarks>
        /// This is used when you want to instantiate only one EyeTracker. 
        /// </remarks>
        bool IgnoreConnectionAttempts { get; set; }

        /// <summary>
        /// Tracker connected to fused server.
        /// </summary>
        bool IsTrackerPresent { get; }

        /// <summary>
        /// Defines if eye data should be distributed connected or disconnected.
        /// </summary>
        bool DataDistributionEnabled { get; set; }

        /// <summary>
        /// Specifies whether the access to the Unlicensed EyeTracker should be blocked or not. 
        /// </summary>
        bool Unlicensed { get; set; }

        /// <summary>
        /// Occurs when need to show window with track status.
        /// </summary>
        event EventHandler<ShowTrackStatusEventArgs> ShowTrackStatusWindow;

        /// <summary>
        /// Occurs when need to hide window with track status.
        /// </summary>
        event EventHandler<EventArgs> HideTrackStatusWindow;

        /// <summary>
        /// Gets or sets the active eye mode.
        /// </summary>
        /// <value>The active eye mode.</value>
        Eye ActiveEye { get; set; }

        /// <summary>
        /// Makes an ONLY BROADCAST request for the eye tracker software to do a clean restart (of just the eye tracker services).
        /// This will NOT restart the computer.
        /// </summary>
        void BroadcastEyeTrackerRestartRequest();

        /// <summary>
        /// Makes an ONLY BROADCAST request for the eye tracker software to enable the driver.
        /// </summary>
        void BroadcastEnableDriverRequest();

        /// <summary>
        /// Gets a value indicating whether [system supports eye tracker restart request].
        /// </summary>
        bool SystemSupportsEyeTrackerRestartRequest { get; }

        /// <summary>
        /// Opens the connection to the eye tracker.
        /// </summary>
        void OpenConnection();

        /// <summary>
        /// Closes the connection to the eye tracker.
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// Selects an eye tracker and connects to it.
        /// </summary>
        void SelectEyeTrackerAndConnect();

        /// <summary>
        /// Show window with track status.
        /// </summary>
        void ShowTrackStatus();

        /// <summary>
        /// Show window with track status in specified location and size.
        /// </summary>
        /// <param name="location">Window location in pixels.</param>
        /// <param name="size">Window size in pixels.</param>
        void ShowTrackStatus(Point location, Size size);

        /// <summary>
        /// Show window with track status with specified settings.
        /// </summary>
        /// <param name="settings">Track status settings.</param>
        void ShowTrackStatus(TrackStatusSettings settings);

        /// <summary>
        /// Hide track status window.
        /// </summary>
        void HideTrackStatus();

        /// <summary>
        /// True if track status is visible.
        /// </summary>
        bool IsTrackStatusVisible { get; set; }

        #region Calibration

        /// <summary>
        /// Current calibration info.
        /// </summary>
        CalibrationResult CurrentCalibration { get; }

        /// <summary>
        /// True, when calibration is running.
        /// </summary>
        bool IsCalibrating { get; }

        /// <summary>
        /// Current calibration settings.
        /// </summary>
        CalibrationSettings CalibrationSettings { get; }

        /// <summary>
        /// Sets the calibration settings.
        /// </summary>
        /// <param name="settings">The calibration settings.</param>
        /// <param name="isEyeTrackerCoordinates">if set to <c>true</c> [is eye tracker coordinates]. False if the points are normalized</param>
        void SetCalibrationSettings(CalibrationSettings settings, bool isEyeTrackerCoordinates);

        /// <summary>
        /// Calibrate with current settings.
        /// </summary>
        /// <param name="settings">The calibration settings.</param>
        void Calibrate(CalibrationSettings settings);

        /// <summary>
        /// Recalibrate with specified settings.
        /// </summary>
        /// <param name="settings">The calibration settings.</param>
        ///<param name="targetPointsForRecalibration">List of points to recalibrate</param>
        void RecalibrateWithSettings(CalibrationSettings settings, IEnumerable<Point> targetPointsForRecalibration);

        /// <summary>
        /// Recalibrate - just entering the calibration mode.
        /// Intended to be used when passing the AAC eyetrackercontrol service in calibration mode.
        /// The recalibration is then controlled by the EyePointersettingsWindow.
        /// </summary>
        void Recalibrate(IEnumerable<Point> targetPointsForRecalibration);

        /// <summary>
        /// Points that should be recalibrated.
        /// </summary>
        void RemovePoints(IEnumerable<Point> targetPointsToBeRemoved);

        /// <summary>
        /// Step calibration, if in step-by-step mode.
        /// </summary>
        void StepCalibration();

        /// <summary>
        /// Interrupt calibration.
        /// </summary>
        void InterruptCalibration();

        /// <summary>
        /// Saves calibration to the file.
        /// </summary>
        /// <param name="filePath">Path to save previously saved calibration to.</param>
        void SaveCalibrationToFile(string filePath);

        /// <summary>
        /// Loads calibration from the file.
        /// </summary>
        /// <param name="filePath">Path to saved calibration.</param>
        void LoadCalibrationFromFile(string filePath);

        /// <summary>
        /// Gets the latest Calibration Result from the Eye Tracker
        /// </summary>
        /// <returns></returns>
        IDranemexCalibData GetLatestCalibResult();

        /// <summary>
        /// Is the CalibrationResultDialog shown when calibration fails?
        /// </summary>
        bool ShowDialogOnError { get; set; }

        /// <summary>
        /// Is the CalibrationResultDialog shown when calibration completes?
        /// </summary>
        bool ShowResultDialogOnCompletion { get; set; }

        /// <summary>
        /// Shows the result of the calibration.
        /// </summary>
        /// <param name="withInteractiveControls">True if user can use RecalibrationControl to get new CalibrationResult</param>
        /// <returns></returns>
        Point[] ShowResultDialog(bool withInteractiveControls);

        /// <summary>
        /// Call when setting a new CalibrationState
        /// </summary>
        /// <param name="value"></param>
        void OnCalibrationStateChanged(bool value);

        #endregion

        #region Firmware

        /// <summary>
        /// Gets the firmware version of the current calibration file, if any.
        /// </summary>
        string CurrentCalibrationFirmwareVersion { get; }

        /// <summary>
        /// Gets a value indicating whether firmware upgrade is allowed.
        /// </summary>
        bool CanUpgradeFirmware { get; }

        /// <summary>
        /// Returns <c>true</c> if a firmware upgrade is currently in progress; <c>false</c> otherwise.
        /// </summary>
        bool IsFirmwareUpgradeInProgress { get; }

        /// <summary>
        /// Upgrades the eye tracker's firmware asynchronously.
        /// </summary>
        /// <param name="firmwareFilePath">File path to from where the firmware upgrade should be applied</param>
        void BeginFirmwareUpgrade(string firmwareFilePath);

        #endregion
    }
}
