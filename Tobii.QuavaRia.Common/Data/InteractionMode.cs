using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// How the server treats gaze input: active (gaze interaction runs), paused by the user,
    /// manual, suspended by the system, or fed by simulated gaze.
    /// </summary>
    [DataContract]
    public enum InteractionMode
    {
        [EnumMember] Active = 0,
        [EnumMember] Gaze = Active,
        [EnumMember] Paused = 1,
        [EnumMember] Manual = 2,
        [EnumMember] Suspended = 3,
        [EnumMember] Simulating = 4,
        // Other names of the same modes.
        [EnumMember] Normal = Active,
        [EnumMember] Activate = Active,
        [EnumMember] GazeInteraction = Active,
        [EnumMember] Pause = Paused,
        [EnumMember] GazeInteractionPaused = Paused,
        [EnumMember] NormalMouse = Manual,
        [EnumMember] Hide = Suspended,
        [EnumMember] Keyboard = Simulating
    }
}
