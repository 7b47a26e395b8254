using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// State or result of a calibration operation.
    /// </summary>
    [DataContract]
    public enum CalibrationOperationOutcome
    {
        [EnumMember] Success,
        [EnumMember] SuccessInProgress,
        [EnumMember] ReadyForInput,
        [EnumMember] Finished,
        [EnumMember] Aborted,
        [EnumMember] Stopped,
        [EnumMember] Failure,
        [EnumMember] NotEnoughPoints,
        [EnumMember] NoStimuliSelected
    }
}
