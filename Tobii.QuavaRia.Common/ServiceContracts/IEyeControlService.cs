using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.Windows;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceBase;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common.ServiceContracts
{
    /// <summary>
    /// The eye control server's service. A client registers first, then subscribes to the
    /// events it wants (they come through IEyeControlServiceCallback.OnEvent).
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IEyeControlServiceCallback))]
    public interface IEyeControlService
    {
        /// <summary>
        /// Registers the calling client. A non-empty authorization code must be valid; it makes
        /// the client trusted.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        void Register(int processId, string clientName, string authorizationCode);

        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        void Subscribe(EyeControlServiceEventId eventId);

        [OperationContract]
        void Unsubscribe(EyeControlServiceEventId eventId);

        ReadOnlyCollection<string> RegisteredClients { [OperationContract] get; }

        ReadOnlyCollection<string> PubliclyVisibleClients { [OperationContract] get; }

        [OperationContract]
        void SetOffWindowProcessingMode(bool enabled);

        [OperationContract]
        void ShowLicenseManager(bool showActivationKey);

        [OperationContract]
        void BringWindowToTop();

        InteractionMode InteractionMode { [OperationContract] get; [OperationContract] set; }

        bool IsWindowsControlEnabled { [OperationContract] get; [OperationContract] set; }

        [OperationContract]
        void ShowTrackStatus();

        [OperationContract]
        void ShowTrackStatusWith(TrackStatusSettings settings);

        [OperationContract]
        void ShowTrackStatusAt(Point location, Size size);

        [OperationContract]
        void HideTrackStatus();

        bool IsTrackStatusVisible { [OperationContract] get; }

        string CurrentCalibrationFirmwareVersion { [OperationContract] get; }

        [OperationContract]
        void Calibrate(CalibrationSettings settings);

        [OperationContract]
        void RecalibrateWithSettings(CalibrationSettings settings, IEnumerable<Point> targetPointsForRecalibration);

        [OperationContract]
        void Recalibrate(IEnumerable<Point> targetPointsForRecalibration);

        [OperationContract]
        void RemoveCalibrationPoints(IEnumerable<Point> targetPointsToBeRemoved);

        CalibrationResult CurrentCalibration { [OperationContract] get; }

        bool IsCalibrating { [OperationContract] get; }

        [OperationContract]
        void InterruptCalibration();

        [OperationContract]
        void StepCalibration();

        [OperationContract]
        void SaveCalibrationToFile(string filePath);

        [OperationContract]
        void LoadCalibrationFromFile(string filePath);

        [OperationContract]
        void SaveCalibrationToUserProfile(string userProfileName);

        [OperationContract]
        void LoadCalibrationFromUserProfile(string userProfileName);

        Eye TrackedEye { [OperationContract] get; }

        EyeTrackerInfo EyeTrackerInfo { [OperationContract] get; }

        bool IsEyeTrackerAvailable { [OperationContract] get; }

        bool IsEyeTrackerConnected { [OperationContract] get; }

        Size CalibrationPlaneSize { [OperationContract] get; }

        [OperationContract]
        void SetCalibrationPlane(CalibPlaneParameters calibPlaneParameters);

        [OperationContract]
        void ShowEyeTrackerBrowser();

        bool CanUpgradeFirmware { [OperationContract] get; }

        bool IsFirmwareUpgradeInProgress { [OperationContract] get; }

        [OperationContract]
        void BeginFirmwareUpgrade(string firmwareFilePath);

        [OperationContract]
        ServerSettings GetServerSettings();

        [OperationContract]
        void UpdateServerSettings(ServerSettings newServerSettings);

        [OperationContract]
        ClientSettings GetClientSettings(string clientName);

        [OperationContract]
        void UpdateClientSettings(string clientName, ClientSettings settings);

        ReadOnlyCollection<string> UserProfileNames { [OperationContract] get; }

        string CurrentUserProfileName
        {
            [OperationContract] get;
            [OperationContract] [FaultContract(typeof(ServiceFaultDescriptor))] set;
        }

        UserProfile CurrentUserProfile { [OperationContract] get; }

        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        UserProfile AddUserProfile(string userProfileName, string basedOnProfile);

        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        void RemoveUserProfile(string userProfileName);

        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        UserProfile GetUserProfile(string userProfileName);

        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        void UpdateUserProfile(string userProfileName, UserProfile settings);

        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        InteractionSettings GetClientInteractionSettings(string userProfileName, string clientName);

        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        void UpdateClientInteractionSettings(string userProfileName, string clientName, InteractionSettings settings);

        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        ClientPropertyCollection GetClientPropertyStore(string userProfileName);

        [OperationContract]
        [FaultContract(typeof(ServiceFaultDescriptor))]
        void UpdateClientPropertyStore(string userProfileName, ClientPropertyCollection properties);

        /// <summary>
        /// The current gaze coordinate; trusted clients only.
        /// </summary>
        Point CurrentCoordinate { [OperationContract] [FaultContract(typeof(ServiceFaultDescriptor))] get; }

        string CurrentCulture { [OperationContract] get; [OperationContract] set; }

        [OperationContract]
        void ShowKeyboard(WindowsControlKeyboardDockSide? dock, bool enterCloses);

        [OperationContract]
        void HideKeyboard();
    }
}
