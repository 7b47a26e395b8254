using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How a gazed-at object is activated.
    /// </summary>
    [DataContract]
    public enum ActivationMethod
    {
        [EnumMember] Dwell = 0,
        [EnumMember] Switch = 1,
        [EnumMember] Blink = 2,

        /// <summary>A switch or other external button (the same as Switch).</summary>
        ExternalButton = Switch,

        /// <summary>A blink of the eyes (the same as Blink).</summary>
        EyeBlink = Blink
    }
}
