using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// The system control menu: the screen edge whose off-screen area opens it (null: no menu).
    /// The edge is kept as a number, read and set as a WPF Dock through Data.SystemMenuSettingsDock.
    /// </summary>
    [DataContract(Namespace = "")]
    public class SystemMenuSettings
    {
        public SystemMenuSettings()
        {
            DockSide = 1; // Dock.Top
        }

        [DataMember(Name = "SystemControlWindowDockSide")]
        internal int? DockSide { get; set; }

        [DataMember]
        public int SystemControlWindowPopupDelayMs { get; set; }
    }
}
