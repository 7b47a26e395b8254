using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Activation sent to a client object: button down, button up, or a whole press.
    /// </summary>
    [DataContract]
    public enum ActivationAction
    {
        [EnumMember] Press,
        [EnumMember] Down,
        [EnumMember] Up
    }
}
