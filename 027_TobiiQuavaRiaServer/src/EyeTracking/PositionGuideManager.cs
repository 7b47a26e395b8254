/*
 * Shows and hides a positioning guide for the current user profile, feeding it gaze samples from
 * the eye tracker manager through the nested PositionDataProvider adapter. On builds the guide
 * once from the profile's padding, location and always-visible settings plus the tracker's near
 * and far box distances. Off writes the guide's window location back to the profile, then disposes
 * the guide, drops the info-changed subscription and detaches the provider. While the guide
 * exists, every tracker info change recomputes the optimal box. The profile object is fetched in
 * On, and every settings-derived property dereferences it, so those properties are valid only
 * after On.
 */
using System;
using System.Windows;
using Tobii.EyeTracking;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PositioningGuide;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class PositionGuideManager : IOnOff, IDisposable
    {
        private readonly IEyeTrackerManager _eyeTrackerManager;
        private readonly IManageUserProfileCollection _userProfileManager;
        /// <summary>
        /// Non-null exactly while the guide is on; InitPositionGuide and the teardown methods use
        /// it as the on/off flag.
        /// </summary>
        private PositioningGuide.PositioningGuide _positioningGuide;
        private IManageUserProfile _currentUserProfile;
        /// <summary>
        /// Kept so DestroyPositionGuide can unsubscribe the provider and close its client events.
        /// </summary>
        private PositionDataProvider _dataProvider;

        public PositionGuideManager(IEyeTrackerManager eyeTrackerManager, IManageUserProfileCollection userProfileManager)
        {
            _eyeTrackerManager = eyeTrackerManager;
            _userProfileManager = userProfileManager;
        }

        /// <summary>
        /// Calling On again while already on does nothing, because InitPositionGuide only acts when
        /// no guide exists.
        /// </summary>
        public void On()
        {
            InitPositionGuide();
        }

        public void Off()
        {
            // Saving must come first, because it reads the guide's window location and
            // DestroyPositionGuide nulls the guide.
            SaveUserPositioningGuideLocation();
            DestroyPositionGuide();
        }

        /// <summary>
        /// Disposes the guide without saving its location, then runs DestroyPositionGuide, whose
        /// guide branch is skipped but which still unsubscribes and detaches the provider.
        /// </summary>
        public void Dispose()
        {
            if (_positioningGuide != null)
            {
                _positioningGuide.Dispose();
                _positioningGuide = null;
            }
            DestroyPositionGuide();
        }

        /// <summary>
        /// Rebuilt on every read, so each tracker info change picks up fresh Far
        /// (DistanceToFarLimitOfBox) and Near (DynamicMinDistance) values next to the profile's
        /// four padding percentages.
        /// </summary>
        private OptimalPositionBoxLimits OptimalPositionBoxLimits
        {
            get
            {
                var settings = _currentUserProfile.GetSettings().SystemUserPositionGuideSettings;
                var limitBox = new OptimalPositionBoxLimits(settings.OptimalBoxLeftPaddingPercentage,
                                                            settings.OptimalBoxRightPaddingPercentage,
                                                            settings.OptimalBoxTopPaddingPercentage,
                                                            settings.OptimalBoxBottomPaddingPercentage);
                limitBox.Far = _eyeTrackerManager.EyeTrackerInfo.DistanceToFarLimitOfBox;
                limitBox.Near = _eyeTrackerManager.EyeTrackerInfo.DynamicMinDistance;
                return limitBox;
            }
        }

        private Point PositioningGuideLocation
        {
            get { return _currentUserProfile.GetSettings().SystemUserPositionGuideSettings.Location; }
        }

        private bool PositioningGuideAlwaysVisible
        {
            get { return _currentUserProfile.GetSettings().SystemUserPositionGuideSettings.AlwaysVisible; }
        }

        private void InitPositionGuide()
        {
            if (_positioningGuide == null)
            {
                // The profile is captured once per On; later switches of the current profile are
                // not seen until the guide is rebuilt.
                _currentUserProfile = _userProfileManager.GetCurrentUserProfile();

                // The position guide will nog get any new data if we don't do it like this.
                _eyeTrackerManager.EyeTrackerInfoChanged += OnEyeTrackerInfoChanged;
                // The same provider goes into the field, for later detaching, and to the guide's
                // constructor.
                var dataProvider = _dataProvider = new PositionDataProvider(_eyeTrackerManager);
                // AllowPositionGuideToShowItself is passed as a method group, so the guide can
                // check calibration state whenever it needs to, instead of receiving a single
                // value.
                _positioningGuide = new PositioningGuide.PositioningGuide(dataProvider,
                                                                          dataProvider.ClientEvents,
                                                                          AllowPositionGuideToShowItself,
                                                                          OptimalPositionBoxLimits,
                                                                          PositioningGuideLocation,
                                                                          PositioningGuideAlwaysVisible);
            }
        }

        private void OnEyeTrackerInfoChanged(object sender, EyeTrackerInfoEventArgs e)
        {
            // Guards against info changes that arrive while the guide is off.
            if (_positioningGuide != null)
            {
                _positioningGuide.OptimalLimitBox = OptimalPositionBoxLimits;
            }
        }

        /// <summary>
        /// Each step is null-guarded and removing a handler that is not attached is a no-op in C#,
        /// so repeated calls from Off and Dispose are harmless.
        /// </summary>
        private void DestroyPositionGuide()
        {
            if (_positioningGuide != null)
            {
                _positioningGuide.Dispose();
                _positioningGuide = null;
            }

            if (_eyeTrackerManager != null) 
            {
                _eyeTrackerManager.EyeTrackerInfoChanged -= OnEyeTrackerInfoChanged;
            }

            if (_dataProvider != null)
            {
                _dataProvider.Detach();
                _dataProvider = null;
            }
        }

        /// <summary>
        /// Keeps the guide from showing itself while a calibration is running.
        /// </summary>
        private bool AllowPositionGuideToShowItself()
        {
            return !_eyeTrackerManager.IsCalibrating;
        }

        private void SaveUserPositioningGuideLocation()
        {
            if (_positioningGuide != null)
            {
                // Nothing is saved unless the guide reports a window position and a profile was
                // captured.
                if (_positioningGuide.WindowLocation.HasValue && _currentUserProfile != null)
                {
                    // Writes through the profile manager, keyed by profile name, with a function
                    // that sets only the location and returns the same settings object.
                    _userProfileManager.UpdateUserProfileSettings(_currentUserProfile.Name,
                                                                  currentSettings =>
                                                                  {
                                                                      currentSettings.SystemUserPositionGuideSettings.Location =
                                                                          _positioningGuide.WindowLocation.Value;
                                                                      return currentSettings;
                                                                  });
                }
            }
        }

        /// <summary>
        /// This class adapts the existing data in the EyeTrackerManager for the PositionGuide.
        /// It hides the details of data retrieval from an outside interface.
        /// </summary>
        private class PositionDataProvider : IDataProvider
        {
            private readonly IEyeTrackerManager _manager;

            /// <summary>
            /// Subscribes to gaze and info events and builds the first ClientEvents from the
            /// manager's proxy; Detach undoes all three.
            /// </summary>
            public PositionDataProvider(IEyeTrackerManager manager)
            {
                _manager = manager;
                _manager.GazeDataReceived += ManagerOnGazeDataReceived;
                _manager.EyeTrackerInfoChanged += ManagerOnEyeTrackerInfoChanged;
                UpdateClientEventsProvider(_manager.DranemexProxy);
            }

            public void Detach()
            {
                _manager.GazeDataReceived -= ManagerOnGazeDataReceived;
                _manager.EyeTrackerInfoChanged -= ManagerOnEyeTrackerInfoChanged;
                ClientEvents.Close();
            }

            private void ManagerOnEyeTrackerInfoChanged(object sender, EyeTrackerInfoEventArgs e)
            {
                // ClientEvents is rebuilt only when at least one of product name, serial number or
                // friendly name is present; info with all three empty leaves it alone.
                if (!string.IsNullOrEmpty(e.Info.ProductName)
                    || !string.IsNullOrEmpty(e.Info.SerialNumber)
                    || !string.IsNullOrEmpty(e.Info.FriendlyName))
                {
                    UpdateClientEventsProvider(_manager.DranemexProxy);
                }
            }

            private void UpdateClientEventsProvider(IDranemexClientEvents dranemexClientEvents) 
            {
                // On the first call from the constructor there is nothing to close yet.
                if (ClientEvents != null)
                {
                    ClientEvents.Close();
                }
                ClientEvents = new Interaction.Engines.EyeTracking.ExtrapolatedDataProvider(dranemexClientEvents);
            }

            public event EventHandler<NewDataEventArgs> NewData;
            public Interaction.Engines.EyeTracking.ExtrapolatedDataProvider ClientEvents { get; private set; }

            private bool IsInvalidNumber(double value)
            {
                // Any value within 0.01 of -1 counts as invalid: -0.995 is invalid, -0.98 is
                // valid.
                return Math.Abs(value - (-1)) < 0.01;
            }

            private bool IsInvalidDistanceNumber(double value)
            {
                // Distances within 0.01 of zero are invalid too, besides the -1 marker.
                return IsInvalidNumber(value) || Math.Abs(value) < 0.01;
            }

            /// <summary>
            /// Returns the value unchanged and sets its weight to 0 for an invalid distance or 1
            /// otherwise.
            /// </summary>
            private double CalcDistanceWeight(out uint w, double value)
            {
                if (IsInvalidDistanceNumber(value))
                    w = 0;
                else
                    w = 1;
                return value;
            }

            /// <summary>
            /// Valid needs at least one valid X, one valid Y and one valid distance. An invalid
            /// coordinate gets deviation 1.0, so a valid eye wins: left X 0.4 and right X -1 give
            /// 0.1 against 1.0, so X is 0.4. Ties pick the right eye. Distances 600 and 620 average
            /// to 610. Left 600 with right 0 gives weight 0 to the right eye, so the result is 600.
            /// When both weights are zero, Distance is not assigned.
            /// </summary>
            private NewDataEventArgs ToNewDataEventArgs(IGazeDataItem data)
            {
                var newDataEventArgs = new NewDataEventArgs();

                var leftEyeXIsValid = !IsInvalidNumber(data.CameraLeftEye.X);
                var rightEyeXIsValid = !IsInvalidNumber(data.CameraRightEye.X);
                var leftEyeYIsValid = !IsInvalidNumber(data.CameraLeftEye.Y);
                var rightEyeYIsValid = !IsInvalidNumber(data.CameraRightEye.Y);
                uint wleft, wright;
                var left = CalcDistanceWeight(out wleft, data.DistanceLeftEye);
                var right = CalcDistanceWeight(out wright, data.DistanceRightEye);

                // Check if there is any valid data at all:
                newDataEventArgs.Valid = (leftEyeXIsValid || rightEyeXIsValid) && (leftEyeYIsValid || rightEyeYIsValid) && ((wleft + wright) != 0);

                var dl = leftEyeXIsValid ? Math.Abs(0.5 - data.CameraLeftEye.X) : 1.0;
                var dr = rightEyeXIsValid ? Math.Abs(0.5 - data.CameraRightEye.X) : 1.0;

                var du = leftEyeYIsValid ? Math.Abs(0.5 - data.CameraLeftEye.Y) : 1.0;
                var dd = rightEyeYIsValid ? Math.Abs(0.5 - data.CameraRightEye.Y) : 1.0;
                
                // Select the eye closest to the middle of the screen:
                newDataEventArgs.X = dl < dr ? data.CameraLeftEye.X : data.CameraRightEye.X;
                newDataEventArgs.Y = du < dd ? data.CameraLeftEye.Y : data.CameraRightEye.Y;

                if (wleft + wright > 0) // Use weighted average.
                {
                    newDataEventArgs.Distance = (left * wleft + right * wright) / (wleft + wright);
                }
                return newDataEventArgs;
            }

            private void ManagerOnGazeDataReceived(object sender, QuavaRia.Common.Data.GazeDataEventArgs gazeDataEventArgs)
            {
                // Every gaze sample from the manager is converted and raised immediately.
                RaiseNewData(ToNewDataEventArgs(gazeDataEventArgs.Data));
            }

            private void RaiseNewData(NewDataEventArgs args)
            {
                // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
                // between the check and the call.
                var eventHandler = NewData;
                if (eventHandler != null)
                {
                    eventHandler(this, args);
                }
            }
        }
    }
}
