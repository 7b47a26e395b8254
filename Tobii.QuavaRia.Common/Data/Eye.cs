using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Which eye(s) are tracked or were detected; Unknown when no eye is tracked. The gaze
    /// helpers name the same states in the eye tracker's own words: left (both eyes valid, the
    /// left preferred), leftForced (the left eye only), right, none (one eye, not known which)
    /// and noneValid (no valid eye).
    /// </summary>
    [DataContract]
    public enum Eye
    {
        [EnumMember] Left = 0,
        [EnumMember] Right = 1,
        [EnumMember] Both = 2,
        [EnumMember] None = 3,
        [EnumMember] Unknown = 4,

        left = Both,
        leftForced = Left,
        right = Right,
        none = None,
        noneValid = Unknown
    }
}
