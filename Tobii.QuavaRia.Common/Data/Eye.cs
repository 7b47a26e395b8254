using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Which eye(s) are tracked or were detected; Unknown when no eye is tracked.
    /// </summary>
    [DataContract]
    public enum Eye
    {
        [EnumMember] Left = 0,
        [EnumMember] Right = 1,
        [EnumMember] Both = 2,
        [EnumMember] None = 3,
        [EnumMember] Unknown = 4
    }
}
