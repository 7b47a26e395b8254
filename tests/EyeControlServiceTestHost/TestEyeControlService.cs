// Test helper: an in-process eye control service holding user profiles, client settings and
// the subscriptions of its one client, whose callback it is given; it refuses every
// authorization code, and once stopped it fails every call as a lost connection does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceBase;
using Tobii.QuavaRia.Common.ServiceContracts;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Tests
{
    public class TestEyeControlService : IEyeControlService
    {
        private readonly IEyeControlServiceCallback _callback;
        private readonly List<string> _clients = new List<string>();
        private InteractionMode _interactionMode = InteractionMode.Active;
        private string _currentUserProfileName = "Default";

        public TestEyeControlService(IEyeControlServiceCallback callback)
        {
            Check();
            _callback = callback;
            Profiles = new Dictionary<string, UserProfile> { { "Default", new UserProfile() } };
            ClientInteractionSettings = new Dictionary<string, InteractionSettings>();
            ClientSettingsByName = new Dictionary<string, ClientSettings>();
            PublicClients = new List<string>();
            Subscriptions = new HashSet<EyeControlServiceEventId>();
            ServerSettings = new ServerSettings();
        }

        public IEyeControlServiceCallback Callback { get; private set; }
        public bool IsStopped { get; set; }
        public Dictionary<string, UserProfile> Profiles { get; private set; }
        public Dictionary<string, InteractionSettings> ClientInteractionSettings { get; private set; }
        public Dictionary<string, ClientSettings> ClientSettingsByName { get; private set; }
        public List<string> PublicClients { get; private set; }
        public HashSet<EyeControlServiceEventId> Subscriptions { get; private set; }
        public ServerSettings ServerSettings { get; private set; }

        private void Check()
        {
            if (IsStopped)
            {
                throw new CommunicationObjectAbortedException("The service has stopped.");
            }
        }

        /// <summary>
        /// Sends the event to the client when it subscribed to it, as the server does.
        /// </summary>
        public void Fire(EyeControlServiceEventId eventId, params object[] args)
        {
            Check();
            if (Callback != null && Subscriptions.Contains(eventId))
            {
                Callback.OnEvent(eventId, args);
            }
        }

        public void Register(int processId, string clientName, string authorizationCode)
        {
            Check();
            // Like the server's licence check, no authorization code is accepted here.
            if (!string.IsNullOrEmpty(authorizationCode))
            {
                throw new FaultException<ServiceFaultDescriptor>(
                    new ServiceFaultDescriptor("Authorization code invalid.", ServiceFault.AuthorizationCodeInvalid));
            }
            Callback = _callback;
            _clients.Add(clientName);
        }

        public void Subscribe(EyeControlServiceEventId eventId)
        {
            Check();
            Subscriptions.Add(eventId);
        }

        public void Unsubscribe(EyeControlServiceEventId eventId)
        {
            Check();
            Subscriptions.Remove(eventId);
        }

        public ReadOnlyCollection<string> RegisteredClients
        {
            get { Check(); return _clients.ToList().AsReadOnly(); }
        }

        public ReadOnlyCollection<string> PubliclyVisibleClients
        {
            get { Check(); return PublicClients.AsReadOnly(); }
        }

        public void SetOffWindowProcessingMode(bool enabled)
        {
            throw new NotSupportedException();
        }

        public void ShowLicenseManager(bool showActivationKey)
        {
            throw new NotSupportedException();
        }

        public void BringWindowToTop()
        {
            throw new NotSupportedException();
        }

        public InteractionMode InteractionMode
        {
            get { Check(); return _interactionMode; }
            set
            {
                Check();
                _interactionMode = value;
                Fire(EyeControlServiceEventId.InteractionModeChanged, value);
            }
        }

        public bool IsWindowsControlEnabled
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public void ShowTrackStatus()
        {
            Check();
            IsTrackStatusVisible = true;
            Fire(EyeControlServiceEventId.TrackStatusVisibilityChanged, true);
        }

        public void ShowTrackStatusWith(TrackStatusSettings settings)
        {
            throw new NotSupportedException();
        }

        public void ShowTrackStatusAt(Point location, Size size)
        {
            throw new NotSupportedException();
        }

        public void HideTrackStatus()
        {
            Check();
            IsTrackStatusVisible = false;
            Fire(EyeControlServiceEventId.TrackStatusVisibilityChanged, false);
        }

        public bool IsTrackStatusVisible { get; private set; }

        public string CurrentCalibrationFirmwareVersion
        {
            get { throw new NotSupportedException(); }
        }

        public CalibrationSettings CalibratedWith { get; private set; }

        public void Calibrate(CalibrationSettings settings)
        {
            Check();
            CalibratedWith = settings;
        }

        public void RecalibrateWithSettings(CalibrationSettings settings, IEnumerable<Point> targetPointsForRecalibration)
        {
            throw new NotSupportedException();
        }

        public void Recalibrate(IEnumerable<Point> targetPointsForRecalibration)
        {
            throw new NotSupportedException();
        }

        public void RemoveCalibrationPoints(IEnumerable<Point> targetPointsToBeRemoved)
        {
            throw new NotSupportedException();
        }

        public CalibrationResult CurrentCalibration
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsCalibrating
        {
            get { throw new NotSupportedException(); }
        }

        public void InterruptCalibration()
        {
            throw new NotSupportedException();
        }

        public void StepCalibration()
        {
            throw new NotSupportedException();
        }

        public void SaveCalibrationToFile(string filePath)
        {
            throw new NotSupportedException();
        }

        public void LoadCalibrationFromFile(string filePath)
        {
            throw new NotSupportedException();
        }

        public void SaveCalibrationToUserProfile(string userProfileName)
        {
            throw new NotSupportedException();
        }

        public void LoadCalibrationFromUserProfile(string userProfileName)
        {
            throw new NotSupportedException();
        }

        public Eye TrackedEye
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// As the server's eye tracker manager holds it until it has read a tracker.
        /// </summary>
        public EyeTrackerInfo EyeTrackerInfo
        {
            get { Check(); return new EyeTrackerInfo(); }
        }

        public bool IsEyeTrackerAvailable
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsEyeTrackerConnected
        {
            get { Check(); return false; }
        }

        public Size CalibrationPlaneSize
        {
            get { throw new NotSupportedException(); }
        }

        public void SetCalibrationPlane(CalibPlaneParameters calibPlaneParameters)
        {
            throw new NotSupportedException();
        }

        public void ShowEyeTrackerBrowser()
        {
            throw new NotSupportedException();
        }

        public bool CanUpgradeFirmware
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsFirmwareUpgradeInProgress
        {
            get { throw new NotSupportedException(); }
        }

        public void BeginFirmwareUpgrade(string firmwareFilePath)
        {
            throw new NotSupportedException();
        }

        public ServerSettings GetServerSettings()
        {
            Check();
            return ServerSettings;
        }

        public void UpdateServerSettings(ServerSettings newServerSettings)
        {
            throw new NotSupportedException();
        }

        public ClientSettings GetClientSettings(string clientName)
        {
            Check();
            ClientSettings settings;
            return ClientSettingsByName.TryGetValue(clientName, out settings) ? settings : new ClientSettings();
        }

        public void UpdateClientSettings(string clientName, ClientSettings settings)
        {
            Check();
            ClientSettingsByName[clientName] = settings;
        }

        public ReadOnlyCollection<string> UserProfileNames
        {
            get { Check(); return Profiles.Keys.ToList().AsReadOnly(); }
        }

        public string CurrentUserProfileName
        {
            get { Check(); return _currentUserProfileName; }
            set
            {
                Check();
                GetUserProfile(value);
                _currentUserProfileName = value;
                Fire(EyeControlServiceEventId.UserProfileSwitched, value);
            }
        }

        public UserProfile CurrentUserProfile
        {
            get { Check(); return Profiles[_currentUserProfileName]; }
        }

        public UserProfile AddUserProfile(string userProfileName, string basedOnProfile)
        {
            Check();
            if (Profiles.ContainsKey(userProfileName))
            {
                throw new FaultException<ServiceFaultDescriptor>(
                    new ServiceFaultDescriptor("The user profile exists.", ServiceFault.ArgumentInvalid));
            }
            var profile = new UserProfile();
            Profiles.Add(userProfileName, profile);
            Fire(EyeControlServiceEventId.UserProfileChanged, userProfileName, UserProfileChangeType.Added);
            return profile;
        }

        public void RemoveUserProfile(string userProfileName)
        {
            Check();
            if (userProfileName == _currentUserProfileName || !Profiles.Remove(userProfileName))
            {
                throw new FaultException<ServiceFaultDescriptor>(
                    new ServiceFaultDescriptor("The user profile cannot be removed.", ServiceFault.ArgumentInvalid));
            }
            Fire(EyeControlServiceEventId.UserProfileChanged, userProfileName, UserProfileChangeType.Removed);
        }

        public UserProfile GetUserProfile(string userProfileName)
        {
            Check();
            UserProfile profile;
            if (userProfileName == null || !Profiles.TryGetValue(userProfileName, out profile))
            {
                throw new FaultException<ServiceFaultDescriptor>(
                    new ServiceFaultDescriptor("No such user profile.", ServiceFault.ArgumentInvalid));
            }
            return profile;
        }

        public void UpdateUserProfile(string userProfileName, UserProfile settings)
        {
            Check();
            GetUserProfile(userProfileName);
            Profiles[userProfileName] = settings;
            Fire(EyeControlServiceEventId.UserProfileChanged, userProfileName, UserProfileChangeType.Updated);
        }

        public InteractionSettings GetClientInteractionSettings(string userProfileName, string clientName)
        {
            Check();
            InteractionSettings settings;
            return ClientInteractionSettings.TryGetValue(userProfileName + "/" + clientName, out settings) ? settings : new InteractionSettings();
        }

        public void UpdateClientInteractionSettings(string userProfileName, string clientName, InteractionSettings settings)
        {
            Check();
            ClientInteractionSettings[userProfileName + "/" + clientName] = settings;
            Fire(EyeControlServiceEventId.ClientEyeTrackerSettingsChanged, userProfileName, clientName);
        }

        public ClientPropertyCollection GetClientPropertyStore(string userProfileName)
        {
            throw new NotSupportedException();
        }

        public void UpdateClientPropertyStore(string userProfileName, ClientPropertyCollection properties)
        {
            throw new NotSupportedException();
        }

        public Point CurrentCoordinate
        {
            get { throw new NotSupportedException(); }
        }

        public string CurrentCulture
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public void ShowKeyboard(WindowsControlKeyboardDockSide? dock, bool enterCloses)
        {
            throw new NotSupportedException();
        }

        public void HideKeyboard()
        {
            throw new NotSupportedException();
        }
    }
}
