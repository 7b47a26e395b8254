namespace Tobii.EyeTracking.Common
{
    /// <summary>
    /// How a firmware upgrade ended
    /// </summary>
    public enum FirmwareUpgradeExitCode
    {
        Success = 0,
        Completed = Success,
        InvalidParameters,
        GenericFirmwareUpgradeErrorCode,
        EyetrackerNoResponse,
        EyetrackerInBootMode,
        EyetrackerInvalidMode,
        EyetrackerCommunicationError,
        MissingOrCorruptedFirmware,
        UpgradePackageInconsistent,
        UpgradePackageMissingPartId,
        UnknownError
    }
}
