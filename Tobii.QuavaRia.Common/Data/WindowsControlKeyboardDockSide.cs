using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Screen edge the on-screen keyboard docks to.
    /// </summary>
    [DataContract]
    public enum WindowsControlKeyboardDockSide
    {
        [EnumMember] Top,
        [EnumMember] Bottom
    }
}
