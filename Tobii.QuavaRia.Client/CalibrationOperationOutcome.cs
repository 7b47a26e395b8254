namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Outcome of a calibration as reported to clients.
    /// </summary>
    public enum CalibrationOperationOutcome
    {
        Success = 0,
        Ok = Success,
        Poor,
        Failure,
        OtherError = Failure,
        Aborted,
        Stopped,
        NotEnoughPoints,
        NotEnoughData = NotEnoughPoints,
        NoStimuliSelected,
        StimuliMissing = NoStimuliSelected,
        PointRemovalFailed
    }
}
