using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.ServiceContracts
{
    /// <summary>
    /// Events a client of the eye control service can subscribe to. The comment of each id
    /// tells the arguments it is sent with.
    /// </summary>
    [DataContract]
    public enum EyeControlServiceEventId
    {
        /// <summary>InteractionMode.</summary>
        [EnumMember] InteractionModeChanged,
        /// <summary>TimestampedPoint.</summary>
        [EnumMember] Coordinate,
        /// <summary>RawGazeDataItem.</summary>
        [EnumMember] RawGaze,
        /// <summary>Eye.</summary>
        [EnumMember] TrackedEye,
        /// <summary>EyeTrackerInfo.</summary>
        [EnumMember] EyeTrackerInfo,
        /// <summary>bool: whether the eye tracker is connected.</summary>
        [EnumMember] TrackerConnectionStateChanged,
        /// <summary>bool: whether the track status window is visible.</summary>
        [EnumMember] TrackStatusVisibilityChanged,
        /// <summary>bool: whether eye tracking is disabled.</summary>
        [EnumMember] EyeTrackingDisabledEvent,
        /// <summary>bool: whether a user is present.</summary>
        [EnumMember] UserPresenceEvent,
        /// <summary>bool: whether eye tracking is activated.</summary>
        [EnumMember] EyeTrackingActivationEvent,
        /// <summary>No arguments.</summary>
        [EnumMember] CalibrationStarted,
        /// <summary>Point: the next calibration point.</summary>
        [EnumMember] NextCalibrationPoint,
        /// <summary>No arguments.</summary>
        [EnumMember] CalibrationCalculationStarted,
        /// <summary>CalibrationOperationOutcome.</summary>
        [EnumMember] CalibrationFinished,
        /// <summary>CalibrationResult.</summary>
        [EnumMember] CalibrationChanged,
        /// <summary>Size: the calibration plane size.</summary>
        [EnumMember] CalibrationPlaneChanged,
        /// <summary>No arguments.</summary>
        [EnumMember] FirmwareUpgradeStarted,
        /// <summary>bool isIndeterminate, string message, int currentStep, int numberOfSteps, int percent.</summary>
        [EnumMember] FirmwareUpgradeProgress,
        /// <summary>FirmwareUpgradeResult.</summary>
        [EnumMember] FirmwareUpgradeEnded,
        /// <summary>string: the culture name.</summary>
        [EnumMember] CurrentCultureChanged,
        /// <summary>ServerSettings.</summary>
        [EnumMember] ServerSettingsChanged,
        /// <summary>No arguments.</summary>
        [EnumMember] ClientsChanged,
        /// <summary>string clientName, ClientSettings.</summary>
        [EnumMember] ClientSettingsChanged,
        /// <summary>string userProfileName, UserProfileChangeType.</summary>
        [EnumMember] UserProfileChanged,
        /// <summary>string: the current user profile name.</summary>
        [EnumMember] UserProfileSwitched,
        /// <summary>string userProfileName, string clientName.</summary>
        [EnumMember] ClientEyeTrackerSettingsChanged,
        /// <summary>string userProfileName, string clientName.</summary>
        [EnumMember] ClientPropertyStoreChanged,
        /// <summary>No arguments.</summary>
        [EnumMember] ShuttingDown,
        /// <summary>No arguments.</summary>
        [EnumMember] ServerStopped
    }
}
