using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Identity of the connected eye tracker and the near and far limits (mm) of its track box.
    /// </summary>
    [DataContract]
    public class EyeTrackerInfo
    {
        [DataMember] public string ProductName { get; set; }
        [DataMember] public string FriendlyName { get; set; }
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public string FirmwareVersion { get; set; }
        [DataMember] public double DynamicMinDistance { get; set; }
        [DataMember] public double DistanceToFarLimitOfBox { get; set; }
    }
}
