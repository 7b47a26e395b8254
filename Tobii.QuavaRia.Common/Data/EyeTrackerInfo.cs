using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Identity of the connected eye tracker and the near and far limits (mm) of its track box.
    /// </summary>
    [DataContract]
    public class EyeTrackerInfo
    {
        [DataMember] public string ProductName { get; set; } = string.Empty;
        [DataMember] public string FriendlyName { get; set; } = string.Empty;
        [DataMember] public string SerialNumber { get; set; } = string.Empty;
        [DataMember] public string FirmwareVersion { get; set; } = string.Empty;
        [DataMember] public double DynamicMinDistance { get; set; }
        [DataMember] public double DistanceToFarLimitOfBox { get; set; }
    }
}
