using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How a gazed-at object is activated.
    /// </summary>
    [DataContract]
    public enum ActivationMethod
    {
        [EnumMember] Dwell,
        [EnumMember] Switch,
        [EnumMember] Blink
    }
}
