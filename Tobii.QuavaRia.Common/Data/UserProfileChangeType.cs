using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// What happened to a user profile.
    /// </summary>
    [DataContract]
    public enum UserProfileChangeType
    {
        [EnumMember] Added,
        [EnumMember] Removed,
        [EnumMember] Updated,
        [EnumMember] WindowsControl
    }
}
