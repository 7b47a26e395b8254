using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How Windows Control operates the desktop: by moving and clicking the mouse (the mode is
    /// also named MouseControl and Mouse), or through gaze selection.
    /// </summary>
    [DataContract]
    public enum WindowsControlMode
    {
        [EnumMember] MouseEmulation = 0,
        [EnumMember] GazeSelection = 1,

        MouseControl = MouseEmulation,
        Mouse = MouseEmulation
    }
}
