using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows;

using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceBase;
using Tobii.QuavaRia.Common.ServiceContracts;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Interaction.Engines;
using Tobii.QuavaRia.Server.Keyboard;
using Tobii.QuavaRia.Server.Licensing;

namespace Tobii.QuavaRia.Server.Interaction
{
    /// <summary>
    /// Implements a EyeControl service (proxy to bridge local and remote calls to functions). This class can be tested replacing its dependencies.
    /// </summary>
    internal class EyeControlServiceBridge : SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>, IEyeControlService
    {
        readonly ServerInteractionManager _interactionManager;
        readonly IEyeControlServiceCallback _callbackService;
        readonly ITecServerContext _tecServer;
        readonly IEyeTrackerManager _eyeTrackerManager;
        readonly IKeyboardManager _keyboardManager;
        readonly IErrorReportingService _errorReportingService;
        readonly GazeInteractionLicensingStrategy _licensingStrategy;


        /// <summary>
        /// Set only by Register and never cleared. Members that read it
        /// (SetOffWindowProcessingMode, GetClientPropertyStore, UpdateClientPropertyStore) throw
        /// NullReferenceException if they are called before Register.
        /// </summary>
        private IClientApplication _clientApp;

        /// <summary>
        /// Every dependency is required. The null checks run before any field is assigned, so a bad
        /// argument leaves no partly built instance behind.
        /// </summary>
        public EyeControlServiceBridge(ITecServerContext tecServerContext, ServerInteractionManager interactionManager, IEyeControlServiceCallback callbackService, IEyeTrackerManager eyeTrackerManager, IKeyboardManager keyboardManager, IErrorReportingService errorReportingService, GazeInteractionLicensingStrategy licensingStrategy) : base(errorReportingService)
        {
            if (tecServerContext == null) throw new ArgumentNullException("tecServerContext");
            if (interactionManager == null) throw new ArgumentNullException("interactionManager");
            if (callbackService         == null) throw new ArgumentNullException("callbackService");
            if (eyeTrackerManager       == null) throw new ArgumentNullException("eyeTrackerManager");
            if (keyboardManager         == null) throw new ArgumentNullException("keyboardManager");
            if (errorReportingService   == null) throw new ArgumentNullException("errorReportingService");
            if (licensingStrategy       == null) throw new ArgumentNullException("licensingStrategy");

            _errorReportingService      = errorReportingService;
            _tecServer                       = tecServerContext;
            _interactionManager         = interactionManager;
            _callbackService            = callbackService;
            _eyeTrackerManager          = eyeTrackerManager;
            _keyboardManager            = keyboardManager;
            _licensingStrategy          = licensingStrategy;
        }

        /// <summary>
        /// Callbacks always go to the callback service that was injected, not to a per-call
        /// channel, so every subscription made through this bridge reaches that one object.
        /// </summary>
        protected override IEyeControlServiceCallback GetCallbackChannel()
        {
            return _callbackService;
        }

        /// <summary>
        /// Logs the attempt before the duplicate check, so a second call is logged and then
        /// rejected.
        /// </summary>
        public void Register(int processId, string clientName, string authorizationCode)
        {
            _errorReportingService.LogInfo(string.Format("Register() called with PID {0} using service bridge.", processId));

            // A second Register throws even if it uses a different process id. Only the first
            // client is ever added to the interaction manager.
            if (_clientApp != null) throw new InvalidOperationException("Local interaction client has already been registered.");

            // The client uses the manager's settings provider and user profile manager, so
            // settings and profiles are shared with the rest of the server and are not copies.
            // It holds the server's screen-bound regions, past the screen edges under no window,
            // so it processes off-window points.
            _clientApp = new ClientApplication(processId, clientName, _callbackService, this, true,
                _interactionManager.SettingsProvider, _interactionManager.UserProfileManager) { OffWindowProcessing = true };
            // The client is built before it is added. If AddClient throws, _clientApp stays set,
            // and later Register calls are still rejected.
            _interactionManager.AddClient(_clientApp);
        }

        public void SetOffWindowProcessingMode(bool enabled)
        {
            // Throws if Register has not been called yet.
            _clientApp.OffWindowProcessing = enabled;
        }

        public void ShowLicenseManager(bool showActivationKey)
        {
            _licensingStrategy.ShowLicensingWindow(showActivationKey);
        }

        public void BringWindowToTop()
        {
            _licensingStrategy.BringWindowToTop();
        }

        /// <summary>
        /// Gets or sets the current interaction mode.
        /// </summary>
        public InteractionMode InteractionMode
        {
            get { return _interactionManager.InteractionMode; }
            set { _interactionManager.InteractionMode = value; }
        }

        /// <summary>
        /// Enables or disables the tracking of windows control elements.
        /// </summary>
        public bool IsWindowsControlEnabled
        {
            get { return _tecServer.IsWindowsControlEnabled; }
            set { _tecServer.IsWindowsControlEnabled = value; }
        }

        #region Title bar tracking status visualization control

        /// <summary>
        /// Show the track status window. 
        /// </summary>
        public void ShowTrackStatus()
        {
            _eyeTrackerManager.ShowTrackStatus();
        }


        /// <summary>
        /// Show the track status window with specified <see cref="TrackStatusSettings"/>.
        /// </summary>
        /// <param name="settings">The settings used for the track status window.</param>
        public void ShowTrackStatusWith(TrackStatusSettings settings)
        {
            _eyeTrackerManager.ShowTrackStatus(settings);
        }


        /// <summary>
        /// Show the track status window at given location and with the given size.
        /// </summary>
        /// <param name="location">The upper left corner of the track status window.</param>
        /// <param name="size">The size of the trackstatus window.</param>
        public void ShowTrackStatusAt(Point location, Size size)
        {
            _eyeTrackerManager.ShowTrackStatus(location, size);
        }


        /// <summary>
        /// Hides the track status window.
        /// </summary>
        public void HideTrackStatus()
        {
            _eyeTrackerManager.HideTrackStatus();
        }

        /// <summary>
        /// Gets whether the track status window currently is shown or not.
        /// </summary>
        /// <seealso cref="ShowTrackStatus"/>
        public bool IsTrackStatusVisible
        {
            get { return _eyeTrackerManager.IsTrackStatusVisible; }
        }


        #endregion






        /// <summary>
        /// Get the firmware version of the firmware that was used for the calibration data that was last used, or is
        /// being used by the current eye tracker.
        /// </summary>
        public string CurrentCalibrationFirmwareVersion
        {
            get { return _eyeTrackerManager.CurrentCalibrationFirmwareVersion; }
        }

        /// <summary>
        /// Calibrate the eye tracker using the specified settings
        /// </summary>
        /// <param name="settings">The settings to calibrate with</param>
        public void Calibrate(CalibrationSettings settings)
        {
            _eyeTrackerManager.Calibrate(settings);
        }

        /// <summary>
        /// Re-calibrate the eye tracker in the specified target points.
        /// </summary>
        /// <param name="settings">The settings to use while recalibrating</param>
        /// <param name="targetPointsForRecalibration">Collection of target points to recalibrate.
        /// The points should be a subset of the target points acquired by the most recent calibration.</param>
        public void RecalibrateWithSettings(CalibrationSettings settings, System.Collections.Generic.IEnumerable<Point> targetPointsForRecalibration)
        {
          _eyeTrackerManager.RecalibrateWithSettings(settings, targetPointsForRecalibration);
        }

        /// <summary>
        /// Re-calibrate the eye tracker in the specified target points using the settings from the most recent calibration.
        /// </summary>
        /// <param name="targetPointsForRecalibration">Collection of target points to recalibrate.
        /// The points should be a subset of the target points acquired by the most recent calibration.</param>
        public void Recalibrate(System.Collections.Generic.IEnumerable<Point> targetPointsForRecalibration)
        {
            _eyeTrackerManager.Recalibrate(targetPointsForRecalibration);
        }

        /// <summary>
        /// Remove targets points from the previous calibration procedure
        /// </summary>
        /// <param name="targetPointsToBeRemoved">The target points to remove</param>
        public void RemoveCalibrationPoints(System.Collections.Generic.IEnumerable<Point> targetPointsToBeRemoved)
        {
            _eyeTrackerManager.RemovePoints(targetPointsToBeRemoved);
        }

        /// <summary>
        /// Gets the current calibration result. May be null if the eye tracker has not been calibrated at all
        /// </summary>
        public CalibrationResult CurrentCalibration
        {
            get { return _eyeTrackerManager.CurrentCalibration; }
        }

        /// <summary>
        /// Gets the value indicating whether the eye tracker is currently doing a calibration
        /// </summary>
        public bool IsCalibrating
        {
            get { return _eyeTrackerManager.IsCalibrating; }
        }

        /// <summary>
        /// Stops the calibration procedure and exit the calibration window
        /// </summary>
        public void InterruptCalibration()
        {
            _eyeTrackerManager.InterruptCalibration();
        }

        /// <summary>
        /// Moves directly to the next point during the calibration procedure instead of waiting for the eyes to appear.
        /// </summary>
        public void StepCalibration()
        {
            _eyeTrackerManager.StepCalibration();
        }

        /// <summary>
        /// Saves calibration data to file
        /// </summary>
        /// <param name="filePath">The full name of the file including path</param>
        public void SaveCalibrationToFile(string filePath)
        {
            _eyeTrackerManager.SaveCalibrationToFile(filePath);
        }

        /// <summary>
        /// Loads calibration data from file to the eye tracker
        /// </summary>
        /// <param name="filePath">The full name of the file including path</param>
        public void LoadCalibrationFromFile(string filePath)
        {
            _eyeTrackerManager.LoadCalibrationFromFile(filePath);
        }




        /// <summary>
        /// Saves the calibration data to a specific user profile
        /// </summary>
        /// <param name="userProfileName">The user profile to save the calibration data for</param>
        public void SaveCalibrationToUserProfile(string userProfileName)
        {
            // The calibration file name comes from the profile's settings and is placed under the
            // server calibration folder, so the caller cannot choose another directory. The path
            // is built the same way when loading.
            var userProfile = _interactionManager.UserProfileManager.GetUserProfile(userProfileName);
            string filepath = Path.Combine(PathsAndConstants.ServerCalibrationFolder, userProfile.GetSettings().CalibrationFileName);

            // Goes through this class's own SaveCalibrationToFile, so the save follows the same
            // path as a direct file save.
            SaveCalibrationToFile(filepath);
        }

        /// <summary>
        /// Load the calibration data from a specific user profile and calibrates the connected eye-tracker
        /// </summary>
        /// <param name="userProfileName">The user profile to load the calibration data from</param>
        public void LoadCalibrationFromUserProfile(string userProfileName)
        {
            var userProfile = _interactionManager.UserProfileManager.GetUserProfile(userProfileName);
            string filepath = Path.Combine(PathsAndConstants.ServerCalibrationFolder, userProfile.GetSettings().CalibrationFileName);

            LoadCalibrationFromFile(filepath);
        }

        /// <summary>
        /// Gets the eye that is currently tracked by the eye tracking interaction engine.
        /// </summary>
        public Eye TrackedEye
        {
            // The cast assumes the engine registered for InteractionMethod.EyeTracking is an
            // EyeTrackingInteractionEngine. If it is some other type, reading this property throws
            // InvalidCastException.
            get { return ((EyeTrackingInteractionEngine)_interactionManager.InteractionEngines[InteractionMethod.EyeTracking]).TrackedEye; }
        }

        /// <summary>
        /// Gets the current eye tracker serial number.
        /// </summary>
        public string EyeTrackerSerialNumber
        {
            get { return _eyeTrackerManager.EyeTrackerSerialNumber; }
        }

        public EyeTrackerInfo EyeTrackerInfo
        {
            get { return _eyeTrackerManager.EyeTrackerInfo; }
        }


        /// <summary>
        /// Gets whether an eye tracker is present or not
        /// </summary>
        public bool IsEyeTrackerAvailable
        {
            get { return _eyeTrackerManager.IsTrackerPresent; }
        }

        /// <summary>
        /// Gets the size of the plane gaze positions are measured relative to.
        /// </summary>
        public Size CalibrationPlaneSize
        {
            // Converts the tracker's calibration plane into a screen size; it is not read from the
            // display.
            get { return CalibPlaneHelper.GetScreenSizeFromCalibPlane(_eyeTrackerManager.CalibPlane); }
        }


        /// <summary>
        /// Sets the current calibration plane settings for the eye tracker
        /// </summary>
        /// <param name="calibPlaneParameters">Parameter object describing the calibration plane</param>
        public void SetCalibrationPlane(CalibPlaneParameters calibPlaneParameters)
        {
            _eyeTrackerManager.SetCalibrationPlane(calibPlaneParameters);
        }

        /// <summary>
        /// Open up the eye tracker browser window for selecting an eye tracker.
        /// </summary>
        public void ShowEyeTrackerBrowser()
        {
            _eyeTrackerManager.SelectEyeTrackerAndConnect();
        }

        /// <summary>
        /// Can be used to determine whether the eye tracker can be upgraded or not.
        /// </summary>
        public bool CanUpgradeFirmware
        {
            get { return _eyeTrackerManager.CanUpgradeFirmware; }
        }

        /// <summary>
        /// Gets whether a firmware upgrade is being performed or not
        /// </summary>
        public bool IsFirmwareUpgradeInProgress
        {
            get { return _eyeTrackerManager.IsFirmwareUpgradeInProgress; }
        }

        /// <summary>
        /// Initiate a firmware upgrade to/from the specified firmware file
        /// </summary>
        /// <param name="firmwareFilePath">Full file path to the firmware file to load into the eye tracker.</param>
        public void BeginFirmwareUpgrade(string firmwareFilePath)
        {
            _eyeTrackerManager.BeginFirmwareUpgrade(firmwareFilePath);   
        }


        /// <summary>
        /// Gets the list of client ids that are currently registered in the eye control device settings.
        /// </summary>
        public ReadOnlyCollection<string> RegisteredClients
        {
            get { return _interactionManager.SettingsProvider.Clients; }
        }

        /// <summary>
        /// Gets the list of client ids that are currently publicly visible.
        /// </summary>
        public ReadOnlyCollection<string> PubliclyVisibleClients
        {
            get { return _interactionManager.SettingsProvider.PubliclyVisibleClients; }
        }

        /// <summary>
        /// Gets client settings for a specified client.
        /// </summary>
        /// <param name="clientName">Name of client to get settings for.</param>
        /// <returns>Client application settings</returns>
        public ClientSettings GetClientSettings(string clientName)
        {
            return _interactionManager.SettingsProvider.GetClientSettings(clientName);
        }

        /// <summary>
        /// Sets client settings for a specified client.
        /// </summary>
        /// <param name="clientName">Name of client to set settings for.</param>
        /// <param name="settings">Client application settings</param>
        public void UpdateClientSettings(string clientName, ClientSettings settings)
        {
            _interactionManager.SettingsProvider.Update(clientName, settings);
        }

        /// <summary>
        /// Gets global server settings.
        /// </summary>
        public ServerSettings GetServerSettings()
        {
            return _interactionManager.SettingsProvider.GetServerSettings();
        }

        /// <summary>
        /// Sets global server settings.
        /// </summary>
        /// <param name="settings">Server settings</param>
        public void UpdateServerSettings(ServerSettings settings)
        {
            _interactionManager.SettingsProvider.Update(settings);
        }

        /// <summary>
        /// Gets the list of names of the user profiles that have calibration and settings data stored for them.
        /// </summary>
        public ReadOnlyCollection<string> UserProfileNames
        {
            // Wraps the name list in a new read-only view on every read, so callers cannot change
            // the profile manager's list through it.
            get { return new ReadOnlyCollection<string>(_interactionManager.UserProfileManager.UserProfileNames); }
        }

        /// <summary>
        /// Gets and sets the name of the current user profile.
        /// </summary>
        public string CurrentUserProfileName
        {
            get { return _interactionManager.UserProfileManager.CurrentUserProfileName; }
            set { _interactionManager.UserProfileManager.CurrentUserProfileName = value; }
        }

        /// <summary>
        /// Gets the settings for the current user profile
        /// </summary>
        public UserProfile CurrentUserProfile
        {
            // Returns the settings object of the current profile, not the profile itself.
            get { return _interactionManager.UserProfileManager.GetCurrentUserProfile().GetSettings(); }
        }




        /// <summary>
        /// Adds a new user profile.
        /// </summary>
        /// <param name="userProfileName">Name of the profile to add.</param>
        /// <param name="basedOnProfile">Name of the profile the new profile is based on.</param>
        public UserProfile AddUserProfile(string userProfileName, string basedOnProfile)
        {
            IManageUserProfile newProfile = _interactionManager.UserProfileManager.AddUserProfile(userProfileName, basedOnProfile);

            return newProfile.GetSettings();
        }

        /// <summary>
        /// Removes the user profile with the specified name.
        /// </summary>
        /// <param name="userProfileName">Name of the user profile to remove.</param>
        public void RemoveUserProfile(string userProfileName)
        {
            _interactionManager.UserProfileManager.RemoveUserProfile(userProfileName);
        }

        /// <summary>
        /// Gets the user profile with the specified name.
        /// </summary>
        /// <param name="userProfileName">Name of the user profile to retrieve.</param>
        /// <returns>User profile settings</returns>
        public UserProfile GetUserProfile(string userProfileName)
        {
            var userProfile = _interactionManager.UserProfileManager.GetUserProfile(userProfileName);
            return userProfile.GetSettings();
        }

        /// <summary>
        /// Sets the settings of a user profile.
        /// </summary>
        /// <param name="userProfileName">Name of the user profile to update.</param>
        /// <param name="settings">User profile settings</param>
        public void UpdateUserProfile(string userProfileName, UserProfile settings)
        {
            // The updater ignores the old settings and substitutes the given object whole, so any
            // field left unset in settings replaces the stored value.
            _interactionManager.UserProfileManager.UpdateUserProfileSettings(userProfileName, foo => settings);
        }

        /// <summary>
        /// Gets the interaction settings of a client in a user profile.
        /// </summary>
        public InteractionSettings GetClientInteractionSettings(string userProfileName, string clientName)
        {
            return _interactionManager.UserProfileManager.GetUserProfile(userProfileName).GetClientInteractionSettings(clientName);
        }

        /// <summary>
        /// Sets the interaction settings of a client in a user profile.
        /// </summary>
        /// <param name="userProfileName">Name of the user profile to update.</param>
        /// <param name="settings">Interaction application settings</param>
        public void UpdateClientInteractionSettings(string userProfileName, string clientName, InteractionSettings settings)
        {
            // Replaces the client's interaction settings in that profile completely, ignoring the
            // previous value.
            _interactionManager.UserProfileManager.UpdateUserProfileClientInteractionSettings(userProfileName, clientName, foo => settings);
        }

        /// <summary>
        /// Gets the client propertey store for the specified user profile  for the current client
        /// (the client propertey store is a dynamic property collection that survived the client and the service)
        /// </summary>
        /// <returns>Client propertey store</returns>
        public ClientPropertyCollection GetClientPropertyStore(string userProfileName)
        {
            // The store is keyed by the registered client's name, so each registered client sees
            // only its own properties. Throws before Register.
            return _interactionManager.UserProfileManager.GetUserProfile(userProfileName).GetClientPropertyStore(_clientApp.ClientName);
        }

        /// <summary>
        /// Sets the client propertey store for the specified user profile for the current client.
        /// </summary>
        /// <param name="userProfileName">the user profile name to set the client propertey store for</param>
        /// <param name="properties">The client propertey store (a dynamic property collection that survived the client and the service)</param>
        public void UpdateClientPropertyStore(string userProfileName, ClientPropertyCollection properties)
        {
            // Replaces the whole property store for this client in the profile, ignoring the
            // previous contents.
            _interactionManager.UserProfileManager.UpdateUserProfileClientPropertyStore(userProfileName, _clientApp.ClientName, foo => properties);
        }

        /// <summary>
        /// Gets current interaction point.
        /// </summary>
        public Point CurrentCoordinate
        {
            get { return _interactionManager.CurrentCoordinate; }
        }

        /// <summary>
        /// Gets a value indicating whether eye tracker connection is established between the server and tracking device.
        /// </summary>
        /// <returns><code>true</code> if connected, <code>false</code> otherwise.</returns>
        public bool IsEyeTrackerConnected
        {
            get { return _eyeTrackerManager.IsConnected; }
        }

        /// <summary>
        /// Gets or sets the current culture used for localization
        /// </summary>
        public string CurrentCulture
        {
            get { return _tecServer.CurrentCulture.Name; }
            // A culture name that CultureInfo does not recognise throws CultureNotFoundException,
            // and the current culture stays as it was.
            set { _tecServer.CurrentCulture = new CultureInfo(value); }
        }


        #region Keyboard

        /// <summary>
        /// A null dock value is passed through unchanged to the keyboard manager.
        /// </summary>
        public void ShowKeyboard(WindowsControlKeyboardDockSide? dock, bool enterCloses)
        {
            _keyboardManager.ShowKeyboard(dock, enterCloses);
        }


        public void HideKeyboard()
        {
            _keyboardManager.HideKeyboard();
        }


        #endregion
    }
}
