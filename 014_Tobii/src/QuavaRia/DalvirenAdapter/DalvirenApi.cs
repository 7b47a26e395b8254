using System;
using System.Runtime.InteropServices;

namespace Tobii.QuavaRia.DalvirenAdapter
{
    public enum Component
    {
        TrackStatusWindow,
        CalibrationWindow
    }
    public enum ControlDataType
    {
        ControlData = 1
    }

    /// <summary>
    /// Flag values are combined bitwise; 0x2 is not defined, so it must not be treated as a known
    /// characteristic.
    /// </summary>
    [Flags]
    public enum ControlDataExCharacteristic
    {
        AlwaysInteractive = 0x00000001,
        HideFeedbackIndicator = 0x00000004
    }

    public enum ProductId
    {
        /// <summary>
        /// Tobii EyeControl Suite Version 1. 
        /// </summary>
        TobiiEyeControlSuiteVersion1 = 0,
        /// <summary>
        /// Tobii EyeControl Suite Version 2. 
        /// DALVIREN only supports version 1 of the used protocol. Having this 
        /// value as the product identifier allows using the DALVIREN API with
        /// version 2 of the software. This also means that features available
        /// in version 2 but not in version 1 cannot be used.
        /// </summary>
        TobiiEyeControlSuiteVersion2 = 1
    }

    /// <summary>
    /// When an API function is called, a return code is sent indicating whether the 
    /// function call was successful or not, or if some other failure occurred.
    /// </summary>
    public enum ReturnCode
    {
        /// <summary>
        /// DALVIREN has been successfully intialized. 
        /// </summary>
        Initialized = -4,
        /// <summary>
        /// DALVIREN has not been successfully initialized. 
        /// This must be done before any other functions can be used.
        /// </summary>
        NotInitialized = -3,
        /// <summary>
        /// An attempt to use an DALVIREN function from a different thread than the main
        /// application thread has been made.
        /// </summary>
        WrongThread = -2,
        /// <summary>
        /// The system software required for this product is not installed on the system.
        /// </summary>
        NotInstalled = -1,
        /// <summary>
        /// The DALVIREN function call failed.
        /// </summary>
        Fail = 0, 
        /// <summary>
        /// The DALVIREN function call was successful.
        /// </summary>
        Success = 1
    };
    
    /// <summary>
    /// Click starts at 1 and the rest count up implicitly, so inserting or reordering members
    /// shifts every later value the native side relies on.
    /// </summary>
    public enum Message
    {
        /// <summary>
        /// The user has selected/activated a control object defined by the host application.
        /// Param 1 contains index of the control object.
        /// Param 2 is zero.
        /// </summary>
        Click = 1,

        /// <summary>
        /// The user has requested that the host application be shut down.
        /// Param 1 and param 2 are zero.
        /// </summary>
        Quit,

        /// <summary>
        /// A host application defined object has received focus from the user.
        /// Param 1 contains the index of the control which received the focus.
        /// Param 2 is zero.
        /// </summary>
        GazeEnter,

        /// <summary>
        /// A host application defined object has lost focus from the user.
        /// Param 1 contains the index of the control which lost focus.
        /// Param 2 is zero.
        /// </summary>
        GazeLeave,

        /// <summary>
        /// Tobii EyeControl has become hidden.
        /// Param 1 specifies the component which was hidden.
        /// Param 2 has only been specifed for future extensions.
        /// </summary>
        Hide,

        /// <summary>
        /// Tobii EyeControl has become visible.
        /// Param 1 specifies the component which was made visible.
        /// Param 2 has only been specifed for future extensions.
        /// </summary>
        Show,

        /// <summary>
        /// Notification from Tobii EyeControl that the Settings window has been opened or closed
        /// Param 1: 0=closed, 1=opened
        /// Param 2: has only been specifed for future extensions.
        /// </summary>
        ShowSetting,

        /// <summary>
        /// Tobii EyeControl has changed view.
        /// Param 1 specifies the component whose view has changed.
        /// Param 2 has only been specifed for future extensions.
        /// </summary>
        ShowView,

        /// <summary>
        /// Tobii EyeControl Settings window has performed a change to the Dwell Time setting.
        /// Param 1 specifies the user's setting for the dwell time.
        /// Param 2 has only been specifed for future extensions.
        /// </summary>
        DwellTime,

        /// <summary>
        /// Settings window has performed a change to the "Active eye" setting.
        /// Param 1: 0=left, 1=right, 2=both
        /// Param 2 has only been specifed for future extensions.
        /// </summary>
        ActiveEye,

        /// <summary>
        /// Tobii EyeControl has switched between gaze and mouse input.
        /// Param 1 specifies the type of the input.
        /// Param 2 has only been specifed for future extensions.
        /// </summary>
        InputMethod,

        /// <summary>
        /// Notification that a setting value has been switched.
        /// The message is also generated for settings in the root profile directory where it is
        /// possible to specify new default values for settings in application and user profiles.
        /// Param 1: setting identifier
        /// Param 2: pointer to a SettingValue structure with the new value (NULL if the value has been removed).
        /// </summary>
        SettingChanged,

        /// <summary>
        /// Calibration has completed successfully.
        /// Param 1 and param 2 are zero.
        /// </summary>
        CalibrationCompleted,

        /// <summary>
        /// Tobii Eye Tracker pause state has changed.
        /// Param 1: 0=paused, 1=unpaused
        /// Param 2: has only been specifed for future extensions.
        /// </summary>
        PauseChanged,

        /// <summary>
        /// Tobii EyeControl Track Status window has been shown or hidden.
        /// Param 1: 0=closed, 1=opened
        /// Param 2: has only been specifed for future extensions.
        /// </summary>
        TrackStatusVisibilityChanged,

        /// <summary>
        /// The connection state with the software service has changed.
        /// Param 1: 0=disconnected, 1=connected
        /// Param 2: has only been specifed for future extensions.
        /// </summary>
        ConnectionStateChanged,

        /// <summary>
        /// Whether Tobii Eye Tracking also controls the mouse has changed.
        /// Param 1: 0=disabled, 1=enabled
        /// Param 2: has only been specifed for future extensions.
        /// </summary>
        WindowsControlEnabledChanged,

        /// <summary>
        /// A user profile has been added to the list of user profiles.
        /// Param 1 and param 2 are zero.
        /// </summary>
        UserProfileAdded,

        /// <summary>
        /// A user profile has been removed from the list of user profiles.
        /// Param 1 and param 2 are zero.
        /// </summary>
        UserProfileRemoved,

        /// <summary>
        /// Raw data is available for the current time.
        /// Param 1 and param 2 are zero.
        /// </summary>
        RawDataReceived
    }

    /// <summary>
    /// param1 and param2 carry message-specific values; for SettingChanged, param2 is a pointer to
    /// a SettingValue, read through SettingValue.FromIntPtr.
    /// </summary>
    public delegate void MessageCallbackDelegate(Message message, int param1, int param2);

    interface IControlData
    {
        /// <summary>
        /// Implementations build a toolkit region that reports its events through callbackFunc
        /// under the given index.
        /// </summary>
        Tobii.QuavaRia.Client.Interaction.IInteractionRegion CreateRegion(int index, MessageCallbackDelegate callbackFunc);
    }

    /// <summary>
    /// A calibration point with target coordinates and the measured average result.
    /// Coordinates are given in normalized screen coordinates where (0,0) is the upper left
    /// corner of the display and (1,1) the lower right corner.
    /// </summary>
    struct DalvirenCalibPoint
    {
        /// <summary>
        /// Normalized target position, where (0,0) is the top left and (1,1) the bottom right of
        /// the display.
        /// </summary>
        public DalvirenPoint TargetPoint;
        /// <summary>
        /// The average coordinate captured after looking at the point, 
        /// eye fixation filtered using the accuracy of the calibration.
        /// </summary>
        public DalvirenPoint ResultPoint;
    }

    /// <summary>
    /// This structure corresponds to an array of calibration points.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct DalvirenCalibPointArray
    {
        /// <summary>
        /// Only the first Count entries of Data hold measurements; the rest of the fixed buffer is
        /// padding.
        /// </summary>
        public int Count;
        /// <summary>
        /// SizeConst must match the native buffer of 256 entries, or every field after this array
        /// is read at the wrong offset.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public DalvirenCalibPoint[] Data;
    };

    /// <summary>
    /// Represents the result of a recently made calibration.
    /// To be able to get the result, create a pointer that references a valid 
    /// memory location, and pass that into the DalvirenGetCalibResult function. On
    /// success, the structure is filled with valid measurements.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct DalvirenCalibResult
    {
        /// <summary>
        /// Gives how many of the 9 fixed TargetPoints slots are filled.
        /// </summary>
        public int TargetPointCount;
        /// <summary>
        /// SizeConst 9 fixes the native layout; changing it shifts IsOneEyed and all later fields.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public DalvirenPoint[] TargetPoints;
        // calibrated for 1 eye, if IsOneEyed != 0, then the result data for that is in DataLeftEye.
        public int IsOneEyed;  
        /// <summary>
        /// Shows which eye were detected during the calibration
        /// 0 = left eye detected
        /// 1 = right eye detected
        /// 2 = both eyes detected
        /// </summary>
        /// <remarks>
        /// This field needs to be checked when using a calibration data for single eye tracking.
        /// </remarks>
        public int DetectedEyes;
        /// <summary>
        /// The quality for the calibration, -1 means not available.
        /// 0 = Bad 
        /// 1 = Moderate 
        /// 2 = Good 
        /// </summary>
        public int Grade; 
        /// <summary>
        /// When IsOneEyed is nonzero, the single eye's data is held here, whichever eye was used.
        /// </summary>
        public DalvirenCalibPointArray DataLeftEye;
        public DalvirenCalibPointArray DataRightEye;
    }

    /// <summary>
    /// Generic structure holding a 2D coordinate.
    /// Whether it is normalized/screen/pixel coordinates depends on the use.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct DalvirenPoint
    {
        /// <summary>
        /// Kept as float to match the native 4-byte layout; switching to double breaks every
        /// structure that embeds DalvirenPoint.
        /// </summary>
        public float X;
        public float Y;
    };

    /// <summary>
    /// Raw 2D data generated by the hardware and processed by the runtime. This data is not filtered
    /// and represents the actual position of the eyes/gaze data. 
    /// Get raw data using the function DalvirenGetRawdata.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct DalvirenRawData
    {
        /// <summary>
        /// Eyes are evaluated separately and validity over 0 points towards success in an evaluation.
        /// </summary>
        public int ValidityLeftEye;
        /// <summary>
        /// Eyes are evaluated separately and validity over 0 points towards success in an evaluation.
        /// </summary>
        public int ValidityRightEye;
        /// <summary>
        /// Relative position of the gaze points on the display.
        /// </summary>
        public DalvirenPoint RelativeLeftEyeGazePos;
        /// <summary>
        /// Relative position of the gaze points on the display.
        /// </summary>
        public DalvirenPoint RelativeRightEyeGazePos;
        /// <summary>
        /// Relative position of the eyes, which is a point where the tracker has detected the eyes for each image
        /// that has been used to calculate the gaze points.
        /// </summary>
        public DalvirenPoint RelativeLeftEyePos;
        /// <summary>
        /// Relative position of the eyes, which is a point where the tracker has detected the eyes for each image
        /// that has been used to calculate the gaze points.
        /// </summary>
        public DalvirenPoint RelativeRightEyePos;
        /// <summary>
        /// Distance from the eyes to the tracker.
        /// </summary>
        public float DistanceMmLeftEye;
        /// <summary>
        /// Distance from the eyes to the tracker.
        /// </summary>
        public float DistanceMmRightEye;
    };
}
