namespace Tobii.EyeTracking.Extension.Dranemex3
{
    /// <summary>
    /// Temporary class with description of DRANEMEX3 errors
    /// </summary>
    static class Dranemex3Error
    {
        internal const int TobiiSdkErrorSuccess = 0;
        internal const int TobiiSdkErrorGeneric = 1;
        internal const int TobiiSdkErrorInvalidArguments = 2;
        internal const int TobiiSdkErrorOutOfMemory = 3;
        internal const int TobiiSdkErrorOutOfRange = 4;
        internal const int TobiiSdkErrorNotInitialized = 5;
        internal const int TobiiSdkErrorNotSupported = 6;
        internal const int TobiiSdkErrorInvalidPayloadItemType = 7;
        internal const int TobiiSdkErrorTransportError = 8;
        internal const int TobiiSdkErrorUnknownOpcode = 9;
        internal const int TobiiSdkErrorInvalidPayload = 10;
        internal const int TobiiSdkErrorUnexpectedPayload = 11;
        internal const int TobiiSdkErrorEmptyPayload = 12;
        internal const int TobiiSdkErrorInvalidFactoryInfo = 20;
        internal const int TobiiSdkErrorTimeout = 30;
        internal const int TobiiSdkErrorOperationAborted = 31;
        internal const int TobiiSdkErrorUpgradeGeneric = 40;
        internal const int TobiiSdkErrorUpgradeSessionMismatch = 41;
        internal const int TobiiSdkErrorUpgradeSessionMissingPartId = 42;
        internal const int TobiiSdkErrorUpgradePackageValidation = 43;
        internal const int TobiiSdkErrorUpgradeWrongModel = 44;
        internal const int TobiiSdkErrorUpgradeWrongGeneration = 45;
        internal const int TobiiSdkErrorUpgradeCantDowngrade = 46;
        internal const int TobiiSdkErrorUpgradeDeviceDataMissing = 47;

        /// <summary>
        /// Protocol error value: The command was executed successfully.
        /// </summary>
        internal const int ProtocolSuccess = 0;

        /// <summary>
        /// Protocol error value: The command is not known.
        /// </summary>
        internal const int ProtocolUnknownOperation = 0x20000500;

        /// <summary>
        /// Protocol error value: The command is not supported.
        /// </summary>
        internal const int ProtocolUnsupportedOperation = 0x20000501;

        /// <summary>
        /// Protocol error value: The command failed.
        /// </summary>
        internal const int ProtocolOperationFailed = 0x20000502;

        /// <summary>
        /// Protocol error value: The payload does not conform to the payload specification for the requested method.
        /// </summary>
        internal const int ProtocolInvalidPayload = 0x20000503;

        /// <summary>
        /// Protocol error value: The identifier specified in a requested method is not known.
        /// </summary>
        internal const int ProtocolUnknownId = 0x20000504;

        /// <summary>
        /// Protocol error value: The identifier specified in a requested method is not permitted or the method invocation is not allowed i.e.:
        /// 1) When authorization levels for notifications themselves are used. An ACTIVATE_NOTIFICATION method results in an unauthorized protocol error
        /// if the client has inadequate authorization to receive the requested notifications.
        /// 2) When authorization keys are to be used. If the client has not completed authorization for current client and authentication 
        /// method (i.e. the client is unauthorized), the server issues an unauthorized protocol error.
        /// The unauthorized protocol error is also issued by a track box indicator when a user enters the tracking box. 
        /// Examples of use cases are for user tracking indicators that should be restricted to trusted applications, like a LED indicator at the device. 
        /// 3) For methods using payloads the server issues an unauthorized protocol error when the specified configuration/calibration profile
        /// does not match the currently used configuration/calibration profile, and the method operation is one how write too a device value.
        /// A method operation where reading values is allowed is permitted if a configuration/calibration profile is specified 
        /// that does not use the currently activated profile. This can be used to read information that are stored with a profile even if 
        /// the profile it is not active.
        /// </summary>
        internal const int ProtocolUnauthorized = 0x20000505;

        /// <summary>
        /// Protocol error value: The requested command is not available in the current state of the protocol.
        /// Example: Execute CALIB_COMPUTE without first executing CALIB_START and CALIB_ADD_POINT at least once.
        /// </summary>
        internal const int ProtocolStateError = 0x20000508;

        /// <summary>
        /// Protocol error value: The requested command requires the use of an extension operation.
        /// </summary>
        internal const int ProtocolExtensionRequired = 0x20000506;

        /// <summary>
        /// Protocol error value: The requested command failed because of an internal protocol error.
        /// </summary>
        internal const int ProtocolInternalError = 0x20000507;

        /// <summary>
        /// Protocol error value: Same as ProtocolInvalidPayload but provide with extra information.
        /// </summary>
        internal const int ProtocolInvalidParameters = 0x20000509;

        /// <summary>
        /// Protocol error value: The requested command was aborted, for example a request to compute a calibration could have been aborted by the user.
        /// </summary>
        internal const int ProtocolOperationAborted = 0x20000510;

    };



}
