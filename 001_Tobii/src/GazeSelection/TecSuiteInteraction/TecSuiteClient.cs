/*
 * Bridges the static QuavaRia client API to the application's eye tracking interfaces.
 * TryInitialize starts the client once per process and wires its events. After that, handlers
 * translate SDK gaze samples, profile changes, interaction mode changes, connection changes and
 * shutdown notices into this class's events. Several members check the static initialized flag and
 * do nothing or return defaults until TryInitialize succeeds. IsEnabled adds or removes the gaze
 * subscription at runtime, and Dispose unwires the handlers and closes the client. Per-eye
 * tracking answers are read lazily from the current user profile and reset whenever the profile
 * changes or is switched.
 */
namespace Tobii.GazeSelection.TecSuiteInteraction
{
    using System;
    using System.ServiceModel;
    using System.Windows;
    using Common.DisplayAreaHandling;
    using Common.EyeTracking;
    using Common.LowLevelHooks;
    using Common.SecureDesktop;
    using ZalreRia.SharedComponents.Logging;
    using ZalreRia.SharedComponents.Extensions;
    using ZalreRia.SharedComponents.Utilities;
    using Client = Tobii.QuavaRia.Client;

    /// <summary>
    /// Wraps the QUAVARIA client: initialization, gaze forwarding, user profile, calibration,
    /// connection and pause/block state. Initialization state is static and so shared by all
    /// instances in the process.
    /// </summary>
    public class TecSuiteClient : DisposableBase, IEyeTrackingEngineClient, IEyeTrackingDeviceStatusProvider
    {
        /// <summary>
        /// Static, so a second instance sees the client as already initialized and its
        /// TryInitialize returns true at once. Dispose of any instance clears the flag for all of
        /// them.
        /// </summary>
        private static bool isTecClientInitialized;

        /// <summary>
        /// Read once at construction. The first read of the property performs the assembly load.
        /// </summary>
        private readonly bool _isTecClientAssemblyLoaded;

        private readonly TecSuiteInteractionModeControl _interactionModeControl;

        private readonly DisplayPlaneProvider _calibrationPlaneProvider = new DisplayPlaneProvider();

        private ISecureDesktopWrapper _secureDesktopWrapper;

        /// <summary>
        /// Null means not yet read from the profile. Both profile handlers reset it to null.
        /// </summary>
        private bool? _isTrackingLeftEye;

        private bool? _isTrackingRightEye;

        private bool _isEnabled;

        public TecSuiteClient(
            ILowLevelHooksWrapper tecSuiteHooksWrapper)
        {
            LowLevelHooksWrapper = tecSuiteHooksWrapper;
            this._interactionModeControl = new TecSuiteInteractionModeControl();
            this._isTecClientAssemblyLoaded = TecSuiteAssemblyInfo.IsTecClientAssemblyLoaded;
        }

        #region IEyeTrackingEngineClient Members

        public event EventHandler<ClientShutdownRequestedEventArgs> ClientShutdownRequested;

        public event EventHandler<ClientIsEnabledChangedEventArgs> ClientIsEnabledChanged;

        public event EventHandler<CurrentUserNameChangedEventArgs> CurrentUserNameChanged;

        public event EventHandler<RawGazeCoordinateEventArgs> RawGazeData;

        public event EventHandler<EyeTrackerConnectedChangedEventArgs> EyeTrackerConnectedChanged;

        public bool IsTopmostConfigurationActive
        {
            get
            {
                try
                {
                    if (isTecClientInitialized)
                    {
                        // Calibration in progress counts as an active topmost configuration.
                        // Before initialization the property returns false.
                        return Client.Calibration.IsCalibrating;
                    }
                }
                catch (CommunicationException ex)
                {
                    Log.ErrorLogarithmic("Communication error while calling IsTopmostConfigurationActive, handle error to avoid crash NESDK-1278.", ex);
                }
                catch (TimeoutException ex)
                {
                    Log.ErrorLogarithmic("Timeout while calling IsTopmostConfigurationActive, handle error to avoid crash NESDK-1296.", ex);
                }
                catch (Client.QuavaRiaException ex)
                {
                   // Only a QuavaRia exception that wraps EndpointNotFoundException is logged and
                   // turned into false. Any other QuavaRia exception reaches the caller.
                   if (ex.InnerException != null && ex.InnerException is EndpointNotFoundException)
                   {
                       Log.ErrorLogarithmic($"{typeof(EndpointNotFoundException).Name} when calling IsTopmostConfigurationActive, the server might have crashed or been killed", ex);
                   }
                   else
                   {
                       throw;
                   }
                }

                return false;
            }
        }

        public bool IsInitialized
        {
            get { return isTecClientInitialized; }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                // Setting the current value does nothing and raises no event.
                if (value != _isEnabled)
                {
                    // Before initialization only the flag changes and the event is raised.
                    // TryInitialize later subscribes and sets _isEnabled to true regardless of the
                    // flag.
                    if (isTecClientInitialized)
                    {
                        if (value)
                        {
                            Client.Interaction.Gaze.RawGazeData += RawGazeDataHandler;
                        }
                        else
                        {
                            Client.Interaction.Gaze.RawGazeData -= RawGazeDataHandler;
                        }
                    }
  
                    _isEnabled = value;
                    ClientIsEnabledChanged.Raise(this, new ClientIsEnabledChangedEventArgs(_isEnabled));
                }
            }
        }

        public bool IsGlobalPauseActive
        {
            get
            {
                return Client.TecClient.InteractionMode == Client.InteractionMode.Paused;
            }

            set
            {
                // Setting false writes Enabled, including when the mode was Blocked.
                Client.TecClient.InteractionMode = value ? Client.InteractionMode.Paused : Client.InteractionMode.Enabled;
            }
        }

        public bool IsEyeTrackerConnected => Client.EyeTracker.IsConnected;

        public EyeControlInteractionMode EyeControlInteractionMode { get; private set; }

        public ILowLevelHooksWrapper LowLevelHooksWrapper { get; private set; }

        public ISecureDesktopWrapper SecureDesktopWrapper
        {
            get
            {
                // Created lazily on first access. Dispose disposes it only if it was created.
                if (_secureDesktopWrapper == null)
                {
                    _secureDesktopWrapper = new TecSuiteSecureDesktopWrapper();
                }

                return _secureDesktopWrapper;
            }
        }

        public bool IsTrackingLeftEye
        {
            get
            {
                if (!_isTrackingLeftEye.HasValue)
                {
                    var trackedEye = Client.Settings.CurrentUser.GetProfile().TrackedEye;
                    // Both or Left means the left eye is tracked. The answer is stored until the
                    // profile changes or is switched.
                    _isTrackingLeftEye = trackedEye == Client.TrackedEye.Both || trackedEye == Client.TrackedEye.Left;
                }

                return _isTrackingLeftEye == true;
            }
        }

        public bool IsTrackingRightEye
        {
            get
            {
                if (!_isTrackingRightEye.HasValue)
                {
                    var trackedEye = Client.Settings.CurrentUser.GetProfile().TrackedEye;
                    // Both or Right means the right eye is tracked. Any call that finds the field
                    // null reads the profile here.
                    return trackedEye == Client.TrackedEye.Both || trackedEye == Client.TrackedEye.Right;
                }

                return _isTrackingRightEye == true;
            }
        }

        public IDisplayPlaneProvider CalibrationPlaneProvider
        {
            get { return _calibrationPlaneProvider; }
        }

        public IDisplaySetupStateProvider DisplaySetupStateProvider
        {
            // Not supported by TecSuite
            get { return null; }
        }

        public string CurrentUserName
        {
            get
            {
                try
                {
                    // Returns null, instead of throwing, when there is no current user or the SDK
                    // object has been disposed.
                    if (Client.Settings.CurrentUser == null)
                    {
                        return null;
                    }

                    return Client.Settings.CurrentUser.Name;
                }
                catch (ObjectDisposedException e)
                {
                    Log.Error("Could not get the current user name.", e);
                    return null;
                }
            }
        }

        public Window RegionInteractionFeedbackWindowParent
        {
            // Not supported by TecSuite
            get
            {
                return null;
            }

            set
            {
            }
        }

        public bool TryInitialize()
        {
            // A missing client assembly throws. An SDK init failure below returns false and leaves
            // the static flag unset, so a later call runs Init again.
            if (!_isTecClientAssemblyLoaded)
            {
                throw new InvalidOperationException("Tec client assembly has not been loaded, cannot be initialized.");
            }

            if (isTecClientInitialized)
            {
                return true;
            }

            try
            {
                Client.TecClient.Init("Tobii Gaze Selection", "YOUR_QUAVARIA_LICENSE_KEY");
            }
            catch (Client.QuavaRiaException exception)
            {
                Log.Debug("Could not initialize Tobii Eye Control", exception);
                return false;
            }

            // A client that starts in Blocked mode is switched to Enabled before the mode is
            // mirrored below.
            if (Client.TecClient.InteractionMode == Client.InteractionMode.Blocked)
            {
                Client.TecClient.InteractionMode = Client.InteractionMode.Enabled;
            }

            Client.TecClient.ServerIsShuttingDown += ServerIsShuttingDownHandler;
            Client.Settings.CurrentUser.UserProfileChanged += CurrentUserOnUserProfileChanged;
            Client.Settings.CurrentUser.UserProfileSwitched += CurrentUserOnUserProfileSwitched;

            var currentSettings = Client.Settings.CurrentClient.GetSettings();
            
            // The client is made not publicly visible. Settings are written back only when the
            // value actually changes.
            if (currentSettings.PubliclyVisible)
            {
                currentSettings.PubliclyVisible = false;
                Client.Settings.CurrentClient.UpdateSettings(currentSettings);
            }

            // The current mode is mirrored before subscribing to changes, so
            // EyeControlInteractionMode is set even if no change event ever arrives.
            this.UpdateEyeTrackingInteractionMode(Client.TecClient.InteractionMode);
            Client.TecClient.InteractionModeChanged += InteractionModeChangedHandler;
            Client.Interaction.Gaze.RawGazeData += RawGazeDataHandler;
            // Assigned directly, so no ClientIsEnabledChanged is raised for the subscription made
            // just above.
            _isEnabled = true;
            _calibrationPlaneProvider.UpdateSize(Client.EyeTracker.CalibrationPlaneSize);
            Client.EyeTracker.CalibrationPlaneSizeChanged += OnCalibrationPlaneSizeChanged;
            Client.EyeTracker.ConnectionStateChanged += OnConnectionStateChanged;
            // Set last, so an exception from any step above leaves the flag false.
            isTecClientInitialized = true;

            return true;
        }

        public void Sleep()
        {
        }

        public void Wake()
        {
        }

        public void Calibrate()
        {
            if (isTecClientInitialized)
            {
                // Calibration uses the calibration settings from the current user's profile.
                Client.Calibration.Calibrate(Client.Settings.CurrentUser.GetProfile().CalibrationSettings);
            }
        }

        public void BlockInteraction()
        {
            if (isTecClientInitialized)
            {
                _interactionModeControl.BlockInteraction();
            }
        }

        public void UnblockInteraction()
        {
            if (isTecClientInitialized)
            {
                _interactionModeControl.UnblockInteraction();
            }
        }

        #endregion

        #region Protected Methods

        protected virtual void OnTecSuiteServerClosing(EventArgs e)
        {
            // Copying the delegate keeps a concurrent unsubscribe from nulling it between the
            // check and the call.
            EventHandler<ClientShutdownRequestedEventArgs> eyeClientShutdownRequest = ClientShutdownRequested;
            if (eyeClientShutdownRequest != null)
            {
                eyeClientShutdownRequest(this, new ClientShutdownRequestedEventArgs());
            }
        }

        protected virtual void OnCalibrationPlaneSizeChanged(object sender, Client.CalibrationPlaneSizeChangedEventArgs args)
        {
            _calibrationPlaneProvider.UpdateSize(args.Size);
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                // Handlers are removed and interaction unblocked before Close so the SDK is still
                // reachable for them; after any SDK error, Close is still attempted and the static
                // flag is cleared.
                if (isTecClientInitialized)
                {
                    try
                    {
                        Client.EyeTracker.CalibrationPlaneSizeChanged -= OnCalibrationPlaneSizeChanged;
                        Client.EyeTracker.ConnectionStateChanged -= OnConnectionStateChanged;
                        Client.Interaction.Gaze.RawGazeData -= RawGazeDataHandler;
                        Client.TecClient.ServerIsShuttingDown -= ServerIsShuttingDownHandler;
                        Client.Settings.CurrentUser.UserProfileChanged -= CurrentUserOnUserProfileChanged;
                        Client.Settings.CurrentUser.UserProfileSwitched -= CurrentUserOnUserProfileSwitched;
                        this.UnblockInteraction();
                        Client.TecClient.InteractionModeChanged -= InteractionModeChangedHandler;
                        Client.TecClient.Close();
                        isTecClientInitialized = false;
                    }
                    catch (Client.QuavaRiaException ex)
                    {
                        Log.Error("Error while disposing the Tec client.", ex);
                        try
                        {
                            Client.TecClient.Close();
                        }
                        catch (Client.QuavaRiaException closeException)
                        {
                            Log.Error("Could not close the Tec client.", closeException);
                        }

                        isTecClientInitialized = false;
                    }
                }

                if (_secureDesktopWrapper != null)
                {
                    _secureDesktopWrapper.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads IsEyeTrackerConnected again instead of using the event args, so subscribers get
        /// the SDK's state at the moment the event is raised.
        /// </summary>
        private void OnConnectionStateChanged(object sender, Client.ConnectionStateChangedEventArgs eventArgs)
        {
            EyeTrackerConnectedChanged.Raise(this, new EyeTrackerConnectedChangedEventArgs(IsEyeTrackerConnected));
        }

        #endregion

        #region TecClient handlers

        private void UpdateEyeTrackingInteractionMode(Client.InteractionMode interactionMode)
        {
            switch (interactionMode)
            {
                case Client.InteractionMode.Enabled:
                    EyeControlInteractionMode = EyeControlInteractionMode.Enabled;
                    break;
                case Client.InteractionMode.Blocked:
                    EyeControlInteractionMode = EyeControlInteractionMode.Blocked;
                    break;
                case Client.InteractionMode.Paused:
                    EyeControlInteractionMode = EyeControlInteractionMode.Paused;
                    break;
                // Any other SDK mode is treated as Enabled.
                default:
                    EyeControlInteractionMode = EyeControlInteractionMode.Enabled;
                    break;
            }
        }

        private void InteractionModeChangedHandler(object sender, Client.InteractionModeChangedEventArgs e)
        {
            this.UpdateEyeTrackingInteractionMode(e.InteractionMode);
        }

        private void RawGazeDataHandler(object sender, Client.Interaction.RawGazeDataEventArgs e)
        {
            // Samples are converted only when someone listens. The SDK's sender is passed on, not
            // this instance.
            if (this.RawGazeData != null)
            {
                // The gaze point is the SDK's average eye gaze position. Each eye's camera
                // position and distance come from the same SDK value. Validity goes through
                // ToLocalRepresentation, which throws on unmapped values.
                var eyeCoordinates = new RawGazeCoordinateEventArgs
                {
                    CameraLeftEye = new Point(e.CameraLeftEye.X, e.CameraLeftEye.Y),
                    CameraRightEye = new Point(e.CameraRightEye.X, e.CameraRightEye.Y),
                    GazePointData = new Point(e.AverageEyeGazePosition.X, e.AverageEyeGazePosition.Y),
                    DistanceLeftEye = e.CameraLeftEye.Distance,
                    DistanceRightEye = e.CameraRightEye.Distance,
                    ValidityLeftEye = e.ValidityLeftEye.ToLocalRepresentation(),
                    ValidityRightEye = e.ValidityRightEye.ToLocalRepresentation()
                };

                this.RawGazeData(sender, eyeCoordinates);
            }
        }

        #endregion

        #region Private Methods

        private void ServerIsShuttingDownHandler(object sender, EventArgs e)
        {
            OnTecSuiteServerClosing(e);
        }

        private void CurrentUserOnUserProfileSwitched(object sender, Client.UserProfileSwitchedEventArgs userProfileSwitchedEventArgs)
        {
            // Clearing the stored flags makes the next tracking query read the new profile.
            _isTrackingLeftEye = null;
            _isTrackingRightEye = null;
            CurrentUserNameChanged.Raise(this, new CurrentUserNameChangedEventArgs(userProfileSwitchedEventArgs.CurrentUserProfileName));
        }

        private void CurrentUserOnUserProfileChanged(object sender, Client.UserProfileChangedEventArgs userProfileChangedEventArgs)
        {
            _isTrackingLeftEye = null;
            _isTrackingRightEye = null;
            CurrentUserNameChanged.Raise(this, new CurrentUserNameChangedEventArgs(userProfileChangedEventArgs.UserProfileName));
        }
        #endregion
    }
}
